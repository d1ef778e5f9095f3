/*
 * Shows every raid as an icon in an NGUI grid and lets the player sort and filter them through a
 * separate sort panel that Awake loads. AddIcon builds one icon per banner info plus four blank
 * icons. ApplySortAndFilter then reads the panel's button status, installs a comparator on the
 * grid, hides icons that fail any filter category and pads short results with blanks. The grid
 * only reorders its child transforms, while _icons keeps creation order, so every filter array is
 * indexed the same way as _icons. The panel must exist before icons are added, and the switch
 * button cycles which information each icon displays.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class RaidBookPageAll : RaidBookPage, IEventSystemHandler, IRaidBookPageAllMessageTarget
{
    /// <summary>
    /// Null until Awake has created the sort panel; after that it is the panel's current sort order
    /// and filter selections.
    /// </summary>
    public PanelSortRaidBook.ButtonStatus sortButtonStatus
    {
        get {
            if (_panelSort != null)
            {
                return _panelSort.GetButtonStatus();
            }
            return null;
        }
    }

    //----------------------------------------

    [SerializeField]
    UIGrid _grid;
    [SerializeField]
    UILabel _labelDate;
    [SerializeField]
    UILabel _labelToggle;
    [SerializeField]
    GameObject _nullFilterPanelParent;
    /// <summary>
    /// Shown only when the filters leave no real icon visible, and hidden otherwise.
    /// </summary>
    [SerializeField]
    GameObject _nullNotExists;

    const string kPanelFilterPath = "2D_WC/Prefab/Map/RaidBook/Panel_SortRaidBook";
    const string kPanelIconPath = "2D_WC/Prefab/Map/RaidBook/Panel_RaidBook_Icon";

    /// <summary>
    /// The kind of information every icon shows. OnClickSwitchInfo steps through these values in
    /// declared order and wraps using Max as the count, so any new value must go before Max.
    /// </summary>
    public enum ToggleInformation
    {
        Card = 0,
        Fragment,
        Core,
        WeaponType,

        Max,
    }
    ToggleInformation _toggleId;

    /// <summary>
    /// Sort rank for the schedule sort: lower numbers come first in ascending order, so the
    /// declared order is the display order. Values start at 1.
    /// </summary>
    enum OpenStatusCompareId
    {
        Opening = 1,
        WillOpen,
        Closed,
        OutOfSchedule,
        Default,
    }



    /// <summary>
    /// Real icons in creation order. Sorting moves their transforms inside the grid but never
    /// reorders this list, which keeps each filter array aligned with it.
    /// </summary>
    List<RaidBookIcon> _icons = new List<RaidBookIcon>();
    /// <summary>
    /// Icons flagged as blank, four per AddIcon call, that pad a short result so the grid looks
    /// filled.
    /// </summary>
    List<RaidBookIcon> _blanks = new List<RaidBookIcon>();

    PanelSortRaidBook _panelSort;

    //----------------------------------------

    void Awake()
    {
        // No icons exist yet at this point, so the refresh only sets the title label for the
        // starting Card toggle.
        _toggleId = ToggleInformation.Card;
        RefreshIconInformation( _toggleId );

        // filter
        var prefab_path = kPanelFilterPath;
        // The panel prefab comes from Resources and is instantiated as a child of
        // _nullFilterPanelParent.
        GameObject prefab = LoadUtil.ResourcesLoad( prefab_path ) as GameObject;

        // 生成・初期化
        var obj = GameObjectExtensions.InstantiateChild( _nullFilterPanelParent, prefab );
        _panelSort = obj.GetComponent<PanelSortRaidBook>();
        // The panel receives this page's object and the saved button status from the local map
        // data, then stays hidden until the filter button opens it. ApplySortAndFilter reads it
        // without a null check, so it must exist first.
        _panelSort.Initialize( this.cachedGameObject, DataManager.localMap._raidBookSortButtonStatus );
        _panelSort.Hide();
    }

    void Update()
    {
        // Back-key handling is the only work done each frame.
        if ( CheckAndroidBackKey() )
        {
            return;
        }
    }

    public override void Initialize( GameObject parent, RaidBookPage.PageStructure page )
    {
        base.Initialize( parent, page );

        if ( _labelDate != null )
        {
            // 日付を更新
            int serverTime = DataManager.getServerTime();
            DateTime dt = DataManager.getDateTime( serverTime );
            // Builds the Japanese date text from the server time rather than the device clock,
            // taking the weekday name from GetDayOfWeekJP.
            _labelDate.text = "本日は" + dt.Month + "月" + dt.Day + "日(" + GetDayOfWeekJP( dt.DayOfWeek ) + ")";
        }
    }

    /// <summary>
    /// Fills the grid once the scroll view exists: real icons for the given infos, then blanks,
    /// then the current sort and filters, then layout. A null or empty list does nothing.
    /// </summary>
    public void AddIcon( List<DispRaidBookBannerInfo> infos )
    {
        if ( _scrollView == null )
        {
            return;
        }
        if ( infos == null || infos.Count <= 0 )
        {
            return;
        }

        var prefab_path = kPanelIconPath;
        GameObject prefab = LoadUtil.ResourcesLoad( prefab_path ) as GameObject;

        // 生成
        for ( int i = 0 ; i < infos.Count ; ++i )
        {
            var info = infos[ i ];

            // Children are named by position with two digits, so the first three become 01, 02 and
            // 03.
            string name = ( i + 1 ).ToString( "D2" );
            var obj = GameObjectExtensions.InstantiateChild( _grid.gameObject, prefab, name );
            var icon = obj.GetComponent< RaidBookIcon >();
            // New icons start in the currently selected toggle, so they match the title label.
            icon.Initialize( info, _toggleId );
            _icons.Add( icon );
        }

        // BlankIcon。
        for ( int i = 0; i < 4; ++i )
        {
            // Four blanks are always enough. Blanks are shown only when at least one real icon is
            // visible, so ApplySortAndFilter needs at most five minus one.
            string name = "blank_" + ( i + 1 ).ToString( "D2" );
            GameObject obj = GameObjectExtensions.InstantiateChild( _grid.gameObject, prefab, name );
            RaidBookIcon icon = obj.GetComponent< RaidBookIcon >();
            // This flag makes GetBlankCompareValue place the icon after every real icon in each
            // sort.
            icon.isBlank = true;
            _blanks.Add( icon );
        }

        // ソートとフィルター

        // NGUIのソート
        _grid.sorting = UIGrid.Sorting.Custom;

        // The grid was switched to custom sorting just above, so the comparator installed here is
        // what Reposition uses to order the children.
        ApplySortAndFilter();

        _grid.Reposition();
    }

    /// <summary>
    /// The order of steps matters. Everything is hidden first, then the comparator is chosen, then
    /// each filter category yields a per-icon hide array, and only icons hidden by no category are
    /// shown again. Callers must call Reposition afterwards for the new order and visibility to
    /// appear.
    /// </summary>
    public void ApplySortAndFilter()
    {
        // The status is read from the panel each time, so the latest selections confirmed there
        // are used.
        var status = _panelSort.GetButtonStatus();

        // とりあえずみんな非表示にする
        for ( int i = 0; i < _icons.Count; ++i )
        {
            _icons[ i ].cachedGameObject.SetActive( false );
        }
        for ( int i = 0; i < _blanks.Count; ++i )
        {
            _blanks[ i ].cachedGameObject.SetActive( false );
        }

        // ソートの処理。全体のフィルター条件を保存する必要もないので、無理やり上の処理から移しているところがあります。
        switch ( status.sortType )
        {
            case PanelSortRaidBook.SortType.Arrival:    SortArrival( status.sortOrder );    break;
            case PanelSortRaidBook.SortType.Schedule:   SortSchedule( status.sortOrder );   break;
            case PanelSortRaidBook.SortType.Convert:    SortConvert( status.sortOrder );    break;
            // An unrecognised sort type leaves the comparator from the previous call in place.
            default:
                break;
        }

        // 表示
        bool[] isDeleteJob          = FilterJob( status.filterJobs );
        bool[] isDeleteAcquisition  = FilterAcquisition( status.filterAcquisitions );
        bool[] isDeleteKey          = FilterKey( status.filterKeys );
        bool[] isDeleteCore         = FilterCore( status.filterCores );
        bool[] isDeleteWeapon       = FilterWeapon( status.filterWeapons );

        bool[] isDeletes = new bool[ _icons.Count ];
        for ( int i = 0; i < _icons.Count; ++i )
        {
            // ORing across categories keeps an icon only if it passes every category. For example,
            // with Attacker job and Completed acquisition selected, a completed rider raid is
            // hidden by the job array alone.
            isDeletes[ i ]  = isDeleteJob[ i ]
                            | isDeleteAcquisition[ i ]
                            | isDeleteKey[ i ]
                            | isDeleteCore[ i ]
                            | isDeleteWeapon[ i ];
        }

        bool isShow     = false;    // フィルタに引っかかって1つも表示されなかった時の犯人が目の前にいるのかキャッチするために、先にflagで調べている。
        int  showCount  = 0;        // 表示するアイコンの数。
        for( int i = 0; i < _icons.Count; ++i )
        {
            // どのフィルタにも引っかからなければ
            if ( !isDeletes[ i ] )
            {
                _icons[ i ].cachedGameObject.SetActive( true );
                isShow = true;
                ++showCount;
            }
        }


        
        _nullNotExists.SetActive( !isShow );        // 1つも表示されなければ、おいまくろうのイラストを表示する。

        // blankアイコンを重ねて、5つのアイコンが表示されているように見せかける。
        if ( isShow && showCount < 5 )
        {
            // blankアイコンも表示
            var prefab_path = kPanelIconPath;
            GameObject prefab = LoadUtil.ResourcesLoad( prefab_path ) as GameObject;

            // For example, three visible icons activate blanks 0 and 1, making five cells. Five or
            // more visible icons activate none. Because blanks sort last, they sit at the end of
            // the grid.
            for ( int i = 0; i < ( 5 - showCount ); ++i )
            {
                _blanks[ i ].cachedGameObject.SetActive( true );
            }
        }
    }

    // Icon表示情報を全部切り替える処理。
    public void RefreshIconInformation( ToggleInformation toggle )
    {
        // Only icons that already exist are switched; icons added later take _toggleId in AddIcon
        // instead. Blanks are not in _icons and are never switched.
        for ( int i = 0; i < _icons.Count; ++i )
        {
            _icons[ i ].SwitchToggleInformation( toggle );
        }

        // タイトル部も変更。
        _labelToggle.text = toggle.GetTitle();
    }



    // OnClickの方はPage、その中でRaidBookIconを持つ。Iconの保持はPage。
    public void OnClickSwitchInfo()
    {
        Sound.SE.PlaySE( "SE_HANYOU_TOUCH_04" );

        // Wraps using Max as the modulus. WeaponType is 3, plus one is 4, and 4 % 4 gives 0, which
        // is Card.
        int nextToggle = ( ( int )_toggleId + 1 ) % ( int )ToggleInformation.Max;
        _toggleId = ( ToggleInformation )nextToggle;

        RefreshIconInformation( _toggleId );
    }

    public void OnClickFilterBtn()
    {
        if ( _panelSort != null )
        {
            Sound.SE.PlaySE( "SE_HANYOU_TOUCH_04" );

            // Opening the panel changes nothing on this page; the grid is rebuilt only when
            // ProcessOnClickOk runs.
            _panelSort.Show();
        }
    }

    /// <summary>
    /// Reapplies sort and filters, lays out the grid with the new comparator and visibility, then
    /// returns the scroll view to its starting position.
    /// </summary>
    public void ProcessOnClickOk()
    {
        ApplySortAndFilter();
        _grid.Reposition(); // 整列。したの2行は絶対ここで消しちゃダメだよ！左端に行くよ！
        _scrollView.ResetPosition();    // ScrollViewの位置を初期化。
    }

    /// <summary>
    /// Orders real icons before blanks. It returns 0 only when neither icon is blank, which tells
    /// the caller to compare by data; -1 puts x first and 1 puts y first.
    /// </summary>
    private static int GetBlankCompareValue( RaidBookIcon x, RaidBookIcon y )
    {
        int returnValue = 0;

        if ( !x.isBlank && !y.isBlank )
        {
            returnValue = 0;
        }
        else if ( !x.isBlank && y.isBlank )
        {
            returnValue = -1;
        }
        else if ( x.isBlank && !y.isBlank )
        {
            returnValue = 1;
        }
        else
        {
            returnValue = -1;
        }
        return returnValue;
    }

    /// <summary>
    /// Maps an icon's open status to a schedule rank. Closed ranks as OutOfSchedule, both opening
    /// kinds rank as Opening, and WillOpenSoon ranks as WillOpen. WillOpenToday ranks as Closed
    /// once its end time is earlier than the server time, otherwise WillOpen. Any other status
    /// stays Default.
    /// </summary>
    private static int GetOpenStatusCompareValue( RaidBookIcon icon )
    {
        int returnValue = (int)OpenStatusCompareId.Default;

        switch ( icon.dispInfo._openStatus )
        {
            case DispRaidBookBannerInfo.OpenStatus.Closed:
            {
                returnValue = (int)OpenStatusCompareId.OutOfSchedule;
                break;
            }

            case DispRaidBookBannerInfo.OpenStatus.OpeningByRaidKey:
            case DispRaidBookBannerInfo.OpenStatus.OpeningBySchedule:
            {
                returnValue = (int)OpenStatusCompareId.Opening;
                break;
            }

            case DispRaidBookBannerInfo.OpenStatus.WillOpenToday:
            {
                int serverTime = DataManager.getServerTime();
                // For example, with a server time of 1000, an entry ending at 900 ranks Closed,
                // while one ending at 1000 still ranks WillOpen.
                if ( icon.dispInfo._end < serverTime )
                {
                    returnValue = (int)OpenStatusCompareId.Closed;
                }
                else
                {
                    returnValue = (int)OpenStatusCompareId.WillOpen;
                }
                break;
            }

            case DispRaidBookBannerInfo.OpenStatus.WillOpenSoon:
            {
                returnValue = (int)OpenStatusCompareId.WillOpen;
                break;
            }
        }
        return returnValue;
    }
    // 並び替え
    private void SortArrival( PanelSortRaidBook.SortOrder order )
    {
        // Only installs the comparator; the grid applies it on its next Reposition.
        if ( order == PanelSortRaidBook.SortOrder.Asc )
        {
            _grid.onCustomSort = CompareArrivalAsc;
        }
        else
        {
            _grid.onCustomSort = CompareArrivalDesc;
        }
    }

    // firstが小さいほど先。firstとsecondが同じ値を返すことないようにする。NGUIは等しい値を返すと順番がおかしくなることが多いそうです。
    public static int CompareArrivalAsc( Transform x, Transform y )
    {
        // Grid comparators return a negative value to put x first. Here y minus x puts the larger
        // open date first: x at 20 and y at 10 gives -10, so x leads. Equal dates fall back to the
        // larger raid id first.
        var icon_x = x.GetComponent<RaidBookIcon>();
        var icon_y = y.GetComponent<RaidBookIcon>();

        int ret = GetBlankCompareValue( icon_x, icon_y );

        // BlankIcon以外なら開放日で比較
        if ( ret == 0 )
        {
            ret = icon_y.dispInfo._openDate - icon_x.dispInfo._openDate;

            // RaidId順
            if ( ret == 0 )
            {
                ret = icon_y.dispInfo._raidId - icon_x.dispInfo._raidId;
            }
        }
        return ret;
    }

    /// <summary>
    /// Mirror of CompareArrivalAsc: x minus y puts the smaller open date first, then the smaller
    /// raid id.
    /// </summary>
    public static int CompareArrivalDesc( Transform x, Transform y )
    {
        var icon_x = x.GetComponent<RaidBookIcon>();
        var icon_y = y.GetComponent<RaidBookIcon>();

        int ret = GetBlankCompareValue( icon_x, icon_y );

        if ( ret == 0 )
        {
            ret = icon_x.dispInfo._openDate - icon_y.dispInfo._openDate;

            // RaidId順
            if ( ret == 0 )
            {
                ret = icon_x.dispInfo._raidId - icon_y.dispInfo._raidId;
            }
        }
        return ret;
    }

    private void SortSchedule( PanelSortRaidBook.SortOrder order )
    {
        if ( order == PanelSortRaidBook.SortOrder.Asc )
        {
            // Like SortArrival, this only swaps the comparator used by the next Reposition.
            _grid.onCustomSort = CompareScheduleAsc;
        }
        else
        {
            _grid.onCustomSort = CompareScheduleDesc;
        }
    }

    //  firstが小さいほど先。firstとsecondが同じ値を返すことないようにする。NGUIは等しい値を返すと順番がおかしくなることが
    public static int CompareScheduleAsc( Transform x, Transform y )
    {
        // Sorts by rank first, lower rank first. For example, an Opening icon (1) against a Closed
        // one (3) gives -2, so the open raid leads.
        var icon_x = x.GetComponent<RaidBookIcon>();
        var icon_y = y.GetComponent<RaidBookIcon>();

        int ret = GetBlankCompareValue( icon_x, icon_y );

        // BlankIcon以外なら開催状況で比較
        if ( ret == 0 )
        {
            int id_x = GetOpenStatusCompareValue( icon_x );
            int id_y = GetOpenStatusCompareValue( icon_y );

            // 開催状態での比較
            ret = id_x - id_y;

            if ( ret == 0 )
            {
                // 開催時間で比較
                if ( id_x == (int)OpenStatusCompareId.Opening || id_x == (int)OpenStatusCompareId.WillOpen || id_x == (int)OpenStatusCompareId.Closed )
                {
                    // Ties among Opening, WillOpen and Closed go to the earlier start time, then
                    // the smaller raid id. Ties among OutOfSchedule and Default use the arrival
                    // rule instead: larger open date first, then larger raid id.
                    ret = icon_x.dispInfo._start - icon_y.dispInfo._start;

                    // RaidId順
                    if ( ret == 0 )
                    {
                        ret = icon_x.dispInfo._raidId - icon_y.dispInfo._raidId;
                    }
                }
                else
                {
                    // 開放日で比較
                    ret = icon_y.dispInfo._openDate - icon_x.dispInfo._openDate;

                    // RaidId順
                    if ( ret == 0 )
                    {
                        ret = icon_y.dispInfo._raidId - icon_x.dispInfo._raidId;
                    }
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// Every step of CompareScheduleAsc with the operands swapped, so ranks, start times, open
    /// dates and raid ids all come out in the opposite order.
    /// </summary>
    public static int CompareScheduleDesc( Transform x, Transform y )
    {
        var icon_x = x.GetComponent<RaidBookIcon>();
        var icon_y = y.GetComponent<RaidBookIcon>();

        int ret = GetBlankCompareValue( icon_x, icon_y );

        // BlankIcon以外なら開催状況で比較
        if ( ret == 0 )
        {
            int id_x = GetOpenStatusCompareValue( icon_x );
            int id_y = GetOpenStatusCompareValue( icon_y );

            // 開催状態で比較
            ret = id_y - id_x;

            if ( ret == 0 )
            {
                // 開催時間で比較
                if ( id_x == (int)OpenStatusCompareId.Opening || id_x == (int)OpenStatusCompareId.WillOpen || id_x == (int)OpenStatusCompareId.Closed )
                {
                    ret = icon_y.dispInfo._start - icon_x.dispInfo._start;

                    // RaidId順
                    if ( ret == 0 )
                    {
                        ret = icon_y.dispInfo._raidId - icon_x.dispInfo._raidId;
                    }
                }
                else
                {
                    // 開放日で比較
                    ret = icon_x.dispInfo._openDate - icon_y.dispInfo._openDate;

                    // RaidId順
                    if ( ret == 0 )
                    {
                        ret = icon_x.dispInfo._raidId - icon_y.dispInfo._raidId;
                    }
                }
            }
        }

        return ret;
    }

    private void SortConvert( PanelSortRaidBook.SortOrder order )
    {
        if ( order == PanelSortRaidBook.SortOrder.Asc )
        {
            _grid.onCustomSort = CompareConvertAsc;
        }
        else
        {
            _grid.onCustomSort = CompareConvertDesc;
        }
    }

    //  firstが小さいほど先。
    public static int CompareConvertAsc( Transform x, Transform y )
    {
        // Fewer swaps first, then the smaller raid id. For example, 2 swaps against 5 gives -3, so
        // x leads.
        var icon_x = x.GetComponent<RaidBookIcon>();
        var icon_y = y.GetComponent<RaidBookIcon>();

        int ret = GetBlankCompareValue( icon_x, icon_y );

        // BlankIcon以外なら交換数で比較
        if ( ret == 0 )
        {
            ret = icon_x.dispInfo._swapCount - icon_y.dispInfo._swapCount;

            // RaidId順
            if ( ret == 0 )
            {
                ret = icon_x.dispInfo._raidId - icon_y.dispInfo._raidId;
            }
        }
        return ret;
    }

    /// <summary>
    /// Reverse of CompareConvertAsc: more swaps first, then the larger raid id.
    /// </summary>
    public static int CompareConvertDesc( Transform x, Transform y )
    {
        var icon_x = x.GetComponent<RaidBookIcon>();
        var icon_y = y.GetComponent<RaidBookIcon>();

        int ret = GetBlankCompareValue( icon_x, icon_y );

        // BlankIcon以外なら交換数で比較
        if ( ret == 0 )
        {
            ret = icon_y.dispInfo._swapCount - icon_x.dispInfo._swapCount;

            // RaidId順
            if ( ret == 0 )
            {
                ret = icon_y.dispInfo._raidId - icon_x.dispInfo._raidId;
            }
        }
        return ret;
    }

    // true が消える。管理側と逆なのでややこしい。filtersは選択されているもの。
    private bool[] FilterJob( List< PanelSortRaidBook.FilterJob > filters )
    {
        // Starts with every icon hidden, then clears the flag for each icon that matches any
        // selected job, so selecting Attacker and Rider keeps both kinds. An empty selection keeps
        // all icons, and a filter value without a case keeps nothing extra.
        var returnFlag = new bool[ _icons.Count ];      // true = 消す, false = 残す;
        for ( int i = 0; i < returnFlag.Length; ++i )
        {
            returnFlag[ i ] = true; // 全部消える。
        }

        // 指定なし。
        if ( filters.Count == 0 )
        {
            for ( int i = 0; i < returnFlag.Length; ++i )
            {
                returnFlag[ i ] = false;    // 全部残る。
            }
        }
        // 指定あり。
        else
        {
            foreach ( var filter in filters )
            {
                //------------------------------------------------------------
                // Type
                //------------------------------------------------------------
                switch ( filter )
                {
                    // 攻撃
                    case PanelSortRaidBook.FilterJob.Attacker:
                    {
                        for ( int i = 0; i < _icons.Count; ++i )
                        {
                            if ( _icons[ i ].dispInfo._jobType.IsAttacker() )
                            {
                                returnFlag[ i ] = false;    // 残る。
                            }
                        }
                        break;
                    }

                    // 騎乗
                    case PanelSortRaidBook.FilterJob.Rider:
                    {
                        for ( int i = 0; i < _icons.Count; ++i )
                        {
                            if ( _icons[ i ].dispInfo._jobType.IsRider() )
                            {
                                returnFlag[ i ] = false;    // 残る。
                            }
                        }
                        break;
                    }

                    // 射撃
                    case PanelSortRaidBook.FilterJob.Shooter:
                    {
                        for ( int i = 0; i < _icons.Count; ++i )
                        {
                            if ( _icons[ i ].dispInfo._jobType.IsShooter() )
                            {
                                returnFlag[ i ] = false;    // 残る。
                            }
                        }
                        break;
                    }
                }
            }
        }

        return returnFlag;
    }

    // true が消える。管理側と逆なのでややこしい
    private bool[] FilterAcquisition( List< PanelSortRaidBook.FilterAcquisition > filters )
    {
        var returnFlag = new bool[ _icons.Count ];      // true = 消す, false = 残す;
        for ( int i = 0; i < returnFlag.Length; ++i )
        {
            returnFlag[ i ] = true; // 全部消える。
        }

        // 指定なし。
        if ( filters.Count == 0 )
        {
            for ( int i = 0; i < returnFlag.Length; ++i )
            {
                returnFlag[ i ] = false;    // 全部残る。
            }
        }
        // 指定あり。
        else
        {
            foreach ( var filter in filters )
            {
                //------------------------------------------------------------
                // Type
                //------------------------------------------------------------
                switch ( filter )
                {
                    case PanelSortRaidBook.FilterAcquisition.NotHave:
                    {
                        for ( int i = 0; i < _icons.Count; ++i )
                        {
                            // An icon with no swaps counts as not owned.
                            if ( _icons[ i ].dispInfo._swapCount == 0 )
                            {
                                returnFlag[ i ] = false;    // 残る。
                            }
                        }
                        break;
                    }

                    case PanelSortRaidBook.FilterAcquisition.Uncompleted:
                    {
                        for ( int i = 0; i < _icons.Count; ++i )
                        {
                            int count = _icons[ i ].dispInfo._swapCount;
                            // Partly collected means at least one swap and fewer than the limit.
                            // With a limit of 3, counts 1 and 2 match, while 0 and 3 do not.
                            if ( ( count > 0 ) && ( count < _icons[ i ].dispInfo._swapInfoLimit ) )
                            {
                                returnFlag[ i ] = false;    // 残る。
                            }
                        }

                        break;
                    }

                    case PanelSortRaidBook.FilterAcquisition.Completed:
                    {
                        for ( int i = 0; i < _icons.Count; ++i )
                        {
                            int count = _icons[ i ].dispInfo._swapCount;
                            // Any count at or above the limit counts as completed.
                            if ( count >= _icons[ i ].dispInfo._swapInfoLimit )
                            {
                                returnFlag[ i ] = false;    // 残る。
                            }
                        }

                        break;
                    }
                }
            }
        }

        return returnFlag;
    }

    // true が消える。管理側と逆なのでややこしい
    private bool[] FilterKey( List< PanelSortRaidBook.FilterKey > filters )
    {
        var returnFlag = new bool[ _icons.Count ];      // true = 消す, false = 残す;
        for ( int i = 0; i < returnFlag.Length; ++i )
        {
            // 全部消える。
            returnFlag[ i ] = true; 
        }

        // 指定なし。
        if ( filters.Count == 0 )
        {
            for ( int i = 0; i < returnFlag.Length; ++i )
            {
                returnFlag[ i ] = false;    // 全部残る。
            }
        }
        else
        {
            foreach ( var filter in filters )
            {
                //------------------------------------------------------------
                //  Type
                //------------------------------------------------------------
                int keyId = 200003;
                switch ( filter )
                {
                    case PanelSortRaidBook.FilterKey.Ultimate:
                        keyId = 200003;
                        break;

                    case PanelSortRaidBook.FilterKey.SSR:
                        keyId = 200002;
                        break;

                    case PanelSortRaidBook.FilterKey.SR:
                        keyId = 200001;
                        break;
                }
                // Keeps icons whose key id equals the id the current filter maps to. Because this
                // runs once per selected filter, several selections keep icons that match any of
                // them.
                for ( int i = 0; i < _icons.Count; ++i )
                {
                    if ( _icons[ i ].dispInfo._keyId == keyId )
                    {
                        returnFlag[ i ] = false;    // 残る。
                    }
                }
            }
        }

        return returnFlag;
    }

    // true が消える。管理側と逆なのでややこしい。filtersは選択されているもの。
    private bool[] FilterCore( List< PanelSortRaidBook.FilterCore > filters )
    {
        var returnFlag = new bool[ _icons.Count ];      // true = 消す, false = 残す;
        for ( int i = 0; i < returnFlag.Length; ++i )
        {
            returnFlag[ i ] = true; // 全部消える。
        }

        // 指定なし。
        if ( filters.Count == 0 )
        {
            for ( int i = 0; i < returnFlag.Length; ++i )
            {
                returnFlag[ i ] = false;    // 全部残る。
            }
        }
        // 指定あり。
        else
        {
            foreach ( var filter in filters )
            {
                //------------------------------------------------------------
                // Type
                //------------------------------------------------------------
                int searchCoreId = 10;
                // Colour filters map to fixed drop core ids. Face maps to 9999, which the loop
                // below treats as a marker rather than as an id.
                switch ( filter )
                {
                    case PanelSortRaidBook.FilterCore.Red:      searchCoreId = 10;      break;
                    case PanelSortRaidBook.FilterCore.Blue:     searchCoreId = 20;      break;
                    case PanelSortRaidBook.FilterCore.Yellow:   searchCoreId = 30;      break;
                    case PanelSortRaidBook.FilterCore.White:    searchCoreId = 40;      break;
                    case PanelSortRaidBook.FilterCore.Green:    searchCoreId = 50;      break;
                    case PanelSortRaidBook.FilterCore.Purple:   searchCoreId = 60;      break;
                    case PanelSortRaidBook.FilterCore.Orange:   searchCoreId = 70;      break;
                    case PanelSortRaidBook.FilterCore.Face:     searchCoreId = 9999;    break;
                }

                // アイコン一覧の中にある、所有コアからいずれかのアイコンなら、残す。
                // filter条件もいずれかなので。
                for ( int i = 0; i < _icons.Count; ++i )
                {
                    // 顔コアは、データからコア一覧を参照して、その中にあったらOK。
                    if ( searchCoreId == 9999 )
                    {
                        // For Face, an icon stays when any of its drop core ids resolves to core
                        // data whose type is 2. Ids with no core data are skipped.
                        int result = Array.FindIndex( _icons[ i ].dispInfo._dropCoreIds, ( int elem )=>
                        {
                            CoreParam core = DataManager.core.GetCoreParam( elem );
                            if ( core != null )
                            {
                                return core.type == 2;
                            }
                            return false;
                        }
                        );
                        
                        // 見つかった
                        if ( result >= 0 )
                        {
                            returnFlag[ i ] = false;
                        }
                    }
                    // 属性コア
                    else
                    {
                        // For colours, an icon stays when its drop core ids contain the exact
                        // searched id. FindIndex returns -1 on no match, so an icon with an empty
                        // array stays hidden.
                        int result = Array.FindIndex( _icons[ i ].dispInfo._dropCoreIds, ( int elem )=>
                        {
                            return elem == searchCoreId;
                        }
                        );
                        
                        // 見つかった
                        if ( result >= 0 )
                        {
                            returnFlag[ i ] = false;
                        }
                    }
                }
            }
        }

        return returnFlag;
    }

    // true が消える。管理側と逆なのでややこしい
    private bool[] FilterWeapon( List< PanelSortRaidBook.FilterWeapon > filters )
    {
        var returnFlag = new bool[ _icons.Count ];      // true = 消す, false = 残す;
        for ( int i = 0; i < returnFlag.Length; ++i )
        {
            returnFlag[ i ] = true; // 全部消える。
        }

        // 指定なし。
        if ( filters.Count == 0 )
        {
            for ( int i = 0; i < returnFlag.Length; ++i )
            {
                returnFlag[ i ] = false;    // 全部残る。
            }
        }
        // 指定あり。
        else
        {
            foreach ( var filter in filters )
            {
                //------------------------------------------------------------
                //  Type
                //------------------------------------------------------------
                switch ( filter )
                {
                    // Sword
                    case PanelSortRaidBook.FilterWeapon.Sword:
                    {
                        // Sword keeps both swords and katanas, and Axe keeps both axes and clubs;
                        // every other weapon filter matches a single type.
                        for ( int i = 0; i < _icons.Count; ++i )
                        {
                            // The stored drop weapon type is cast to WeaponType so it can be
                            // compared with the enum values.
                            var weaponType = (WeaponType)_icons[ i ].dispInfo._dropWeaponType;
                            if ( weaponType == WeaponType.SWORD ||
                                 weaponType == WeaponType.KATANA )
                            {
                                returnFlag[ i ] = false;    // 残る。
                            }
                        }
                        break;
                    }
                    
                    // Axe
                    case PanelSortRaidBook.FilterWeapon.Axe:
                    {
                        for ( int i = 0; i < _icons.Count; ++i )
                        {
                            var weaponType = (WeaponType)_icons[ i ].dispInfo._dropWeaponType;
                            if ( weaponType == WeaponType.AXE ||
                                 weaponType == WeaponType.CLUB )
                            {
                                returnFlag[ i ] = false;    // 残る。
                            }
                        }
                        break;
                    }
                    
                    // Lance
                    case PanelSortRaidBook.FilterWeapon.Lance:
                    {
                        for ( int i = 0; i < _icons.Count; ++i )
                        {
                            var weaponType = (WeaponType)_icons[ i ].dispInfo._dropWeaponType;
                            if ( weaponType == WeaponType.LANCE )
                            {
                                returnFlag[ i ] = false;    // 残る。
                            }
                        }
                        break;
                    }
                    
                    // Sickle
                    case PanelSortRaidBook.FilterWeapon.Sickle:
                    {
                        for ( int i = 0; i < _icons.Count; ++i )
                        {
                            var weaponType = (WeaponType)_icons[ i ].dispInfo._dropWeaponType;
                            if ( weaponType == WeaponType.SICKLE )
                            {
                                returnFlag[ i ] = false;    // 残る。
                            }
                        }
                        break;
                    }
                    
                    // Bow
                    case PanelSortRaidBook.FilterWeapon.Bow:
                    {
                        for ( int i = 0; i < _icons.Count; ++i )
                        {
                            var weaponType = (WeaponType)_icons[ i ].dispInfo._dropWeaponType;
                            if ( weaponType == WeaponType.BOW )
                            {
                                returnFlag[ i ] = false;    // 残る。
                            }
                        }
                        break;
                    }
                    
                    // Gun
                    case PanelSortRaidBook.FilterWeapon.Rifle:
                    {
                        for ( int i = 0; i < _icons.Count; ++i )
                        {
                            var weaponType = (WeaponType)_icons[ i ].dispInfo._dropWeaponType;
                            if ( weaponType == WeaponType.RIFLE )
                            {
                                returnFlag[ i ] = false;    // 残る。
                            }
                        }
                        break;
                    }
                }
            }
        }

        return returnFlag;
    }

    private bool CheckAndroidBackKey()
    {
        // trueが帰ってくると戻るボタンが押されたということ。
        bool isBack = SequenceManager.IsAndroidBack( false );
        if ( !isBack )
        {
            return false;
        }

        // While the sort panel is open, back cancels the panel and the page stays. Otherwise the
        // back request is sent to the receiver's ProcessOnAndroidBack.
        if ( _panelSort.gameObject.activeSelf )  // filterソートのパネルが開いているときか
        {
            _panelSort.Cancel( true );    // キャンセルボタンが押されたとき
        }
        else
        {                
            ExecuteEvents.Execute< IRaidBookMessageTarget > ( _receiver, null, ( x, y ) =>
            {
                x.ProcessOnAndroidBack();
            }
            );
        }

        // Returns true whenever back was pressed, whichever branch handled it.
        return true;
    }
}
