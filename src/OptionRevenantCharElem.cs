/*
 * Drives one reusable cell of the hero list. Create instantiates the prefab. Awake caches the face
 * texture, the texture controller and the click trigger on the child named SpriteBg, and Init
 * stores the click callback. Each Refresh rebinds the cell to one data row: it stores the row's
 * index and info, then updates the face, quest progress pips, exchange piece counts, view mode and
 * frame sprite. CheckViewMode reads two flags set by SetProgress and SetFragment, so those must
 * run before it; SetViewMode reapplies the same check when the mode changes. A click reports the
 * stored row index, not the cell's place in the pool.
 */
using System;


using UnityEngine;

/**
 * @brief   オプションのレブナント一覧の各要素
 */
public class OptionRevenantCharElem : BaseObject
{
    //===========================================================
    private const string kResPath = "2D_WC/Prefab/Option/Revenant/OptionRevenantCharElem";

    /// <summary>
    /// SetProgress walks every entry and sets its properties, so no slot may be left null.
    /// </summary>
    [SerializeField] UISprite[]                     _spriteProgressArr;

    // ヒーロークエスト
    [SerializeField] GameObject                     _heroQuest;

    // 欠片
    [SerializeField] GameObject                     _fragment;

    [SerializeField] UILabel                        _fragmentNow;

    [SerializeField] UILabel                        _fragmentMax;

    [SerializeField] UISprite                       _SpriteBg;

    // 共通項目
    private UITexture                               _texFace;

    private TextureController                       _texCtr;

    /// <summary>
    /// Copy of the settings given to Init; only its click callback is used, by OnClickElem.
    /// </summary>
    private InitDesc                                _initdesc;

    /// <summary>
    /// Built once in Awake so EnableBtn can re-add this same delegate instance rather than a new
    /// one on every refresh.
    /// </summary>
    private EventDelegate                           _cachedEvDelegate;

    private UIEventTrigger                          _uiEvTrigger;

    private OptionRevenantCharList.HeroInfo         _heroInfo;

    /// <summary>
    /// Data row index set by Refresh and handed back to the list on click.
    /// </summary>
    private int                                     _index;

    /// <summary>
    /// True only when the last SetProgress got a total above zero; CheckViewMode uses it in
    /// HeroQuest mode.
    /// </summary>
    private bool                                    _isHeroQuest;

    /// <summary>
    /// True only when the last SetFragment got a non-null fragment; CheckViewMode uses it outside
    /// HeroQuest mode.
    /// </summary>
    private bool                                    _isFragment;

    /// <summary>
    /// Holds the enum's zero value until SetViewMode is first called.
    /// </summary>
    private PanelOptionRevenant.ViewMode            _viewMode;

    //===========================================================
    public struct InitDesc
    {
        public System.Action<int>        _onClickCallback;
    };

    //===========================================================
    public static OptionRevenantCharElem Create()
    {
        // No parent is set here; the list parents the new object under its grid.
        UnityEngine.Object pfb = WidgetUtil.ResLoad(kResPath);
        GameObject go = (GameObject)UnityEngine.Object.Instantiate(pfb);
        return go.GetComponent<OptionRevenantCharElem>();
    }

    //===========================================================
    /**
     * @brief   レブナント情報のリフレッシュ
     */
    public void Refresh(int idx, OptionRevenantCharList.HeroInfo heroInfo, bool refreshFace, OptionRevenantCharList.HeroFragment fragment)
    {
        _index    = idx;
        _heroInfo = heroInfo;

        EnableBtn(true);

        // The face is shown only when the caller asks for it and the hero is owned; every other
        // case passes cid 0, which hides the texture.
        if(refreshFace && heroInfo._hasOwned)
        {
            SetFaceTex(heroInfo._heroCharaParam.cid);
        }
        else
        {
            SetFaceTex(0);
        }

        SetProgress(heroInfo._questProgress, heroInfo._questTotal);

        SetFragment(fragment);

        // Must follow SetProgress and SetFragment, because it reads the flags they just set.
        CheckViewMode();

        if(!heroInfo._hasOwned)
        {
            _SpriteBg.spriteName = "opt_gui_frame_00_01";
        }
        else
        {
            _SpriteBg.spriteName =  "opt_gui_frame_00_00";
        }
    }

    //===========================================================
    public void RefreshFaceTex()
    {
        // Uses the info stored by the last Refresh; before any Refresh the default struct has
        // _hasOwned false, so the face is hidden.
        if(_heroInfo._hasOwned)
        {
            SetFaceTex(_heroInfo._heroCharaParam.cid);
        }
        else
        {
            SetFaceTex(0);
        }

    }

    //===========================================================
    public void RefreshFaceEmpty()
    {
        SetFaceTex(0);
    }


