/// <summary>
/// チェインの同系統チェイン数の集計用.
/// </summary>
public class ChainGroupProg
{
	// 直接使うな変数
	[System.Obsolete("直接使っちゃダメです")]
	public int chain_group_id;
	[System.Obsolete("直接使っちゃダメです")]
	public int cnt;

	// 特技が手に入ったかどうかのフラグ.
	public bool had_ability;

	public ChainGroupProg()
	{
	}

	MemShuffle.ParamS_int _ChainGroupId = new MemShuffle.ParamS_int();
	public int ChainGroupId
	{
		get { return _ChainGroupId.Value; }
		set { _ChainGroupId.Value = value; }
	}

	MemShuffle.ParamS_int _Cnt = new MemShuffle.ParamS_int();
	public int Cnt
	{
		get { return _Cnt.Value; }
		set { _Cnt.Value = value; }
	}

	/// <summary>
	/// Moves the raw chain_group_id and cnt into ChainGroupId and Cnt, then zeroes the raw fields.
	/// Call it once after the raw fields are filled, because a second call would store 0 in both
	/// properties.
	/// </summary>
	public void update()
	{
		int tmp_chain_group_id = 0;
		tmp_chain_group_id = chain_group_id;
		chain_group_id = 0;
		int tmp_cnt = 0;
		tmp_cnt = cnt;
		cnt = 0;

		ChainGroupId = tmp_chain_group_id;
		Cnt = tmp_cnt;
	}
}
