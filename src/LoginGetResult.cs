using MiniJSON;

/// <summary>
/// The explicit numbers 0 to 15 identify the categories and must not be renumbered.
/// </summary>
public enum MissionCategory{
	CLEAR_QUEST=0,	//クエストを進行する
	LIVE_CHARA_NUM=1,	//所持キャラ数
	SP_NUM=2,	//SPスキル発動数
	HERO_SUMMON_NUM=3,	//真名解放数
	MAX_CHAIN=4,	//最大チェイン数
	MAX_DAMAGE=5,	//最大ダメージ
	MAX_KILL=6,	//最大撃破数
	CREATE_WEAPON=7,	//武器錬成
	QUIZ_CORRECT = 8,	// クイズ正解
	LOGIN_NUM = 9,	// ログイン
	DINING_NUM = 10,	// ダイニング訪問
	DUNGEON_EVENT_NUM = 11,	// ダンジョン突入数
	FREE_TRY_NUM = 12,	// フリー周回数
	HERO_COMPOSE = 13,	// 英雄融合
	LIVE_CHARA_UPGRADE = 14,	// 育成
	NORMAL_GACHA = 15,	// ガチャ
};

/// <summary>
/// TOTAL_CNT is a place value (4), not a count of the members.
/// </summary>
public enum MissionPlace{
	NONE = 0,
	DINING = 1,
	DUNGEON = 2,
	BATTLE=3,
	TOTAL_CNT = 4,
	HERO_CHARA = 5,
	LIVE_CHARA = 6,
	WEAPON = 7,
	GACHA = 8,
	QUEST = 9,
	RAID = 10,
}

/// <summary>
/// Values start at 1, so 0 is not a valid status.
/// </summary>
public enum MissionStatus{
	START = 1,	//まだクリアしていない
	FINISH = 2,	//まだ受け取っていない
	GOT_REWARD = 3,	//報酬受取り済み
	TIME_LIMIT = 4,	//時間切れで失敗
}
