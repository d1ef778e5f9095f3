/*
 * Caches hero display records grouped by area, plus per-area and all-area digests of summed level,
 * owned count, hero count and the count shown on the option screen. The constructor creates an
 * empty list and digest for each area in the map data. Refresh refills each area's list from the
 * hero parameter table, appends the lists to a combined list and folds the area digests into the
 * totals. Area ID 0 means all areas in both getters.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class OptionRevenantInfoCache
{
	public class AreaDigest
	{
		public int _accumlatedLV ;
		public int _heroTotal ;
		/// <summary>
		/// These defaults of 1 last only until Refresh overwrites them with real counts.
		/// </summary>
		public int _heroMax = 1;
		public int _inDispMax = 1;
	}

	private List<OptionRevenantCharList.HeroInfo> _heroInfoAllArray;
	private Dictionary<int, List<OptionRevenantCharList.HeroInfo>> _heroInfoArrDic = new Dictionary<int, List<OptionRevenantCharList.HeroInfo>>();
	private Dictionary<int, AreaDigest> _areaDigestDic = new Dictionary<int, AreaDigest>();

	public OptionRevenantInfoCache()
	{
		if (DataManager.map != null)
		{
			daAreaInfo[] areas = DataManager.map.getAreas();
			if (areas != null)
			{
				foreach (var areaInfo in areas)
				{
					int areaID = areaInfo.areaId;
					_heroInfoArrDic.Add(areaID, new List<OptionRevenantCharList.HeroInfo>());
					_areaDigestDic.Add(areaID, new AreaDigest());
				}
			}
		}
		_heroInfoAllArray = new List<OptionRevenantCharList.HeroInfo>();
	}

	public int _accumlatedLV{ get; private set;}
	public int _heroTotal{ get; private set;}
	public int _heroMax{ get; private set;}
	public int _inDispMax{ get; private set;}

	// Caller巡回ディクショナリ参照禁止
	public AreaDigest GetAreaDigest(int areaID)
	{
		AreaDigest ad = new AreaDigest();
		// For area 0 a new digest is filled from the totals. Otherwise the stored digest object
		// itself is returned, so the caller sees later Refresh changes, and an unknown ID yields
		// null.
		if( areaID == 0 ){
			// 全部
			ad._accumlatedLV = _accumlatedLV;
			ad._heroMax = _heroMax;
			ad._inDispMax = _inDispMax;
			ad._heroTotal = _heroTotal;
		}else{
			_areaDigestDic.TryGetValue( areaID, out ad );
			Debug.Assert( ad != null );
		}
		return ad;
	}

	// Caller巡回ディクショナリ参照禁止
	public List<OptionRevenantCharList.HeroInfo> GetHeroInfoArr(int areaID, int rareFilter=0)
	{
		// Both paths return a cached list itself, which Refresh clears and refills in place; an
		// unknown area ID yields null.
		if (areaID == 0)
		{
			//全部
			return _heroInfoAllArray;
		}
		List<OptionRevenantCharList.HeroInfo> heroInfos;
		_heroInfoArrDic.TryGetValue( areaID, out heroInfos );
		Debug.Assert( heroInfos != null );
		return heroInfos;
	}

	public void Refresh()
	{
		// The combined list and each per-area list are cleared before being rebuilt.
		this._heroInfoAllArray.Clear();
		// Only list contents change here, never the dictionary's keys, so the same key collection
		// can be walked three times in this method.
		var areaKeys = this._heroInfoArrDic.Keys;
		foreach (int areaID in areaKeys)
		{
			List<OptionRevenantCharList.HeroInfo> heroInfoList = this._heroInfoArrDic[areaID];
			heroInfoList.Clear();
			RefreshHeroInfoList(areaID, heroInfoList);
			this._heroInfoAllArray.AddRange(heroInfoList);
		}

		foreach (int areaID in areaKeys)
		{
			List<OptionRevenantCharList.HeroInfo> heroInfoList = this._heroInfoArrDic[areaID];
			int totalAreaLV = 0;
			AreaDigest ad = this._areaDigestDic[areaID];
			// Unowned heroes add whatever _lv their record starts with, since RefreshHeroInfoList
			// sets _lv only for owned heroes.
			heroInfoList.ForEach((OptionRevenantCharList.HeroInfo p) => {
				totalAreaLV += p._lv;
				} );
			ad._accumlatedLV = totalAreaLV;
			// Owned means the player has card progress for the hero, while _heroMax counts every
			// hero of the area, owned or not.
			ad._heroTotal = heroInfoList.Where( (OptionRevenantCharList.HeroInfo heroInfo) => heroInfo._hasOwned ).Count();
			ad._heroMax = heroInfoList.Count;
			ad._inDispMax = heroInfoList.Where( (OptionRevenantCharList.HeroInfo heroInfo) => heroInfo._heroCharaParam.IsDispAtOption() ).Count();
		}

		// Totals are reset before the fold so repeated Refresh calls do not accumulate. Example:
		// areas with summed levels 10 and 25 give _accumlatedLV 35.
		this._accumlatedLV = 0;
		this._heroTotal = 0;
		this._heroMax = 0;
		this._inDispMax = 0;

		// fold
		foreach(int areaID in areaKeys){
			AreaDigest ad = this._areaDigestDic[areaID];
			this._accumlatedLV += ad._accumlatedLV;
			this._heroTotal+= ad._heroTotal;
			this._heroMax += ad._heroMax;
			this._inDispMax += ad._inDispMax;
		}
	}

	private void RefreshHeroInfoList(int areaID, List<OptionRevenantCharList.HeroInfo> heroInfoList)
	{
		heroCharaParameter[] heroInfo = DataManager.hero.heroinfo;
	
		daQuest dataMgrQuest = DataManager.quest;
		daEpisode episodeMgr = DataManager.episode;
		PlayerInfo player = DataManager.user.player;
		int heroNum = heroInfo.Length;
		for (int k = 0; k < heroNum; k++)
		{
			heroCharaParameter hparam = heroInfo[k];

			// Each call scans the whole hero table and keeps only this area's heroes, so a full
			// Refresh scans the table once per area.
			if ((int)hparam.area_id != areaID)
			{
				continue;
			}

			OptionRevenantCharList.HeroInfo dispHeroInfo = new OptionRevenantCharList.HeroInfo();
			
			EpisodeInfo[] episodes = episodeMgr.getCharaEpisode(hparam.cid);
			// Progress comes from the first character episode as cleared quest count over quest
			// count. Example: 2 of 5 cleared gives 2 and 5. Without an episode both fields keep
			// their initial values.
			if (episodes != null && episodes.Length >= 1)
			{
				EpisodeInfo episode = episodes[0];
				int[] questIDArr = episode.quest;
				int complainNum = questIDArr.Where((int qid) => dataMgrQuest.isCleared(qid)).Count();
				dispHeroInfo._questProgress = complainNum;
				dispHeroInfo._questTotal = questIDArr.Length;
			}
			
			CardProgress cp = player.FindCardProgress(hparam.cid);
			// A missing card progress marks the hero as not owned, and no level is copied.
			if (cp == null)
			{
				dispHeroInfo._hasOwned = false;
				dispHeroInfo._heroCharaParam = hparam;
			}
			else
			{
				dispHeroInfo._hasOwned = true;
				dispHeroInfo._heroCharaParam = hparam;
				dispHeroInfo._lv = cp.lv;
			}
			heroInfoList.Add(dispHeroInfo);
		}
	}
}
