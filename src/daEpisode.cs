/*
 * Keeps episode master data as an array of lists indexed by QuestType value, each list sorted by
 * EpisodeList id, and maps quest ids to episodes, owners and positions by nested linear scans.
 * createEpisodeList must run first to build the array from parsed JSON; mergeQuestInfo can then
 * fill per-quest titles, parts and display years. After clear, lookups cannot index the array.
 */
using System.Collections.Generic;

public class daEpisode
{
	/// <summary>
	/// Index is the integer QuestType; slots beyond QuestType.Max exist when the data carries
	/// larger type values.
	/// </summary>
	private List<EpisodeList>[]	_episodeMaster;
	public daEpisode(){
	}
	
	/**
	初期化.
	*/
	public void	clear(){
		if(_episodeMaster!=null)	_episodeMaster.Initialize();
		_episodeMaster = null;
	}
	
	/**
	キャラクターエピソードの取り出し.
	*/
	public	EpisodeInfo[]	getCharaEpisode(int charaid){
		// Returns null both when no entry has this id and when its episode array is empty.
		foreach(EpisodeList obj in _episodeMaster[(int)QuestType.HeroChara]){
			if(obj.id == charaid){
				return (obj.episode.Length>0)? obj.episode : null;
			}
		}
		return	null;
	}

	/**
	関係キャラクターエピソードの取り出し
	*/
	public EpisodeInfo[] getRelaterEpisode(int charaid) {
		foreach (EpisodeList obj in _episodeMaster[(int)QuestType.LiveChara]) {
			if (obj.id == charaid) {
				return (obj.episode.Length > 0) ? obj.episode : null;
			}
		}
		return null;
	}

	public	List<EpisodeList>	getEpisodeListArr(QuestType e){
		return	_episodeMaster[(int)e];
	}

	/**
	クエストIDからキャラクター系、キャンペーン系の何章何節にあたるか取り出す
	*/
	public	void	getCampaginIndex(int qid,out int episodeIdx,out int questIdx){
		// Both outputs stay zero when the quest has no digest or no matching episode.
		episodeIdx = 0;
		questIdx = 0;

		EpisodeDesc desc = getEpisodeDesc(qid);
		if (desc != null) {
			episodeIdx = desc._chapter;
			questIdx = desc._story;
		}
	}

	/**
	メインエピソードの取り出し
	*/
	public	EpisodeInfo[]	getMainEpisode(){
		// Reads the first, lowest-id Main entry, so at least one Main EpisodeList must exist.
		return	_episodeMaster[(int)QuestType.Main][0].episode;
	}

    public EpisodeInfo getMainEpisodeInfo(int episodeID)
    {
        EpisodeList list = _episodeMaster[(int)QuestType.Main][0];
        // Rejects negative ids and ids at or past the end; with 5 episodes, ids 0 to 4 are valid.
        if( episodeID < 0 || (episodeID >= list.episode.Length ) )
        {
            return null;
        }

        return list.episode[episodeID];
    }

    /// <summary>
    /// Scans every quest type; true when questid is the final element of some episode's quest list,
    /// so for [101, 102, 103] only 103 qualifies. Episodes with empty quest lists are passed over.
    /// </summary>
    public bool isLastEpisode(int questid)
    {
        //クエストが配置されたIDを繰りていくと、エピソード情報マスターが存在する
        foreach (var epilist in _episodeMaster)
        {

            for (int i = 0; i < epilist.Count; i++)
            {
                for (int j = 0; j < epilist[i].episode.Length; j++)
                {
                    int count = epilist[i].episode[j].quest.Length;
                    if (count > 0 && epilist[i].episode[j].quest[count - 1] == questid)
                    {
                        return true;
                    }
                }
            }

        }

        return false;
    }

	public bool DoExist(int questID, QuestType type)
	{
		List<EpisodeList>	list	= _episodeMaster[(int)type];
		foreach(EpisodeList episodelist in list){
			if (episodelist == null) continue;
			EpisodeInfo[]	infos	= episodelist.episode;
			if(infos==null)	continue;

			foreach(EpisodeInfo info in infos){
				if(info==null)	continue;
				int[]	quests	= info.quest;
				if( quests==null)	continue;
				foreach(int quest in quests){
					if (quest == questID) return true;
				}
			}
		}
		return false;
	}


	public EpisodeList FindChainStoryEpisode(int storyID)
	{
		List<EpisodeList>	list	= _episodeMaster[(int)QuestType.Chain];
		EpisodeList			find	= list.Find((p)	=> p != null && p.id == storyID);
		return	find;
	}

	public EpisodeInfo FindChainStoryEpisodeInfo(int storyID,QuestType qtype)
	{
		List<EpisodeList>	list	= _episodeMaster[(int)qtype];
		EpisodeList			find 	= list.Find((p)	=> p != null && p.id == storyID);
		if (find == null) return null;

		EpisodeInfo[] infos = find.episode;
        if (infos == null) return null;
        if (infos.Length == 0) return null;
        EpisodeInfo info = infos[0];
		return info;
	}

