/*
 * Holds one owned weapon as the server sends it. The four public int fields receive the raw
 * values, and update() moves them into private ParamS_int holders that WID, LV, CREATECOUNT and
 * TOTALCOUNT read and write through Value. Run update() once the raw fields are filled, and use
 * the properties after that.
 */
using UnityEngine;
using System;
using static MemShuffle;

// サーバーから送られてくる武器の構造　
// 暗号化
[System.Serializable]
public class OwnedWeaponData {
	[Obsolete("直接使っちゃダメです", false)]
	public int	wid;		// 個別武器マスターテーブルのID
	[Obsolete("直接使っちゃダメです", false)]
	public int	lv;			// レベル
	[Obsolete("直接使っちゃダメです", false)]
	public int	create_cnt;	// クインクロックプレゼント数
	[Obsolete("直接使っちゃダメです", false)]
	public int	total_cnt;	// 残プレゼント数

	//戦闘マップでのみ利用(ステータス)　備考：直接変更することを防ぐためにprivateにしたよ☆
	private ParamS_int _Wid = new ParamS_int();
	private ParamS_int _Lv = new ParamS_int();
	private ParamS_int _CreateCnt = new ParamS_int();
	private ParamS_int _TotalCnt = new ParamS_int();
	
	/// <summary>
	/// Wid
	/// </summary>
	/// <value>Wid</value>
	public int WID
	{
		get	{ return _Wid.Value; }
		set { _Wid.Value = value; }
	}
	/// <summary>
	/// Lv
	/// </summary>
	/// <value>Lv</value>
	public int LV
	{
		get	{ return _Lv.Value; }
		set { _Lv.Value = value; }
	}
	/// <summary>
	/// CreateCnt
	/// </summary>
	/// <value>CreateCnt</value>
	public int CREATECOUNT
	{
		get	{ return _CreateCnt.Value; }
		set { _CreateCnt.Value = value; }
	}
	/// <summary>
	/// TotalCnt
	/// </summary>
	/// <value>TotalCnt</value>
	public int TOTALCOUNT
	{
		get	{ return _TotalCnt.Value; }
		set { _TotalCnt.Value = value; }
	}
	
	// 安全なメンバ変数代入
	public void update() {
		// リストチェック
		if(this.wid==0) return;
		
		// UpdateListupするリスト読み込み
		int[] updateList = {
			this.wid,
			this.lv,
			this.create_cnt,
			this.total_cnt
		};
		
		// UpdateListupする際のリセットリスト書き込み
		int[] resetList = {
			this.wid = 0,
			this.lv = 0,
			this.create_cnt = 0,
			this.total_cnt = 0
		};
		
		// The raw fields were zeroed just above, so a second update() stops at the wid check and
		// leaves the holders as they are. A raw wid of 0 means nothing is copied.
		WID = updateList[0];
		LV = updateList[1];
		CREATECOUNT = updateList[2];
		TOTALCOUNT = updateList[3];
	}
}
