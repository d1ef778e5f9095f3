/*
 * Provides sort labels and filter checks for a weapon list. A filter is one int bit mask in which
 * bit n stands for FilterType value n. Each Check method scans only its own category's bit range.
 * It returns true when a set bit matches, or when no bit of that category is set, so an empty
 * category passes everything. CheckFilterWeaponType resolves each bit through CheckWeaponTypeMatch
 * to an id looked up in DataManager.weapon.
 */
using UnityEngine;

/// <summary>
/// 武器リスト用のユーティリティクラス(ソート等)
/// </summary>

public static class WeaponUtil
{
	/// <summary>
	/// Each *_Max equals the next category's first member, so rarity occupies 4–8, age 9–15 and
	/// weapon 16–21. A case naming Rarity_Max or Age_Max therefore matches Age_Gunyuu (9) or
	/// Weapon_Sword (16).
	/// </summary>
	public enum FilterType
	{
		None = 0,
		Type_Attack = 1,
		Type_Speed,
		Type_Shot,
		Type_Max,
		Rarity_01 = Type_Max,
		Rarity_02,
		Rarity_03,
		Rarity_04,
		Rarity_05,
		Rarity_Max,
		Age_Gunyuu = Rarity_Max,
		Age_Sengoku,
		Age_Rome,
		Age_ThreeKingdoms,
		Age_HundredYearsWar,
		Age_SpringAutumn,
		Age_Bakumatsu,
		Age_Max,
		Weapon_Sword = Age_Max,
		Weapon_Axe,
		Weapon_Lance,
		Weapon_Sickle,
		Weapon_Bow,
		Weapon_Rifle,
		Weapon_Max,
		Max = Weapon_Max,
	}

	public enum SortType
	{
		GetOrder_Asc = 0,
		GetOrder_Desc,
		Rarity_Asc,
		Rarity_Desc,
		Atk_Asc,
		Atk_Desc,
		Name_Asc,
		Name_Desc,
		Num_Asc,
		Num_Desc,
		Max,
	}

	public static readonly string[] _sortTypeTxt = {
		"入手順",
		"入手順",
		"レア順",
		"レア順",
		"ATK順",
		"ATK順",
		"五十音順",
		"五十音順",
		"所持数順",
		"所持数順",
	};
	/// <summary>
	/// Returns an empty string for Max (10) or any larger value. Each Asc and Desc pair shares one
	/// label.
	/// </summary>
	public static string GetSortTypeString(SortType type)
	{
		if ((int)type < _sortTypeTxt.Length)
		{
			return _sortTypeTxt[(int)type];
		}
		return string.Empty;
	}

	/// <summary>
	/// With filterFlag (1&lt;&lt;16)|(1&lt;&lt;20), Sword maps to id 10 and Bow to id 30, and the
	/// result is true if weaponType is listed under either. With no bit set in 16–21, the result is
	/// true.
	/// </summary>
	public static bool CheckFilterWeaponType(int filterFlag, WeaponType weaponType)
	{
		bool ret = false;
		bool filter = false;

		// WEPフィルターのチェック
		for (int i = (int)FilterType.Weapon_Sword; i < (int)FilterType.Weapon_Max; ++i)
		{
			if ((filterFlag & (0x01 << i)) != 0)
			{
				filter = true;
				if (CheckWeaponTypeMatch(weaponType, (FilterType)i))
				{
					ret = true;
				}
			}
		}

		return ret || !filter;
	}

	/// <summary>
	/// Maps the filter to an equip-type id; a filter not listed keeps id 0. WeaponType.ALL matches
	/// whenever that id is found, and any other type must appear in the id's type_list.
	/// </summary>
	public static bool CheckWeaponTypeMatch(WeaponType type, FilterType filter)
	{
		bool match = false;

		// グレードか武器ごとのチェック
		int id = 0;
		switch (filter)
		{
			case FilterType.Age_Max:
				id = 10;
				break;
			case FilterType.Weapon_Axe:
				id = 11;
				break;
			case FilterType.Weapon_Lance:
				id = 20;
				break;
			case FilterType.Weapon_Sickle:
				id = 21;
				break;
			case FilterType.Weapon_Bow:
				id = 30;
				break;
			case FilterType.Weapon_Rifle:
				id = 31;
				break;
		}

		weaponEquipParameter param = DataManager.weapon.getEquipType(id);
		if (param != null)
		{
			if (type == WeaponType.ALL)
			{
				match = true;
			}
			else
			{
				foreach (var weapon in param.type_list)
				{
					if (weapon == (int)type)
					{
						match = true;
						break;
					}
				}
			}
		}

		return match;
	}

	/// <summary>
	/// Bit i matches a rarity of i - 4, so Rarity_01 (bit 4) matches 0. A filterFlag of 1&lt;&lt;6
	/// passes only rarity 2.
	/// </summary>
	public static bool CheckFilterWeaponRarity(int filterFlag, int rarity)
	{
		bool ret = false;
		bool filter = false;
		// レアリティフィルターのチェック
		for (int i = (int)FilterType.Rarity_01; i < (int)FilterType.Rarity_Max; ++i)
		{
			if ((filterFlag & (0x01 << i)) != 0)
			{
				filter = true;
				switch ((FilterType)i)
				{
					case FilterType.Rarity_01:
					case FilterType.Rarity_02:
					case FilterType.Rarity_03:
					case FilterType.Rarity_04:
					case FilterType.Rarity_05:
						if (rarity == i - (int)FilterType.Rarity_01)
						{
							ret = true;
						}
						break;
				}
			}
		}

		return ret || !filter;
	}

	/// <summary>
	/// Bit i matches an age of i + 1: bit 9 matches 10, bit 12 matches 13 and bit 15 matches 16.
	/// </summary>
	public static bool CheckFilterWeaponAge(int filterFlag, int age)
	{
		bool ret = false;
		bool filter = false;

		// グレードフィルターのチェック
		for (int i = (int)FilterType.Age_Gunyuu; i < (int)FilterType.Age_Max; ++i)
		{
			if ((filterFlag & (0x01 << i)) != 0)
			{
				filter = true;
				switch ((FilterType)i)
				{
					case FilterType.Age_Sengoku:
						if (age == 11)
						{
							ret = true;
						}
						break;
					case FilterType.Age_Rome:
						if (age == 12)
						{
							ret = true;
						}
						break;
					case FilterType.Age_ThreeKingdoms:
						if (age == 13)
						{
							ret = true;
						}
						break;
					case FilterType.Rarity_Max:	// 降臨はこの判定に
						if (age == 10)
						{
							ret = true;
						}
						break;
					case FilterType.Age_HundredYearsWar:
						if (age == 14)
						{
							ret = true;
						}
						break;
					case FilterType.Age_SpringAutumn:
						if (age == 15)
						{
							ret = true;
						}
						break;
					case FilterType.Age_Bakumatsu:
						if (age == 16)
						{
							ret = true;
						}
						break;
				}
			}
		}

		return ret || !filter;
	}
}
