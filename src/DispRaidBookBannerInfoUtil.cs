/*
 * Builds DispRaidBookBannerInfo entries from raid master settings and the player's fragment data.
 * CreateBannerInfoList walks each RaidSetting's advent slots, or its key window when it has none,
 * and chooses an OpenStatus per slot. CreateIconInfoList makes one entry for each
 * RaidSettingSimple whose open_date has passed, using the key window or the nearest advent. Both
 * pass the chosen schedule window, key window and status to CreateDsipInfo, which fills the entry
 * with help from GetRaidConditionStr and GetSwapCount. Each list builder reads server time once
 * and compares every window against that single value.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DispRaidBookBannerInfoUtil {
	public DispRaidBookBannerInfoUtil() {
	}

	/// <summary>
	/// Returns null when the fragment item has no RaidFragment; both list builders add the result
	/// to their list as is. A null scheduleTime leaves _start and _end at -1 and the date fields at
	/// 0 or empty.
	/// </summary>
	public static DispRaidBookBannerInfo CreateDsipInfo(GameObject eventReceiver, RaidSettingSimple raidMst, RaidSetting.HoldingTime scheduleTime, RaidSetting.HoldingTime keyTime, DispRaidBookBannerInfo.OpenStatus openStatus) {
		int fragmentItemId = raidMst.fragment_item_id;
		RaidFragment raidFragment = DataManager.raid.GetFragment(fragmentItemId);
		if (raidFragment == null) {
			return null;
		}
		heroCharaParameter hero = DataManager.hero.get(raidFragment.hero_id);
		RaidUserFragmentInfo raidUserFragmentInfo = DataManager.user.player.GetUserFragment(fragmentItemId);
		int swapCount = GetSwapCount(raidUserFragmentInfo, raidFragment);
		string udcStartTime = string.Empty;
		string udcEndTime = string.Empty;
		if (scheduleTime != null) {
			udcStartTime = DataManager.getTimeString(scheduleTime.start, false, false);
			udcEndTime = DataManager.getTimeString(scheduleTime.end, false, false);
		}
		// A missing key window gives -1 for both ends, the same marker used for a missing
		// schedule.
		var keyTimeStartValue = (keyTime != null) ? keyTime.start : -1;
		var keyTimeEndValue = (keyTime != null) ? keyTime.end : -1;
		// Month, day and times come from fixed character positions of the formatted start and end:
		// 0-1 month, 3-4 day, 6-10 time, so a text like 03/15 12:00 gives 3, 15 and 12:00. Rarity
		// falls back to 1 when the hero is unknown, _holdNumber uses cnt while _swapCount uses
		// total_cnt, and _requireNumber reads the swap step GetCurrentSwapItem picks for the user
		// info, which may be null.
		DispRaidBookBannerInfo info = new DispRaidBookBannerInfo() {
			_raidId = raidMst.raid_id,
			_start = scheduleTime != null ? scheduleTime.start : -1,
			_end = scheduleTime != null ? scheduleTime.end : -1,
			_startByKey = keyTimeStartValue,
			_endByKey = keyTimeEndValue,
			_unlockDate = raidMst.unlock_date,
			_raidCondition = GetRaidConditionStr(raidMst.raid_id),
			_startMonth = string.IsNullOrEmpty(udcStartTime) ? 0 : int.Parse(udcStartTime.Substring(0, 2)),
			_startDay = string.IsNullOrEmpty(udcStartTime) ? 0 : int.Parse(udcStartTime.Substring(3, 2)),
			_startTime = string.IsNullOrEmpty(udcStartTime) ? string.Empty : udcStartTime.Substring(6, 5),
			_endTime = string.IsNullOrEmpty(udcEndTime) ? string.Empty : udcEndTime.Substring(6, 5),
			_heroId = raidFragment.hero_id,
			_rarity = hero != null ? hero.rarity : 1,
			_swapInfoLimit = raidFragment.swap_item.Length,
			_swapCount = swapCount,
			_holdNumber = raidUserFragmentInfo == null ? 0 : raidUserFragmentInfo.cnt,
			_requireNumber = raidFragment.GetCurrentSwapItem(raidUserFragmentInfo).require_cnt,
			_keyId = raidMst.key_type,
			_dropWeaponType = raidMst.weapon_type,
			_dropCoreIds = raidMst.potential_item_list,
			_raidType = raidMst.raid_type,
			_openStatus = openStatus,
			_openDate = raidMst.open_date,
			_jobType = hero != null ? hero.job_type : default(JobType),
			_receiver = eventReceiver,
		};
		return info;
	}

	/// <summary>
	/// Builds one entry per advent slot that starts before limitTime, except an ended slot that
	/// started before today. It also adds one entry for a
	/// raid with no advent slots while its key period is running. Raids with neither are skipped.
	/// </summary>
	public static List<DispRaidBookBannerInfo> CreateBannerInfoList(int limitTime, GameObject eventReceiver) {
		// A null settingList yields an empty list, never null.
		List<DispRaidBookBannerInfo> list = new List<DispRaidBookBannerInfo>();
		
		int now = DataManager.getServerTime();
		DateTime nowDate = DataManager.getDateTime(now);

		List<RaidSetting> settings = DataManager.raid.settingList;

		if (settings == null) {
			return list;
		}

		PlayerInfo playerInfo = DataManager.user.player;

		for (int j = 0; j < settings.Count; j++) {
			RaidSetting raidMst = settings[j];
			RaidSettingSimple raidMstSimple = DataManager.raid.FindRaidSettingSimple(raidMst.raid_id);
			int length = raidMst.advent_list.Length;
			if (length > 0) {
				// Looked up lazily during the key window and reused once non-negative; a negative
				// result is looked up again on the next slot.
				int firstAdventIndex = -1;

				// アドベントで抽選を行っている物を含む
				for (int i = 0; i < length; i++) {
					// Slots that start at or after limitTime are left out entirely.
					if (raidMst.advent_list[i].start >= limitTime) {
						continue;
					}

					RaidSetting.HoldingTime scheduleTime = null;
					DispRaidBookBannerInfo.OpenStatus openStatus = DispRaidBookBannerInfo.OpenStatus.Closed;
					bool isKeyTime = false;

					if (raidMst.unlock_data != null) {
						if (now >= raidMst.unlock_data.start && now < raidMst.unlock_data.end) {
							isKeyTime = true;
						}
					}

					// 鍵の解放があるか
					if (isKeyTime) {
						// During the key window only the slot at FindFirstAdventIndex(now) is
						// replaced by the key window and marked OpeningByRaidKey; a negative index
						// replaces none, and all other slots fall through to the schedule checks.
						if (firstAdventIndex < 0) {
							firstAdventIndex = raidMst.FindFirstAdventIndex(now);
						}
						if (firstAdventIndex >= 0 && firstAdventIndex == i) {
							scheduleTime = raidMst.unlock_data;
							openStatus = DispRaidBookBannerInfo.OpenStatus.OpeningByRaidKey;
						}
					}

					// それ以外なら
					if (openStatus != DispRaidBookBannerInfo.OpenStatus.OpeningByRaidKey) {
						scheduleTime = raidMst.advent_list[i];
						// 期間中
						if (scheduleTime.start <= now && now < scheduleTime.end) {
							openStatus = DispRaidBookBannerInfo.OpenStatus.OpeningBySchedule;
						} else {
							// 今日開催
							DateTime targetDateTime = DataManager.getDateTime(scheduleTime.start);
							if (nowDate.Year == targetDateTime.Year && nowDate.Month == targetDateTime.Month && nowDate.Day == targetDateTime.Day) {
								openStatus = DispRaidBookBannerInfo.OpenStatus.WillOpenToday;
							}
							// 開催予定
							else if (now < scheduleTime.end) {
								openStatus = DispRaidBookBannerInfo.OpenStatus.WillOpenSoon;
							}
							else {
								continue;
							}
						}
					}

					// 解放情報
					RaidSetting.HoldingTime keyTime = raidMst.unlock_data;

					DispRaidBookBannerInfo dispInfo = CreateDsipInfo(eventReceiver, raidMstSimple, scheduleTime, keyTime, openStatus);

					list.Add(dispInfo);
				}
			} else if (raidMst.unlock_data != null) {
				// アドベントでの抽選がない物だけを含む

				bool isKeyTime = false;        // 期間中？

				// Here the same unlock window serves as schedule and key time, so the entry's _end
				// equals _endByKey.
				if (now >= raidMst.unlock_data.start && now < raidMst.unlock_data.end) {
					isKeyTime = true;
				}

				if (isKeyTime) {
					DispRaidBookBannerInfo.OpenStatus openStatus = DispRaidBookBannerInfo.OpenStatus.OpeningByRaidKey;
					RaidSetting.HoldingTime scheduleTime = raidMst.unlock_data;
					RaidSetting.HoldingTime keyTime = raidMst.unlock_data;
					DispRaidBookBannerInfo dispInfo = CreateDsipInfo(eventReceiver, raidMstSimple, scheduleTime, keyTime, openStatus);
					list.Add(dispInfo);
				}
			} else {
				// アドベントでも解放期間でもなし ⇒ 非開催 ⇒ スキップ
			}
		}
		return list;
	}
	/// <summary>
	/// Unlike the banner list, every raid with a passed non-zero open_date gets exactly one entry
	/// whatever its status, and none is dropped. A missing RaidSetting gives Closed with no
	/// schedule.
	/// </summary>
	public static List<DispRaidBookBannerInfo> CreateIconInfoList(GameObject eventReceiver) {

		List<DispRaidBookBannerInfo> list = new List<DispRaidBookBannerInfo>();

		int now = DataManager.getServerTime();
		DateTime nowDate = DataManager.getDateTime(now);

		foreach (RaidSettingSimple raidMstSimple in DataManager.raid.setting) {
			
			if(raidMstSimple.open_date == 0 || raidMstSimple.open_date > now) continue;
			
			RaidSetting.HoldingTime scheduleTime = null;
			DispRaidBookBannerInfo.OpenStatus openStatus = DispRaidBookBannerInfo.OpenStatus.Closed;

			RaidSetting raidMst = DataManager.raid.FindRaidSetting(raidMstSimple.raid_id);

            if (raidMst != null) {

                bool isKeyTime = false;        // 期間中？
                if (raidMst.unlock_data != null) {
                    if (now >= raidMst.unlock_data.start && now < raidMst.unlock_data.end) {
                        isKeyTime = true;
                    }
                }
                if (isKeyTime) {
                    scheduleTime = raidMst.unlock_data;
                    openStatus = DispRaidBookBannerInfo.OpenStatus.OpeningByRaidKey;
                } else {
                    // 解放期間中でなければ直近のアドベントに合わせて解放度を決める
                    scheduleTime = raidMst.FindNearAdventHoldingTime(now);
                    if (scheduleTime != null) {
                        // 期間中
                        if (scheduleTime.start <= now && now < scheduleTime.end) {
                            openStatus = DispRaidBookBannerInfo.OpenStatus.OpeningBySchedule;
                        } else {
                            // 今日開催
                            DateTime targetDateTime = DataManager.getDateTime(scheduleTime.start);
                            if (nowDate.Year == targetDateTime.Year && nowDate.Month == targetDateTime.Month && nowDate.Day == targetDateTime.Day) {
                                openStatus = DispRaidBookBannerInfo.OpenStatus.WillOpenToday;
                            }
                            // 開催予定
                            else {
                                openStatus = DispRaidBookBannerInfo.OpenStatus.WillOpenSoon;
                            }
                        }
                    } else {
                        openStatus = DispRaidBookBannerInfo.OpenStatus.Closed;
                    }
                }
            } else {
                openStatus = DispRaidBookBannerInfo.OpenStatus.Closed;
            }

            RaidSetting.HoldingTime keyTime = null;
            if (raidMst != null) {
                keyTime = raidMst.unlock_data;
            }

            DispRaidBookBannerInfo dispInfo = CreateDsipInfo(eventReceiver, raidMstSimple, scheduleTime, keyTime, openStatus);

			list.Add(dispInfo);
		}
		return list;
	}

	/// <summary>
	/// Returns null when the raid has no setting, has no condition, or its condition is already
	/// cleared; otherwise it returns text naming the quest to clear. Null here is what
	/// IsClearedRaidCondition and the banner read as satisfied.
	/// </summary>
	public static string GetRaidConditionStr(int raidId) {

		RaidSettingSimple raidMstSimple = DataManager.raid.FindRaidSettingSimple (raidId);

		if (raidMstSimple == null) {
			return null;
		}

		if (raidMstSimple.condition_data == null) {
			return null;
		}

		bool isCleared = MapUtil.CheckClearedRaidCondition (raidId);

		if (isCleared) {
			return null;
		}

		int quest_id = raidMstSimple.condition_data.quest_id;

		QuestDigest digest = DataManager.quest.findDigest (quest_id);

		// Main quests are named by episode title with any backslash-n sequences removed, followed
		// by the story number and a suffix; other quest types use the digest name. A main quest
		// without an episode description also returns null.
		if (digest.type == QuestType.Main) {

			daEpisode episodeData = DataManager.episode;
			EpisodeDesc questDesc = episodeData.getEpisodeDesc(quest_id);

			if (questDesc == null) {
				return null;
			}

			EpisodeInfo episodeInfo = episodeData.getMainEpisodeInfo(questDesc.index);

			string episodeName = episodeInfo.name.Replace("\\n", string.Empty);
											
			return string.Format ("{0}{1}話", episodeName, questDesc._story );

		} else {

			return string.Format ("{0}", digest.name);
		}
	}

	/// <summary>
	/// Counts how many swap steps, in order, the user's total_cnt can pay for, subtracting each
	/// requirement. With a total of 25 and requirements 10, 10, 20: 25 goes to 15, then to 5, then
	/// 5 &lt; 20 stops, giving 2. No user data gives 0.
	/// </summary>
	public static int GetSwapCount(RaidUserFragmentInfo userFragmentInfo, RaidFragment fragmentInfo) {
		int result = 0;

		if (userFragmentInfo != null) {
			int totalCnt = userFragmentInfo.total_cnt;
			for (int i = 0; i < fragmentInfo.swap_item.Length; i++) {
				int requireCnt = fragmentInfo.swap_item [i].require_cnt;
				if (totalCnt >= requireCnt) {
					totalCnt -= requireCnt;
					result++;
				} else {
					break;
				}
			}
		}

		return result;
	}
}
