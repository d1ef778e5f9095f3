/// <summary>
/// Constants for the option screens. These are a prefab root folder, one header title for each
/// screen, and full resource paths. They also include the saved-setting keys for the friend sort
/// orders and the sound volumes, a scenario category enum, and a fade sample time. Most titles
/// share the same text but have their own constant, so one screen's title can change alone.
/// </summary>
public static class OptionConstants
{
	/// <summary>
	/// kResPathCmnScenarioList lies under this folder, but it spells out the full path instead of
	/// building on this constant.
	/// </summary>
	public const string kResRootDir = "2D_WC/Prefab/Option";
	
	//--------------------- header titles
	public const string kHeaderMenu				= "OPTION";
	public const string kHeaderTitleIdle		= "OPTION";
	public const string kHeaderTitleScenarioList= "MAIN STORY";
	public const string kHeaderTitleRevenantList= "REVENANT";
	public const string kHeaderTitleWeaponList	= "WEAPON";
	public const string kHeaderTitleItemList	= "OPTION";
	public const string kHeaderTitleConfig		= "OPTION";
	public const string kHeaderTitleEditName	= "OPTION";
	public const string kHeaderTitleHelp		= "OPTION";
	public const string kHeaderTitleNews		= "INFORMATION";
	public const string kHeaderTitleTransferID	= "OPTION";
	public const string kHeaderTitleDownloadAll	= "OPTION";
	public const string kHeaderTitleContact		= "OPTION";
	public const string kHeaderTitleAgreement	= "OPTION";
	public const string kHeaderTitleCredit		= "OPTION";
	public const string kHeaderTitleLicense		= "OPTION";
	
	//---------------------
	public const string kResPathCmnScenarioList	= "2D_WC/Prefab/Option/Scenario/OptionScenarioCommonList";
	public const string kResPathWeaponUnknown	= "2D_WC/Texture/Weapon/weapon_icon_blank";
	
	//--------------------------------- 友達システム ソートキー ---------------------------------//
	public const string kKeyFriendSortManage = "optFriendSortMan";
	/// <summary>
	/// The two sort keys are different strings, so the manage list and the notice list each keep
	/// their own sort order.
	/// </summary>
	public const string kKeyFriendSortNotice = "optFriendSortNot";
	
	// サウンド
	public const string kVolBgm		= "volbgm";
	public const string kVolSe		= "volse";
	public const string kVolVoice	= "volvoice";
	
	/// <summary>
	/// Main is pinned to 0, so ChainStory is 1 and GreatBattle is 2.
	/// </summary>
	public enum ScenarioType
	{
		Main = 0,
		ChainStory,
		GreatBattle,
	}
	
	public const float kEraListFadeinSampleTime = 0.25f;
}
