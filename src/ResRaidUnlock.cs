using UnityEngine;

// 強襲解禁情報
// ResRaidKeyArrayの中に入っています
public class ResRaidUnlock {
	public int		key_num;			// 必要鍵の枚数
	public int		start;				// 解禁可能時間
	public int		end;				// ショップの解禁販売終了時間
	public int		next_start;			// 解禁のオープン予約時間

	/// <summary>
	/// Any nonzero next_start means an unlock opening is scheduled.
	/// </summary>
	public bool LimitedKeyBecauseStartSoon()
	{
		return(next_start != 0);
	}
}