	public EpisodeInfo FindGreatBattleEpisodeInfo( int greatBtlID )
	{
		// Great battle episodes are kept under QuestType.GreatBattle.
		List<EpisodeList>	list	= _episodeMaster[(int)QuestType.GreatBattle];
		EpisodeList			find 	= list.Find((p)	=> p != null && p.id == greatBtlID);
		if (find == null) return null;

		EpisodeInfo[] infos = find.episode;
		if (infos == null) return null;
		if (infos.Length == 0) return null;
		EpisodeInfo info = infos[0];
		return info;
	}

	public	EpisodeInfo FindEpisodeInfo(int qid,QuestType qtype){
		List<EpisodeList>	list	= _episodeMaster[(int)qtype];
		if(list==null)	return	null;

		foreach(EpisodeList episodelist in list){
			if (episodelist == null) continue;
			EpisodeInfo[]	infos	= episodelist.episode;
			if(infos==null)	continue;
			
			foreach(EpisodeInfo info in infos){
				if(info==null)	continue;
				int[]	quests	= info.quest;
				if( quests==null)	continue;
				for (int i = 0; i < quests.Length; i++ )
				{
					if (quests[i] == qid)
					{
						return info;
					}
				}
			}
		}
		return null;
	}

	/**
	クエストIDを渡して情報を取り出す
	*/
	public	EpisodeDesc	getEpisodeDesc(int questid){
		QuestDigest qd = DataManager.quest.findDigest( questid );
		return FindEpisodeDesc(qd);
	}

	/// <summary>
	/// Scans the whole list for the digest's type; break leaves only the quest loop, so scanning
	/// continues and the last match wins. A quest at episode[2].quest[1] gives index 2 and step 1,
	/// except that Dummy7 uses the EpisodeList id as index.
	/// </summary>
	public	EpisodeDesc	FindEpisodeDesc(QuestDigest qd){
		if (qd == null) return null;
		EpisodeDesc	ep_desc	= null;
		List<EpisodeList>	list = _episodeMaster[(int)qd.type];
		if(list!=null){
			int quest_id = qd.quest_id;
			foreach(EpisodeList obj in list){
				for(int j=0;j<obj.episode.Length;j++){
					for(int k=0;k<obj.episode[j].quest.Length;k++){
						if(obj.episode[j].quest[k] == quest_id){
							ep_desc = new EpisodeDesc();
							ep_desc.id = obj.id;
							ep_desc.name = obj.episode[j].name;
							ep_desc.index = (qd.type==QuestType.Dummy7)? obj.id : j;
							ep_desc.step = k;
							break;
						}
					}
				}
			}
		}
		return	ep_desc;
	}
	
	/**
	クエストIDを渡してエピソードIDを取り出す
	*/

	public int FindEpisodeOwnerID(int qid, QuestType type)
	{
		// Returns the id of the EpisodeList owning qid, or 0 when the type's list is null or
		// nothing matches; the episode and quest arrays inside must be non-null.
		List<EpisodeList> list = _episodeMaster[(int)type];
		if (list == null) return 0;

		for(int i = 0, iMax = list.Count; i < iMax; ++i)
		{
			EpisodeList episodelist = list[i];
			for (int j = 0, jMax = episodelist.episode.Length; j < jMax; ++j)
			{
				EpisodeInfo info = episodelist.episode[j];
				int[] quests = info.quest;
				for (int k = 0, kMax = quests.Length; k < kMax; ++k)
				{
					if (quests[k] == qid)
					{
						return episodelist.id;
					}
				}
			}
		}
		return 0;
	}

	//QuestDigest用の
	public	int	findEpisodeOwnerID(QuestDigest qd){
		bool	isFirst = false;
		return findEpisodeOwnerIDAndFirstQuest(qd.type,qd.quest_id, ref isFirst);
	}
	//questdigestをもたないQuestに使う専用
	public int FindEpisodeOwnerID(QuestType qtype, int questID)
	{
		// Same search as the (int, QuestType) overload above but with the parameters swapped;
		// argument order selects the overload.
		bool isFirst = false;
		return findEpisodeOwnerIDAndFirstQuest(qtype, questID, ref isFirst);
	}

    /* クエストを渡して　Episode　IDと、そのEpisodeの先頭のクエストかどうか */
    public int findEpisodeOwnerIDAndFirstQuest(QuestType qtype, int questid, ref bool isFirst)
    {
        // Reset first so a miss reports false; it is set true only when the quest sits at index 0
        // of its episode.
        isFirst = false;
        List<EpisodeList> list = _episodeMaster[(int)qtype];
        if (list == null) return 0;

        for (int i = 0, iMax = list.Count; i < iMax; ++i)
        {
            EpisodeList episodelist = list[i];
            for (int j = 0, jMax = episodelist.episode.Length; j < jMax; ++j)
            {
                EpisodeInfo info = episodelist.episode[j];
                int[] quests = info.quest;
                for (int k = 0, kMax = quests.Length; k < kMax; ++k)
                {
                    if (quests[k] == questid)
                    {
                        if (k == 0)
                        {
                            isFirst = true;
                        }
                        return episodelist.id;
                    }
                }
            }
        }
        return 0;
    }


