/*
 * Defines the master-data records for abilities, their effects, tags, trigger conditions, ranges,
 * special effects, battle rules and regulations. Most scalar fields are MemShuffle.ParamS_*
 * wrappers reached through properties that read and write .Value, and enum-typed properties cast
 * the stored int. Records that refer to other records by id resolve them lazily through
 * DataManager.ability (GetAbilityEffect, GetCondition, GetRange, GetRegulation) and cache the
 * result in a private field. Because of this, DataManager.CreateInstance must have run before
 * those properties are read. A cached reference is not refreshed if its id changes afterwards.
 */
using System;
using UnityEngine;
using Ionic.Zip;

public class abilityParameter
{
	#region CODE_UNITE
	MemShuffle.ParamS_int 		_ability_id			= new MemShuffle.ParamS_int();
	MemShuffle.ParamS_string 	_name				= new MemShuffle.ParamS_string();
	MemShuffle.ParamS_string 	_text				= new MemShuffle.ParamS_string();
	MemShuffle.ParamS_int 		_active_condition	= new MemShuffle.ParamS_int();
	MemShuffle.ParamS_int 		_receiver_condition	= new MemShuffle.ParamS_int();
	MemShuffle.ParamS_int 		_scope				= new MemShuffle.ParamS_int();
	MemShuffle.ParamS_int 		_icon_type_id		= new MemShuffle.ParamS_int();
	MemShuffle.ParamS_int 		_ability_group		= new MemShuffle.ParamS_int();
	MemShuffle.ParamS_int 		_rarity				= new MemShuffle.ParamS_int();
	MemShuffle.ParamS_int 		_abilityTag			= new MemShuffle.ParamS_int();
	MemShuffle.ParamS_int 		_abilityTagCC		= new MemShuffle.ParamS_int();
	
	public int ability_id				{ get { return _ability_id.Value;			} set { _ability_id.Value			= value; } }
	public string name					{ get { return _name.Value;					} set { _name.Value					= value; } }
	public string text					{ get { return _text.Value;					} set { _text.Value					= value; } }
	public int active_condition			{ get { return _active_condition.Value;		} set { _active_condition.Value		= value; } }
	public int receiver_condition		{ get { return _receiver_condition.Value;	} set { _receiver_condition.Value	= value; } }
	public AbilityScopeType scope		{ get { return (AbilityScopeType)_scope.Value;		} set { _scope.Value				= (int)value; } }
	public AbilityType icon_type_id		{ get { return (AbilityType)_icon_type_id.Value;		} set { _icon_type_id.Value			= (int)value; } }
	public int ability_group			{ get { return _ability_group.Value;		} set { _ability_group.Value		= value; } }
	public int rarity					{ get { return _rarity.Value;				} set { _rarity.Value				= value; } }
	public int ability_tag				{ get { return _abilityTag.Value;			} set { _abilityTag.Value			= value; } }
	public int ability_tag_cc			{ get { return _abilityTagCC.Value;			} set { _abilityTagCC.Value			= value; } }

	/// <summary>
	/// Ids of effect records, kept in order; an id of 0 or less marks an empty slot.
	/// </summary>
	public int[] ability_effect;

	abilityEffectParameter[] _effects;

	// get ability_effect
	public abilityEffectParameter[] Effects {
		get {
			if( _effects == null ) 
			{
				_effects = new abilityEffectParameter[ability_effect.Length];
				for(int i = 0; i < _effects.Length; i++) {
					if( ability_effect[i] > 0 ) {
						_effects[i] = DataManager.ability.GetAbilityEffect( ability_effect[i] );
					}
				}
			}
			return _effects; 
		} 
	}

	// get ability_type
	public AbilityType ability_type { get { return icon_type_id; } }

	// Check ability_type
	public bool IsAction() {
		switch(ability_type) {
			case AbilityType.Action: return true;
		}
		return false;
	}
	
	public bool IsAttack() {
		switch(ability_type) {
			case AbilityType.Attack: return true;
		}
		return false;
	}

	public bool IsFieldEffect() {
		switch(ability_type) {
			case AbilityType.Field: return true;
		}
		return false;
	}

