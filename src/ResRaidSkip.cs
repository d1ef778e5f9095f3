/*
 * Holds raid skip timing and key count, and any nonzero next_start makes
 * LimitedKeyBecauseStartSoon return true.
 */
using UnityEngine;

// 強襲スキップ情報
public class ResRaidSkip {
	public int		key_num;			// 必要鍵の枚数
	public int		start;				// スキップ可能時間
	public int		end;				// ショップのスキップ販売終了時間
	public int		next_start;			// スキップのオープン予約時間

	public bool LimitedKeyBecauseStartSoon()
	{
		return(next_start != 0);
	}
}