	/// <summary>
	/// Expects a dictionary whose "episodeinfo" entry is a list of dictionaries, each with an int
	/// "type". The first pass sizes the array to the largest type plus one, raised to
	/// QuestType.Max, so types 0, 3 and 12 with a Max of 10 give 13 slots.
	/// </summary>
	public	void	createEpisodeList(object data){

		Dictionary<string,object>	dic = data as Dictionary<string,object>;
		List<object> list = dic["episodeinfo"] as List<object>;
		
		//見つけて
		int	typemax = 0;
		foreach(object obj in list){
			Dictionary<string,object>	dic2 = obj as Dictionary<string,object>;
			int	type = (int)dic2["type"];
			if( typemax <= type ) typemax = type + 1;
		}
		if( typemax < (int)QuestType.Max ){	//QuestType ジャナイのが入ってきて落ちないように.
			typemax = (int)QuestType.Max;
		}
		_episodeMaster = new List<EpisodeList>[typemax];
		for(int i = 0; i < _episodeMaster.Length; i++)
		{
			_episodeMaster[i] = new List<EpisodeList>();
		}
		
		foreach(object obj in list){
			Dictionary<string,object>	dic2 = obj as Dictionary<string,object>;
			EpisodeList obj2 = new EpisodeList();
			int	type = (int)dic2["type"];
			// MiniJSON fills the EpisodeList from the same dictionary, and it is then appended to
			// the list for its type.
			MiniJSON.Json.ToObject( obj2, dic2 );
			
			if(_episodeMaster[type] != null){
				_episodeMaster[type].Add(obj2);
			}
		}
		
	    for( int type = 0; type < _episodeMaster.Length; ++type )
	    {
            // Ascending id order, which getMainEpisode's index 0 and the id-order scans depend on.
            _episodeMaster[type].Sort(delegate(EpisodeList a, EpisodeList b) {
                return a.id - b.id;
            });
        }
	}

	//クエスト詳細情報と合わせちゃう
	public	void	mergeQuestInfo(List<object> questAllList){
		// questAllList is parallel to the type index: entry typeIdx is the quest detail list for
		// that type, and the loop stops when it has fewer entries than there are types.
		for(int typeIdx = 0;typeIdx<_episodeMaster.Length;typeIdx++){
			if(questAllList.Count<=typeIdx)	break;
			List<object>	questinfo = questAllList[typeIdx] as List<object>;
			List<EpisodeList>	elist = _episodeMaster[typeIdx];
			foreach(EpisodeList episodeData in elist) {
				foreach(EpisodeInfo eInfo in episodeData.episode){
					// Arrays are sized to the quest count, so a quest without a matching detail
					// keeps a null title and part 0.
					eInfo.title = new string[eInfo.quest.Length];
					eInfo.part = new int[eInfo.quest.Length];
					eInfo.disp_year = new string[eInfo.quest.Length];
					eInfo.disp_historic_title = new string[eInfo.quest.Length];
					//二重ループ回るから入れておく
					System.Threading.Thread.Sleep(0);

					for(int q = 0;q <eInfo.quest.Length;q++){
						// Every detail entry is compared, so when several share a quest_id, the
						// last one's values remain.
						for(int si=0;si<questinfo.Count;si++){
							Dictionary<string,object>	analysydata = questinfo[si] as Dictionary<string,object>;

							if(!analysydata.ContainsKey("quest_id")	)	continue;
							int	questidchk = (int)analysydata["quest_id"];
							if( eInfo.quest[q] == questidchk ){
								if(analysydata.ContainsKey("name")	){
									eInfo.title[q] = (string)analysydata["name"];
									// An entry with a name must also carry part and
									// disp_year_list, since both are cast without a key check.
									eInfo.part[q] = (int)analysydata["part"];

									List<object> year_list = (List<object>)analysydata["disp_year_list"];
									if (null != year_list && year_list.Count > 0)
									{
										eInfo.disp_year[q] = (string)year_list[0];
										// Only the first year is used; the historic title comes
										// from questPartList at this quest's part.
										eInfo.disp_historic_title[q] = DataManager.quest.questPartList[eInfo.part[q]].text;
									}
									else 
									{
										eInfo.disp_year[q] = string.Empty;
										eInfo.disp_historic_title[q] = string.Empty;
									}
								}else{
									// A matching entry without a name gets the fixed title No Name
									// and empty display strings.
									eInfo.title[q] = "No Name";
									eInfo.part[q] = 0;
									eInfo.disp_year[q] = string.Empty;
									eInfo.disp_historic_title[q] = string.Empty;
								}
							}
						}
					}

				}
			}
		}

    }


};
