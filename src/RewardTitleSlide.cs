/*
 * Lets the player drag a reward title sideways to scrub its slide animation. The horizontal finger
 * distance, in this object's local space, sets the clip time, and reaching _slideCriteria ends the
 * effect. Releasing early springs the position back toward the start, scrubbing the clip backward
 * until the idle loop resumes. Enter supplies the animation and starts Idle, the owner calls
 * UpdateOutside every frame and polls IsEnd, and the touch handlers only store positions and flags
 * for the states to read.
 */
using UnityEngine;
using System.Diagnostics;


/// <summary>
/// リワードタイトルスライド演出.
/// </summary>
public class RewardTitleSlide : BaseObject
{
	/// <summary>
	/// ステート.
	/// </summary>
	enum State
	{
		/// <summary>
		/// None and End have no callbacks registered, so nothing runs before Enter or after the
		/// slide completes.
		/// </summary>
		None,
		Idle,
		Slide,
		FadeToIdle,
		End,
	}


	Animation _animCtr = null;				// アニメーションの対象.
	AnimationState _animStateSlide = null;	// リワードタイトルのスライド演出のアニメーションステート.
	string _animIdleLoopName = null;		// リワードタイトルのアイドルループアニメーション名.

	Camera _2dCamera = null;
	IGadgetTouchController			_gadgetTouch;

	//++++++++++++++++++++++++//

	//--------------------//
	//*-*-*-*-*-*-*-*-*-*-*-*-*-*-*-*-*/

	[SerializeField]
	float _slideCriteria = 300.0f;		// スライド操作をしたと判定する大きさ.
	/// <summary>
	/// The clip time reached when the drag length equals _slideCriteria.
	/// </summary>
	[SerializeField]
	float _sampleAnimTimeMax = 0.25f;

	[SerializeField]
	float _resetSpringCoef = 5.0f;		// スライド操作中にやめた時の元に戻す速度係数.


	/// <summary>
	/// Fixed when Slide is entered; the move-begin, move and up handlers ignore every other finger,
	/// and before the first slide it holds the default 0.
	/// </summary>
	int _curFingerIdx;					// 現在操作している指のインデックス番号.

	/// <summary>
	/// Updated by every finger-down, so Slide starts with the finger that touched last.
	/// </summary>
	int 	_fingerIdx;			// タッチしている指のインデックス.
	Vector2 _startPos;			// スライド開始した座標.
	Vector2 _curPos;			// 現在の座標.
	Vector2 _fingerPosLocal;	// タッチしている指の座標（ローカル座標）.

	// フラグ.
	bool	_onFingerMoveStart;	// FingerMoveBeginハンドラを実行したかどうか.
	bool	_onFingerUp;		// OnFingerUpハンドラを実行したかどうか.

	StateMachine<State>  _stateMachine;	// ステートマシン.


	//++++++++++++++++++++++++//

	/// <summary>
	/// ターゲットとなるアニメーションクリップと、そのステートを再生するタイミングや、ループ、停止のアニメーション名などを指定する.
	/// </summary>
	/// <param name="anim">アニメーションの対象.</param>
	/// <param name="animStateSlide">スライド演出に設定されたアニメーションクリップを格納したステート.</param>
	/// <param name="animIdleLoopName">アイドル演出をループ再生するアニメーションクリップの名前.</param>
	public void Enter(Animation anim, AnimationState animStateSlide, string animIdleLoopName)
	{
		_animCtr = anim;
		_animStateSlide = animStateSlide;
		_animIdleLoopName = animIdleLoopName;
		// Switching immediately runs ST_Idle_Enter now, which starts the idle loop.
		_stateMachine.SetNextStateImmediate(State.Idle);	// 即座に切り替え.
	}

	/// <summary>
	/// リワードタイトルスライド演出が完了したかどうか.
	/// </summary>
	public bool IsEnd()
	{
		return _stateMachine.CurrentState == State.End;
	}

