using System;


/// <summary>
/// 期間限定イベント情報
/// </summary>
public class AvailableEventInfo
{
	/// <summary>
	/// 開催中の期間限定イベント種別
	/// </summary>
	public enum Type
	{
		/// <summary>
		/// 種別なし(一覧に出さない)
		/// </summary>
		None = -1,

		/// <summary>
		/// 期間限定イベント
		/// </summary>
		Raid,

		/// <summary>
		/// 降臨イベント
		/// </summary>
		Subjugation,

		/// <summary>
		/// デイリーバトル
		/// </summary>
		DailyBattle,

        /// <summary>
        /// 超選抜チャレンジ
        /// </summary>
        GreatBattle
	}

	/// <summary>イベント種別</summary>
	public AvailableEventInfo.Type type;

	/// <summary>バナー</summary>
	public string banner;

	/// <summary>開始時刻</summary>
	public int start;

	/// <summary>終了時刻</summary>
	public int end;

	/// <summary>イベントID</summary>
	public int id;

	/// <summary>新規開催フラグ</summary>
	public bool unlockFlag;

	/// <summary>
	/// 開催中の判定
	/// </summary>
	public bool IsHolding(int curTime)
	{
		// Both ends are inclusive, unlike the monthly pass window, whose end is exclusive.
		return ((start <= curTime) && (curTime <= end));
	}
}
