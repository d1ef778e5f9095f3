/*
 * Builds a per-place list of display entries for one area's quests and hands those lists out by
 * place ID. Init runs only from the constructor. It walks the area's place IDs and converts each
 * place's free quests, plus its main quest where one exists, into DispQuestInfo through
 * CreateDispQuestInfo. It then orders each list with SortQuest, using the rank from GetSortNo. The
 * lists are never rebuilt, so they reflect player and quest data as they were when the constructor
 * ran.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 指定の場所のクエストデータ
/// </summary>
public class DispQuestInfoCache {

	private Dictionary<int, List<DispQuestInfo>> _diInfoHash = new Dictionary<int, List<DispQuestInfo>>();

	public DispQuestInfoCache(daAreaInfo areaInfo) {
		Init(areaInfo);
	}

	/// <summary>
	/// Returns the stored list object itself, not a copy, so a caller's changes show up in later
	/// calls. A place outside the area, or any place when area or place data was missing, gives
	/// null.
	/// </summary>
	public List<DispQuestInfo> GetDiInfoList(int placeID) {
		if (_diInfoHash.ContainsKey(placeID)) {
			return _diInfoHash[placeID];
		}
		return null;
	}

	private void Init(daAreaInfo areaInfo) {

		_diInfoHash.Clear();

		if(areaInfo == null) {
			return;
		}

		daMap daMap = DataManager.map;
		PlaceCurrent placeCurrent = daMap.FindPlaceCurrent(areaInfo.areaId);
		if (placeCurrent == null) {
			return;
		}
		int[] placeID = placeCurrent.place_id;
		if(placeID == null) {
			return;
		}

		// Outside the tutorial free quests always show; inside it they show only once the tutorial
		// has opened them, while the main quest is added either way.
		bool bIsOpenFreeQuest = true;
		if(SequenceManager.IsTutorial()) {
			bIsOpenFreeQuest = TutorialManager.IsFreeQuestOpened();
		}

		daQuest daQuest = DataManager.quest;
		for (int i = 0; i < placeID.Length; i++) {
			int index = placeID[i];

			// フリークエストリスト
			List<QuestProgressInfo> questList = daQuest.GetFreeQuestDigestList(areaInfo.areaId, index);

			List<DispQuestInfo> diInfoList = new List<DispQuestInfo>();
			if (bIsOpenFreeQuest && questList != null) {
				for(int j = 0; j < questList.Count; j++) {
					QuestProgressInfo progressInfo = questList[j];
					if(progressInfo == null) {
						continue;
					}
					DispQuestInfo di = this.CreateDispQuestInfo(progressInfo);
					diInfoList.Add(di);
				}
			}

			// メインクエスト追加
			if (daQuest.DoExistMainQuest(areaInfo.areaId, index)) {
				// The main quest is appended last, but the sort below moves it ahead of the free
				// quests because it ranks 0.
				diInfoList.Add(CreateDispQuestInfo(daQuest.GetMainQuestProgressInfo()));
			}
			this.SortQuest(diInfoList);

			// A place ID repeated in the area keeps the list built for its first occurrence; the
			// later list is dropped.
			if(_diInfoHash.ContainsKey(index) == true) {
				continue;
			}
			_diInfoHash.Add(index, diInfoList);
		}
	}

	/// <summary>
	/// Copies quest master data into a display entry and adds type-specific fields: fragment counts
	/// and hero for boss battles, and a featured weapon or difficulty tier for free quests.
	/// Progress fields come from QuestCurrent, which is null for a quest not yet opened.
	/// </summary>
	private DispQuestInfo CreateDispQuestInfo(QuestProgressInfo progressInfo) {
		QuestDigest qd = progressInfo._qd;
		QuestCurrent qc = progressInfo._qc;
		DispQuestInfo diInfo = new DispQuestInfo();
		// QuestDigest
		diInfo._questID = qd.quest_id;
		diInfo._name = qd.name;
		if (qd.type == QuestType.Main) {
			diInfo._type = DispQuestInfo.Type.Main;
		}
		else if (qd.GetFreeQuestType() == QuestDigest.FreeQuestType.BossBattle) {
			int fragmentItemID = qd.fragment_item_id;

			diInfo._type = DispQuestInfo.Type.Boss;
			// 所持欠片枚数
			PlayerInfo player = DataManager.user.player;
			diInfo._ownFragmentTotal = player.GetUserOwnFragmentTotal(fragmentItemID);
			// 累積欠片枚数取得
			diInfo._fragmentTotal = player.GetUserAccumFragmentTotal(fragmentItemID);
			// 現在の交換アイテム情報取得
			RaidFragment fragment = DataManager.raid.GetFragment(fragmentItemID);
			RaidUserFragmentInfo userFragment = player.GetUserFragment(fragmentItemID);
			RaidFragment.SwapItemInfo currentSwap = fragment.GetCurrentSwapItem(userFragment);
			diInfo._needFragmentTotal = currentSwap.require_cnt;

			diInfo._heroOrWeaponID = fragment.hero_id;
		}
		else {
			diInfo._type = DispQuestInfo.Type.Free;
			QDDropItem[] dropArr = qd.GetDropItemArr(0);
			if(dropArr != null) {
				// 装備武器優先
				daWeapon daWp = DataManager.weapon;
				// Picks the weapon drop with the highest rarity, with ties going to the lowest
				// drop ID; for weapon 12 and weapon 5 both at rarity 3, weapon 5 is chosen.
				QDDropItem findElem = dropArr.Where(p => p != null && p.drop_type == TreasureKind.weapon)
					.OrderByDescending(p => {
						weaponParameter param_weapon = daWp.get(p.drop_id);
						return param_weapon.rarity;
					})
					.ThenBy(p => p.drop_id)
					.FirstOrDefault();
				if(findElem != null) {
					diInfo._heroOrWeaponID = findElem.drop_id;
				}
			}
			// When no weapon was chosen, the entry shows a difficulty tier instead. Names
			// containing the marker string get -1, the same value GetDifficultyLevel gives when no
			// keyword matches.
			if(diInfo._heroOrWeaponID <= 0) {
				if(diInfo._name.Contains("修正の軌跡")) {
					diInfo._difficultyLevel = -1;
				}
				else {
					diInfo._difficultyLevel = this.GetDifficultyLevel(diInfo._name);
				}
			}
		}
		diInfo._stamina = qd.stamina;
		diInfo._chapterTotal = qd.chapter_cnt;
		diInfo._rewardBoxData = qd.reward_data;
		diInfo._bonusTextList = qd.bonus_text_list;

		// QuestCurrent
		if (qc != null) {
			diInfo._isOpen = true;
			// An opened quest shows the score of its current chapter; an unopened one shows
			// chapter 0's score and its unlock conditions.
			diInfo._difficulty = qd.GetScore(qc.current_chapter);
			diInfo._openConditions = null; // 開放条件は開いていないので無し
			diInfo._stepNow = qc.stepNow;
			diInfo._winCnt = qc.win_cnt;
			diInfo._resultRank = qc.result_rank;
		}
		else {
			diInfo._isOpen = false;
			diInfo._difficulty = qd.GetScore(0);
			diInfo._openConditions = qd.GetConditionsStr();
			diInfo._stepNow = 0;
			diInfo._winCnt = 0;
			diInfo._resultRank = QuestCurrent.Rank.None;
		}

		diInfo._sortNo = this.GetSortNo(qd.type, qd.quest_id);
		return diInfo;
	}

	/// <summary>
	/// Returns 0 to 4 for the first tier keyword found, checked in this fixed order, so a name
	/// holding both the first and third keywords yields 0; no match yields -1.
	/// </summary>
	private int GetDifficultyLevel(string name) {
		if(name.Contains("初級")) {
			return 0;
		}
		else if(name.Contains("中級")) {
			return 1;
		}
		else if (name.Contains("上級")) {
			return 2;
		}
		else if (name.Contains("超級")) {
			return 3;
		}
		else if (name.Contains("究極")) {
			return 4;
		}
		return -1;
	}

	[Obsolete("CreateDispQuestInfo(QuestDigest qd, QuestCurrent qc) is deprecated. use CreateDispQuestInfo(QuestProgressInfo progressInfo).")]
	private DispQuestInfo CreateDispQuestInfo(QuestDigest qd, QuestCurrent qc) {
		return CreateDispQuestInfo(QuestProgressInfo.Create(qd, qc));
	}

	/// <summary>
	/// Primary sort rank: main 0, sub 1, chain 2, owned hero episode 3, any other type 7, hero
	/// episode whose card is not owned 9.
	/// </summary>
	private int GetSortNo(QuestType qtype, int questID) {
		int sortNo = 0;
		switch (qtype) {
		case QuestType.Main:
			sortNo = 0;
			break;
		case QuestType.Sub:
			sortNo = 1;
			break;
		case QuestType.Chain:
			sortNo = 2;
			break;
		case QuestType.HeroChara:
			EpisodeDesc epeDesc = DataManager.episode.getEpisodeDesc(questID);
			if(DataManager.user.player.IsOwnedCard(epeDesc.id)) {
				//  所有しているヒーロー
				sortNo = 3;
			}
			else {
				// 所持していないヒーロー
				sortNo = 9;
			}
			break;
		default:
			sortNo = 7;
			break;
		}
		return sortNo;
	}

	/// <summary>
	/// Sorts in place by rank, then by quest ID ascending; (rank, ID) pairs (3,40), (0,90), (3,12)
	/// come out as (0,90), (3,12), (3,40).
	/// </summary>
	private void SortQuest(List<DispQuestInfo> questDigestList) {
		questDigestList.Sort((a, b) => {
			if(a._sortNo == b._sortNo) {
				return a._questID.CompareTo(b._questID);
			}
			return a._sortNo.CompareTo(b._sortNo);
		});
	}
}