	void Awake()
	{
		// Expects a GadgetTouchByFingerGesture component on the same object.
		_gadgetTouch = GetComponent<GadgetTouchByFingerGesture>();

		_stateMachine = new StateMachine<State>( State.None, ToString() );
		
		// Each state has enter and update callbacks and no exit callback; the update callbacks
		// make the transitions themselves.
		_stateMachine.Add(State.Idle, ST_Idle_Enter, ST_Idle, null );
		_stateMachine.Add(State.Slide, ST_Slide_Enter, ST_Slide, null );
		_stateMachine.Add( State.FadeToIdle, ST_FadeToIdle_Enter, ST_FadeToIdle, null );
	}

	void OnEnable()
	{
		_gadgetTouch.AddFingerDown( OnFingerDown );
		_gadgetTouch.AddFingerMoveBegin( OnFingerMoveBegin );
		_gadgetTouch.AddFingerMove( OnFingerMove );
		_gadgetTouch.AddFingerUp( OnFingerUp );

	}
	
	void OnDisable()
	{
		_gadgetTouch.RemoveFingerDown( OnFingerDown );
		_gadgetTouch.RemoveFingerMoveBegin( OnFingerMoveBegin );
		_gadgetTouch.RemoveFingerMove( OnFingerMove );
		_gadgetTouch.RemoveFingerUp( OnFingerUp );

	}

	public void UpdateOutside()
	{
		_stateMachine.Update();
	}

	/// <summary>
	/// フラグをリセット.
	/// </summary>
	void ResetFlg()
	{
		_onFingerMoveStart = false;
		_onFingerUp        = false;
	}

	/// <summary>
	/// スライドの長さに応じてアニメーションをサンプリング.
	/// </summary>
	/// <param name="dx">スライドの長さ</param>
	void ProcSampleByDeltaLength(float dx)
	{
		// Leftward drags clamp to 0, and anything past the criterion clamps to the full length.
		dx = Mathf.Clamp(dx, 0.0f, _slideCriteria);	// スライドの長さを基に元のスライドのアニメーションの割合を出す.

		// For example, a 150-unit drag with the defaults gives 0.25 / 300 × 150 = 0.125 s.
		float animTime = _sampleAnimTimeMax / _slideCriteria * dx;

		ProcSample(animTime);
	}

	/// <summary>
	/// アニメーションをサンプリング.
	/// </summary>
	/// <param name="t">アニメーションの時間（秒）.</param>
	void ProcSample(float t)
	{
		// Enabling the state only for the Sample call sets the pose at time t without letting the
		// clip play on.
		_animStateSlide.time = t;
		_animStateSlide.enabled = true;
		_animCtr.Sample();
		_animStateSlide.enabled = false;
	}
	/////////////////////////////////////////////////////////////////////////////

	[Conditional("DISP_DEBUG_LOG")]
	void DebugMessage(string message)
	{
		DebugUtils.LogNormal(message);
	}

	void ST_Idle_Enter()
	{
		DebugMessage( "▲Reward SlideST_Idle_Enter" );
		ResetFlg();

		// アイドル状態のアニメーションをループ.
		_animCtr.Play(_animIdleLoopName);
	}

	void ST_Idle()
	{
		if(_onFingerMoveStart)
		{
			// スライド演出アニメーションを開始.
			_animCtr.Play(_animStateSlide.name);
			// Poses the first frame at once, so the switch from the idle loop shows no gap.
			ProcSample(0.0f);
			_stateMachine.SetNextStateImmediate( State.Slide );	// 即座に切り替え.
			return;
		}
	}
	//++++++++++++++++++++++++//

	void ST_Slide_Enter()
	{
		DebugMessage( "▲Reward SlideST_Slide_Enter" );
		ResetFlg();

		// スタート地点を確定.
		_startPos = _fingerPosLocal;
		_curFingerIdx = _fingerIdx;
	}

	void ST_Slide()
	{
		// スライドの長さ.
		float dx = _fingerPosLocal.x - _startPos.x;

		// スライドの長さに応じてアニメーションをサンプリング.
		ProcSampleByDeltaLength(dx);

		// Only the x component counts, and completion is checked before release, so a release at
		// full length still ends the effect.
		if(dx >= _slideCriteria)
		{
			// 演出完了.
			_stateMachine.SetNextStateImmediate( State.End );	// 即座に切り替え.
			return;
		}

		if(_onFingerUp)
		{
			_curPos = _fingerPosLocal;
			_stateMachine.SetNextStateImmediate( State.FadeToIdle );	// 即座に切り替え.
		}
		
	}
	////////////////////////////////////////////////////////////////////////

