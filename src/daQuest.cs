/*
 * Keeps quest master digests keyed by quest id, with free quests also grouped by area and place.
 * It also keeps player progress in public lists that callers fill. UpdateMainQuest picks the next
 * main quest from the main list. When isQuestUpdated is set, updateMap rebuilds a per-location
 * progress cache and the id-to-current lookup that findCurrent and isPlayable use. enterQuest and
 * exitQuest track the last played quest and its result, and finished quests are recorded by type
 * for isCleared.
 */
using MiniJSON;
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;


public class daQuest
{
	/// <summary>
	/// Set by UpdateMainQuest from the head of _mainQuestList, and cleared by ClearProgress.
	/// </summary>
	private QuestDigest _nextMainQuestDigest;
	private QuestCurrent _nextMainQuestCurrent;

	private QuestCurrent[] _appendedCharaQuestArr;

	private Dictionary<int, QuestDigest> _questDigestHash = new Dictionary<int, QuestDigest>();

	private Dictionary<int, List<QuestDigest>> _freeQuestDigestHash = new Dictionary<int, List<QuestDigest>>();

	public List<QuestCurrent> _mainQuestList = new List<QuestCurrent>();

	public List<QuestCurrent> _charaQuestList = new List<QuestCurrent>();

	public List<QuestCurrent> _otherQuestList = new List<QuestCurrent>();

	public List<QuestCurrent> _limitedQuestList = new List<QuestCurrent>();

	public List<QuestCurrent> _greatBtlQuestList = new List<QuestCurrent>();

	public List<QuestCurrent> _chainCollaboList = new List<QuestCurrent>();

	public List<QuestCurrent> _chainEventList = new List<QuestCurrent>();

	private Dictionary<int, QuestCurrent> _questCurrentHash = new Dictionary<int, QuestCurrent>();

	/// <summary>
	/// Keyed by CalcQuestProgressKey. updateMap empties the lists but keeps the keys, so a location
	/// with nothing left maps to an empty list, not null.
	/// </summary>
	private Dictionary<int, List<QuestProgressInfo>> _questProgressCache = new Dictionary<int, List<QuestProgressInfo>>();

	/// <summary>
	/// Maps a character quest id to its episode owner id. UpdateCharaQuest fills it and never
	/// replaces an existing entry.
	/// </summary>
	private Dictionary<int, int> _questOwnerHash = new Dictionary<int, int>();

	private QuestProgressInfo _lastPlayedQuest;

	public QuestMainLast questMainLast = new QuestMainLast();

	private BattleResult mLastPlayedQuestResult;

	public QuestMessageList[] questMessageList;

	public QuestPartList[] questPartList;

	public ItemDetail _lastCompletedReward;

	/// <summary>
	/// Finished quest ids grouped by quest type value; isCleared searches every group.
	/// </summary>
	private Dictionary<int, List<int>> _questFinished = new Dictionary<int, List<int>>();

	public MapConstants.MapBattleResult _lastPlayedQuestResult
	{
		get
		{
			// Any result that BattleResultExt does not treat as a win reports Lose, including the
			// default before any exitQuest call.
			MapConstants.MapBattleResult result = MapConstants.MapBattleResult.Lose;
			if (BattleResultExt.IsWin(this.mLastPlayedQuestResult))
			{
				result = MapConstants.MapBattleResult.Win;
			}
			return result;
		}
	}

	public bool isQuestUpdated
	{
		get;
		set;
	}

	public daQuest()
	{
		this.ClearMasterData();
	}

	public void ClearProgress()
	{
		this._questCurrentHash.Clear();
		this._questOwnerHash.Clear();
		this._mainQuestList.Clear();
		this._charaQuestList.Clear();
		this._otherQuestList.Clear();
		this._limitedQuestList.Clear();
		this._greatBtlQuestList.Clear();
		this._chainCollaboList.Clear();
		this._chainEventList.Clear();
		this._questProgressCache.Clear();
		this._questFinished.Clear();
		this._lastPlayedQuest = null;
		this._nextMainQuestDigest = null;
		this._nextMainQuestCurrent = null;
	}

	public void ClearMasterData()
	{
		this._questDigestHash.Clear();
		this._freeQuestDigestHash.Clear();
	}

	[System.Obsolete]
	public void clearNewChampaignQuestList()
	{
	}

	public QuestType getType(int qid)
	{
		QuestDigest questDigest = this.findDigest(qid);
		if (questDigest == null)
		{
			return QuestType.None;
		}
		return questDigest.type;
	}

