/*
 * Shared constants for the party screens: touch timings, scroll ranges, card list frame sizes,
 * sprite names, colours, resource paths and sound effect names. PanelRevenantList reads the card
 * list item and sort button paths, white and red for the owned count, the slide-in start position,
 * and the touch and cancel sounds.
 */
using UnityEngine;

public static class PartyConstants
{
	// Const data

	public const float	LONG_TAP_DURATION = 0.5f;		// ロングタップ判定時間

	public const float	TAP_BORDER_LENGTH = 0.1f;		// タップの移動距離制限

	public const float	MODEL_ROT_ANGLE			= 0.4f;	// キャラ回転タップ時のパラメータ

	/// <summary>
	/// The display range runs from -800 to 1800, a span of 2600; the slide-in start below uses the
	/// same 1800.
	/// </summary>
	public const float	SCROLLVIEW_DISP_MIN	= -800;	// スクロールビューの表示範囲
	public const float	SCROLLVIEW_DISP_MAX	= 1800;

	public const float	SCROLLVIEW_SLIDE_START_X = 1800;	// スクロールビューのスライドイン開始位置
	
	/// <summary>
	/// One frame width for every kind of list, with a height and an offset per kind; SELL and BASE
	/// share height 42 but differ in offset, 150 against 112.
	/// </summary>
	public const int CARDLISTITEM_FRAME_WIDTH			= 220;
	public const int CARDLISTITEM_FRAME_HEIGHT_NORM		= 147;
	public const int CARDLISTITEM_FRAME_HEIGHT_LIST		= 112;
	public const int CARDLISTITEM_FRAME_HEIGHT_SELL		= 42;
	public const int CARDLISTITEM_FRAME_HEIGHT_BASE		= 42;
	public const int CARDLISTITEM_FRAME_HEIGHT_POTENTIAL = 125;
	public const int CARDLISTITEM_FRAME_OFFSET_LIST		= 44;
	public const int CARDLISTITEM_FRAME_OFFSET_SELL		= 150;
	public const int CARDLISTITEM_FRAME_OFFSET_BASE		= 112;
	public const int CARDLISTITEM_FRAME_OFFSET_POTENTIAL = 82;

	public const string	kDefaultStr 			= "------";
	public const string	kSprPlayerPlateStr		= "chara_bust_bg";
	public const string	kSprFriendPlateStr		= "Friend_bust_bg";
	public const string	kSprGuestPlateStr		= "Guest_bust_bg";
	public const string	kSprTypeAttackStr		= "com_icon_job_00_00";
	public const string	kSprTypeSpeedStr		= "com_icon_job_01_00";
	public const string	kSprTypeShotStr			= "com_icon_job_02_00";
	public const string	kSprTypeAllStr			= "com_icon_job_03_00";
	public const string	kSprLockStr				= "pat_icon_rock_00";
	public const string	kSprUnLockStr			= "pat_icon_rock_01";
	public const string	kSprPlateOrange			= "pat_btn_base_act_03";
	public const string	kSprPlateBlue			= "pat_btn_base_noact_03";

	/// <summary>
	/// Channels run from 0 to 1; e.g. kColorGray25 is a quarter of full brightness in red, green
	/// and blue, with full alpha.
	/// </summary>
	public static readonly Color	kColorBlack				= new Color(0f, 0.0f, 0f, 1f);
	public static readonly Color	kColorRed				= new Color(1f, 0f, 0f, 1f);
	public static readonly Color	kColorGray25			= new Color(0.25f, 0.25f, 0.25f, 1f);
	public static readonly Color	kColorGray30			= new Color(0.3f, 0.3f, 0.3f, 1f);
	public static readonly Color	kColorGray50			= new Color(0.50f, 0.50f, 0.50f, 1f);
	public static readonly Color	kColorGray75			= new Color(0.75f, 0.75f, 0.75f, 1f);
	public static readonly Color	kColorWhite				= new Color(1f, 1f, 1f, 1f);
	public static readonly Color	kColorOutlineBlue		= new Color(0f, 0.12156863f, 0.5647059f, 1f);
	public static readonly Color	kColorOutlineGreen		= new Color(0, 0.32941177f, 0.09803922f, 1f);
	public static readonly Color	kColorShadowOrange		= new Color(1, 0.32f, 0.18f, 1f);
	public static readonly Color	kColorShadowBlue		= new Color(0.18f, 0.5f, 1, 1f);
	/// <summary>
	/// Hex channels are divided by 255, e.g. 0xf5 is 245, about 0.96; the three-argument
	/// constructor leaves alpha at 1.
	/// </summary>
	public static readonly Color	kColorActiveOrange		= new Color(0xf5/255.0f, 0x45/255.0f, 0x23/255.0f); 
	public static readonly Color	kColorBtnDisable		= new Color(0.5f, 0.5f, 0.5f, 1f);

	/// <summary>
	/// kPathPartyRoot is the folder prefix that the full paths below repeat; PanelRevenantList
	/// loads kPathCardListItem and kPathButtonSort through Resources-based loaders.
	/// </summary>
	public const string	kPathPartyRoot 							= "2D_WC/Prefab/Party/";
	public const string	kPathPartyListItem						= "2D_WC/Prefab/Party/PartyListItem";
	public const string kPathCardListItem						= "2D_WC/Prefab/Party/CardListItem";
	public const string kPathCardAbilityInfo					= "2D_WC/Prefab/Party/CardAbilityInfo";
	public const string kPathCharaItem							= "2D_WC/Prefab/Party/CharaItem";
	public const string kPathWeaponListItem						= "2D_WC/Prefab/Party/WeaponListItem";
	public const string kPathWeaponIcon							= "2D_WC/Prefab/Party/WeaponIcon";
	public const string	kPathAbilityIcon							= "2D_WC/Prefab/Party/AbilityIcon";
	public const string kPathCardComposeIcon					= "2D_WC/Prefab/Party/CardComposeIcon";
	public const string kPathButtonSort							= "2D_WC/Prefab/Party/ButtonSort";
	public const string kPathSaleInformation					= "2D_WC/Prefab/Party/SaleInformation";

	public const string kPathCardComposeEffect					= "2D_WC/Prefab/Party/Rev_compose/Null_Rev_Compose";
	public const string kPathCardComposeGauge					= "2D_WC/Prefab/Party/Rev_compose/Null_ExpGauge";
	public const string kPathBgTop								= "2D_WC/Texture/BG/bg_com_05";
	public const string kPathBgOther							= "2D_WC/Texture/BG/bg_com_04";


	/// <summary>
	/// Five entries indexed from 0, so index 2 reads 3rd.
	/// </summary>
	public static readonly string[]	kDeckNoStrLong = new string[] {"1st", "2nd", "3rd", "4th", "5th"};

	// ステータスパラメータ
	public static string kColStrParamAdd = "[c][85f6f6]";		// 増加
	/// <summary>
	/// These two are plain static fields rather than readonly ones, so they can be reassigned at
	/// run time.
	/// </summary>
	public static string kColStrParamSub = "[c][ff4b4b]";		// 減少

	public static readonly string kSeExit   = "SE_CANCEL";		// 戻る
	/// <summary>
	/// Exit and cancel hold the same sound name, so both play the same effect.
	/// </summary>
	public static readonly string kSeCancel = "SE_CANCEL";		// キャンセル
	public static readonly string kSeFix    = "SE_FIX";			// 確定
	public static readonly string kSeTouch  = "SE_HANYOU_TOUCH_04";   // 汎用タッチ

}
