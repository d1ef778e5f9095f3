/*
 * Shows or hides two arrow sprites beside a scroll view to hint at which ends still have content,
 * updating them each time the scroll bar's value changes.
 */
using UnityEngine;

public class MapGuideArrow : BaseObject
{
	[SerializeField]
	private UIScrollView _scrollview;

	[SerializeField]
	private UIScrollBar _scrollbar;

	[SerializeField]
	private UISprite _spriteArrowLorUp;

	[SerializeField]
	private UISprite _spriteArrowRorDown;

	/// <summary>
	/// A scroll value at or below this counts as the start of the list; at the default 0, only an
	/// exact 0 counts.
	/// </summary>
	[SerializeField]
	[Range(0f, 0.1f)]
	private float _endZeroCriteria;

	[Range(0.9f, 1f)]
	[SerializeField]
	private float _endOneCriteria = 1f;

	private void Start()
	{
		if (_scrollbar != null)
		{
			EventDelegate.Add(_scrollbar.onChange, OnScrollValueChanged);
		}
	}

	private void OnScrollValueChanged()
	{
		if (_scrollview == null)
		{
			return;
		}
		if (_scrollbar == null)
		{
			return;
		}
		// When the content fits inside the view on an axis that can move, there is nothing to
		// scroll to, so both arrows are hidden.
		if ((_scrollview.canMoveHorizontally && !_scrollview.shouldMoveHorizontally) || (_scrollview.canMoveVertically && !_scrollview.shouldMoveVertically))
		{
			WidgetUtil.SafeEnableWidget(_spriteArrowLorUp, false);
			WidgetUtil.SafeEnableWidget(_spriteArrowRorDown, false);
			return;
		}
		float value = _scrollbar.value;
		// Example with the defaults 0 and 1: a value of 0 shows only the second arrow, 1 shows
		// only the first, and 0.5 shows both.
		if (value <= _endZeroCriteria)
		{
			WidgetUtil.SafeEnableWidget(_spriteArrowLorUp, false);
			WidgetUtil.SafeEnableWidget(_spriteArrowRorDown, true);
		}
		else if (value >= _endOneCriteria)
		{
			WidgetUtil.SafeEnableWidget(_spriteArrowLorUp, true);
			WidgetUtil.SafeEnableWidget(_spriteArrowRorDown, false);
		}
		else
		{
			WidgetUtil.SafeEnableWidget(_spriteArrowLorUp, true);
			WidgetUtil.SafeEnableWidget(_spriteArrowRorDown, true);
		}
	}
}