	public bool isPlayable(int questID)
	{
		// A quest is playable only when it has a digest and also an entry in the current lookup
		// that updateMap rebuilds.
		return this.isQuestExist(questID) && this._questCurrentHash.ContainsKey(questID);
	}

	public QuestDigest[] findAppendSkill(int charaID)
	{
		List<QuestDigest> list = new List<QuestDigest>();
		foreach (KeyValuePair<int, QuestDigest> current in this._questDigestHash)
		{
			if (current.Value.append_skill != null)
			{
				if (current.Value.append_skill.cid == charaID)
				{
					list.Add(current.Value);
				}
			}
		}
		// Results are ordered by append_skill.idx ascending, using the difference of the two
		// indexes.
		list.Sort(new Comparison<QuestDigest>(daQuest.CompareBySkillIndex));
		return list.ToArray();
	}

	private static int CompareBySkillIndex(QuestDigest a, QuestDigest b)
	{
		return a.append_skill.idx - b.append_skill.idx;
	}

	public List<QuestDigest> getCharaQuestDiff()
	{
		List<QuestDigest> list = new List<QuestDigest>();
		if (this._appendedCharaQuestArr != null)
		{
			QuestCurrent[] appendedCharaQuestArr = this._appendedCharaQuestArr;
			for (int i = 0; i < appendedCharaQuestArr.Length; i++)
			{
				QuestCurrent questCurrent = appendedCharaQuestArr[i];
				// findDigest returns null for an unknown id, and that null is still added, so the
				// list may hold nulls.
				QuestDigest item = this.findDigest(questCurrent.id);
				list.Add(item);
			}
		}
		return list;
	}

	public void swapAppendedCharaQuestCache(QuestCurrent[] appendedCharaQuest)
	{
		this._appendedCharaQuestArr = appendedCharaQuest;
	}

	public List<QuestProgressInfo> GetFreeQuestDigestList(int areaID, int placeID)
	{
		// Builds a new list of progress pairs on each call; free quests without player progress
		// get a null current.
		int key = this.CalcQuestProgressKey(areaID, placeID);
		if (this._freeQuestDigestHash.ContainsKey(key))
		{
			List<QuestProgressInfo> list = new List<QuestProgressInfo>();
			foreach (QuestDigest current in this._freeQuestDigestHash[key])
			{
				list.Add(QuestProgressInfo.Create(current, this.findCurrent(current.quest_id)));
			}
			return list;
		}
		return null;
	}

	public void createQuestDigest(List<object> questAllList)
	{
		// The outer index is the group number: it becomes each entry's QuestType, and group 4 also
		// feeds the free-quest grouping. The order of questAllList therefore decides each quest's
		// type.
		for (int i = 0; i < questAllList.Count; i++)
		{
			List<object> list = questAllList[i] as List<object>;
			QuestDigest[] array = Json.ToObjectArray<QuestDigest[]>(list);
			if (array != null)
			{
				QuestDigest[] array2 = array;
				for (int j = 0; j < array2.Length; j++)
				{
					QuestDigest questDigest = array2[j];
					// Gives up the rest of this thread's time slice between entries.
					Thread.Sleep(0);
					if (questDigest != null)
					{
						questDigest.type = (QuestType)i;
						// When a quest id repeats, the first digest is kept and later ones are
						// dropped.
						if (!this._questDigestHash.ContainsKey(questDigest.quest_id))
						{
							this._questDigestHash.Add(questDigest.quest_id, questDigest);
						}
					}
				}
			}
			// array here holds the entries of group 4 just parsed. If that group failed to parse,
			// it is null and the grouping is cleared and left empty.
			if (i == 4)
			{
				this.CreateFreeQuestDigestHash(array, this._freeQuestDigestHash);
			}
		}
	}

	private void CreateFreeQuestDigestHash(QuestDigest[] qdArr, Dictionary<int, List<QuestDigest>> freeQDHash)
	{
		freeQDHash.Clear();
		if (qdArr == null)
		{
			return;
		}
		QuestDigest[] array = qdArr;
		for (int i = 0; i < array.Length; i++)
		{
			QuestDigest questDigest = array[i];
			if (questDigest == null)
			{
				// A null entry stops the grouping, so entries after it are not grouped.
				break;
			}
			List<QuestDigest> orCreateQuestDigestList = this.GetOrCreateQuestDigestList(questDigest.area_id, questDigest.place_id, freeQDHash);
			orCreateQuestDigestList.Add(questDigest);
		}
	}

