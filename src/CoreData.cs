/// <summary>
/// コアの所持データ.
/// </summary>
public class CoreData
{
	// 直接使うな変数
	[System.Obsolete("直接使っちゃダメです")]
	public int id;
	[System.Obsolete("直接使っちゃダメです")]
	public int cnt;

	public CoreData()
	{
	}

	MemShuffle.ParamS_int _Id = new MemShuffle.ParamS_int();
	public int ID
	{
		get { return _Id.Value; }
		set { _Id.Value = value; }
	}

	MemShuffle.ParamS_int _Cnt = new MemShuffle.ParamS_int();
	public int Cnt
	{
		get { return _Cnt.Value; }
		set { _Cnt.Value = value; }
	}

	/// <summary>
	/// Copies id and cnt into ID and Cnt and leaves the raw fields at 0. PlayerInfo's core lookups
	/// read ID and Cnt, so a record only takes part in them after this runs.
	/// </summary>
	public void update()
	{
		int tmp_id = 0;
		tmp_id = id;
		id = 0;
		int tmp_cnt = 0;
		tmp_cnt = cnt;
		cnt = 0;

		ID = tmp_id;
		Cnt = tmp_cnt;
	}
}
