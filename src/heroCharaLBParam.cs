/*
 * Describes a limit-break entry: display fields plus four filters deciding which hero characters
 * it applies to. CheckTypeMatch looks the character up through DataManager.hero and applies the
 * job, rarity, area, obtain-type and cid-list filters; all of them must pass. Every value is
 * stored in a MemShuffle ParamS wrapper and exposed through a property.
 */
using System.Linq;
using static MemShuffle;

// ヒーローモード用
public class heroCharaLBParam
{
	private ParamS_int _id = new ParamS_int();
	private ParamS_int _jobtype = new ParamS_int();
	private ParamS_string _name = new ParamS_string();
	private ParamS_string _name_kana = new ParamS_string();
	private ParamS_string _profile = new ParamS_string();
	private ParamS_int _rarity = new ParamS_int();
	private ParamS_int _sell_ring = new ParamS_int();
	private ParamS_int _target_area = new ParamS_int();
	private ParamS_int _target_obtain_type = new ParamS_int();
	private ParamS_int _target_cid_list = new ParamS_int();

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

	public int target_area
	{
		get
		{
			return _target_area.Value;
		}
		set
		{
			_target_area.Value = value;
		}
	}

	public int target_obtain_type
	{
		get
		{
			return _target_obtain_type.Value;
		}
		set
		{
			_target_obtain_type.Value = value;
		}
	}

	public int target_cid_list
	{
		get
		{
			return _target_cid_list.Value;
		}
		set
		{
			_target_cid_list.Value = value;
		}
	}
	public int GetRarityIndex()
	{
		return CardInfo.GetRarityIndex(this.rarity);
	}

	/// <summary>
	/// Runs every check without returning early, and a character missing from DataManager.hero
	/// fails. rarity works as an upper bound: an entry with rarity 3 accepts characters of rarity 3
	/// or lower.
	/// </summary>
	public bool CheckTypeMatch(int charaId)
	{
		var c = DataManager.hero.get(charaId);
		if (c == null) { return false; }

		bool isOk = true;
		if( jobtype != JobType.All && jobtype != c.job_type )
		{
			isOk = false;
		}
		if( rarity < c.rarity)
		{
			isOk = false;
		}
		// target_area 0 or 1 means any area; larger values must equal the character's area_id.
		if(target_area > 1)
		{
			if( target_area != (int)c.area_id )
			{
				isOk = false;
			}
		}
		// A bitmask test, skipped when either side is 0. For example, target 5 (binary 101)
		// accepts obtain_type 4 but rejects 2, since 5 & 2 is 0.
		if( target_obtain_type > 0 )
		{
			if( c.obtain_type > 0 )
			{
				if( (target_obtain_type & c.obtain_type) == 0 )
				{
					isOk = false;
				}
			}
		}
		// target_cid_list is an id into the limit-break target table, and the character's cid must
		// appear in that entry's cid_ary. An id with no table entry does not reject.
		if( target_cid_list > 0 )
		{
			var use_cid = c.cid;
			var target_data = DataManager.hero.getLimitBreakTarget(target_cid_list);
			if (target_data != null && !target_data.cid_ary.Any(a => a == use_cid))
			{
				isOk = false;
			}
		}
		return isOk;
	}
}
