/*
 * Shows event stories in two panes: a left list with one category banner per event, and a right
 * quest list for the selected event. Refresh either builds the banners from the event list or, for
 * null or empty input, clears both panes. Clicking a banner highlights it and refills the right
 * pane from the same event list. Clicking a quest reports its quest id through the callback given
 * to Init. Reset fills the serialized references by child path.
 */
using System.Collections.Generic ;

using UnityEngine ;



public class OptionScenarioViewEvent : BaseObject
{
    public const string kResPath = "2D_WC/Prefab/Option/Scenario/OptionScenarioViewEvent" ;

    [SerializeField] private UIScrollView		_scrollViewCategory ;
    [SerializeField] private UIGrid		_gridCategory ;

    [SerializeField] private UIGrid		_gridQuest ;
    [SerializeField] private OptionScenarioEventQuestList	_questList ;
    [SerializeField] private UILabel			_labelQuestStep ;
    [SerializeField] private UILabel			_labelQuestTotal ;

    [SerializeField] private UILabel			_labelTitle ;
    private System.Action< int >		_onClickElem ;

    // Data
    private List<DispOptionScenarioEvent>	_diEventList ;
    private OptionScenarioEventCategoryElem[]	_categoryElemArr ;

    // End of variables.
    //===============

    public OptionScenarioViewEvent() : base() {
    }


    /// <summary>
    /// The quest list is bound to the private handler, which turns a clicked quest into its id
    /// before calling onClickElem.
    /// </summary>
    public void		Init( System.Action< int > onClickElem ) {
	_onClickElem = onClickElem ;

	_questList.Init( OnClickElem ) ;
    }

    /// <summary>
    /// A null list and a list with zero entries both take the empty path. The title is set on both
    /// paths.
    /// </summary>
    public void		Refresh( List<DispOptionScenarioEvent> diEventList, QuestType qtype ) {

	if ( diEventList != null && diEventList.Count >= 1 ) {
	    RefreshImpl( diEventList, qtype ) ;
	} else {
	    RefreshEmpty( qtype ) ;
	}
    }


    /// <summary>
    /// The list is kept so that later category clicks can look up events by the same index used to
    /// build the banners.
    /// </summary>
    private void		RefreshImpl( List<DispOptionScenarioEvent> diEventList, QuestType qtype ) {

	_diEventList = diEventList ;

	// Category
	Transform gridTrans = _gridCategory.transform ;
	// Old banners are destroyed first so that a repeat refresh does not stack new banners on the
	// old ones.
	NGUITools.DestroyChildren( gridTrans ) ;

	SetTitle( qtype ) ;

	_categoryElemArr = new OptionScenarioEventCategoryElem[ diEventList.Count ] ;
	for ( int i = 0 ; i < diEventList.Count ; i++ ) {
	    OptionScenarioEventCategoryElem elem = WidgetUtil.Create< OptionScenarioEventCategoryElem >( "2D_WC/Prefab/Option/Scenario/OptionScenarioEventCategoryElem", _gridCategory.gameObject ) ;
	    _categoryElemArr[ i ] = elem ;
	    // Each banner is named with two digits from its index, for example "03" for index 3.
	    elem.name = i.ToString( "D2" ) ;

	    // The banner gets its index i, which OnClickCategory later uses as the index into
	    // _diEventList.
	    elem.Init( i, OnClickCategory ) ;

	    DispOptionScenarioEvent diEvent = diEventList[ i ] ;
	    elem.Refresh( diEvent._texBannerName, diEvent._start, diEvent._qtype ) ;
	}
	// The first banner is highlighted after layout, matching the first event shown in the right
	// pane below.
	_gridCategory.Reposition() ;
	_scrollViewCategory.ResetPosition() ;
	Select( 0 ) ;
	
	_scrollViewCategory.enabled = true ;
	// Scrolling is turned off when there are fewer than three banners. With 2 events it is
	// disabled, and with 3 it stays enabled.
	if ( diEventList.Count < 3 ) {
	    _scrollViewCategory.enabled = false ;
	}
	
	// Right Screen
	DispOptionScenarioEvent diEvent2 = diEventList[ 0 ] ;
	RefreshQuestList( diEvent2 ) ;
    }

