/*
 * Lets the player pick a birth year and month on two drum scroll views filled in Awake, and
 * records OK. UICenterOnChild calls OnCenterYear and OnCenterMonth whenever a row settles in the
 * centre, which updates the selected values. SetSelectedYearAndMonth scrolls both drums to given
 * values. Showing and hiding are left to a CommonWindowAnimator, which is handed a check on the OK
 * flag and polled through IsEnd.
 */
using UnityEngine;

public    class    PanelShopInputBirthday : BaseObject
{
	public    const string    kResPath        = "2D_WC/Prefab/Shop/PanelShopInputBirthday";

	/// <summary>
	/// The year drum holds one row per year from 1910 to 2015 inclusive, 106 rows; the month drum
	/// holds 12 rows.
	/// </summary>
	private   const int       kStartYear      = 1910;
	private   const int       kEndYear        = 2015;
	private   const int       kStartMonth     = 1;
	private   const int       kEndMonth       = 12;

    //--------------------------------------------------
    private    CommonWindowAnimator _cmnWindowAnimator;

	private	   UIScrollView		     _scrollViewYear;
	private    UIScrollView			 _scrollViewMonth;
	private    UIGrid				 _gridYear;
	private    UIGrid				 _gridMonth;
	
	private	   int					 _selectedYear;
	private    int					 _selectedMonth;

	private    bool      			 _onClickOK;

	//--------------------------------------------------
	public	int		GetSelectedYear()
	{
		return _selectedYear;
	}
	public	int		GetSelectedMonth()
	{
		return _selectedMonth;
	}
	public	void	SetSelectedYearAndMonth( int year , int month )
	{
		// The fields are set directly; a later OnCenter callback can overwrite them with the row
		// that actually settles in the centre.
		_selectedYear = year;
        _selectedMonth = month;

		_scrollViewYear.ResetPosition();
		// Scrolls from the reset position by the row index minus two: e.g. 1990 is row 80, so the
		// view moves 78 rows; month 4 is row 3 and moves 1 row; January moves -2.
		int needDistance = _selectedYear - kStartYear - 2;
		_scrollViewYear.MoveRelative(new Vector3(0.0f, _gridYear.cellHeight * needDistance, 0f));

		_scrollViewMonth.ResetPosition();
		needDistance = (_selectedMonth - 1) - 2;
		_scrollViewMonth.MoveRelative(new Vector3(0.0f, _gridMonth.cellHeight * needDistance, 0f));
	}

	//	表示リクエスト
    public    void    Bringin()
    {
		// Clearing the flag first means the animator's check starts false on every showing.
		_onClickOK = false;
		_cmnWindowAnimator.Bringin();
    }

	//	表示終了
	public	bool	IsEnd()
	{
		return _cmnWindowAnimator.IsEnd();
	}

	//-- public method.
    public    void    SetActiveImpl( bool b )
    {
        cachedGameObject.SetActive( b );
    }
    //Panel_Camera_Free > Panel_UI_Base 配下にある全てのUIRootのDepthに対して差分を加算
    public    void    SetDepthOffset( int offset )
    {
        var list = base.GetComponentsInChildren<UIPanel>();
        foreach(var panel in list)
        {
            panel.depth += offset;
        }
    }

    //-- life cycle -------------------------------
    void Awake()
    {
        //  OK
        UIEventTrigger trigger;
        trigger = WidgetUtil.FindChildByPath<UIEventTrigger>( cachedTransform  ,"Null/PostWindow01/Null_Items/Null_Buttons/Button_OK");
        if( trigger != null )
        {
            trigger.onClick.Add(new EventDelegate(OnClickOK));
        }

        _cmnWindowAnimator = GetComponent<CommonWindowAnimator>();
        // The animator gets a delegate, so it reads the current value of _onClickOK each time
        // rather than the value at Awake.
        _cmnWindowAnimator.Init(() => {return    _onClickOK;});


		//	Year
		UIScrollView	scrollView;
		UIGrid			grid;
		scrollView    = WidgetUtil.FindChildByPath<UIScrollView>( cachedTransform  ,"Null/PanelDrumYear");
		grid          = scrollView.GetComponentInChildren<UIGrid>();
		for( int year = kStartYear; year <= kEndYear; year++)
		{
			var elem = WidgetUtil.Create<ShopInputBirthdayElem>( "2D_WC/Prefab/Shop/ShopInputBirthdayElem" , grid.gameObject );
			// D2 pads to at least two digits: months become 01 to 12, and years keep their four
			// digits.
			elem.name = string.Format("{0:D2}" , year);
			elem.Init( year , string.Format( "西暦{0}年" , year ) );
		}
		// Reposition lays the new rows out by the grid's cellHeight, which SetSelectedYearAndMonth
		// uses as the row step.
		grid.Reposition();
		
		var maskYear = grid.GetComponent<UICenterOnChild>();
		maskYear.onCenter = OnCenterYear;
		_scrollViewYear = scrollView;
		_gridYear       = grid;
		
		
		//	Month
		scrollView    = WidgetUtil.FindChildByPath<UIScrollView>( cachedTransform  ,"Null/PanelDrumMonth");
		grid          = scrollView.GetComponentInChildren<UIGrid>();
		for( int month = kStartMonth; month <= kEndMonth; month++)
		{
			var elem = WidgetUtil.Create<ShopInputBirthdayElem>( "2D_WC/Prefab/Shop/ShopInputBirthdayElem" , grid.gameObject );
			elem.name = string.Format("{0:D2}" , month);
			elem.Init( month , string.Format( "{0}月" , month ) );
		}
		grid.Reposition();

		var maskMonth = grid.GetComponent<UICenterOnChild>();
		maskMonth.onCenter = OnCenterMonth;
		_scrollViewMonth = scrollView;
		_gridMonth       = grid;
    }

    // Use this for initialization
    void Start ()
    {
    }
    // Update is called once per frame
    public   void UpdateOutside ()
    {
    }

    //	センターに来た場合のイベント
    private   void    OnCenterYear( GameObject go )
    {
		var datum = go.GetComponent<ShopInputBirthdayElem>();
        // Reads _value from the centred row's ShopInputBirthdayElem; a row without that component
        // would throw here.
        _selectedYear = datum._value;
    }
    //	センターに来た場合のイベント
    private    void    OnCenterMonth( GameObject go )
    {
        var datum = go.GetComponent<ShopInputBirthdayElem>();
        _selectedMonth = datum._value;
    }
	//  OK
    private    void    OnClickOK()
    {
        Sound.SE.PlaySE( "SE_HANYOU_TOUCH_04");

        // OK only sets the flag that the animator's check returns, and repeated taps set it again.
        _onClickOK = true;
    }
}
