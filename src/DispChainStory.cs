/*
 * Holds the display state of one chain story: the selected index, clear count, story ID, quest
 * type and the per-quest display list. DeepCopy copies each list entry through
 * DispChainQuestInfo.DeepCopy, and the lookup methods index the list with bounds checks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DispChainStory
{
	#region public
	public int						_selectedIdx = 0;		// 現在選択されている番目(通常ストーリーでは-1=For~Story部がすでに終わっていることを示す/コラボストーリーでは-1=選択中ではない)
	public List<DispChainQuestInfo>	_diChainInfoList;		// 本来なら各エピソードごとなのだろうが、面倒なので自力で持つ
	public int						_clearCnt = 0;			// クリアしたクエストの数
	public int						_storyID = 0;			// チェインクエストの章
	public QuestType				_type = QuestType.None;
	#endregion
	

	#region public
	public DispChainStory DeepCopy()
	{
		DispChainStory dcwc = new DispChainStory();
		
		dcwc._selectedIdx = _selectedIdx;
		if (_diChainInfoList != null)
		{
			dcwc._diChainInfoList = new List<DispChainQuestInfo>();
			foreach(DispChainQuestInfo di in _diChainInfoList)
			{
				dcwc._diChainInfoList.Add(di.DeepCopy());
			}
		}
		dcwc._clearCnt = _clearCnt;
		dcwc._storyID = _storyID;
		dcwc._type = _type;
		
		return dcwc;
	}

	public DispChainQuestInfo GetActiveChainQuestInfo()
	{
		// Uses _clearCnt directly as the list index, so once _clearCnt equals the list count this
		// returns null.
		return GetDiChainQuestInfo(_clearCnt);
	}

	/// <summary>
	/// Returns null for a null list or an index outside 0 to Count - 1.
	/// </summary>
	public DispChainQuestInfo GetDiChainQuestInfo(int idx)
	{
		if (_diChainInfoList == null)
		{
			return null;
		}

		if (0 <= idx && idx < _diChainInfoList.Count)
		{
			DispChainQuestInfo cqi = _diChainInfoList[idx];
			return cqi;
		}

		return null;
	}
	#endregion
}
