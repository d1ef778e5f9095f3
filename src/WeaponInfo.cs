using System;
using static MemShuffle;

// サーバーから送られてくる所持武器
[System.Serializable]
public class WeaponInfo
{
	public long idx;			// 武器固有ID
	/// <summary>
	/// The raw id from the server; update() moves it into ID and clears it.
	/// </summary>
	[Obsolete("直接使っちゃダメです", false)]
	public int id;				// 個別武器マスターテーブルのID
	public int[] abilities;		// 付いているアビリティID(0は空き)
	public bool locked;			// 売却ロック
	public int sell_gold;		// 売却額

	private ParamS_int _ID = new ParamS_int();

	public int ID
	{
		get	{ return _ID.Value; }
		set { _ID.Value = value; }
	}

	// レア以上(G以上のアビリティが付いている)
	public bool IsRare()
	{
		return WeaponManager.GetWeaponAbilityRarityMax(abilities) >= (int)AbilityRarity.G;
	}

	// 安全なメンバ変数代入
	public void update()
	{
		if (this.id == 0) return;

		int wid = this.id;
		this.id = 0;
		ID = wid;
	}
}
