/// <summary>
/// Result codes for server requests, where 0 is success. Every member has an explicit value, so
/// members can be reordered freely and only the numbers matter when an integer is cast to this
/// type. Casting an integer with no member, such as 3702, still succeeds and yields an unnamed
/// value whose ToString is the number itself. Generic errors sit at -1 to -10 and FATAL_ members
/// fall in blocks by feature. Positive ERR_ members from 101 upward are grouped per feature in
/// blocks of one hundred, for example 201 for gacha and 301 for cards.
/// </summary>
public enum DP_RESULT{
//共通エラー
    OK                              = 0,    // OK

    /// <summary>
    /// Generic failures take consecutive values from -1 down to -10 and name no feature, unlike the
    /// blocks that follow.
    /// </summary>
    ERR_UNKNOWN                     = -1,
    ERR_NOT_FOUND                   = -2,
    ERR_TIMEOUT                     = -3,
    ERR_ARG_MISMATCH                = -4,
    ERR_DATA_MISMATCH               = -5,
    ERR_RESULT_MISSING              = -6,
    ERR_INVALID_RESPONSE            = -7,
    ERR_STORAGE_SHORTAGE            = -8,
    ERR_WRONG_FILEHASH              = -9,
    ERR_NETWORK_OFFLINE             = -10,

