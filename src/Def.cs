/*=================================================================
 * ゲーム共通定義
 *===============================================================*/
using System;

/// <summary>
/// RES_PROC
/// </summary>
public enum RES_PROC 
{
	REPLACE,			// データを置き換える
	OVERRIDE,			// データを上書きする
	APPEND,				// データを追加する
	REMOVE,				// データを削除する
}

/// <summary>
/// リソースタイプ用定数
/// </summary>
public enum RES_TYPE
{
	// error用
TYPE_ERROR	= -3,	// タイプエラー
/// <summary>
/// Error codes are negative so that every valid resource type is zero or greater.
/// </summary>
PROC_ERROR	= -2,	// 処理方法エラー
DATA_ERROR	= -1,	// データJSONエラー

	//各種リソース
USER_DATA	= 0,	// USER用（プレイヤー自身の情報）
CARD_LIST	= 1,	// CARD用
ITEM_LIST	= 2,	// ITEM用
FRIEND_LIST	= 3,	// フレンド用
PLACE_LIST	= 4,	// 場所用 
/// <summary>
/// The numbers are fixed explicitly, so entries can be reordered but must never be renumbered.
/// </summary>
MAIN_QUEST_LIST		= 5, // メインクエスト用
CHARA_QUEST_LIST	= 6, // キャラクタークエスト用
OTHER_QUEST_LIST	= 7, // その他クエスト用
HELP_LIST	= 8,	// ヘルプフレンド用
FRIEND_OFFERED_LIST = 9, // フレンド申請一覧用
RAID_BOSS_LIST		= 10, // レイドボス用
GET_CARD_ID			= 11, // 館「娯楽」「団結」「本」「芸術」「科学」カードIDデータ用
TMP_DATA			= 12, // 一時保存格納データ用
PRESENT_LIST		= 13, // プレゼントデータ用
GAME_DATA			= 14, // ゴールド、マジックストーン（ゲーム内ステータスデータ用）
STONE_CNT			= 15, // マジックストーンの内訳
EVENT_PLACE_LIST	= 16, // イベント場所用 
EVENT_USER_DATA		= 17, // イベントユーザーデータ用 
RAID_USER_DATA		= 18, //ユーザーレイドパラメータ用
USER_PARAM			= 19, // 人物のパラメータ
USER_DECK			= 20, // ユーザーデッキ用
WEAPON_LIST			= 21, // 武器用
WEAPON_RECIPE		= 22, // 武器錬成用
MATERIAL_LIST		= 23, // 騎士録素材用
MISSION_LIST		= 24, // ミッションデータ
DAILY_BATTLE_LIST	= 25, // デイリーバトル用
USER_CORE_DATA		= 26, // 魂核データ
USER_DUNGEON_DATA	= 27, //ダンジョンデータ
CHARACTER_LIST		= 28, // キャラクター用
GREATBATTLE_ITEM	= 29,
GREATBATTLE_DICE	= 30,
OWNED_WEAPON_DATA	= 31,
GACHA_LIST			= 32,
USER_FRAGMENT_ITEM_LIST	= 33,
USER_CHARASEARCH_DATA	= 34,
USER_CHAINBONUS_LIST	= 35,
RAID_UNLOCK			= 36,
SUBJUGATION_LIST	= 37,
GREATBATTLE_DATA	= 38, //西洋軍艦データ
COLLABO_CHAIN_STORY	= 39,
EVENT_CHAIN_STORY	= 40, //イベント連鎖
CHAINSTORY_PROGRESS	= 41,	//連鎖の進捗
COLLABOSTORY_PROGRESS	= 42,	//コラボ連鎖の進捗
EVENTSTORY_PROGRESS	= 43,	//イベント連鎖の進捗
GREATBATTLE_CARD_LIST = 44,
GREATBATTLE_LIST	= 45,
LIMITED_QUEST_LIST	= 46,
GREATBATTLE_QUEST_LIST	= 47, //西洋軍艦クエストリスト
PURCHASE_MONTHLY_HISTORY	= 48, //月額課金履歴

/// <summary>
/// Max is one past the last type, which is 49, and suits sizing arrays indexed by type.
/// </summary>
Max,
}

/// <summary>
/// レンジタイプ
/// </summary>
public enum RangeType
{
	CircleSelf,				// 自身基準の円形範囲攻撃
	CircleAdjust,			// 間合い差基準の円形範囲攻撃
	BoxSelf,				// 自身基準の矩形指定範囲攻撃
	BoxAdjust,				// 間合い差基準の矩形指定範囲攻撃
	CircleFix,				// 戦場フィールド基準の指定範囲攻撃
	BoxFix,					// 戦場フィールド基準の指定範囲攻撃
	
	CircleTarget,				// 攻撃対象基準の円形範囲攻撃
	BoxTarget,				// 攻撃対象基準の矩形指定範囲攻撃
	
