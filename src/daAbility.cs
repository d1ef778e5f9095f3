//
// 技能データに対応するデータベースデータの実装
// テーブルから読み込んだデータが同名で格納されている
//
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Holds the skill-related tables and is itself their comparer: each explicit Compare orders one
/// table by its own id field, ascending. SortList and the Get lookups both pass this object, so
/// sorting and Array.BinarySearch use the same order. battleconditionscopelist is searched
/// linearly, and SortList leaves the two tag lists in their loaded order.
/// </summary>
public class daAbility : IComparer<abilityParameter>, IComparer<abilityEffectParameter>, IComparer<abilityTagParameter>, IComparer<abilityTagCCParameter>, IComparer<battleCondition>, IComparer<skillRange>, IComparer<battleSpecialEffect>, IComparer<battleRuleSet>, IComparer<battleRule>, IComparer<battleRegulation>
{
	public abilityParameter[] abilitylist;
	public abilityEffectParameter[] abilityeffectlist;
	public abilityTagParameter[] abilitytaglist;
	public abilityTagCCParameter[] abilitytagcclist;
	public battleCondition[] battleconditionlist;
	public battleConditionScope[] battleconditionscopelist;
	public skillRange[] rangelist;
	public battleSpecialEffect[] battlespecialeffectlist;
	public battleRuleSet[] battlerulesetlist;
	public battleRule[] battlerulelist;
	public battleRegulation[] battleregulationlist;

	int IComparer<abilityParameter>.Compare(abilityParameter x, abilityParameter y)
	{
		return x.ability_id.CompareTo(y.ability_id);
	}

	int IComparer<abilityEffectParameter>.Compare(abilityEffectParameter x, abilityEffectParameter y)
	{
		return x.ability_effect_id.CompareTo(y.ability_effect_id);
	}

	int IComparer<abilityTagParameter>.Compare(abilityTagParameter x, abilityTagParameter y)
	{
		return x.ability_tag_id.CompareTo(y.ability_tag_id);
	}

	int IComparer<abilityTagCCParameter>.Compare(abilityTagCCParameter x, abilityTagCCParameter y)
	{
		return x.ability_tag_cc_id.CompareTo(y.ability_tag_cc_id);
	}

	int IComparer<battleCondition>.Compare(battleCondition x, battleCondition y)
	{
		return x.condition_id.CompareTo(y.condition_id);
	}

	int IComparer<skillRange>.Compare(skillRange x, skillRange y)
	{
		return x.id.CompareTo(y.id);
	}

	int IComparer<battleSpecialEffect>.Compare(battleSpecialEffect x, battleSpecialEffect y)
	{
		return x.id.CompareTo(y.id);
	}

	int IComparer<battleRuleSet>.Compare(battleRuleSet x, battleRuleSet y)
	{
		return x.id.CompareTo(y.id);
	}

	int IComparer<battleRule>.Compare(battleRule x, battleRule y)
	{
		return x.id.CompareTo(y.id);
	}

	int IComparer<battleRegulation>.Compare(battleRegulation x, battleRegulation y)
	{
		return x.id.CompareTo(y.id);
	}

	/// <summary>
	/// After this every Get returns null and every Find gives false or null until tables are
	/// assigned again.
	/// </summary>
	public void clear()
	{
		abilitylist = null;
		abilityeffectlist = null;
		abilitytaglist = null;
		abilitytagcclist = null;
		battleconditionlist = null;
		battleconditionscopelist = null;
		rangelist = null;
		battlespecialeffectlist = null;
		battlerulesetlist = null;
		battlerulelist = null;
		battleregulationlist = null;
	}

	/// <summary>
	/// Orders by hero_priority descending, ties by id ascending. E.g. (id 7, priority 3), (id 9,
	/// priority 5), (id 2, priority 3) sort as 9, 2, 7.
	/// </summary>
	private int CompareHeroPriorityDesc(battleSpecialEffect x, battleSpecialEffect y)
	{
		if (x.hero_priority == y.hero_priority)
		{
			return x.id.CompareTo(y.id);
		}
		return y.hero_priority.CompareTo(x.hero_priority);
	}

