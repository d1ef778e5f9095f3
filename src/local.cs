/*
 * Constants for the search map and the shop, plus the special skill enum. SearchConstants holds
 * resource and asset-bundle paths, a compatibility maximum, and the fortune-telling ticket count,
 * button file name and background ID. ShopConstants holds an initial year, two extension
 * requirements and a prefab root.
 */
using UnityEngine;

public static class SearchConstants
{
    public const string kNull4Tap = "Null_Tap_Window";

    public const int kCompabilityMax             = 150;

    public const string kResPathEfFriendshipLVUP = "2D_WC/Prefab/Map/Search/SearchEfFriendshipLVUP";

	// バトルシーンのSearchApp配下にいるSearchCameraRootを指してしまうので別ルートから指定
	public const string kResPathCameraRoot = "Search/Prefab/SearchCameraRoot";

	/// <summary>
	/// This path is used together with kAssetBundleBGName to name the background asset bundle.
	/// </summary>
	public const string kAssetBundleBGPath = "Bundle/Prefab"; 
	public const string kAssetBundleBGName = "search_bg_001";
	
	public const int kFortuneTellingTicket = 3;
	public const string kFileNameFortuneTellingBtn = "map_btn_fortune_00";
	public const int kFortuneBGID = 39;
}

/// <summary>
/// スペシャルスキルタイプ
/// </summary>
public enum SpSkillType
{
	None = 0,
	StatusUp,		//! 自分のステータスアップ
	/// <summary>
	/// The Dummy members still use up values, so Fog is 3 and Heal is 10; removing one would
	/// renumber every member after it.
	/// </summary>
	Dummy01,		//! # サーバーデータがありません
	Fog,			//! 目くらまし
	Dummy02,		//! # サーバーデータがありません
	Dummy03,		//! # サーバーデータがありません
	Dummy04,		//! # サーバーデータがありません
	Dummy05,		//! # サーバーデータがありません
	Dummy06,		//! # サーバーデータがありません
	Dummy07,		//! # サーバーデータがありません
	Heal,			//! 自分の体力を回復

	Dummy08,		//! 非表示（未定義）
	Dummy09,		//! 非表示（未定義）
}



public static class ShopConstants
{
    public const int kInitialSelectedYear = 1990;
    public const int kCardExtendNeed      = 10;
    public const int kWeaponExtendNeed    = 10;

    public const string kResRootDir = "2D_WC/Prefab/Shop";	
}