	CircleAdjustEnemyTarget,	// ターゲット間の距離間で判定を取作る範囲攻撃
	BoxAdjustEnemyTarget,	// ターゲット間の距離間で判定を取作る範囲攻撃
	
	CircleTargetEnemyTarget,	// ターゲット間の中間座標で判定を取作る範囲攻撃
	BoxTargetEnemyTarget,	// ターゲット間の中間座標で判定を取作る範囲攻撃
	
	/// <summary>
	/// All sits at 100, apart from the numbered shapes, so new shapes can be added before it
	/// without a clash.
	/// </summary>
	All		= 100,			// 範囲指定なし
}

/// <summary>
/// WaveMove
/// </summary>
public enum WaveMoveType
{
	Next,	// 次へ
	Back,	// 前へ
	Stay,	// その場で待機
}

/// <summary>
/// Serializable so the struct can be set in the inspector and saved with scene or prefab data.
/// </summary>
[Serializable]
public struct RepeatEnemy
{
	public int		_repeatID;
	public float	_minTime;
	public float	_maxTime;
}
	
/// <summary>
/// SHA1チェックステータス
/// </summary>
public enum SHA1COMP
{
	SUM_OK,		//! 想定通りのSUM値が得られた
	SUM_ERROR,	//! 想定と異なるSUM値が得られた
	NOT_INLIST,	//! 想定したいファイルが無かった
}

public enum QuestType
{
	/// <summary>
	/// None is -1, so HeroChara takes 0 and every later entry keeps its position.
	/// </summary>
	None = -1,
	HeroChara,		//! ｷｬﾗｸｴｽﾄ
	Chain,			//! 連鎖
	Main,			//! メインストーリー
	Suppress,		//! 討伐
	Free,			//! 育成
	Sub,			//! サブストーリー
	/// <summary>
	/// Dummy6 and Dummy7 hold the values 6 and 7, so Meets and every later entry keep their
	/// numbers.
	/// </summary>
	Dummy6,
	Dummy7,
	Meets,			//! 巡り会い　ランキングとかの調査に使用する可能性があるので臨時で付けた項目
	
	LiveChara,
	
	ChainCollabo, //! 連鎖
	ChainEvent,	//! イベント連鎖
	GreatBattle,	//! 西洋軍艦クエスト
	Limited,	//! 期間限定クエスト
	
	Max,
}

public enum QuestKind
{
	School,
	Past,
}

public enum QuestKindPrm
{
	None = -1,
	
	Drama,	// 寸劇
	Treasure,	// 宝
	Battle,	// 戦闘
}

public enum PlayerType {
	Player,			// 本人
	Friend,			// フレンド
	Guest,			// 野良
	Max
}

public enum SelectStatus
{
	None,			// 初期化中
	Selecting,		// キャラ編成中
	/// <summary>
	/// Every value after Selecting names a reason the party cannot be accepted.
	/// </summary>
	SortBy,			// ソート基準が不正
	PartyMember,	// 初期メンバーが不正
	MainLeader,		// 初期メインリーダーが不正
	CostOver,		// コストオーバー
	DuplicateId,	// キャラ重複
	Locked,			// 拘束キャラを含む編成
	
	Reinforce,
	
	Max,
}

public enum WeaponRank
{
	E,		//! ノーマル
	D,		//! シルバー
	C,		//! ゴールド
	B,		//! ミスリル
	A,		//! レッドオリハルコン
}

// 武器タイプ
public enum WeaponType
{
	None = -1,	//! なし
	SWORD,		//! 剣
	SICKLE,		//! 大鎌
	LANCE,		//! 槍
	BOW,		//! 弓
	GUN,		//! 銃
	ROD,		//! 杖
	MAGIC,		//! 魔導書
	KNIFE,		//! ナイフ
	AXE,		//! 斧
	BLADE,		//! 刃張りハリセン
	RIFLE,		//! ライフル
	KATANA,		//! 刀
	CLUB,		//! 棍棒
	HAMMER,		//! ハンマー
	SHIELD,		//! 盾
	
	CROSSBOW,	// 弩
	HANDLANCE,	// 穂先無しの槍
	
	/// <summary>
	/// ALL only marks "every type" and cannot be chosen in the filter.
	/// </summary>
	ALL,	// 「全て」の値だがFilterにより選択不可な値、というだけの都合上の定義に注意

	Max,
}

public enum PaymentType
{
	ECube,
	RM,
	Vip,
}

public enum TreasureBoxType {
	box,
	stone,
	card,
	event_point,
}

