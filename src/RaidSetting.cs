/*
 * Holds a raid's configuration and answers when the raid is open. There are two sources of open
 * windows: the scheduled advent_list and unlock_data, which Refresh fills from an unlock response.
 * The window lookups compare an int time against each window's start and end, and the
 * parameterless IsHolding uses the server time from DataManager. The Near and First helpers choose
 * an advent window when none is active: they search by start order without reordering advent_list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class RaidSetting
{
	public EventClearCondition clear_type = EventClearCondition.SRank;

	public EventEnesetInfo[] eneset_list;

	public int fragment_item_id;

	public string gadget_img;

	public string info_img;

	public string name;

	public int raid_id;

	public bool grow;

	public int key_num;

	public int key_time;

	public ItemCode key_type = ItemCode.RAID_KEY_01;

	public int unlock_date;

	public int open_date;

	public int[] potential_item_list;

	public RaidSetting.HoldingTime unlock_data;

	public RaidSetting.HoldingTime[] advent_list;

	public RaidSetting()
	{
	}

	/// <summary>
	/// Each enemy set goes through ShallowCopy, so its arrays stay shared with the source, while
	/// potential_item_list and every HoldingTime are copied fresh. Null lists stay null, and
	/// elements of eneset_list and advent_list must be non-null.
	/// </summary>
	public RaidSetting DeepCopy()
	{
		RaidSetting raidSetting = new RaidSetting();
		if (this.eneset_list != null)
		{
			raidSetting.eneset_list = new EventEnesetInfo[this.eneset_list.Length];
			for (int i = 0; i < this.eneset_list.Length; i++)
			{
				raidSetting.eneset_list[i] = this.eneset_list[i].ShallowCopy();
			}
		}
		raidSetting.fragment_item_id = this.fragment_item_id;
		raidSetting.gadget_img = this.gadget_img;
		raidSetting.info_img = this.info_img;
		raidSetting.name = this.name;
		raidSetting.raid_id = this.raid_id;
		raidSetting.clear_type = this.clear_type;
		raidSetting.grow = this.grow;
		raidSetting.key_num = this.key_num;
		raidSetting.key_time = this.key_time;
		raidSetting.key_type = this.key_type;
		raidSetting.unlock_date = this.unlock_date;
		raidSetting.open_date = this.open_date;
		if (this.potential_item_list != null)
		{
			raidSetting.potential_item_list = new int[this.potential_item_list.Length];
			for (int j = 0; j < this.potential_item_list.Length; j++)
			{
				raidSetting.potential_item_list[j] = this.potential_item_list[j];
			}
		}
		if (this.unlock_data != null)
		{
			raidSetting.unlock_data = this.unlock_data.DeepCopy();
		}
		if (this.advent_list != null)
		{
			raidSetting.advent_list = new RaidSetting.HoldingTime[this.advent_list.Length];
			for (int k = 0; k < this.advent_list.Length; k++)
			{
				raidSetting.advent_list[k] = this.advent_list[k].DeepCopy();
			}
		}
		return raidSetting;
	}

	public void Refresh(ResRaidUnlock res)
	{
		// A null response leaves the current unlock_data untouched. Otherwise the window is
		// replaced with a new object, so copies made earlier keep their old window.
		if (res == null)
		{
			return;
		}
		this.unlock_data = new RaidSetting.HoldingTime();
		this.unlock_data.start = res.start;
		this.unlock_data.end = res.end;
	}

	public bool IsHolding()
	{
		return this.IsHolding(DataManager.getServerTime());
	}

	public bool IsHolding(int curtime)
	{
		return this.FindActiveHoldingTime(curtime) != null;
	}

	public RaidSetting.HoldingTime FindActiveHoldingTime(int curtime)
	{
		// The schedule is checked before the unlock window, so a scheduled window is returned when
		// both match.
		RaidSetting.HoldingTime holdingTime = this.FindActiveHoldingTimeSchedule(curtime);
		if (holdingTime != null)
		{
			return holdingTime;
		}
		return this.FindActiveHoldingTimeUnlock(curtime);
	}

	public RaidSetting.HoldingTime FindActiveHoldingTimeSchedule(int curtime)
	{
		if (this.advent_list != null)
		{
			for (int i = 0; i < this.advent_list.Length; i++)
			{
				RaidSetting.HoldingTime holdingTime = this.advent_list[i];
				// Windows are half-open: a window with start 100 and end 200 matches at 199 but
				// not at 200. The first match in array order wins.
				if (holdingTime.start <= curtime)
				{
					if (curtime < holdingTime.end)
					{
						return holdingTime;
					}
				}
			}
		}
		return null;
	}

	public RaidSetting.HoldingTime FindActiveHoldingTimeUnlock(int curtime)
	{
		if (this.unlock_data != null && this.unlock_data.start <= curtime && curtime < this.unlock_data.end)
		{
			return this.unlock_data;
		}
		return null;
	}

	public RaidSetting.HoldingTime FindNearAdventHoldingTime(int curtime)
	{
		// If a window is active, the first one in array order is returned. Otherwise, from a
		// start-sorted copy, it takes the earliest window starting at or after curtime, else the
		// latest-starting one, even if it has ended. With a null or empty list it returns null.
		RaidSetting.HoldingTime holdingTime = null;
		if (this.advent_list != null && this.advent_list.Length > 0)
		{
			for (int i = 0; i < this.advent_list.Length; i++)
			{
				RaidSetting.HoldingTime holdingTime2 = this.advent_list[i];
				if (holdingTime2.start <= curtime)
				{
					if (curtime < holdingTime2.end)
					{
						holdingTime = holdingTime2;
						break;
					}
				}
			}
			List<RaidSetting.HoldingTime> list = Enumerable.ToList<RaidSetting.HoldingTime>(this.advent_list);
			list.Sort(delegate(RaidSetting.HoldingTime x, RaidSetting.HoldingTime y)
			{
				int result = x.start - y.start;
				return result;
			});
			if (holdingTime == null)
			{
				for (int j = 0; j < list.Count; j++)
				{
					RaidSetting.HoldingTime holdingTime3 = list[j];
					if (curtime <= holdingTime3.start)
					{
						holdingTime = holdingTime3;
						break;
					}
				}
			}
			if (holdingTime == null)
			{
				holdingTime = list[list.Count - 1];
			}
		}
		return holdingTime;
	}

	public int FindNearAdventIndex(int curtime)
	{
		// Uses the same choice as FindNearAdventHoldingTime but returns its index in advent_list,
		// or -1 when the list is null or empty.
		if (this.advent_list != null && this.advent_list.Length > 0)
		{
			for (int i = 0; i < this.advent_list.Length; i++)
			{
				RaidSetting.HoldingTime holdingTime = this.advent_list[i];
				if (holdingTime.start <= curtime)
				{
					if (curtime < holdingTime.end)
					{
						return i;
					}
				}
			}
			int[] array = new int[this.advent_list.Length];
			for (int j = 0; j < array.Length; j++)
			{
				array[j] = j;
			}
			// A bubble sort on an index array orders windows by start while leaving advent_list
			// unchanged. The strict comparison keeps windows with equal starts in their listed
			// order.
			for (int k = 0; k < this.advent_list.Length - 1; k++)
			{
				for (int l = this.advent_list.Length - 1; l > k; l--)
				{
					if (this.advent_list[array[l - 1]].start > this.advent_list[array[l]].start)
					{
						int num = array[l - 1];
						array[l - 1] = array[l];
						array[l] = num;
					}
				}
			}
			for (int m = 0; m < this.advent_list.Length; m++)
			{
				RaidSetting.HoldingTime holdingTime2 = this.advent_list[array[m]];
				if (curtime <= holdingTime2.start)
				{
					return array[m];
				}
			}
			// Every window has already started, so the latest-starting one is returned. For
			// example, with starts 100 and 300 at curtime 500, the result is the index of the
			// window starting at 300.
			return array[array.Length - 1];
		}
		return -1;
	}

	public int FindFirstAdventIndex(int curtime)
	{
		// Returns the active window's index if there is one, else the index of the
		// earliest-starting window, even if it is in the past, and -1 for a null or empty list.
		if (this.advent_list != null && this.advent_list.Length > 0)
		{
			for (int i = 0; i < this.advent_list.Length; i++)
			{
				RaidSetting.HoldingTime holdingTime = this.advent_list[i];
				if (holdingTime.start <= curtime)
				{
					if (curtime < holdingTime.end)
					{
						return i;
					}
				}
			}
			int[] array = new int[this.advent_list.Length];
			for (int j = 0; j < array.Length; j++)
			{
				array[j] = j;
			}
			for (int k = 0; k < this.advent_list.Length - 1; k++)
			{
				for (int l = this.advent_list.Length - 1; l > k; l--)
				{
					if (this.advent_list[array[l - 1]].start > this.advent_list[array[l]].start)
					{
						int num = array[l - 1];
						array[l - 1] = array[l];
						array[l] = num;
					}
				}
			}
			return array[0];
		}
		return -1;
	}

	/// <summary>
	/// In every lookup here, start is inclusive and end is exclusive.
	/// </summary>
	public class HoldingTime
	{
		public int start;

		public int end;

		public HoldingTime()
		{
		}

		public RaidSetting.HoldingTime DeepCopy()
		{
			return new RaidSetting.HoldingTime
			{
				start = this.start,
				end = this.end
			};
		}
	}
}
