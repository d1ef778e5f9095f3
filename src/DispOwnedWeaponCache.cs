/// <summary>
/// Builds a display list of every non-null weapon definition, each flagged with whether the player
/// owns it, and then produces a filtered and ordered view of that list. Refresh fills the master
/// list and copies it into the view list. Sort rebuilds the view list from the master list through
/// the filter, then orders it. Both lists are reused, so GetSortedList and Sort return the same
/// list instance, and any caller holding it sees later changes. Calling Sort before any Refresh
/// yields an empty list.
/// </summary>
public class DispOwnedWeaponCache
{
	/// <summary>
	/// Only Refresh rebuilds this list, and nothing reorders it, so each Sort starts from
	/// definition order.
	/// </summary>
	private System.Collections.Generic.List<DispOwnedWeapon> _origList = new System.Collections.Generic.List<DispOwnedWeapon>();

	private System.Collections.Generic.List<DispOwnedWeapon> _sortList = new System.Collections.Generic.List<DispOwnedWeapon>();

	public enum SortType
	{
		Alphabet = 0,
		Rarity   = 1,
	}

	public enum FilterType
	{
		All = 0,
	}

	public System.Collections.Generic.List<DispOwnedWeapon> GetSortedList()
	{
		return _sortList;
	}

	public void Refresh()
	{
		weaponParameter[] ary = DataManager.weapon.weaponlist;
		PlayerInfo playerInfo = DataManager.user.player;
		_origList.Clear();

		for (int i = 0; i < ary.Length; i++)
		{
			weaponParameter prm = ary[i];
			if (prm == null)
			{
				continue;
			}

			DispOwnedWeapon di;
			di = new DispOwnedWeapon();
			int wid = prm.id;
			di._wid = wid;
			di.param = prm;
			// Ownership is judged only by whether owned data exists for this id.
			OwnedWeaponData ownedWeapon = playerInfo.GetOwnedWeaponData(wid);
			di._owned = (ownedWeapon != null);

			_origList.Add(di);
		}

		_sortList.Clear();
		_sortList.AddRange(_origList);
	}

	public System.Collections.Generic.List<DispOwnedWeapon> Sort(int sortType, int filterFlag)
	{
		_sortList.Clear();
		ApplyFilter(filterFlag, _sortList);
		// A sort value that matches none of the four cases leaves the filtered list in master
		// order.
		ApplySort((WeaponUtil.SortType)sortType, _sortList);
		return _sortList;
	}

	private void ApplyFilter(int filterFlag, System.Collections.Generic.List<DispOwnedWeapon> list)
	{
		bool rarOk = false;
		bool typOk = false;
		for (int i = 0; i < _origList.Count; i++)
		{
			DispOwnedWeapon disp = _origList[i];
			weaponParameter prm = disp.param;
			rarOk = WeaponUtil.CheckFilterWeaponRarity(filterFlag, (int)prm.rarity);
			typOk = WeaponUtil.CheckFilterWeaponType(filterFlag, prm.type);
			if (rarOk && typOk)
			{
				list.Add(disp);
			}
		}
	}

	private void ApplySort(WeaponUtil.SortType sort, System.Collections.Generic.List<DispOwnedWeapon> list)
	{
		if (list != null)
		{
			switch (sort)
			{
				case WeaponUtil.SortType.Name_Asc:
				{
					list.Sort(SortFuncAlphabetAsc);
				}
				break;

				case WeaponUtil.SortType.Name_Desc:
				{
					list.Sort(SortFuncAlphabetDesc);
				}
				break;

				case WeaponUtil.SortType.Rarity_Asc:
				{
					list.Sort(SortFuncRarityAsc);
				}
				break;

				case WeaponUtil.SortType.Rarity_Desc:
				{
					list.Sort(SortFuncRarityDesc);
				}
				break;
			}
		}
	}

	private static int SortFuncAlphabetAsc(DispOwnedWeapon a, DispOwnedWeapon b) 
	{
		weaponParameter paramA = a.param;
		weaponParameter paramB = b.param;
		if (paramA == null || paramB == null)
		{
			return 0;
		}

		// Orders by the weapon type value. Equal types may end up in any relative order, because
		// List.Sort is not stable.
		return paramA.type.CompareTo(paramB.type);
	}

	private static int SortFuncAlphabetDesc(DispOwnedWeapon a, DispOwnedWeapon b)
	{
		return -SortFuncAlphabetAsc(a,b);
	}

	private static int SortFuncRarityAsc(DispOwnedWeapon a, DispOwnedWeapon b)
	{
		weaponParameter paramA = a.param;
		weaponParameter paramB = b.param;
		if (paramA == null || paramB == null)
		{
			return 0;
		}

		return paramA.rarity.CompareTo(paramB.rarity);
	}

	private static int SortFuncRarityDesc(DispOwnedWeapon a, DispOwnedWeapon b)
	{
		return -SortFuncRarityAsc(a,b);
	}
}
