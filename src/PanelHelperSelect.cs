/*
 * Shows a slide-in, scrollable list of FriendInfo entries to pick a helper from, split into
 * friends and non-friends. Refresh partitions the incoming array, sorts each group by the current
 * sort key and fills the pooled elements with friends first, then the rest. The sort and info
 * buttons cycle through eSortType and eInfoType, and both choices are read back from MapLocalSave
 * on wake. Element clicks record SelectedFriendInfo and go to the IListener given to Init, so Init
 * should come before any click. BringIn and Dismiss drive one TweenPosition, and the panel
 * deactivates itself when the reverse tween ends.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PanelHelperSelect : CommonScrollViewBase<HelperInfoElem>
{
    private const string kResPath = "2D_WC/Prefab/Map/Helper/Panel_HelperSelect";

    /// <summary>
    /// Shows the current sort name from _sortTxtArr.
    /// </summary>
    [SerializeField] private UILabel _labelSort;
    /// <summary>
    /// Slides the panel root in and out, and its finished callback decides when the panel is
    /// hidden.
    /// </summary>
    [SerializeField] private TweenPosition _twPos;
    [SerializeField]
    private UIPanel _panelBG;
    [SerializeField]
    private UIPanel _panelHelperItems;
    [SerializeField]
    private UIPanel _panelHelperList;
    [SerializeField]
    private UIPanel _panelScrollBar;

    /// <summary>
    /// Receives the panel's outcomes. Init stores it, and every call site checks it for null, so a
    /// panel without a listener still records SelectedFriendInfo.
    /// </summary>
    public interface IListener
    {
        void OnHelperDecide(FriendInfo info);
        void OnHelperDetail(FriendInfo info);
        void OnHelperExit();
    }

    /// <summary>
    /// Order matters: OnClickSort steps through these values in sequence, and each value indexes
    /// _sortTxtArr. Max only gives the count.
    /// </summary>
    public enum eSortType
    {
        Time,
        Level,
        Job,
        Hp,
        Attack,

        Max,
    }

    public enum eInfoType
    {
        Status,
        Ability,

        Max,
    }

    public struct InitDesc
    {
        public IListener _listener;
        public QuestDigest selectedQuest;
    }

    private eSortType _sortType;
    private eInfoType _infoType;
    private InitDesc _desc;
    /// <summary>
    /// Indexed by (int)eSortType and sized by Max, so its entries must follow the enum order.
    /// </summary>
    private readonly string[] _sortTxtArr = new string[(int)eSortType.Max] {
        "最終プレイ順", "レベル順", "兵種順", "ＨＰ順", "ATK順"
    };

    private List<FriendInfo> _friendInfoList = new List<FriendInfo>();
    private List<FriendInfo> _helperInfoList = new List<FriendInfo>();

    public PanelHelperSelect()
    {
    }
    /// <summary>
    /// Reuses an existing component under goParent, searching inactive children too, so a hidden
    /// panel is not instantiated twice. Otherwise it loads the prefab and adds it as a child.
    /// </summary>
    public static PanelHelperSelect Create(GameObject goParent)
    {
        PanelHelperSelect panel = goParent.GetComponentInChildren<PanelHelperSelect>(true);
        if (panel == null)
        {
            var pnlSrc = LoadUtil.ResourcesLoad(kResPath);
            var pnl = NGUITools.AddChild(goParent, pnlSrc as GameObject);
            pnl.name = "Panel_HelperSelect";
            panel = pnl.GetComponent<PanelHelperSelect>();
        }

        return panel;
    }

    //
    // 選ばれたフレンドのFriendInfo.
    //
    public FriendInfo SelectedFriendInfo { get; private set; }

    /// <summary>
    /// Activates the object before playing forward, since a tween on an inactive object would not
    /// be seen.
    /// </summary>
    public void BringIn()
    {
        SetActiveImpl(true);
        _twPos.PlayForward();
    }

    /// <summary>
    /// Only reverses the tween; OnEndTween does the deactivation once the tween is back at its
    /// start.
    /// </summary>
    public void Dismiss()
    {
        _twPos.PlayReverse();
    }

    
    public void ForceScroll(float y)
    {
        float rate = y - this._scrollView.transform.localPosition.y;

        this._scrollView.MoveRelative(new Vector3(0, y, 0));
        
    }

    /// <summary>
    /// Treats small offsets as no scroll: -3.2 returns 0, while 12 returns 12.
    /// </summary>
    public float GetCurrentScrollViewLocalY()
    {
        float localPositionY = this._scrollView.transform.localPosition.y;        
        return (Mathf.Abs(localPositionY) > 5f)? localPositionY: 0f;
    }

    public void Init(PanelHelperSelect.InitDesc desc)
    {
        _desc = desc;
    }

    /// <summary>
    /// A null or empty array returns at once and leaves the previous lists and elements in place.
    /// </summary>
    public void Refresh(FriendInfo[] friendArr)
    {
        if (friendArr == null || friendArr.Length == 0)
        {
            return;
        }

        int num = friendArr.Length;
        // Builds one element per entry so RefreshImpl can index _elemList across both groups.
        CreateScrollView( num );

        _friendInfoList.Clear();
        _helperInfoList.Clear();

        
        foreach (var info in friendArr)
        {
            if (info.isFriend)
            {
                _friendInfoList.Add(info);
            }
            else
            {
                _helperInfoList.Add(info);
            }
        }

        SortAndRefresh( _sortType );

        // Reapplied after filling because the element pool may have been rebuilt without the
        // current display mode.
        SwitchHelperInfo(_infoType);

    }

    /// <summary>
    /// Walks one running element index through friends and then non-friends, so friends always sit
    /// above the rest. It needs at least as many elements as both lists hold together.
    /// </summary>
    private void RefreshImpl()
    {
        int elemIdx = 0;
        for (int cardIdx = 0; cardIdx < _friendInfoList.Count; cardIdx++)
        {
            var elem = _elemList[elemIdx];
            var info = _friendInfoList[cardIdx];
            elem.Refresh(info, HelperInfoElem.Mode.Helper);

            elemIdx++;
        }

        for (int cardIdx = 0; cardIdx < _helperInfoList.Count; cardIdx++)
        {
            var elem = _elemList[elemIdx];
            var info = _helperInfoList[cardIdx];
            elem.Refresh(info, HelperInfoElem.Mode.Helper);

            elemIdx++;
        }
    }

    override protected string GetResPath()
    {
        return "2D_WC/Prefab/Map/Helper/HelperInfoElem";
    }

    /// <summary>
    /// Gives each element its index and routes its two click types back to this panel.
    /// </summary>
    override protected void InitElem(int idx)
    {
        base.InitElem(idx);

        HelperInfoElem.InitDesc initDesc;
        initDesc = new HelperInfoElem.InitDesc();
        initDesc._index = idx;
        initDesc._onClickCallback = OnClickElem;
        initDesc._onClickFace = OnClickFace;
        
        var elem = _elemList[idx];
        elem.Init(initDesc);
    }

    /// <summary>
    /// Stacks the panels at consecutive depths: with 50, the background is 50, items 51, list 52
    /// and scroll bar 53. Any panel that is not assigned is skipped.
    /// </summary>
    private void SetDepth(int depth)
    {
        if (_panelBG != null) _panelBG.depth = depth;
        if (_panelHelperItems != null) _panelHelperItems.depth = depth + 1;
        if (_panelHelperList != null) _panelHelperList.depth = depth + 2;
        if (_panelScrollBar != null) _panelScrollBar.depth = depth + 3;
    }

    protected override void AwakeImpl()
    {
        base.AwakeImpl();

        SetDepth(50);

        _twPos.SetOnFinished( new EventDelegate(OnEndTween) );

        //引き継ぎ
        int eSortTypeValue = MapLocalSave.GetInt(MapLocalSave.Key.MapHelperSelectSort);
        if ( Enum.IsDefined( typeof(eSortType), eSortTypeValue ) ) {
            _sortType = (eSortType)eSortTypeValue;
        }

        int eInfoTypeValue = MapLocalSave.GetInt(MapLocalSave.Key.MapHelperSelectInfo);
        if (Enum.IsDefined(typeof(eInfoType), eInfoTypeValue))
        {
            _infoType = (eInfoType)eInfoTypeValue;
        }

    }

    /// <summary>
    /// Runs when either direction finishes. Only a factor at 0 or below, the end of Dismiss, hides
    /// the panel.
    /// </summary>
    private void OnEndTween()
    {
        if (_twPos.tweenFactor <= 0f)
        {
            SetActiveImpl(false);
        }
    }

    /// <summary>
    /// Sets SelectedFriendInfo before notifying the listener, so the listener can read it back.
    /// </summary>
    private void OnClickElem(FriendInfo info)
    {
        SelectedFriendInfo = info;
        if (_desc._listener != null)
        {
            _desc._listener.OnHelperDecide(info);
        }
    }

    private void OnClickFace(FriendInfo info)
    {
        SelectedFriendInfo = info;
        if (_desc._listener != null)
        {
            _desc._listener.OnHelperDetail(info);
        }
    }

    public void OnClickExit ()
    {
        Sound.SE.PlaySE("SE_CANCEL", null);

        if (_desc._listener != null)
        {
            _desc._listener.OnHelperExit();
        }
    }

    /// <summary>
    /// Wraps to the first key: Attack (4) plus 1 gives 5 % 5 = 0, which is Time.
    /// </summary>
    private void OnClickSort()
    {
        Sound.SE.PlaySE("SE_HANYOU_TOUCH_04", null);

        int e = (int)_sortType;
        e = (e + 1) % (int)eSortType.Max;
        _sortType = (eSortType)e;

        SortAndRefresh( _sortType );
    }

    /// <summary>
    /// Updates the label, reorders both lists, rewrites the elements and resets the scroll
    /// position, so the list is shown from the top after every sort.
    /// </summary>
    private void SortAndRefresh (eSortType e)
    {
        if (_labelSort != null) _labelSort.text = _sortTxtArr[(int)e];

        SortHelperList();

        RefreshImpl();
        ResetPosition();
    }

    /// <summary>
    /// Alternates between the two modes: Status (0) gives 1, Ability, and Ability gives 2 % 2 = 0,
    /// Status.
    /// </summary>
    private void OnClickSwitchInfo ()
    {
        Sound.SE.PlaySE("SE_HANYOU_TOUCH_04", null);

        int e = (int)_infoType;
        e = (e + 1) % (int)eInfoType.Max;
        _infoType = (eInfoType)e;

        SwitchHelperInfo( _infoType );
    }

    /// <summary>
    /// Sorts friends and non-friends separately in place, so the two groups never mix.
    /// </summary>
    private void SortHelperList ()
    {
        var friendInfoList = _friendInfoList;
        var helperInfoList = _helperInfoList;

        switch (_sortType)
        {
            case eSortType.Time:
                friendInfoList.Sort(CompareLoginTime);
                helperInfoList.Sort(CompareLoginTime);
                break;

            case eSortType.Level:
                friendInfoList.Sort(CompareLV);
                helperInfoList.Sort(CompareLV);
                break;

            case eSortType.Job:
                friendInfoList.Sort(CompareJob);
                helperInfoList.Sort(CompareJob);
                break;

            case eSortType.Hp:
                friendInfoList.Sort(CompareHP);
                helperInfoList.Sort(CompareHP);
                break;

            case eSortType.Attack:
                friendInfoList.Sort(CompareATK);
                helperInfoList.Sort(CompareATK);
                break;
        }

    }

    /// <summary>
    /// Maps the panel's info mode onto the element display mode and applies it to every existing
    /// element.
    /// </summary>
    private void SwitchHelperInfo(eInfoType e)
    {
        HelperInfoElem.DisplayType elemType = HelperInfoElem.DisplayType.Ability;

        switch( e )
        {
            case eInfoType.Ability:
                elemType = HelperInfoElem.DisplayType.Ability;
                break;
            case eInfoType.Status:
                elemType = HelperInfoElem.DisplayType.Status;
                break;
        }

        if(_elemList != null)
        {
            _elemList.ForEach(elem => 
            {
                elem.SwitchInfo( elemType );
            });
        }

    }
    
    //----- コンペア

    static private readonly int[] _jobSort = new int[]
    {
        0,
        2,
        3,
        4,
        1,
    };

    /// <summary>
    /// Most recent lasttime first, then higher level, then higher uid. For example, lasttime 100
    /// against 90 yields -10, which puts a before b.
    /// </summary>
    static public int CompareLoginTime(FriendInfo a, FriendInfo b)
    {
        int ret;

        ret = CompareLoginTimeImpl(a, b);
        if (ret != 0)
        {
            return ret;
        }

        ret = CompareLvImpl(a, b);
        if (ret != 0)
        {
            return ret;
        }

        return CompareIDImpl(a, b);  // 降順
    }

    /// <summary>
    /// Higher level first; ties fall back to recent play time and then uid.
    /// </summary>
    static public int CompareLV(FriendInfo a, FriendInfo b)
    {
        int ret;

        ret = CompareLvImpl(a, b);
        if ( ret != 0 )
        {
            return ret;
        }
        
        ret = CompareLoginTimeImpl(a, b);
        if ( ret != 0 )
        {
            return ret;
        }

        return CompareIDImpl(a, b);  // 降順 
    }

    /// <summary>
    /// Orders by the rank _jobSort gives each job_type, with lower ranks first. Ties fall back to
    /// play time, level and uid, in that order.
    /// </summary>
    static public int CompareJob(FriendInfo a, FriendInfo b)
    {
        int ret;

        ret = CompareJobImpl(a, b);
        if (ret != 0)
        {
            return ret;
        }

        ret = CompareLoginTimeImpl(a, b);
        if (ret != 0)
        {
            return ret;
        }

        ret = CompareLvImpl(a, b);
        if (ret != 0)
        {
            return ret;
        }

        return CompareIDImpl(a, b);  // 降順 
    }

    /// <summary>
    /// Higher HP first, with the same tie-breakers as CompareJob.
    /// </summary>
    static public int CompareHP(FriendInfo a, FriendInfo b)
    {
        int ret;

        ret = CompareHPImpl(a, b);
        if (ret != 0)
        {
            return ret;
        }

        ret = CompareLoginTimeImpl(a, b);
        if (ret != 0)
        {
            return ret;
        }

        ret = CompareLvImpl(a, b);
        if (ret != 0)
        {
            return ret;
        }

        return CompareIDImpl(a, b);  // 降順 
    }

    /// <summary>
    /// Higher computed attack first, with the same tie-breakers as CompareJob.
    /// </summary>
    static public int CompareATK(FriendInfo a, FriendInfo b)
    {
        int ret;

        ret = CompareAtkImpl(a, b);
        if (ret != 0)
        {
            return ret;
        }

        ret = CompareLoginTimeImpl(a, b);
        if (ret != 0)
        {
            return ret;
        }

        ret = CompareLvImpl(a, b);
        if (ret != 0)
        {
            return ret;
        }

        return CompareIDImpl(a, b);  // 降順 
    }

    static private int CompareLoginTimeImpl(FriendInfo a, FriendInfo b)
    {
        return -1 * (a.lasttime - b.lasttime);  // 降順
    }

    static private int CompareIDImpl(FriendInfo a, FriendInfo b)
    {
        return -1 * (a.uid - b.uid);  // 降順
    }

    static private int CompareLvImpl(FriendInfo a, FriendInfo b)
    {
        CardInfo ac = a.hero;
        CardInfo bc = b.hero;
        return -1 * (ac.lv - bc.lv); // 降順
    }

    /// <summary>
    /// Looks up each hero's job_type through DataManager.hero and compares the two _jobSort entries
    /// in ascending order, unlike the other keys.
    /// </summary>
    static private int CompareJobImpl(FriendInfo a, FriendInfo b)
    {
        var heroMS = DataManager.hero;
        heroCharaParameter ap = heroMS.get(a.hero.ID);
        heroCharaParameter bp = heroMS.get(b.hero.ID);
        return _jobSort[(int)ap.job_type] - _jobSort[(int)bp.job_type];
    }

    static private int CompareHPImpl(FriendInfo a, FriendInfo b)
    {
        CardInfo ac = a.hero;
        CardInfo bc = b.hero;
        return -1 * (ac.HP - bc.HP);  // 降順
    }

    /// <summary>
    /// Attack comes from BattleParam.GetHeroHPATK rather than from CardInfo, and the HP it fills in
    /// is ignored.
    /// </summary>
    static private int CompareAtkImpl(FriendInfo a, FriendInfo b)
    {
        CardInfo ac = a.hero;
        CardInfo bc = b.hero;
        int aHP = 0;
        int bHP = 0;
        int aATK = 0;
        int bATK = 0;
        
        BattleParam.GetHeroHPATK(ac, ref aHP, ref aATK);
        BattleParam.GetHeroHPATK(bc, ref bHP, ref bATK);

        return -1 * (aATK - bATK);  // 降順
    }

    /// <summary>
    /// Returns the first element's select button, so at least one element must exist.
    /// </summary>
    public GameObject GetHelperListPanel()
    {
        return _elemList[0].GetSelectBtn();
    }

    public eInfoType GetInfoType()
    {
        return _infoType;
    }

    public eSortType GetSortType()
    {
        return _sortType;
    }

    /// <summary>
    /// Unity calls Reset in the editor when the component is added or reset. It rebinds the
    /// serialized fields by hierarchy path and wires the sort and switch buttons, clearing any
    /// earlier click handlers first.
    /// </summary>
    private void Reset()
    {
        _labelSort = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "Panel_Root/Panel_HelperItems/btnSort/LabelBtn");
        _twPos = WidgetUtil.FindChildByPath<TweenPosition>(cachedTransform, "Panel_Root");

        _panelBG = WidgetUtil.FindChildByPath<UIPanel>(cachedTransform, "Panel_BG");

        _panelHelperItems = WidgetUtil.FindChildByPath<UIPanel>(cachedTransform, "Panel_Root/Panel_HelperItems");
        _panelHelperList = WidgetUtil.FindChildByPath<UIPanel>(cachedTransform, "Panel_Root/null_helperList/Panel_HelperList");
        _panelScrollBar = WidgetUtil.FindChildByPath<UIPanel>(cachedTransform, "Panel_Root/Panel_ScrollBar");

        GameObject go_btnSort = WidgetUtil.FindChildGameObject(cachedGameObject, "btnSort");
        RegisterEventTrigger.ClearAndSetClick(go_btnSort, new EventDelegate(OnClickSort));

        GameObject go_switch = WidgetUtil.FindChildGameObject(cachedGameObject, "ChangeButton");
        RegisterEventTrigger.ClearAndSetClick(go_switch, new EventDelegate(OnClickSwitchInfo));
    }

}