    //===========================================================
    /**
     * @brief   ボタンのEnable
     */
    private void EnableBtn(bool b)
    {
        if(_uiEvTrigger != null)
        {
            if(b)
            {
                // Adds the cached delegate only while the list is empty, so repeated Refresh calls
                // on a reused cell never stack duplicate handlers.
                if(_uiEvTrigger.onClick.Count == 0)
                {
                    _uiEvTrigger.onClick.Add(_cachedEvDelegate);
                }
            }
            else
            {
                // Disabling removes every handler, including any not added by this class.
                _uiEvTrigger.onClick.Clear();
            }
        }
    }

    //===========================================================
    /**
     * @brief   顔テクスチャセット
     */
    private void SetFaceTex(int cid)
    {
        // cid 0 means no face: the texture is hidden and nothing is loaded.
        if(cid == 0)
        {
            EnableTexFace(false);
            return;
        }
        EnableTexFace(true);

        if(_texCtr != null)
        {
            string file = TextureManager.GetHeroIconFileName(cid);

            // The icon load is requested from TextureManager before the controller is given the
            // same file name to wait for and apply.
            TextureManager.LoadHeroIconTexture(file);
            _texCtr.LoadWaitAndSet(file, null);
        }
    }

    //===========================================================
    /**
     * @brief   有効化
     */
    private void EnableTexFace(bool b)
    {
        if(_texFace != null)
        {
            _texFace.enabled = b;
        }
    }

    //===========================================================
    /**
     * @brief   進行度
     */
    private void SetProgress(int cur, int max)
    {
        // Pips below max are shown, and those below cur get the 00_00 sprite. Example: cur 2, max
        // 3 with five pips gives pips 0 and 1 as 00_00, pip 2 as 00_02, and pips 3 and 4 hidden.
        for(int i = 0; i < _spriteProgressArr.Length; i++)
        {
            UISprite sprite = _spriteProgressArr[i];

            if(i < max)
            {
                sprite.enabled = true;
                if(i < cur)
                {
                    sprite.spriteName = "opt_gui_icon_00_00";
                }
                else
                {
                    sprite.spriteName = "opt_gui_icon_00_02";

                }
            }
            else
            {
                sprite.enabled = false;
            }
        }
        // The same max test sets _isHeroQuest and toggles the labels under the fragment object.
        // Each child there must carry a UILabel, or GetComponent returns null and the access
        // throws.
        if(max <= 0)
        {
            _isHeroQuest = false;

            foreach(Transform child in _fragment.transform)
            {
                child.GetComponent<UILabel>().enabled = false;
            }
        }
        else
        {
            _isHeroQuest = true;

            foreach(Transform child in _fragment.transform)
            {
                child.GetComponent<UILabel>().enabled = true;
            }
        }
    }

    //===========================================================
    /**
     * @brief   交換アイテム
     */
    private void SetFragment(OptionRevenantCharList.HeroFragment fragment)
    {
        // A null fragment means the hero has no exchange entry: the counts read 0 and 0 and the
        // fragment view stays hidden.
        if(fragment == null)
        {
            _isFragment = false;

            _fragmentNow.text = "0";
            _fragmentMax.text = "0";
        }
        else
        {
            _isFragment = true;

            _fragmentNow.text = fragment._now.ToString();
            _fragmentMax.text = fragment._max.ToString();
        }
    }

    //===========================================================
    public virtual void Init(InitDesc desc)
    {
        _initdesc = desc;
    }

    //===========================================================
    private void Awake() 
    {
        _texCtr = GetComponentInChildren<TextureController>();
        _texFace = GetComponentInChildren<UITexture>();

        GameObject goSprite = WidgetUtil.FindChildGameObject(cachedGameObject, "SpriteBg");

        _cachedEvDelegate = new EventDelegate(OnClickElem);
        // When SpriteBg has no UIEventTrigger this stays null, and EnableBtn then does nothing.
        _uiEvTrigger = goSprite.GetComponent<UIEventTrigger>();
    }

    //===========================================================
    private void OnClickElem()
    {
        if(_initdesc._onClickCallback != null)
        {
            // Sends the data row index, not the pool position, so the list can look the row up
            // directly.
            _initdesc._onClickCallback(_index);
        }
    }

    //===========================================================
    public void SetViewMode(PanelOptionRevenant.ViewMode viewMode)
    {
        _viewMode = viewMode;
        CheckViewMode();
    }

    //===========================================================
    private void CheckViewMode()
    {
        // HeroQuest mode shows quest progress only; any other mode shows exchange pieces only, and
        // each appears only when its flag is set.
        if(_viewMode == PanelOptionRevenant.ViewMode.HeroQuest)
        {
            _heroQuest.SetActive(_isHeroQuest);

            _fragment.SetActive(false);
        }
        else
        {
            _heroQuest.SetActive(false);

            _fragment.SetActive(_isFragment);
        }
    }
};
