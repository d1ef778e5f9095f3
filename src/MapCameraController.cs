/*
 * Moves a Unity 3D map camera in response to one-finger drags, driven by a state machine. The
 * states are Idle, Trans (dragging) and IdleInertia (gliding after release), plus ZoomIn and
 * ZoomOut, which lerp toward positions set by SetZoomInfo. The gesture handlers only record the
 * finger index, the finger position and two flags. The state callbacks read these in UpdateOutside
 * to change state, and each state's update moves the camera. Reset must supply a camera before
 * UpdateOutside does anything, and OnEnableOutside and OnDisableOutside attach and detach the
 * handlers. In FollowFinger mode, screen-pixel deltas are scaled to world units at the ground
 * depth under the finger, and the result is corrected so a fixed world point stays inside the
 * view.
 */
using UnityEngine;
using System.Diagnostics;

/// <summary>
/// マップ描画カメラを制御するやつ.
/// </summary>
public class MapCameraController
{
	//++++++++++++++++++++++++//
	//--------------------//
	//******************************//

	/// <summary>
	/// カメラの追尾モード.
	/// </summary>
	public enum CameraFollowMode
	{
		/// <summary>
		/// ST_Trans moves the camera by each frame's raw finger delta and rejects out-of-range
		/// positions; IdleInertia does not move the camera in this mode.
		/// </summary>
		SimpleTrans = 0,	// タッチ位置へ追従しないシンプルなモード.
		FollowFinger		// タッチ位置へ追従するモード.
	}

	/// <summary>
	/// ステート.
	/// </summary>
	public enum State
	{
		Idle = 0,		// すべてが静止している.
		IdleInertia,	// カメラの慣性移動 + map描画ブロックの慣性移動.
		Trans,			// ユーザーによってカメラが移動している.
		ZoomIn,			// ズームイン中.
		ZoomOut,		// ズームアウト中.
		Wait,			// 待機
		End,
	};

	/// <summary>
	/// カメラ初期化記述子.
	/// </summary>
	public class ResetDesc
	{
		public Camera		_camera3D;	// カメラ.
	}

	/// <summary>
	/// ズーム情報.
	/// </summary>
	private class CameraZoomInfo
	{
		/// <summary>
		/// Compared against sqrMagnitude, so the zoom counts as finished within about 0.22 units of
		/// its target.
		/// </summary>
		public const float kZoomEndCriteria = 0.05f;		// ズーム完了とみなす距離の二乗.
		/// <summary>
		/// SetZoomInfo places the zoomed-in camera this far back along its own forward axis from
		/// the target point.
		/// </summary>
		public const float kCameraTargetDistance = 11.0f;	// ズーム時のターゲットからの距離.

		public Vector3 _srcPos;		// ズーム前の座標.
		public Vector3 _dstPos;		// ズーム後の座標.
	}

	////// タッチ操作をput_log.

	public class DebugFingerGestureLog
	{
		// ログ保持最大数.
		public const int kLogMax = 16;

		public enum CallbackType
		{
			OnFingerDown = 0,
			OnFingerMoveBegin,
			OnFingerMove,
			OnFingerUp,
			OnTwoFingerDragBegin,
			OnTwoFingerDragMove,
			OnTwoFingerDragEnd,
			OnRotateBegin,
			OnRotateMove,
			OnRotateEnd,
		};
		// コールバックのタイプ.
		public CallbackType _callbackType;

		// 補足メッセージ.
		public string _additionalMessage = null;
	}

	// 慣性の強さ係数.
	// たぶんカメラ追従距離に比例させると良い感じになるが...
	const float kInertiaCoef = 5.0f;

	private const float kCameraRotCoef			= 1.7f;

	private CameraFollowMode	_camFollowMode;		// カメラの追従モード.

	// カメラ.
	private Camera			_camera3D;			// 3Dカメラ.
	private Transform		_trCamera3D;		// 3Dカメラのトランスフォーム.