    // 致命的エラー
    FATAL_MSG_BASE                  = -90,
    /// <summary>
    /// FATAL_ERROR_BASE marks -100. Below it each feature counts down in its own block, such as
    /// -101 for user data, -201 for gacha and -301 for card data.
    /// </summary>
    FATAL_ERROR_BASE                = -100,
    FATAL_USER_NON_EXIST_USERDATA   = -101,
    FATAL_USER_NON_EXIST_INCENTIVE  = -102,
    /// <summary>
    /// The gacha and list-related fatal codes run consecutively from -201 to -205.
    /// </summary>
    FATAL_GACHA_LOT_FAILED          = -201,
    FATAL_INVALID_LIST_MAP          = -202,
    FATAL_INVALID_CARD_ARRAY        = -203,
    FATAL_INVALID_TYPE              = -204,
    FATAL_INVALID_GACHA_ID          = -205,
    FATAL_CARD_NOT_EXIST_MST_DATA   = -301,
    FATAL_CARD_INVALID_MST_DATA     = -302,
    FATAL_CARD_FAILED_ADD_EXP       = -303,
    FATAL_CARD_ADD_EMPTY_CARD       = -304,
    FATAL_CARD_NOT_EXIST_SELL_RING_CNT = -305,
    FATAL_CARD_UNDEFINED_TYPE       = -306,
    /// <summary>
    /// The battle block spans -401 to -499, with only its first and last values named.
    /// </summary>
    FATAL_BATTLE_NON_EXIST_BATTLE   = -401,
    FATAL_BATTLE_ETC                = -499,
    FATAL_QUEST_INVALID_MST_DATA    = -501,
    /// <summary>
    /// Storage failures follow: -601 for a missing Mongo collection, and -701 and -702 for memcache
    /// timeout and error.
    /// </summary>
    FATAL_MONGO_NON_EXIST_COLLECTION = -601,
    FATAL_MEMCACHE_TIMEOUT          = -701,
    FATAL_MEMCACHE_ERROR            = -702,
    FATAL_ENEMY_NON_EXIST_ID        = -801,
    FATAL_ITEM_NON_EXIST_ID         = -901,
    /// <summary>
    /// From here fatal blocks reach four digits: weapon master data -1001 to -1010, weapon evolve
    /// -1101, weapon reinforce -1201 and character reinforce -1301.
    /// </summary>
    FATAL_WEAPON_NON_EXIST_ID       = -1001,
    FATAL_WEAPON_INVALID_MST_DATA   = -1002,
    FATAL_WEAPON_ADD_EMPTY_WEAPON   = -1003,
    FATAL_WEAPON_NOT_EXIST_SELL_RING_CNT = -1004,
    FATAL_WEAPON_UNDEFINED_TYPE     = -1005,
    FATAL_WEAPON_NOT_EXIST_MST_LV_TABLE_DATA = -1006,
    FATAL_WEAPON_NOT_EXIST_MST_ABILITY_MAP_DATA = -1007,
    FATAL_WEAPON_NOT_EXIST_MST_ABILITY_TABLE_DATA = -1008,
    FATAL_WEAPON_NOT_EXIST_MST_RECIPE_DATA = -1009,
    FATAL_WEAPON_NOT_EXIST_MST_EQUIP_TYPE = -1010,
    FATAL_WEAPON_EVOLVE_NON_EXIST_ID = -1101,
    FATAL_WEAPON_EVOLVE_ADD_EMPTY_CARD = -1102,
    FATAL_WEAPON_REINFORCE_NON_EXIST_ID = -1201,
    FATAL_WEAPON_REINFORCE_ADD_EMPTY_CARD = -1202,
    FATAL_CHARACTER_REINFORCE_NON_EXIST_ID = -1301,
    FATAL_CHARACTER_REINFORCE_ADD_EMPTY_CARD = -1302,
    /// <summary>
    /// Single-id lookups for shop, cover and raid step by one hundred: -1401, -1501 and -1601.
    /// </summary>
    FATAL_SHOP_NON_EXIST_ID         = -1401,
    FATAL_COVER_NON_EXIST_ID        = -1501,
    FATAL_RAID_NON_EXIST_ID         = -1601,
    /// <summary>
    /// Episode lookups use -1701 to -1703, place lookups -1801 and -1802, and purchase values -1901
    /// to -1903.
    /// </summary>
    FATAL_EPISODE_NON_EXIST_TYPE    = -1701,
    FATAL_EPISODE_NON_EXIST_ID      = -1702,
    FATAL_EPISODE_NON_EXIST_QUEST_ID = -1703,
    FATAL_PLACE_NON_EXIST_AREA      = -1801,
    FATAL_PLACE_NON_EXIST_PLACE     = -1802,
    FATAL_PURCHASE_NON_EXIST_OS_TYPE = -1901,
    FATAL_PURCHASE_INVALID_ADD_VALUE = -1902,
    FATAL_PURCHASE_INVALID_USE_VALUE = -1903,
    /// <summary>
    /// Its value -2001 differs from ERR_API_PROCESSING at 4, so a check against one value does not
    /// catch the other.
    /// </summary>
    FATAL_API_PROCESSING            = -2001,
    FATAL_API_OLD_CNT               = -2002,
    FATAL_ATOM_NON_EXIST_CHECK_FLAG = -2101,
    FATAL_LIMITBREAK_NON_EXIST_ID   = 2201,
    FATAL_LIMITBREAK_ADD_EMPTY_CARD = 2202,
    FATAL_MISSION_NON_EXIST_ID      = 2301,
    /// <summary>
    /// The character block reuses the card block's suffixes one for one, offset by -2200. For
    /// example, -301 NOT_EXIST_MST_DATA pairs with -2501, and -306 UNDEFINED_TYPE pairs with -2506.
    /// </summary>
    FATAL_CHARA_NOT_EXIST_MST_DATA  = -2501,
    FATAL_CHARA_INVALID_MST_DATA    = -2502,
    FATAL_CHARA_FAILED_ADD_EXP      = -2503,
    FATAL_CHARA_ADD_EMPTY_CARD      = -2504,
    FATAL_CHARA_NOT_EXIST_SELL_RING_CNT = -2505,
    FATAL_CHARA_UNDEFINED_TYPE      = -2506,
    /// <summary>
    /// Ability and ability-effect master data follow the same two-code shape: -2801 and -2802, then
    /// -2901 and -2902.
    /// </summary>
    FATAL_ABILITY_NOT_EXIST_MST_DATA = -2801,
    FATAL_ABILITY_INVALID_MST_DATA  = -2802,
    FATAL_ABILITYEFF_NOT_EXIST_MST_DATA = -2901,
    FATAL_ABILITYEFF_INVALID_MST_DATA = -2902,
    /// <summary>
    /// Battle-condition, chain-group, scope, SUBJU and enemy-set lookups use blocks from -3501
    /// through -3901, each starting at its hundred plus one.
    /// </summary>
    FATAL_BTLCOND_NON_EXIST_ID      = -3501,
    FATAL_CHAINGROUP_NON_EXIST_ID   = -3601,
    FATAL_BTLCOND_SCOPE_NOE_EXIST_ID = -3701,
    FATAL_SUBJU_NON_EXIST_ID        = -3801,
    FATAL_SUBJU_INVALID_MST_DATA    = -3802,
    FATAL_ENESET_NON_EXIST_ID       = -3901,
    FATAL_ENESET_INVALID_MST_DATA   = -3902,
    /// <summary>
    /// Experience tables, daily battle and regulation continue the pattern at -4001, -4101 and
    /// -4201.
    /// </summary>
    FATAL_CHARAEXP_TBL_NON_EXIST_ID = -4001,
    FATAL_CHARAEXP_TBL_INVALID_MST_DATA_ID = -4002,
    FATAL_DAILY_BATTLE_NON_EXIST_ID = -4101,
    FATAL_DAILY_BATTLE_INVALID_MST_DATA = -4102,
    FATAL_REGULATION_NON_EXIST_ID   = -4201,
    /// <summary>
    /// The -4301 block names no feature and covers a missing id or type in general.
    /// </summary>
    FATAL_NON_EXIST_ID              = -4301,
    FATAL_NON_EXIST_TYPE            = -4302,
    FATAL_GBBATTL_NOT_EXIST_MST_DATA = -4401,

