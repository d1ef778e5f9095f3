//! ゲーム中共通: デバッグログレベル
public enum eDebugLogLevel
{
	/// <summary>
	/// Members take values 0 to 3 in declared order, with Verbose highest; the notes on the later
	/// levels list what each adds.
	/// </summary>
	Default, //!> エラー時のみ
	Web,     //!> code 1021 と緋色x + Editor
	Noah,    //!> + code 1005 + Editor
	Verbose, //!> + code 2000番台 + Editor
}

//! 画面遷移の種類
public enum TransitionType
{
	None,
	Fade,
	FadeWait,
	NoWait,		// フェードもロード表示もなしで即読み込み
}

//! パーティのモーション
public enum ePartyMotion
{
	/// <summary>
	/// With None at -1, Walk starts the real motions at 0.
	/// </summary>
	None = -1,
	Walk,
	Attack,
	Win,
	Stun,
	Guard,
}

//! 初回説明の種類
public enum eFirstDescType
{
	MESSAGE,
	TEXTURE,
	REVIEW,
}

//! 初回説明ID
public enum eFirstDescID
{
	/// <summary>
	/// This order differs from the USER_FLAGS bit order, so an ID's value is not its flag's bit
	/// index: TUTORIALEND_GUIDE is 4 here but bit 13 there.
	/// </summary>
	MAIN_STORY,
	LVUP_QUEST,
	USER_LVUP,
	SHOP_GUIDE,
	TUTORIALEND_GUIDE,
	SEARCH_FIRST_GUIDE,
	SEARCHMAIN_GUIDE,
	SEARCHBONDS_GUIDE,
	WEAPON_GUIDE,
	RAID_GUIDE,
	EVENT_MONEY_GUIDE,
	EVENT_CHIP_GUIDE,
	LOTTERY_STEPUP_GUIDE,
	LOTTERY_STORY_GUIDE,
	DAILY_MONEY_GUIDE,
	DAILY_CHIP_GUIDE,
	GREAT_BATTLE_GUIDE1,
	GREAT_BATTLE_GUIDE2,
	GREAT_BATTLE_GUIDE3,
	GREAT_BATTLE_GUIDE4,
	REVIEW_SENGOKU_QUEST,
	REVIEW_RAID_QUEST,
	POTENTIAL_GUIDE,
	RAID_SKIP_GUIDE,
	VER_1_6_TO_1_7,
	GREAT_BATTLE_GUIDE5,
	GREAT_BATTLE_GUIDE6,
	GREAT_BATTLE_GUIDE7,
	BATTLE_OPTION_GUIDE,
	/// <summary>
	/// MAX comes after BATTLE_OPTION_GUIDE (28), so its value, 29, is the number of IDs.
	/// </summary>
	MAX,
}

//! 初回説明の項目
public struct sFirstDescItem
{
	public string			title;
	public string			message;
	public string			texname;
	/// <summary>
	/// Holds one USER_FLAGS member, a single power-of-two bit.
	/// </summary>
	public USER_FLAGS		flag;
	public eFirstDescType	type;
}
