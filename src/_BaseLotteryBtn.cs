/*
 * Base type whose subclasses must implement Refresh to redraw themselves from a GachaButtonInfo.
 */
using UnityEngine;

public abstract class _BaseLotteryBtn : BaseObject
{
	public abstract void Refresh(GachaButtonInfo btnInfo);
}
