/*
 * Lists heroes in a scrolling endless grid that reuses a fixed pool of cells. Awake builds the
 * pool and a table of exchange piece counts, and hooks OnRefreshCallback so the grid can bind any
 * pool cell to any data row. Refresh filters the caller's list with the saved filter flags, sorts
 * it by the saved sort type and sets the grid's element count, while RefershSort only re-sorts the
 * current rows. Cells report clicks with a row index, which OnClickElem turns into that row's
 * parameters and owned flag for the caller's callback.
 */
using System;
using System.Collections.Generic;


using UnityEngine;

/**
 * @brief   オプションのレブナント一覧
 */
public class OptionRevenantCharList : BaseObject
{
    //===========================================================
    public struct HeroInfo
    {
        public bool                     _hasOwned;
        public heroCharaParameter       _heroCharaParam;
        public int                      _questProgress;
        public int                      _questTotal;
        public int                      _lv;
    }

    /// <summary>
    /// Filled in Awake: _now is the user's count, or 0 without a user record, and _max is the
    /// chosen swap item's required count.
    /// </summary>
    public class HeroFragment
    {
        public int _now;
        public int _max;

        public HeroFragment(int now, int max)
        {
            _now = now;
            _max = max;
        }
    }

    //===========================================================
    public const string kResPath = "2D_WC/Prefab/Option/Revenant/OptionRevenantCharList";

    /// <summary>
    /// Pool of cells, indexed by the grid's wrap index in OnRefreshCallback.
    /// </summary>
    private List<OptionRevenantCharElem>            _elemList = new List<OptionRevenantCharElem>();

    /// <summary>
    /// Keyed by each fragment's hero_id, but looked up in OnRefreshCallback with a hero's cid.
    /// </summary>
    private Dictionary<int, HeroFragment>           _heroFragmentList = new Dictionary<int, HeroFragment>();

    [SerializeField] UILabel                        _labelSort;

    [SerializeField] GameObject                     _noneLabel;

    /// <summary>
    /// Passed to every cell refresh; while it is false, refreshed cells hide their faces.
    /// </summary>
    private bool                                    _enableRefreshFaceTex;

    private UIScrollView                            _scrollview;

    private UIEndlessGrid                           _uiGrid;

    /// <summary>
    /// Filtered and sorted rows. This is null until the first Refresh with a non-null list, and
    /// OnRefreshCallback skips binding while it is null.
    /// </summary>
    private List<HeroInfo>                          _heroInfoList;

    private InitDesc                                _initdesc;

    /// <summary>
    /// Count of owned heroes among the rows kept by the last filter pass, reset at the start of
    /// each pass.
    /// </summary>
    public int                                      _ownedNum { get; private set; }

    //===========================================================
    public struct InitDesc
    {
        public Action<heroCharaParameter, bool>     _onClickElem;
        public System.Action                        _onClickSort;
    };

    static private readonly string[] 				s_sortNameArr = 
    { 
        "レア順",
        "レア順",
        "五十音順",
        "五十音順",
    };

    //===========================================================
    public void Init(InitDesc desc)
    {
        _initdesc = desc;
    }

    //===========================================================
    public void Bringin()
    {
        cachedGameObject.SetActive(true);
    }


    //===========================================================
    public void Dismiss()
    {
        cachedGameObject.SetActive(false);
    }

    //===========================================================
    public void EnableRefreshFaceTex(bool b)
    {
        _enableRefreshFaceTex = b;
    }

    //===========================================================
    /**
     * @brief   キャラ一覧リスト更新
     */
    public void Refresh(List<HeroInfo> list)
    {
        // A null list leaves the previous rows, the grid and the owned count untouched.
        if(list == null)
        {
            return;
        }
        WidgetUtil.ResetScrollViewToZero(_scrollview);
        // Sort type and filter flags are both read from the state saved for this list type, not
        // passed in by the caller.
        int sortIdx = PartyManager.GetCardSortIndex(PartyManager.ListType.Option_RevnantList);
        int[] flags = PartyManager.GetCardFilterFlag(PartyManager.ListType.Option_RevnantList);
        // フィルター
        _heroInfoList = GetFilterdList(list, flags);

        // Sorting has to finish before the grid gets the new count and lays out, so cells bind to
        // rows in sorted order.
        SetSort((PartyManager.SortType)sortIdx);

        // ListViewリセット
        _uiGrid.totalElem = _heroInfoList.Count;
        _uiGrid.SortAlphabetically();

        // The empty-state label shows only when filtering left no rows.
        _noneLabel.SetActive(_heroInfoList.Count <= 0);
    }

    //===========================================================
    /**
     * @brief   顔テクスチャだけ更新
     */
    public void RefreshOnlyFace()
    {
        EnableRefreshFaceTex(true);
        // Turns face loading on before asking the grid to wrap its content again, and the flag
        // stays on afterward.
        _uiGrid.WrapContent();
    }

