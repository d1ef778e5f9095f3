/*
 * Tracks an effect made of one Animation and optional tweeners, and calls a registered callback
 * once, from Update, after all of them have finished.
 */
using System;
using UnityEngine;

public class MapCommonEffect : BaseObject
{
	[SerializeField]
	private Animation _animCtr;

	[SerializeField]
	private UITweener[] _twArr;

	private Action _onFinished;

	private void Update()
	{
		if (IsDone() && _onFinished != null)
		{
			_onFinished();
			_onFinished = null;
		}
	}

	/// <summary>
	/// Replaces any earlier callback; if nothing is playing, it fires on the next Update.
	/// </summary>
	public void RegisterCallback(Action onFinished)
	{
		_onFinished = onFinished;
	}

	public void PlayAnim(string sz)
	{
		if (_animCtr != null)
		{
			_animCtr.Play(sz, PlayMode.StopAll);
		}
	}

	/// <summary>
	/// Done when the animation is not playing and every non-null tweener has reached factor 1;
	/// missing components count as done.
	/// </summary>
	public bool IsDone()
	{
		if (_animCtr != null && _animCtr.isPlaying)
		{
			return false;
		}
		if (_twArr != null)
		{
			UITweener[] twArr = _twArr;
			foreach (UITweener uITweener in twArr)
			{
				if (uITweener != null && uITweener.tweenFactor < 1f)
				{
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Returns the time of the first enabled animation state, or 0 when none is enabled.
	/// </summary>
	public float GetCurrentTime()
	{
		if (_animCtr != null)
		{
			foreach (AnimationState item in _animCtr)
			{
				if (item.enabled)
				{
					return item.time;
				}
			}
			return 0f;
		}
		return 0f;
	}

	/// <summary>
	/// Sets the time on every enabled animation state, not just the first.
	/// </summary>
	public void SetCurrentTime(float f)
	{
		if (_animCtr != null)
		{
			foreach (AnimationState item in _animCtr)
			{
				if (item.enabled)
				{
					item.time = f;
				}
			}
		}
	}
}
