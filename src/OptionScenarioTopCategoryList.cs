/*
 * Drives a scrolling list of top-level scenario categories that can be shown or hidden. Init
 * stores the caller's callbacks, and Refresh stores the element data and builds one row per entry.
 * InitElem wires each row's click back through OnClickElem to the stored index callback. The close
 * button, bound in Reset, calls OnClickScreen, which plays a cancel sound and runs the screen
 * callback.
 */
using System;
using UnityEngine;

public class OptionScenarioTopCategoryList : CommonScrollViewBase<OptionScenarioTopCategoryElem>
{
    public const string kResPath = "2D_WC/Prefab/Option/Scenario/OptionScenarioCategoryList" ;

    public class ElemInfo {
	public string _spriteName ;
	public string _content ;
	public bool _enable ;
    }

    //=============================
    public struct InitDesc {
	public Action<int>	_onClickElem ; // index
	public Action		_onClickScreen ;
    }

    //=============================
    [SerializeField]
    private UILabel		_labelTitle ;

    // Data
    private ElemInfo[]		_elemInfoArr ;
    private InitDesc		_initdesc ;

    // End of variables.
    //=======================

    public OptionScenarioTopCategoryList() : base() {
    }


    public void		Bringin() {
	cachedGameObject.SetActive( true );
    }


    public void		Dismiss() {
	cachedGameObject.SetActive( false );
    }


    /// <summary>
    /// Store the callbacks before rows are built, because each row's click forwards through this
    /// stored value.
    /// </summary>
    public void		Init( InitDesc desc ) {
	_initdesc = desc ;
    }

    /// <summary>
    /// InitElem reads this array by row index, so it is assigned before the view is built. A null
    /// array throws on Length.
    /// </summary>
    public void		Refresh( ElemInfo[] arr ) {
	_elemInfoArr = arr ;
	CreateScrollView( arr.Length ) ;
    }

    public void		SetTitle( string sz ) {
	if ( _labelTitle != null ) {
	    _labelTitle.text = sz ;
	}
    }


    //-------------------------
    protected override string	GetResPath() {
	// This is the prefab for each row; kResPath is the prefab of the list itself.
	return "2D_WC/Prefab/Option/Scenario/OptionScenarioTopCategoryElem" ; 
    }

    /// <summary>
    /// The base setup runs first so that _elemList[idx] holds the row before it is wired. The row
    /// gets its own index, so a click on row 2 reaches _onClickElem with 2.
    /// </summary>
    protected override void	InitElem( int idx ) {
	base.InitElem( idx ) ;
	OptionScenarioTopCategoryElem elem = _elemList[ idx ] ;

	CommonScViewElemBase.InitDesc desc ;
	desc = new CommonScViewElemBase.InitDesc() ;
	desc._index = idx ;
	desc._onClickCallback = OnClickElem ;
	elem.Init( desc ) ;

	ElemInfo info = _elemInfoArr[ idx ] ;
	elem.Refresh( info ) ;
    }


    //-----------------------
    //Events
    private void	OnClickElem( int idx ) {
	
	if ( _initdesc._onClickElem != null ) {
	    _initdesc._onClickElem( idx ) ;
	}

    }


    private void	OnClickScreen() {

	if ( _initdesc._onClickScreen != null ) {
	    // The cancel sound plays only when a screen callback is set, so a click with no handler
	    // stays silent.
	    Sound.SE.PlaySE( "SE_CANCEL", null ) ;
	    _initdesc._onClickScreen() ;
	}
	
    }
    
    /// <summary>
    /// Unity calls Reset in the editor. It fills the title reference and rebinds the close button,
    /// clearing any earlier click handlers on it.
    /// </summary>
    private void	Reset() {

	_labelTitle = WidgetUtil.FindChildByPath< UILabel >( cachedTransform, "null_Window/PanelWindow/LabelTitle" ) ;

	GameObject yButtonCloseGO = WidgetUtil.FindChildGameObject( cachedGameObject, "Button_Close" ) ;
	RegisterEventTrigger.ClearAndSetClick( yButtonCloseGO, new EventDelegate( OnClickScreen ) ) ;
    }

}