	/// <summary>
	/// 技能情報テーブルが読み込まれていて、IDが有効な値かどうかを調べる.
	/// </summary>
	/// <returns>true = テーブルがありIDが正の値 / false = それ以外</returns>
	/// <param name="id">id</param>
	public bool DoesExist(int id)
	{
		// A true result does not mean GetAbility will find the id, since no row is searched here.
		if (abilitylist == null)
			return false;

		if (id <= 0)
			return false;

		return true;
	}

	/// <summary>
	/// 技能情報テーブルからIDに対応した技能情報を取得する.
	/// </summary>
	/// <returns>技能情報</returns>
	/// <param name="id">id</param>
	public abilityParameter GetAbility(int id)
	{
		if (abilitylist == null)
			return null;

		if (id <= 0)
			return null;

		// BinarySearch needs a key of the element type, so a throwaway row carrying only the id is
		// built; the comparer reads nothing else. abilitylist must already be sorted by SortList,
		// or the search can miss rows that exist.
		abilityParameter temp = new abilityParameter();
		temp.ability_id = id;
		int tempIndex = Array.BinarySearch(abilitylist, temp, this);
		// A negative index is BinarySearch's not-found result; with duplicate ids any one of the
		// equal rows may be returned.
		if (tempIndex >= 0)
		{
			return abilitylist[tempIndex];
		}
		return null;
	}

	/// <summary>
	/// 技能効果情報テーブルからIDに対応した技能効果情報を取得する.
	/// </summary>
	/// <returns>技能効果情報</returns>
	/// <param name="id">id</param>
	public abilityEffectParameter GetAbilityEffect(int id)
	{
		if (abilityeffectlist == null)
			return null;

		// Unlike GetAbility there is no id above zero check, so 0 or a negative id is searched
		// like any other.
		abilityEffectParameter temp = new abilityEffectParameter();
		temp.ability_effect_id = id;
		int tempIndex = Array.BinarySearch(abilityeffectlist, temp, this);
		if (tempIndex >= 0)
		{
			return abilityeffectlist[tempIndex];
		}
		return null;
	}

	/// <summary>
	/// 条件情報テーブルからIDに対応した技能効果の発動条件情報を取得する.
	/// </summary>
	/// <returns>技能効果の発動条件情報</returns>
	public battleCondition GetCondition(int id)
	{
		if (battleconditionlist == null)
			return null;

		battleCondition temp = new battleCondition();
		temp.condition_id = id;
		int index = Array.BinarySearch(battleconditionlist, temp, this);
		if (index >= 0)
		{
			return battleconditionlist[index];
		}

		return null;
	}

