using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// テクスチャマネージャ
/// </summary>
public class TextureManager {

#region バンドルパス

	/// <summary>
	/// 武具素材アイコンファイルパス
	/// </summary>
	public const string kPathWeaponMaterial = "Bundle/WeaponMaterial";

	/// <summary>
	/// バナー画像ファイルパス
	/// </summary>
	public const string kPathBanner = "Bundle/Banner";

	/// <summary>
	/// 聖殻画像ファイルパス
	/// </summary>
	public const string kPathCore = "Bundle/Core";

	/// <summary>
	/// 頭なし画像ファイルパス
	/// </summary>
	public const string kPathTrimmedWhole = "Bundle/Trimmed_Whole";

	/// <summary>
	/// 頭なし小画像ファイルパス
	/// </summary>
	public const string kPathTrimmedSmall = "Bundle/Trimmed_Small";

	/// <summary>
	/// 顔だけ画像ファイルパス
	/// </summary>
	public const string kPathCharaFace = "Bundle/CharaFace";

	/// <summary>
	/// 連鎖ストーリー画像ファイルパス
	/// </summary>
	public const string kPathChainStoryTexture = "Bundle/ChainStory/Texture";

	/// <summary>
	/// 日常決戦画像ファイルパス
	/// </summary>
	public const string kPathDailyBattle = "Bundle/DailyBattle";

	/// <summary>
	/// グレートバトルバナー画像ファイルパス
	/// </summary>
	public const string kPathGreatBattleBanner = "Bundle/GreatBattle/Banner";

	/// <summary>
	/// グレートバトル画像ファイルパス
	/// </summary>
	public const string kPathGreatBattleTexture = "Bundle/GreatBattle/Texture";

	/// <summary>
	/// ライブロング画像ファイルパス
	/// </summary>
	public const string kPathLiveLong = "Bundle/LiveLong";

	/// <summary>
	/// レヴナントロング画像ファイルパス
	/// </summary>
	public const string kPathHeroLong = "Bundle/HeroLong";

	/// <summary>
	/// レヴナントカード画像ファイルパス
	/// </summary>
	public const string kPathHeroCard = "Bundle/HeroCard";

	/// <summary>
	/// レヴナントフラグメント画像ファイルパス
	/// </summary>
	public const string kPathHeroFragment = "Bundle/HeroFragment";

	/// <summary>
	/// レヴナント全身カード画像ファイルパス
	/// </summary>
	public const string kPathHeroFullCard = "Bundle/HeroFullCard";

	/// <summary>
	/// ライブアイコン画像ファイルパス
	/// </summary>
	public const string kPathLiveIcon = "Bundle/LiveIcon";

	/// <summary>
	/// ミッション画像ファイルパス
	/// </summary>
	public const string kPathMission = "Bundle/Mission";

	/// <summary>
	/// レヴナントアイコン画像ファイルパス
	/// </summary>
	public const string kPathHeroIcon = "Bundle/HeroIcon";

	/// <summary>
	/// ガチャ画像ファイルパス
	/// </summary>
	public const string kPathLottery = "Bundle/Lottery";

	/// <summary>
	/// クエスト画像ファイルパス
	/// </summary>
	public const string kPathQuest = "Bundle/Quest";

	/// <summary>
	/// レイド画像ファイルパス
	/// </summary>
	public const string kPathRaid = "Bundle/Raid";

	/// <summary>
	/// レイドブック画像ファイルパス
	/// </summary>
	public const string kPathRaidBook = "Bundle/RaidBook";

	/// <summary>
	/// 探索画像ファイルパス
	/// </summary>
	public const string kPathSearch = "Bundle/Search";

	/// <summary>
	/// 討伐画像ファイルパス
	/// </summary>
	public const string kPathSubjugation = "Bundle/Subjugation";

	/// <summary>
	/// 時間跳躍画像ファイルパス
	/// </summary>
	public const string kPathTimeleap = "Bundle/Timeleap";

	/// <summary>
	/// 武具画像ファイルパス
	/// </summary>
	public const string kPathWeapon = "Bundle/Weapon";

	/// <summary>
	/// 武具カード画像ファイルパス
	/// </summary>
	public const string kPathWeaponCard = "Bundle/WeaponCard";

	/// <summary>
	/// 武具アイコン画像ファイルパス
	/// </summary>
	public const string kPathWeaponIcon = "Bundle/WeaponIcon";

	/// <summary>
	/// 武具ロング画像ファイルパス
	/// </summary>
	public const string kPathWeaponLong = "Bundle/WeaponLong";

	/// <summary>
	/// 武具レシピアイコン画像ファイルパス
	/// </summary>
	public const string kPathRecipeIcon = "Bundle/WeaponRecipeIcon";

	/// <summary>
	/// 武具レシピロング画像ファイルパス
	/// </summary>
	public const string kPathRecipeLong = "Bundle/WeaponRecipeLong";

	/// <summary>
	/// アビリティアイコン
	/// </summary>
	public const string kPathAbilityIcon = "Bundle/AbilityIcon";

	/// <summary>
	/// ストーリー帯画像
	/// </summary>
	public const string kPathPastQuestStripBg = "Bundle/Town";

