/*
 * Record of an id, exp, job type, names, profile, rarity and sell_ring, each in a MemShuffle
 * ParamS wrapper behind a property. jobtype is stored as an int and cast to JobType on read, so
 * unmatched ints pass through unchanged.
 */
using static MemShuffle;

// ヒーローモード用
public class heroCharaReinParam
{
	private ParamS_int _exp = new ParamS_int();
	private ParamS_int _id = new ParamS_int();
	private ParamS_int _jobtype = new ParamS_int();
	private ParamS_string _name = new ParamS_string();
	private ParamS_string _name_kana = new ParamS_string();
	private ParamS_string _profile = new ParamS_string();
	private ParamS_int _rarity = new ParamS_int();
	private ParamS_int _sell_ring = new ParamS_int();

	public int exp
	{
		get
		{
			return _exp.Value;
		}
		set
		{
			_exp.Value = value;
		}
	}

	public int id
	{
		get
		{
			return _id.Value;
		}
		set
		{
			_id.Value = value;
		}
	}

	public JobType jobtype
	{
		get
		{
			return (JobType)_jobtype.Value;
		}
		set
		{
			_jobtype.Value = (int)value;
		}
	}

	public string name
	{
		get
		{
			return _name.Value;
		}
		set
		{
			_name.Value = value;
		}
	}

	public string name_kana
	{
		get
		{
			return _name_kana.Value;
		}
		set
		{
			_name_kana.Value = value;
		}
	}

	public string profile
	{
		get
		{
			return _profile.Value;
		}
		set
		{
			_profile.Value = value;
		}
	}

	public int rarity
	{
		get
		{
			return _rarity.Value;
		}
		set
		{
			_rarity.Value = value;
		}
	}

	public int sell_ring
	{
		get
		{
			return _sell_ring.Value;
		}
		set
		{
			_sell_ring.Value = value;
		}
	}
	
	/// <summary>
	/// Maps rarity to an index through CardInfo.GetRarityIndex, the same call heroCharaParameter
	/// and heroCharaLBParam use.
	/// </summary>
	public int GetRarityIndex()
	{
		return CardInfo.GetRarityIndex(this.rarity);
	}
}