    /// <summary>
    /// Positive codes 1 to 9 concern the request itself (session, format, version, checksum,
    /// timestamp) rather than one feature.
    /// </summary>
    ERR_API_INVALID_SESSION         = 1,    // セッションが存在してない
    ERR_API_WRONG_FORMAT            = 2,    // リクエストに不正なフォーマットがある
    ERR_API_NOT_MODIFIED            = 3,    // 対象データが変更されてない
    ERR_API_PROCESSING              = 4,    // APIのリクエストを処理中
    ERR_API_MAINTENANCE             = 5,    // サーバメンテナンス中
    ERR_API_INVALID_VERSION         = 6,    // バージョンが古い
    ERR_API_BAD_CHECKSUM            = 7,    // チェックサムへの不正あり
    ERR_API_NOT_USABLE              = 8,    // サーバ利用不可
    ERR_API_INVALID_TIMESTAMP       = 9,    // タイムスタンプ不正
    /// <summary>
    /// Placed at 99, just below the first feature block at 101.
    /// </summary>
    ERR_MASTER_NEEDUPDATE           = 99,   // マスターデータを最新に更新してください

//ここから個別エラー ( 100~ )
    // UserData がらみ
    ERR_USER_OVER_FORM_MAX          = 101,  // キャラクター表示上限数越え
    ERR_USER_OVER_PARTY_COST        = 102,  // パーティーコスト越え

    ERR_USER_NOT_ENOUGH_STAMINA     = 103,  // スタミナが足りない
    ERR_USER_NOT_ENOUGH_POWER       = 104,  // 活力が足りない

    ERR_USER_NON_EXIST              = 105,  // 該当ユーザーデータなし
    ERR_USER_INVALID_NAME           = 106,  // 不正な名前
    ERR_USER_BAN                    = 107,  // BANされているユーザーです

    ERR_USER_OVER_CARD_MAX_LIMIT    = 108,  // 所持上限をオーバー

    ERR_USER_FULL_STAMINA           = 109,	// BPが最大値をオーバーするため、回復アイテムを使用できません
    ERR_USER_FULL_POWER             = 110,	// ATKが最大値をオーバーするため、回復アイテムを使用できません

    ERR_USER_CANNOT_REGIST_PASSWORD = 111,  // パスワード登録不可
    ERR_USER_INVALID_PASSWORD		= 112,	// パスワード不正
    /// <summary>
    /// Codes 113 to 123 continue the user block without gaps after the commented ones.
    /// </summary>
    ERR_USER_ALREADY_TAKEOVER       = 113,
    ERR_USER_NON_EXIST_ACCOUNT      = 114,
    ERR_USER_EXPIRED_PASSWORD       = 115,
    ERR_USER_FINISH_INCENTIVE       = 116,
    ERR_USER_NO_ENOUGH_BEHAVIOR     = 117,
    ERR_USER_OVER_WEAPON_MAXLIMIT   = 118,
    ERR_USER_CANNOT_ADD_EXP         = 119,
    ERR_USER_FULL_TICKET            = 120,
    ERR_USER_FULL_SKIP_PT           = 121,
    ERR_USER_ENOUGH_SKIP_PT         = 122,
    ERR_USER_NON_EXIST_SERVICE_END  = 123,