	/// <summary>
	/// Reset sets this to -1, and OnMoveBegin sets it only while Idle or IdleInertia; OnMove and
	/// OnFingerUp ignore every other finger index.
	/// </summary>
	private int				_fingerIndex;		// 現在ドラッグしている指のインデックス.
	private Vector2			_fingerPos;			// 現在ドラッグしている指の座標.
	private Vector2			_moveBeginPos;		// 移動しはじめの指の座標.
	private Vector2			_moveEndPos;		// 移動しおわりの指の座標.

	// フラグ.
	private bool			_flgOnFingerMoveBegin;	// OnFingerMoveBeginが呼ばれたかどうか.
	/// <summary>
	/// Both flags are written by the gesture handlers and cleared by ResetFlg when Idle,
	/// IdleInertia or Trans is entered, so only events after entry count.
	/// </summary>
	private bool			_flgOnFingerUp;			// OnFingerUpが呼ばれたかどうか.

	// ステートマシン.
	private StateMachineWithTransition<State>	_stateMachine;

	// 画面の移動先を決定するタッチの制御インスタンス.
	private ITouchController _touchSchool;

	// カメラの初期座標と初期回転.
	private readonly Vector3 CamInitPos = new Vector3(-35.0f, 33.0f, 36.0f);
	/// <summary>
	/// Reset applies these as local position and Euler angles (pitch 35, yaw 135, no roll).
	/// </summary>
	private readonly Vector3 CamInitRotate = new Vector3(35.0f, 135.0f, 0f);

	// カメラの移動範囲.
	private readonly float CameraPosXMin = -40.0f;
	/// <summary>
	/// These bounds are checked only in SimpleTrans mode, and the checks are strict, so a position
	/// exactly on a bound is rejected too.
	/// </summary>
	private readonly float CameraPosXMax = 40.0f;
	private readonly float CameraPosYMin = 10.0f;
	private readonly float CameraPosYMax = 35.0f;

	private float _cameraRotCoef = kCameraRotCoef;

	//++++++++++++++++++++++++//
	//--------------------//
	//******************************//

	private MapCameraInfo				_CamfollowFingerInfo
							= new MapCameraInfo();		// 指に追随する移動を行う時のカメラ情報.

	/// <summary>
	/// Filled by SetZoomInfo; the zoom states and the instant zoom methods move the camera to
	/// _dstPos or _srcPos.
	/// </summary>
	private CameraZoomInfo				_CamZoomInfo
							= new CameraZoomInfo();


	private	bool					_isInited = false;		// 初期化済みかどうか.


	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public MapCameraController(ITouchController touchschool)
	{
		_touchSchool = touchschool;

		_stateMachine = new StateMachineWithTransition<State>(State.Idle, ToString());

		// 追従モード取得.
		_camFollowMode = CameraFollowMode.FollowFinger;

		// Must run after the state machine exists, because it registers every state's callbacks on
		// it.
		SetupState();
	}


	/// <summary>
	/// カメラのステートを変更.
	/// </summary>
	public void SetState(State e)
	{
		// The request is only queued; UpdateOutside calls Transition before Update on each frame.
		_stateMachine.SetNextState(e);
	}

	/// <summary>
	/// ズームイン（演出なし）
	/// </summary>
	public void ZoomInInstant()
	{
		// SetZoomInfo must have run first; otherwise _dstPos is still its default zero vector.
		_trCamera3D.position = _CamZoomInfo._dstPos;
	}

	/// <summary>
	/// ズームアウト（演出なし）
	/// </summary>
	public void ZoomOutInstant()
	{
		_trCamera3D.position = _CamZoomInfo._srcPos;
	}

	/// <summary>
	/// Stores the current world position as the zoom-out point and puts the zoom-in point 11 units
	/// behind the target along the camera's view, raised 1 unit. With the Reset rotation, forward
	/// is about (0.579, -0.574, -0.579), so a target at the origin gives about (-6.37, 7.31, 6.37).
	/// </summary>
	public void SetZoomInfo(Vector3 targetPos)
	{
		_CamZoomInfo._srcPos = _trCamera3D.position;
		_CamZoomInfo._dstPos = -_trCamera3D.forward * CameraZoomInfo.kCameraTargetDistance + targetPos;
		_CamZoomInfo._dstPos += new Vector3(0.0f,1.0f,0.0f);
	}

