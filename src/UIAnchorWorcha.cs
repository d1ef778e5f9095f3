/*
 * Places and scales this transform against a fixed 1136x640 design frame instead of the UIRoot's
 * scaling. Start finds the UIRoot and its NGUIRootCustom, then Update moves the transform to a
 * corner, an edge or the centre. It uses half the visible width and height, adds the pixel offset
 * times the content scale, and sets a uniform scale. When _runOnlyOnce is set in play mode, the
 * component disables itself after one pass, and screen resizes rerun Update after Start. Updates
 * are skipped while an enabled Animation is playing.
 */
using UnityEngine;

/// <summary>
///  Anchorと違って、UIRootのスケーリングを無視しています。
/// </summary>
[ExecuteInEditMode]
public class UIAnchorWorcha : MonoBehaviour
{
	public enum Side
	{
		BottomLeft,
		Left,
		TopLeft,
		Top,
		TopRight,
		Right,
		BottomRight,
		Bottom,
		Center
	}

	public enum FitType
	{
		Width,
		Height
	}

	public Side _side = Side.Center;
	public FitType _eFitType;
	public bool _runOnlyOnce = true;
	
	/// <summary>Additional offset in pixels. Final value is (scale * pixelOffset).</summary>
	
	public Vector2 _pixelOffset = Vector2.zero;
	public bool _ignoreScale = false;
	
	public const float kIdealWidth = 1136.0f;
	public const float kIdealHeight = 640.0f;
	
	private Transform _trMy;
	private Animation _animMy;
	private UIRoot _UIRoot;
	private NGUIRootCustom _UIRootCustom;

	private bool _bStarted = false;
	
	void Awake()
	{
		_trMy = transform;
		_animMy = GetComponent<Animation>();
		UICamera.onScreenResize += ScreenSizeChanged;
	}
	
	void OnDestroy()
	{
		UICamera.onScreenResize -= ScreenSizeChanged;
	}
	
	void ScreenSizeChanged()
	{
		// After a run-once pass the component is disabled, so a resize has to call Update directly
		// to anchor again.
		if( _bStarted && _runOnlyOnce )
			Update();
	}

	void Start()
	{
		_UIRoot = NGUITools.FindInParents<UIRoot>(gameObject);

		if(_UIRoot != null)
			_UIRootCustom = _UIRoot.GetComponent<NGUIRootCustom>();

		Update();
		
		_bStarted = true;
	}

	void Update()
	{
		if(_animMy != null && _animMy.enabled == true && _animMy.isPlaying == true)
			return;

		Vector3 v = Vector2.zero;
		
		// Example: TopRight with a visible area of 1136x640 gives (568, 320) before the offset is
		// added.
		if (_side != Side.Center)
		{
			//left
			if(_side == Side.Right || _side == Side.TopRight || _side == Side.BottomRight)
				v.x = GetVisibleWidth() / 2;
			else if(_side == Side.Top || _side == Side.Center || _side == Side.Bottom)
				v.x = 0;
			else
				v.x = -(GetVisibleWidth() / 2);
			
			//bot top
			if(_side == Side.Top || _side == Side.TopRight || _side == Side.TopLeft)
				v.y = GetVisibleHeight() / 2;
			else if(_side == Side.Left || _side == Side.Center || _side == Side.Right)
				v.y = 0;
			else
				v.y = -(GetVisibleHeight() / 2);
		}
		
		//オフセットもスケールの影響を受ける
		float scale = GetContentScale();
		// Example: Width fit with a visible width of 1000 gives a scale of about 0.88, so a pixel
		// offset of 10 moves the transform about 8.8.
		v.x += _pixelOffset.x * scale;
		v.y += _pixelOffset.y * scale;
		
		if(_trMy.localPosition != v)
			_trMy.localPosition = v;
		
		// Disabling the component does not end this call, so the scale below is still applied.
		if(_runOnlyOnce && Application.isPlaying)
			this.enabled = false;
		
		float a = GetContentScale();
		if(_trMy.localScale.x != a)
			_trMy.localScale = new Vector3(a, a, a);
	}
	
	private float GetContentScale()
	{
		float scale = 1;
		
		if(_ignoreScale == false)
		{
			if(_eFitType == FitType.Width)
				scale = GetVisibleWidth() / kIdealWidth;
			else
				scale = GetVisibleHeight() / kIdealHeight;
		}
		
		return scale;
	}
	
	private float GetVisibleWidth()
	{
		if(_UIRootCustom == null)
			return kIdealWidth;
		
		// The visible width never goes above 1136, and it falls back to 1136 when there is no
		// NGUIRootCustom.
		return Mathf.Min(kIdealWidth, _UIRootCustom._manualWidth);
	}
	
	private float GetVisibleHeight()
	{
		if(_UIRoot == null)
			return kIdealHeight;
		
		return Mathf.Min(kIdealHeight, _UIRoot.manualHeight);
	}
}
