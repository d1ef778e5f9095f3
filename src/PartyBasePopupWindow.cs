/*
 * Base popup whose close button, background cover and the Android back key all call the close
 * callback passed to InitWindow. BringIn activates the window and plays its scale tween forward.
 * Dismiss plays the tween in reverse and then deactivates the window.
 */
using System;
using UnityEngine;

public class PartyBasePopupWindow : BaseObject
{
	public UIEventTrigger _evTriggerClose;

	public UIEventTrigger _evTriggerCover;

	public Transform _transCover;

	public TweenScale _twScale;

	private GameObject _owner;

	private Action _onClickCallBack;

	protected GameObject Owner
	{
		get
		{
			return _owner;
		}
	}

	private void Start()
	{
		_evTriggerClose.onClick.Add(new EventDelegate(EventClickClose));
		_evTriggerCover.onClick.Add(new EventDelegate(EventClickClose));
		if (_twScale != null)
		{
			_twScale.ResetToBeginning();
		}
	}

	private void Update()
	{
		// The back key is ignored while SequenceManager reports a block.
		if (SequenceManager.IsAndroidBack() && !SequenceManager.GetBlockFlag())
		{
			EventClickClose();
		}
	}

	protected void InitWindow(GameObject owner, Action onClickCloseCB)
	{
		_owner = owner;
		_onClickCallBack = onClickCloseCB;
		_transCover.localPosition = Vector3.zero;
		_transCover.position = Vector3.zero;
	}

	protected void EventClickClose()
	{
		// Without an owner and a callback, close clicks do nothing, so InitWindow must run first.
		if (_owner != null && _onClickCallBack != null)
		{
			Sound.SE.PlaySE("SE_CANCEL");
			_onClickCallBack();
		}
	}

	public void BringIn()
	{
		base.gameObject.SetActive(true);
		if (_twScale != null)
		{
			_twScale.PlayForward();
		}
	}

	/// <summary>
	/// Without a scale tween, Dismiss hides the window at once; otherwise Hide is reached
	/// through the tween's finish callback.
	/// </summary>
	public void Dismiss()
	{
		if (_twScale != null)
		{
			_twScale.SetOnFinished(Hide);
			_twScale.PlayReverse();
		}
		else
		{
			Hide();
		}
	}

	protected void Hide()
	{
		if (_twScale != null)
		{
			// Hide removes itself from the tween's finish list. Otherwise the next BringIn, which
			// plays the same tween forward, would hide the window again when it ended.
			_twScale.RemoveOnFinished(new EventDelegate(Hide));
		}
		base.gameObject.SetActive(false);
	}
}
