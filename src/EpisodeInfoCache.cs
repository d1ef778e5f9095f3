/*
 * Builds a list of required and cleared step counts for each main episode chapter, which
 * GetChapterInfo reads by index. Refresh picks one of two builders. When DoExistMainQuest is true,
 * chapters before the current one count as fully cleared, the current one as in progress and later
 * ones as zero. Otherwise every chapter counts as fully cleared. Both builders clear the list
 * first, so indexes follow the episode array order of the latest Refresh.
 */
using UnityEngine;
using System.Collections.Generic;

public class EpisodeInfoCache
{
	public class ChapterInfo
	{
		public EpisodeInfo	_episodeInfo;

		public int	_total;				// 必須章数
		public int	_clearedTotal;		// クリア済み章数
	}

	private List<ChapterInfo> _chapterInfoList = new List<ChapterInfo>();

	public ChapterInfo GetChapterInfo(int chapterIdx)
	{
		// Throws if chapterIdx is outside the list built by the last Refresh; the list is empty
		// until Refresh has run.
		return _chapterInfoList[chapterIdx];
	}

	/// <summary>
	/// 更新
	/// </summary>
	public void Refresh()
	{
		EpisodeInfo[] episodeInfoArr = DataManager.episode.getMainEpisode();
		if( DataManager.quest.DoExistMainQuest() ){
			RefreshProcessing( episodeInfoArr, _chapterInfoList );
		}else{
			RefreshComplete( episodeInfoArr, _chapterInfoList );
		}
	}
	
	// 全クリしていない場合
	private void RefreshProcessing(EpisodeInfo[] episodeInfoArr, List<ChapterInfo> chapterInfoList)
	{
		daQuest questMgr = DataManager.quest;
		int questID = questMgr.GetMainQuestID();
		EpisodeDesc epiDesc = DataManager.episode.getEpisodeDesc( questID );
		// The episode reached by the current main quest and the step within it decide how each
		// chapter is counted below.
		int clearedEpiIdx = epiDesc.index;
		int clearedStep = epiDesc.step;
		chapterInfoList.Clear();
		for( int i=0; i<episodeInfoArr.Length; i++ ){
			EpisodeInfo epiInfo = episodeInfoArr[i];

			int total = 0;
			int clearedTotal = 0;
			if( i < clearedEpiIdx )
			{
				total = epiInfo.quest.Length;
				clearedTotal = total;
			}else if( i == clearedEpiIdx )
			{
				// Example: with step 3, the current chapter gets total 4 and cleared 3, so the
				// step in progress counts as required but not yet cleared.
				total = clearedStep + 1;
				clearedTotal = clearedStep;
			}else
			{
				// new章なのでtotal  = 0, clearedTotal = 0
			}

			ChapterInfo chapterInfo = new ChapterInfo();
			chapterInfo._total = total;
			chapterInfo._clearedTotal = clearedTotal;
			chapterInfo._episodeInfo = epiInfo;

			chapterInfoList.Add( chapterInfo );
		}
	}
	
	// 全クリしている場合
	private void RefreshComplete(EpisodeInfo[] episodeInfoArr, List<ChapterInfo> chapterInfoList)
	{
		chapterInfoList.Clear();
		foreach( EpisodeInfo epiInfo in episodeInfoArr ){
			int total = epiInfo.quest.Length;
			int clearedTotal = total;

			ChapterInfo chapterInfo = new ChapterInfo();
			chapterInfo._total = total;
			chapterInfo._clearedTotal = clearedTotal;
			chapterInfo._episodeInfo = epiInfo;

			chapterInfoList.Add( chapterInfo );
		}
	}
}
