/*
 * Shows a summed level and an owned-over-total count in two child labels found by path in Awake.
 * Refresh writes both, and a label that was not found is skipped. Example: 3 owned of 10 shows as
 * 3/10.
 */
using UnityEngine;

public class OptionRevenantValue : BaseObject
{
	private UILabel _labelAllLevel;
	private UILabel _labelTotal;

	public const string kResPath = "2D_WC/Prefab/Option/Revenant/OptionRevenantValue";
	void Awake()
	{
		this._labelAllLevel = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "Panel_Value/LabelOwnRate");
		this._labelTotal = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "Panel_Value/LabelOwn");
	}

	public void Refresh(int lv, int heroTotal, int heroMax)
	{
		SetAllLevel(lv);
		SetTotal(heroTotal, heroMax);
	}

	private void SetAllLevel(int lv)
	{
		if (this._labelAllLevel != null)
		{
			this._labelAllLevel.text = string.Format("{0}", lv);
		}
	}

	private void SetTotal(int n, int max)
	{
		if (this._labelTotal != null)
		{
			this._labelTotal.text = string.Format("{0}/{1}", n, max);
		}
	}
}