	/// <summary>
	/// 条件適用範囲情報テーブルに指定した内容に当てはまるものが存在するかどうかを調べる.
	/// </summary>
	/// <returns>条件適用範囲情報に一致する情報があれば true / なければ false</returns>
	/// <param name="id">ID</param>
	/// <param name="type">Type</param>
	/// <param name="val">Val</param>
	public bool FindConditionScope(int id, int type, int val)
	{
		if (battleconditionscopelist == null)
			return false;

		// Linear scan because this table is never sorted; the first row matching all three fields
		// ends the search.
		foreach (battleConditionScope elem in battleconditionscopelist)
		{
			if (elem.id == id &&
				elem.type == type &&
				elem.val == val)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// 条件適用範囲情報テーブルから指定した内容に当てはまるものを絞り込んで条件適用範囲情報のリストを取得する.
	/// </summary>
	/// <returns>条件適用範囲情報に一致する値のリスト / テーブルがなければ null</returns>
	/// <param name="id">ID</param>
	/// <param name="type">Type</param>
	public List<int> FindConditionScopes(int id, int type)
	{
		if (battleconditionscopelist == null)
			return null;

		// Loaded table with no match gives an empty list, not null; null only means the table is
		// absent. Values keep table order and duplicates are kept.
		List<int> list = new List<int>();
		foreach (battleConditionScope elem in battleconditionscopelist)
		{
			if (elem.id == id && elem.type == type)
			{
				list.Add(elem.val);
			}
		}
		return list;
	}

	/// <summary>
	/// 範囲設定テーブルから範囲設定IDに対応した情報を取得する.
	/// </summary>
	/// <returns>範囲設定情報</returns>
	/// <param name="id">範囲設定ID</param>
	public skillRange GetRange(int id)
	{
		if (rangelist == null)
			return null;

		skillRange temp = new skillRange();
		temp.id = id;
		int index = Array.BinarySearch(rangelist, temp, this);
		if (index >= 0)
		{
			return rangelist[index];
		}

		return null;
	}

	/// <summary>
	/// 特別効果情報テーブルから特別効果IDに対応した特別効果情報を取得する.
	/// </summary>
	/// <returns>特別効果情報</returns>
	/// <param name="id">特別効果ID</param>
	public battleSpecialEffect GetSpecialEffect(int id)
	{
		if (battlespecialeffectlist == null)
			return null;

		battleSpecialEffect temp = new battleSpecialEffect();
		temp.id = id;
		int index = Array.BinarySearch(battlespecialeffectlist, temp, this);
		if (index >= 0)
		{
			return battlespecialeffectlist[index];
		}

		return null;
	}

	/// <summary>
	/// 現在の有効日時内にある特別効果情報テーブルからカードIDに対応した特別効果情報を取得する.
	/// </summary>
	/// <returns>一致する特別効果情報があればそのリスト / なければ null</returns>
	/// <param name="cid">カードID</param>
	public battleSpecialEffect[] GetValidSpecialEffectFromCid(int cid)
	{
		if (battlespecialeffectlist == null)
			return null;

		// Server time is read once so both predicates test the same moment; the window is
		// inclusive at both ends, e.g. start 100 and end 200 match times 100 and 200 but not 201.
		System.Int64 nowTime = DataManager.getServerTime();
		// Checking existence first lets the method return null, not an empty array, when no row is
		// in its window.
		bool exist = Array.Exists(battlespecialeffectlist,
		                          (p) => 
		                          p.cid == cid && 
		                          p.start <= nowTime &&
		                          nowTime <= p.end
		                         );
		if (exist)
		{
			battleSpecialEffect[] list = Array.FindAll(battlespecialeffectlist,
			                                           (p) => 
			                                           p.cid == cid && 
			                                           p.start <= nowTime &&
			                                           nowTime <= p.end
			                                          );
			if (list != null)
			{
				// After sorting, the first element has the highest hero_priority, and among equal
				// priorities the lowest id.
				Array.Sort(list, CompareHeroPriorityDesc);
			}

			return list;
		}

		return null;
	}

	/// <summary>
	/// 特別効果情報テーブルから検索条件に一致する特別効果情報を取得する.
	/// </summary>
	/// <returns>一致する特別効果情報があればその情報 / なければ null</returns>
	/// <param name="event_type">イベント種別 ( ユニット or ギミック )</param>
	/// <param name="event_id">イベントID ( ユニットIDorギミックID )</param>
	/// <param name="cid">カードID</param>
	public battleSpecialEffect FindSpecialEffect(DispTDEventInfo.EventType event_type, int event_id, int cid)
	{
		if (battlespecialeffectlist == null)
			return null;

		// Ids of zero or below count as none and give null without scanning.
		if (event_id <= 0 ||
			cid <= 0)
			return null;

		// Array.Find returns the first match in array order, which after SortList is the lowest
		// id; no date window is checked here, unlike FindSpecialEffectInDispTime.
		return Array.Find(battlespecialeffectlist, 
		                   (p) => 
		                   p.event_type == event_type &&
		                   p.event_id == event_id &&
		                   p.cid == cid
		                  );
	}

	/// <summary>
	/// 現在の有効日時内にある特別効果情報テーブルから検索条件に一致する特別効果情報を取得する.
	/// </summary>
	/// <returns>現在の有効日時内にある特別効果情報テーブルから検索条件に一致する特別効果情報があればtrue / なければ false</returns>
	/// <param name="event_type">イベント種別 ( ユニット or ギミック )</param>
	/// <param name="event_id">イベントID ( ユニットIDorギミックID )</param>
	/// <param name="cid">カードID</param>
	public bool FindSpecialEffectInDispTime(DispTDEventInfo.EventType event_type, int event_id, int cid)
	{
		if (battlespecialeffectlist == null)
			return false;

		if (event_id <= 0 ||
			cid <= 0)
			return false;

		// Same three-field match as FindSpecialEffect plus the inclusive start and end window
		// against this one server time reading.
		System.Int64 nowTime = DataManager.getServerTime();
		return Array.Exists(battlespecialeffectlist, 
		                   (p) => 
		                   p.event_type == event_type &&
		                   p.event_id == event_id &&
		                   p.cid == cid &&
		                   p.start <= nowTime &&
		                   nowTime <= p.end
		                  );
	}

	/// <summary>
	/// RuleSet情報テーブルからRuleSetIDに対応した情報を取得する.
	/// </summary>
	/// <returns>RuleSet情報</returns>
	/// <param name="id">RuleSetID</param>
	public battleRuleSet GetRuleSet(int id)
	{
		if (battlerulesetlist == null)
			return null;

		battleRuleSet temp = new battleRuleSet();
		temp.id = id;
		// Like the other lookups, this relies on SortList having ordered battlerulesetlist by id.
		int index = Array.BinarySearch(battlerulesetlist, temp, this);
		if (index >= 0)
		{
			return battlerulesetlist[index];
		}

		return null;
	}

	/// <summary>
	/// Rule情報テーブルからRuleIDに対応した情報を取得する.
	/// </summary>
	/// <returns>Rule情報</returns>
	/// <param name="id">RuleID</param>
	public battleRule GetRule(int id)
	{
		if (battlerulelist == null)
			return null;

		battleRule temp = new battleRule();
		temp.id = id;
		// battlerulelist must be sorted by id first; an unsorted table can give null for an id it
		// holds.
		int index = Array.BinarySearch(battlerulelist, temp, this);
		if (index >= 0)
		{
			return battlerulelist[index];
		}

		return null;
	}

	/// <summary>
	/// シーン開始時の演出情報テーブルからIDに対応した演出情報を取得する.
	/// </summary>
	/// <returns>演出情報</returns>
	public battleRegulation GetRegulation(int id)
	{
		if (battleregulationlist == null)
			return null;
		
		battleRegulation temp = new battleRegulation();
		temp.id = id;
		// Depends on SortList like the other lookups; an id not in the table gives null.
		int index = Array.BinarySearch(battleregulationlist, temp, this);
		if (index >= 0)
		{
			return battleregulationlist[index];
		}
		
		return null;
	}

	/// <summary>
	/// 各配列を ID で昇順にソートする.
	/// </summary>
	public void SortList()
	{
		// 技能情報のソート.
		if (abilitylist != null)
		{
			// Array.Sort picks the IComparer overload matching each array's element type, so every
			// table here ends in ascending id order. The sort is in place and unstable: rows with
			// equal ids may end up in any order.
			Array.Sort(abilitylist, this);
		}

		// 技能効果情報のソート.
		if (abilityeffectlist != null)
		{
			Array.Sort(abilityeffectlist, this);
		}

		// 条件情報テーブルのソート.
		if (battleconditionlist != null)
		{
			Array.Sort(battleconditionlist, this);
		}

		// 範囲設定情報テーブルのソート.
		if (rangelist != null)
		{
			Array.Sort(rangelist, this);
		}

		// 特別効果情報テーブルのソート.
		if (battlespecialeffectlist != null)
		{
			Array.Sort(battlespecialeffectlist, this);
		}

		// RuleSet情報テーブルのソート.
		if (battlerulesetlist != null)
		{
			Array.Sort(battlerulesetlist, this);
		}

		// Rule情報テーブルのソート.
		if (battlerulelist != null)
		{
			Array.Sort(battlerulelist, this);
		}
		
		// シーン開始時の演出情報テーブルのソート.
		if (battleregulationlist != null)
		{
			Array.Sort(battleregulationlist, this);
		}
	}
}

/// <summary>
/// 技能情報の個々のデータの実装
/// </summary>
public class abilityParameter_
{
	public int ability_id;			//!< 技能ID.
	public string name;				//!< 技能名.
	public string text;				//!< 技能説明.
	public int[] ability_effect;	//!< 技能効果へのリンク.
	public int active_condition;	//!< 発動条件へのリンク.
	public int receiver_condition;	//!< 効果対象条件へのリンク.
	public AbilityScopeType scope;	//!< 効果範囲.
	public AbilityType icon_type_id;//!< 技能アイコンへのリンク.
	public int ability_tag;			//!< 技能のタグへのリンク.
	public int ability_tag_cc;		//!< 技能のタグ（クライアント計算用）へのリンク.
	public int ability_group;		//!< グループ.
	public int rarity;				// レアリティ.

	public abilityParameter_()
	{
	}

	/// <summary>
	/// Fills an already created abilityParameter from this row. ability_effect is always replaced
	/// by a new five-slot array filled from index 0 with unfilled slots left 0, e.g. {12, 34}
	/// becomes {12, 34, 0, 0, 0}; a null source gives five zeros.
	/// </summary>
	public void ToObject(abilityParameter obj)
	{
		obj.ability_id = ability_id;
		obj.name = name;
		obj.text = text;
		obj.ability_effect = new int[5];
		if(ability_effect != null)
		{
			for (int i = 0; i < ability_effect.Length; i++)
			{
				obj.ability_effect[i] = ability_effect[i];
			}
		}
		obj.active_condition = active_condition;
		obj.receiver_condition = receiver_condition;
		obj.scope = scope;
		obj.icon_type_id = icon_type_id;
		obj.ability_group = ability_group;
		obj.rarity = rarity;
		obj.ability_tag = ability_tag;
		obj.ability_tag_cc = ability_tag_cc;
	}
}

/// <summary>
/// 技能効果情報の個々のデータの実装
/// </summary>
public class abilityEffectParameter_
{
	public int ability_effect_id;					//!< 技能効果へのリンク.
	public string name;								//!< 技能効果名.
	public AbilitySkillType ability_effect_type;	//!< 技能効果種別へのリンク.
	public float[] param_f;							//!< 効果value（float型）.
	public int[] param_i;							//!< 効果value（int型）.
	public float param_x;							//!< 効果時間.
	public int attack_flag;							//!< 攻撃有効無効.
	public int guard_flag;							//!< 防御有効無効.
	public int target;								//!< 味方効果（1）／敵効果（0）.
	public float push_power;						//!< 弾かれた時の力.
	public float cool_time;							//!< クールタイム.
	public float[] motion_time;						//!< モーション時間.
	public float cancel_time;						//!< モーションのキャンセルタイム.
	public int range;								//!< 効果範囲設定.
	public int motion;								//!< モーション.
	public int attack_down;							//!< 攻撃力が下がっている時の攻撃力無効計算.
	public int guard_down;							//!< 防御力が下がっている時の防御力無効計算.
	public AbilityFirstTarget target_scope;			//!< ターゲット範囲.

	public abilityEffectParameter_()
	{
	}

	public void ToObject(abilityEffectParameter obj)
	{
		obj.ability_effect_id         = this.ability_effect_id;
		obj.ability_effect_type = this.ability_effect_type;
		obj.name                      = this.name;
		// Fixed sizes: param_f gets 8 slots, param_i 4 and motion_time 2, each zero-padded from
		// the source the same way, so the target never shares these arrays with the row.
		obj.param_f             = new float[8];
		if(param_f!=null)
		{
			for (int i = 0; i < param_f.Length; i++)
			{
				obj.param_f[i] = param_f[i];
			}
		}
		obj.param_i             = new int[4];
		if(param_i!=null)
		{
			for (int i = 0; i < param_i.Length; i++)
			{
				obj.param_i[i] = param_i[i];
			}
		}
		obj.param_x                   = this.param_x;
		obj.attack_flag               = this.attack_flag;
		obj.guard_flag                = this.guard_flag;
		obj.target                    = this.target;
		obj.motion_time         = new float[2];
		if(motion_time!=null)
		{
			for (int i = 0; i < motion_time.Length; i++)
			{
				obj.motion_time[i] = motion_time[i];
			}
		}
		obj.push_power                = this.push_power;
		obj.cool_time                 = this.cool_time;
		obj.cancel_time               = this.cancel_time;
		obj.range                     = this.range;
		obj.motion                    = this.motion;
		obj.attack_down = this.attack_down;
		obj.guard_down = this.guard_down;
		obj.target_scope = this.target_scope;
	}
}

/// <summary>
/// 技能のタグ情報の個々のデータの実装
/// </summary>
public class abilityTagParameter_
{
	public int ability_tag_id;	//!< 技能のタグへのリンク ID.
	public int flag;			//!< 参照フラグ.
	public string name;			//!< ラベル.
	public string text;			//!< 説明.

	public abilityTagParameter_()
	{
	}

	public void ToObject(abilityTagParameter obj)
	{
		// Plain field copy; name and text strings are shared with the row.
		obj.ability_tag_id		= this.ability_tag_id;
		obj.flag				= this.flag;
		obj.name				= this.name;
		obj.text				= this.text;
	}
}

/// <summary>
/// 技能のタグ（クライアント計算用）情報の個々のデータの実装
/// </summary>
public class abilityTagCCParameter_
{
	public int ability_tag_cc_id;	//!< スキルのタグへのリンク ID.
	public int flag;				//!< 参照フラグ.
	public string name;				//!< ラベル.
	public string text;				//!< 説明.

	public abilityTagCCParameter_()
	{
	}

	public void ToObject(abilityTagCCParameter obj)
	{
		obj.ability_tag_cc_id	= this.ability_tag_cc_id;
		obj.flag				= this.flag;
		obj.name				= this.name;
		obj.text				= this.text;
	}
}

/// <summary>
/// 特別効果情報の個々のデータの実装
/// </summary>
public class battleSpecialEffect_
{
	public int id;									//!< ID.
	public string name;								//!< 特別効果名.
	public DispTDEventInfo.EventType event_type;	//!< イベント種別 ( ユニット or ギミック ).
	public int event_id;							//!< イベントID ( ユニットIDorギミックID ).
	public int cid;									//!< カードID.
	public int ability_id;							//!< スキルID.
	public float atk_rate;							//!< 攻撃力倍率.
	public float hp_rate;							//!< 体力倍率.
	public string text;								//!< スキル説明.
	public int rarity;								//!< 特上度.
	public int hero_priority;						//!< 有効になるヒーロー優先度.
	public int event_priority;						//!< 有効になるイベント優先度.
	public System.Int64 start;						//!< 有効日開始.
	public System.Int64 end;						//!< 有効日終了.

	public battleSpecialEffect_()
	{
	}

	public void ToObject(battleSpecialEffect obj)
	{
		// Plain field copy, including the start and end window that the time-based lookups read.
		obj.id				= this.id;
		obj.name			= this.name;
		obj.event_type		= this.event_type;
		obj.event_id		= this.event_id;
		obj.cid				= this.cid;
		obj.ability_id		= this.ability_id;
		obj.atk_rate		= this.atk_rate;
		obj.hp_rate			= this.hp_rate;
		obj.text			= this.text;
		obj.rarity			= this.rarity;
		obj.hero_priority	= this.hero_priority;
		obj.event_priority	= this.event_priority;
		obj.start			= this.start;
		obj.end				= this.end;
	}
}

/// <summary>
/// スキルデータベース.
/// </summary>
public class daAbility_
{
	public abilityParameter_[] abilitylist;						//!< 技能情報.
	public abilityEffectParameter_[] abilityeffectlist;			//!< 技能効果情報.
	public abilityTagParameter_[] abilitytaglist;				//!< 技能のタグ情報.
	public abilityTagCCParameter_[] abilitytagcclist;			//!< 技能のタグ（クライアント計算用）情報.
	public battleCondition[] battleconditionlist;				//!< 条件情報.
	public battleConditionScope[] battleconditionscopelist;		//!< 条件情報（多対多）.
	public skillRange[] rangelist;								//!< 範囲設定情報.
	public battleSpecialEffect_[] battlespecialeffectlist;		//!< 特別効果情報.
	public battleRuleSet[] battlerulesetlist;					//!< RuleSet情報.
	public battleRule[] battlerulelist;							//!< Rule情報.
	public battleRegulation[] battleregulationlist;				//!< シーン開始時の演出情報.

	public daAbility_()
	{
	}

	/// <summary>
	/// Converts these loaded tables into obj's typed tables; the five tables with row types get new
	/// arrays of new objects, each filled by its row's ToObject.
	/// </summary>
	public void ToObject(daAbility obj)
	{
		// A null or empty source table leaves obj's field as it was rather than setting it to null
		// or empty, so a reused daAbility keeps its old table in that case; call clear first to
		// start empty.
		if(abilitylist != null && abilitylist.Length > 0)
		{
			obj.abilitylist = new abilityParameter[abilitylist.Length];
			for(int i = 0; i < abilitylist.Length; i++)
			{
				obj.abilitylist[i] = new abilityParameter();
				abilitylist[i].ToObject(obj.abilitylist[i]);
			}
		}
		if(abilityeffectlist != null && abilityeffectlist.Length > 0)
		{
			obj.abilityeffectlist = new abilityEffectParameter[abilityeffectlist.Length];
			for(int i = 0; i < abilityeffectlist.Length; i++)
			{
				obj.abilityeffectlist[i] = new abilityEffectParameter();
				abilityeffectlist[i].ToObject(obj.abilityeffectlist[i]);
			}
		}
		if(abilitytaglist != null && abilitytaglist.Length > 0)
		{
			obj.abilitytaglist = new abilityTagParameter[abilitytaglist.Length];
			for(int i = 0; i < abilitytaglist.Length; i++)
			{
				obj.abilitytaglist[i] = new abilityTagParameter();
				abilitytaglist[i].ToObject(obj.abilitytaglist[i]);
			}
		}
		if(abilitytagcclist != null && abilitytagcclist.Length > 0)
		{
			obj.abilitytagcclist = new abilityTagCCParameter[abilitytagcclist.Length];
			for(int i = 0; i < abilitytagcclist.Length; i++)
			{
				obj.abilitytagcclist[i] = new abilityTagCCParameter();
				abilitytagcclist[i].ToObject(obj.abilitytagcclist[i]);
			}
		}
		if(battlespecialeffectlist != null && battlespecialeffectlist.Length > 0)
		{
			obj.battlespecialeffectlist = new battleSpecialEffect[battlespecialeffectlist.Length];
			for(int i = 0; i < battlespecialeffectlist.Length; i++)
			{
				obj.battlespecialeffectlist[i] = new battleSpecialEffect();
				battlespecialeffectlist[i].ToObject(obj.battlespecialeffectlist[i]);
			}
		}

		// These tables already have their final element type, so the same arrays are handed over;
		// obj and this object then share them, and SortList on obj reorders them here too.
		if(battleconditionlist != null && battleconditionlist.Length > 0)				{ obj.battleconditionlist = battleconditionlist; }
		if(battleconditionscopelist != null && battleconditionscopelist.Length > 0)		{ obj.battleconditionscopelist = battleconditionscopelist; }
		if(rangelist != null && rangelist.Length > 0)									{ obj.rangelist = rangelist; }
		if(battlerulesetlist != null && battlerulesetlist.Length > 0)					{ obj.battlerulesetlist = battlerulesetlist; }
		if(battlerulelist != null && battlerulelist.Length > 0)							{ obj.battlerulelist = battlerulelist; }
		// Nothing here sorts; SortList must run on obj before any BinarySearch-based lookup.
		if(battleregulationlist != null && battleregulationlist.Length > 0)				{ obj.battleregulationlist = battleregulationlist; }
	}
}
