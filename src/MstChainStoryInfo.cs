/*
 * Models chain story master entries, their reset rules and each player's clear counts.
 * MstChainStoryInfo checks its open period through DataManager. It computes the next reset time by
 * aligning fixed intervals to the local day boundary of start. For display, it caps that time at
 * end. daChainStory finds master data by story id. It reads a story's clear count by searching the
 * normal, collabo and event lists in that order, and returns 0 when none holds the story.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

public class MstChainStoryInfo {

	public enum Category {
		[EnumAlias("-1")]Error = -1,
		[EnumAlias("0")]None = 0,
		[EnumAlias("1")]Story = 1,
		[EnumAlias("2")]Battle = 2,
	}

	public enum ResetType {
		[EnumAlias("0")]None,
		[EnumAlias("1")]Day,
		[EnumAlias("2")]Week,
		[EnumAlias("3")]Month,
	}

	public Category category;
	public QuestType type = QuestType.Main;
	public int opening_id;
	public int start;
	public int end;
	public int story_id;
	public string name;
	public string unit;
	public string info_img;
	public bool quest_repeat;
	public bool use_option_scenario = true;
	public ResetType repeat;
	public MstChainStorySpecialReward[] special_reward;

	public bool IsHolding() {
		return DataManager.IsOpen(start, end);
	}

	public bool DoExistOpening() {
		return opening_id != 0;
	}

	/// <summary>
	/// Compares against the last special_reward entry only, which assumes the array is ordered by
	/// clear_cnt. A null array gives false.
	/// </summary>
	public bool IsCompleteSpecialReward(int clearCnt) {
		if (special_reward != null) {
			var last = special_reward[special_reward.Length - 1];
			if (clearCnt >= last.clear_cnt) {
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// None, and any value outside the enum, return end itself. The other types step through
	/// repeating intervals.
	/// </summary>
	public int CalcResetTimeStamp(int now) {
		switch (repeat) {
			case ResetType.None: {
				return this.end;
			}
			case ResetType.Day: {
				return CalcResetTimeStampImpl(24 * 60 * 60, now);
			}
			case ResetType.Week: {
				return CalcResetTimeStampImpl(7 * 24 * 60 * 60, now);
			}
			case ResetType.Month: {
				// A month is treated as a fixed 30 days, not as a calendar month.
				return CalcResetTimeStampImpl(30 * 24 * 60 * 60, now);
			}
			default: {
				return this.end;
			}
		}
	}

	/// <summary>
	/// Resets are counted from the local-midnight boundary of start's day; start itself is left as
	/// it is.
	/// </summary>
	private int CalcResetTimeStampImpl(int interval, int now) {
		var timezone = System.TimeZone.CurrentTimeZone;
		var offsetSecond = 0;
		if (timezone != null) {
			// Uses the UTC offset in effect now, not the one in effect at start.
			var offset = timezone.GetUtcOffset(System.DateTime.Now);
			offsetSecond = (int)offset.TotalSeconds;
		}
		// Example with offset 0: start 100000 gives extra 100000 % 86400 = 13600 and dayStart
		// 86400, the start of that day.
		var extra = (start + offsetSecond) % (24 * 60 * 60);
		var dayStart = this.start - extra;

		// Example with a 86400 interval: now = dayStart + 90000 gives now - 3600 + 86400 = dayStart
		// + 172800, the second boundary after dayStart. When now sits exactly on a boundary, the
		// result is a full interval later.
		return now - (now - dayStart) % interval + interval;
	}

	public int CalcEndTimeStampForDisplay(int now) {
		if (repeat == ResetType.None) {
			return this.end;
		}

		var reset = CalcResetTimeStamp(now);
		// A repeating story never shows an end later than end itself, even when the next reset
		// would fall after it.
		return Mathf.Min(reset, end);
	}
}

public class GameChainStoryInfo : IBodyTargetData {
	public int story_id;
	public int clear_cnt;

	/// <summary>
	/// Both fields are ints, so the copy shares nothing with the original.
	/// </summary>
	public GameChainStoryInfo DeepCopy() {
		var newInfo = new GameChainStoryInfo() {
			story_id = story_id,
			clear_cnt = clear_cnt
		};
		return newInfo;
	}

	public long _uniqueKey {
		get { return (long)story_id; }
	}
}

public class GameFinishedCondition {
	public int id;
	public QDCondition.Type type;
	public int val;
}

public class daChainStory {

	public MstChainStoryInfo[] chainstoryinfo = null;

	public List<GameChainStoryInfo> gaChainStoryInfoList = new List<GameChainStoryInfo>();
	public List<GameChainStoryInfo> gaChainStoryInfoListCollabo = new List<GameChainStoryInfo>();
	public List<GameChainStoryInfo> gaChainStoryInfoListEvent = new List<GameChainStoryInfo>();

	public daChainStory() {

	}

	public MstChainStoryInfo FindMstData(int storyID) {
		if (chainstoryinfo == null) {
			return null;
		}

		// Skips null entries and returns the first story with this id, or null.
		var ret = Array.Find(chainstoryinfo,(p)=> {
			return p != null && p.story_id == storyID;
		});

		return ret;
	}

	public int FindClearCnt(int storyID) {
		var gameData = FindGameData(storyID);
		return gameData != null ? gameData.clear_cnt : 0;
	}

	private GameChainStoryInfo FindGameData(int storyID) {
		// The normal list is searched first, then collabo, then event. When several lists hold the
		// same story id, the first hit wins.
		var info = gaChainStoryInfoList.Find(p =>p.story_id == storyID);
		if (info == null) {
			info = gaChainStoryInfoListCollabo.Find(p => p.story_id == storyID);
		}
		if (info == null) {
			info = gaChainStoryInfoListEvent.Find(p => p.story_id == storyID);
		}

		return info;
	}
}
