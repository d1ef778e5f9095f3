/*
 * Holds nine great-battle master-data tables as arrays and answers id lookups over them. Once the
 * arrays are filled, SortList must run. It sorts each non-null array in ascending order of its own
 * id, using this object as the comparer. The single-table getters then binary-search with a probe
 * object that carries only the id, so an unsorted array can make them miss. GetCorrectionData,
 * GetDifficultyInfo and GetStirUpInfo first find a parent record by id and then scan a nested list
 * linearly. clear drops every array, after which the null-checked getters return null.
 */
using static GreatBattle.MasterData;
using System;
using System.Collections.Generic;

/// <summary>
/// Each IComparer is implemented explicitly, so one instance can be passed as the comparer to
/// Array.Sort and Array.BinarySearch for all nine arrays. The generic overloads pick the matching
/// interface from the array's element type.
/// </summary>
public class daGreatBattle : IComparer<Setting>, IComparer<Route>, IComparer<Shimatora>, IComparer<Event>,
	IComparer<Correction>, IComparer<EventInfoList>, IComparer<Dice>, IComparer<Item>,
	IComparer<TokenReward>
{
	#region member
	// GREAT_BATTLE_SETTING
	public Setting[] greatbattleSetting;
	public Route[] greatbattleRoute;
	public Shimatora[] greatbattleShimatora;
	public Event[] greatbattleEvent;
	public Correction[] greatbattleCorrection;
	public EventInfoList[] greatbattleEventList;
	public Dice[] greatbattleDice;
	/// <summary>
	/// Sorted by id for GetItem, but GetTokenRewardFromGreatBattleId scans it linearly by
	/// greatbattle_id and type.
	/// </summary>
	public Item[] greatbattleItem;
	/// <summary>
	/// Keyed by token_id; GetTokenRewardFromGreatBattleId reaches it through an Item's id.
	/// </summary>
	public TokenReward[] greatbattleTokenReward;
	#endregion member

	#region Compare

	/// <summary>
	/// Each comparer orders ascending by one integer field and reads nothing else, which is why
	/// lookups can use a probe with only that field set. Equal ids compare as 0, so duplicates end
	/// up adjacent in no fixed order.
	/// </summary>
	int IComparer<Setting>.Compare(Setting x, Setting y)
	{
		return x.greatbattle_id.CompareTo(y.greatbattle_id);
	}

	int IComparer<Route>.Compare(Route x, Route y)
	{
		return x.route_id.CompareTo(y.route_id);
	}

	int IComparer<Shimatora>.Compare(Shimatora x, Shimatora y)
	{
		return x.shimatora_id.CompareTo(y.shimatora_id);
	}

	int IComparer<Event>.Compare(Event x, Event y)
	{
		return x.event_id.CompareTo(y.event_id);
	}

	int IComparer<Correction>.Compare(Correction x, Correction y)
	{
		return x.correction_id.CompareTo(y.correction_id);
	}

	int IComparer<EventInfoList>.Compare(EventInfoList x, EventInfoList y)
	{
		return x.event_list_id.CompareTo(y.event_list_id);
	}

	int IComparer<Dice>.Compare(Dice x, Dice y)
	{
		return x.id.CompareTo(y.id);
	}

	int IComparer<Item>.Compare(Item x, Item y)
	{
		return x.id.CompareTo(y.id);
	}

	int IComparer<TokenReward>.Compare(TokenReward x, TokenReward y)
	{
		return x.token_id.CompareTo(y.token_id);
	}

	#endregion Compare

	#region Method
	/// <summary>
	/// Drops every table reference; getters that check their array for null then return null until
	/// new arrays are assigned and sorted.
	/// </summary>
	public void clear()
	{
		greatbattleSetting = null;
		greatbattleRoute = null;
		greatbattleShimatora = null;
		greatbattleEvent = null;
		greatbattleEventList = null;
		greatbattleCorrection = null;
		greatbattleDice = null;
		greatbattleItem = null;
		greatbattleTokenReward = null;
	}

	/// <summary>
	/// Sorts each table in place and must run before any lookup, because Array.BinarySearch assumes
	/// ascending order under this same comparer. Null tables are skipped, so a partly loaded set
	/// can still be sorted.
	/// </summary>
	public void SortList()
	{
		if (greatbattleSetting != null)
		{
			Array.Sort(greatbattleSetting, this);
		}
		if (greatbattleRoute != null)
		{
			Array.Sort(greatbattleRoute, this);
		}
		if (greatbattleShimatora != null)
		{
			Array.Sort(greatbattleShimatora, this);
		}
		if (greatbattleEvent != null)
		{
			Array.Sort(greatbattleEvent, this);
		}
		if (greatbattleEventList != null)
		{
			Array.Sort(greatbattleEventList, this);
		}
		if (greatbattleCorrection != null)
		{
			Array.Sort(greatbattleCorrection, this);
		}
		if (greatbattleDice != null)
		{
			Array.Sort(greatbattleDice, this);
		}
		if (greatbattleItem != null)
		{
			Array.Sort(greatbattleItem, this);
		}
		if (greatbattleTokenReward != null)
		{
			Array.Sort(greatbattleTokenReward, this);
		}
	}

	public Setting GetSetting(int greatBattleID)
	{
		if (greatbattleSetting == null)
		{
			return null;
		}
		// The probe record only carries the id into the comparer; its other fields stay at their
		// defaults.
		Setting key = new Setting();
		key.greatbattle_id = greatBattleID;
		// BinarySearch returns a non-negative index on a hit and the negative complement of the
		// insertion point on a miss. For example, searching 7 in ids [3,5,9] returns ~2 = -3, so
		// any negative result maps to null. With duplicate ids, which match comes back is
		// unspecified.
		int index = Array.BinarySearch(greatbattleSetting, key, this);
		if (index >= 0)
		{
			return greatbattleSetting[index];
		}
		return null;
	}

	public Route GetRoute(int routeId)
	{
		if (greatbattleRoute == null)
		{
			return null;
		}
		Route key = new Route();
		key.route_id = routeId;
		int index = Array.BinarySearch(greatbattleRoute, key, this);
		if (index >= 0)
		{
			return greatbattleRoute[index];
		}
		return null;
	}

	public Shimatora GetShimatora(int shimatoraId)
	{
		if (greatbattleShimatora == null)
		{
			return null;
		}
		Shimatora key = new Shimatora();
		key.shimatora_id = shimatoraId;
		int index = Array.BinarySearch(greatbattleShimatora, key, this);
		if (index >= 0)
		{
			return greatbattleShimatora[index];
		}
		return null;
	}

	public Event GetEvent(int eventId)
	{
		if (greatbattleEvent == null)
		{
			return null;
		}
		Event key = new Event();
		key.event_id = eventId;
		int index = Array.BinarySearch(greatbattleEvent, key, this);
		if (index >= 0)
		{
			return greatbattleEvent[index];
		}
		return null;
	}

	public EventInfoList GetEventInfoList(int eventListId)
	{
		if (greatbattleEventList == null)
		{
			return null;
		}
		EventInfoList key = new EventInfoList();
		key.event_list_id = eventListId;
		int index = Array.BinarySearch(greatbattleEventList, key, this);
		if (index >= 0)
		{
			return greatbattleEventList[index];
		}
		return null;
	}

	public Correction GetCorrection(int correctionId)
	{
		if (greatbattleCorrection == null)
		{
			return null;
		}
		Correction key = new Correction();
		key.correction_id = correctionId;
		int index = Array.BinarySearch(greatbattleCorrection, key, this);
		if (index >= 0)
		{
			return greatbattleCorrection[index];
		}
		return null;
	}

	public CorrectionData GetCorrectionData(int correctionId, int lv)
	{
		// This is a two-step lookup: a binary search for the Correction, then a linear scan of its
		// corrections for the first entry whose lv equals the level asked for. A missing record or
		// a missing level yields null.
		Correction c = GetCorrection(correctionId);
		if (c == null)
		{
			return null;
		}
		foreach (CorrectionData data in c.corrections)
		{
			if (data.lv == lv)
			{
				return data;
			}
		}
		return null;
	}

	public Difficulty GetDifficultyInfo(int greatBattleId, int difficulty)
	{
		// Scans the setting's difficulty_list in order and returns the first entry whose
		// difficulty matches, or null when none does.
		Setting s = GetSetting(greatBattleId);
		foreach (var list in s.difficulty_list)
		{
			if (list.difficulty == difficulty)
			{
				return list;
			}
		}
		return null;
	}

	public Setting.MainReward GetMainReward(int greatBattleId, int index)
	{
		// index is used directly as a position in main_reward_list, not as an id.
		var s = GetSetting(greatBattleId);
		return s.main_reward_list[index];
	}

	public Setting.StirUpInfo GetStirUpInfo(int greatBattleId, int battleLv)
	{
		// Array.Find returns the first stir-up entry whose lv equals battleLv, or null when none
		// matches; a missing setting or list also gives null.
		var s = GetSetting(greatBattleId);
		if (s == null || s.stir_up_list == null)
		{
			return null;
		}
		return Array.Find(s.stir_up_list, a => a.lv == battleLv);
	}

	public Dice GetDice(int diceId)
	{
		if (greatbattleDice == null)
		{
			return null;
		}
		Dice key = new Dice();
		key.id = diceId;
		int index = Array.BinarySearch(greatbattleDice, key, this);
		if (index >= 0)
		{
			return greatbattleDice[index];
		}
		return null;
	}

	public Item GetItem(int itemId)
	{
		if (greatbattleItem == null)
		{
			return null;
		}
		Item key = new Item();
		key.id = itemId;
		int index = Array.BinarySearch(greatbattleItem, key, this);
		if (index >= 0)
		{
			return greatbattleItem[index];
		}
		return null;
	}

	public TokenReward GetTokenReward(int token_id)
	{
		if (greatbattleTokenReward == null)
		{
			return null;
		}
		TokenReward key = new TokenReward();
		key.token_id = token_id;
		int index = Array.BinarySearch(greatbattleTokenReward, key, this);
		if (index >= 0)
		{
			return greatbattleTokenReward[index];
		}
		return null;
	}

	public TokenReward GetTokenRewardFromGreatBattleId(int greatBattleId)
	{
		// Items are searched linearly because the array is sorted by id, not by greatbattle_id.
		// The first TokenItem of the battle wins, and its id is then used as the token_id key into
		// the token reward table.
		if (greatbattleItem == null) { return null; }

		var item = Array.Find(greatbattleItem, a => {
			return a.greatbattle_id == greatBattleId && a.type == ItemType.TokenItem;
		});

		if(item == null) { return null; }

		return GetTokenReward(item.id);
	}
	#endregion Method
}
