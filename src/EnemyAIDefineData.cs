/*
 * Holds enemy definitions and lookup text, and builds them from parsed data. enemyParameter keeps
 * most values inside MemShuffle wrappers behind properties; a few fields stay plain.
 * enemyParameter_ is the plain-field twin, and its ToObject copies every value across, duplicating
 * the two int arrays. daEnemy_.ToObject builds a daEnemy from those. daEnemy's get and getText use
 * binary search keyed on cid. Both therefore rely on SortList having ordered enemyinfo and
 * enemytextinfo by cid after loading.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;

public class enemyParameter {

	/// <summary>
	/// Each wrapped value is read and written only through the matching property below, never
	/// through the wrapper directly.
	/// </summary>
	MemShuffle.ParamS_int _cid = new MemShuffle.ParamS_int();
	MemShuffle.ParamS_string _name = new MemShuffle.ParamS_string();
	MemShuffle.ParamS_int _job_type = new MemShuffle.ParamS_int();
	MemShuffle.ParamS_int _hp = new MemShuffle.ParamS_int();
	MemShuffle.ParamS_int _ap = new MemShuffle.ParamS_int();
	MemShuffle.ParamS_float _atk_speed = new MemShuffle.ParamS_float();
	MemShuffle.ParamS_float _atk_cool_time = new MemShuffle.ParamS_float();
	MemShuffle.ParamS_float _move_speed = new MemShuffle.ParamS_float();
	MemShuffle.ParamS_float _shot_speed = new MemShuffle.ParamS_float();
	MemShuffle.ParamS_float _atk_range = new MemShuffle.ParamS_float();
	MemShuffle.ParamS_float _body_range = new MemShuffle.ParamS_float();
	MemShuffle.ParamS_string _model_name = new MemShuffle.ParamS_string();
	MemShuffle.ParamS_int _motion_id = new MemShuffle.ParamS_int();
	MemShuffle.ParamS_int _main_weapon_id = new MemShuffle.ParamS_int();
	MemShuffle.ParamS_int _sub_weapon_id = new MemShuffle.ParamS_int();
	MemShuffle.ParamS_float _search_radius = new MemShuffle.ParamS_float();
	MemShuffle.ParamS_int _ai_type = new MemShuffle.ParamS_int();
	MemShuffle.ParamS_int _change_ai_type = new MemShuffle.ParamS_int();
	MemShuffle.ParamS_int _change_ai_condition = new MemShuffle.ParamS_int();
	MemShuffle.ParamS_int _area_id = new MemShuffle.ParamS_int();
	MemShuffle.ParamS_int _attack_down = new MemShuffle.ParamS_int();
	MemShuffle.ParamS_int _guard_down = new MemShuffle.ParamS_int();
	MemShuffle.ParamS_int _horse_id = new MemShuffle.ParamS_int();

	/// <summary>
	/// These fields are stored directly, without a MemShuffle wrapper.
	/// </summary>
	public float model_scale;
	public int[] ai_pattern;
	public int[] ability_id;
	public bool strong_flag;
	public int revive_hero_id;
	public int revive_live_id;

	public int cid {
		set {
			_cid.Value = value;
		}
		get {
			return _cid.Value;
		}
	}

	public string name {
		set {
			_name.Value = value;
		}
		get {
			return _name.Value;
		}
	}

	/// <summary>
	/// Enums are stored as their int value and cast back on read, so an int outside the enum's
	/// defined values still round-trips unchanged.
	/// </summary>
	public JobType job_type {
		set {
			_job_type.Value = (int)value;
		}
		get {
			return (JobType)_job_type.Value;
		}
	}

	public int hp {
		set {
			_hp.Value = value;
		}
		get {
			return _hp.Value;
		}
	}

	public int ap {
		set {
			_ap.Value = value;
		}
		get {
			return _ap.Value;
		}
	}

	public float atk_speed {
		set {
			_atk_speed.Value = value;
		}
		get {
			return _atk_speed.Value;
		}
	}

	public float atk_cool_time {
		set {
			_atk_cool_time.Value = value;
		}
		get {
			return _atk_cool_time.Value;
		}
	}

	public float move_speed {
		set {
			_move_speed.Value = value;
		}
		get {
			return _move_speed.Value;
		}
	}

	public float shot_speed {
		set {
			_shot_speed.Value = value;
		}
		get {
			return _shot_speed.Value;
		}
	}

	public float atk_range {
		set {
			_atk_range.Value = value;
		}
		get {
			return _atk_range.Value;
		}
	}

	public float body_range {
		set {
			_body_range.Value = value;
		}
		get {
			return _body_range.Value;
		}
	}

	public string model_name {
		set {
			_model_name.Value = value;
		}
		get {
			return _model_name.Value;
		}
	}

	public int motion_id {
		set {
			_motion_id.Value = value;
		}
		get {
			return _motion_id.Value;
		}
	}

	public int main_weapon_id {
		set {
			_main_weapon_id.Value = value;
		}
		get {
			return _main_weapon_id.Value;
		}
	}

	public int sub_weapon_id {
		set {
			_sub_weapon_id.Value = value;
		}
		get {
			return _sub_weapon_id.Value;
		}
	}

	public float search_radius {
		set {
			_search_radius.Value = value;
		}
		get {
			return _search_radius.Value;
		}
	}

	public AIType ai_type {
		set {
			_ai_type.Value = (int)value;
		}
		get {
			return (AIType)_ai_type.Value;
		}
	}

	public AIType change_ai_type {
		set {
			_change_ai_type.Value = (int)value;
		}
		get {
			return (AIType)_change_ai_type.Value;
		}
	}

	public int change_ai_condition {
		set {
			_change_ai_condition.Value = value;
		}
		get {
			return _change_ai_condition.Value;
		}
	}

	/// <summary>
	/// Stored as int in the same way as job_type and the AI types.
	/// </summary>
	public MapConstants.AreaID area_id {
		set {
			_area_id.Value = (int)value;
		}
		get {
			return (MapConstants.AreaID)_area_id.Value;
		}
	}

	public int attack_down {
		set {
			_attack_down.Value = value;
		}
		get {
			return _attack_down.Value;
		}
	}

	public int guard_down {
		set {
			_guard_down.Value = value;
		}
		get {
			return _guard_down.Value;
		}
	}

	public int horse_id {
		set {
			_horse_id.Value = value;
		}
		get {
			return _horse_id.Value;
		}
	}
}

public class enemyTextInfo {
	public int cid;
	public string text;
}

/// <summary>
/// Implements two comparers so that one instance can sort and search both arrays. Overload
/// resolution picks the comparer from the element type.
/// </summary>
public class daEnemy:IComparer<enemyParameter>, IComparer<enemyTextInfo> {
	public enemyParameter[] enemyinfo;

	public enemyTextInfo[] enemytextinfo;

	/// <summary>
	/// Orders enemies by cid in ascending order. get relies on this order.
	/// </summary>
	int IComparer<enemyParameter>.Compare(enemyParameter x, enemyParameter y) {
		return x.cid.CompareTo( y.cid );
	}

	/// <summary>
	/// Resets only enemyinfo. enemytextinfo stays populated.
	/// </summary>
	public void clear()
	{
		enemyinfo = null;
	}

	public enemyParameter get( int id )
	{
		if( enemyinfo == null )
		{
			return null;
		}
		
		// Builds a throwaway enemyParameter that carries only the cid, for the comparer to match
		// against.
		enemyParameter key = new enemyParameter();
		key.cid = id;

		// Binary search is only correct once SortList has ordered enemyinfo by cid. On an unsorted
		// array it can miss an entry that is present.
		int idx = Array.BinarySearch( enemyinfo , key , this );
		// A negative index means no entry has this cid. With duplicate cids, which match is
		// returned is not defined.
		if ( idx >= 0 )
		{
			return enemyinfo[ idx ];
		}
		
		return null;
	}

	// party defineから渡されたidに対応したテキスト情報を返す
	// キーワードは敵idでなくtextの読み込みだけに使われる
	public enemyTextInfo getText(int id)
	{
		if (enemytextinfo == null)
		{
			return null;
		}

		// The key holds only cid, which is the field the text comparer uses.
		enemyTextInfo key = new enemyTextInfo();
		key.cid = id;
		// Needs enemytextinfo sorted by cid through SortList, just as get needs enemyinfo sorted.
		int idx = Array.BinarySearch(enemytextinfo, key, this);
		if (idx >= 0)
		{
			return enemytextinfo[idx];
		}
		return null;
	}

	int IComparer<enemyTextInfo>.Compare(enemyTextInfo x, enemyTextInfo y) {
		return x.cid.CompareTo(y.cid);
	}

	/// <summary>
	/// Must run after loading and before any get or getText call. Each array is skipped when it is
	/// null.
	/// </summary>
	public void SortList()
	{
		if ( enemyinfo != null )
		{
			Array.Sort( enemyinfo , this );
		}
		if (enemytextinfo != null)
		{
			Array.Sort(enemytextinfo, this);
		}
		return;
	}

}
public class enemyParameter_ {
	public int cid;
	public string name;
	public JobType job_type;
	public int hp;
	public int ap;
	public float atk_speed;
	public float atk_cool_time;
	public float move_speed;
	public float shot_speed;
	public float atk_range;
	public float body_range;
	public string model_name;
	public float model_scale;
	public int motion_id;
	public int main_weapon_id;
	public int sub_weapon_id;
	public AIType ai_type;
	public AIType change_ai_type;
	public int change_ai_condition;
	public int attack_down;
	public int guard_down;
	public int[] ability_id;
	public float search_radius;
	public int[] ai_pattern;
	public MapConstants.AreaID area_id;
	public int horse_id;
	public bool strong_flag;
	public int revive_hero_id;
	public int revive_live_id;
	
	/// <summary>
	/// Copies every value into obj through its properties, so each wrapped field is set through its
	/// wrapper.
	/// </summary>
	public void ToObject( enemyParameter obj )
	{
		obj.cid = cid;
		obj.name = name;
		obj.job_type = job_type;
		obj.hp = hp;
		obj.ap = ap;
		obj.atk_speed = atk_speed;
		obj.atk_cool_time = atk_cool_time;
		obj.move_speed = move_speed;
		obj.shot_speed = shot_speed;
		obj.atk_range = atk_range;
		obj.body_range = body_range;
		obj.model_name = model_name;
		obj.model_scale = model_scale;
		obj.motion_id = motion_id;
		obj.main_weapon_id = main_weapon_id;
		obj.sub_weapon_id = sub_weapon_id;
		obj.ai_type = ai_type;
		obj.change_ai_type = change_ai_type;
		obj.change_ai_condition = change_ai_condition;
		obj.attack_down = attack_down;
		obj.guard_down = guard_down;
		// The array is copied element by element, so obj never shares it with the source. A null
		// or empty source leaves obj.ai_pattern unset.
		if( ai_pattern != null )
		{
			if( ai_pattern.Length > 0 )
			{
				obj.ai_pattern = new int[ ai_pattern.Length ];
				for( int i = 0 ; i < ai_pattern.Length ; i++ )
				{
					obj.ai_pattern[ i ] = ai_pattern[ i ];
				}
			}
		}
		obj.search_radius = search_radius;
		obj.area_id = area_id;
		obj.horse_id = horse_id;
		obj.strong_flag = strong_flag;
		// Same rule as ai_pattern: duplicated when it has entries, otherwise left unset.
		if( ability_id != null )
		{
			if( ability_id.Length > 0 )
			{
				obj.ability_id = new int[ ability_id.Length ];
				for( int i = 0 ; i < ability_id.Length ; i++ )
				{
					obj.ability_id[ i ] = ability_id[ i ];
				}
			}
		}
		obj.revive_hero_id = revive_hero_id;
		obj.revive_live_id = revive_live_id;
		
	}
}
public class daEnemy_ {
	public enemyParameter_[] enemyinfo;
	public enemyTextInfo[] enemytextinfo;

	public void ToObject( daEnemy obj )
	{
		// A null or empty source leaves obj.enemyinfo as it was. Otherwise each slot gets a new
		// enemyParameter.
		if( enemyinfo != null )
		{
			if( enemyinfo.Length > 0 )
			{
				obj.enemyinfo = new enemyParameter[ enemyinfo.Length ];
				for( int i = 0 ; i < enemyinfo.Length ; i++ )
				{
					obj.enemyinfo[ i ] = new enemyParameter();
					enemyinfo[ i ].ToObject( obj.enemyinfo[ i ] );
				}
			}
		}

		// The array reference is assigned, not copied, so daEnemy.SortList also reorders this
		// object's enemytextinfo.
		obj.enemytextinfo = enemytextinfo;
	}
}
