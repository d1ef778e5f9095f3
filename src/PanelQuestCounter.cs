/*
 * Shows a quest count label that hides itself whenever the count is below 1.
 */
using UnityEngine;

public class PanelQuestCounter : BaseObject
{
	public const string kResPath = "2D_WC/Prefab/Map/Panel_QuestCounter";

	[SerializeField]
	private UILabel _labelNum;

	/// <summary>
	/// Starting at -1 makes the first SetNum call update the label and visibility, even for 0.
	/// </summary>
	private int _curNum = -1;

	public void SetActiveImpl(bool b)
	{
		cachedGameObject.SetActive(b);
	}

	public void SetNum(int num)
	{
		// A repeated value is skipped, so the label and active state change only when the number
		// does.
		if (num != _curNum)
		{
			_curNum = num;
			WidgetUtil.SafeSetLabel(_labelNum, num.ToString());
			SetActiveImpl(num >= 1);
		}
	}

	private void Reset()
	{
		_labelNum = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "Num");
	}
}