	private List<QuestDigest> GetOrCreateQuestDigestList(int areaID, int placeID, Dictionary<int, List<QuestDigest>> freeQDHash)
	{
		int key = this.CalcQuestProgressKey(areaID, placeID);
		if (!freeQDHash.ContainsKey(key))
		{
			freeQDHash.Add(key, new List<QuestDigest>());
		}
		return freeQDHash[key];
	}

	public int GetQuestOwnerID(int qid)
	{
		if (this._questOwnerHash.ContainsKey(qid))
		{
			return this._questOwnerHash[qid];
		}
		return 0;
	}

	public bool DoExistMainQuest()
	{
		return this._nextMainQuestDigest != null;
	}

	public bool DoExistMainQuest(int areaID, int placeID)
	{
		if (this._nextMainQuestDigest == null)
		{
			return false;
		}
		if (this._nextMainQuestDigest.area_id != areaID)
		{
			return false;
		}
		if (this._nextMainQuestDigest.place_id != placeID)
		{
			return false;
		}
		return true;
	}

	public int GetMainQuestAreaID()
	{
		return (this._nextMainQuestDigest == null) ? 0 : this._nextMainQuestDigest.area_id;
	}

	public int GetMainQuestPlaceID()
	{
		return (this._nextMainQuestDigest == null) ? 0 : this._nextMainQuestDigest.place_id;
	}

	public bool GetMainQuestAreaAndPlaceID(ref int areaID, ref int placeID)
	{
		if (this._nextMainQuestDigest != null)
		{
			areaID = this._nextMainQuestDigest.area_id;
			placeID = this._nextMainQuestDigest.place_id;
			return true;
		}
		return false;
	}

	public int GetMainQuestID()
	{
		return (this._nextMainQuestDigest == null) ? 0 : this._nextMainQuestDigest.quest_id;
	}

	public QuestProgressInfo GetMainQuestProgressInfo()
	{
		return QuestProgressInfo.Create(this._nextMainQuestDigest, this._nextMainQuestCurrent);
	}

	public string GetMainQuestYear()
	{
		QuestDigest nextMainQuestDigest = this._nextMainQuestDigest;
		// Expects the next main quest to exist and to have a current entry. current_chapter turns
		// -1 into 0 before it indexes disp_year_list.
		QuestCurrent questCurrent = this.findCurrent(nextMainQuestDigest.quest_id);
		int current_chapter = questCurrent.current_chapter;
		string[] disp_year_list = nextMainQuestDigest.disp_year_list;
		if (disp_year_list != null && 0 <= current_chapter && current_chapter < disp_year_list.Length)
		{
			return disp_year_list[current_chapter];
		}
		return null;
	}

	public QuestDigest nextMainQuest
	{
		get
		{
			return this._nextMainQuestDigest;
		}
	}

	public QuestProgressInfo lastPlayedQuest
	{
		get
		{
			return this._lastPlayedQuest;
		}
	}

	public void enterQuest(int questID)
	{
		// -1 clears the last played quest; other ids store a new digest/current pair, or null for
		// an unknown id.
		if (questID == -1)
		{
			this._lastPlayedQuest = null;
			return;
		}
		this._lastPlayedQuest = this.getDigestProgress(questID);
	}

	public void exitQuest(BattleResult res)
	{
		// The result is stored before the checks, so _lastPlayedQuestResult reflects every exit,
		// even one that records nothing.
		this.mLastPlayedQuestResult = res;
		QuestDigest questDigest = this._lastPlayedQuest._qd;
		if (questDigest == null)
		{
			return;
		}
		if (!BattleResultExt.IsWin(res))
		{
			return;
		}
		this.ExitQuestImpl(questDigest);
	}

	public void exitQuest(DramaResult res)
	{
		QuestDigest questDigest = this._lastPlayedQuest._qd;
		if (questDigest == null)
		{
			return;
		}
		if (res != DramaResult.OK)
		{
			return;
		}
		this.ExitQuestImpl(questDigest);
	}

	private void ExitQuestImpl(QuestDigest qd)
	{
		QuestType type = qd.type;
		if (type == QuestType.Free)
		{
			QuestCurrent questCurrent = this.findCurrent(qd.quest_id);
			if (questCurrent == null)
			{
				return;
			}
		}
		else
		{
			int quest_id = qd.quest_id;
			QuestCurrent questCurrent = this.findCurrent(quest_id);
			// A non-free quest is recorded as finished only when it has no current entry and its
			// type is None or LiveChara. It goes under its digest type, which isCleared then
			// finds.
			if (questCurrent == null && (type == QuestType.None || type == QuestType.LiveChara))
			{
				this.AddFinishedQuest((int)qd.type, quest_id);
			}
		}
	}