	void ST_FadeToIdle_Enter()
	{
		DebugMessage( "▲Reward SlideST_FadeToIdle_Enter" );
		ResetFlg();
	}

	void ST_FadeToIdle()
	{
		// Each frame covers 5 × deltaTime of the remaining distance, about 8% at 60 fps, so a
		// 100-unit gap falls below 0.01 after roughly 106 frames (about 1.8 s).
		_curPos = Vector2.Lerp( _curPos, _startPos, _resetSpringCoef * Time.deltaTime );

		float dx = _curPos.x - _startPos.x;
		ProcSampleByDeltaLength(dx);
		
		if(_onFingerMoveStart)
		{
			// スライドを再開.
			_stateMachine.SetNextStateImmediate( State.Slide );	// 即座に切り替え.
			return;
		}

		if(Mathf.Abs(dx) < 0.01f)
		{
			// 待機.
			_curPos = _startPos;
			_stateMachine.SetNextStateImmediate( State.Idle );	// 即座に切り替え.
			return;
		}
	}

		
	//--------------------------------------//

	/// <summary>
	/// 指を下したハンドラ
	/// </summary>
	void OnFingerDown(int fingerIndex, Vector2 fingerPos)
	{
		_fingerIdx = fingerIndex;

		// 指の情報を更新.
		_fingerPosLocal = ConvertScreenToLocal(fingerPos);

	}
	/// <summary>
	/// 指でのドラッグを開始したハンドラ
	/// </summary>
	void OnFingerMoveBegin(int fingerIndex, Vector2 fingerPos)
	{
        if (_curFingerIdx != fingerIndex)
        {
            // Stale or foreign fingers are ignored, which is why only the finger that began the
            // current slide can drive it.
            return;
        }

		_onFingerMoveStart = true;

		// 指の情報を更新.
		_fingerIdx = fingerIndex;
		_fingerPosLocal = ConvertScreenToLocal(fingerPos);

	}
	/// <summary>
	/// 指でのドラッグ中のハンドラ
	/// </summary>
	void OnFingerMove(int fingerIndex, Vector2 fingerPos)
	{
        if (_curFingerIdx != fingerIndex)
        {
            return;
        }

		// 指の情報を更新.
		_fingerIdx = fingerIndex;
		_fingerPosLocal = ConvertScreenToLocal(fingerPos);

	}
	/// <summary>
	/// 指を話したハンドラ
	/// </summary>
	void OnFingerUp(int fingerIndex, Vector2 fingerPos, float timeHeldDown)
	{
        if (_curFingerIdx != fingerIndex)
        {
            return;
        }
		_onFingerUp = true;

		// 指の情報を更新.
		_fingerIdx = fingerIndex;
		_fingerPosLocal = ConvertScreenToLocal(fingerPos);

	}

	/// <summary>
	/// スクリーン座標をローカル座標に変換する.
	/// </summary>
	/// <param name="v">スクリーン座標.</param>
	Vector2 ConvertScreenToLocal( Vector2 v)
	{
		// The camera is looked up once and cached, first among the parents and then by object
		// name; if none is found, the screen coordinates are returned unchanged.
		if(_2dCamera == null)
		{
			_2dCamera = GetComponentInParent<Camera>();
		}
		if(_2dCamera == null)
		{
			var obj = GameObject.Find("UI_Camera");
			if(obj != null)	_2dCamera = obj.GetComponent<Camera>();
		}
		if(_2dCamera == null){
			return v;
		}

		Vector3 wp = _2dCamera.ScreenToWorldPoint(new Vector3(v.x,v.y));

		// Converting into this object's local space puts dx in the same units as _slideCriteria.
		Vector3 lp = cachedTransform.InverseTransformPoint(wp);

		return new Vector2(lp.x,lp.y);
	}


	//----------------//

	/// <summary>
	/// タッチ操作をDebugログ出力.
	/// </summary>
	[Conditional("SHOW_DEBUG_INFO")]
	void DebugAddFingerGestureLog(MapCameraController.DebugFingerGestureLog.CallbackType e, string message = null)
	{

	}

}
