// バトルのリザルトフラグ
public enum BattleResult
{
	/// <summary>
	/// Implicit values: Giveup 0, Win 1, AllDead 2, LineOver 3.
	/// </summary>
	Giveup, 	// ギブアップ
	Win,		// 勝利
	AllDead,	// プレイヤー組全滅
	LineOver,	// ライン超え
}

// バトルを発生させたモード
public enum BattleMode
{
	Quest,          // クエスト
	Raid,           // レイドイベント
	Subjugation,    // 討伐イベント
	DailyBattle,    // デイリーバトル
	GreatBattle,    // グレイトバトル
}
