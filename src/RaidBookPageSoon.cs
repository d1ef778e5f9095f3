/*
 * Lists upcoming raid banners grouped into dated units in an NGUI table and shows today's server
 * date. Each AddUnit call turns one list of banner infos into a unit labelled with the first
 * entry's start date. UpdateWidgetColliders then fits each unit's widget and collider to its
 * content. The Android back key is passed to the receiver each frame.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;
using System.Collections.Generic;

public class RaidBookPageSoon : RaidBookPage
{
    /// <summary>
    /// True until AddUnit has added at least one banner.
    /// </summary>
    public bool isEmpty
    {
        get {
            return _bannerNum == 0;
        }
    }

    [SerializeField]
    protected UILabel _labelDate;
    
    List< RaidBookUnitSoon > _unitList = new List<RaidBookUnitSoon>();

    const string kPanelUnitPath = "2D_WC/Prefab/Map/RaidBook/Panel_Unit_Soon";

    void Awake()
    {       
    }

    void Update()
    { 
        if ( CheckAndroidBackKey() )
        {
            return;
        }
    }

    public override void Initialize( GameObject parent, RaidBookPage.PageStructure page )
    {
        base.Initialize( parent, page  );

        if ( _labelDate != null )
        {
            // 日付を更新
            int serverTime = DataManager.getServerTime();
            DateTime dt = DataManager.getDateTime( serverTime );
            _labelDate.text = "本日は" + dt.Month + "月" + dt.Day + "日(" + GetDayOfWeekJP( dt.DayOfWeek ) + ")";
        }
    }

    public void AddUnit( List< DispRaidBookBannerInfo > infos )
    {
        if ( infos == null || infos.Count <= 0 )
        {
            return;
        }

        var prefab_path = kPanelUnitPath;
        GameObject prefab = LoadUtil.ResourcesLoad( prefab_path ) as GameObject;

        // 生成
        // Unit
        string unitName = ( _unitList.Count + 1 ).ToString( "D2" );
        var unitObj = GameObjectExtensions.InstantiateChild( _table.gameObject, prefab, unitName );
        var unit = unitObj.GetComponent<RaidBookUnitSoon>();
        // Only the first entry supplies the date, so each list is treated as one date group.
        var info =  infos[ 0 ];
        unit.SetDate( info._startDay, info._startMonth );
        _unitList.Add( unit );

        // Banner
        for ( int i = 0 ; i < infos.Count ; ++i )
        {
            string bannerName = ( i + 1 ).ToString( "D2" );
            unit.AddBanner( bannerName, infos[ i ] );
        }
        unit.GridReposition();    // Unit内の子供の整列。子供を追加したらする

        // Counts banners across all units, which isEmpty reads.
        _bannerNum += infos.Count;
    }

    /// <summary>
    /// Same as the beginner page: each unit's height becomes its content height plus marginBottom
    /// with the fraction dropped, then its collider is refit.
    /// </summary>
    public void UpdateWidgetColliders( int marginBottom )
    {
        if ( _table == null ) { return; }

        var units = _table.GetChildList();
        for ( int i = 0 ; i < units.Count ; ++i )
        {
            var unitTransform = units[ i ];
            var unitObj = unitTransform.gameObject;
            var bounds = NGUIMath.CalculateRelativeWidgetBounds( unitTransform );
            var widget = unitTransform.gameObject.GetComponent< UIWidget >();
            widget.height = (int)bounds.size.y + marginBottom;
            NGUITools.UpdateWidgetCollider( unitObj );
        }
    }

    private bool CheckAndroidBackKey()
    {
        // trueが帰ってくると戻るボタンが押されたということ。
        bool isBack = SequenceManager.IsAndroidBack( false );
        if ( !isBack )
        {
            return false;
        }
        ExecuteEvents.Execute< IRaidBookMessageTarget > ( _receiver, null, ( x, y ) =>
        {
            x.ProcessOnAndroidBack();
        }
        );

        return true;
    }
}