	public bool DoExistMeetLiveQuest(int cid)
	{
		EpisodeInfo[] relaterEpisode = DataManager.episode.getRelaterEpisode(cid);
		if (relaterEpisode == null)
		{
			return false;
		}
		EpisodeInfo[] array = relaterEpisode;
		for (int i = 0; i < array.Length; i++)
		{
			EpisodeInfo episodeInfo = array[i];
			if (episodeInfo != null)
			{
				if (episodeInfo.quest != null)
				{
					// Only the first quest id of each episode is checked; any episode whose first
					// quest has a current entry gives true.
					int num = episodeInfo.quest[0];
					QuestCurrent questCurrent = this.findCurrent(num);
					if (questCurrent != null)
					{
						return true;
					}
				}
			}
		}
		return false;
	}

	public void UpdateMainQuest()
	{
		// The first entry of the main list becomes the next main quest, and its digest is looked
		// up by id; an empty list clears both.
		if (this._mainQuestList.Count >= 1)
		{
			this._nextMainQuestCurrent = this._mainQuestList[0];
			this._nextMainQuestDigest = this.findDigest(this._nextMainQuestCurrent.id);
		}
		else
		{
			this._nextMainQuestCurrent = null;
			this._nextMainQuestDigest = null;
		}
	}

	public void UpdateCharaQuest(QuestCurrent[] qcArr)
	{
		daEpisode episode = DataManager.episode;
		QuestCurrent[] array = qcArr;
		for (int i = 0; i < array.Length; i++)
		{
			QuestCurrent questCurrent = array[i];
			if (questCurrent != null)
			{
				if (questCurrent.type == QuestType.LiveChara || questCurrent.type == QuestType.HeroChara)
				{
					int id = questCurrent.id;
					if (!this._questOwnerHash.ContainsKey(id))
					{
						int value = episode.FindEpisodeOwnerID(id, questCurrent.type);
						this._questOwnerHash.Add(id, value);
					}
				}
			}
		}
	}

	public void updateMap()
	{
		// Does nothing unless isQuestUpdated was set, and clears that flag at the end, so each
		// change to the lists leads to one rebuild.
		if (!this.isQuestUpdated)
		{
			return;
		}
		Dictionary<int, List<QuestProgressInfo>>.ValueCollection values = this._questProgressCache.Values;
		foreach (List<QuestProgressInfo> current in values)
		{
			current.Clear();
		}
		if (this._nextMainQuestCurrent != null && this._nextMainQuestDigest != null)
		{
			// The main quest goes into its location list first, then other quests, then LiveChara
			// quests from the chara list, in list order.
			List<QuestProgressInfo> orCreateQuestProgressList = this.GetOrCreateQuestProgressList(this._nextMainQuestDigest.area_id, this._nextMainQuestDigest.place_id);
			orCreateQuestProgressList.Add(QuestProgressInfo.Create(this._nextMainQuestDigest, this._nextMainQuestCurrent));
		}
		foreach (QuestCurrent current2 in this._otherQuestList)
		{
			int id = current2.id;
			QuestDigest questDigest = this.findDigest(id);
			List<QuestProgressInfo> orCreateQuestProgressList2 = this.GetOrCreateQuestProgressList(questDigest.area_id, questDigest.place_id);
			orCreateQuestProgressList2.Add(QuestProgressInfo.Create(questDigest, current2));
		}
		foreach (QuestCurrent current3 in this._charaQuestList)
		{
			if (current3.type == QuestType.LiveChara)
			{
				int id2 = current3.id;
				QuestDigest questDigest2 = this.findDigest(id2);
				List<QuestProgressInfo> orCreateQuestProgressList3 = this.GetOrCreateQuestProgressList(questDigest2.area_id, questDigest2.place_id);
				orCreateQuestProgressList3.Add(QuestProgressInfo.Create(questDigest2, current3));
			}
		}
		// The lookup is rebuilt from the lists in a fixed order. Because AddQuestCurrentToHash
		// skips ids already present, an id found in more than one list keeps the entry from the
		// earliest source, with the main quest first.
		this._questCurrentHash.Clear();
		if (this._nextMainQuestCurrent != null && !this._questCurrentHash.ContainsKey(this._nextMainQuestCurrent.id))
		{
			this._questCurrentHash.Add(this._nextMainQuestCurrent.id, this._nextMainQuestCurrent);
		}
		this.AddQuestCurrentToHash(this._otherQuestList);
		this.AddQuestCurrentToHash(this._charaQuestList);
		this.AddQuestCurrentToHash(this._limitedQuestList);
		this.AddQuestCurrentToHash(this._greatBtlQuestList);
		this.AddQuestCurrentToHash(this._chainCollaboList);
		this.AddQuestCurrentToHash(this._chainEventList);
		this.isQuestUpdated = false;
	}