public enum TreasureKind {
	card,  
	card_rf,
	card_lb,
	/// <summary>
	/// Only drop items and growth items come here; achievement rewards use challenge items.
	/// </summary>
	item, //ドロップアイテムと、成長アイテムの場合のみここ。実績品はチャレンジアイテム
	stone,  
	event_point,
	material,
	chara,
	weapon,
	weapon_recipe,
	room_item,
	gadget,
	shop_item, // ドロップアイテム、武器変形用
	fragment_item,
potential_item,	//ポテンシャルアイテム
	greatbattle_item,	//西洋軍艦イベント強化素材アイテム
	greatbattle_dice,	//西洋軍艦イベント 賽の目アイテム

}

public enum TreasureType {
	None,
	Normal,
	Silver,
	Gold,
	SBonus,
	Max
}

public enum TreasureBoxKind {
	Other,
	Oriental,
	Occidental,
}

/// <summary>
/// ユーザーフラグ一覧
/// </summary>
/// <remarks>
/// 多重読み防止などのフラグ
/// </remarks>
public enum USER_FLAGS
{
	/// <summary>
	/// Each flag uses its own bit, so many flags can share one integer; the highest bit in use is
	/// 28.
	/// </summary>
	READ_MAIN_STORY 		= 1 << 0,	// メインクエ・ストーリー読了消化
	READ_LVUP_QUEST			= 1 << 1,	// メインクエ・クエストLVUP説明読了消化
	READ_USER_LVUP 			= 1 << 2,	// メインクエ・ユーザーLVUP説明読了消化
	READ_SHOP_GUIDE			= 1 << 3,	// メインクエ・ショップ説明読了消化
	READ_SEARCHFIRST_GUIDE	= 1 << 4,	// メインクエ・初回探索説明読了消化
	READ_SEARCHMAIN_GUIDE	= 1 << 5,	// メインクエ・通常探索説明読了消化
	READ_SEARCHBONDS_GUIDE	= 1 << 6,	// メインクエ・絆探索説明読了消化
	READ_WEAPON_GUIDE		= 1 << 7,	// メインクエ・武器強化説明読了消化
	READ_RAID_GUIDE			= 1 << 8,	// メインクエ・レイド説明読了消化
	READ_EVENTMONEY_GUIDE	= 1 << 9,	// イベントクエ・マネー説明読了消化
	READ_EVENTCHIP_GUIDE	= 1 << 10,	// イベントクエ・チップ説明読了消化
	READ_LOTTERYSTEPUP_GUIDE= 1 << 11,	// デイリークエ・くじステップ説明読了消化
	READ_LOTTERYSTORY_GUIDE	= 1 << 12,	// デイリークエ・くじストーリー説明読了消化
	READ_TUTORIALEND_GUIDE	= 1 << 13,	// メインクエ・チュートリアル終了説明読了消化
	READ_DAILYMONEY_GUIDE	= 1 << 14,	// メインクエ・マネー説明読了消化
	READ_DAILYCHIP_GUIDE	= 1 << 15,	// メインクエ・チップ説明読了消化
	READ_GREATBATTLE_GUIDE1	= 1 << 16,	// メインクエ・西洋軍艦説明①読了消化
	READ_GREATBATTLE_GUIDE2	= 1 << 17,	// メインクエ・西洋軍艦説明②読了消化
	READ_GREATBATTLE_GUIDE3	= 1 << 18,	// メインクエ・西洋軍艦説明③読了消化
	READ_GREATBATTLE_GUIDE4	= 1 << 19,	// メインクエ・西洋軍艦説明④読了消化
	READ_REVIEW_QUESTEND	= 1 << 20,	// レビュー依頼終了説明読了消化
	READ_POTENTIAL_GUIDE	= 1 << 21,	// メインクエ・ポテンシャル説明読了消化
	READ_HOME_RAID_SKIP_GUIDE= 1 << 22,	// 初回ホームレイドスキップ説明読了消化
	READ_RAID_SKIP_GUIDE	 = 1 << 23,	// 初回レイドスキップ説明読了消化
	/// <summary>
	/// This is a one-time migration marker, not a guide that was read.
	/// </summary>
	UPDATE_VER_1_6_TO_1_7	= 1 << 24,	// 1.6 to 1.7への移行処理済み
	READ_GREATBATTLE_GUIDE5 = 1 << 25,	// つよくてニューゲーム説明読了消化
	READ_GREATBATTLE_GUIDE6 = 1 << 26,	// 新レイド説明読了消化
	READ_GREATBATTLE_GUIDE7 = 1 << 27,	// ゴールドガチャ説明読了消化
	/// <summary>
	/// Adding a flag means taking the next free bit, which is 1 &lt;&lt; 29.
	/// </summary>
	READ_BATTLE_OPTION_GUIDE= 1 << 28,  // バトルオプション説明読了消化
}

/// <summary>
/// 合成(昇進)の結果。CharaResultInfo.successMode に入る値
/// </summary>
public static class CHARA_SUCSESS_MODE
{
	public const int FAIL = 0;		// 通常
	public const int SUCCESS = 1;	// 大成功
}
