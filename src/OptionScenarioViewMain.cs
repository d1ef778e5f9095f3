/*
 * Builds the main-story scenario view: an area list across the top and an episode list for the
 * chosen chapter. Awake creates the episode cache. Each Bringin refreshes that cache, and the
 * lists are built only on the first call. Later calls just reactivate them. Clicking an area
 * reloads both lists from the cache, and clicking an episode reports its quest id to the Init
 * callback.
 */
using System.Collections.Generic ;
using UnityEngine;

public class OptionScenarioViewMain : BaseObject
{
    public const string kResPath = "2D_WC/Prefab/Option/Scenario/OptionScenarioViewMain" ;

    [SerializeField] private OptionAreaList	_areaList ;
    [SerializeField] private OptionEpisodeList	_episodeList ;
    [SerializeField] private GameObject		_optionParent ;

    // Data
    private bool				_isInitialize ;
    private EpisodeInfoCache			_mainEpisodeInfoCache ;
    
    private System.Action< int >		_onClickElem ;

    
    // end of variables.
    //===========================

    public OptionScenarioViewMain() : base() {
    }


    public void		Init( System.Action< int > onClickElem ) {
	_onClickElem = onClickElem ;
    }


    /// <summary>
    /// Bringin uses this cache, so Bringin must run after Awake.
    /// </summary>
    private void	Awake() {
	_mainEpisodeInfoCache = new EpisodeInfoCache() ;
    }

    /// <summary>
    /// The value reported by the area button is used as the chapter key. The area list gets the
    /// chapter's quest count and its cleared count, and the episode list is rebuilt from the same
    /// chapter.
    /// </summary>
    private void		RefreshArea( int areaId ) {

	EpisodeInfoCache.ChapterInfo chapData = _mainEpisodeInfoCache.GetChapterInfo( areaId ) ;

	_areaList.Refresh( areaId, chapData._episodeInfo.quest.Length, chapData._clearedTotal ) ;
	_episodeList.Refresh( chapData._episodeInfo, chapData._clearedTotal ) ;
    }
    
    public void		Bringin( bool updateUserProgress ) {
	cachedGameObject.SetActive( true ) ;

	// The cache is refreshed on every call, before the early return, so area clicks later read
	// current progress.
	_mainEpisodeInfoCache.Refresh() ;

	// After the first build, the views are only reactivated. The area list is not rebuilt, so its
	// locked or unlocked state stays as it was on the first call.
	if ( _isInitialize ) {
	    _episodeList.cachedGameObject.SetActive( true ) ;
	    _areaList.cachedGameObject.SetActive( true ) ;
	    _optionParent.SetActive( true ) ;
	    return ;
	}

	_isInitialize = true ;

	// Initialize

	OptionEpisodeList.InitDesc desc_el ;
	desc_el = new OptionEpisodeList.InitDesc() ;
	desc_el._onClickElem = OnClickElem ;
	_episodeList.Init( desc_el ) ;



	_episodeList.cachedGameObject.SetActive( true ) ;



	// AeaList
	daAreaInfo[] arr = DataManager.map.getAreas() ;
	List<daAreaInfo> infoList = new List<daAreaInfo>() ;
        {
            // メインストーリー関連のエリアのみ
            QuestProgressInfo progress = DataManager.quest.GetMainQuestProgressInfo() ;
            EpisodeInfo[] main_episode = DataManager.episode.getMainEpisode() ;
            foreach ( daAreaInfo ai in arr ) {
                if ( !ai.IsRelatedMainStory() ) {
		    continue ;
                }
                // Areas 15 and 16 are left out even when they relate to the main story.
                if (ai.areaId == 15 || ai.areaId == 16) {
                    continue;
                }

		daAreaInfo i = new daAreaInfo() ;
                if( ai.enable ){
                    i.areaId = ai.areaId ;
                    i.name = ai.name ;
                }else{
                    // The chapter number is how many areas have been kept so far. For example, the
                    // third kept area checks main_episode[2]. If there is no such episode, the
                    // area stays hidden.
                    int chap_num = infoList.Count ;
		    bool progressed = false ;
		    if ( main_episode.Length > chap_num ) {
			// A disabled area is still shown when the player's current main-quest id appears among
			// that chapter's quests.
			progressed = System.Array.Exists( main_episode[ chap_num ].quest, ( p ) => { return ( p == progress.quest_id ) ; } ) ;
		    }
                    if ( progressed ) {
                        i.areaId = ai.areaId ;
                        i.name = ai.name ;
                    }else{

                        // Otherwise the area is added with id 0 and a fixed name, so it takes its
                        // slot without revealing itself.
                        i.areaId = 0 ;
                        i.name = "？？？？" ;
                    }
                }

		infoList.Add( i ) ;
	    }
	}
	if ( infoList.Count > 0 ) {
	    
	    OptionAreaBtn.InitDesc initdesc ;
	    initdesc = new OptionAreaBtn.InitDesc();
	    initdesc._onClickElem = ( idx ) => {
		RefreshArea( idx ) ;
	    } ;

	    // The first build shows chapter 0 in both lists.
	    EpisodeInfoCache.ChapterInfo chapData = _mainEpisodeInfoCache.GetChapterInfo( 0 ) ;

	    _areaList.Initialize( initdesc, infoList, chapData._total, chapData._clearedTotal ) ;

	    _episodeList.Refresh( chapData._episodeInfo, chapData._clearedTotal ) ;
	}
    }


    //------------------
    // Handle Events

    private void	OnClickElem( int idx ) {
	// The episode list converts the clicked row index into the quest id that the caller receives.
	if ( _onClickElem != null ) {
	    int qid = _episodeList.GetQuestIDByIndex( idx ) ;
	    _onClickElem( qid ) ;
	}
    }

    
    

    //-----------------
    private void	Reset() {
	_areaList = WidgetUtil.FindChildByPath< OptionAreaList >( cachedTransform, "OptionParent/main_flame/flame_top_left/OptionAreaList" ) ;
	_episodeList = WidgetUtil.FindChildByPath< OptionEpisodeList >( cachedTransform, "OptionEpisodeList" ) ;
	_optionParent = WidgetUtil.FindChildGameObject( cachedGameObject, "BackGround" ) ;
    }
}