	/// <summary>
	/// ドラマアイテムファイルパス
	/// </summary>
	public const string kPathDramaItem = "Bundle/DramaItem";

	/// <summary>
	/// チュートリアル画像ファイルパス
	/// </summary>
	public const string kPathTutorial = "Bundle/Tutorial";

	/// <summary>
	/// オプション画像ファイルパス
	/// </summary>
	public const string kPathOption = "Bundle/Option";
	#endregion バンドルパス

/// <summary>
/// 読み込んだテクスチャのリスト
/// </summary>
static List<string> _textureList = new List<string>();

/// <summary>
/// リクエストリスト
/// </summary>
static List<string> _requests = new List<string>();

/// <summary>
/// ブランクアイコン用void
/// </summary>
static Texture2D _blankIconTex = null;

/// <summary>
/// キャラアイコン用void
/// </summary>
static Texture2D _blankCharaIconTex = null;

/// <summary>
/// リストカード用void
/// </summary>
static Texture2D _blankCardListItemTex = null;

/// <summary>
/// レヴナントアイコン用void
/// </summary>
static Texture2D _blankRevenantIconTex = null;

/// <summary>
/// 武具・聖杯長方向void
/// </summary>
static Texture2D[] _blankLongTex = null;

/// <summary>
/// カード用void
/// </summary>
static Texture2D[] _blankCardTex = null;


/// <summary>
/// 看板を読み込み.
/// </summary>
/// <param name="texName">テクスチャ名</param>
/// <returns>読み込んだパス</returns>
public static string LoadBanner(string texName)
{
	return LoadTexture(kPathBanner, texName);
}


/// <summary>
/// チュートリアルを読み込み.
/// </summary>
/// <param name="texName">テクスチャ名</param>
/// <returns>読み込んだパス</returns>
public static string LoadTutorialTexture(string texName)
{
	return LoadTexture(kPathTutorial, texName);
}


/// <summary>
/// パーティ S(頭なし) 用ファイルを読み込み.
/// </summary>
/// <param name="texName">テクスチャ名</param>
/// <returns>読み込んだテクスチャパス</returns>
public static string LoadPartyCharaStand(string texName)
{
	return LoadTexture(kPathTrimmedWhole, texName);
}

/// <summary>
/// パーティ S(頭なし) 用ファイル名の作成.
/// </summary>
/// <returns>読み込んだテクスチャパス</returns>
public static string GetPartyCharaStandFileName(int id)
{
	// D5 pads to five digits: id 12 gives "cha_2d_whole_00012". Ids above 99999 print in full and
	// are not cut.
	return string.Format("cha_2d_whole_{0:D5}", id);
}


/// <summary>
/// パーティ S(S) 用ファイルを読み込み.
/// </summary>
/// <param name="texName">テクスチャ名</param>
/// <returns>読み込んだテクスチャパス</returns>
public static string LoadPartyCharaSmall(string texName)
{
	return LoadTexture(kPathTrimmedSmall, texName);
}

/// <summary>
/// パーティ S(S) 用ファイル名の作成.
/// </summary>
/// <returns>読み込んだテクスチャパス</returns>
public static string GetPartyCharaSmallFileName(int id)
{
	return string.Format("cha_2d_small_{0:D5}", id);
}


/// <summary>
/// パーティ S(顔だけ) 用ファイルを読み込み.
/// </summary>
/// <param name="texName">テクスチャ名</param>
/// <returns>読み込んだテクスチャパス</returns>
public static string LoadPartyCharaFace(string texName)
{
	return LoadTexture(kPathCharaFace, texName);
}

/// <summary>
/// パーティ S(顔だけ) 用ファイル名の作成.
/// </summary>
/// <returns>読み込んだテクスチャパス</returns>
public static string GetPartyCharaFaceFileName(int id)
{
	return string.Format("cha_2d_face_{0:D5}", id);
}


/// <summary>
/// 連鎖思想内画像ファイルを読み込み
/// </summary>
/// <param name="texName">テクスチャ名</param>
/// <returns>読み込んだテクスチャパス</returns>
public static string LoadChainStoryTexture(string texName)
{
	return LoadTexture(kPathChainStoryTexture, texName);
}

/// <summary>
/// 連鎖思想 タイトルファイル名取得
/// </summary>
/// <param name="storyID">思想ID</param>
/// <returns>タイトルファイル名</returns>
public static string GetChainStoryTitleFileName( int storyID )
{
	// D6 pads to six digits: storyID 42 gives "chain_000042_top_title".
	return string.Format("chain_{0:D6}_top_title", storyID );
}


/// <summary>
/// 連鎖思想 バナーファイル名取得
/// </summary>
/// <param name="storyID">思想ID</param>
/// <returns>バナーファイル名</returns>
public static string GetChainStoryBannerFileName( int storyID )
{
	return string.Format("chain_{0:D6}_timedrive", storyID );
}


/// <summary>
/// 日常決戦ファイル読み込み.
/// </summary>
/// <param name="texName">テクスチャ名</param>
/// <returns>読み込んだ場所</returns>
public static string LoadDailyBattleTexture(string texName)
{
	return LoadTexture(kPathDailyBattle, texName);
}


#region バンドルパス

/// <summary>
/// グレイトバトル	バナー用ファイルを読み込み.
/// </summary>
/// <param name="texName">テクスチャ名</param>
/// <returns>読み込んだテクスチャパス</returns>
public static string LoadGreatBattleBannerTexture(string texName)
{
	return LoadTexture(kPathGreatBattleBanner, texName);
}

/// <summary>
/// グレートバトル	バナー用ファイル名の作成.
/// </summary>
/// <returns>作成したパス</returns>
public static string GetGreatBattleBannerFileName(int id)
{
	// D4 pads to four digits: id 3 gives "opt_gdt_title_gbt_0003".
	return string.Format("opt_gdt_title_gbt_{0:D4}", id);
}


/// <summary>
/// グレートバトル 難易度アイコンファイル名取得
/// </summary>
/// <param name="difficulty">難易度</param>
/// <returns>難易度アイコンファイル名</returns>
public static string GetGreatBattleDifficultyIconFileName(int difficulty)
{
	// Difficulty is zero-based but icon numbers start at 1, so difficulty 0 gives
	// "MAP_Gui_icon_gbt_01".
	int tmp = difficulty + 1;
	return string.Format("MAP_Gui_icon_gbt_{0:D2}", tmp );
}
#endregion

/// <summary>
/// ライブロングファイル読み込み.
/// </summary>
/// <param name="texName">テクスチャ名</param>
/// <returns>読み込んだ場所</returns>
public static string LoadLiveLongTexture(string texName)
{
	return LoadTexture(kPathLiveLong, texName);
}

/// <summary>
/// ライブロングファイル名取得.
/// </summary>
/// <param name="id">ライブid</param>
/// <returns>読み込んだ場所</returns>
public static string GetLiveLongFileName(int id)
{
	return string.Format("live_long_{0:D5}", id);
}

/// <summary>
/// ミッションファイル読み込み.
/// </summary>
/// <param name="texName">テクスチャ名</param>
/// <returns>読み込んだ場所</returns>
public static string LoadMissionTexture(string texName)
{
	return LoadTexture(kPathMission, texName);
}

/// <summary>
/// レヴナントロングファイル読み込み.
/// </summary>
/// <param name="texName">テクスチャ名</param>
/// <returns>読み込んだ場所</returns>
public static string LoadHeroLongTexture(string texName)
{
	return LoadTexture(kPathHeroLong, texName);
}

/// <summary>
/// レヴナントロングファイル名取得.
/// </summary>
/// <param name="id">レヴナントid</param>
/// <returns>読み込んだ場所</returns>
public static string GetHeroLongFileName(int id)
{
	return string.Format("hero_long_{0:D5}", id);
}


/// <summary>
/// レヴナント S(S) 用ファイルを読み込み.
/// </summary>
/// <param name="texName">テクスチャ名</param>
/// <returns>読み込んだテクスチャパス</returns>
public static string LoadHeroSmallTexture(string texName)
{
	// Same folder as LoadPartyCharaSmall.
	return LoadTexture(kPathTrimmedSmall, texName);
}

/// <summary>
/// レヴナント S(S) 用ファイル名の作成.
/// </summary>
/// <returns>読み込んだテクスチャパス</returns>
public static string GetHeroSmallFileName(int id)
{
	// Same name as GetPartyCharaSmallFileName, so hero and party small pictures resolve to the
	// same asset.
	return string.Format("cha_2d_small_{0:D5}", id);
}


/// <summary>
/// レヴナントカードファイル読み込み.
/// </summary>
/// <param name="texName">テクスチャ名</param>
/// <returns>読み込んだ場所</returns>
public static string LoadHeroCardTexture(string texName)
{
	return LoadTexture(kPathHeroCard, texName);
}

/// <summary>
/// レヴナントカードファイル名取得.
/// </summary>
/// <param name="id">レヴナントid</param>
/// <returns>読み込んだ場所</returns>
public static string GetHeroCardFileName(int id)
{
	return string.Format("hero_card_{0:D5}", id);
}


/// <summary>
/// レヴナント 全身カードファイル読み込み.
/// </summary>
/// <param name="texName">テクスチャ名</param>
/// <returns>読み込んだ場所</returns>
public static string LoadHeroFullCardTexture(string texName)
{
	return LoadTexture(kPathHeroFullCard, texName);
}

/// <summary>
/// 全身カードファイル名取得.
/// </summary>
/// <param name="id">レヴナントid</param>
/// <returns>読み込んだ場所</returns>
public static string GetHeroFullCardFileName(int id)
{
	return string.Format("hero_fullcard_{0:D5}", id);
}


/// <summary>
/// レヴナントフラグメントファイル読み込み.
/// </summary>
/// <param name="texName">テクスチャ名</param>
/// <returns>読み込んだ場所</returns>
public static string LoadHeroFragmentTexture(string texName)
{
	return LoadTexture(kPathHeroFragment, texName);
}

/// <summary>
/// レヴナントフラグメントファイル名取得.
/// </summary>
/// <param name="fragmentID">フラグメントID</param>
/// <returns>読み込んだ場所</returns>
public static string GetHeroFragmentFileNameFromFragmentID(int fragmentID)
{
	// The file name comes from the fragment's hero id, not the fragment id. Fragments of the same
	// hero share one picture, the same one GetHeroFragmentFileName returns for that hero id.
	RaidFragment raidFragment = DataManager.raid.GetFragment(fragmentID);
	if (raidFragment == null)
	{
		// An unknown fragment gives a fixed name instead of null, so callers always get a
		// non-empty name to pass on.
		return "error_dummy";
	}
	return string.Format("hero_frag_{0:D5}", raidFragment.hero_id);
}

/// <summary>
/// レヴナントフラグメントファイル名取得.
/// </summary>
/// <param name="revenantID">レヴナントID</param>
/// <returns>読み込んだ場所</returns>
public static string GetHeroFragmentFileName(int revenantID)
{
	return string.Format("hero_frag_{0:D5}", revenantID);
}



/// <summary>
/// ライブアイコンファイル読み込み.
/// </summary>
/// <param name="texName">テクスチャ名</param>
/// <returns>読み込んだ場所</returns>
public static string LoadLiveIconTexture(string texName)
{
	return LoadTexture(kPathLiveIcon, texName);
}

/// <summary>
/// ライブアイコンファイル名取得.
/// </summary>
/// <param name="id">アイコンid</param>
/// <returns>読み込んだ場所</returns>
public static string GetLiveIconFileName(int id)
{
	return string.Format("live_icon_{0:D5}", id);
}

/// <summary>
/// ライブストーリーのアイコン画像取得
/// </summary>
/// <param name="id">id</param>
/// <returns>作成されたファイル名</returns>
public static string GetLiveQuestIconFileName(int id)
{
	return string.Format("live_adv_quest_{0:D5}", id);
}

/// <summary>
/// ライブストーリーのライブアイコン
/// </summary>
/// <param name="id">id</param>
/// <returns>作成されたファイル名</returns>
public static string GetLiveTalkIconFileName(int id)
{
	return string.Format("live_adv_talk_{0:D5}", id);
}


/// <summary>
/// 英雄アイコンファイル読み込み.
/// </summary>
/// <param name="texName">テクスチャ名</param>
/// <returns>読み込んだ場所</returns>
public static string LoadHeroIconTexture(string texName)
{
	return LoadTexture(kPathHeroIcon, texName);
}

/// <summary>
/// 英雄アイコンファイル名取得.
/// </summary>
/// <param name="id">アイコンid</param>
/// <returns>読み込んだ場所</returns>
public static string GetHeroIconFileName(int id)
{
	return string.Format("hero_icon_{0:D5}", id);
}


/// <summary>
/// 聖杯ファイル読み込み.
/// </summary>
/// <param name="texName">テクスチャ名</param>
/// <returns>読み込んだ場所</returns>
public static string LoadCoreTexture(string texName)
{
	return LoadTexture(kPathCore, texName);
}

/// <summary>
/// 聖杯ファイル名取得.
/// </summary>
/// <param name="id">聖杯のid</param>
/// <returns>聖杯ファイル名</returns>
public static string GetCoreFileName(int id)
{
	// Only the "_l" or "_s" ending differs from GetCoreSmallFileName: id 7 gives "core_00007_0_l".
	return string.Format("core_{0:D5}_0_l", id);
}

/// <summary>
/// 聖杯ファイル名取得(小).
/// </summary>
/// <param name="id">聖杯のid</param>
/// <returns>聖杯ファイル名</returns>
public static string GetCoreSmallFileName(int id)
{
	return string.Format("core_{0:D5}_0_s", id);
}


/// <summary>
/// ガチャバナーファイル読み込み.
/// </summary>
/// <param name="texName">テクスチャ名</param>
/// <returns>読み込んだ場所</returns>
public static string LoadLotteryBannerTexture(string texName)
{
	return LoadTexture(kPathLottery, texName);
}


/// <summary>
/// オプションファイル読み込み.
/// </summary>
/// <param name="texName">テクスチャ名</param>
/// <returns>読み込んだ場所</returns>
public static string LoadOptionTexture(string texName)
{
	return LoadTexture(kPathOption, texName);
}

/// <summary>
/// クエストファイル読み込み.
/// </summary>
/// <param name="texName">テクスチャ名</param>
/// <returns>読み込んだ場所</returns>
public static string LoadQuestTexture(string texName)
{
	return LoadTexture(kPathQuest, texName);
}

/// <summary>
/// レイド用ファイル読み込み.
/// </summary>
/// <param name="texName">テクスチャ名</param>
/// <returns>読み込んだ場所</returns>
public static string LoadRaidTexture(string texName)
{
	return LoadTexture(kPathRaid, texName);
}

/// <summary>
/// レイドブック用ファイル読み込み.
/// </summary>
/// <param name="texName">テクスチャ名</param>
/// <returns>読み込んだ場所</returns>
public static string LoadRaidBookTexture(string texName)
{
	return LoadTexture(kPathRaidBook, texName);
}

/// <summary>
/// 討伐画像ファイル読み込み.
/// </summary>
/// <param name="texName">テクスチャ名</param>
/// <returns>読み込んだ場所</returns>
public static string LoadSubjugationTexture(string texName)
{
	return LoadTexture(kPathSubjugation, texName);
}

/// <summary>
/// 探索対象ファイル名取得
/// </summary>
/// <param name="placeID">探索対象ID</param>
/// <returns>探索対象画像ファイル名</returns>
public static string GetSearchPlaceTextureName(int placeID)
{
	// Two-digit padding: placeID 3 gives "search_place_03".
	return string.Format("search_place_{0:D2}", placeID);
}

/// <summary>
/// 探索対象ファイル読み込み
/// </summary>
/// <param name="texName">探索対象画像ファイル名</param>
/// <returns>探索対象画像フルパス</returns>
public static string LoadSearchPlaceTexture(string texName)
{
	return LoadTexture(kPathSearch, texName);
}

/// <summary>
/// 武具ファイル読み込み.
/// </summary>
/// <param name="texName">テクスチャ名</param>
/// <returns>読み込んだ場所</returns>
public static string LoadWeaponTexture(string texName)
{
	return LoadTexture(kPathWeapon, texName);
}

/// <summary>
/// 武具カードファイル読み込み.
/// </summary>
/// <param name="texName">テクスチャ名</param>
/// <returns>読み込んだ場所</returns>
public static string LoadWeaponCardTexture(string texName)
{
	return LoadTexture(kPathWeaponCard, texName);
}

/// <summary>
/// 武具カードファイル名取得.
/// </summary>
/// <param name="id">武具id</param>
/// <returns>読み込んだ場所</returns>
public static string GetWeaponCardFileName(int id)
{
	return string.Format("weapon_card_{0:D5}", id);
}

/// <summary>
/// 武具ファイル読み込み.
/// </summary>
/// <param name="texName">テクスチャ名</param>
/// <returns>読み込んだ場所</returns>
public static string LoadWeaponIconTexture(string texName)
{
	return LoadTexture(kPathWeaponIcon, texName);
}

/// <summary>
/// 武具アイコンファイル名取得.
/// </summary>
/// <param name="id">染色ID</param>
/// <returns>読み込んだ場所</returns>
public static string GetWeaponIconFileName(int id)
{
	return string.Format("weapon_icon_{0:D5}", id);
}

/// <summary>
/// ロング武具ファイル読み込み.
/// </summary>
/// <param name="texName">テクスチャ名</param>
/// <returns>読み込んだ場所</returns>
public static string LoadWeaponLongTexture(string texName)
{
	return LoadTexture(kPathWeaponLong, texName);
}

/// <summary>
/// ロング武具ファイル名取得.
/// </summary>
/// <param name="id">染色ID</param>
/// <returns>読み込んだ場所</returns>
public static string GetWeaponLongFileName(int id)
{
	return string.Format("weapon_long_{0:D5}", id);
}

/// <summary>
/// 設計図アイコンファイル読み込み.
/// </summary>
/// <param name="texName">テクスチャ名</param>
/// <returns>読み込んだ場所</returns>
public static string LoadRecipeIconTexture(string texName)
{
	return LoadTexture(kPathRecipeIcon, texName);
}

/// <summary>
/// 設計図アイコンファイル名取得.
/// </summary>
/// <param name="id">医師設計図アイテムID</param>
/// <returns>読み込んだ場所</returns>
public static string GetRecipeIconFileName(int id)
{
	// Recipe names pad to six digits, while weapon icons pad to five.
	return string.Format("weapon_recipe_icon_{0:D6}", id);
}

/// <summary>
/// 設計図ロングファイル読み込み.
/// </summary>
/// <param name="texName">テクスチャ名</param>
/// <returns>読み込んだ場所</returns>
public static string LoadRecipeLongTexture(string texName)
{
	return LoadTexture(kPathRecipeLong, texName);
}

/// <summary>
/// 設計図ロングファイル名取得.
/// </summary>
/// <param name="id">医師設計図アイテムID</param>
/// <returns>読み込んだ場所</returns>
public static string GetRecipeLongFileName(int id)
{
	return string.Format("weapon_recipe_long_{0:D6}", id);
}

/// <summary>
/// 武具素材アイコンファイル読み込み.
/// </summary>
/// <param name="texName">ファイル名</param>
/// <returns>読み込んだ場所</returns>
public static string LoadMaterialIconTexture(string texName)
{
	return LoadTexture(kPathWeaponMaterial, texName);
}

/// <summary>
/// 武具素材アイコンファイル名を取得する.
/// </summary>
/// <param name="id">武具素材ID</param>
/// <returns>武具素材アイコンファイル名</returns>
public static string GetMaterialIconFileName(int id)
{
	return string.Format("weapon_material_{0:D6}", id);
}

/// <summary>
/// アビリティアイコンファイル読み込み.
/// </summary>
/// <param name="texName">テクスチャ名</param>
/// <returns>読み込んだ場所</returns>
public static string LoadAbilityIconTexture(string texName)
{
	return LoadTexture(kPathAbilityIcon, texName);
}

/// <summary>
/// アビリティアイコンファイル名取得.
/// </summary>
/// <param name="id">アビリティID</param>
/// <returns>アビリティアイコンファイル名</returns>
public static string GetAbilityIconFileName(int id)
{
	// Three-digit padding: id 5 gives "ability_icon_005".
	return string.Format("ability_icon_{0:D3}", id);
}

/// <summary>
/// イベント背景ファイル取得
/// </summary>
/// <param name="bgID">背景ID</param>
/// <returns>ファイル名</returns>
public static string GetEventBGFileName(int bgID)
{
	// テクスチャ名
	return string.Format("eventbg_{0}", bgID);
}

/// <summary>
/// イベント背景ファイル読み込み
/// </summary>
/// <param name="texname">ファイル名</param>
/// <returns>テクスチャ読み込みパス</returns>
public static string LoadEventBGTexture(string texname)
{
	// This folder is written inline. The event background name itself has no padding, so bgID 7
	// gives "eventbg_7".
	return LoadTexture("Bundle/Event_BG", texname);
}


/// <summary>
/// ドラマアイテムを読み込み.
/// </summary>
/// <param name="texname">テクスチャ名</param>
/// <returns>読み込んだ場所</returns>
public static string LoadDramaItemTexture(string texname)
{
	return LoadTexture(kPathDramaItem, texname);
}

/// <summary>
/// 時間跳躍ファイル読み込み.
/// </summary>
/// <param name="texName">テクスチャ名</param>
/// <returns>読み込んだ場所</returns>
public static string LoadTimeleapTexture(string texName)
{
	return LoadTexture(kPathTimeleap, texName);
}

/// <summary>
/// 武装時間跳躍　各時代タイトルロゴ
/// </summary>
/// <param name="id">ID</param>
/// <returns>ファイル名</returns>
public static string GetGadgetEraTitleFileName( int id )
{
	// 各時代タイトルロゴ
	return string.Format("gdt_era_title_{0:D4}", id );
}

/// <summary>
/// 武装時間跳躍　各時代バナー
/// </summary>
/// <param name="id">ID</param>
/// <returns>ファイル名</returns>
public static string GetGadgetEraBannerFileName( int id )
{
	// 各時代バナー
	return string.Format("gdt_era_banner_{0:D4}", id );
}

/// <summary>
/// 武装時間跳躍　章数テキスト
/// </summary>
/// <param name="id">ID</param>
public static string GetGadgetChapterFileName( int id )
{
	// 章数テキスト
	return string.Format("gdt_era_chapter_{0:D4}", id );
}

/// <summary>
/// 武装時間跳躍　章結果
/// </summary>
/// <param name="id">ID</param>
public static string GetGadgetEraResultFileName( int id )
{
	// 章結果
	return string.Format("gdt_era_result_{0:D4}", id );
}

/// <summary>
/// 武装時間跳躍　探索エリア選択アイコン
/// </summary>
/// <param name="id">ID</param>
/// <returns>ファイル名</returns>
public static string GetOptionAreaIconFileName( int id )
{
	// エリアアイコン
	return string.Format("opt_era_icon_{0:D4}", id );
}


/// <summary>
/// ストーリー帯画像名前取得
/// </summary>
/// <param name="id">ID</param>
/// <returns>ストーリー帯テクスチャ名</returns>
public static string GetPastQuestStripBg( int id )
{
	// Four-digit padding: id 12 gives "townbg_0012".
	return string.Format("townbg_{0:D4}", id );
}


/// <summary>
/// ストーリー帯画像読み込み
/// </summary>
/// <param name="texName">テクスチャ名</param>
/// <returns>テクスチャパス</returns>
public static string LoadPastQuestStripBg(string texName)
{
	return LoadTexture(kPathPastQuestStripBg, texName);
}

#region ロード

/// <summary>
/// テクスチャを読み込み.
/// </summary>
/// <param name="path">アセットパス</param>
/// <param name="texName">テクスチャ名</param>
/// <returns>読み込んだパス</returns>
public static string LoadTexture(string path, string texName )
{
	// テクスチャ名が分からなければ処理しない
	if( string.IsNullOrEmpty(path) == true ) { return null; }
	// An empty path or name sends no request, records nothing and returns null.
	if( string.IsNullOrEmpty(texName) == true ) { return null; }
	
	// The request is sent first, and then the name is recorded in both lists.
	AssetBundleManager.Instance.LoadRequest(typeof(Texture2D), path, texName);
	
	// 読み込みリクエストリストに登録
	_textureList.Add(texName);
	// Each call adds another entry, even for a name already listed. Loading one name twice leaves
	// two entries in each list, and both count toward maxCount in UnloadResources.
	_requests.Add(texName);
	
	// The returned value is the texture name, not a path. Callers pass it back as the key for
	// GetTexture, GetMaterial or ApplyTo.
	return texName;
}

/// <summary>
/// 画像が存在するかどうか.
/// </summary>
/// <param name="texName">テクスチャ名</param>
/// <returns>true:ある</returns>
public static bool Exists(string texName)
{
	// Only reports names requested through LoadTexture since the last unload; it does not ask the
	// bundle whether the asset is really there.
	return _textureList.Contains(texName);
}

/// <summary>
/// マテリアルが存在するのかどうか
/// </summary>
/// <param name="assetName">アセットパス</param>
/// <returns>true:ある</returns>
public static bool DoesMaterialExist(string assetName)
{
	return AssetBundleManager.Instance.DoesAssetExist<Material>(assetName, null);
}

/// <summary>
/// テクスチャが存在するのかどうか
/// </summary>
/// <param name="assetName">アセットパス</param>
/// <returns>true:ある</returns>
public static bool DoesTextureExist(string assetName)
{
	return AssetBundleManager.Instance.DoesAssetExist<Texture2D>(assetName, null);
}

/// <summary>
/// マテリアルかテクスチャが存在するのかどうか
/// </summary>
/// <param name="assetName">アセットパス</param>
/// <returns>true:ある</returns>
public static bool DoesExistMaterialOrTexture(string assetName)
{
	AssetBundleManager abm = AssetBundleManager.Instance;
	return abm.DoesAssetExist<Material>(assetName, null) || abm.DoesAssetExist<Texture2D>(assetName, null);
}

/// <summary>
/// テクスチャを取得.
/// </summary>
/// <param name="texName">テクスチャ名</param>
/// <returns>テクスチャ</returns>
public static Texture2D GetTexture(string texName)
{
	if (Exists(texName) == false) {
		return null;
	}
	Texture2D tex = AssetBundleManager.Instance.GetObject<Texture2D>(texName, null);
	
	// 空以外が返ってきたら削除
	if (tex != null) {
		// List.Remove takes out only the first match. A name requested twice stays pending until
		// it has been fetched twice. A null result leaves it pending, which holds back the
		// count-based unload.
		_requests.Remove(texName);
	}
	
	return tex;
}

/// <summary>
/// マテリアルを取得する
/// </summary>
/// <param name="matName">マテリアル名</param>
/// <returns>マテリアル</returns>
public static Material GetMaterial(string matName)
{
	if (Exists(matName) == false) {
		return null;
	}
	
	Material mat = AssetBundleManager.Instance.GetObject<Material>(matName, null);
	
	// 空以外が返ってきたら削除
	if (mat != null) {
		_requests.Remove(matName);
	}
	
	return mat;
}

/// <summary>
/// マテリアルかテクスチャを取得する
/// </summary>
/// <param name="assetName">アセット名</param>
/// <param name="material">マテリアル</param>
/// <param name="texture">テクスチャ</param>
/// <returns>true:見つかった</returns>
public static bool GetMaterialOrTexture(string assetName, out Material material, out Texture texture)
{
	material = null;
	texture = null;
	
	if (Exists(assetName) == false) {
		return false;
	}
	
	AssetBundleManager abm = AssetBundleManager.Instance;
	// A material is checked first, so when a material and a texture share the name, the material
	// is returned and the texture is not looked up.
	if (abm.DoesAssetExist<Material>(assetName, null)) {
		material = abm.GetObject<Material>(assetName, null);
	} else {
		texture = abm.GetObject<Texture2D>(assetName, null);
	}
	
	// Success means a material or a texture came back. Only then is the request marked done.
	bool ret = (material != null || texture != null);
	if (ret) {
		_requests.Remove(assetName);
	}
	return ret;
}

/// <summary>
/// ローカルのテクスチャを取得
/// </summary>
/// <returns>テクスチャ</returns>
public static Texture2D GetLocalTexture(string texName)
{
	// Reads from Resources, not from bundles, and does not check Exists. The Remove still clears
	// the name if it was also requested through LoadTexture.
	Texture2D tex = Resources.Load("2D_WC/Texture/" + texName) as Texture2D;
	
	// 空以外が返ってきたら削除
	if (tex != null) {
		_requests.Remove(texName);
	}
	
	return tex;
}

/// <summary>
/// 読み込みが完了しているかどうか.
/// </summary>
/// <returns>true:完了</returns>
public static bool IsLoadFinish()
{
	return AssetBundleManager.Instance.IsLoadFinish();
}

/// <summary>
/// 武具・聖杯
/// </summary>
/// <returns>ブランクテクスチャ</returns>
public static Texture2D GetBlankIconTex()
{
	// Loaded from Resources on first use and kept until UnloadResources clears it.
	if( _blankIconTex == null )
		_blankIconTex = Resources.Load("2D_WC/Texture/Character/hero/pat_gui_icon_blank") as Texture2D;
	
	return _blankIconTex;
}

/// <summary>
/// クエストなどのキャラアイコン用
/// </summary>
/// <returns>ブランクテクスチャ</returns>
public static Texture2D GetBlankCharaIconTex()
{
	if( _blankCharaIconTex == null )
		_blankCharaIconTex = Resources.Load("2D_WC/Texture/Character/live/relater_icon_blank") as Texture2D;
	
	return _blankCharaIconTex;
}

/// <summary>
/// カードリスト用
/// </summary>
/// <returns>ブランクテクスチャ</returns>
public static Texture2D GetBlankCardTex( int rarity )
{
	// The array is created on first use and lives until an unload empties its slots.
	if( _blankCardTex == null )
	{
		_blankCardTex = new Texture2D[3];
	}
	
	int idx =0;
	// With num 2, the loaded name ends in "hero_card_blank_02".
	int num = 2; //※「B」タイプで固定なので
	
	// Every rarity uses slot 0 and the same picture, because the type is fixed.
	if( _blankCardTex[idx] == null )
		_blankCardTex[idx] = Resources.Load(string.Format("2D_WC/Texture/Character/hero/hero_card_blank_{0:D2}", num)) as Texture2D;
	
	return _blankCardTex[idx];
}

/// <summary>
/// カードリスト用
/// </summary>
/// <returns>ブランクテクスチャ</returns>
public static Texture2D GetBlankCardListItemTex( )
{
	if( _blankCardListItemTex == null )
	{
		_blankCardListItemTex = Resources.Load(string.Format("2D_WC/Texture/Party/hero_long_blank")) as Texture2D;
	}
	
	return _blankCardListItemTex;
}

/// <summary>
/// レヴナントアイコン用
/// </summary>
/// <returns>ブランクテクスチャ</returns>
public static Texture2D GetBlankRevenantIconTex( )
{
	if( _blankRevenantIconTex == null )
	{
		_blankRevenantIconTex = Resources.Load(string.Format("2D_WC/Texture/Character/hero/pat_gui_Icon_blank")) as Texture2D;
	}
	
	return _blankRevenantIconTex;
}

/// <summary>
/// テクスチャをアンロード
/// </summary>
/// <param name="maxCount">読み込み数の上限</param>
/// <param name="force">強制的にアンロードするか</param>
public static void UnloadResources(int maxCount, bool force )
{
	// Nothing is released while a bundle load is running, even when force is true.
	if (AssetBundleManager.Instance.IsLoadFinish() == false) {
		return;
	}
	
	// Force skips the count check. Otherwise an unload needs more than maxCount recorded names
	// (duplicates included) and no pending requests. With maxCount 50, the 51st load allows the
	// release once every request has been fetched.
	if (force || ((_textureList.Count > maxCount) && (_requests.Count == 0)))
	{
		AssetBundleManager.Instance.ReleaseAll(false);
		// After clearing, Exists is false for every name, so textures must be requested again
		// before GetTexture can return them.
		_textureList.Clear();
		_requests.Clear();
		// The cached blank textures are dropped as well, so the next Get call loads them again
		// from Resources.
		_blankIconTex = null;
		_blankCharaIconTex = null;
		_blankCardListItemTex = null;
		_blankRevenantIconTex = null;
		
		// The arrays are created lazily and may still be null. Their slots are emptied, but the
		// arrays are kept.
		if( _blankLongTex != null )
        {
			for(int i = 0; i < _blankLongTex.Length; i++){
				_blankLongTex[i] = null;
			}
		}
	
		if( _blankCardTex != null )
        {
			for(int i = 0; i < _blankCardTex.Length; i++){
				_blankCardTex[i] = null;
			}
		}
	}
}

#endregion ロード

/// <summary>グレイトバトルの特権アイコンの種類</summary>
public enum GreatBtlAbiType
{
	AtkUp,       //ハンターの攻撃力を上昇させる
	EventLvUp,   //頭を悩ますを発生させづらくなる
	DiceCntUp,   //《小鳥遊ネブラ》の移動力低下を軽減できる
	RewardUp,    //攻撃時に《小鳥遊ネブラ》への特効武具の効力を増加させる
	AtkUpDead,   //(死亡状態)ハンターの攻撃力を上昇させる
	EventLvUpDead,   //(死亡状態)頭を悩ますを発生させづらくなる
	DiceCntUpDead,   //(死亡状態)《小鳥遊ネブラ》の移動力低下を軽減できる
	RewardUpDead,    //(死亡状態)攻撃時に《小鳥遊ネブラ》への特効武具の効力を増加させる

