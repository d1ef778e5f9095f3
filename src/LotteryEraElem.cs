/*
 * Fills one entry of the era gacha list in one of three lock states. Refresh first hides all three
 * state groups, then shows only the group for the given state and sets the name, remaining and
 * obtained labels, with placeholders while locked. SetCondition turns the gacha's unlock condition
 * into text built from an episode name and story number. SetTexBanner requests the banner texture
 * and hands its name to whichever banner controllers exist, and the FullLock state shows no banner
 * at all.
 */
using UnityEngine;

public class LotteryEraElem : BaseObject
{
	public const string kResPath = "2D_WC/Prefab/Lottery/LotteryEraElem";

	public enum LockState
	{
		FullLock,
		Lock,
		Unlock,
	}

	[SerializeField]
	private UILabel _labelName;

	[SerializeField]
	private UILabel _labelConditionFullLock;

	[SerializeField]
	private UILabel _labelConditionLock;

	[SerializeField]
	private UILabel _labelCompRate;

	[SerializeField]
	private UILabel _labelLeft;

	[SerializeField]
	private GameObject _goNullFullLock;
	[SerializeField]
	private GameObject _goNullLock;
	[SerializeField]
	private GameObject _goNullUnlock;
	
	[SerializeField]
	private TextureController _texCtrBannerUnlock;
	[SerializeField]
	private TextureController _texCtrBannerLock;
	
    public void Refresh(GachaSimpleInfo gachaInfo, DispLotteryCache diLotteryCache, LockState lockState)
    {
		WidgetUtil.SafeSetActive(_goNullFullLock, false);
		WidgetUtil.SafeSetActive(_goNullLock, false);
		WidgetUtil.SafeSetActive(_goNullUnlock, false);

		if (lockState == LockState.FullLock)
		{
			WidgetUtil.SafeSetActive(_goNullFullLock, true);
			WidgetUtil.SafeSetLabel(_labelName, "？？？？？");
			WidgetUtil.SafeSetLabel(_labelLeft, "残り：----");
			WidgetUtil.SafeSetLabel(_labelCompRate, "獲得：----");
			SetCondition(_labelConditionFullLock, gachaInfo.condition);
        }
		else if (lockState == LockState.Lock)
		{
			WidgetUtil.SafeSetActive(_goNullLock, true);
			WidgetUtil.SafeSetLabel(_labelName, "？？？？？");
			WidgetUtil.SafeSetLabel(_labelLeft, "残り：----");
			WidgetUtil.SafeSetLabel(_labelCompRate, "獲得：----");
			SetCondition(_labelConditionLock, gachaInfo.condition);
			SetTexBanner(gachaInfo.gacha_id);
		}
		else
		{
			WidgetUtil.SafeSetActive(_goNullUnlock, true);
			SetTexBanner(gachaInfo.gacha_id);

			WidgetUtil.SafeSetLabel(_labelName, gachaInfo.name);
			// The counts are set only when the cache holds box contents for this gacha; otherwise
			// those labels keep whatever they showed before.
			var data = diLotteryCache.GetBoxContents(gachaInfo.gacha_id);
			if (data != null)
			{
				WidgetUtil.SafeSetLabel(_labelLeft, string.Format("残り：[FFFF00]{0}[-]枚", data._leftTotal));
				// Integer arithmetic against a fixed 80: 20 left gives (80 - 20) * 100 / 80 = 75,
				// and 79 left gives 1 (1.25 truncated); a value above 80 makes the rate negative.
				int compRate = (80 - data._leftTotal) * 100 / 80;
				WidgetUtil.SafeSetLabel(_labelCompRate, string.Format("獲得：[FFFF00]{0}[-]%", compRate));
			}
		}
	}

	private void SetCondition(UILabel label, GachaSimpleInfo.Condition condition)
	{
		// The condition id is used as an episode number; when no episode description is found, the
		// label gets placeholder text instead.
		int episodeNo = condition.id;
		var episode   = DataManager.episode;
		EpisodeDesc episodeDesc = episode.getEpisodeDesc(episodeNo);
		if (episodeDesc != null)
		{
			EpisodeInfo info = episode.getMainEpisodeInfo(episodeDesc.index);
			// Strips the two-character sequence backslash-n, not real line breaks, before the name
			// is joined with the story number.
			string epName = info.name.Replace("\\n", string.Empty);
			WidgetUtil.SafeSetLabel(label, string.Format("{0}{1}話クリアで開放！", epName, episodeDesc._story));
		}
		else
		{
			WidgetUtil.SafeSetLabel(label, "？？？");
		}
	}

	private void SetTexBanner(int gachaID)
	{
		// D4 zero-pads the id: gacha 12 gives gacha_history_bnr_0012, while a five-digit id keeps
		// all its digits.
		string texName = string.Format("gacha_history_bnr_{0:D4}", gachaID);
		TextureManager.LoadLotteryBannerTexture(texName);

		if (_texCtrBannerLock != null)
		{
			_texCtrBannerLock.LoadWaitAndSet(texName);
		}
		if (_texCtrBannerUnlock != null)
		{
			_texCtrBannerUnlock.LoadWaitAndSet(texName);
		}
	}

	/// <summary>
	/// Editor-time lookup; each condition label and banner sits under its state group, so it is
	/// shown or hidden together with that group.
	/// </summary>
	private void Reset()
	{
		_labelName = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "Panel_text/LabelName");
		_labelConditionFullLock = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "null_full lock/LabelCondition");
		_labelConditionLock = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "null_lock/LabelCondition");
		_labelCompRate = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "Panel_text/LabelGotTotal");
		_labelLeft = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "Panel_text/LabelLeftTotal");

		_goNullFullLock = WidgetUtil.FindChildGameObject(cachedGameObject, "null_full lock");
		_goNullLock = WidgetUtil.FindChildGameObject(cachedGameObject, "null_lock");
		_goNullUnlock = WidgetUtil.FindChildGameObject(cachedGameObject, "null_unlock");

		_texCtrBannerUnlock = WidgetUtil.FindChildByPath<TextureController>(cachedTransform, "null_unlock/Texture_banner_0001");
		_texCtrBannerLock = WidgetUtil.FindChildByPath<TextureController>(cachedTransform, "null_lock/Texture_banner_0001");
	}
}