    // ガチャ
    ERR_GACHA_INVALID_TYPE          = 201,  // ガチャ抽選種類不正
    /// <summary>
    /// The gacha block runs from 201 to 208 without gaps.
    /// </summary>
    ERR_GACHA_NOT_ENOUGH_GACHA_P    = 202,  // ガチャ抽選に必要なプレミアムコインが足りない
    ERR_GACHA_INVALID_GACHA_ID      = 203,  // ガチャIDが不正
    ERR_GACHA_FINISHED              = 204,  // ガチャ回数上限越え
    ERR_GACHA_NOT_FOUND_PLACE       = 205,
    ERR_GACHA_NOT_FOUND_ENABLE_PLACE = 206,
    ERR_GACHA_RETRY                 = 207,
    ERR_GACHA_RESET_COUNT_ERROR     = 208,

    // CardDataがらみ
    ERR_CARD_NOT_HAVE_CARDS         = 301,  // カードを持ってない
    ERR_CARD_NOT_ENOUGH_GOLD        = 302,  // ゴールドが足りない
    ERR_CARD_NOT_GET_LOCK           = 303,  // カードにロックがかかっていない
    ERR_CARD_IN_PARTY               = 304,  // カードがパーティに編成されているため強化・売却できない
    ERR_CARD_DISABLE_SELL           = 305,  // 売却できないカード

    /// <summary>
    /// Codes 306 to 313 reject a bad evolve assignment, ranging from conflicting or unsupported
    /// materials to an empty base.
    /// </summary>
    ERR_CARD_ASSIGN_MULTI_EVOLVE_CARD   = 306,  // 進化素材のセット競合
    ERR_CARD_ASSIGN_INVALID_EVOLVE_CARD = 307,  // 未対応の進化素材
    ERR_CARD_ASSIGN_BASE_NOT_CHARA      = 308,  // 進化ベースがキャラカード以外
    ERR_CARD_ASSING_BASE_DISABLE        = 309,  // 進化ベースに指定できないカード
    ERR_CARD_ASSIGN_MATERIAL_DISABLE    = 310,  // 指定できない進化素材
    ERR_CARD_ASSIGN_INVALID_EVOL_TYPE   = 311,  // 未対応の進化タイプ
    ERR_CARD_ASSIGN_UNDER_RANK_LIMIT    = 312,  // ランク制限が足りない
    ERR_CARD_ASSIGN_BASE_IS_EMPTY       = 313,  // ベースが空

    ERR_CARD_ASSING_EVOL_DST_IS_SAME    = 314,  // 進化対象同士を指定

    ERR_CARD_ASSIGN_LEADER_CARD         = 315,  // リーダーカード

    ERR_CARD_DUPLICATE_IN_PARTY         = 316,  // カードがパーティで重複指定
    ERR_CARD_COST_OVER                  = 317,  // コストオーバー

    ERR_CARD_ASSIGN_NOT_USABLE_WEAPON_EVOL  = 318,  // 進化素材に使用できない武器を指定した
    ERR_CARD_ASSIGN_RARITY_UNMATCH_LIMITBREAK_CARD = 319,  // 限界突破素材で対象に指定したカードと指定したMasterIDのレアリティが異なる 

    ERR_CARD_ASSIGN_LIMITBREAK_OVERFLOW = 320,  // 限界突破状態を超えて限界突破させようとした

    // 限界突破判定用のサーバエラーコード　321以降開始
    ERR_CARD_ASSIGN_INVALID_WEAPON_TYPE = 321,      // 武器タイプが間違っている
    /// <summary>
    /// With 321 to 326 following directly after 320, the card block runs from 301 to 326 without a
    /// gap.
    /// </summary>
    ERR_CARD_ASSIGN_INVALID_ADD_COUNT   = 322,      // 指定できない限界突破素材
    ERR_CARD_ASSIGN_OBTAIN_UNMATCH_LIMIT_BREAK_CARD = 323,      // 限界突破入手方法が間違っている
    ERR_CARD_ASSIGN_AREA_UNMATCH_LIMIT_BREAK_CARD   = 324,      // 存在するクエスト等指定が間違っている
    ERR_CARD_ASSIGN_TARGET_CID_UNMATCH_LIMIT_BREAK_CARD   = 325,      // 同じカードを突破しようとしていないか
    ERR_CARD_ASSIGN_JOB_TYPE_UNMATCH_LIMIT_BREAK_CARD   = 326,      // 職業（英雄・村人）が間違っている

