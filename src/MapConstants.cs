/*
 * Gathers values shared by the map screens: battle-result and area enums, resource folder and
 * prefab paths, draw depths, a disabled tint, and a few fixed counts and IDs.
 */
using UnityEngine;

public static class MapConstants
{
	/// <summary>
	/// Members take the implicit values 0 to 3, so reordering them changes any stored or cast int.
	/// </summary>
	public enum MapBattleResult
	{
		Win,
		Lose,
		None,		// 戦闘していない
		Forcing,	// 強制終了
	}

	public enum RenderQueue
	{
		/// <summary>
		/// 3000 is the value of Unity's built-in Transparent render queue.
		/// </summary>
		Transparent = 3000,
	}

	
	/// <summary>
	/// Values are explicit and have gaps (2 jumps to 10), so an int maps to an area only through
	/// these exact numbers; renumbering changes every conversion.
	/// </summary>
	public enum AreaID
	{
		None = 0,
		Present = 1,
		Ibunroku = 2,
		Yorozu = 10,
		Sengoku = 11,
		Roma = 12,
		ThreeKingdoms = 13,
		HundredYearsWar = 14,
		Syunjyu = 15,
		Bakumatsu = 16,
	}

	// -------------------------------------------------
	public const string kResRootDirCmn = "2D_WC/Prefab/Common";
	/// <summary>
	/// Root folders carry no trailing slash; the composed paths below add "/" plus an asset name.
	/// </summary>
	public const string kResRootDirMap = "2D_WC/Prefab/Map";
	public const string kResRootDirChainStory = "2D_WC/Prefab/Map/ChainStory";
	public const string kResRootDirHelper = "2D_WC/Prefab/Map/Helper";
	public const string kResRootDirHome = "2D_WC/Prefab/Map/Home";
	public const string kResRootDirMission = "2D_WC/Prefab/Map/Mission";
	public const string kResRootDirPast = "2D_WC/Prefab/Map/Past";
	public const string kResRootDirQuest = "2D_WC/Prefab/Map/Quest";
	public const string kResRootDirRaid = "2D_WC/Prefab/Map/Raid";
	public const string kResRootDirRaidBook = "2D_WC/Prefab/Map/RaidBook";
	public const string kResRootDirSearch = "2D_WC/Prefab/Map/Search";
	public const string kResRootDirTimeDrive = "2D_WC/Prefab/Map/TimeDrive";
	public const string kResRootDirGreatBattle = "2D_WC/Prefab/Map/GreatBattle";

	public const string kResRootDirEf = "Effect_WC/Prefab";
	public const string kResRootDirEfEvent = "Effect_WC/Prefab/Event";
	public const string kResRootDirEfSearch = "Effect_WC/Prefab/Search";

	public const string kResRootDirTex = "2D_WC/Texture";

	/// <summary>
	/// These are bare asset names with no folder, unlike the full paths around them.
	/// </summary>
	public const string kResPathQuestIconChain = "MAP_Gui_icon_chain_00";
	public const string kResPathQuestIconChainNoStr = "MAP_Gui_icon_chain_01";
    public const string kResPathQuestIconDaily = "MAP_Gui_icon_event_02";
    public const string kResPathQuestIconMain = "MAP_Gui_icon_main_01";
    public const string kResPathQuestIconRaid = "MAP_Gui_icon_event_01";

    public const string kResPathEmptyFaceIcon = "2D_WC/Texture/Character/hero/revenant_icon_blank";
    public const string kResPathEmptyFaceIconLive = "2D_WC/Texture/Character/live/relater_icon_blank";

	public const string kResPathRevenantInfo = "2D_WC/Prefab/Party/Panel_RevenantInfo";
	public const string kResPathCardListItem = "2D_WC/Prefab/Party/CardListItem";

	public const string kResPathCommonBack = "2D_WC/Prefab/Common/Button_Back";
	public const string kResPathTap = "2D_WC/Prefab/Common/Panel_Tap_Window";

	/// <summary>
	/// The concatenation is resolved at compile time, giving
	/// "Effect_WC/Prefab/Event/ee_sys_time_drive_select".
	/// </summary>
	public const string kResPath3DTimeDriveBG			= kResRootDirEfEvent + "/ee_sys_time_drive_select";
	
	public const string kResPathRaidPreCompose = kResRootDirRaid + "/Panel_Productionstart";
	public const string kResPathRaidFragmentCompose3D = kResRootDirEfEvent + "/ee_fragmentcompose_a";
	public const string kResPathRaidFragmentCompose2D = kResRootDirRaid + "/Panel_Raid_fragmentcompose";

	// -------------------------------------------------
	public static readonly Color s_disableColor = MapUtil.GetFloatColor(80, 80, 80);

	// -------------------------------------------------

	public const int kChainStoryCharTotal = 3;

	// -------------------------------------------------

	public const int kMainQuestIDForReleaseRaidBook = 10012201;

	/// <summary>
	/// Public const values are copied into the code that uses them at compile time, so changing one
	/// means rebuilding its users.
	/// </summary>
	public const int kDepthEffectDungeon				= 99;

	/// <summary>
	/// Several panels share depth 50, so these values alone don't order them against each other.
	/// </summary>
	public const int		kDepthSelectHelper			= 50;
	public const int		kDepthSelectParty			= 50;
    public const int        kDepthTreasurebox           = 50;
    public const int        kDepthGetItem               = 50;
	public const int		kDepthGadgetEraElem			= 1;

	public const float		kGadgetRotInterval			= 30.0f;

	public const int kBattleBonusConditionTotal = 3;
}