	/// <summary>
	/// ズームイン先に到達していないかどうか.
	/// </summary>
	public bool IsCameraZoomIn()
	{
		// Returns true while the camera is still farther than the threshold from _dstPos, so a
		// caller can keep ZoomIn running until this turns false.
		bool result = false;
		var SqrMagnitude = (_trCamera3D.position - _CamZoomInfo._dstPos).sqrMagnitude;
		if(SqrMagnitude > CameraZoomInfo.kZoomEndCriteria)
		{
			result = true;
		}

		return result;
	}

	/// <summary>
	/// Same test against _srcPos: returns true while the zoom-out has not yet arrived.
	/// </summary>
	public bool IsCameraZoomOut()
	{
		bool result = false;
		var SqrMagnitude = (_trCamera3D.position - _CamZoomInfo._srcPos).sqrMagnitude;
		if(SqrMagnitude > CameraZoomInfo.kZoomEndCriteria)
		{
			result = true;
		}

		return result;
	}


	//////---------------------------------------------------------------------

	/// <summary>
	/// 初期化.
	/// </summary>
	public void Reset(ResetDesc desc)
	{
		// desc and its camera must be non-null, because the transform is read straight away.
		_camera3D = desc._camera3D;
		_trCamera3D = _camera3D.transform;
		_trCamera3D.localPosition = CamInitPos;
		_trCamera3D.localRotation = Quaternion.Euler(CamInitRotate);

		_fingerIndex = -1;
		_fingerPos = Vector2.zero;
		_moveBeginPos = Vector2.zero;
		_moveEndPos = Vector2.zero;

		_isInited = true;

		// 情報を全て初期化.
		_CamfollowFingerInfo.Reset();

		// Entering Idle clears both gesture flags through ST_Idle_Enter.
		_stateMachine.SetNextState(State.Idle);
	}

	/// <summary>
	/// ステートをセットアップ.
	/// </summary>
	private void SetupState()
	{
		// 登録順はEState列挙体の並びと同じにしておくこと.

		_stateMachine.Add(State.Idle, ST_Idle_Enter	, ST_Idle_Reason, null, null);
		// The callbacks passed are enter, reason, update and exit, as ST_ZoomOut_Exit in the last
		// slot shows; the zoom states have no reason callback, so they are left only through
		// SetState.
		_stateMachine.Add(State.IdleInertia, ST_IdleInertia_Enter	, ST_IdleInertia_Reason	, ST_IdleInertia, null);
		_stateMachine.Add(State.Trans, ST_Trans_Enter	, ST_Trans_Reason	, ST_Trans, null);
		_stateMachine.Add(State.ZoomIn, null, null	, ST_ZoomIn, null);
		_stateMachine.Add(State.ZoomOut, null, null	, ST_ZoomOut, ST_ZoomOut_Exit);
	}


	//////---------------------------------------------------------------------


	/// <summary>
	/// 更新.
	/// </summary>
	public void UpdateOutside()
	{
		// Nothing runs until Reset has given the controller a camera.
		if(!_isInited){
			return;
		}

		// Transition comes first, so a state change that a handler requested during the previous
		// frame takes effect before this frame's per-state update.
		_stateMachine.Transition();
		_stateMachine.Update();
	}

	/// <summary>
	/// OnGUI.
	/// </summary>
	public void OnGUIOutside()
	{
	}

	/// <summary>
	/// フラグをリセット.
	/// </summary>
	private void ResetFlg()
	{
		_flgOnFingerUp = false;
		_flgOnFingerMoveBegin = false;
	}

	private void ST_Idle_Enter()
	{
		ResetFlg();
	}

	private void ST_Idle_Reason()
	{
		// A drag that starts while the camera is at rest switches to Trans on the next transition.
		if(_flgOnFingerMoveBegin)
		{
			_stateMachine.SetNextState(State.Trans);
			return;
		}
	}

	private void ST_IdleInertia_Enter()
	{
		ResetFlg();
	}

	private void ST_IdleInertia_Reason()
	{
		if(_flgOnFingerMoveBegin)
		{
			// 慣性での移動中に指での移動に遷移.
			_stateMachine.SetNextState(State.Trans);
			return;
		}
	}


