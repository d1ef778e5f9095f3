/*
 * Keeps one pivot of a UIWidget in place while its transform scale changes, by moving the local
 * position by half the size change. A scale can come from the transform itself or from
 * _localScale, which the inspector or SetScale sets. A transform change takes precedence, and
 * _prevLocalScale records the last applied scale.
 */
using UnityEngine;

public class NGUIWidgetScaleHelper : BaseObject {

	[SerializeField] private UIWidget.Pivot	_localPivot	= UIWidget.Pivot.Center;
	[SerializeField] private Vector3		_localScale;

	private Vector3		_prevLocalScale;
	private UIWidget	_uiWidget;
	private Vector2		_widgetDefaultSize;	// local scaleが1の時のウィジェットの大きさ

	void Awake()
	{
		_localScale			= cachedTransform.localScale;
		_prevLocalScale		= _localScale;
		_uiWidget			= cachedGameObject.GetComponent<UIWidget>();
		// The size read at Awake is the base that every scale multiplies.
		_widgetDefaultSize	= _uiWidget.localSize;
	}
	
	void Update()
	{
		bool is_change = false;
		
		Vector3 current_local_scale = cachedTransform.localScale;
		
		if (current_local_scale != _prevLocalScale)
		{
			_localScale	= current_local_scale;
			
			is_change	= true;
		}
		else if (_localScale != _prevLocalScale)
		{
			// _localScale changed without the transform, so it is pushed to the transform here.
			cachedTransform.localScale	= _localScale;
			current_local_scale			= _localScale;
			
			is_change					= true;
		}

		if (is_change)
		{
			Vector2	prev_widget_size	= new Vector2(_prevLocalScale.x * _widgetDefaultSize.x, _prevLocalScale.y * _widgetDefaultSize.y);
			Vector2	widget_size			= new Vector2(current_local_scale.x * _widgetDefaultSize.x, current_local_scale.y * _widgetDefaultSize.y);
		
			Vector3	lclPos				= cachedTransform.localPosition;
		
			// Example: a 100x50 base going from scale 1 to 2 gives 200x100, a shift of 50x25.
			// TopLeft then moves x by +50 and y by -25, so the top-left corner stays put.
			Vector2	shift_size			= (widget_size - prev_widget_size) / 2;
			
			//下記switch文でスケールを拡大した際にウィジェット自信を移動する事でスケールさせたピボット位置を固定する
			//デフォルトのウィジェットの大きさを見ているので、上記とは逆の動きをさせる
			switch (_localPivot)
			{
				case UIWidget.Pivot.TopLeft:
					lclPos.x		+= shift_size.x;
					lclPos.y		-= shift_size.y;
					break;
				case UIWidget.Pivot.Top:
					lclPos.y		-= shift_size.y;
					break;
				case UIWidget.Pivot.TopRight:
					lclPos.x		-= shift_size.x;
					lclPos.y		-= shift_size.y;
					break;
				case UIWidget.Pivot.Left:
					lclPos.x		+= shift_size.x;
					break;
				case UIWidget.Pivot.Center:
					break;
				case UIWidget.Pivot.Right:
					lclPos.x		-= shift_size.x;
					break;
				case UIWidget.Pivot.BottomLeft:
					lclPos.x		+= shift_size.x;
					lclPos.y		+= shift_size.y;
					break;
				case UIWidget.Pivot.Bottom:
					lclPos.y		+= shift_size.y;
					break;
				case UIWidget.Pivot.BottomRight:
					lclPos.x		-= shift_size.x;
					lclPos.y		+= shift_size.y;
					break;
				default:
					Debug.LogWarning("Unknown Pivot.");
					break;
			}
		
			cachedTransform.localPosition	= lclPos;
		}

		_prevLocalScale	= _localScale;
	}

	/// <summary>
	/// ピボットをセットする
	/// </summary>
	/// <param name="pivot">Pivot.</param>
	public	void	SetPivot( UIWidget.Pivot pivot ){
		_localPivot	= pivot;
	}

	/// <summary>
	/// スケールをセットする。
	/// </summary>
	/// <param name="scale">Scale.</param>
	public	void	SetScale( float scale ){
		// Takes effect on the next Update, which sets the transform to the new scale and shifts
		// the position.
		_localScale	= new Vector2( scale, scale );
	}

}
