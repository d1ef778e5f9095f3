/*
 * Builds a progress record for each player character whose first related episode has at least one
 * cleared quest. Refresh walks the player's characters and skips any with no related episodes. For
 * the rest it counts the cleared quest IDs of the first episode and keeps the character only if
 * that count is above zero.
 */
using UnityEngine;
using System.Collections.Generic;

public class LiveEpisodeInfoCache
{
	public class LiveInfo
	{
		public int			_cid;
		public EpisodeInfo	_episodeInfo;

		public int	_total;
		public int	_clearedTotal;
	}

	private List<LiveInfo> _chapterInfoList = new List<LiveInfo>();

	public bool IsExistAny()
	{
		return _chapterInfoList.Count >= 1;
	}

	public List<LiveInfo> GetLiveInfoList()
	{
		// Returns the internal list itself, so the next Refresh clears and refills the list the
		// caller holds.
		return _chapterInfoList;
	}

	public LiveInfo GetLiveInfo(int idx)
	{
		return _chapterInfoList[idx];
	}

	public void Refresh()
	{
		_chapterInfoList.Clear();
		daQuest questMgr = DataManager.quest;
		daEpisode episodeMgr = DataManager.episode;
		CharaInfo[] charaArr = DataManager.user.player.chara;
		foreach( CharaInfo chara in charaArr ){
			int cid = chara.ID;
			EpisodeInfo[] episodes = episodeMgr.getRelaterEpisode( cid );
			if( episodes == null ){
				continue;
			}
			EpisodeInfo epiInfo = episodes[0];
			int[] questIDArr = epiInfo.quest;
			int clearedTotal = 0;
			foreach( int qid in questIDArr ){
				if( questMgr.isCleared( qid ) ){
					clearedTotal++;
				}
			}
			// Characters with nothing cleared are left out, so IsExistAny becomes true only once
			// some related quest has been cleared.
			if( clearedTotal == 0 ){
				continue;
			}

			LiveInfo liveInfo = new LiveInfo();
			liveInfo._cid = cid;
			liveInfo._episodeInfo = epiInfo;
			liveInfo._total = questIDArr.Length;
			liveInfo._clearedTotal = clearedTotal;

			_chapterInfoList.Add( liveInfo );
		}
	}
}