    //===========================================================
    /**
     * @brief   再ソートリフレッシュ
     */
    public void RefershSort(PartyManager.SortType sort)
    {
        // Returns early when Awake found no scroll view.
        if(_scrollview == null)
        {
            return;
        }
        WidgetUtil.ResetScrollViewToZero(_scrollview);
        SetSort(sort);
        _uiGrid.SortAlphabetically();
    }

    //===========================================================
    /**
     * @brief   フィルター
     */
    private List<HeroInfo> GetFilterdList(List<HeroInfo> list, int[] filterFlag)
    {
        List<HeroInfo> heroInfoList = new List<HeroInfo>();

        _ownedNum = 0;

        // All-zero flags mean no filter, so only IsDispAtOption decides. Example: flags {0, 0}
        // keep every displayable hero.
        bool has = Array.Exists(filterFlag, (p)=>p != 0);
        if(!has)
        {
            foreach(HeroInfo info in list)
            {
                if(info._heroCharaParam.IsDispAtOption())
                {
                    if(info._hasOwned)
                    {
                        _ownedNum++;
                    }
                    heroInfoList.Add(info);
                }
            }
            return heroInfoList;
        }
        bool a_type  = false;
        bool a_rarity= false;
        bool a_hero  = false;
        bool a_weapon= false;

        // A row is kept only when the job, rarity, age and weapon checks all pass and it is
        // displayable; only kept rows add to _ownedNum.
        foreach(HeroInfo info in list)
        {
            a_type   = CheckType(filterFlag, info);
            a_rarity = GlobalUtil.CheckRarity(filterFlag, info._heroCharaParam);
            a_hero   = GlobalUtil.CheckAge(filterFlag, info._heroCharaParam);
            a_weapon = GlobalUtil.CheckWeapon(filterFlag, info._heroCharaParam);
            if(a_type && a_rarity && a_hero && a_weapon && info._heroCharaParam.IsDispAtOption())
            {
                if(info._hasOwned)
                {
                    _ownedNum++;
                }
                heroInfoList.Add(info);
            }
        }
        return heroInfoList;
    }

    //===========================================================
    /**
     * @brief   ジョブフィルター
     */
    private bool CheckType(int[] filterFlag, HeroInfo info)
    {
        bool a_enable = false;
        bool allow = false;
        // Bits 4 to 6 select job types 0 to 2, with bit i allowing job_type i - 4. Example: with
        // only bit 5 set, just job_type 1 heroes pass; with none of the three bits set, every job
        // passes.
        for(int i = 4; i < 7; i++)
        {
            if(GlobalUtil.CheckArrayBitFlag(filterFlag, i))
            {
                a_enable = true;
                int checkShift = i - 4;

                if((int)(info._heroCharaParam.job_type) == checkShift)
                {
                    allow = true;
                    break;
                }
            }
        }

        return allow || a_enable == false;
    }

    //===========================================================
    /**
     * @brief   ソート
     */
    private void SetSort(PartyManager.SortType sort)
    {
        if(_heroInfoList != null)
        {
            switch(sort)
            {
            case PartyManager.SortType.Rarity_Asc:  _heroInfoList.Sort(CompareRarityAsc);  _labelSort.text = "レア順";   break;
            case PartyManager.SortType.Rarity_Desc: _heroInfoList.Sort(CompareRarityDesc); _labelSort.text = "レア順";   break;
            case PartyManager.SortType.Name_Asc:    _heroInfoList.Sort(CompareAlphabetAsc);    _labelSort.text = "五十音順"; break;
            case PartyManager.SortType.Name_Desc:   _heroInfoList.Sort(CompareAlphabetDesc); _labelSort.text = "五十音順"; break;
            }
        }
        if(_labelSort != null)
        {
        }
    }

    //===========================================================
    private int CompareRarityAsc(HeroInfo a, HeroInfo b)
    {
        int rarityA = a._heroCharaParam.rarity;
        int rarityB = b._heroCharaParam.rarity;
        if(rarityA != rarityB)
        {
            return rarityA.CompareTo(rarityB);
        }

        return CompareAlphabetAsc(a, b);
    }

    //===========================================================
    private int CompareRarityDesc(HeroInfo a, HeroInfo b)
    {
        int rarityA = a._heroCharaParam.rarity;
        int rarityB = b._heroCharaParam.rarity;
        if(rarityA != rarityB)
        {
            // Only the rarity order is reversed; equal rarities still fall back to ascending name
            // order.
            return rarityB.CompareTo(rarityA);
        }

        return CompareAlphabetAsc(a, b);
    }