    // Empty データがないときは空っぽにして終わる
    private void		RefreshEmpty( QuestType qtype ) {
	SetTitle( qtype ) ;
	NGUITools.DestroyChildren( _gridCategory.transform ) ;
	NGUITools.DestroyChildren( _gridQuest.transform ) ;
	WidgetUtil.SafeSetLabel( _labelQuestTotal, null ) ;
	WidgetUtil.SafeSetLabel( _labelQuestStep, null ) ;
    }

    /// <summary>
    /// Any quest type not listed here leaves the title null.
    /// </summary>
    private void		SetTitle( QuestType qtype ) {
	string title = null ;
	switch ( qtype ) {
	case QuestType.Chain:
	    title = "チェインストーリー" ;
	    break ;

	case QuestType.GreatBattle:
	    title = "大決戦" ;
	    break ;

	case QuestType.Limited:
	    title = "CITYイベント" ;
	    break ;

	case QuestType.ChainCollabo:
	    title = "コラボストーリー" ;
	    break ;

	case QuestType.ChainEvent:
	    title = "イベントストーリー" ;
	    break ;
	    
	default:
	    break ;
	}
	
	WidgetUtil.SafeSetLabel( _labelTitle, title ) ;
    }
    

    /// <summary>
    /// A null event returns before any label changes, so the previous counts stay shown.
    /// </summary>
    private void		RefreshQuestList( DispOptionScenarioEvent diEvent ) {
	if ( diEvent == null ) {
	    return ;
	}
	
	DispOptionScenarioQuest[] arr = diEvent._diQuestArr ;

	int total = diEvent._total ;
	int step = diEvent._progress ;

	WidgetUtil.SafeSetLabel( _labelQuestTotal, total.ToString() ) ;
	// For example, an event with _progress 3 and _total 10 shows 3 and 10 in the two labels.
	WidgetUtil.SafeSetLabel( _labelQuestStep, step.ToString() ) ;

	// A missing quest array is passed on as an empty array, so the right pane is cleared instead
	// of keeping old quests.
	if ( arr == null ) {
	    _questList.Refresh( new DispOptionScenarioQuest[ 0 ] ) ;
	    return ;
	}

	_questList.Refresh( arr ) ;
    }


    /// <summary>
    /// Exactly the banner at idx is marked selected and every other banner is cleared. An idx
    /// outside the range clears them all.
    /// </summary>
    private void	Select( int idx ) {

	for ( int i = 0 ; i < _categoryElemArr.Length ; i++ ) {
	    OptionScenarioEventCategoryElem elem = _categoryElemArr[ i ] ;
	    elem.Select( i == idx ) ;
	}
    }


    //---------------------
    // Event

    private void	OnClickCategory( int idx ) {
	Select( idx ) ;

	// The banner index matches the list position, because banners were created in list order.
	DispOptionScenarioEvent diEvent = _diEventList[ idx ] ;
	if ( diEvent != null ) {
	    RefreshQuestList( diEvent ) ;
	}
    }


    private void	OnClickElem( DispOptionScenarioQuest diQuest ) {
	if ( _onClickElem != null ) {
	    int qid = diQuest._qid ;
	    _onClickElem( qid ) ;
	}
    }
    
    /// <summary>
    /// Unity calls Reset in the editor. The grids must point at the Grid children of each scroll
    /// view.
    /// </summary>
    private void	Reset() {

	_scrollViewCategory = WidgetUtil.FindChildByPath< UIScrollView >( cachedTransform, "main_flame/AreaScrollView" )  ;
	_gridCategory = WidgetUtil.FindChildByPath< UIGrid >( cachedTransform, "main_flame/AreaScrollView/Grid" ) ;	// UIScrollView wrap contentsの場合はScrollViewの親扱い
	
	_gridQuest = WidgetUtil.FindChildByPath< UIGrid >( cachedTransform, "Sab_flame/EpisodeScrollView/Grid" ) ;	// UIScrollView wrap contentsの場合はScrollViewの親扱い
	_questList = WidgetUtil.FindChildByPath< OptionScenarioEventQuestList >( cachedTransform, "Sab_flame/EpisodeScrollView" ) ;
	_labelQuestStep = WidgetUtil.FindChildByPath< UILabel >( cachedTransform, "StoryProgress/Label_Now" ) ;
	_labelQuestTotal = WidgetUtil.FindChildByPath< UILabel >( cachedTransform, "StoryProgress/Label_Max" ) ;

	_labelTitle = WidgetUtil.FindChildByPath< UILabel >( cachedTransform, "main_flame/Label_title" ) ;
    }
}