	/// <summary>
	/// Walks condition_type and param_i in parallel, so param_i must be at least as long as
	/// condition_type. True only when one slot has both the given condition type and the given
	/// event id.
	/// </summary>
	public bool IsEventLimited(int eventId, AbilityCondition type) {
		var condition = ActiveCondition;
		if( condition != null )
		{
			var types = condition.condition_type;
			var param = condition.param_i;
			for( int i=types.Length,j=0; j<i; ++j )
			{
				if( types[j] == type && param[j] == eventId ) return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Without arguments, only a GreatBattle condition type counts, whatever its parameter.
	/// </summary>
	public bool IsEventLimited() {
		var condition = ActiveCondition;
		if( condition != null )
		{
			var types = condition.condition_type;
			var param = condition.param_i;
			for( int i=types.Length,j=0; j<i; ++j )
			{
				if( types[j] == AbilityCondition.GreatBattle ) return true;
			}
		}
		return false;
	}

	// get MusouType
	public MusouType GetMusouType() {
		if(ability_type == AbilityType.Musou) {
			bool isAttack = false;
			foreach(abilityEffectParameter abe in Effects) {
				if(abe != null) {
					switch(abe.ability_effect_type) {
						case AbilitySkillType.MusouAttack: isAttack = true; break;
						case AbilitySkillType.MusouHeal: return MusouType.Jiai;
						case AbilitySkillType.MusouResurrection: return MusouType.Saiki;
						case AbilitySkillType.MusouSummon: return MusouType.Kourin;
						case AbilitySkillType.MusouPowerUp: return MusouType.Syukuhuku;
						case AbilitySkillType.MusouKnockback: return MusouType.Gouran;
						case AbilitySkillType.MusouStatus: {
							// A status effect is classified by the sign of param_f[0] and then
							// param_f[2]. If neither is negative, the loop goes on to later
							// effects.
							if(abe.GetFloat(0) < 0) return MusouType.Engoku;
							if(abe.GetFloat(2) < 0) return MusouType.Meikai;
							break;
						}
					}
				}
			}
			if(isAttack) return MusouType.Shiden;
		}
		return MusouType.None;
	}

	public AbilityCharaType active_chara_type{
		get{
			battleCondition condition = ActiveCondition;
			// With no active condition, the ability applies to both character types.
			if( condition == null ) return AbilityCharaType.Both;
			return condition.chara_type;
		}
	}
	battleCondition _local_active_condition;
	battleCondition _local_receive_condition;
	// active_condition
	public battleCondition ActiveCondition {
		get {
			// An id of 0 or less means no condition. A lookup that returns null is not cached, so
			// it is retried on each read.
			if( active_condition <= 0 ) {
				return null;
			}
			
			if(_local_active_condition == null) {
				_local_active_condition = DataManager.ability.GetCondition( active_condition );
			}
			return _local_active_condition;
		}
	}
	
	// receiver_condition
	public battleCondition ReceiveCondition {
		get {
			if( receiver_condition <= 0 ) {
				return null;
			}
			
			if(_local_receive_condition == null) {
				_local_receive_condition = DataManager.ability.GetCondition( receiver_condition );
			}
			return _local_receive_condition;
		}
	}
	
	#endregion
}

// アビリティのレア度(数値が大きいほど上位)
public enum AbilityRarity
{
	N,
	G,
	S,
}

public static class AbilityRarityExt
{
	// 星数
	public static string GetColorCode( this int rarity )
	{
		switch( rarity )
		{
		case (int)AbilityRarity.G: return "[ff00d8]";
		case (int)AbilityRarity.S: return "[ff7200]";
			
		default: return "[ffffff]";
		}
	}
	/// <summary>
	/// Gives the same colors as GetColorCode as a Color, with each 0–255 channel divided by 255.
	/// </summary>
	public static Color GetColor( int rarity )
	{
		switch( rarity )
		{
		case (int)AbilityRarity.G: return new Color(255f/255f,  0f/255f,216f/255f);
		case (int)AbilityRarity.S: return new Color(255f/255f,114f/255f,  0f/255f);
			
		default: return new Color(1f,1f,1f);
		}
	}
	/// <summary>
	/// S is the highest rarity, so only the value 2 counts as max.
	/// </summary>
	public static bool IsRarityMax( this int rarity ){
		return rarity == (int)AbilityRarity.S;
	}
}

//--------------------------------------------------
// ability effect parameter
//--------------------------------------------------
//=======================================================================
// スキルエフェクトパラメータ.
//=======================================================================
public class abilityEffectParameter
{
	#region CODE_UNITE
	MemShuffle.ParamS_int 		_ability_effect_id				= new MemShuffle.ParamS_int();
	MemShuffle.ParamS_string 	_name							= new MemShuffle.ParamS_string();
	MemShuffle.ParamS_int 		_attack_flag					= new MemShuffle.ParamS_int();
	MemShuffle.ParamS_int 		_guard_flag						= new MemShuffle.ParamS_int();
	MemShuffle.ParamS_int 		_target							= new MemShuffle.ParamS_int();
	MemShuffle.ParamS_int 		_ability_effect_type			= new MemShuffle.ParamS_int();
	MemShuffle.ParamS_float 	_push_power						= new MemShuffle.ParamS_float();
	MemShuffle.ParamS_float 	_cool_time						= new MemShuffle.ParamS_float();
	MemShuffle.ParamS_float 	_cancel_time					= new MemShuffle.ParamS_float();
	MemShuffle.ParamS_int 		_range							= new MemShuffle.ParamS_int();
	MemShuffle.ParamS_int 		_motion							= new MemShuffle.ParamS_int();
	MemShuffle.ParamS_int 		_attack_down					= new MemShuffle.ParamS_int();
	MemShuffle.ParamS_int 		_guard_down						= new MemShuffle.ParamS_int();

	public int ability_effect_id	{ get { return _ability_effect_id.Value;		} set { _ability_effect_id.Value			= value; } }
	public string name				{ get { return _name.Value;						} set { _name.Value							= value; } }
	public int attack_flag			{ get { return _attack_flag.Value;				} set { _attack_flag.Value					= value; } }
	public int guard_flag			{ get { return _guard_flag.Value;				} set { _guard_flag.Value					= value; } }
	public int target				{ get { return _target.Value;					} set { _target.Value						= value; } }
	public AbilitySkillType ability_effect_type		{ get { return (AbilitySkillType)_ability_effect_type.Value;	} set { _ability_effect_type.Value	= (int)value; } }
	public float push_power			{ get { return _push_power.Value;				} set { _push_power.Value					= value; } }
	public float cool_time			{ get { return _cool_time.Value;				} set { _cool_time.Value					= value; } }
	public float cancel_time		{ get { return _cancel_time.Value;				} set { _cancel_time.Value					= value; } }
	
	public int range				{ get { return _range.Value;					} set { _range.Value						= value; } }
	public int motion				{ get { return _motion.Value;					} set { _motion.Value						= value; } }
	
	public int attack_down			{ get { return _attack_down.Value;				} set { _attack_down.Value					= value; } }
	public int guard_down			{ get { return _guard_down.Value;				} set { _guard_down.Value					= value; } }
	
	#endregion
	
	/// <summary>
	/// param_f and param_i are raw parameter slots whose meaning depends on ability_effect_type,
	/// for example the sign checks in GetMusouType.
	/// </summary>
	public float[] param_f;
	public int[] param_i;
	public float param_x;
	public float[] motion_time;
	public AbilityFirstTarget target_scope;
	skillRange _local_range;

	/// <summary>
	/// Indexes param_f directly, so no must be inside the array or an IndexOutOfRangeException is
	/// thrown; GetInt behaves the same on param_i.
	/// </summary>
	public float GetFloat( int no ){
		float get = param_f[no];
		return get;
	}
	public int GetInt( int no ){
		int get = param_i[no];
		return get;
	}

	// スキル範囲パラメータ.
	public skillRange Range {
		get{ 
			// A range id of 0 or less means no range, and null is returned.
			if( _local_range == null && range > 0 ) _local_range = DataManager.ability.GetRange( range );
			return _local_range; 
		}
	}
}

//--------------------------------------------------
// ability tag parameter
//--------------------------------------------------
public class abilityTagParameter
{
	#region CODE_UNITE
	MemShuffle.ParamS_int		_ability_tag_id		= new MemShuffle.ParamS_int();
	MemShuffle.ParamS_int 		_flag				= new MemShuffle.ParamS_int();
	MemShuffle.ParamS_string 	_name				= new MemShuffle.ParamS_string();
	MemShuffle.ParamS_string 	_text				= new MemShuffle.ParamS_string();

	public int ability_tag_id	{ get { return _ability_tag_id.Value;	} set { _ability_tag_id.Value	= value; } }
	public int flag				{ get { return _flag.Value;				} set { _flag.Value				= value; } }
	public string name			{ get { return _name.Value;				} set { _name.Value				= value; } }
	public string text			{ get { return _text.Value;				} set { _text.Value				= value; } }
	#endregion
}

//--------------------------------------------------
// ability tag CC parameter
//--------------------------------------------------

public class abilityTagCCParameter
{
	#region CODE_UNITE
	MemShuffle.ParamS_int 		_ability_tag_cc_id			= new MemShuffle.ParamS_int();
	MemShuffle.ParamS_int 		_flag						= new MemShuffle.ParamS_int();
	MemShuffle.ParamS_string 	_name						= new MemShuffle.ParamS_string();
	MemShuffle.ParamS_string 	_text						= new MemShuffle.ParamS_string();

	public int ability_tag_cc_id	{ get { return _ability_tag_cc_id.Value;	} set { _ability_tag_cc_id.Value= value; } }
	public int flag					{ get { return _flag.Value;					} set { _flag.Value				= value; } }
	public string name				{ get { return _name.Value;					} set { _name.Value				= value; } }
	public string text				{ get { return _text.Value;					} set { _text.Value				= value; } }
	#endregion
}
	
//--------------------------------------------------
// スキル発動条件評価
//--------------------------------------------------
public class battleCondition
{
	public int condition_id;
	
	public AbilityCharaType chara_type;
	/// <summary>
	/// condition_type, condition_flag, param_f and param_i are read as parallel arrays indexed per
	/// condition slot.
	/// </summary>
	public AbilityCondition[] condition_type;
	public int[] condition_flag;
	public int[] position;
	
	public float[] param_f;
	public int[] param_i;
	
	public int and_or;
	public int next_id;


	battleCondition _local_next;
	// 連鎖条件取得
	public battleCondition Next {
		get {
			if( _local_next == null && next_id > 0 )
			{
				_local_next = DataManager.ability.GetCondition( next_id );
			}
			return _local_next;
		}
	}

	skillRange _local_range0;
	public skillRange Range0 {
		get {
			// position holds range ids, and Range0 uses slot 0 while Range1 uses slot 1. position
			// must have at least two entries before Range1 is read.
			if( _local_range0 == null && position[0] > 0 )
			{
				_local_range0 = DataManager.ability.GetRange( position[0] );
			}
			return _local_range0;
		}
	}

	skillRange _local_range1;
	public skillRange Range1 {
		get {
			if( _local_range1 == null && position[1] > 0 )
			{
				_local_range1 = DataManager.ability.GetRange( position[1] );
			}
			return _local_range1;
		}
	}
}

//--------------------------------------------------
// スキル発動条件：レンジ式条件
//--------------------------------------------------

public class battleConditionScope
{
	public int id;
	public int type;
	public int val;
}

//--------------------------------------------------
// スキル範囲パラメータ.
//--------------------------------------------------
public class skillRange
{
	public int id;
	public RangeType type;
	public float offset_x;
	public float offset_y;
	public float size_x;
	public float size_y;
	public float radius;
}

//--------------------------------------------------
// スペシャルエフェクト
//--------------------------------------------------
public class battleSpecialEffect
{
	#region CODE_UNITE
	MemShuffle.ParamS_int 		_id					= new MemShuffle.ParamS_int();
	MemShuffle.ParamS_string 	_name				= new MemShuffle.ParamS_string();
	MemShuffle.ParamS_string 	_text				= new MemShuffle.ParamS_string();
	MemShuffle.ParamS_int 		_cid				= new MemShuffle.ParamS_int();
	MemShuffle.ParamS_int 		_ability_id			= new MemShuffle.ParamS_int();
	MemShuffle.ParamS_int		_event_type			= new MemShuffle.ParamS_int();
	MemShuffle.ParamS_int 		_event_id			= new MemShuffle.ParamS_int();
	MemShuffle.ParamS_float 	_atk_rate			= new MemShuffle.ParamS_float();
	MemShuffle.ParamS_float		_hp_rate			= new MemShuffle.ParamS_float();
	
	public int id				{ get { return _id.Value;			} set { _id.Value			= value; } }
	public string name			{ get { return _name.Value;			} set { _name.Value			= value; } }
	public string text			{ get { return _text.Value;			} set { _text.Value			= value; } }
	public int cid				{ get { return _cid.Value;			} set { _cid.Value			= value; } }
	public int ability_id		{ get { return _ability_id.Value;	} set { _ability_id.Value	= value; } }
	public DispTDEventInfo.EventType event_type	{ get { return (DispTDEventInfo.EventType)_event_type.Value;	} set { _event_type.Value  = (int)value; } }
	public int event_id			{ get { return _event_id.Value;		} set { _event_id.Value		= value; } }
	public float atk_rate		{ get { return _atk_rate.Value;		} set { _atk_rate.Value		= value; } }
	public float hp_rate		{ get { return _hp_rate.Value;		} set { _hp_rate.Value		= value; } }
	#endregion

	public int rarity;
	public int hero_priority;
	public int event_priority;
	public long start;
	public long end;
	public string GetStrHp(){
		// A whole-number rate prints without decimals and any other rate prints with one decimal,
		// so 2.0 gives "HP2倍" and 1.5 gives "HP1.5倍". GetStrAtk follows the same rule.
		if( hp_rate - Mathf.Floor( hp_rate ) == 0 )return string.Format( "HP{0}倍", (int)hp_rate);
		else return string.Format( "HP{0:F1}倍", hp_rate);
	}
	public string GetStrAtk(){
		if( atk_rate - Mathf.Floor( atk_rate ) == 0 )return string.Format( "ATK{0}倍", (int)atk_rate);
		else return string.Format( "ATK{0:F1}倍", atk_rate);
	}
	public bool IsActiveHpRate()
	{
		// A rate of exactly 1 means no change, so only other values count as active.
		return hp_rate != 1f;
	}
	public bool IsActiveAtkRate()
	{
		return atk_rate != 1f;
	}
	public bool IsActiveAbility()
	{
		// Ability ids start at 1, so 0 or a negative id means no ability is attached.
		return ability_id > 0;
	}
}

// バトル：ルールセットマスター
public class battleRuleSet
{
	public int id;
	public int[] rule_ids;
}

// バトル：ルールマスター
public class battleRule
{
	public int id;
	public string name;
	public BattleSettingManager.RuleType type_id;
	public int regulation_id;
	public int ability_id;
	public int[] param_list;
	
	battleRegulation _localRegulation;
	public battleRegulation regulation
	{
		get
		{
			// A regulation_id of 0 or less means no regulation, and null is returned.
			if( _localRegulation == null && regulation_id > 0 )
			{
				_localRegulation = DataManager.ability.GetRegulation( regulation_id );
			}
			return _localRegulation;
		}
	}
	
	public int GetParam( int no )
	{
		// An out-of-range index or a missing list gives 0 instead of throwing. no must not be
		// negative.
		if( param_list != null && no < param_list.Length )
		{
			return param_list[no];
		}
		return 0;
	}
}

// バトル：規定マスター
public class BattleRegulationData
{
	public int[] id_list;
	public int range;
	
	public bool IsEnable()
	{
		return id_list != null && id_list.Length > 0;
	}
	public int val
	{
		get
		{
			// Only the first id is used as the compared value. An empty or missing list gives -1.
			return IsEnable() ? id_list[0] : -1;
		}
	}
	
	public bool LesserIsValid(){
		return range == (int)ConstValue.Range.L;
	}
	public bool GreaterIsValid(){
		return range == (int)ConstValue.Range.G;
	}
	public bool IsOnly(){
		return range == (int)ConstValue.Range.Only;
	}
	public bool IsExcept(){
		return range == (int)ConstValue.Range.Except;
	}
	/// <summary>
	/// Compares target with val according to range. For example, with range L and val 3, target 2
	/// passes and 4 fails. An unknown range always fails. With an empty id_list, val is -1, so L
	/// passes only targets of -1 or less.
	/// </summary>
	public bool IsValid( int target ){
		switch( range )
		{
		case (int)ConstValue.Range.L:
			return target <= val;
		case (int)ConstValue.Range.G:
			return target >= val;
		case (int)ConstValue.Range.Only:
			return target == val;
		case (int)ConstValue.Range.Except:
			return target != val;
		default:
			return false;
		}
	}
}

/// <summary>
/// Groups one BattleRegulationData per attribute. Each field is checked on its own through IsValid,
/// and a field with an empty list reports IsEnable() as false.
/// </summary>
public class battleRegulation
{
	public int id;
	// と、共通で適応可能な条件
	public BattleRegulationData rarity;
	public BattleRegulationData job_type;
	public BattleRegulationData weapon_type;
	public BattleRegulationData sex;
	public BattleRegulationData area;
	public BattleRegulationData hero_character;
}
