/*
 * Weapon master tables held as plain arrays, with lookups over them. weaponlist is sorted by id,
 * using daWeapon itself as the comparer, and get binary-searches it, so SortList must run after
 * each load and before get is used. Every other table is scanned in order by Find, which returns
 * null for a null table or when nothing matches. clear drops all six tables, after which every
 * lookup returns null.
 */
using System.Collections.Generic;

//--------------------------------------------------
// 武器パラメータ.
//--------------------------------------------------
public class weaponParameter
{
	/// <summary>
	/// id is the key that SortList sorts by and get searches by. With duplicate ids, get may return
	/// any one of them.
	/// </summary>
	public int id;
	public string name;
	public string name_kana;
	public string profile;
	public WeaponType type;
	public WeaponRank rarity;
	public int hp;
	public int ap;
	public int location;			// 時代
	public int fixed_ability;		// 固定アビリティID
	public int ability_table_id;	// 抽選アビリティ表のID
}

//--------------------------------------------------
// 武器種ごとの攻撃間隔・射程.
//--------------------------------------------------
public class weaponTypeParameter
{
	public WeaponType type;
	public AttackSpeedLevel interval_time;
	public AttackRangeLevel range_level;
}

//--------------------------------------------------
// 製作・再製作に要る素材.
//--------------------------------------------------
public class NeedMaterial
{
	public int id;		// 素材ID
	public int num;		// 必要数
}

//--------------------------------------------------
// 武器製作レシピ.
//--------------------------------------------------
public class weaponRecipeParameter
{
	public int id;
	public int wid;					// できる武器
	public int cost;				// 所持金
	/// <summary>
	/// Each entry pairs a material id with the count needed.
	/// </summary>
	public NeedMaterial[] material_ary;
}

//--------------------------------------------------
// 武器の再製作(アビリティ変更). 武器IDで引く.
//--------------------------------------------------
public class weaponRecycleParameter
{
	public int wid;
	public int cost;
	public NeedMaterial[] material_ary;
}

//--------------------------------------------------
// 装備できる武器種の組.
//--------------------------------------------------
public class weaponEquipParameter
{
	public int id;
	/// <summary>
	/// The entries are WeaponType values stored as ints.
	/// </summary>
	public int[] type_list;			// WeaponTypeの値
}

//--------------------------------------------------
// 抽選されるアビリティの表.
//--------------------------------------------------
public class weaponLotteryAbility
{
	public int id;
	public int[] ability_ary;
}

/// <summary>
/// 武器マスター。
/// Filled from the "weaponlist" master response by field name. weaponlist is ordered by id in
/// SortList, so get can binary search it.
/// </summary>
public class daWeapon : IComparer<weaponParameter>
{
	public weaponParameter[] weaponlist;
	public weaponTypeParameter[] typelist;
	public weaponRecipeParameter[] recipelist;
	public weaponRecycleParameter[] recyclelist;
	public weaponEquipParameter[] equiplist;
	public weaponLotteryAbility[] lotterylist;

	int IComparer<weaponParameter>.Compare(weaponParameter x, weaponParameter y)
	{
		// CompareTo orders ascending without the overflow that subtraction could hit near the int
		// limits. For example, ids 3, 1, 2 sort to 1, 2, 3.
		return x.id.CompareTo(y.id);
	}

	public void clear()
	{
		weaponlist = null;
		typelist = null;
		recipelist = null;
		recyclelist = null;
		equiplist = null;
		lotterylist = null;
	}

	public void SortList()
	{
		// A null weaponlist is left as it is, and get then returns null.
		if (weaponlist != null) System.Array.Sort(weaponlist, this);
	}

	public weaponParameter get(int id)
	{
		if (weaponlist == null)
		{
			return null;
		}
		// The probe carries only the id, because the comparer reads nothing else.
		weaponParameter key = new weaponParameter();
		key.id = id;
		// BinarySearch returns a negative number when the id is absent, which becomes null here.
		// On an unsorted list the result is unreliable.
		int i = System.Array.BinarySearch(weaponlist, key, this);
		return (i >= 0) ? weaponlist[i] : null;
	}

	public weaponTypeParameter getType(WeaponType type)
	{
		// The scan is linear and returns the first match, so with duplicate types the earlier
		// entry wins.
		return Find(typelist, p => p.type == type);
	}

	public weaponRecipeParameter getRecipe(int id)
	{
		return Find(recipelist, p => p.id == id);
	}

	public weaponRecycleParameter getRecycle(int wid)
	{
		return Find(recyclelist, p => p.wid == wid);
	}

	public weaponEquipParameter getEquipType(int id)
	{
		return Find(equiplist, p => p.id == id);
	}

	public weaponLotteryAbility getLotteryAbility(int id)
	{
		return Find(lotterylist, p => p.id == id);
	}

	private static T Find<T>(T[] list, System.Predicate<T> match) where T : class
	{
		// Null entries are skipped before match runs, so predicates can read their argument's
		// fields directly.
		return (list == null) ? null : System.Array.Find(list, p => p != null && match(p));
	}
}
