/*
 * Builds the list of DispChainQuestInfo for one chain story at construction time. Refresh looks up
 * the story's master data and episode quest list, reads the clear count, and calls CreateDiInfo
 * for each quest ID. It skips the opening entry when the story has one, and any quest without a
 * digest. CreateDiInfo derives each quest's state from its index relative to the clear count,
 * drops the gate on the previous chain quest, and for a locked current quest marks which
 * conditions are met. GetDispInfoList returns the internal list itself, so callers share it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class DispChainQuestInfoCache
{
	#region private
	List<DispChainQuestInfo>		_diInfoList = new List<DispChainQuestInfo>();

	/// <summary>
	/// Removes quest conditions on the chain's previous quest, qidArr[idx - 1]. For idx 2 with
	/// qidArr {10, 11, 12}, a quest condition on 11 is dropped and all others are kept. Index 0, an
	/// out-of-range previous index, or no conditions return the input array itself; otherwise a new
	/// array is returned.
	/// </summary>
	QDCondition[] GetConditionsWithoutChainQuest(QDCondition[] origConditionArr, int[] qidArr, int idx)
	{
		// 同じチェインストーリー内のクエストの条件をカットしたデータを出す
		
		if (origConditionArr == null || origConditionArr.Length == 0)
		{
			return origConditionArr;
		}
		
		int		beforeQuestID = 0;
		int		i = (idx - 1);
		if (i < 0 || qidArr.Length <= i)

		{
			// beforeQuestIDはない
			return origConditionArr;
		}
		else
		{
			// beforeQuestIDはある
			beforeQuestID = qidArr[i];
		}

		return origConditionArr.Where( p => ! ((p.type == QDCondition.Type.quest) && (p.id == beforeQuestID))).ToArray();
	}

	/// <summary>
	/// Flags each condition as met when a finished condition has the same id, type and val. With no
	/// finished conditions every flag is false, null entries in condArr stay false, and a null
	/// condArr gives null.
	/// </summary>
	bool[] GetConditionClearArr(QDCondition[] condArr, GameFinishedCondition[] gaFinishedCondArr)
	{
		if (condArr == null)
		{
			return null;
		}

		bool[]	clearArr = new bool[condArr.Length];
		
		if (gaFinishedCondArr == null)
		{
			return clearArr;
		}

		for(int i=0; i<condArr.Length; i++)
		{
			QDCondition cond = condArr[i];
			if (cond == null)
			{
				continue;
			}

			clearArr[i] = Array.Exists( gaFinishedCondArr, p => ((p != null) && (p.id == cond.id) && (p.type == cond.type) && (p.val == cond.val)));
		}
		
		return clearArr;
	}

	/// <summary>
	/// Builds the entry for qidArr[i], or returns null when the quest has no digest. Its state
	/// follows from i against clearCnt: with clearCnt 2, indices 0 and 1 are cleared (shown as Open
	/// when the story is repeatable), index 2 is current, and index 3 onward is closed and locked.
	/// </summary>
	DispChainQuestInfo CreateDiInfo(int i, int episodeNum, int clearCnt, int[] qidArr, GameFinishedCondition[] gaFinishedCondArr, bool bRepeat, string unit)
	{
		int qid = qidArr[i];
		QuestDigest qd = DataManager.quest.findDigest(qid);
		if (qd == null)
		{
			return null;
		}

		DispChainQuestInfo diInfo = new DispChainQuestInfo();

		diInfo._chapterTotal = qd.chapter_cnt;
		diInfo._hasBattle = (qd.kind_prm == QuestKindPrm.Battle);
		diInfo._containRaidCondition = DoContainRaidCondition( qd.conditions);
		diInfo._name = qd.name;
		diInfo._unit = unit;
		diInfo._conditionArr = GetConditionsWithoutChainQuest(qd.conditions, qidArr, i);
		
		if (i < clearCnt)		// クリア済クエスト
		{
			if (bRepeat)
			{
				diInfo._state = DispChainQuestInfo.State.Open;
			}
			else
			{
				diInfo._state = DispChainQuestInfo.State.Cleared;
			}
			diInfo._lock = false;
			diInfo._conditionClearArr = null;
			diInfo._stepNow = qd.chapter_cnt;		// クエストは最終章まで進行ずみ
			
			// Cleared quests show the last score in the list.
			if ((qd.score_list != null) && (qd.score_list.Length >= 1))
			{
				diInfo._score = qd.score_list[qd.score_list.Length - 1];
			}
		}
		else if (i == clearCnt)		// 現在進行中クエスト
		{
			diInfo._state = DispChainQuestInfo.State.Open;

			// A current quest with progress data is unlocked at its played chapter and shows the
			// score for its current chapter. Without progress data it stays locked and gets flags
			// showing which of its conditions are met.
			QuestCurrent	curr = DataManager.quest.findCurrent(qid);
			if (curr != null)
			{
				diInfo._lock = false;
				diInfo._conditionClearArr = null;
				diInfo._stepNow = curr.stepNow;		// 実際に遊んでいる章

				int	curChapterIdx = curr.current_chapter;
				if (qd.score_list != null)
				{
					if ( 0 <= curChapterIdx && curChapterIdx < qd.score_list.Length)
					{
						diInfo._score = qd.score_list[curChapterIdx];
					}
				}
			}
			else
			{
				diInfo._lock = true;
				diInfo._conditionClearArr = GetConditionClearArr(diInfo._conditionArr, gaFinishedCondArr);
				diInfo._stepNow = 0;				// 現在1章がアクティブ
			}
		}
		else
		{
			diInfo._state = DispChainQuestInfo.State.Close;
			diInfo._lock = true;
			diInfo._conditionClearArr = null;
			diInfo._stepNow = 0;
		}
		
		diInfo._questID = qd.quest_id;
		diInfo._rewardBoxData = qd.reward_data;
		diInfo._episodeNum = episodeNum;		// これは章の番目（襲来で避ける必要があった）
		diInfo._stamina = qd.stamina;
		
		return diInfo;
	}
	
	/// <summary>
	/// Returns true if any non-null condition is of type raid.
	/// </summary>
	bool	DoContainRaidCondition(QDCondition[] conditionArr)
	{
		if (conditionArr == null)
		{
			return false;
		}

		foreach (QDCondition cond in conditionArr)
		{
			if (cond == null)
			{
				continue;
			}
			
			if (cond.type == QDCondition.Type.raid)
			{
				return true;
			}
		}

		return false;
	}
	#endregion


	#region public
	/// <summary>
	/// The list is filled once here; nothing else in this class calls Refresh.
	/// </summary>
	public DispChainQuestInfoCache(int storyID, GameFinishedCondition[] gaFinishedCondArr)
	{
		Refresh(storyID, gaFinishedCondArr);
	}

	public List<DispChainQuestInfo>	GetDispInfoList()
	{
		return _diInfoList;
	}
	#endregion


	#region private
	/// <summary>
	/// When master data, episode info or its quest list is missing, the method returns before
	/// clearing, leaving the list as it was.
	/// </summary>
	private void Refresh(int storyID, GameFinishedCondition[] gaFinishedCondArr)
	{
		daChainStory daCStory = DataManager.chainStory;
		
		MstChainStoryInfo mstChainInfo = daCStory.FindMstData(storyID);
		if (mstChainInfo == null)
		{
			return;
		}
		
		daEpisode daEpi = DataManager.episode;
		EpisodeInfo episodeInfo = daEpi.FindChainStoryEpisodeInfo(storyID, mstChainInfo.type);
		if (episodeInfo == null)
		{
			return;
		}
		
		int[]			qidArr = episodeInfo.quest;
		if (qidArr == null)
		{
			return;
		}

		_diInfoList.Clear();

		int		clearCnt = daCStory.FindClearCnt(storyID);

		//                  00 01 02
		// qidArr内の要素数は 1, 2, 2
		// 本当のエピソード番号は 0, 1, 1
		int		epiNum = 0;
		// epiNum advances before the entry is built, and also when CreateDiInfo then returns null.
		// Episode numbers therefore follow positions in qidArr rather than list positions: with an
		// opening, qidArr index 1 gets episode 1 and list position 0.
		for(int i=0; i<qidArr.Length; i++)
		{
			if (i == 0 && mstChainInfo.DoExistOpening())
			{
				// 最初=イントロ部なら無視
				continue;
			}
			else
			{
				++epiNum;
			}

			DispChainQuestInfo diInfo = CreateDiInfo(i, epiNum, clearCnt, qidArr, gaFinishedCondArr, mstChainInfo.quest_repeat, mstChainInfo.unit);
			if (diInfo == null)
			{
				continue;
			}

			_diInfoList.Add(diInfo);
		}
	}
	#endregion
}
