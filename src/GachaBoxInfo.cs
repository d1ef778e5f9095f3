using UnityEngine;

/// <summary>
/// ガチャ箱の中情報
/// </summary>
public class GachaBoxInfo
{
	public long boxflag;		//! 箱情報 100種類に対応
	public long boxflag2;       //! 箱情報 100種類に対応
	public int sr_pack_idx;		//! SR確率パックのインデックス
	public int r_pack_idx;		//! R確率パックのインデックス
	public int rest_reset_cnt;	//! 残りリセット可能数

	/// <summary>
	/// カードが取得されているか
	/// </summary>
	/// <returns><c>true</c> 取得している <c>false</c> 取得していない</returns>
	/// <param name="idx">対象インデックス</param>
	public bool DidGetCardByIndex( int idx )
	{
		// A negative idx takes this branch. C# masks the long shift count to its low 6 bits, so -1
		// tests bit 63.
		if( idx <= 63 )
		{
			return ( boxflag & ( 1L << idx ) ) != 0;
		}
	
		// Index 70 tests bit 6 of boxflag2. Indices of 128 and above wrap around because of the
		// shift mask.
		idx -= 64; // 64番以降は2つめで見てあげる
		return ( boxflag2 & ( 1L << idx ) ) != 0;
	}
}
