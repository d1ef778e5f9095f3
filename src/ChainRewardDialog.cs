/*
 * Fills a dialog with one ChainRewardElem row per special reward and raises a flag when its close
 * button is clicked; the owner polls that flag through IsClickedClose.
 */
using UnityEngine;

/// <summary>
/// 特別ボーナス受取条件
/// </summary>
public class ChainRewardDialog : BaseObject
{
	public const string kResPath = "2D_WC/Prefab/Map/ChainStory/ChainRewardDialog";

	#region
	[SerializeField]
	GameObject _goParent;

	bool _onClickClose;

	[SerializeField]
	int _height = 50;
	#endregion // serialize

	#region
	public bool IsClickedClose()
	{
		return _onClickClose;
	}

	public void Refresh(MstChainStorySpecialReward[] rewardArr, bool bExistOP, string unit)
	{
		if (rewardArr == null)
			return;

		for (int i = 0; i < rewardArr.Length; i++)
		{
			MstChainStorySpecialReward reward = rewardArr[i];
			ChainRewardElem elem = WidgetUtil.Create<ChainRewardElem>(ChainRewardElem.kResPath, _goParent);

			elem.name = string.Format("{0:D2}", i);
			// Rows stack downward _height apart: with the default of 50, row 2 sits at local y
			// -100.
			elem.cachedTransform.SetLocalPositionY(-_height * i);

			elem.Refresh(reward, bExistOP, unit);
		}
	}

	void OnClickClose()
	{
		Sound.SE.PlaySE("SE_CANCEL", null);
		_onClickClose = true;
	}
	#endregion

	#region インスペクタ：呼び出しコールバック登録
	void Reset()
	{
		_goParent = WidgetUtil.FindChildGameObject(cachedGameObject, "null_rewards");

		var go = WidgetUtil.FindChildGameObject(cachedGameObject, "btnClose");
		RegisterEventTrigger.ClearAndSetClick(go, new EventDelegate(this.OnClickClose));
	}
	#endregion
}
