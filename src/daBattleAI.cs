/*
 * Holds enemy AI master data: patterns, each pointing to a list of states by id, and the states
 * themselves. The _J classes mirror the data with plain fields, and their ToObject copies it into
 * runtime objects whose numeric values sit behind MemShuffle wrappers reached through properties.
 * daBattleAI keeps both arrays and finds entries by binary search on id, so SortList has to run
 * after the arrays are filled and before GetPattern or GetState. A pattern resolves its state ids
 * through DataManager.battleAI and its condition through DataManager.ability, caching each result
 * on first use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BattleAIPattern
{
	private MemShuffle.ParamS_int _pattern_id = new MemShuffle.ParamS_int(0);
	private MemShuffle.ParamS_int _priority = new MemShuffle.ParamS_int(0);
	private MemShuffle.ParamS_int _odds = new MemShuffle.ParamS_int(0);
	private MemShuffle.ParamS_int _count = new MemShuffle.ParamS_int(0);
	private MemShuffle.ParamS_int _interrupt = new MemShuffle.ParamS_int(0);

	public int pattern_id{ get{return _pattern_id.Value;} set{_pattern_id.Value = value;}}
	public int ai_condition;
	public int priority{ get{return _priority.Value;} set{_priority.Value = value;}}
	public int odds{ get{return _odds.Value;} set{_odds.Value = value;}}
	public int count{ get{return _count.Value;} set{_count.Value = value;}}
	public int interrupt{ get{return _interrupt.Value;} set{_interrupt.Value = value;}}
	public int[] state_id;
	public float[] state_wait;

	/// <summary>
	/// Built once on first request and then reused, so later changes to state_id or to the loaded
	/// state array are not seen.
	/// </summary>
	private List<BattleAIState> _listBattleAIState = null;

	public List<BattleAIState> GetListBattleAIState()
	{
		MakeListBattleAIState();
		return _listBattleAIState;
	}

	private void MakeListBattleAIState()
	{
		if(_listBattleAIState != null) return;
		
		_listBattleAIState = new List<BattleAIState>();
		if(state_id != null)
		{
			for(int i=0; i<state_id.Length; i++)
			{
				int id = state_id[i];
				// Ids of zero or below and ids with no loaded state are skipped, so the list can
				// be shorter than state_id. With state_id null the list is empty, not null.
				if(id > 0)
				{
					BattleAIState a = DataManager.battleAI.GetState(id);
					if(a != null)
					{
						_listBattleAIState.Add(a);
					}
				}
			}
		}
	}

	private battleCondition _local_condition = null;
	public battleCondition Condition
	{
		get
		{
			// Only a non-null lookup is kept; a null result is looked up again on the next read.
			if(_local_condition == null)
			{
				_local_condition = DataManager.ability.GetCondition(ai_condition);
			}
			return _local_condition;
		}
	}
}

public class BattleAIPattern_J
{
	public int pattern_id;
	public int priority;
	public int odds;
	public int count;
	public int interrupt;
	public int ai_condition;
	public int[] state_id;
	public float[] state_wait;

	public void ToObject(BattleAIPattern obj)
	{
		obj.pattern_id		= pattern_id;
		obj.priority		= priority;
		obj.odds			= odds;
		obj.count			= count;
		obj.interrupt		= interrupt;
		obj.ai_condition	= ai_condition;
		// Arrays are copied only when non-empty; otherwise the target keeps its current array,
		// which is null for a freshly made pattern.
		if(state_id != null && state_id.Length > 0)
		{
			obj.state_id = new int[state_id.Length];
			for(int i=0; i<state_id.Length; i++)
			{
				obj.state_id[i] = state_id[i];
			}
		}
		if(state_wait != null && state_wait.Length > 0)
		{
			obj.state_wait = new float[state_wait.Length];
			for(int i=0; i<state_wait.Length; i++)
			{
				obj.state_wait[i] = state_wait[i];
			}
		}
	}
}

public class BattleAIState
{
	private MemShuffle.ParamS_int _state_id = new MemShuffle.ParamS_int(0);
	private MemShuffle.ParamS_int _state_type = new MemShuffle.ParamS_int(0);
	private MemShuffle.ParamS_int _sp_type = new MemShuffle.ParamS_int(0);
	private MemShuffle.ParamS_long _attack_flag = new MemShuffle.ParamS_long(0L);
	private MemShuffle.ParamS_long _guard_flag = new MemShuffle.ParamS_long(0L);
	private MemShuffle.ParamS_int _move_target = new MemShuffle.ParamS_int(0);
	private MemShuffle.ParamS_int _range = new MemShuffle.ParamS_int(0);
	private MemShuffle.ParamS_int _motion = new MemShuffle.ParamS_int(0);
	private MemShuffle.ParamS_int _attack_down = new MemShuffle.ParamS_int(0);
	private MemShuffle.ParamS_int _guard_down = new MemShuffle.ParamS_int(0);
	private MemShuffle.ParamS_float _cancel_time = new MemShuffle.ParamS_float(0f);
	
	public int state_id{ get{return _state_id.Value;} set{_state_id.Value = value;}}
	public BehaviorState state_type{ get{return (BehaviorState)_state_type.Value;} set{_state_type.Value = (int)value;}}
	public SpSkillType sp_type{ get{return (SpSkillType)_sp_type.Value;} set{_sp_type.Value = (int)value;}}
	public long attack_flag{ get{return _attack_flag.Value;} set{_attack_flag.Value = value;}}
	public long guard_flag{ get{return _guard_flag.Value;} set{_guard_flag.Value = value;}}
	public AITargetType move_target{ get{return (AITargetType)_move_target.Value;} set{_move_target.Value = (int)value;}}
	public int range{ get{return _range.Value;} set{_range.Value = value;}}
	public int motion{ get{return _motion.Value;} set{_motion.Value = value;}}
	public float[] param_f;
	public int[] param_i;
	public int attack_down{ get{return _attack_down.Value;} set{_attack_down.Value = value;}}
	public int guard_down{ get{return _guard_down.Value;} set{_guard_down.Value = value;}}
	public float[] motion_time;
	public float cancel_time{ get{return _cancel_time.Value;} set{_cancel_time.Value = value;}}

	private skillRange _local_range = null;
	public skillRange Range
	{
		get
		{
			// Same lazy lookup as the pattern's Condition: a null range is fetched again on every
			// read.
			if(_local_range == null)
			{
				_local_range = DataManager.ability.GetRange(range);
			}
			return _local_range;
		}
	}
}

public class BattleAIState_J
{
	public int state_id;
	public BehaviorState state_type;
	public SpSkillType sp_type;
	public long attack_flag;
	public long guard_flag;
	public AITargetType move_target;
	public int range;
	public int motion;
	public float[] param_f;
	public int[] param_i;
	public int attack_down;
	public int guard_down;
	public float[] motion_time;
	public float cancel_time;

	public void ToObject(BattleAIState obj)
	{
		obj.state_id		= state_id;
		obj.state_type		= state_type;
		obj.sp_type			= sp_type;
		obj.attack_flag		= attack_flag;
		obj.guard_flag		= guard_flag;
		obj.move_target		= move_target;
		obj.range			= range;
		obj.motion			= motion;
		obj.attack_down		= attack_down;
		obj.guard_down		= guard_down;
		// param_f and param_i are always made with 7 entries and motion_time with 2. Shorter
		// sources leave the remaining entries zero, and a longer source throws
		// IndexOutOfRangeException.
		obj.param_f			= new float[7];
		if(param_f != null)
		{
			for(int i=0; i<param_f.Length; i++)
			{
				obj.param_f[i] = param_f[i];
			}
		}
		obj.param_i			= new int[7];
		if(param_i != null)
		{
			for(int i=0; i<param_i.Length; i++)
			{
				obj.param_i[i] = param_i[i];
			}
		}
		obj.motion_time			= new float[2];
		if(motion_time != null)
		{
			for(int i=0; i<motion_time.Length; i++)
			{
				obj.motion_time[i] = motion_time[i];
			}
		}
		obj.cancel_time		= cancel_time;
	}
}

/// <summary>
/// Acts as its own comparer for both types, ordering patterns by pattern_id and states by state_id,
/// as Array.Sort and Array.BinarySearch require.
/// </summary>
public class daBattleAI : IComparer<BattleAIPattern>, IComparer<BattleAIState>
{
	public BattleAIPattern[] pattern;
	public BattleAIState[] state;
	/// <summary>
	/// Reusable probe objects for the binary searches; only their id is set before each search.
	/// </summary>
	private BattleAIPattern _SearchObject_pattern = new BattleAIPattern();
	private BattleAIState _SearchObject_state = new BattleAIState();
	
	public daBattleAI()
	{
	}
	
	int IComparer<BattleAIPattern>.Compare(BattleAIPattern x, BattleAIPattern y)
	{
		return x.pattern_id.CompareTo(y.pattern_id);
	}
	
	int IComparer<BattleAIState>.Compare(BattleAIState x, BattleAIState y)
	{
		return x.state_id.CompareTo(y.state_id);
	}

	/// <summary>
	/// pattern listの取得.
	/// </summary>
	public BattleAIPattern[] GetPatternList()
	{
		return pattern;
	}

	/// <summary>
	/// state listの取得.
	/// </summary>
	public BattleAIState[] GetStateList()
	{
		return state;
	}
	
	/// <summary>
	/// クリア
	/// </summary>
	public void Clear()
	{
		pattern = null;
		state = null;
	}
	
	/// <summary>
	/// patterne_idからパターン情報取得
	/// </summary>
	public BattleAIPattern GetPattern(int id)
	{
		if(pattern == null)
		{
			return null;
		}
		// The lock guards the shared probe, whose id is written and then read by the search. A
		// negative index means no match and gives null. If the array is not sorted by id, the
		// search can miss entries that exist; with duplicate ids, any one of them may be returned.
		lock(_SearchObject_pattern)
		{
			_SearchObject_pattern.pattern_id = id;
			int index = Array.BinarySearch(pattern, _SearchObject_pattern, this);
			if(index >= 0)
			{
				return pattern[index];
			}	
		}
		return null;
	}
	
	/// <summary>
	/// state_idからステート情報取得
	/// </summary>
	public BattleAIState GetState(int id)
	{
		// Works like GetPattern, over the state array and state_id.
		if(state == null)
		{
			return null;
		}
		lock(_SearchObject_state)
		{
			_SearchObject_state.state_id = id;
			int index = Array.BinarySearch(state, _SearchObject_state, this);
			if(index >= 0)
			{
				return state[index];
			}	
		}
		return null;
	}
	
	/// <summary>
	/// リストのソート
	/// </summary>
	public void SortList()
	{
		// Sorts in place and skips null arrays.
		if(pattern != null)		Array.Sort(pattern, this);
		if(state != null)		Array.Sort(state, this);
	}
}

/// <summary>
/// BattleAIJのデータ参照クラス
/// </summary>
public class daBattleAI_J
{
	public BattleAIPattern_J[] pattern;
	public BattleAIState_J[] state;

	/// <summary>
	/// BattleAIのデータ作成
	/// </summary>
	public void ToObject(daBattleAI obj)
	{
		// Creates a fresh runtime object for each entry; null or empty source arrays leave the
		// target array untouched. The result is not sorted, so SortList must follow before
		// lookups.
		if(pattern != null && pattern.Length > 0)
		{
			obj.pattern = new BattleAIPattern[pattern.Length];
			for(int i=0; i<pattern.Length; i++)
			{
				obj.pattern[i] = new BattleAIPattern();
				pattern[i].ToObject(obj.pattern[i]);
			}
		}
		if(state != null && state.Length > 0)
		{
			obj.state = new BattleAIState[state.Length];
			for(int i=0; i<state.Length; i++)
			{
				obj.state[i] = new BattleAIState();
				state[i].ToObject(obj.state[i]);
			}
		}
	}
}