	private void ST_IdleInertia()
	{
		// カメラの移動.
		if (_camFollowMode == CameraFollowMode.FollowFinger)
		{
			// The lerp factor is 5 times the frame time. At 60 fps this is about 0.083, so each
			// frame covers roughly 8% of the remaining gap, and any frame longer than 0.2 s snaps
			// the camera to the target.
			_trCamera3D.position = Vector3.Lerp(_trCamera3D.position, _CamfollowFingerInfo._DstCameraPos, kInertiaCoef * Time.deltaTime);
		}
	}

	private void ST_Trans_Enter()
	{
		// This call compiles away unless SHOW_DEBUG_INFO is defined.
		DebugAddFingerGestureLog( DebugFingerGestureLog.CallbackType.OnTwoFingerDragBegin );
		ResetFlg();

		// カメラの追従モードに応じて、処理を分岐する.
		if(_camFollowMode == CameraFollowMode.SimpleTrans)
		{
		}
		else if(_camFollowMode == CameraFollowMode.FollowFinger)
		{
			// メートル/ピクセル比を算出.
			_CamfollowFingerInfo._fMeterPerPixel = CalcMeterPerPixel(_fingerPos);

			// プレス開始時の情報を更新.
			_CamfollowFingerInfo._vMoveFirstPressPos = _fingerPos;
			// Every drag frame rebuilds the position from this start pose plus the total finger
			// offset, so errors do not pile up from frame to frame.
			_CamfollowFingerInfo._vCamLocalPosFirstPress = _trCamera3D.localPosition;
		}
	}

	private void ST_Trans_Reason()
	{
		if(_flgOnFingerUp)
		{
			// カメラの追従モードに応じて、処理を分岐する.
			if(_camFollowMode == CameraFollowMode.SimpleTrans)
			{
			}
			else if(_camFollowMode == CameraFollowMode.FollowFinger)
			{
				// スクリーンの移動先
				Vector2 vMoveToScreenPos = _CamfollowFingerInfo.GetScreenOffset( _fingerPos ) + _fingerPos;
				
				// スクリーン原点からのカメラ座標移動オフセット量を算出.
				Vector2 vMoreToScreenPos = CalcCameraTrans(vMoveToScreenPos, _CamfollowFingerInfo._vMoveFirstPressPos, _CamfollowFingerInfo._fMeterPerPixel);

				// カメラ座標の移動先を
				Vector3 vNewCameraPos = vMoreToScreenPos.x * _trCamera3D.right
									  + vMoreToScreenPos.y * _trCamera3D.up
									  + _CamfollowFingerInfo._vCamLocalPosFirstPress;
			
				// ちょっとめり込んでも大丈夫な箇所だけ抽出して、めり込みすぎないようにする.
				_CamfollowFingerInfo._DstCameraPos = LimitCameraWorldPos(_trCamera3D, vNewCameraPos);
			}

			// フィニッシュ.
			_stateMachine.SetNextState(State.IdleInertia);
		}
	}