	/// <summary>
	/// Max equals the number of types, 8. Keep it last so it stays a count.
	/// </summary>
	Max	// 最大数
}

	/// <summary>
	/// UITextureにテクスチャを設定する.
	/// </summary>
	public static bool ApplyTo( UITexture uiTexture, string assetName, bool forceApplyMaterial=false )
	{
		// Wraps the single widget so both overloads share one path.
		return ApplyTo( new UITexture[]{uiTexture}, assetName, forceApplyMaterial );
	}

	/// <summary>
	/// 指定したUITextureにテクスチャを設定する.
	/// </summary>
	public static bool ApplyTo( UITexture[] uiTextures, string assetName, bool forceApplyMaterial=false )
	{
		Material material = null;
		Texture texture = null;
		
		if( GetMaterialOrTexture( assetName, out material, out texture ) ) {
			if( material != null ) {
				foreach( UITexture uiTexture in uiTextures ) {
					// A widget that already has a material keeps it and takes only the material's
					// main texture, unless forceApplyMaterial is set.
					if( uiTexture.material != null && forceApplyMaterial == false ) {
						uiTexture.mainTexture = material.mainTexture;
					} else {
						// Any directly set texture is cleared before the material is given, so the
						// two are not set together.
						uiTexture.mainTexture = null;
						uiTexture.material = material;
					}
				}
			} else {
				foreach( UITexture uiTexture in uiTextures ) {
					uiTexture.mainTexture = texture;
				}
			}
			// Returns true whenever the asset was found, even for an empty array.
			return true;
		}
		return false;
	}
}
