using System;
using static MemShuffle;

// サーバーから送られてくる所持素材
[System.Serializable]
public class WeaponMaterialInfo
{
	/// <summary>
	/// The raw fields from the server; update() moves them into ID and NUM and clears them.
	/// </summary>
	[Obsolete("直接使っちゃダメです", false)]
	public int id;		// 素材ID
	[Obsolete("直接使っちゃダメです", false)]
	public int num;		// 所持数

	private ParamS_int _ID = new ParamS_int();
	private ParamS_int _Num = new ParamS_int();

	public int ID
	{
		get	{ return _ID.Value; }
		set { _ID.Value = value; }
	}

	public int NUM
	{
		get	{ return _Num.Value; }
		set { _Num.Value = value; }
	}

	// 安全なメンバ変数代入
	public void update()
	{
		if (this.id == 0) return;

		int[] updateList = { this.id, this.num };
		this.id = 0;
		this.num = 0;
		ID = updateList[0];
		NUM = updateList[1];
	}
}
