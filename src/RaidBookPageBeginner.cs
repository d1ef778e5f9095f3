/*
 * Lists raid banners for beginners as titled units in an NGUI table, plus an optional explanatory
 * unit with a picture. Each AddUnit call builds one unit from a prefab, fills it and lines up its
 * children. UpdateWidgetColliders then resizes every unit's widget and collider to its content.
 * The Android back key is passed to the receiver each frame.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class RaidBookPageBeginner : RaidBookPage
{
    /// <summary>
    /// True until some banner has been added through the list overload; the picture unit does not
    /// count.
    /// </summary>
    public bool isEmpty
    {
        get {
            return _bannerNum == 0;
        }
    }

    List< RaidBookUnitBeginner > _unitList = new List< RaidBookUnitBeginner >();

    const string kPanelUnitPath = "2D_WC/Prefab/Map/RaidBook/Panel_Unit_Beginner";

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
    }

    /// <summary>
    /// Builds the explanatory unit named 00, so it cannot clash with list-built units, which are
    /// numbered from 01. It is not added to _unitList.
    /// </summary>
    public void AddUnit()
    {
        if ( _table == null )
        {
            return;
        }

        var prefab_path = kPanelUnitPath;
        GameObject prefab = LoadUtil.ResourcesLoad( prefab_path ) as GameObject;

        // 生成
        // Unit
        string unitName = "00";
        var unitObj = GameObjectExtensions.InstantiateChild( _table.gameObject, prefab, unitName );
        var unit = unitObj.GetComponent<RaidBookUnitBeginner>();
        unit.SetTitle( "襲来とは？" );
        unit.AddPicture();
        unit.GridReposition();    // Unit内の子供の整列。子供を追加したらする
    }

    public void AddUnit( List< DispRaidBookBannerInfo > infos )
    {
        if ( _table == null )
        {
            return;
        }
        if ( infos == null || infos.Count <= 0 )
        {
            return;
        }

        var prefab_path = kPanelUnitPath;
        GameObject prefab = LoadUtil.ResourcesLoad( prefab_path ) as GameObject;

        // 生成
        // Unit
        string unitName = ( _unitList.Count + 1 ).ToString( "D2" );
        // Units are numbered by how many list units already exist, so the second call creates unit
        // 02.
        var unitObj = GameObjectExtensions.InstantiateChild( _table.gameObject, prefab, unitName );
        var unit = unitObj.GetComponent<RaidBookUnitBeginner>();
        unit.SetTitle( "初心者におススメ！" );
        _unitList.Add( unit );

        // Banner
        for ( int i = 0 ; i < infos.Count ; ++i )
        {
            string bannerName = ( i + 1 ).ToString( "D2" );
            unit.AddBanner( bannerName, infos[ i ] );
        }
        unit.GridReposition();    // Unit内の子供の整列。子供を追加したらする

        _bannerNum += infos.Count;
    }

    /// <summary>
    /// Call after the units are filled. Each unit's height becomes its content height plus
    /// marginBottom with the fraction dropped, so bounds of 300.7 and a margin of 20 give 320. Its
    /// collider is then refit to match.
    /// </summary>
    public void UpdateWidgetColliders( int marginBottom )
    {
        if ( _table == null )
        {
            return;
        }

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
