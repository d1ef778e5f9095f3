/*
 * Builds and holds the special-effect entries for one event. Create filters the ability table by
 * event type, event id and open period, then sorts the survivors by descending priority, breaking
 * ties by descending cid. The same list object is cleared and refilled on every call, so any
 * caller holding _diList sees the new contents.
 */
using System.Collections.Generic;

public class DispMapSpEffectRevenantCache
{
	public List<battleSpecialEffect> _diList { get; private set; }

	public DispMapSpEffectRevenantCache()
	{
		_diList = new List<battleSpecialEffect>();
	}

	public void Create(DispTDEventInfo.EventType evType, int eventID)
	{
		_diList.Clear();
		battleSpecialEffect[] battlespecialeffectlist = DataManager.ability.battlespecialeffectlist;
		if (battlespecialeffectlist != null)
		{
			battleSpecialEffect[] array = battlespecialeffectlist;
			foreach (battleSpecialEffect battleSpecialEffect in array)
			{
				if (battleSpecialEffect.event_type != evType)
				{
					continue;
				}
				if (battleSpecialEffect.event_id != eventID)
				{
					continue;
				}
				if (!DataManager.IsOpen(battleSpecialEffect.start, battleSpecialEffect.end))
				{
					continue;
				}
				_diList.Add(battleSpecialEffect);
			}
		}
		// Sorting also runs when the source table is null, which leaves the list empty.
		_diList.Sort(Compare);
	}

	private static int Compare(battleSpecialEffect a, battleSpecialEffect b)
	{
		if (a.event_priority != b.event_priority)
		{
			// The arguments are swapped to sort in descending order: priorities 5 and 2 put the 5
			// entry first, and equal priorities put cid 30 before cid 12.
			return b.event_priority.CompareTo(a.event_priority);
		}
		return b.cid.CompareTo(a.cid);
	}
}
