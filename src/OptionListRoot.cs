/*
 * Brings the list in by playing every UITweener on this object forward from 0, and dismisses it by
 * playing them in reverse from 1. The IsDone methods poll tweenFactor; Awake must collect the
 * tweeners first.
 */
using System;
using UnityEngine;

public class OptionListRoot : BaseObject
{
	//==============================================================================
	// 変数
	//==============================================================================
	// TweenPostion配列
	private UITweener[]	_twArr	= null;
	//==============================================================================
	// 関数
	//==============================================================================
	public void Bringin()
	{
		Array.ForEach(_twArr, p=>
		              {
			p.tweenFactor = 0.0f;
			p.PlayForward();
		});
	}

	public bool IsDoneBringin()
	{
		bool isDone = true;
		Array.ForEach(_twArr, p=>
		              {
			// Done only when every tweener has reached 1; with no tweeners it reports done at
			// once.
			isDone &= p.tweenFactor >= 1.0f;
		});
		
		return isDone;
	}

	// 退場
	public void Dismiss()
	{
		Array.ForEach(_twArr, p=>
		              {
			p.tweenFactor = 1.0f;
			p.PlayReverse();
		});
	}

	public bool IsDoneDismiss()
	{
		bool isDone = true;
		Array.ForEach(_twArr, p=>
		              {
			// Done only when every tweener is back at 0 or below.
			isDone &= p.tweenFactor <= 0.0f;
		});
		
		return isDone;
	}

	private void Awake()
	{
		_twArr = GetComponents<UITweener>();
	}
}
