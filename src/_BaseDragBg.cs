/*
 * Moves a drag target with a one-finger drag and lets it glide to a stop after release. Subclasses
 * supply the panel bounds and the screen-to-local conversion. Init must supply the camera, target
 * and callbacks before use. EnableDrag turns the component on, which hooks finger callbacks on the
 * sibling GadgetTouchByFingerGesture, and the owner must call UpdateOutside each frame to advance
 * the Idle, Drag and IdleInertia state machine. Finger callbacks only record positions and flags,
 * the state transitions read those flags, and ProcDrag places the target at its start position
 * plus the finger's offset from where the drag began.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

/// <summary>
/// ドラッグ機能を汎用化したもの。
/// 新しいドラッグ処理が必要になったら、
/// _BaseDragBg を継承したスクリプトを書いて対応して下さい。
/// シーン上に置き、初期化し、EnableDrag で有効にすると有効になります。
/// </summary>
public abstract class _BaseDragBg : BaseObject
{
	/// <summary>
	/// Settings passed to Init; _onDragStart and _onDragEnd may be null and are then skipped.
	/// </summary>
	public struct InitDesc
	{
		public Camera _camera;
		public Vector3 _scrollCriteria;//スクロールする個所の判定位置(viewport)
		public Transform _trDragTarget;
		public Action _onDragStart;
		public Action _onDragEnd;
	}

	IGadgetTouchController _gadgetTouch;

	Vector2 _startTargetPos;//ドラッグ開始時の、カメラ自体の位置
	Vector2 _startFingerPos;//ドラッグ開始時の、フィンガー位置
	/// <summary>
	/// Only callbacks whose finger index equals this are handled. _fingerIdx is only written after
	/// passing that same check, so this keeps its starting value of 0.
	/// </summary>
	int _curFingerIdx;
	Vector2 _dstFingerPos;//最終フィンガー位置(慣性用)
	Vector2 _tmpFingerPos;//現在のフィンガー位置(慣性用)

	bool _onFingerMoveStart;
	bool _onFingerUp;
	int _fingerIdx;
	Vector2 _fingerPosLocal;
	Vector2 _fingerPosScreen;
	/// <summary>
	/// Nothing here sets it false, so every position write is passed through RestrictWithinPanel.
	/// </summary>
	bool _restrictWithinPanel = true;//イベント等でTargetが有効範囲外にならないように調整するか

	MapCameraInfo _CamfollowFingerInfo = new MapCameraInfo();//カメラをフィンガー位置に付随して移動させる処理

	/// <summary>
	/// Multiplied by deltaTime as the lerp factor. At 60 fps t is about 0.083, so each frame closes
	/// about 8% of the remaining gap.
	/// </summary>
	const float kInertiaCoef = 5f;//イージングの係数

	List<IDragBgIgnoreInfo> _ignoreInfoList = new List<IDragBgIgnoreInfo>();
	protected abstract void RestrictWithinPanel(Transform trDragTarget);
	protected abstract Vector2 ConvertScreenToLocal(Vector2 v);

	#region state machine
	enum State
	{
		None,
		Idle,
		IdleInertia,
		Drag,
	}

	StateMachineWithTransition<State> _stateMachine;
	#endregion

	protected InitDesc _initdesc;

	protected _BaseDragBg()
	{
	}

	public void EnableDrag(bool b)
	{
		// Disabling fires OnDisable, which unhooks the finger callbacks; enabling rehooks them
		// through OnEnable.
		enabled = b;
		if (!b)
		{
			_startTargetPos = Vector2.zero;
			_startFingerPos = Vector2.zero;
			_curFingerIdx = 0;
			_dstFingerPos = Vector2.zero;
			_tmpFingerPos = Vector2.zero;
			_CamfollowFingerInfo.Reset();
			_onFingerMoveStart = false;
			_onFingerUp = false;
			_fingerIdx = 0;
			_fingerPosLocal = Vector2.zero;
			_fingerPosScreen = Vector2.zero;
			// Any drag or glide in progress stops where it is, and the next drag starts from
			// cleared anchors.
			_stateMachine.SetNextState(State.Idle);
		}
	}

	public void SetPosition(Vector3 to)
	{
		_initdesc._trDragTarget.position = to;
		if (_restrictWithinPanel)
		{
			RestrictWithinPanel(_initdesc._trDragTarget);
		}
	}

	public Transform GetDragTarget()
	{
		return _initdesc._trDragTarget;
	}

	public void AddIgnoreInfo(IDragBgIgnoreInfo info)
	{
		_ignoreInfoList.Add(info);
	}

	public void ClearIgnoreInfo()
	{
		_ignoreInfoList.Clear();
	}

	public void SetTargetWorldPos(Vector3 v)
	{
		if (_initdesc._trDragTarget != null)
		{
			_initdesc._trDragTarget.position = v;
		}
		if (_restrictWithinPanel)
		{
			RestrictWithinPanel(_initdesc._trDragTarget);
		}
	}

	/// <summary>
	/// Moves the target to the world origin without RestrictWithinPanel, unlike SetPosition and
	/// SetTargetWorldPos.
	/// </summary>
	public void ResetTargetPos()
	{
		if (_initdesc._trDragTarget != null)
		{
			_initdesc._trDragTarget.position = Vector3.zero;
		}
	}

	public void Init(InitDesc desc)
	{
		_initdesc = desc;
	}

	void Awake()
	{
		// The touch component must be on the same GameObject. Forcing enabled to false keeps the
		// callbacks unhooked until EnableDrag(true).
		_gadgetTouch = GetComponent<GadgetTouchByFingerGesture>();
		enabled = false;

		#region state machine
		// The machine starts in Idle. Idle has no per-frame update, while IdleInertia and Drag do.
		_stateMachine = new StateMachineWithTransition<State>(State.Idle, ToString());
		_stateMachine.Add(State.Idle	, ST_Idle_Enter		, ST_Idle_Transition	, null, null);
		_stateMachine.Add(State.IdleInertia, ST_IdleInertia_Enter, ST_IdleInertia_Transition, ST_IdleInertia, null);
		_stateMachine.Add(State.Drag	, ST_Drag_Enter		, ST_Drag_Transition	, ST_Drag, null);
		#endregion
	}

	void OnEnable()
	{
		_gadgetTouch.AddFingerDown(OnFingerDown);
		_gadgetTouch.AddFingerMoveBegin(OnFingerMoveBegin);
		_gadgetTouch.AddFingerMove(OnFingerMove);
		_gadgetTouch.AddFingerUp(OnFingerUp);
	}

	void OnDisable()
	{
		_gadgetTouch.RemoveFingerDown(OnFingerDown);
		_gadgetTouch.RemoveFingerMoveBegin(OnFingerMoveBegin);
		_gadgetTouch.RemoveFingerMove(OnFingerMove);
		_gadgetTouch.RemoveFingerUp(OnFingerUp);
	}

	public void UpdateOutside()
	{
		// Transitions are checked before the per-state update within the same call.
		_stateMachine.Transition();
		_stateMachine.Update();
	}

	/// <summary>
	/// Called on entering every state, so a move-begin or finger-up recorded before the change
	/// cannot trigger the next state at once.
	/// </summary>
	void ResetFlg()
	{
		_onFingerMoveStart = false;
		_onFingerUp = false;
	}

	#region state machine
	#region idle
	void ST_Idle_Enter()
	{
		ResetFlg();
	}

	void ST_Idle_Transition()
	{
		// A drag begins only when the finger starts moving, not on touch down, and only inside the
		// touch area.
		if (_onFingerMoveStart && IsInTouchArea(_fingerPosScreen))
		{
			_stateMachine.SetNextState(State.Drag);
		}
	}

	/// <summary>
	/// Returns false when the point's viewport x is at or past _scrollCriteria.x (for example, 0.8
	/// rejects the right fifth of the screen). It also returns false when the point, in the GUI
	/// camera's local space, lies in any ignore area.
	/// </summary>
	bool IsInTouchArea(Vector2 v)
	{
		var cam = _initdesc._camera;
		var vpPos = cam.ScreenToViewportPoint(v);
		// Ｘ座標が閾値を超えている
		if (vpPos.x >= _initdesc._scrollCriteria.x)
		{
			// 無効
			return false;
		}

		var camGUI = MapCommonInterface._cameraGUI; // カメラＧＵＩがないと、おかしい
		var wPos = camGUI.ScreenToWorldPoint(v);
		var lPos = camGUI.transform.InverseTransformPoint(wPos);

		foreach (var ignoreInfo in _ignoreInfoList)
		{
			// 無視エリアのどれかに入っている
			if (ignoreInfo.IsInArea(lPos))
			{
				// 無効
				return false;
			}
		}

		return true;
	}

	void ST_IdleInertia_Enter()
	{
		ResetFlg();
		// The glide starts from the release position and eases toward _dstFingerPos set in
		// ST_Drag_Transition.
		_tmpFingerPos = _fingerPosLocal;
	}

	void ST_IdleInertia_Transition()
	{
		if (_onFingerMoveStart && IsInTouchArea(_fingerPosScreen))
		{
			_stateMachine.SetNextState(State.Drag);
		}
	}
	void ST_IdleInertia()
	{
		// Vector3.Lerp clamps t to 1, so a frame with a deltaTime of 0.2 s or more snaps straight
		// to the destination.
		_tmpFingerPos = Vector3.Lerp(_tmpFingerPos, _dstFingerPos, kInertiaCoef * Time.deltaTime);

		ProcDrag(_tmpFingerPos);
	}

	/// <summary>
	/// For example, if the target started at (10,0) and the finger at (100,50), a finger at
	/// (130,40) puts the target at (40,-10). Assigning the Vector2 to localPosition sets z to 0.
	/// </summary>
	void ProcDrag(Vector2 curFingerPos)
	{
		Vector2 vDist = curFingerPos - _startFingerPos;
		var dstPos = _startTargetPos + vDist;

		_initdesc._trDragTarget.localPosition = dstPos;

		//データ上限よりはみ出るなら修正する
		if (_restrictWithinPanel)
		{
			RestrictWithinPanel(_initdesc._trDragTarget);
		}
	}
	#endregion

	#region drag
	void ST_Drag_Enter()
	{
		ResetFlg();

		// Capturing both anchors here makes every later move relative to where this drag began.
		_startTargetPos = _initdesc._trDragTarget.localPosition;
		_startFingerPos = _fingerPosLocal;
		_curFingerIdx = _fingerIdx;

		if (_initdesc._onDragStart != null)
		{
			_initdesc._onDragStart();
		}
	}

	void ST_Drag_Transition()
	{
		if (_onFingerUp)
		{
			//finger位置によるカメラ移動を加味した位置へイージングしてもらう。
			_dstFingerPos = _CamfollowFingerInfo.GetScreenOffset(_fingerPosLocal) + _fingerPosLocal;
			
			if (_initdesc._onDragEnd != null)
			{
				_initdesc._onDragEnd();
			}
			// IdleInertia's enter step keeps the lift position as the glide's starting point.
			_stateMachine.SetNextState(State.IdleInertia);
		}
	}

	void ST_Drag()
	{
		// Recorded every drag frame so GetScreenOffset has a history at release; OnFingerDown
		// clears it and adds the first entry.
		_CamfollowFingerInfo.PushOldFingerPos(_fingerPosLocal);

		ProcDrag(_fingerPosLocal);
	}
	#endregion
	#endregion

	#region finger
	void OnFingerDown(int fingerIndex, Vector2 fingerPos)
	{
		DebugAddFingerGestureLog(DebugFingerGestureLog.CallbackType.OnFingerDown);

		// Events from any other finger are ignored.
		if (_curFingerIdx != fingerIndex)
		{
			return;
		}

		_fingerIdx = fingerIndex;
		_fingerPosLocal = ConvertScreenToLocal(fingerPos);
		_fingerPosScreen = fingerPos;

		//ドラッグ開始時のカメラ移動情報クリア
		_CamfollowFingerInfo.ClearOldFingerPos();

		//カメラ移動情報の計算用に現在位置を覚える。
		_CamfollowFingerInfo.PushOldFingerPos(_fingerPosLocal);
	}

	void OnFingerMoveBegin(int fingerIndex, Vector2 fingerPos)
	{
		DebugAddFingerGestureLog(DebugFingerGestureLog.CallbackType.OnFingerMoveBegin);

		if (_curFingerIdx != fingerIndex)
		{
			return;
		}

		_fingerIdx = fingerIndex;
		_fingerPosLocal = ConvertScreenToLocal(fingerPos);
		_fingerPosScreen = fingerPos;

		// Only this flag starts a drag; OnFingerMove updates the position without setting it.
		_onFingerMoveStart = true;
	}

	void OnFingerMove(int fingerIndex, Vector2 fingerPos)
	{
		DebugAddFingerGestureLog(DebugFingerGestureLog.CallbackType.OnFingerMove);

		if (_curFingerIdx != fingerIndex)
		{
			return;
		}

		_fingerIdx = fingerIndex;
		_fingerPosLocal = ConvertScreenToLocal(fingerPos);
		_fingerPosScreen = fingerPos;
	}

	void OnFingerUp(int fingerIndex, Vector2 fingerPos, float timeHeldDown)
	{
		DebugAddFingerGestureLog(DebugFingerGestureLog.CallbackType.OnFingerUp);

		if (_curFingerIdx != fingerIndex)
		{
			return;
		}
		// Only ST_Drag_Transition acts on this flag.
		_onFingerUp = true;
		_fingerIdx = fingerIndex;
		_fingerPosLocal = ConvertScreenToLocal(fingerPos);
		_fingerPosScreen = fingerPos;

	}
	#endregion

	#region debug
	/// <summary>
	/// Calls are dropped unless the SHOW_DEBUG_INFO symbol is defined, and the body is empty either
	/// way.
	/// </summary>
	[Conditional("SHOW_DEBUG_INFO")]
	void DebugAddFingerGestureLog(DebugFingerGestureLog.CallbackType e, string message = null)
	{
	}
	#endregion
}
