/*
 * Wraps the exit button found among this object's children in Awake; callers add or clear click
 * handlers, which needs Awake to have run, and EnableButton does nothing.
 */
using UnityEngine;

public class OptionCommonExit : BaseObject
{
	private UIEventTrigger _evTrigger;

	public void EnableButton(bool b)
	{
	}

	public void SetActiveImpl(bool b)
	{
		cachedGameObject.SetActive(b);
	}

	public void SetEvent(EventDelegate ev)
	{
		_evTrigger.onClick.Add(ev);
	}

	public void ClearEvent()
	{
		_evTrigger.onClick.Clear();
	}

	private void Awake()
	{
		_evTrigger = GetComponentInChildren<UIEventTrigger>();
	}
}