	private void ST_Trans()
	{
		// カメラの追従モードに応じて、処理を分岐する.
		if(_camFollowMode == CameraFollowMode.SimpleTrans)
		{
			// FingerMoveを取らないので毎フレーム取る
			_moveEndPos = _fingerPos;

			// This is a per-frame delta, because _moveBeginPos is overwritten with the current
			// position just below.
			Vector2 MoveSpeed = _moveEndPos - _moveBeginPos;
			
			Vector3	pos = _trCamera3D.localPosition;
			Vector3 forward = _trCamera3D.forward;
			Vector3 right = _trCamera3D.right;
			right.y = 0.0f;

			_moveBeginPos = _moveEndPos;

			// The two offsets add up: x moves the camera 0.028 units per pixel against the
			// flattened right axis, and y moves it 0.01 along forward and 0.02 downward. A
			// 10-pixel move to the right shifts the camera 0.28 units to the left.
			pos += right * MoveSpeed.x * 0.0080f * -1.0f + forward * MoveSpeed.y * 0.01f;
			pos += right * MoveSpeed.x * 0.02f * -1.0f +  Vector3.up * MoveSpeed.y * 0.02f * -1.0f;

			// If any coordinate leaves its range, the whole move is dropped, so the camera stops
			// at its last in-range position instead of sliding along the edge.
			if(pos.x > CameraPosXMin && pos.x < CameraPosXMax
			&& pos.y > CameraPosYMin && pos.y < CameraPosYMax
			)
			{
				_trCamera3D.localPosition = pos;
			}
		}
		else if(_camFollowMode == CameraFollowMode.FollowFinger)
		{
			// 最終プレス座標をデータプール.
			_CamfollowFingerInfo.PushOldFingerPos( _fingerPos );

			// スクリーン原点からのカメラ座標移動オフセット量を算出.
			Vector2 vMoreToScreenPos = CalcCameraTrans(_fingerPos, _CamfollowFingerInfo._vMoveFirstPressPos, _CamfollowFingerInfo._fMeterPerPixel);
				
			// プレス開始した時の位置に戻して、オフセットを足し込む.
			_trCamera3D.localPosition = _CamfollowFingerInfo._vCamLocalPosFirstPress;
			// The offset is in world units, already negated by CalcCameraTrans, and it is applied
			// along the camera's local x and y axes.
			_trCamera3D.Translate( vMoreToScreenPos,Space.Self );

			// ちょっとめり込んでも大丈夫な箇所だけ抽出して、めり込みすぎないようにする.
			_trCamera3D.position = LimitCameraWorldPos(_trCamera3D, _trCamera3D.position);
		}
	}

	private void ST_ZoomIn()
	{
		// No state leaves ZoomIn by itself, so a caller has to poll IsCameraZoomIn and then call
		// SetState.
		_trCamera3D.position = Vector3.Lerp(_trCamera3D.position, _CamZoomInfo._dstPos, 10.0f * Time.deltaTime);
	}

	private void ST_ZoomOut()
	{
		// Zooming out uses a slower factor (6) than zooming in (10).
		_trCamera3D.position = Vector3.Lerp(_trCamera3D.position, _CamZoomInfo._srcPos, 6.0f * Time.deltaTime);
	}

	private void ST_ZoomOut_Exit()
	{
		// On leaving ZoomOut, the camera snaps to the recorded start, removing the small gap the
		// lerp never closes.
		_trCamera3D.localPosition = _CamZoomInfo._srcPos;
	}


	/// <summary>
	/// イベントハンドラを登録：カメラ処理有効化.
	/// </summary>
	public void OnEnableOutside()
	{
		// These are static events, so they hold a reference to this instance until
		// OnDisableOutside removes the same handlers.
		FingerGestures.OnFingerDown			+= OnFingerDown;
		FingerGestures.OnFingerUp			+= OnFingerUp;
		FingerGestures.OnFingerMoveBegin	+= OnMoveBegin;
		FingerGestures.OnFingerMove			+= OnMove;
		_touchSchool.AddRotationBegin		( OnRotationBegin );
		_touchSchool.AddRotationMove		( OnRotateMove );
		_touchSchool.AddRotationEnd			( OnRotateEnd );
	}

	/// <summary>
	/// イベントハンドラを解除：カメラ処理無効化.
	/// </summary>
	public void OnDisableOutside()
	{
		FingerGestures.OnFingerDown			-= OnFingerDown;
		FingerGestures.OnFingerUp			-= OnFingerUp;
		FingerGestures.OnFingerMoveBegin	-= OnMoveBegin;
		FingerGestures.OnFingerMove			-= OnMove;
		_touchSchool.RemoveRotationBegin		( OnRotationBegin );
		_touchSchool.RemoveRotationMove			( OnRotateMove );
		_touchSchool.RemoveRotationEnd			( OnRotateEnd );
	}

	/// <summary>
	/// 指を下したハンドラ.
	/// </summary>
	void OnFingerDown(int fingerIndex, Vector2 fingerPos)
	{
		// 最終プレス座標をクリアーして、押下開始したポイントをキープ.
		_CamfollowFingerInfo.ClearOldFingerPos();
		// The touch-down point becomes the first entry of the drag history.
		_CamfollowFingerInfo.PushOldFingerPos( fingerPos );

	}