    //フレンド
    ERR_FRIEND_NON_EXIST_REQUEST_UID    = 401,  // リクエストUIDが存在してない
    /// <summary>
    /// The friend block runs from 401 to 409 consecutively.
    /// </summary>
    ERR_FRIEND_OVER_REQUEST_CNT         = 402,  // リクエスト数越え
    ERR_FRIEND_OFFER_OWN_ID             = 403,  // 自分宛リクエスト
    ERR_FRIEND_OFFER_TO_FRIEND          = 404,  // すでにフレンドに対して
    ERR_FRIEND_NOT_OFFERED              = 405,  // リクエスト未申請
    ERR_FRIEND_NOT_FOUND_OPEN_ID        = 406,  // OpenIDで相手が見つからない
    ERR_FRIEND_MULTIPLE_OFFER           = 407,  // 多重リクエストの可能性(ログインし直してください)
    ERR_FRIEND_TARGET_OVER_REQUEST_CNT  = 408,  // 相手のリクエスト数オーバー
    ERR_FRIEND_TARGET_OVER_FRIEND_CNT   = 409,  // 相手のフレンド数オーバー

    // クエストがらみ
    ERR_QUEST_NOT_ARRIVAL           = 501,  // 到達してないクエスト
    /// <summary>
    /// Quest codes run from 501 to 504 consecutively.
    /// </summary>
    ERR_QUEST_NON_TREASURE			= 502,	// 指定した宝箱秘宝クエスト未処理
    ERR_QUEST_REQUEST_NOT_FOUND		= 503,	// クエスト通信指定間違い
    ERR_REFRESH_QUEST_DATA          = 504,

    // レイド
    ERR_RAID_NON_EXIST_BOSS_ID      = 601,  // ボスIDが指定なし
    /// <summary>
    /// The raid block runs from 601 to 613 without gaps. Codes 612 and 613 concern minimum rank and
    /// growth for skipping.
    /// </summary>
    ERR_RAID_NOT_FINISH             = 602,  // レイド未完了
    ERR_RAID_FINISHED               = 603,  // レイド完了済み
    ERR_RAID_SMASH_ZERO_DAMAGE      = 604,
    ERR_RAID_INVALID_USE_VAL        = 605,
    ERR_RAID_NON_EXIST_BOSS         = 606,
    ERR_RAID_EVENT_FINISHED         = 607,
    ERR_RAID_FRAGMENT_ITEM_IS_NOT_ENOUGH = 608,
    ERR_RAID_FRAGMENT_ITEM_NOT_GET_LOCK = 609,
    ERR_RAID_NOT_CLEARED_CONDITION  = 610,
    ERR_RAID_EVENT_OPENED           = 611,
    ERR_RAID_SKIP_MIN_RANK          = 612,
    ERR_RAID_SKIP_MIN_GROW          = 613,

    // アイテム
    ERR_ITEM_EMPTY                  = 701,  // アイテムが足りない
    /// <summary>
    /// Item codes run from 701 to 703.
    /// </summary>
    ERR_ITEM_CANNOT_USE             = 702,  // 使用できない
    ERR_ITEM_LACK                   = 703,

    // プレゼント
    ERR_PRESENT_NON_EXIST           = 801,  // 不正なプレゼントの指定
    /// <summary>
    /// Kept in the present block at 802 even though its name starts with ERR_ADMIN.
    /// </summary>
    ERR_ADMIN_IDX_UPDATE_ERR        = 802,  // 更新時にdbに保存されてるIDで更新が発生した

    // ショップ
    ERR_SHOP_OVER_LIMIT             = 901,  // ショップ販売上限越え
    ERR_SHOP_NOT_SELL               = 902,

    // オーブがらみ
    ERR_STONE_NOT_ENOUGH            = 1001,  // 希石がたりない
    /// <summary>
    /// Stone codes 1002 and 1003 cover an invalid add count and an invalid use count.
    /// </summary>
    ERR_STONE_INVALID_ADD_CNT       = 1002,
    ERR_STONE_INVALID_USE_CNT       = 1003,

