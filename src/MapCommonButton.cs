/*
 * Relays a click from the object's UIEventTrigger to a callback, passing the index given to Init,
 * after playing a touch sound.
 */
using System;

public class MapCommonButton : BaseObject
{
	private Action<int> _clickCallback;

	private int _index;

	public void Init(Action<int> callback, int index)
	{
		_clickCallback = callback;
		_index = index;
	}

	public void ClearEventTrigger()
	{
		UIEventTrigger componentWarn = WidgetUtil.GetComponentWarn<UIEventTrigger>(this);
		if (componentWarn != null)
		{
			componentWarn.onClick.Clear();
		}
	}

	/// <summary>
	/// Editor-time wiring: replaces any onClick handlers with OnClickElem, which ClearEventTrigger
	/// removes again.
	/// </summary>
	private void Reset()
	{
		UIEventTrigger componentWarn = WidgetUtil.GetComponentWarn<UIEventTrigger>(this);
		if (componentWarn != null)
		{
			componentWarn.onClick.Clear();
			componentWarn.onClick.Add(new EventDelegate(OnClickElem));
		}
	}

	/// <summary>
	/// The sound plays even when Init has not set a callback.
	/// </summary>
	public void OnClickElem()
	{
		Sound.SE.PlaySE("SE_HANYOU_TOUCH_04", null);
		if (_clickCallback != null)
		{
			_clickCallback(_index);
		}
	}
}
