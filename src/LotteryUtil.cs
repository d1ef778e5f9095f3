/*
 * Static lookups that map lottery types, rarities, roles and indexes to sprite names and enum
 * values, plus the player's gacha ticket count.
 */
using UnityEngine;

public static class LotteryUtil
{
	/// <summary>
	/// Indexed by the lottery type's int value; a null entry means that type has no promo
	/// background.
	/// </summary>
	private static readonly string[] s_promoBGNameArr = new string[]
		{
			"GTY_banner_bg_02lo",
			null,
			"GTY_banner_bg_04lo",
			"GTY_banner_bg_03lo",
			null,
		};

	/// <summary>
	/// Indexed directly by rarity 0 to 6. Rarities 0 to 2 return null, and values above 6 throw.
	/// </summary>
	private static readonly string[] s_rarityIconNameArr = new string[]
		{
			null,
			null,
			null,
			"pat_icon_rarity_R",
			"pat_icon_rarity_SR_2",
			"pat_icon_rarity_SSR",
			"pat_icon_rarity_UR",
		};

	private static readonly string[] s_spriteLotNumNameArr = new string[]
		{
			"GTY_btn_tex_number_00",
			"GTY_btn_tex_number_01",
			"GTY_btn_tex_number_02",
			"GTY_btn_tex_number_03",
			"GTY_btn_tex_number_04",
			"GTY_btn_tex_number_05",
			"GTY_btn_tex_number_06",
			"GTY_btn_tex_number_07",
			"GTY_btn_tex_number_08",
			"GTY_btn_tex_number_09",
		};


	public static int GetTicketTotal()
	{
		PlayerInfo player = DataManager.user.player;
		return player.GetOwnItem(ItemCode.GACHA_TICKET);
	}

	public static string GetEraIconName( GachaInfo.LotteryType type, int gachaID )
	{
		// Type 2 with gacha 5 gives gacha_icon_02_05.
		return string.Format( "gacha_icon_{0:D2}_{1:D2}", (int)type, gachaID );
	}

	public static string GetPromoBGName( GachaInfo.LotteryType e )
	{
		return s_promoBGNameArr[(int)e];
	}
	public static string GetRarityIconName( int rarity )
	{
		return s_rarityIconNameArr[rarity];
	}
	public static string GetRoleIconName( int roleID )
	{
		return string.Format( "GTY_icon_roll_{0}", roleID );
	}
	public static string GetRoleIconBGName( int roleID )
	{
		return string.Format( "GTY_fesgacha_base_{0}", roleID );
	}
	public static string GetLotNumSpriteName( int i )
	{
		// Indexes outside 0 to 9 return null rather than throwing.
		if( 0 <= i && i < s_spriteLotNumNameArr.Length ){
			return s_spriteLotNumNameArr[i];
		}else{
			return null;
		}
	}
	public static AbilityType GetAbilityTypeByIndex( int idx )
	{
		// Index 0 is Attack and 1 is Action; any index other than 0 to 3 also falls back to
		// Action.
		if( idx == 1 ){ return AbilityType.Action;	}
		if( idx == 0 ){ return AbilityType.Attack;	}
		if( idx == 2 ){ return AbilityType.Field;	}
		if( idx == 3 ){ return AbilityType.Musou;	}
		return AbilityType.Action;
	}
}