    // ガチャカバーがらみ
    ERR_COVER_NOT_OPEN				= 1101,	// ガチャカバー未開放
    ERR_COVER_FINISHED				= 1102,	// 回数上限
    /// <summary>
    /// Cover codes continue to 1104 after the two commented ones.
    /// </summary>
    ERR_COVER_NOT_CLOSE             = 1103,
    ERR_COVER_NOT_PLAY              = 1104,

    // チュートリアル進行
    ERR_TUTORIAL_INVALID_STEP       = 1201, //ステップデータが異常
    /// <summary>
    /// The battle temporary-data codes 1301 and 1302 open their own hundred, although they are
    /// listed beside the tutorial code.
    /// </summary>
    ERR_BATTLE_ALREADY_USED_DATA	= 1301,	// 受け取ったテンポラリデータ使用済み＞リトライ
    ERR_BATTLE_ENTRY_FAILURE        = 1302,	// テンポラリデータ登録失敗

    //アドベンチャーがらみ
    ERR_ADV_ASSIGN_INVALID_DATA		= 1401,	// マスターにデータがない
    ERR_ADV_ALREADY_FINISHED		= 1402,	// 同一アドベンチャーがすでにクリア済みで2回目に進めない

    // ドラマがらみ
    ERR_DRAMA_ALREADY_USED_DATA		= 1501,	// 受け取ったテンポラリデータ使用済み＞リトライ

    // 武器（冒険の武器）がらみ
    ERR_WEAPON_NOT_HAVE				= 1701,	// 武器を持っていない
    /// <summary>
    /// The weapon block runs from 1701 to 1710 consecutively, including 1708 under the
    /// favorite-guard heading.
    /// </summary>
    ERR_WEAPON_NOT_ENOUGH_GOLD		= 1702,	// お金が足りない
    ERR_WEAPON_NOT_ENOUGH_MATERIAL	= 1703,	// 素材が足りない
    ERR_WEAPON_EQUIPPED				= 1704,	// ターンドライブ編成中の武器は売却できない
    ERR_WEAPON_DISABLE_SELL			= 1705,	// 指定した武器が売却できない
    ERR_WEAPON_ASSIGN_MATERIAL_DISABLE = 1706,	// 強化（錬成）素材に指定できない武器が含まれている
    ERR_WEAPON_ASSIGN_BASE_IS_EMPTY	= 1707,

    // お気に入りガード
	ERR_WEAPON_NOT_GET_LOCK			= 1708, // 選択した武器がお気に入りに登録されていない

    ERR_WEAPON_NOT_HAVE_RECIPE		= 1709, // 選択した武器のレシピがない

    ERR_WEAPON_INVALID_WEAPON_ID    = 1710,     // 不正な武器IDを指定したので処理を拒否した

    // ミッションがらみ
    ERR_MISSION_CANT_CREATE_DATA    = 1801, // ミッション対象作成失敗
    /// <summary>
    /// Mission codes run from 1801 to 1807 without gaps.
    /// </summary>
    ERR_MISSION_CANT_UPDATE_DATA	= 1802, // ミッション対象更新失敗
    ERR_MISSION_MST_NOT_EXIST		= 1803,	// ミッションマスタ取得失敗
    ERR_MISSION_ALREADY_COMPLETED	= 1804, // すでにコンプリートしているのに
    ERR_MISSION_BATTLE_DATA_NOT_EXIST = 1805,
    ERR_MISSION_QUEST_DATA_NOT_EXIST = 1806,
    ERR_MISSION_ALREADY_ENDED       = 1807,

    // キャラクター
    ERR_CHARA_NOT_HAVE_CHARACTERS	= 2001,	// キャラクターを持っていない
    /// <summary>
    /// Character codes run from 2001 to 2005.
    /// </summary>
    ERR_CHARA_DUPLICATE_IN_PARTY	= 2002,	// 育成箇所でキャラクターがパーティに編成されているのでできないよ
    ERR_CHARA_INVALID_UPGRADE_PARAM = 2003, // 育成パラメータ不正
    ERR_CHARA_NOT_ENOUGH_UPGRADE_PT = 2004, // 育成ptが足りない

    ERR_CHARA_DUPLICATE_CHARACTER   = 2005, // 同一のキャラクター指定