	/// <summary>
	/// 指での移動を開始したハンドラ.
	/// </summary>
	void OnMoveBegin(int fingerIndex, Vector2 fingerPos)
	{
		State currentState = _stateMachine.CurrentState;
		// A drag is accepted only when the camera is at rest or gliding; starting one also picks
		// the finger that OnMove and OnFingerUp will follow.
		if(currentState == State.Idle || State.IdleInertia == currentState)
		{
			_flgOnFingerMoveBegin = true;

			// 指の情報を更新.
			_fingerIndex = fingerIndex;
			_fingerPos = fingerPos;

		}
	}

	/// <summary>
	/// 指で移動中のハンドラ.
	/// </summary>
	void OnMove(int fingerIndex, Vector2 fingerPos)
	{
        // Before any accepted drag, _fingerIndex is -1, so every move event is ignored.
        if (_fingerIndex != fingerIndex)
        {
            return;
        }

		// 指の情報を更新.
		_fingerPos = fingerPos;

	}
	/// <summary>
	/// 指を話したハンドラ.
	/// </summary>
	void OnFingerUp(int fingerIndex, Vector2 fingerPos, float timeHeldDown)
	{
        if (_fingerIndex != fingerIndex)
        {
            return;
        }

		// ST_Trans_Reason reads this flag to finish the drag.
		_flgOnFingerUp = true;

		// 指の情報を更新.
		_fingerPos = fingerPos;

	}

	////// 回転ジェスチャーのコールバック

	void OnRotationBegin( Vector2 fingerPos1, Vector2 fingerPos2 )
	{
		DebugAddFingerGestureLog( DebugFingerGestureLog.CallbackType.OnRotateBegin );
	}

	void OnRotateMove( Vector2 fingerPos1, Vector2 fingerPos2, float rotateionAngleDelta )
	{
	}

	void OnRotateEnd( Vector2 fingerPos1, Vector2 fingerPos2, float totalRotatationAngle )
	{
		DebugAddFingerGestureLog( DebugFingerGestureLog.CallbackType.OnRotateEnd );
	}


	////// 内部計算メソッド.

	/// <summary>
	/// スクリーン座標に対応するワールド空間での交差点座標を計算する.
	/// </summary>
	private Vector3 CalcWorldHitPos(Vector3 vScreenPos, out float fDepth)
	{
		// The Vector2 screen position becomes a Vector3 with z = 0, which is enough to build the
		// ray.
		Ray CamRay = _camera3D.ScreenPointToRay(vScreenPos);

		// 交差点座標を取得する処理
		Vector3 vWorldScreenHitPos;
		float fRayCast = 0.0f;
		
		RaycastHit hit;
		
		// 地面とのレイキャストで率の情報に使う地面の座標を取得する
		int LayerMask = RenderLayer.GetLayerMask(RenderLayer.ID.Default);
		// Casts up to 100 units against the Default render layer to find the ground under the
		// screen point.
		if ( Physics.Raycast(CamRay, out hit, 100, LayerMask) )
		{
			vWorldScreenHitPos = hit.point;
			fRayCast = hit.distance;
		}
		else
		{
			// 地面で取れなかったら x=0 y=0 z=0 で平面取って交差点新規取得
			Plane fakeGround = new Plane(Vector3.up, 0f);
			fakeGround.Raycast(CamRay, out fRayCast);
			vWorldScreenHitPos = CamRay.origin + CamRay.direction * fRayCast;
		}

		// カメラと交差点のデプスを計算
		float fAngle = Vector3.Angle(CamRay.direction, _trCamera3D.forward);
		// Projects the hit distance onto the view axis. For example, a distance of 20 at 10
		// degrees off-axis gives a depth of about 19.7.
		fDepth = fRayCast * Mathf.Cos(fAngle * Mathf.Deg2Rad);

		return vWorldScreenHitPos;
	}
	/// <summary>
	/// メートル/ピクセル比を算出.
	/// </summary>
	private float CalcMeterPerPixel(Vector2 vScreenPos)
	{
		float fDepth;
		Vector3 vHitPos = CalcWorldHitPos(vScreenPos,out fDepth);

		// 奥行きからメートル/ピクセル比を経由して座標計算
		float fFrustumHeight = 2.0f * fDepth * Mathf.Tan(_camera3D.fieldOfView * 0.5f * Mathf.Deg2Rad);
		// Frustum height at that depth is 2 times the depth times tan(fov/2). With depth 40 and a
		// 60-degree fov this is about 46.2 units, which on a 1080-pixel-high screen gives about
		// 0.043 units per pixel.
		float fMeterPerPixel = fFrustumHeight / Screen.height;
		return fMeterPerPixel;
	}
	/// <summary>
	/// スクリーン座標の移動先からスクリーン座標の移動元へカメラ座標がどのくらいオフセットすべきか算出する.
	/// </summary>
	private Vector2 CalcCameraTrans(Vector2 vDstPos, Vector2 vSrcPos, float fMeterPerPixel)
	{
		Vector2 vScreenPosDelta = vDstPos - vSrcPos;
		vScreenPosDelta *= fMeterPerPixel;

		// マップなので逆さま
		vScreenPosDelta = -vScreenPosDelta;

		return vScreenPosDelta;
	}

