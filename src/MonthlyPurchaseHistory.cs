/// <summary>
/// Holds one monthly pass purchase record. Whatever fills the seven raw public fields must be
/// followed by a single call to update(), which moves each value into a property backed by a
/// MemShuffle holder and resets the raw field to 0, or to null for name. Until update() runs, the
/// properties return whatever their holders start with. A repeat call without refilling sets every
/// int property to 0 and Name to null. PlayerInfo reads StartTime and EndTime to pick the pass that
/// is active at server time, and to decide whether a continuation purchase is allowed.
/// </summary>
public class MonthlyPurchaseHistory
{
	// 直接使うな変数
	[System.Obsolete("直接使っちゃダメです")]
	public int purchase_time;
	[System.Obsolete("直接使っちゃダメです")]
	public int start_time;
	[System.Obsolete("直接使っちゃダメです")]
	public int end_time;
	[System.Obsolete("直接使っちゃダメです")]
	public int monthly_type;
	[System.Obsolete("直接使っちゃダメです")]
	public int monthly_id;
	[System.Obsolete("直接使っちゃダメです")]
	public int login_bonus_cnt;
	[System.Obsolete("直接使っちゃダメです")]
	public string name;

	public MonthlyPurchaseHistory()
	{
	}

	MemShuffle.ParamS_int _PurchaseTime = new MemShuffle.ParamS_int();
	public int PurchaseTime
	{
		get { return _PurchaseTime.Value; }
		set { _PurchaseTime.Value = value; }
	}

	MemShuffle.ParamS_int _StartTime = new MemShuffle.ParamS_int();
	public int StartTime
	{
		get { return _StartTime.Value; }
		set { _StartTime.Value = value; }
	}

	MemShuffle.ParamS_int _EndTime = new MemShuffle.ParamS_int();
	public int EndTime
	{
		get { return _EndTime.Value; }
		set { _EndTime.Value = value; }
	}

	MemShuffle.ParamS_int _MonthlyType = new MemShuffle.ParamS_int();
	public int MonthlyType
	{
		get { return _MonthlyType.Value; }
		set { _MonthlyType.Value = value; }
	}

	MemShuffle.ParamS_int _MonthlyId = new MemShuffle.ParamS_int();
	public int MonthlyId
	{
		get { return _MonthlyId.Value; }
		set { _MonthlyId.Value = value; }
	}

	MemShuffle.ParamS_int _LoginBonusCnt = new MemShuffle.ParamS_int();
	public int LoginBonusCnt
	{
		get { return _LoginBonusCnt.Value; }
		set { _LoginBonusCnt.Value = value; }
	}

	MemShuffle.ParamS_string _Name = new MemShuffle.ParamS_string();
	public string Name
	{
		get { return _Name.Value; }
		set { _Name.Value = value; }
	}

	public void update()
	{
		int tmp_purchase_time = 0;
		tmp_purchase_time = purchase_time;
		purchase_time = 0;
		int tmp_start_time = 0;
		tmp_start_time = start_time;
		start_time = 0;
		int tmp_end_time = 0;
		tmp_end_time = end_time;
		end_time = 0;
		int tmp_monthly_type = 0;
		tmp_monthly_type = monthly_type;
		monthly_type = 0;
		int tmp_monthly_id = 0;
		tmp_monthly_id = monthly_id;
		monthly_id = 0;
		int tmp_login_bonus_cnt = 0;
		tmp_login_bonus_cnt = login_bonus_cnt;
		login_bonus_cnt = 0;
		string tmp_name = null;
		tmp_name = name;
		name = null;

		PurchaseTime = tmp_purchase_time;
		StartTime = tmp_start_time;
		EndTime = tmp_end_time;
		MonthlyType = tmp_monthly_type;
		MonthlyId = tmp_monthly_id;
		LoginBonusCnt = tmp_login_bonus_cnt;
		Name = tmp_name;
	}
}
