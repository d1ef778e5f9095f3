/*
 * Holds one hero character's master data and derives display and stat values from it. Most fields
 * sit in MemShuffle ParamS wrappers behind properties, and the enum-typed properties are stored as
 * int. The limit-break stat maxima add per-break bonuses and potential abilities, resolved through
 * DataManager.ability, to the base maximum. GetAbilityTagFlag ORs the tag bits of the character's
 * abilities once and caches the result. The remaining helpers turn fields into text or decide
 * visibility from DataManager's server time.
 */
using static MemShuffle;

// ヒーローモード用
public class heroCharaParameter
{
	private ParamS_int _cid = new ParamS_int();
	private ParamS_string _name = new ParamS_string();
	private ParamS_string _name_kana = new ParamS_string();
	private ParamS_int _job_type = new ParamS_int();
	private ParamS_int _sex = new ParamS_int();
	private ParamS_int _inihp = new ParamS_int();
	private ParamS_int _iniap = new ParamS_int();
	private ParamS_int _maxhp = new ParamS_int();
	private ParamS_int _maxap = new ParamS_int();
	private ParamS_int _weapon_type = new ParamS_int();
	private ParamS_int _summon_cost = new ParamS_int();
	private ParamS_float _summon_time = new ParamS_float();
	private ParamS_int _horse_id = new ParamS_int();
	private ParamS_int _motion_id = new ParamS_int();
	private ParamS_int _main_weapon_id = new ParamS_int();
	private ParamS_int _sub_weapon_id = new ParamS_int();
	private ParamS_int _maxlv = new ParamS_int();
	private ParamS_int _rarity = new ParamS_int();
	private ParamS_int _cost = new ParamS_int();
	private ParamS_string _illustrator = new ParamS_string();
	private ParamS_string _voice_actor = new ParamS_string();
	private ParamS_string _profile = new ParamS_string();
	private ParamS_string _title = new ParamS_string();
	private ParamS_string _win_msg = new ParamS_string();
	private ParamS_string _role_text = new ParamS_string();
	private ParamS_int _sell_ring = new ParamS_int();
	private ParamS_int _sell_item_val = new ParamS_int();
	private ParamS_int _area_id = new ParamS_int();
	private ParamS_int _limit_break = new ParamS_int();
	private ParamS_int _exp_type = new ParamS_int();
	private ParamS_int _role_id = new ParamS_int();
	private ParamS_int _option_flag = new ParamS_int();
	private ParamS_int _release_time = new ParamS_int();
	private ParamS_string _birth = new ParamS_string();
	private ParamS_int _first_quest = new ParamS_int();
	private ParamS_int _obtain_type = new ParamS_int();
	private ParamS_int _growth_id = new ParamS_int();
	private ParamS_int _limithp = new ParamS_int();
	private ParamS_int _limitap = new ParamS_int();
	private ParamS_int _limit_break_bonus_hp = new ParamS_int();
	private ParamS_int _limit_break_bonus_atk = new ParamS_int();

	/*--------------------------------------------------------------*/
	public const int kLimitBreakBonusLV = 5;

	/// <summary>
	/// Slot positions in ability_id read by the GetAbilityID helpers; GetAbilityIDMusou needs
	/// ability_id to hold at least four entries.
	/// </summary>
	public const int kIdxAttack = 0;
	public const int kIdxAction = 1;
	public const int kIdxField = 2;
	public const int kIdxMusou = 3;

	/// <summary>
	/// Parameter index passed to the ParamUp effect's GetInt: atkLimitBreakMax passes 0 and
	/// hpLimitBreakMax passes 1.
	/// </summary>
	private const int kPotentialATK = 0;
	private const int kPotentialHP = 1;

	public int[] ability_id;

	public potentialData[] potentialDataList;
	
	/// <summary>
	/// -1 marks both tag caches as not yet computed; GetAbilityTagFlag replaces them with OR-ed bit
	/// sets on first use.
	/// </summary>
	private int abilityTagFlag = -1;
	private int abilityTagCCFlag = -1;

	/*--------------------------------------------------------------*/

