/*
 * Scene singleton that holds the lottery screen's shared UI references and exposes them through
 * static accessors and setters. Each accessor checks Exists() first and returns null when there is
 * no instance, and each setter then does nothing, so callers must handle a null result. Reset
 * fills every reference by searching the open scene by object name or component type, so the
 * scene's object names and contents have to match these lookups.
 */
using UnityEngine;

/// <summary>
/// ガチャ全体に関わるシングルトン
/// </summary>
public class LotteryCommonInterface : SingletonMonoBehaviour<LotteryCommonInterface> {

    [SerializeField]
    LotteryGachaButtonManager mGachaBtnMgr;
    [SerializeField]
    LotteryTopIconScrollView mTopIconScrollView;
    [SerializeField]
    GameObject mGoNullEraSelect;
    [SerializeField]
    LotteryEraScrollView mEraScrollView;
    [SerializeField]
    GameObject mGoBtnBuyEcube;
    [SerializeField]
    PanelLotteryOwnItem mLotOwnItem;
    [SerializeField]
    UIPanel mPanelBGEraSelect;
    [SerializeField]
    UIPanel mPanelBGEra;
    [SerializeField]
    UIPanel mPanelBGEvent;
    [SerializeField]
    GameObject mGoBtnRate;
    [SerializeField]
    LotteryRateScrollView mRateScrollview;
    [SerializeField]
    UILabel mLabelEventLeftTime;
    [SerializeField]
    GameObject mGoBtnContents;
    [SerializeField]
    UITweenerGroup mSceneTitle;
    [SerializeField]
    LotteryWebViewBtns mWebViewBtns;

    // ------------------------------------------------

    public static LotteryGachaButtonManager _gachaBtnMgr {
        get { return Exists() ? Instance.mGachaBtnMgr : null; }
    }

    public static LotteryTopIconScrollView _topIconScrollView {
        get { return Exists() ? Instance.mTopIconScrollView : null; }
    }

    public static LotteryEraScrollView _eraScrollView {
        get { return Exists() ? Instance.mEraScrollView : null; }
    }

    public static PanelLotteryOwnItem _ownItem {
        get { return Exists() ? Instance.mLotOwnItem : null; }
    }

    public static UIPanel _panelBGEraSelect {
        get {
            return Exists() ? Instance.mPanelBGEraSelect : null;
        }
    }

    public static UIPanel _panelBGEra {
        get {
            return Exists() ? Instance.mPanelBGEra : null;
        }
    }

    public static UIPanel _panelBGEvent {
        get {
            return Exists() ? Instance.mPanelBGEvent : null;
        }
    }

    public static LotteryRateScrollView _rateScrollview {
        get {
            return Exists() ? Instance.mRateScrollview : null;
        }
    }

    public static UILabel _labelEventLeftTime {
        get {
            return Exists() ? Instance.mLabelEventLeftTime : null;
        }
    }

    public static LotteryWebViewBtns _webviewBtns {
        get {
            return Exists() ? Instance.mWebViewBtns : null;
        }
    }

    // ------------------------------------------------

    public static void EnableECubeBtn(bool b)
    {
        if (Exists()) {
            WidgetUtil.SafeSetActive(Instance.mGoBtnBuyEcube, false);
        }
    }

    /// <summary>
    /// Switches the whole button manager, which shows or hides all play buttons at once.
    /// </summary>
    public static void SetActivePlayLotBtns(bool b)
    {
        if (Exists()) {
            WidgetUtil.SafeSetActive(Instance.mGachaBtnMgr, b);
        }
    }

    public static void SetActiveNullEraSelect(bool b)
    {
        if (Exists()) {
            WidgetUtil.SafeSetActive(Instance.mGoNullEraSelect, b);
        }
    }

    public static void SetActiveLotRateBtn(bool b)
    {
        if (Exists()) {
            WidgetUtil.SafeSetActive(Instance.mGoBtnRate, b);
        }
    }

    public static void SetActiveLotContentsBtn(bool b)
    {
        if (Exists()) {
            WidgetUtil.SafeSetActive(Instance.mGoBtnContents, b);
        }
    }

    /// <summary>
    /// 年号ごとにタイトルUIの表示変更するため
    /// </summary>
    public static void PlayTweenTitle()
    {
        // A missing instance or a missing title tween group is skipped without any effect.
        if (Exists()) {
            if (Instance.mSceneTitle != null) {
                Instance.mSceneTitle.PlayForward();
            }
        }
    }



    // --------------------------------------------------

    void Reset()
    {
        // FindObjectOfType returns the first active object of that type in the loaded scenes, so
        // each of these lookups assumes the scene has one such component.
        mGachaBtnMgr = FindObjectOfType<LotteryGachaButtonManager>();
        mTopIconScrollView = FindObjectOfType<LotteryTopIconScrollView>();
        // GameObject.Find returns only active objects, so every object looked up by name must be
        // active when Reset runs.
        mGoNullEraSelect = GameObject.Find("null_eraScrollView");
        mEraScrollView = FindObjectOfType<LotteryEraScrollView>();
        mGoBtnBuyEcube = GameObject.Find("btnEcubeBuy");
        GameObject goPanelOwnItem = GameObject.Find("PanelOwnItem_Given");
        mLotOwnItem = WidgetUtil.GetComponentWarn<PanelLotteryOwnItem>(goPanelOwnItem);
        GameObject panelBGEraSelect = GameObject.Find("Panel_BG_under_history");
        // GetComponent is called directly on the Find result here, so this line requires the named
        // object to exist, unlike the lookups that go through GetComponentWarn.
        mPanelBGEraSelect = panelBGEraSelect.GetComponent<UIPanel>();
        GameObject panelBGEra = GameObject.Find("Panel_BG_under_era");
        mPanelBGEra = WidgetUtil.GetComponentWarn<UIPanel>(panelBGEra);
        GameObject panelBGEvent = GameObject.Find("Panel_BG_under_event");
        mPanelBGEvent = panelBGEvent.GetComponent<UIPanel>();
        mGoBtnRate = GameObject.Find("btnLotteryRate");
        mRateScrollview = FindObjectOfType<LotteryRateScrollView>();
        GameObject goLeftTime = GameObject.Find("Remaining Time");
        // GetComponentInChildren also checks the object itself and takes the first UILabel it
        // finds under "Remaining Time".
        mLabelEventLeftTime = goLeftTime.GetComponentInChildren<UILabel>();
        mGoBtnContents = GameObject.Find("btn_info");
        GameObject goPanelTitle = GameObject.Find("PanelTitle");
        mSceneTitle = goPanelTitle.GetComponent<UITweenerGroup>();
        mWebViewBtns = FindObjectOfType<LotteryWebViewBtns>();
    }
}