    //===========================================================
    private int CompareAlphabetAsc(HeroInfo a, HeroInfo b)
    {
        //アルファベットでも比較
        string nameKanaA = a._heroCharaParam.name_kana;
        string nameKanaB = b._heroCharaParam.name_kana;
        if(nameKanaA != nameKanaB)
        {
            // string.CompareTo compares with the current culture's rules.
            return nameKanaA.CompareTo(nameKanaB);
        }

        //cid順
        int cidA = a._heroCharaParam.cid;
        int cidB = b._heroCharaParam.cid;
        // Equal names order by cid from high to low, so cids 5 and 9 give 9 first.
        // CompareAlphabetDesc breaks ties the same way, so only the name order flips between the
        // two.
        return cidB.CompareTo(cidA);
    }

    //===========================================================
    private int CompareAlphabetDesc(HeroInfo a, HeroInfo b)
    {
        //アルファベットでも比較
        string nameKanaA = a._heroCharaParam.name_kana;
        string nameKanaB = b._heroCharaParam.name_kana;
        if(nameKanaA != nameKanaB)
        {
            return nameKanaB.CompareTo(nameKanaA);
        }

        //cid順
        int cidA = a._heroCharaParam.cid;
        int cidB = b._heroCharaParam.cid;
        return cidB.CompareTo(cidA);
    }

    //===========================================================
    private void Awake() 
    {
        _scrollview = WidgetUtil.GetComponentInChildrenWarn<UIScrollView>(this);
        _uiGrid = GetComponentInChildren<UIEndlessGrid>();

        // maxElemHol of 7 times 5 gives a pool of 35 cells, reused however many rows there are.
        _uiGrid.maxElemHol = 7;

        int maxElemNum = _uiGrid.maxElemHol * 5;
        _uiGrid.onInitializeItem = OnRefreshCallback;

        Transform trGrid = _uiGrid.GetComponent<Transform>();

        // If the user has a record and the swap item at its current swap index exists, the user's
        // count and that item's required count are used. Otherwise the entry is 0 against the
        // first swap item's required count. Dictionary.Add throws if two fragments share a
        // hero_id.
        foreach(RaidFragment fragment in DataManager.raid.fragment)
        {
            RaidUserFragmentInfo userinfo = DataManager.user.player.GetUserFragment(fragment.id);

            if(userinfo != null && fragment.swap_item[userinfo.swap_cnt_idx] != null){
                _heroFragmentList.Add(fragment.hero_id,new HeroFragment(userinfo.cnt, fragment.swap_item[userinfo.swap_cnt_idx].require_cnt));
            }else if(fragment.swap_item[0] != null){
                _heroFragmentList.Add(fragment.hero_id,new HeroFragment(0, fragment.swap_item[0].require_cnt));
            }
        }

        for(int i = 0; i < maxElemNum; i++)
        {
            OptionRevenantCharElem elem = OptionRevenantCharElem.Create();
            WidgetUtil.Parent(elem.cachedTransform, trGrid, Vector3.zero, Quaternion.identity);
            // Two-digit names such as "07" keep text order equal to creation order for up to 100
            // cells.
            elem.name = i.ToString("D2");

			OptionRevenantCharElem.InitDesc 	desc;
			desc = new OptionRevenantCharElem.InitDesc();
			desc._onClickCallback = OnClickElem;
            elem.Init(desc);

            _elemList.Add(elem);
        }
    }

    //===========================================================
    private void OnRefreshCallback(GameObject go, int wrapIdx, int realIdx)
    {
        // wrapIdx picks the pool cell and realIdx the data row. The fragment lookup uses the row's
        // cid, and null is passed when there is no entry.
        OptionRevenantCharElem item = _elemList[wrapIdx];
        if(_heroInfoList == null)
        {
            return;
        }
            
        // リスト初期化
        item.Refresh(    
        realIdx, 
        _heroInfoList[realIdx],
        this._enableRefreshFaceTex,
        _heroFragmentList.ContainsKey(_heroInfoList[realIdx]._heroCharaParam.cid) ? _heroFragmentList[_heroInfoList[realIdx]._heroCharaParam.cid] : null
        );
    }

    //===========================================================
    private void OnClickElem(int idx)
    {
        // The sound plays even when no callback is set; idx is the row index the cell stored
        // during Refresh.
        Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");

        if(_initdesc._onClickElem != null)
        {
            HeroInfo elem = _heroInfoList[idx];
            _initdesc._onClickElem(elem._heroCharaParam, elem._hasOwned);
        }
    }

    //===========================================================
    public void OnClickSort()
    {
        Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");

        if(_initdesc._onClickSort != null)
        {
            _initdesc._onClickSort();
        }
    }

    //===========================================================
    public void SetViewMode(PanelOptionRevenant.ViewMode viewMode)
    {
        // Applies to every pooled cell, whether or not it is bound to a row at the moment.
        foreach (OptionRevenantCharElem elem in _elemList) {
            elem.SetViewMode(viewMode);
        }
    }
};