	private void AddQuestCurrentToHash(List<QuestCurrent> qcList)
	{
		foreach (QuestCurrent current in qcList)
		{
			int id = current.id;
			if (!this._questCurrentHash.ContainsKey(id))
			{
				this._questCurrentHash.Add(id, current);
			}
		}
	}

	private List<QuestProgressInfo> GetOrCreateQuestProgressList(int areaID, int placeID)
	{
		int key = this.CalcQuestProgressKey(areaID, placeID);
		if (!this._questProgressCache.ContainsKey(key))
		{
			this._questProgressCache.Add(key, new List<QuestProgressInfo>());
		}
		return this._questProgressCache[key];
	}

	public List<QuestProgressInfo> GetQuestProgressList(int areaID, int placeID)
	{
		int key = this.CalcQuestProgressKey(areaID, placeID);
		if (this._questProgressCache.ContainsKey(key))
		{
			return this._questProgressCache[key];
		}
		return null;
	}

	private int CalcQuestProgressKey(int areaID, int placeID)
	{
		// Combines the two ids into one key; for example, area 3, place 7 gives 307.
		return areaID * 100 + placeID;
	}

	public bool isQuestExist(int questId)
	{
		return this._questDigestHash.ContainsKey(questId);
	}

	public QuestDigest findDigest(int questId)
	{
		QuestDigest questDigest = null;
		if (this._questDigestHash.ContainsKey(questId))
		{
			questDigest = this._questDigestHash[questId];
		}
		return questDigest;
	}

	public QuestProgressInfo getDigestProgress(int questId)
	{
		QuestProgressInfo questProgressInfo = null;
		if (this._questDigestHash.ContainsKey(questId))
		{
			questProgressInfo = QuestProgressInfo.Create(this._questDigestHash[questId], this.findCurrent(questId));
		}
		return questProgressInfo;
	}

	public QuestCurrent findCurrent(int questId)
	{
		if (this._questCurrentHash.ContainsKey(questId))
		{
			return this._questCurrentHash[questId];
		}
		return null;
	}

	/// <summary>
	/// Adds or overwrites the entry for this id; updateMap replaces the whole lookup again on its
	/// next rebuild.
	/// </summary>
	public void registerQuestCurrent(QuestCurrent questCurrent, daQuest.RegisterType type)
	{
		int id = questCurrent.id;
		if (this._questCurrentHash.ContainsKey(id))
		{
			this._questCurrentHash[id] = questCurrent;
		}
		else
		{
			this._questCurrentHash.Add(id, questCurrent);
		}
	}

	public void appendQuestCurrent(QuestCurrent questCurrent)
	{
		int id = questCurrent.id;
		// Unlike registerQuestCurrent, this keeps an existing entry for the same id.
		if (!this._questCurrentHash.ContainsKey(id))
		{
			this._questCurrentHash.Add(id, questCurrent);
		}
	}

	public void removeQuestCurrent(int questId)
	{
		this._questCurrentHash.Remove(questId);
	}

	public void CheckQuestFinished(object data)
	{
		List<object> list = data as List<object>;
		// Replaces all finished records. An entry missing quest_id or quest_type stays at -1 and
		// is skipped.
		this._questFinished.Clear();
		foreach (object current in list)
		{
			Dictionary<string, object> dictionary = current as Dictionary<string, object>;
			int num = -1;
			int num2 = -1;
			if (dictionary.ContainsKey("quest_id"))
			{
				num = int.Parse(dictionary["quest_id"].ToString());
			}
			if (dictionary.ContainsKey("quest_type"))
			{
				num2 = int.Parse(dictionary["quest_type"].ToString());
			}
			if (num != -1 && num2 != -1)
			{
				this.AddFinishedQuest(num2, num);
			}
		}
	}

	private void AddFinishedQuest(int type, int qid)
	{
		// Creates the list for a type on first use. Repeated ids are appended again, not merged.
		if (!this._questFinished.ContainsKey(type))
		{
			List<int> list = new List<int>();
			list.Add(qid);
			this._questFinished.Add(type, list);
		}
		else
		{
			this._questFinished[type].Add(qid);
		}
	}

	public bool isCleared(int qid)
	{
		foreach (KeyValuePair<int, List<int>> current in this._questFinished)
		{
			if (current.Value.Contains(qid))
			{
				return true;
			}
		}
		return false;
	}

	public enum RegisterType
	{
		Replace,
		Override
	}
}
