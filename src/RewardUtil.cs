using UnityEngine;

/// <summary>
/// Maps card rarity to the resource path of the card back texture and to reward animation names.
/// </summary>
public static class RewardUtil
{
	const string kResPathCardTexBackBronse	= "2D_WC/Texture/Character/hero/hero_card_blank03";
	const string kResPathCardTexBackSilver 	= "2D_WC/Texture/Character/hero/hero_card_blank02";
	const string kResPathCardTexBackGold 	= "2D_WC/Texture/Character/hero/hero_card_blank01";
	const string kResPathCardTexBackRainbow	= "2D_WC/Texture/Character/hero/hero_card_blank00";

	readonly static string[] s_resPathCardTexBackArr = new string[]
	{
		kResPathCardTexBackBronse,
		kResPathCardTexBackSilver,
		kResPathCardTexBackGold,
		kResPathCardTexBackRainbow
	};

	/// <summary>
	/// Indexed by the Rarity value cast to int; the first three entries are null, so those rarities
	/// get no text animation name.
	/// </summary>
	readonly static string[] s_textRareAnimNameArr = new string[]
	{
		null,
		null,
		null,
		"rwd_text_rare",
		"rwd_text_sr",
		"rwd_text_ssr",
		"rwd_text_ur"
	};

	/// <summary>
	/// Takes the index from CardInfo.GetRarityIndex, which must fall in 0 to 3 to select bronze,
	/// silver, gold or rainbow.
	/// </summary>
	public static string GetResPathCardTexBack(int rarity)
	{
		int	rarityIndex = CardInfo.GetRarityIndex(rarity);
		return s_resPathCardTexBackArr[rarityIndex];
	}

	public static string GetTextRareAnimName(GlobalConstants.Rarity e)
	{
		int idx = (int)e;
		return s_textRareAnimNameArr[idx];
	}

	/// <summary>
	/// R and below, and any value beyond UR that the branches do not match, use the rare entry
	/// animation.
	/// </summary>
	public static string GetCreateCardInAnimName(GlobalConstants.Rarity e)
	{
		if(e <= GlobalConstants.Rarity.R)
		{
			return "rwd_card_rare_in";
		}
		else if(e == GlobalConstants.Rarity.SR)
		{
			return "rwd_card_sr_in";
		}
		else if(e == GlobalConstants.Rarity.SSR)
		{
			return "rwd_card_ssr_in";
		}
		else if(e == GlobalConstants.Rarity.UR)
		{
			return "rwd_card_ur_in";
		}
		else
		{
			return "rwd_card_rare_in";
		}
	}

}
