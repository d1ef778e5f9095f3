/*
 * Builds and holds the list of hero bond quests shown on the bond quest screen, together with a
 * filtered and sorted view of it. Refresh rebuilds the full list from the current character quests
 * and resets the view to that full list. Sort rebuilds the view from the full list each time,
 * keeping only entries that pass both the rarity and age checks, then orders it. Sort and
 * GetSortedList return the same list instance, so callers see it change on every later Sort or
 * Refresh.
 */
using System.Collections.Generic;

public class DispTDBondQuestCache
{
	public DispTDBondQuestCache()
	{
		Refresh();
	}

	/// <summary>
	/// Count of every bond quest found by the last Refresh, before filtering.
	/// </summary>
	public int _bondQuestTotal { get { return _origList.Count; } }
	/// <summary>
	/// Count after the last filter, so it is only meaningful once Sort has run after Refresh.
	/// </summary>
	public int _filteredBondQuestTotal { get { return _sortList.Count; } }
	
	/// <summary>
	/// Only quests of type HeroChara whose owner hero is found are kept; others are skipped
	/// silently. Progress is the quest's current step, and the maximum is the chapter count from
	/// its digest.
	/// </summary>
	public void Refresh()
	{
		daHero heroDataArray = DataManager.hero;
		daQuest questData = DataManager.quest;
		List<QuestCurrent> questList = questData._charaQuestList;
		_origList.Clear();
		for (int i = 0; i < questList.Count; ++i)
		{
			QuestCurrent current = questList[i];
			if(current.type != QuestType.HeroChara)	continue;
			int ownerCID = questData.GetQuestOwnerID(current.id);
			heroCharaParameter param = heroDataArray.get(ownerCID);
			if(param == null)	continue;
			DispTDBondQuestInfo info = new DispTDBondQuestInfo();
			info._qid = current.id;
			info._heroParam = param;
			info._curProgress = current.stepNow;
			QuestDigest digest = questData.findDigest(current.id);
			info._maxProgress = digest.chapter_cnt;
			_origList.Add(info);
		}
		// Copies the full list into the view unfiltered and unsorted, so GetSortedList shows every
		// quest until Sort is called.
		_sortList.Clear();
		for (int i = 0; i < _origList.Count; i++) { _sortList.Add(_origList[i]); }
	}

	public List<DispTDBondQuestInfo> Sort(int sortType, int[] filterFlag)
	{
		// The view is cleared and refilled from _origList, so earlier filters never stack.
		_sortList.Clear();
		ApplyFilter(filterFlag, _sortList);
		// The int is cast to the party sort enum; values other than the four handled cases leave
		// the filtered list in _origList order.
		ApplySort((PartyManager.SortType)sortType, _sortList);
		return _sortList;
	}

	public List<DispTDBondQuestInfo> GetSortedList() { return _sortList; }

	private void ApplyFilter(int[] filterFlag, List<DispTDBondQuestInfo> list)
	{
		bool rarityCheck = false;
		bool ageCheck = false;

		for (int i = 0; i < _origList.Count; ++i)
		{
			DispTDBondQuestInfo info = _origList[i];
			// An entry is kept only when both the rarity check and the age check pass for its
			// hero.
			rarityCheck = GlobalUtil.CheckRarity(filterFlag,info._heroParam);
			ageCheck = GlobalUtil.CheckAge(filterFlag, info._heroParam);

			if(rarityCheck && ageCheck)
			{
				list.Add(info);
			}
		}
	}

	private void ApplySort(PartyManager.SortType sort, List<DispTDBondQuestInfo> list)
	{
		if (list != null)
		{
			switch (sort)
			{
			case PartyManager.SortType.Rarity_Asc:
				list.Sort(this.CompareRarityAsc);
				break;
			case PartyManager.SortType.Rarity_Desc:
				list.Sort(this.CompareRarityDesc);
				break;
			case PartyManager.SortType.Name_Asc:
				list.Sort(this.CompareAlphabetAsc);
				break;
			case PartyManager.SortType.Name_Desc:
				list.Sort(this.CompareAlphabetDesc);
				break;
			}
		}
	}

	/// <summary>
	/// Sorts by rarity, lowest first; equal rarity falls back to name ascending, then cid.
	/// </summary>
	private int CompareRarityAsc(DispTDBondQuestInfo a, DispTDBondQuestInfo b)
	{
		int rarityA = a._heroParam.rarity;
		int rarityB = b._heroParam.rarity;

		if(rarityA != rarityB)
			return rarityA.CompareTo(rarityB);
		return CompareAlphabetAsc(a, b);
	}
	/// <summary>
	/// Highest rarity first, e.g. rarities 3 and 5 give 5 then 3; ties still use name ascending,
	/// not descending.
	/// </summary>
	private int CompareRarityDesc(DispTDBondQuestInfo a, DispTDBondQuestInfo b)
	{	
		int rarityA = a._heroParam.rarity;
		int rarityB = b._heroParam.rarity;
		
		if(rarityA != rarityB)
			return rarityB.CompareTo(rarityA);
		return CompareAlphabetAsc(a, b);
	}
	/// <summary>
	/// Sorts by kana name; equal names are ordered by cid descending, e.g. cids 10 and 20 give 20
	/// first because b's cid is compared to a's.
	/// </summary>
	private int CompareAlphabetAsc(DispTDBondQuestInfo a, DispTDBondQuestInfo b)
	{
		string nameA = a._heroParam.name_kana;
		string nameB = b._heroParam.name_kana;

		if(nameA != nameB)
			return nameA.CompareTo(nameB);
		
		int idA = a._heroParam.cid;
		return b._heroParam.cid.CompareTo(idA);
	}
	/// <summary>
	/// Name descending; the equal-name tiebreak is the same cid-descending rule as the ascending
	/// comparer.
	/// </summary>
	private int CompareAlphabetDesc(DispTDBondQuestInfo a, DispTDBondQuestInfo b)
	{
		string nameA = a._heroParam.name_kana;
		string nameB = b._heroParam.name_kana;
		
		if(nameA != nameB)
			return nameB.CompareTo(nameA);
		
		int idA = a._heroParam.cid;
		return b._heroParam.cid.CompareTo(idA);
	}

	/// <summary>
	/// Full list rebuilt by Refresh; _sortList holds filtered views of these same info objects.
	/// </summary>
	private List<DispTDBondQuestInfo> _origList = new List<DispTDBondQuestInfo>();
	private List<DispTDBondQuestInfo> _sortList = new List<DispTDBondQuestInfo>();
}
