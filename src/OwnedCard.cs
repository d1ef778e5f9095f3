/// <summary>
/// 既に持ってるかどうかを判定するためのデータ.
/// </summary>
public class OwnedCard
{
	// 直接使うな変数
	[System.Obsolete("直接使っちゃダメです")]
	public int cid;
	[System.Obsolete("直接使っちゃダメです")]
	public int lv;

	public OwnedCard()
	{
	}

	MemShuffle.ParamS_int _Id = new MemShuffle.ParamS_int();
	public int ID
	{
		get { return _Id.Value; }
		set { _Id.Value = value; }
	}

	MemShuffle.ParamS_int _Lv = new MemShuffle.ParamS_int();
	public int Lv
	{
		get { return _Lv.Value; }
		set { _Lv.Value = value; }
	}

	/// <summary>
	/// Moves raw lv and cid into Lv and ID and zeroes the raw fields, then raises any Lv of 0 or
	/// below to 1. For example, raw lv -2 gives Lv 1, while raw lv 4 stays 4.
	/// </summary>
	public void update()
	{
		int tmp_lv = 0;
		tmp_lv = lv;
		lv = 0;
		int tmp_id = 0;
		tmp_id = cid;
		cid = 0;

		Lv = tmp_lv;
		ID = tmp_id;
		if (Lv <= 0)
		{
			Lv = 1;
		}
	}
}
