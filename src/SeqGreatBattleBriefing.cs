/*
 * Runs the Great Battle briefing sub-map screen. Initialize first checks that the current battle
 * is inside its open period. If it is, the model loads and the screen fills the difficulty scroll
 * list, the status labels and the event textures. After that a StateMachine<State> is ticked from
 * UpdateOutside. UI callbacks only set _onClick* flags and _selectedIndex, and the running state's
 * update reads them on a later tick to open a detail panel, party select, a warning, a web view or
 * the special-effect window, each of which normally returns to Idle. Hide and Show swap the main
 * screen out while the hero detail or the out-of-date warning covers it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sub-map sequence whose _type is GreatBattle; its work is driven through the Initialize,
/// InitialEffect and UpdateOutside overrides.
/// </summary>
public class SeqGreatBattleBriefing : _BaseSeqSubMap
{
    public const string kResPath = "2D_WC/Prefab/Map/GreatBattle/Panel_GreatBattle";

    [SerializeField] private UIGrid                              _uiGrid;
    [SerializeField] private GreatBattleDifficultScrollView      _scrollView;
    [SerializeField] private UILabel                             _limitTime;
    [SerializeField] private UILabel                             _ticketCount;
    [SerializeField] private UILabel                             _labelToken;
    [SerializeField] private UILabel                             _labelDice;
    /// <summary>
    /// Root of the next-loss-leader display; Awake hides it, and UpdateStatusInfo shows it only
    /// when the model reports a loss leader.
    /// </summary>
    [SerializeField] private GameObject                          _nullNextLossLeader;
    /// <summary>
    /// Exactly one of this texture or the sprite below is active, chosen by whether the loss-leader
    /// item has an asset-bundle texture.
    /// </summary>
    [SerializeField] private UITexture                           _texNextLossLeader;
    [SerializeField] private UISprite                            _sprNextLossLeader;
    [SerializeField] private GameObject                          _objNextLossLeaderIconBase;
    [SerializeField] private UILabel                             _labelNextLossLeaderPoint;
    [SerializeField] private GameObject[]                        _difficulties;
    /// <summary>
    /// The first UpdateOutside queues the banner-in then banner-loop clips; Show queues the loop
    /// again if it is not playing.
    /// </summary>
    [SerializeField] private Animation                           _bannerAnimation;
    [SerializeField] private TextureController                   _bannerTop1;
    [SerializeField] private TextureController                   _bannerTop2;
    [SerializeField] private TextureController                   _bannerTitle;
    [SerializeField] private TextureController                   _bannerTitleAdd;
    [SerializeField] private TextureController                   _textureBG;
    [SerializeField] private TextureController                   _textureTimeBase;

    /// <summary>
    /// Objects hidden and shown by Hide and Show; when this list is null, those two methods return
    /// before touching the background or the common map UI as well.
    /// </summary>
    [SerializeField] private List<GameObject>                    _components;

    /// <summary>
    /// Created in Awake and destroyed in OnDestroy; Hide and Show toggle it together with
    /// _components.
    /// </summary>
    private GameObject                                           _goTimeDriveBG;

    /// <summary>
    /// GoBack, GoHome and GoGreatBattleResume are entered but get no handlers in Awake; IsClickBack
    /// and IsGotoHome poll the first two.
    /// </summary>
    private enum State
    {
        WarningOutOfDate,
        FirstDesc,
        Idle,
        GreatBattleDetail,
        PartySelect,
        HeroDetail,
        WarningNotEnoughTicket,
        WarningInvalidStatus,
        WebView,
        ConfirmSpEffect,
        GoBack,
        GoHome,
        GoGreatBattleResume,
    }

    /// <summary>
    /// Set by OnWebInfoClicked or OnRewardInfoClicked and read by CoWebView to choose which URL to
    /// open.
    /// </summary>
    private enum WebViewType
    {
        EventInformation,
        RewardInformation,
    }

    /// <summary>
    /// Loaded asynchronously in CoInitialize; supplies the per-difficulty infos, the limit-time
    /// text, the loss-leader data and GoToGreatBattle.
    /// </summary>
    private GreatBattleBriefing                                  _model = new GreatBattleBriefing();

    private PanelRevenantInfo                                    _panelRevenantInfo;
    private PanelGreatBattleDetail                               _detailWindow;
    private GameObject                                           _partySelectObject;
    private MapSpEffectWindow                                    _spEffectWindow;

    /// <summary>
    /// Built in CoInitialize for the current battle id; ConfirmSpEffect passes its _diList to the
    /// special-effect window.
    /// </summary>
    private DispMapSpEffectRevenantCache                         _diSpEffectRevenantCache;

    /// <summary>
    /// Non-null while the resume dialog is open, so Android back in Idle closes that dialog instead
    /// of leaving the screen.
    /// </summary>
    private PanelGreatBattleResumption                           _resumeDialog;
    /// <summary>
    /// Set only by ShowWarningAnyOver; cleared when a button is chosen or by Android back in
    /// WarningInvalidStatus.
    /// </summary>
    private MapQuestInvalidDialog                                _invalidDialog;

    private bool                                                 _uiEnabled;
    /// <summary>
    /// Index into _model.GetInfos(), written by the element, info and resume callbacks and read by
    /// the detail, party-select and resume paths.
    /// </summary>
    private int                                                  _selectedIndex;
    /// <summary>
    /// Revenant index passed from party select to the hero detail panel.
    /// </summary>
    private long                                                 _selectedHeroIndex;

    /// <summary>
    /// Click flags are set by UI callbacks, consumed by the current state's update on a later tick,
    /// and cleared by ResetFlg on each state Enter.
    /// </summary>
    private bool                                                 _onClickBack;
    private bool                                                 _onClickGBDetail;
    private bool                                                 _onClickGBElem;
    private bool                                                 _onClickResume;
    private bool                                                 _onClickWebView;
    private bool                                                 _onClickSpEffect;
    /// <summary>
    /// Awake forces this to false, so OnClickBack ignores the back button until Idle or the
    /// out-of-date warning is entered.
    /// </summary>
    private bool                                                 _isAvailableBackBtn = true;

    /// <summary>
    /// Which web page CoWebView opens; the value persists until another web button is clicked.
    /// </summary>
    private WebViewType                                          _webViewInfoType;

    private StateMachine<State>                                  _statemachine;

    /// <summary>
    /// Static, so it outlives this instance; it records the difficulty index that was last used to
    /// enter party select.
    /// </summary>
    private static int                                           _lastSelectedDifficultyIndex = 0;


    // ////////////////////// _BaseSeqSubMap

    public override _BaseSeqSubMap.Type _type { get { return _BaseSeqSubMap.Type.GreatBattle; } }

    /// <summary>
    /// True once the state machine has moved to GoBack, which Idle does for the back button,
    /// Android back or an expired term on resume.
    /// </summary>
    public bool IsClickBack() { return (_statemachine.CurrentState == State.GoBack); }

    /// <summary>
    /// True once Idle or a sub-state has seen the common Go Home button and switched to GoHome.
    /// </summary>
    public bool IsGotoHome() { return (_statemachine.CurrentState == State.GoHome); }



    /// <summary>
    /// On the open path, FirstDesc is queued and endcallback fires only after CoInitialize finishes
    /// loading. On the closed path, WarningOutOfDate is queued and endcallback runs at once,
    /// without loading the model, list or textures. The state machine used here is the one built in
    /// Awake.
    /// </summary>
    public override void Initialize(System.Action endcallback)
    {
        // no-1261, 大決戦開始前に見れてしまうため開始時刻をここでも確認しておく
        if(IsGreatBtlHolding() == true)
        {
            _statemachine.SetNextState(State.FirstDesc);
            StartCoroutine(CoInitialize(endcallback));
        }
        else
        {
            _statemachine.SetNextState(State.WarningOutOfDate);
            endcallback();
        }
    }

    /// <summary>
    /// Polls the model's completion flag once per frame, then builds the UI in order. The list and
    /// status panel need the loaded model, and the textures and special-effect cache need the
    /// current battle id.
    /// </summary>
    private IEnumerator CoInitialize(System.Action endcallback)
    {
        bool                    bDone = false;

        _model.Initialize(()=>
        {
            bDone = true;
        });

        while(!bDone)
        {
            yield return null;
        }

        // Runs only after the model has loaded, because the scroll view is built from
        // _model.GetInfos().
        AttachElements();
        UpdateStatusInfo();

        // Model-supplied text for the remaining time, set once here and not refreshed afterwards.
        _limitTime.text = _model.GetLimitTime();

        LoadUITextures();

        GreatBattle.MetaDataManager             metaMgr = GreatBattle.MetaDataManager.GetInstance();
        int                                     id = metaMgr.GetCurrentGreatBattleId();

        //断面情報を表示するため
        _diSpEffectRevenantCache = new DispMapSpEffectRevenantCache();
        // Prepares the special-effect data up front so that ConfirmSpEffect can show it without
        // loading.
        _diSpEffectRevenantCache.Create(DispTDEventInfo.EventType.GreatBattle, id);
        
        // Signals the caller only after every step above has finished.
        endcallback();
    }


    // no-1261, 大決戦開始前に見れてしまうため開始時刻をここでも確認しておく
    private bool    IsGreatBtlHolding()
    {
        // Returns true only when the last meta response is valid and DataManager.IsOpen accepts
        // that battle's setting start and end; an invalid response gives false without reading any
        // setting.
        bool                        bRes = false;
        GreatBattle.MetaDataManager.ResponseData        data = GreatBattle.MetaDataManager.GetInstance().lastResponse;

        if(data.IsValid() == true)
        {
            int                                         strStart;
            int                                         strEnd;
            GreatBattle.MasterData.Setting              setting;

            // Looks up the master setting by the battle id from the last response, not by
            // GetCurrentGreatBattleId.
            setting = DataManager.greatBattle.GetSetting(data.greatbattle_id);
            strStart = setting.start;
            strEnd   = setting.end;
            
            if (DataManager.IsOpen(strStart, strEnd))
            {
                bRes = true;
            }
        }

        return bRes;
    }


    /// <summary>
    /// Builds the state machine starting in Idle. PartySelect and HeroDetail register only Enter
    /// and Exit, so their panel callbacks move the state. FirstDesc, WebView and
    /// WarningNotEnoughTicket have only Enter and leave through dialog or coroutine callbacks.
    /// </summary>
    private void Awake()
    {
        _statemachine = new StateMachine<State>(State.Idle, "SeqGreatBattleBriefing");
        _statemachine.Add(State.WarningOutOfDate, ST_WarningOutOfDate_Enter, ST_WarningOutOfDate);
        _statemachine.Add(State.FirstDesc, ST_FirstDesc_Enter);
        _statemachine.Add(State.Idle, ST_Idle_Enter, ST_Idle);
        _statemachine.Add(State.GreatBattleDetail, ST_GreatBattleDetail_Enter, ST_GreatBattleDetail);
        _statemachine.Add(State.PartySelect, ST_PartySelect_Enter, null, ST_PartySelect_Exit);
        _statemachine.Add(State.HeroDetail, ST_HeroDetail_Enter, null, ST_HeroDetail_Exit);
        _statemachine.Add(State.WarningNotEnoughTicket, ST_WarningNotEnoughTicket_Enter);
        _statemachine.Add(State.WarningInvalidStatus, ST_WarningInvalidStatus_Enter, ST_WarningInvalidStatus);
        _statemachine.Add(State.WebView, ST_WebView_Enter);
        _statemachine.Add(State.ConfirmSpEffect, ST_ConfirmSpEffect_Enter, ST_ConfirmSpEffect, ST_ConfirmSpEffect_Exit);

        //~~戻るボタンを表示しないように修正
        _isAvailableBackBtn = false;


        // Kept hidden until UpdateStatusInfo decides whether a loss leader exists.
        _nullNextLossLeader.SetActive(false);

        // Guarded so the background effect is created at most once per instance.
        if (_goTimeDriveBG == null)
        {
            _goTimeDriveBG = WidgetUtil.Create("Effect_WC/Prefab/Event/ee_sys_time_drive_select");
        }
    }



    private void Start()
    {
        // Starts the event field BGM with a fade time of 0.
        Sound.BGM.Play("BGM_EVENT_field", 0.0f);
    }



    /// <summary>
    /// Destroys the background effect created in Awake when this screen goes away.
    /// </summary>
    private void OnDestroy()
    {
        if (_goTimeDriveBG != null)
        {
            GameObject.Destroy(_goTimeDriveBG);
        }
    }

    /// <summary>
    /// Always true, so the host runs InitialEffect for this screen.
    /// </summary>
    public override bool IsNeedEffect()
    {
       return true;
    }

    public override void InitialEffect(System.Action callback)
    {
        StartCoroutine(CoInitialEffect(callback));
    }


    /// <summary>
    /// The meta flag is cleared before the ticket dialog plays, so the effect shows once for each
    /// time the flag is set, and endcallback runs whether or not the dialog played.
    /// </summary>
    private IEnumerator    CoInitialEffect(System.Action endcallback)
    {
        GreatBattle.MetaDataManager         dataMgr = GreatBattle.MetaDataManager.GetInstance();

        if (dataMgr.needEffectGreatBattleTicket)
        {
            dataMgr.needEffectGreatBattleTicket = false;

            // Waits for the whole ticket dialog to finish before endcallback is called.
            yield return StartCoroutine(CoEffectTicket());
        }
   
        endcallback();

    }

   

    private IEnumerator    CoEffectTicket()
    {
        // Child of this object; the dialog is refreshed, initialized and opened, and this
        // coroutine waits for its finished callback.
        HomeGreatBattleDialog   dialog = WidgetUtil.Create<HomeGreatBattleDialog>("2D_WC/Prefab/Map/Home/HomeGreatBattleDialog", cachedGameObject);

        dialog.Refresh();
        dialog.Initialize().Open();

        bool    bDone = false;
        dialog.RegisterFinishedCallback(() => { bDone = true; });

        while(bDone == false)
        {
            yield return null;
        }
    }


    /// <summary>
    /// Adds the result-list prefab as a child and waits for its Init callback, then destroys it.
    /// </summary>
    private IEnumerator CoEffectBattleResult_ResultWindow()
    {
        GameObject  infoObject;
        infoObject = NGUITools.AddChild(gameObject, Resources.Load("2D_WC/Prefab/Map/GreatBattle/Panel_Map_Gbt_Result") as GameObject);
        

        PanelGreatBattleResultList    resultWindow = infoObject.GetComponent<PanelGreatBattleResultList>();
        bool                          bDone = false;
        resultWindow.Init(()=>{ bDone = true; });

        while(!bDone) { yield return null; }

        WcUtil.SafeDestroy(ref infoObject);
    }

    /// <summary>
    /// Plays the fragment compose effect for each item one after another, each waiting for the
    /// previous one to finish; an empty array finishes at once.
    /// </summary>
    IEnumerator CoEffectFragmentGather(ItemDetail[] items)
    {
        foreach(ItemDetail item in items)
        {
            yield return StartCoroutine(MapUtil.CoEffectFragmentCompose(cachedGameObject, null, item));
        }
    }

    #region State

    /// <summary>
    /// Clears the six click flags but not _isAvailableBackBtn; every registered Enter calls this so
    /// that clicks made during the previous state do not trigger the new one.
    /// </summary>
    private void ResetFlg()
    {
        _onClickBack      = false;
        _onClickGBDetail   = false;
        _onClickGBElem     = false;
        _onClickResume    = false;
        _onClickWebView   = false;
        _onClickSpEffect  = false;
    }

    /// <summary>
    /// Hides the screen and shows the event-finished dialog; any answer moves to the TimeDrive map
    /// with FadeWait.
    /// </summary>
    private void ST_WarningOutOfDate_Enter()
    {
        ResetFlg();
        Hide();

        InfoWindow.Show((bool sel) =>
        {
            MapTransitionDesc   _nextState = new MapTransitionDesc();
            _nextState._mapType         = MapType.TimeDrive;
            _nextState._sceneName       = "Map";
            _nextState._trasType        = TransitionType.FadeWait;

            ChangeSequence(_nextState);
        }, PanelCommonDialog.TitleType.None, null, Message.Get(Message.GameInfo.EventFinished), "OK", null, true, true, PanelCommonDialog.WindowType.Type04);

        // Enables the back button once this warning is showing.
        _isAvailableBackBtn = true;
    }

    /// <summary>
    /// Android back while the dialog is open closes it and performs the same TimeDrive transition
    /// as the OK button; if no dialog is open, the back press is consumed and nothing else happens.
    /// </summary>
    private void    ST_WarningOutOfDate()
    {
        if(SequenceManager.IsAndroidBack())
        {
            SequenceManager.SetAndroidBack(false);

            if(InfoWindow.IsShow() == true)
            {
                InfoWindow.Hide();

                MapTransitionDesc   _nextState = new MapTransitionDesc();
                _nextState._mapType         = MapType.TimeDrive;
                _nextState._sceneName       = "Map";
                _nextState._trasType        = TransitionType.FadeWait;

                ChangeSequence(_nextState);
            }
        }
    }

    private void ST_FirstDesc_Enter()
    {
        ResetFlg();

        // 既存のユーザ対応
        if (!DataManager.user.player.CheckClientFlag(USER_FLAGS.UPDATE_VER_1_6_TO_1_7))
        {
            // Users without UPDATE_VER_1_6_TO_1_7 get the four guide-read bits cleared with an AND
            // against the inverted mask, then the server update marks that flag, and the tutorial
            // shows in the callback whatever the result.
            DataManager.user.player.clientFlag &= ~(int)USER_FLAGS.READ_GREATBATTLE_GUIDE1; ;
            DataManager.user.player.clientFlag &= ~(int)USER_FLAGS.READ_GREATBATTLE_GUIDE2;
            DataManager.user.player.clientFlag &= ~(int)USER_FLAGS.READ_GREATBATTLE_GUIDE3;
            DataManager.user.player.clientFlag &= ~(int)USER_FLAGS.READ_GREATBATTLE_GUIDE4;

            DataManager.accessor.updateUserFlag((DP_RESULT res) => 
            {
                ShowTutorial();
            }, USER_FLAGS.UPDATE_VER_1_6_TO_1_7);
        }
        else
        {
            // Users already updated see the tutorial only if guide 1 is unread; otherwise they go
            // straight to Idle in the same frame.
            if (!DataManager.user.player.CheckClientFlag(USER_FLAGS.READ_GREATBATTLE_GUIDE1))
            {
                ShowTutorial();
            }
            else
            {
                _statemachine.SetNextStateImmediate(State.Idle);
            }
        }
    }

    /// <summary>
    /// Shows the first guide and moves to Idle when it is closed.
    /// </summary>
    private void ShowTutorial()
    {
        FirstDesc.ShowFirstDesc(
            () => 
            {
                // FirstDesc解放後にシーンが破棄されていたら抜ける
                if (this == null)
                {
                    return;
                }

                _statemachine.SetNextState(State.Idle);
            }, 
            eFirstDescID.GREAT_BATTLE_GUIDE1, 
            null);
    }

    /// <summary>
    /// From Idle onward the back button always works.
    /// </summary>
    private void ST_Idle_Enter()
    {
        ResetFlg();

        //~~常に戻れるようにしておく
        _isAvailableBackBtn = true;
    }

    /// <summary>
    /// Checks events in a fixed priority: Android back, back flag, Go Home, element click, resume,
    /// detail, web view, special effect. It handles at most one per tick, and because the next
    /// Enter resets the flags, lower-priority clicks from the same tick are dropped.
    /// </summary>
    private void    ST_Idle()
    {
        // Android back closes the topmost thing first: an info window, then the resume dialog, and
        // only when neither is open does it leave the screen.
        if(SequenceManager.IsAndroidBack())
        {
            SequenceManager.SetAndroidBack(false);

            if(InfoWindow.IsShow() == true)
            {
                InfoWindow.Hide();
            }
            else
            {
                if(_resumeDialog != null)
                {
                    WcUtil.SafeDestroyGameObject(ref _resumeDialog);
                }
                else
                {
                    _statemachine.SetNextStateImmediate(State.GoBack);
                }
            }
            return;
        }

        if(_onClickBack == true) { _statemachine.SetNextStateImmediate(State.GoBack); return; }
        if(MapCommonInterface.DidClickedGoHome() == true) { _statemachine.SetNextStateImmediate(State.GoHome); return; }

        // Dice are checked before capacity. With 0 dice the ticket warning shows even when cards
        // or weapons are over capacity; with dice, both card and weapon checks must pass to reach
        // party select.
        if(_onClickGBElem == true)
        {
            if(GetDiceCount() == 0)
            {    
                _statemachine.SetNextStateImmediate(State.WarningNotEnoughTicket);
            }   
            else if(MapUtil.CanPlayQuestByCard() == true && MapUtil.CanPlayQuestByWeapon() == true)
            {
                _statemachine.SetNextStateImmediate(State.PartySelect);
            }
            else
            {
                _statemachine.SetNextStateImmediate(State.WarningInvalidStatus);
            }

        }
        else if (_onClickResume)
        {
            // An expired term from CheckTerm leaves the screen instead of resuming.
            if(GreatBattle.Errors.GetInstance().CheckTerm() == true)
            {
                _statemachine.SetNextStateImmediate(State.GoBack);
                return;
            }
            else if(MapUtil.CanPlayQuestByCard() == true && MapUtil.CanPlayQuestByWeapon() == true)
            {
                // The state switches before GoToGreatBattle is called with the difficulty index
                // chosen in the resume dialog.
                _statemachine.SetNextStateImmediate(State.GoGreatBattleResume);
                _model.GoToGreatBattle(_selectedIndex);
            }
            else
            {
                _statemachine.SetNextStateImmediate(State.WarningInvalidStatus);
            }
        }
        else if (_onClickGBDetail)
        {
            _statemachine.SetNextStateImmediate(State.GreatBattleDetail);
        }
        else if (_onClickWebView)
        {
            _statemachine.SetNextStateImmediate(State.WebView);
        }
        else if (_onClickSpEffect)
        {
            _statemachine.SetNextStateImmediate(State.ConfirmSpEffect);
        }
    }

    /// <summary>
    /// Adds the detail prefab as a child and fills it with the info at _selectedIndex. Its first
    /// callback starts the dismissal. Its second destroys the object and sets _onClickBack, which
    /// returns ST_GreatBattleDetail to Idle.
    /// </summary>
    private void ST_GreatBattleDetail_Enter()
    {
        ResetFlg();

        GameObject          infoObject;
        infoObject      = NGUITools.AddChild(gameObject, Resources.Load("2D_WC/Prefab/Map/GreatBattle/Panel_Gbt_Quest_SelectInfo") as GameObject);
        _detailWindow    = infoObject.GetComponent<PanelGreatBattleDetail>();

        _detailWindow.Init(() => { _detailWindow.Dismiss(); },
                          () => { GameObject.Destroy(infoObject); _detailWindow = null; _onClickBack = true; });

        _detailWindow.Bringin();
        _detailWindow.SetData(_model.GetInfos()[_selectedIndex]);
    }

    private void ST_GreatBattleDetail()
    {
        // Android back here clears the back flag, closes the window, and then falls through to
        // the _onClickBack check below.
        if(SequenceManager.IsAndroidBack() && _detailWindow != null)
        {
            SequenceManager.SetAndroidBack(false);
            GameObject.Destroy(_detailWindow.cachedGameObject);
            _detailWindow = null;
            _onClickBack = true;
        }

        // Go Home is checked before the back flag, so a Go Home click in the same tick wins.
        if(MapCommonInterface.DidClickedGoHome() == true) { _statemachine.SetNextStateImmediate(State.GoHome); return; }
        if(_onClickBack == true) { _statemachine.SetNextStateImmediate(State.Idle); return; }
    }

    /// <summary>
    /// Builds a fresh party-select panel as a child each time it is entered, handing it the model
    /// and the selected difficulty.
    /// </summary>
    private void ST_PartySelect_Enter()
    {
        ResetFlg();

        _lastSelectedDifficultyIndex = _selectedIndex;

        _partySelectObject = NGUITools.AddChild(gameObject, Resources.Load("2D_WC/Prefab/Map/GreatBattle/Panel_Map_Gbt_PartySelect") as GameObject);
        _partySelectObject.GetComponent<SeqGreatBattlePartySelect>().Initialize(
            _model,
            _selectedIndex,
            OnClickEntryRevenant,
            OnClickPartySelectCancel);
    }

    /// <summary>
    /// Stores the chosen revenant before HeroDetail's Enter reads it.
    /// </summary>
    private void OnClickEntryRevenant(long idx)
    {
        _selectedHeroIndex = idx;
        _statemachine.SetNextState(State.HeroDetail);
    }

    /// <summary>
    /// Returning to Idle runs ST_PartySelect_Exit, which destroys the panel.
    /// </summary>
    private void OnClickPartySelectCancel()
    {
        _statemachine.SetNextState(State.Idle);
    }

    /// <summary>
    /// Destroys the party-select panel whichever callback left the state, including the move to
    /// HeroDetail.
    /// </summary>
    private void ST_PartySelect_Exit()
    {
        WcUtil.SafeDestroy(ref _partySelectObject);
    }

    /// <summary>
    /// Opens the revenant info panel for _selectedHeroIndex with _btnEnable false and no party
    /// manager, shows the hero-detail background, and hides the main screen; ST_HeroDetail_Exit
    /// undoes these.
    /// </summary>
    private void ST_HeroDetail_Enter()
    {
        ResetFlg();

        _panelRevenantInfo = WidgetUtil.Create<PanelRevenantInfo>("2D_WC/Prefab/Party/Panel_RevenantInfo", gameObject);

        var                                     cam = MapCommonInterface._cameraGUI;
        PanelRevenantInfo.InitDesc              initDesc = new PanelRevenantInfo.InitDesc();

        initDesc._camera            = cam;
        initDesc._partyManager      = null;
        initDesc._onClickExitCB     = OnCancelHeroDetail;
        initDesc._btnEnable = false;

        _panelRevenantInfo.InitRevenantInfo(initDesc);
        _panelRevenantInfo.SetInfoByIdx(_selectedHeroIndex, true);

        MapCommonInterface.ShowHeroDetailBG();
        Hide();
    }

    /// <summary>
    /// Goes back to PartySelect, whose Enter rebuilds the panel from scratch because its Exit
    /// destroyed the earlier one.
    /// </summary>
    private void OnCancelHeroDetail()
    {
        _statemachine.SetNextState(State.PartySelect);
    }

    /// <summary>
    /// Destroys the info panel, hides the background and restores the main screen and common UI.
    /// </summary>
    private void ST_HeroDetail_Exit()
    {
        WcUtil.SafeDestroyGameObject(ref _panelRevenantInfo);
        MapCommonInterface.HideBG();
        Show();
    }

    /// <summary>
    /// Shows the not-enough-dice message; closing it returns to Idle.
    /// </summary>
    private void ST_WarningNotEnoughTicket_Enter()
    {
        ResetFlg();

        InfoWindow.Show((bool sel) => {
            // 閉じるタイミングで操作されたらこのメソッドが呼ばれる
            // ここに入ったときthisはすでにnullになっている
            if(this == null)
            {
                return;
            }

            _statemachine.SetNextState(State.Idle);
        }, PanelCommonDialog.TitleType.None, null, "大決戦サイコロが足りません。\nサイコロはイベント期間中毎日配布されます。", "閉じる", null, true, true, PanelCommonDialog.WindowType.Type04);
    }

    /// <summary>
    /// Cards are checked before weapons, so when both are over, only the card warning shows. At or
    /// above the limit the limit dialog shows; below it the general over-capacity dialog shows. For
    /// example, 300 owned against a limit of 300 gives ShowWarningCardLimit.
    /// </summary>
    private void ST_WarningInvalidStatus_Enter()
    {
        ResetFlg();

        if(!MapUtil.CanPlayQuestByCard())
        {
            // カードの警告
            int         ownCardNum      = DataManager.user.player.ownedCardTotal;
            int         limitCardNum    = DataManager.config.card_limit;

            if (ownCardNum >= limitCardNum)
            {
                ShowWarningCardLimit();
            }
            else
            {
                ShowWarningAnyOver(Message.GameInfo.QuestCardOver);
            }
        }
        else if(!MapUtil.CanPlayQuestByWeapon())
        {
            // ウェポンの警告
            int         ownWeaponNum    = DataManager.user.player.ownedWeaponTotal;
            int         limitWeaponNum  = DataManager.config.weapon_limit;

            if (ownWeaponNum >= limitWeaponNum)
            {
                ShowWarningWeaponLimit();
            }
            else
            {
                ShowWarningAnyOver(Message.GameInfo.QuestWeaponOver);
            }
        }
    }

    /// <summary>
    /// Android back closes whichever warning is open and returns to Idle; with neither open, the
    /// press is consumed and the state stays.
    /// </summary>
    private void ST_WarningInvalidStatus()
    {
        if(SequenceManager.IsAndroidBack())
        {
            SequenceManager.SetAndroidBack(false);

            if(InfoWindow.IsShow() == true)
            {
                InfoWindow.Hide();
                _statemachine.SetNextStateImmediate(State.Idle);
            }
            else if(_invalidDialog != null)
            {
                WcUtil.SafeDestroyGameObject(ref _invalidDialog);
                _statemachine.SetNextStateImmediate(State.Idle);
            }
        }
    }

    /// <summary>
    /// Yes leaves for the Party scene with param 1; No returns to Idle.
    /// </summary>
    private void    ShowWarningCardLimit()
    {
        InfoWindow.Show((bool sel) => 
        {
            // 閉じるタイミングで操作されたらこのメソッドが呼ばれる
            // ここに入ったときthisはすでにnullになっている
            if(this == null)
            {
                return;
            }

            if(sel)
            {
                ChangeSequence("Party", 1, TransitionType.FadeWait);
            }
            else
            {
                _statemachine.SetNextState(State.Idle);
            }
        }, PanelCommonDialog.TitleType.None, null, Message.Get(Message.GameInfo.QuestCardLimit),
        "合成/売却", "いいえ", true, true, PanelCommonDialog.WindowType.Type04);
    }

    /// <summary>
    /// Yes leaves for the Weapon scene with param 2; No returns to Idle.
    /// </summary>
    private void    ShowWarningWeaponLimit()
    {
        InfoWindow.Show((bool sel) =>
        {
            // 閉じるタイミングで操作されたらこのメソッドが呼ばれる
            // ここに入ったときthisはすでにnullになっている
            if(this == null)
            {
                return;
            }

            if(sel)
            {
                ChangeSequence("Weapon", 2, TransitionType.FadeWait);
            }
            else
            {
                _statemachine.SetNextState(State.Idle);
            }
        }, PanelCommonDialog.TitleType.None, null, Message.Get(Message.GameInfo.QuestWeaponLimit),
        "武器", "いいえ", true, true, PanelCommonDialog.WindowType.Type04);
    }

    /// <summary>
    /// The dialog buttons map to indices: 0 returns to Idle, 1 goes to the card or weapon screen
    /// chosen by msgKey, and 2 opens the Shop. The dialog is destroyed after any choice.
    /// </summary>
    private void    ShowWarningAnyOver(Message.GameInfo msgKey)
    {
        _invalidDialog     = WidgetUtil.Create<MapQuestInvalidDialog>("2D_WC/Prefab/Map/Quest/MapQuestInvalidDialog", cachedGameObject);
        string      msg     = Message.Get(msgKey);
        string      msgToSell = Message.Get(Message.GameInfo.ToSell); 
        string      msgToShop = Message.Get(Message.GameInfo.ToShop);

        _invalidDialog.Bringin(msg, "いいえ", msgToSell, msgToShop, (int idx)=>
        {
            switch(idx)
            {
                case 0:
                {
                    _statemachine.SetNextState(State.Idle);
                } break;

                case 1:
                {
                    if(msgKey == Message.GameInfo.QuestCardOver)
                    {
                        ChangeSequence("Party", 3, TransitionType.Fade);
                    }
                    else if(msgKey == Message.GameInfo.QuestWeaponOver)
                    {
                        ChangeSequence("Weapon", 2, TransitionType.FadeWait);
                    }
                    else{}
                } break;

                case 2:
                {
                    ChangeSequence("Shop", 0, TransitionType.Fade);
                } break;
            }

            WcUtil.SafeDestroyGameObject(ref _invalidDialog);
        });
    }

    /// <summary>
    /// The web dialog runs in a coroutine, so this state has no update function.
    /// </summary>
    private void    ST_WebView_Enter()
    {
        ResetFlg();
        StartCoroutine(CoWebView());
    }

    /// <summary>
    /// Builds the URL from the base for the chosen type plus the battle id; an id of 12 gives the
    /// suffix "?greatbattle_id=12". It pumps the dialog's UpdateOutside each frame until the done
    /// callback fires, then destroys it and returns to Idle.
    /// </summary>
    private IEnumerator CoWebView()
    {
        bool                    onDoneWebView  = false;

        PanelWebDialog  webDialog = WidgetUtil.Create<PanelWebDialog>("2D_WC/Prefab/Common/Panel_Web");
        webDialog._title           = "INFORMATION";

        string                      url           = string.Empty;
        switch(_webViewInfoType)
        {
            case WebViewType.EventInformation:
            {
                url  = DataManager.accessor.getWebURL(WebConstants.URL.GreatBattle);
                url += string.Format("?greatbattle_id={0}", GreatBattle.MetaDataManager.GetInstance().GetCurrentGreatBattleId());
            }break;

            case WebViewType.RewardInformation:
            {
                url = DataManager.accessor.getWebURL(WebConstants.URL.GreatBattleReward);
                url += string.Format("?greatbattle_id={0}", GreatBattle.MetaDataManager.GetInstance().GetCurrentGreatBattleId());
            }break;

            // Any other type falls back to the event information page.
            default:
            {
                url = DataManager.accessor.getWebURL(WebConstants.URL.GreatBattle);
                url += string.Format("?greatbattle_id={0}", GreatBattle.MetaDataManager.GetInstance().GetCurrentGreatBattleId());
            }break;
        }

        webDialog._url             = url;
        webDialog._doneCallback    = () =>  { onDoneWebView  = true; };
                                            
        webDialog.CreateAndBringin();
        
        while(!onDoneWebView)
        {
            webDialog.UpdateOutside();

            yield return null;
        }

        WcUtil.SafeDestroyGameObject(ref webDialog);
        _statemachine.SetNextState(State.Idle);
    }
       
    /// <summary>
    /// The window is created and filled only on the first entry; later entries just reactivate it,
    /// because Exit hides it instead of destroying it.
    /// </summary>
    private void ST_ConfirmSpEffect_Enter()
    {
        ResetFlg();

        if (_spEffectWindow == null)
        {
            _spEffectWindow = WidgetUtil.Create<MapSpEffectWindow>("2D_WC/Prefab/Common/SpEffectWindow", cachedGameObject);

            var    param        = new MapSpEffectWindow.InitDesc();
            // Closing the window sets _onClickBack, which ST_ConfirmSpEffect turns into a return
            // to Idle.
            param._closeClbk    = () => { _onClickBack = true; };
            _spEffectWindow.Init(param);

            GreatBattle.MetaDataManager metaMgr = GreatBattle.MetaDataManager.GetInstance();
            int    idx          = metaMgr.GetCurrentGreatBattleId();
            // Title texture name from the zero-padded battle id; an id of 7 gives
            // "opt_gdt_title_gbt_0007".
            string title_name   = string.Format("opt_gdt_title_gbt_{0:D4}", idx);
            _spEffectWindow.Refresh(title_name, _diSpEffectRevenantCache._diList);
        }

        _spEffectWindow.cachedGameObject.SetActive(true);
    }

    private void ST_ConfirmSpEffect_Exit()
    {
        _spEffectWindow.cachedGameObject.SetActive(false);
    }

    /// <summary>
    /// Android back and the window's close both return to Idle; Go Home is checked last.
    /// </summary>
    private void ST_ConfirmSpEffect()
    {
        if (SequenceManager.IsAndroidBack())
        {
            SequenceManager.SetAndroidBack(false);
            _statemachine.SetNextStateImmediate(State.Idle);
            return;
        }

        if (_onClickBack == true)           { _statemachine.SetNextStateImmediate(State.Idle);   return; }
        if (MapCommonInterface.DidClickedGoHome() == true)        {_statemachine.SetNextStateImmediate(State.GoHome); return;}
    }

    #endregion

    #region UIEvent

    /// <summary>
    /// Ignored while back is disabled; otherwise it plays the cancel sound and sets the flag for
    /// the current state's update.
    /// </summary>
    public void OnClickBack()
    {
        if(!_isAvailableBackBtn)
        {
            return;
        }
       
        Sound.SE.PlaySE("SE_CANCEL");
        _onClickBack    = true;
    }

    /// <summary>
    /// Ensures the banner animations are queued only once, on the first UpdateOutside.
    /// </summary>
    private bool isAnimationStarted = false;
    /// <summary>
    /// Keeps AttachElements from initializing the scroll view a second time.
    /// </summary>
    private bool isElementAttached = false;

    /// <summary>
    /// Ticks the state machine every frame, then starts the banner animations on the first call.
    /// </summary>
    public override void UpdateOutside()
    {
        _statemachine.Update();

        if (!isAnimationStarted)
        {
            _bannerAnimation.PlayQueued("map_Gbt_banner_in");
            _bannerAnimation.PlayQueued("map_Gbt_banner_loop");
            isAnimationStarted = true;
        }
    }

    /// <summary>
    /// Initializes the scroll view with the infos and four click callbacks, then focuses an
    /// element. It picks the first playing element, otherwise the last enabled one, otherwise index
    /// 0. For example, with four infos, none playing and indices 0 to 2 enabled, it focuses 2.
    /// </summary>
    private void    AttachElements()
    {
        if(isElementAttached == true) { return; }
        

        var infos = _model.GetInfos();
        UnityEngine.Object prefab = WidgetUtil.ResLoad("2D_WC/Prefab/Map/GreatBattle/Panel_GbtElem");

        _scrollView.Init(
                infos,
                OnElementClicked,
                OnAvailableResumeClicked,
                OnUnavailableResumeClicked,
                OnElementInfoClicked);

        _scrollView.Refresh(infos.Count);

        int                         beginIndex = -1;

        for(int i=0; i<infos.Count; ++i)
        {
            GreatBattleBriefing.Info        info = infos[i];
            if(info.isPlaying)
            {
                beginIndex = i;
                break;
            }
        }

        if(beginIndex == -1)
        {
            for(int i=infos.Count-1; i>=0; --i)
            {
                GreatBattleBriefing.Info            info = infos[i];
                if(info.isEnabled())
                {
                    beginIndex = i;
                    break;
                }
            }
        }

        // Falls back to the first element when nothing is playing or enabled, including an empty
        // list.
        if (beginIndex == -1) { beginIndex = 0; }

        _scrollView.FocusQuestElemImmidiately(beginIndex);

        isElementAttached = true;
    }

    /// <summary>
    /// Pairs a texture asset name with the TextureController that shows it.
    /// </summary>
    private struct AssetPair
    {
        public string name;
        public TextureController targetTexture;
    }

    /// <summary>
    /// Builds a new array on each read, or null when the current battle id is negative. An id of 7
    /// gives "Gbt_0007_top_001"; both title controllers get the same title texture.
    /// </summary>
    private AssetPair[] AssetBannerPairs
    {
        get
        {
            var greatBattleId = GreatBattle.MetaDataManager.GetInstance().GetCurrentGreatBattleId();
            if (greatBattleId < 0)
                return null;

            return new AssetPair[]{
                new AssetPair(){ name = string.Format("Gbt_{0:D4}_top_001", greatBattleId), targetTexture = _bannerTop1 },
                new AssetPair(){ name = string.Format("Gbt_{0:D4}_top_002", greatBattleId), targetTexture = _bannerTop2 },
                new AssetPair(){ name = string.Format("opt_gdt_title_gbt_{0:D4}", greatBattleId), targetTexture = _bannerTitle },
                new AssetPair(){ name = string.Format("opt_gdt_title_gbt_{0:D4}", greatBattleId), targetTexture = _bannerTitleAdd },
            };
        }
    }

    /// <summary>
    /// Same rule as the banner pairs, for the background and the time-base textures.
    /// </summary>
    private AssetPair[] AssetTexturePairs
    {
        get
        {
            var greatBattleId = GreatBattle.MetaDataManager.GetInstance().GetCurrentGreatBattleId();
            if (greatBattleId < 0)
                return null;

            return new AssetPair[]{
                new AssetPair(){ name = string.Format("Bg_Gbt_{0:D4}_top", greatBattleId), targetTexture = _textureBG },
                new AssetPair(){ name = string.Format("Event_timebase_{0:D4}", greatBattleId), targetTexture = _textureTimeBase },
            };
        }
    }

    /// <summary>
    /// For each pair, requests the bundle load and then tells the controller to wait for that name
    /// and apply it; a null pair array is skipped.
    /// </summary>
    private void LoadUITextures()
    {
        var banners = AssetBannerPairs;
        if (banners != null)
        {
            foreach (var bannerPair in banners)
            {
                TextureManager.LoadTexture("Bundle/GreatBattle/Banner", bannerPair.name);
                bannerPair.targetTexture.LoadWaitAndSet(bannerPair.name, null);
            }
        }

        var textures = AssetTexturePairs;
        if (textures != null)
        {
            foreach (var texturePair in textures)
            {
                TextureManager.LoadTexture("Bundle/GreatBattle/Texture", texturePair.name);
                texturePair.targetTexture.LoadWaitAndSet(texturePair.name, null);
            }
        }
    }

    /// <summary>
    /// Fills the token and dice labels from the meta manager for the current battle. Dice show with
    /// a counter suffix, for example 3 becomes "3個". The loss-leader block shows only when the
    /// model found one, with the remaining points formatted, for example 150 becoming "あと150".
    /// </summary>
    private void UpdateStatusInfo()
    {
        GreatBattle.MetaDataManager         metaMgr = GreatBattle.MetaDataManager.GetInstance();
        int                                 val;
        int                                 idx;

        val = metaMgr.GetToken();
        _labelToken.text = val.ToString();

        idx = metaMgr.GetCurrentGreatBattleId();
        val = metaMgr.GetDiceCount(idx);

        _labelDice.text = val.ToString() + "個";


        if (_model.isFoundLossLeader == true)
        {
            _nullNextLossLeader.SetActive(true);

        	int remainPoint = _model.remainLossLeaderPoint;
            string remainPointString = string.Format("あと{0}", remainPoint);
            _labelNextLossLeaderPoint.text = remainPointString;


            // 表示用リーダーの画像を設定する
            ItemDetailParam         lossLeaderParam = _model.lossLeaderParam;

            // A bundle texture hides the sprite and icon base and loads the texture; otherwise the
            // category sprite and icon base show and the texture is hidden.
            if (lossLeaderParam.IsExistAssetbundleTexture())
            {
                _texNextLossLeader.cachedGameObject.SetActive(true);
                _sprNextLossLeader.cachedGameObject.SetActive(false);
                _objNextLossLeaderIconBase.SetActive(false);

                TextureManager.LoadTexture(lossLeaderParam._assetbundlePath, lossLeaderParam._assetbundleName);

                TextureController script = _texNextLossLeader.cachedGameObject.GetComponent<TextureController>();
                script.LoadWaitAndSet(lossLeaderParam._assetbundleName);
            }
            else
            {
                _sprNextLossLeader.spriteName = lossLeaderParam._categoryIconLarge;
                _sprNextLossLeader.cachedGameObject.SetActive(true);
                _objNextLossLeaderIconBase.SetActive(true);
                _texNextLossLeader.cachedGameObject.SetActive(false);
            }
        }
        else
        {
            _nullNextLossLeader.SetActive(false);
        }
    }

    /// <summary>
    /// Marks an element click for ST_Idle and records which difficulty was tapped.
    /// </summary>
    private void OnElementClicked(int index)
    {
        Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");

        _onClickGBElem = true;
        _selectedIndex = index;
    }

    /// <summary>
    /// Fills the resume dialog with the current difficulty and battle level from the last response,
    /// the level maximum from the master data, and the dice count. Only Yes sets the resume flag
    /// and index; the dialog is destroyed on either answer.
    /// </summary>
    private void OnAvailableResumeClicked(int index)
    {
        Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");

        GreatBattle.MetaDataManager.ResponseData     resData = GreatBattle.MetaDataManager.GetInstance().lastResponse;
        int                         diceCnt = GreatBattle.MetaDataManager.GetInstance().GetDiceCount(resData.greatbattle_id);

        GreatBattle.MasterData.Difficulty        diffMaster
            = DataManager.greatBattle.GetDifficultyInfo(resData.greatbattle_id, resData.difficulty_current);


        _resumeDialog = WidgetUtil.Create<PanelGreatBattleResumption>("2D_WC/Prefab/Map/GreatBattle/GreatBattle_Dialog_Resumption");
        _resumeDialog.Show(resData.difficulty_current, resData.battle_lv_current, diffMaster.battle_lv_max, diceCnt, (bool sel)=>
        {
            if(sel)
            {
                _onClickResume = true;
                _selectedIndex = index;
            }

            WcUtil.SafeDestroyGameObject(ref _resumeDialog);
        });
    }

    /// <summary>
    /// Only tells the player that another difficulty is suspended; the dialog's callback does
    /// nothing and the state is unchanged.
    /// </summary>
    private void OnUnavailableResumeClicked(int index)
    {
        Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");

        InfoWindow.Show((bool select) =>
                        {
                        },
                        PanelCommonDialog.TitleType.TextOnly,
                        string.Empty,
                        "他の難易度の大決戦を中断中です。\n終了するまで他の難易度の大決戦を\n始める事はできません。",
                        Message.Get(Message.GameInfo.OK),
                        string.Empty,
                        true, true,
                        PanelCommonDialog.WindowType.Type04);
    }

    /// <summary>
    /// Sets the detail flag and index so ST_Idle opens the detail window for that difficulty.
    /// </summary>
    private void OnElementInfoClicked(int index)
    {
        Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
        _onClickGBDetail = true;
        _selectedIndex    = index;
    }

    /// <summary>
    /// Selects the event information page and raises the web-view flag for ST_Idle.
    /// </summary>
    public void OnWebInfoClicked()
    {
        Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");

        _onClickWebView   = true;
        _webViewInfoType  = WebViewType.EventInformation;
    }

    /// <summary>
    /// Selects the reward page and raises the web-view flag for ST_Idle.
    /// </summary>
    public void OnRewardInfoClicked()
    {
        Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");

        _onClickWebView   = true;
        _webViewInfoType  = WebViewType.RewardInformation;
    }

    /// <summary>
    /// Raises the flag that ST_Idle turns into ConfirmSpEffect.
    /// </summary>
    public void OnClickSpEffect()
    {
        Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");

        _onClickSpEffect = true;
    }

    #endregion

    #region Util

    /// <summary>
    /// Wraps a scene change: param0 is stored in _param2, and _mapType is left at its default.
    /// </summary>
    private void ChangeSequence(string nextScene, int param0, TransitionType type)
    {            
        MapTransitionDesc _nextState = new MapTransitionDesc();
        _nextState._sceneName   = nextScene;
        _nextState._param2      = param0;
        _nextState._trasType    = type;

        ChangeSequence(_nextState);
    }

    /// <summary>
    /// Dice count for the current battle id, which ST_Idle compares with 0.
    /// </summary>
    private int GetDiceCount()
    {
        int                                 curGBId = GreatBattle.MetaDataManager.GetInstance().GetCurrentGreatBattleId();
        return GreatBattle.MetaDataManager.GetInstance().GetDiceCount(curGBId);
    }

    /// <summary>
    /// Deactivates the listed components and the background effect and hides the common map UI.
    /// </summary>
    private void Hide()
    {
        if(_components == null) { return; }

        foreach(GameObject obj in _components)
        {
            obj.SetActive(false);
        }

        _goTimeDriveBG.SetActive(false);

        MapCommonInterface.VisibleUI(false, false);
    }

    /// <summary>
    /// Reverses Hide and restarts the banner loop if it has stopped.
    /// </summary>
    private void Show()
    {
        if(_components == null) { return; }

        foreach(GameObject obj in _components)
        {
            obj.SetActive(true);
        }

        _goTimeDriveBG.SetActive(true);

        MapCommonInterface.VisibleUI(true, true);

        if(!_bannerAnimation.IsPlaying("map_Gbt_banner_loop"))
        {
            _bannerAnimation.PlayQueued("map_Gbt_banner_loop");
        }
    }
    #endregion
}
