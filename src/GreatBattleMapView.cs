/*
 * Pans and zooms the board by shifting this object's local position while the camera stays still.
 * Update does the per-frame work. When no zoom is active it eases toward the point set by
 * FocusPoint. When a zoom is active it moves linearly from the position saved by ZoomPoint toward
 * a zoom target, and ResetZoom returns the board to that saved position. It also keeps the child
 * chara light hidden until the screen transition reports its Max state.
 */
using UnityEngine;
using GreatBattle;
using System;

// ボード
public class GreatBattleMapView : BaseObject
{
	// member
	private Board _board;
	/// <summary>
	/// Target on the board plane: x is compared with local x and y with local z.
	/// </summary>
	private Vector2 _forcusPoint = Vector2.zero;
	/// <summary>
	/// Seconds left in the current focus pan. Above zero means a pan is running.
	/// </summary>
	private float _duration;
	private Action _onFocusFinished;
	private bool _isZoomed;
	private float _zoomTime;
	private float _zoomErapsedTime;
	private Vector3 _zoomOffset;
	/// <summary>
	/// Position saved when a zoom starts; ResetZoom returns to it.
	/// </summary>
	private Vector3 _beforePosition = Vector3.zero;


	// キャラライトがロードされるまで隠す
	private WCRimHelper _charaLight;
	/// <summary>
	/// The light is switched off here and turned back on by Update, which then clears the reference
	/// so the check runs only once.
	/// </summary>
	void Awake() {
		// キャラライトオフ
		_charaLight = GetComponentInChildren<WCRimHelper>(true);
		if(_charaLight != null) {
			_charaLight.gameObject.SetActive(false);
		}
	}

	void Start ()
	{
		// 地面とマスのデコレーションを追加
		SetUpField();
		SetUpDecoration();
	}

	void Update ()
	{
		// 画面遷移終了後にキャラライトを表示する
		if(_charaLight != null && SequenceManager.GetTransitionState() == LoadingTransition.TransitionState.Max) {
			_charaLight.gameObject.SetActive(true);
			_charaLight = null;
		}

		var delta = Time.deltaTime;
		if(_isZoomed) {
			var rate = 1f;
			// A zoom time of zero or less leaves rate at 1, so the board jumps straight to the
			// zoom target.
			if(_zoomTime > 0f) {
				_zoomErapsedTime += delta;
				rate = _zoomErapsedTime/_zoomTime;
				rate = Mathf.Clamp01(rate);
			}

			var offset = _zoomOffset * rate;
			transform.localPosition = _beforePosition + offset;
		}
		else {
			// フォーカスポイントを探す
			if(_duration > 0f) {
				var dx = _forcusPoint.x - gameObject.transform.localPosition.x;
				var dz = _forcusPoint.y - gameObject.transform.localPosition.z;

				// Each frame moves a fraction of the remaining gap, one seventh in x and one
				// thirteenth in z, so the pan slows as it nears the target; a gap of 14 in x moves
				// 2 this frame.
				MoveBy(new Vector2(dx / 7f, dz / 13f));

				var sheer = 1f;
				// Within 1 unit of the target the pan ends at once, so the callback fires this
				// frame.
				if(dx * dx + dz * dz <= sheer * sheer) {
					_duration = 0f;
				}

				_duration -= delta;
				if(_duration <= 0f) {
					if(_onFocusFinished != null) {
						_onFocusFinished();
					}
				}
			}
		}
	}

	public void SetBoard(Board board)
	{
		_board = board;
	}

	public void FocusPoint(Vector2 point, float duration=3.5f, Action callback=null)
	{
		_forcusPoint = point;
		_duration = duration;
		_onFocusFinished = callback;
		if(duration <= 0f) {
			// A duration of zero or less moves the full gap in one step and fires the callback
			// right away.
			var dx = _forcusPoint.x - gameObject.transform.localPosition.x;
			var dz = _forcusPoint.y - gameObject.transform.localPosition.z;
			MoveBy(new Vector2(dx, dz));
			if(_onFocusFinished != null) {
				_onFocusFinished();
			}
		}
	}

	public void ZoomPoint(Vector2 point, float duration)
	{
		// A running pan is first snapped to its target so the zoom starts from a settled position.
		if(_duration > 0f) {
			FocusPoint(_forcusPoint, 0f, _onFocusFinished);
		}

		var targetPoint = new Vector3(point.x, cachedTransform.localPosition.y, point.y);
		var camera = Camera.main;
		var camPos = camera.transform.position;
		// Zeroing x on both points keeps the zoom vector in the y/z plane.
		camPos.x = 0f;
		var tarPos = targetPoint;
		tarPos.x = 0f;

		var v = camPos - tarPos;
		// The zoom target lies 30% of the way from the focus point toward the camera.
		var zv = v*0.3f;
		var newZoompos = targetPoint+zv;

		_isZoomed = true;
		_beforePosition = cachedTransform.localPosition;

		_zoomTime = duration;
		_zoomErapsedTime = 0f;
		_zoomOffset = newZoompos - cachedTransform.localPosition;
	}

	public void ResetZoom()
	{
		_isZoomed = false;
		_zoomOffset = Vector3.zero;
		cachedTransform.localPosition = _beforePosition;
	}

	void SetUpField()
	{
	}

	void SetUpDecoration()
	{
	}

	//!--- Util -----------------------------
	void MoveBy(Vector2 vector)
	{
		transform.localPosition = new Vector3(
			transform.localPosition.x + vector.x,
			transform.localPosition.y,
			transform.localPosition.z + vector.y);
	}

	//!--- 背景ライブラリ管理 -------------------------
	class BackGroundGlid
	{
		public GameObject gameObject;
	}
}