	public int cid
	{
		get
		{
			return _cid.Value;
		}
		set
		{
			_cid.Value = value;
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

	public JobType job_type
	{
		get
		{
			// Stored as int and cast back to JobType, so any stored int comes back even if the
			// enum has no such member.
			return (JobType)_job_type.Value;
		}
		set
		{
			_job_type.Value = (int)value;
		}
	}

	public GenderType sex
	{
		get
		{
			return (GenderType)_sex.Value;
		}
		set
		{
			_sex.Value = (int)value;
		}
	}

	public int inihp
	{
		get
		{
			return _inihp.Value;
		}
		set
		{
			_inihp.Value = value;
		}
	}

	public int iniap
	{
		get
		{
			return _iniap.Value;
		}
		set
		{
			_iniap.Value = value;
		}
	}

	public int maxhp
	{
		get
		{
			return _maxhp.Value;
		}
		set
		{
			_maxhp.Value = value;
		}
	}

	public int maxap
	{
		get
		{
			return _maxap.Value;
		}
		set
		{
			_maxap.Value = value;
		}
	}

	public int weapon_type
	{
		get
		{
			return _weapon_type.Value;
		}
		set
		{
			_weapon_type.Value = value;
		}
	}

	public int summon_cost
	{
		get
		{
			return _summon_cost.Value;
		}
		set
		{
			_summon_cost.Value = value;
		}
	}

	public float summon_time
	{
		get
		{
			return _summon_time.Value;
		}
		set
		{
			_summon_time.Value = value;
		}
	}

	public int horse_id
	{
		get
		{
			return _horse_id.Value;
		}
		set
		{
			_horse_id.Value = value;
		}
	}

	public int motion_id
	{
		get
		{
			return _motion_id.Value;
		}
		set
		{
			_motion_id.Value = value;
		}
	}

	public int main_weapon_id
	{
		get
		{
			return _main_weapon_id.Value;
		}
		set
		{
			_main_weapon_id.Value = value;
		}
	}

	public int sub_weapon_id
	{
		get
		{
			return _sub_weapon_id.Value;
		}
		set
		{
			_sub_weapon_id.Value = value;
		}
	}

	public int maxlv
	{
		get
		{
			return _maxlv.Value;
		}
		set
		{
			_maxlv.Value = value;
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

	public int cost
	{
		get
		{
			return _cost.Value;
		}
		set
		{
			_cost.Value = value;
		}
	}

	public string illustrator
	{
		get
		{
			return _illustrator.Value;
		}
		set
		{
			_illustrator.Value = value;
		}
	}

	public string voice_actor
	{
		get
		{
			return _voice_actor.Value;
		}
		set
		{
			_voice_actor.Value = value;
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

	public string title
	{
		get
		{
			return _title.Value;
		}
		set
		{
			_title.Value = value;
		}
	}

	public string win_msg
	{
		get
		{
			return _win_msg.Value;
		}
		set
		{
			_win_msg.Value = value;
		}
	}

	public string role_text
	{
		get
		{
			return _role_text.Value;
		}
		set
		{
			_role_text.Value = value;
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

	public int sell_item_val
	{
		get
		{
			return _sell_item_val.Value;
		}
		set
		{
			_sell_item_val.Value = value;
		}
	}

	public MapConstants.AreaID area_id
	{
		get
		{
			return (MapConstants.AreaID)_area_id.Value;
		}
		set
		{
			_area_id.Value = (int)value;
		}
	}

	public int limit_break
	{
		get
		{
			return _limit_break.Value;
		}
		set
		{
			_limit_break.Value = value;
		}
	}

	public int exp_type
	{
		get
		{
			return _exp_type.Value;
		}
		set
		{
			_exp_type.Value = value;
		}
	}

	public int role_id
	{
		get
		{
			return _role_id.Value;
		}
		set
		{
			_role_id.Value = value;
		}
	}

	public int option_flag
	{
		get
		{
			return _option_flag.Value;
		}
		set
		{
			_option_flag.Value = value;
		}
	}

	public int release_time
	{
		get
		{
			return _release_time.Value;
		}
		set
		{
			_release_time.Value = value;
		}
	}

	public string birth
	{
		get
		{
			return _birth.Value;
		}
		set
		{
			_birth.Value = value;
		}
	}

	public int first_quest
	{
		get
		{
			return _first_quest.Value;
		}
		set
		{
			_first_quest.Value = value;
		}
	}

	public int obtain_type
	{
		get
		{
			return _obtain_type.Value;
		}
		set
		{
			_obtain_type.Value = value;
		}
	}

	public string model_name
	{
		get
		{
			// Zero-pads cid to five digits, so cid 123 gives wac_char00123_body; a cid above 99999
			// prints with more digits.
			return string.Format("wac_char{0:D5}_body", this.cid);
		}
	}

	public int growth_id
	{
		get
		{
			return _growth_id.Value;
		}
		set
		{
			_growth_id.Value = value;
		}
	}

	public int limithp
	{
		get
		{
			return _limithp.Value;
		}
		set
		{
			_limithp.Value = value;
		}
	}

	public int limitap
	{
		get
		{
			return _limitap.Value;
		}
		set
		{
			_limitap.Value = value;
		}
	}

	public int limit_break_bonus_hp
	{
		get
		{
			return _limit_break_bonus_hp.Value;
		}
		set
		{
			_limit_break_bonus_hp.Value = value;
		}
	}

	public int limit_break_bonus_atk
	{
		get
		{
			return _limit_break_bonus_atk.Value;
		}
		set
		{
			_limit_break_bonus_atk.Value = value;
		}
	}

	// アビリティのタグフラグ取得
	public void GetAbilityTagFlag( ref int tagFlag, ref int tagCCFlag )
	{
		// Computed only while both caches still hold -1, and later calls return the cached bits,
		// so changes to ability_id after the first call are not seen. Ids that DataManager.ability
		// cannot resolve add nothing.
		if( this.abilityTagFlag == -1 &&
		    this.abilityTagCCFlag == -1 )
		{
			this.abilityTagFlag = 0;
			this.abilityTagCCFlag = 0;

			if( this.ability_id != null )
			{
				foreach( var ab_id in this.ability_id )
				{
					var ab = DataManager.ability.GetAbility( ab_id );
					if( ab != null )
					{
						this.abilityTagFlag |= ab.ability_tag;
						this.abilityTagCCFlag |= ab.ability_tag_cc;
					}
				}
			}
		}
		
		tagFlag = this.abilityTagFlag;
		tagCCFlag = this.abilityTagCCFlag;
	}

	public int hpLimitBreakMax
	{
		get
		{
			// HP and attack share one formula and differ only in the max, per-level limit,
			// per-break bonus and potential index they pass.
			return CalcParamLimitBreakMax( this.maxhp, this.limithp, this.limit_break_bonus_hp, kPotentialHP );
		}
	}

	public int atkLimitBreakMax
	{
		get
		{
			return CalcParamLimitBreakMax( this.maxap, this.limitap, this.limit_break_bonus_atk, kPotentialATK );
		}
	}

	private int CalcParamLimitBreakMax( int maxParam, int limitParam, int limitBreakBonusParam, int potentialParamNo )
	{
		// Example with limit_break 2, bonus 50 and limitParam 20: breakParam is 2*50 = 100 and
		// breakLvParam is 2*5*20 = 200.
		int breakParam = this.limit_break * limitBreakBonusParam;
		int breakLvParam = this.limit_break * kLimitBreakBonusLV * limitParam;

		var daAbility = DataManager.ability;

		int potentialMax = 0;
		// An ability counts only if it resolves, is a potential type, and has a first effect of
		// type ParamUp with a positive value for this parameter; everything else is skipped.
		foreach( var farmPt in this.potentialDataList )
		{
			var ab = daAbility.GetAbility( farmPt.ability_id );
			if( ab == null )
			{
				continue;
			}
			if( AbilityTypeExt.IsPotential( ab.ability_type ) == false )
			{
				continue;
			}

			var efc = ab.Effects[0];
			if( efc == null )
			{
				continue;
			}
			if( efc.ability_effect_type != AbilitySkillType.ParamUp )
			{
				continue;
			}
			
			int upValue = efc.GetInt( potentialParamNo );
			if( upValue <= 0 )
			{
				continue;
			}

			// The base value is raised once per level above 1. For example, upValue 30,
			// upgrade_param 10 and max_lv 5 give 30 + 10*4 = 70, so maxParam 1000 with the 100 and
			// 200 above totals 1370.
			upValue += farmPt.upgrade_param * (farmPt.max_lv-1);

			potentialMax += upValue;
		}

		return maxParam + breakParam + breakLvParam + potentialMax;
	}

	public int GetRarityIndex()
	{
		return CardInfo.GetRarityIndex(this.rarity);
	}

	public string GetSummonChargeTxt()
	{
		// Thresholds on summon_cost: 2 or less picks 早い, 3 picks 普通, and 4 or more keeps the
		// default 遅い.
		string num = "遅い";
		if (this.summon_cost <= 2)
		{
			num = "早い";
		}
		else if (this.summon_cost < 4)
		{
			num = "普通";
		}
		return num;
	}

	public string GetSummonTimeTxt()
	{
		// For example, summon_time 2.9 is shown as 2秒.
		return ((int)this.summon_time).ToString() + "秒"; // 1が1.7656演算で切り捨ててるのでキャストで切り捨てる
	}

	public bool IsDispAtOption()
	{
		// option_flag 0 hides and 1 shows. Flag 2 shows once server time has reached release_time:
		// release 1000 at server time 999 gives -1 and hides. Any other value hides.
		switch (this.option_flag)
		{
		case 0:
			return false;
		case 1:
			return true;
		case 2:
			return (DataManager.getServerTime() - this.release_time) >= 0;
		}

		return false;
	}

	public int GetAbilityIDMusou()
	{
		return this.ability_id[kIdxMusou];
	}

	public int GetAbilityIDAttack()
	{
		return this.ability_id[kIdxAttack];
	}

	public int GetAbilityIDField()
	{
		return this.ability_id[kIdxField];
	}

	public int GetAbilityIDAction()
	{
		return this.ability_id[kIdxAction];
	}

	public string TitleName
	{
		get
		{
			// Wraps title in 【】 and puts the name inside the bracketed color markup, so title A
			// and name B give 【A】[ffff00]B[-].
			return "【" + this.title + "】[ffff00]" + this.name + "[-]";
		}
	}
}