    // 課金
    ERR_PURCHASE_INVALID_STATUS_CODE   = 3001, // ステータスコード不正
	/// <summary>
	/// Purchase codes run from 3001 to 3006.
	/// </summary>
	ERR_PURCHASE_INVALID_PRODUCT		= 3002,	// 購入内容不正
	ERR_PURCHASE_FAILED_CONNECT_TO_STORE = 3003,	// 中央決済への接続・処理に失敗しました
	ERR_PURCHASE_LACK					= 3004,
	ERR_PURCHASE_ALREADY_INSERTED		= 3005,
	ERR_PURCHASE_INVALID_DATA			= 3006,

	// ATOM
	ERR_ATOM_USED_SERIAL			= 3101,	// 登録済みのシリアルコード
	/// <summary>
	/// ATOM codes 3101 to 3104 pair used and unknown cases for serial codes and invite codes, and
	/// 3105 follows.
	/// </summary>
	ERR_ATOM_USED_CODE				= 3102,	// 登録済みの紹介コード
	ERR_ATOM_NON_EXIST_SERIAL		= 3103,	// 未登録のシリアルコード
	ERR_ATOM_NON_EXIST_CODE			= 3104,	// 未登録の紹介コード
	ERR_ATOM_NOT_FOUND_INVITE_USER	= 3105,	// 紹介者のマスターなし（内部のみ）

	// トークン
	ERR_TOKEN_NOT_OPEN				= 3201,
	/// <summary>
	/// Token codes run from 3201 to 3203.
	/// </summary>
	ERR_TOKEN_INVALID_TYPE			= 3202,
	ERR_TOKEN_NON_EXIST_ITEM		= 3203,

	/// <summary>
	/// SUBJU codes 3301 and 3302 have the same shape as daily battle 3501 and 3502: a finished run
	/// and a finished event.
	/// </summary>
	ERR_SUBJU_FINISHED				= 3301,
	ERR_SUBJU_EVENT_FINISHED		= 3302,

	ERR_EVENT_NOT_FOUND				= 3401,

	ERR_DAILY_BATTLE_FINISHED		= 3501,
	ERR_DAILY_BATTLE_EVENT_FINISHED	= 3502,

	/// <summary>
	/// Regulation has a single code, 3601, for an invalid deck.
	/// </summary>
	ERR_REGULATION_INVALID_DECK		= 3601,

	/// <summary>
	/// GBBATTLE codes span 3701 to 3722 with no member at 3702, 3714 or 3715. Those integers cast
	/// to unnamed values.
	/// </summary>
	ERR_GBBATTLE_ERROR				= 3701,
	ERR_GBBATTLE_EVENT_FINISHED		= 3703,
	ERR_GBBATTLE_NOT_TICKET_ERROR	= 3704,
	ERR_GBBATTLE_NOT_DICE_ERROR		= 3705,
	ERR_GBBATTLE_CONDITION_ERROR	= 3706,
	ERR_GBBATTLE_NOT_USER_DATA_ERROR = 3707,
	ERR_GBBATTLE_DUPLICATE_HERO_CARD_ERROR = 3708,
	ERR_GBBATTLE_DECK_COST_OVER_ERROR = 3709,
	ERR_GBBATTLE_ENTRY_ERROR		= 3710,
	ERR_GBBATTLE_NO_PARTY_IDX_ERROR	= 3711,
	ERR_GBBATTLE_UNEXPECTED_ENTRY_ERROR = 3712,
	ERR_GBBATTLE_DECK_NO_LEADER		= 3713,
	ERR_GBBATTLE_NOT_ENOUGH_BATTLE_LV = 3716,
	ERR_GBBATTLE_DIFFERENT_SQUARES	= 3717,
	ERR_GBBATTLE_INVALID_PARTY		= 3718,
	ERR_GBBATTLE_DUPLICATE_BATTLE_ENTRY = 3719,
	ERR_GBBATTLE_INVALID_HERO_IDX	= 3720,
	ERR_GBBATTLE_NOT_DIE			= 3721,
	ERR_GBBATTLE_LACK_ITEM			= 3722,

	/// <summary>
	/// PLAYBIT codes run from 3901 to 3905 consecutively.
	/// </summary>
	ERR_PLAYBIT_INVALID_TREADID		= 3901,
	ERR_PLAYBIT_PARSE_ERROR			= 3902,
	ERR_PLAYBIT_API_SERVER_ERROR	= 3903,
	ERR_PLAYBIT_ORDER_CANCEL		= 3904,
	ERR_PLAYBIT_ALREADY_RECEIVED	= 3905,
}