	/// <summary>
	/// カメラが移動してほしくない値に設定した場合のための制限処理.
	/// </summary>
	/// <param name="trCamera">カメラの座標</param>
	/// <param name="newCameraPos">カメラのポジション</param>
	/// <returns></returns>
	private Vector3 LimitCameraWorldPos(Transform trCamera, Vector3 newCameraPos)
	{
		// @@ 画面外に出さないように制限をかけています
		// @@ 無駄に押して画面外に出てもはみ出た部分を戻すように処理をしています
		Vector3[] points = { new Vector3( 0.0f, 2.0f, 0.0f ) };

		
		// 一旦出す
		Vector3 defPos = trCamera.position;
		// The camera is moved to the candidate position because CalcOffsetForEncapsulate projects
		// through the current camera; it is moved back before returning, so the caller's transform
		// is left unchanged.
		trCamera.position = newCameraPos;
		
		Vector3 fMinOffset = Vector3.zero;
		float fOffset = float.MaxValue;

		int n = points.Length;
		for(int i=0;i<n;++i)
		{
			Vector3 offset = CalcOffsetForEncapsulate(points[i]);
			float magnitude = offset.magnitude;
			if(magnitude<fOffset)
			{
				fOffset = magnitude;
				fMinOffset = offset;
			}
		}
		// 最小オフセット分補正.
		newCameraPos += fMinOffset;

		trCamera.position = defPos;
		return newCameraPos;
	}

	/// <summary>
	/// 指定した座標がカメラのビューポートに収まるのに、どれだけ補正が必要か算出.
	/// 注意：指定した座標が近くてViewPortの座標が元々範囲外ならば、補正が掛かる. 
	/// </summary>
	private Vector3 CalcOffsetForEncapsulate(Vector3 wPos)
	{
		// Only viewport x and y are clamped to 0..1 and the depth z is kept, so the limit point
		// lies at the same depth on the view edge; a point already inside gives a zero offset.
		Vector3 vViewPort = _camera3D.WorldToViewportPoint(wPos);
		if(vViewPort.x < 0.0f){
			vViewPort.x = 0.0f;
		}else if(vViewPort.x > 1.0f){
			vViewPort.x = 1.0f;
		}
		if(vViewPort.y < 0.0f){
			vViewPort.y = 0.0f;
		}else if(vViewPort.y > 1.0f){
			vViewPort.y = 1.0f;
		}
		Vector3 wLimitPos = _camera3D.ViewportToWorldPoint(vViewPort);
		return wPos - wLimitPos;
	}

	/// <summary>
	/// タッチ操作をDebugログ出力.
	/// </summary>
	[Conditional("SHOW_DEBUG_INFO")]
	void DebugAddFingerGestureLog(DebugFingerGestureLog.CallbackType e, string message = null)
	{

	}

}
