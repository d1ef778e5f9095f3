/*
 * Shows one special reward row: a condition label built from the episode number and a unit, and a
 * reward label.
 */
using UnityEngine;

public class ChainRewardElem : BaseObject
{
	public const string kResPath = "2D_WC/Prefab/Map/ChainStory/ChainRewardElem";

	#region serialize
	[SerializeField]
	UILabel _labelClearCnt;

	[SerializeField]
	UILabel _labelReward;
	#endregion // serialize

	#region public method
	public void Refresh(MstChainStorySpecialReward diInfo, bool bExistOP, string unit)
	{
		int num = diInfo.GetEpisodeNum(bExistOP);
		// Falls back to a fixed unit string when unit is null. The reward label below joins the
		// short rarity string with the item's display name.
		string str_for_clear_cnt = string.Format("{0}{1}クリア", num, unit != null ? unit : "話");
		WidgetUtil.SafeSetLabel(_labelClearCnt, str_for_clear_cnt);

		string str_for_get = string.Empty;
		str_for_get += MapUtil.GetShortRarityStr(diInfo.type, diInfo.id);
		str_for_get += ItemDetailParam.GetShowName(diInfo.type, diInfo.id, diInfo.val);
		WidgetUtil.SafeSetLabel(_labelReward, str_for_get);
	}
	#endregion // public method

	#region インスペクタ：呼び出しコールバック登録
	void Reset()
	{
		_labelClearCnt = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "LabelCondition");
		_labelReward = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "LabelItem");
	}
	#endregion
}
