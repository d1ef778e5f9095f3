/*
 * Runs the map screen's pre-battle flow: choose a support character, then a party, then send the
 * battle entry request for the selected quest or event. Static setters fill one shared blackboard
 * with the battle mode and its target, and ProcEnter checks it and picks the first state; Init
 * must run before ProcEnter, and the owner must call UpdateOutside each frame and poll IsExit,
 * IsPartyDecide, IsPartyConfig and IsError to see where the flow ended. Panel callbacks only raise
 * flags, which the per-frame state functions read. Server responses arrive in callbacks that move
 * to PartyDecide on success or show an error window whose button moves the machine on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

//=================================================================================================================
//=================================================================================================================
/**
 * マップ画面パート - サポシ選択＆パーティ選択
 * 
 * 外部から正しく使われない場合、指定した状態の表示へは絶対に进めないので注意
 */
public class SeqSubMapSelectHelperAndParty : BaseObject, PanelHelperSelect.IListener
{
    //=================================================================================================================
    public DP_RESULT _httpResultCode { get; private set; }
    /// <summary>
    /// Set to true only when the relogin warning dialog is closed, together with the move to Error;
    /// Init resets it to false, so the owner should read it after IsError turns true.
    /// </summary>
    public bool _isNeedRelogin { get; private set; }

    //=================================================================================================================
    /**
     * パーティ選択に進む前に行う処理で、外部から設定するもの
     */
    private class Blackboard
    {
        /// <summary>
        /// Quest is also the value ClearPreBattleInfo restores, so a cleared board reads as a quest
        /// with no digest and CheckValidation rejects it.
        /// </summary>
        public BattleMode _btlMode = BattleMode.Quest;

        /// <summary>
        /// Quest mode reads only the quest digest and chain story ID, while the other three modes
        /// read only the event enemy set and their own ID below.
        /// </summary>
        public QuestProgressInfo _selectedQuestDigest = null;
        public EventEnesetInfo _selectedEventEneset = null;
        public bool _isGrow = false;
        /// <summary>
        /// Zero means not set: CheckValidation returns false for Raid, Subjugation or DailyBattle
        /// when the ID for that mode is still 0.
        /// </summary>
        public int _raidID = 0;
        public int _subjuID = 0;
        public int _dailyBtlID = 0;
        public int _chainStoryID = 0;    // 連鎖ストーリー
    }
    //---------------------------------------------------------------------------------------
    /**
     * - パーティを設定するだけで終了
     * - 連鎖ストーリー開催中の戦闘選択であっても、外部から渡された chainStoryID を使用
     */
    public static void SetSelectedQuestDigest(QuestProgressInfo qd, int chainStoryID = 0)
    {
        // Each setter clears the board first, so a value from an earlier pick (for example a raid
        // ID left over before a quest is chosen) cannot leak into validation or into the entry
        // request.
        ClearPreBattleInfo();
        s_blackboard._btlMode = BattleMode.Quest;
        s_blackboard._selectedQuestDigest = qd;
        s_blackboard._chainStoryID = chainStoryID;
    }
    //
    public static void SetSelectedRaidEneset(EventEnesetInfo eneset, int raidID, bool isGrow)
    {
        // The grow flag is later used both for the raid score shown on the party panel and for
        // whether the skip option is offered.
        ClearPreBattleInfo();
        s_blackboard._btlMode = BattleMode.Raid;
        s_blackboard._selectedEventEneset = eneset;
        s_blackboard._raidID = raidID;
        s_blackboard._isGrow = isGrow;
    }
    public static void SetSelectedDailyBattleEneset(EventEnesetInfo eneset, int dailyBtlID)
    {
        ClearPreBattleInfo();
        s_blackboard._btlMode = BattleMode.DailyBattle;
        s_blackboard._selectedEventEneset = eneset;
        s_blackboard._dailyBtlID = dailyBtlID;
    }
    public static void SetSelectedSubjugationEneset(EventEnesetInfo eneset, int subjuID)
    {
        ClearPreBattleInfo();
        s_blackboard._btlMode = BattleMode.Subjugation;
        s_blackboard._selectedEventEneset = eneset;
        s_blackboard._subjuID = subjuID;
    }
    //
    private static void ClearPreBattleInfo()
    {
        // Besides the setters, this runs after a successful quest or event entry and on entering
        // Exit, so a later ProcEnter fails validation unless a setter is called again first.
        s_blackboard._btlMode = BattleMode.Quest;
        s_blackboard._selectedQuestDigest = null;
        s_blackboard._selectedEventEneset = null;
        s_blackboard._isGrow = false;
        s_blackboard._raidID = 0;
        s_blackboard._subjuID = 0;
        s_blackboard._dailyBtlID = 0;
        s_blackboard._chainStoryID = 0;
    }
    //
    private static readonly Blackboard s_blackboard = new Blackboard();

    //=================================================================================================================
    private MapCommonInterface.ProcState	_oldProcState;		// set on entering, before it is read
    /// <summary>
    /// Any value other than Idle makes the selection update functions ignore input while a fade is
    /// running; ResetFlg puts it back to Idle when most states are entered.
    /// </summary>
    private SubState _subState = SubState.Idle;

    //---------------------------------------------------------------------------------------
    // フラグは外部から指定できるが、基本的にエントリーするたびに上書きして使用すること
    private static DefaultState s_defaultState = DefaultState.None;
    /// <summary>
    /// These click flags are set by the helper panel and info panel callbacks and read by the
    /// update of the current state; ResetFlg clears them so a click made in one state cannot fire
    /// in the next.
    /// </summary>
    private bool _onClickHelperDecide = false;
    private bool _onClickHelperDetail = false;
    private bool _onClickBack = false;
    private bool _needRefreshHelperScrollView = false;
    /// <summary>
    /// Taken from the party panel when the player decides, skips or opens party config; it is sent
    /// with the entry request and later written to battle data and local save in
    /// ST_PartyDecide_Enter.
    /// </summary>
    private int _selectedPartyIdx = 0;
    /// <summary>
    /// Kept across ResetFlg: the Detail state reads the hero of the helper whose detail button was
    /// pressed.
    /// </summary>
    private FriendInfo _selectedFriendInfo = null;
   
    //=================================================================================================================
    public struct InitDesc 
    {
        /// <summary>
        /// Parent object under which the helper select panel and the character info panel are
        /// created.
        /// </summary>
        public GameObject _goNull;
        public Camera _2dCamera;
    }

    private InitDesc _initdesc;
    /// <summary>
    /// When true, helper selection is skipped: the selected helper is cleared, the flow starts at
    /// party selection, and backing out of the party or detail screen exits instead of returning to
    /// the helper list.
    /// </summary>
    private bool _isNoHelper;
    /// <summary>
    /// Must be called before ProcEnter, because the first SelectHelper or Detail state creates its
    /// panel under _initdesc._goNull.
    /// </summary>
    public void Init(InitDesc desc)
    {
        _initdesc = desc;
        _isNeedRelogin = false;
    }

    /// <summary>
    /// Created in Awake, so it exists before Init or ProcEnter are called by the owner.
    /// </summary>
    private StateMachine<State> _stateMachine;
    /// <summary>
    /// Created on the first SelectHelper entry and reused afterwards; its exit only deactivates it.
    /// </summary>
    private PanelHelperSelect _panelHelperSelect;
    /// <summary>
    /// Built on each Detail entry and destroyed on Detail exit, so it always shows the helper
    /// chosen for that visit.
    /// </summary>
    private PanelRevenantInfo _panelRevenantInfo;
    /// <summary>
    /// Not owned here: taken from MapCommonInterface on first party selection, and this class only
    /// shows and hides it.
    /// </summary>
    private PanelMapPartySelect _panelPartySelect;

    //=================================================================================================================
    public void ProcEnter(bool isNoHelper = false)
    {
        _isNoHelper = isNoHelper;
        if(_isNoHelper)
        {
            // With no selected helper, GetHelperID sends 0 in the entry request and
            // ST_PartyDecide_Enter skips useHelper.
            DataManager.battle.selectedHelper = null;
        }

        _needRefreshHelperScrollView = true;    // インポートなどでリストが変化するので、毎回更新しよう。

        // Saved before switching to SelectHelper so that ProcExit can put the shared proc state
        // back, even when validation fails below.
        _oldProcState = MapCommonInterface._curProcState;
        MapCommonInterface.ProcEnter(MapCommonInterface.ProcState.SelectHelper);

        //-----------------------------------------------------------------------------------
        // 外部から不正な状態で始められた場合、遷移しない。
        if (CheckValidation() == false)
        {
            // An invalid board ends the flow at once; the owner sees IsExit become true after the
            // next update.
            _stateMachine.SetNextState(State.Exit);
            return;
        }
        //-----------------------------------------------------------------------------------
        // 外部から指定された状態を、初期状態とするなら、その状態への遷移を省略
        if (s_defaultState == DefaultState.Party || _isNoHelper)
        {
            // s_defaultState is set to Party when the player leaves for party config, so coming
            // back lands directly on party selection instead of the helper list.
            _stateMachine.SetNextState(State.SelectParty);
            return;
        }
        else if (MapUtil.IsNeedRefreshHelperList())
        {
            // When the helper list needs refreshing, the friend list is fetched first and its
            // callback chains to the helper list request before the helper list is shown.
            _stateMachine.SetNextState(State.HttpRefreshFriend);
            return;
        }
        else
        {
            _stateMachine.SetNextState(State.SelectHelper);
            return;
        }
    }

    public void ProcExit()
    {
        // Puts back the proc state recorded in ProcEnter.
        MapCommonInterface.ProcEnter(_oldProcState);
    }

    /// <summary>
    /// Applies one rule per battle mode to the shared board. Example: Raid with an enemy set but
    /// _raidID 0 returns false, and a quest whose digest kind is not Battle is rejected the same
    /// way.
    /// </summary>
    private bool CheckValidation()
    {
        Blackboard board = s_blackboard;
        switch (board._btlMode)
        {
            case BattleMode.Quest:
                {
                    QuestProgressInfo qpi = board._selectedQuestDigest;
                    if (qpi == null) return false;
                    if (qpi._qd == null) return false;
                    if (qpi._qc == null) return false;
                    if (qpi._qd.kind_prm != QuestKindPrm.Battle) return false;
                }
                break;
            case BattleMode.Raid:
                {
                    EventEnesetInfo info = board._selectedEventEneset;
                    if (info == null) return false;
                    if (board._raidID == 0) return false;
                }
                break;
            case BattleMode.Subjugation:
                {
                    EventEnesetInfo info = board._selectedEventEneset;
                    if (info == null) return false;
                    if (board._subjuID == 0) return false;
                }
                break;
            case BattleMode.DailyBattle:
                {
                    EventEnesetInfo info = board._selectedEventEneset;
                    if (info == null) return false;
                    if (board._dailyBtlID == 0) return false;
                }
                break;
            // Any mode outside the four handled above is treated as invalid.
            default: return false;
        }
        return true;
    }

    public bool IsExit()
    {
        // Exit is entered on validation failure, on backing out, on missing board data in an entry
        // state, or on an unknown mode after a decision.
        return _stateMachine.CurrentState == State.Exit;
    }

    /// <summary>
    /// Becomes true only after a successful entry response, once ST_PartyDecide_Enter has stored
    /// the party and helper.
    /// </summary>
    public bool IsPartyDecide()
    {
        return _stateMachine.CurrentState == State.PartyDecide; ;
    }
    /// <summary>
    /// PartyConfig has no enter, update or exit handler, so the machine stays here until the owner
    /// acts; s_defaultState is already Party by then.
    /// </summary>
    public bool IsPartyConfig()
    {
        return _stateMachine.CurrentState == State.PartyConfig; ;
    }
    public bool IsError()
    {
        // Reached from error windows that target Error and from the relogin warning dialog.
        return _stateMachine.CurrentState == State.Error;
    }

    /// <summary>
    /// エラーのウィンドウを表示し、OKボタンが押されたら指定の状態へ移行する。
    /// </summary>
    private void ShowErrorWindow(string msg, State nextState)
    {
        // The window's result is ignored, so whichever button closes it moves the machine to
        // nextState.
        SystemWindow.SetErrorWindow((bool res) => { _stateMachine.SetNextState(nextState); }, msg, "OK", null);
    }

    //=================================================================================================================
    // ■State
    private enum State
    {
        None,

        //---------------------------------------------------------------------------------------
        HttpRefreshFriend,
        HttpRefreshHelper,
        
        //---------------------------------------------------------------------------------------
        SelectHelper,
        Detail,
        
        //---------------------------------------------------------------------------------------
        SelectParty,

        //---------------------------------------------------------------------------------------
        FadeOutToExit,
        Exit,

        //---------------------------------------------------------------------------------------
        PartyDecide,
        PartyConfig,

        
        /// <summary>
        /// One entry request state per battle mode plus the raid skip request; each has only an
        /// enter handler and leaves when the server callback arrives.
        /// </summary>
        HttpVariousQuest,
        HttpRaidBattle,
        HttpSubjugationBattle,
        HttpDailyBattle,
        HttpRaidSkip,

        Error,
        WarningRelogin,
        End,
    }

    // Stateにした場合、状態遷移記述量が増え、また複雑化するため、補助的に使用）
    private enum SubState
    {
        /// <summary>
        /// Idle means input is handled; FadeOut means a transition has started and the state change
        /// will come from its completion callback.
        /// </summary>
        Idle,
        FadeOut,
    }

    private enum DefaultState
    {
        None,
        /// <summary>
        /// Party makes the next ProcEnter start at party selection; it is cleared when the player
        /// exits or decides on the party screen.
        /// </summary>
        Party,
    }

    //=================================================================================================================
    // ●初期化
    private void Awake()
    {
        // Each state is registered with enter, update and exit handlers; states with a null update
        // only wait for an async callback or for the owner.
        _stateMachine = new StateMachine<State>(State.None, "SeqSubMapSelectHelperAndParty");
        //---------------------------------------------------------------------------------------
        // -Http
        _stateMachine.Add(State.HttpRefreshFriend, ST_HttpGetFriendList_Enter, null, null);
        _stateMachine.Add(State.HttpRefreshHelper, ST_HttpGetHelperList_Enter, null, null);
        //---------------------------------------------------------------------------------------
        // -Select
        _stateMachine.Add(State.SelectHelper, ST_SelectHelper_Enter, ST_SelectHelper, ST_SelectHelper_Exit);
        _stateMachine.Add(State.Detail, ST_Detail_Enter, ST_Detail, ST_Detail_Exit);
        _stateMachine.Add(State.SelectParty, ST_SelectParty_Enter, ST_SelectParty, ST_SelectParty_Exit);
        //---------------------------------------------------------------------------------------
        // -Http
        _stateMachine.Add(State.HttpSubjugationBattle, ST_HttpSubjugationBattle_Enter, null, null);
        _stateMachine.Add(State.HttpVariousQuest, ST_HttpVariousQuest_Enter, null, null);
        _stateMachine.Add(State.HttpRaidBattle, ST_HttpRaidBattle_Enter, null, null);
        _stateMachine.Add(State.HttpDailyBattle, ST_HttpDailyBattle_Enter, null, null);
        _stateMachine.Add(State.HttpRaidSkip, ST_HttpRaidSkip_Enter, null, null);
        //---------------------------------------------------------------------------------------
        // -Exit
        _stateMachine.Add(State.Exit, ST_Exit_Enter, null, null);
        //---------------------------------------------------------------------------------------
        // -Battle
        _stateMachine.Add(State.PartyDecide, ST_PartyDecide_Enter, null, null);
        // PartyConfig is a waiting state with no handlers, polled by the owner through
        // IsPartyConfig.
        _stateMachine.Add(State.PartyConfig, null, null, null);
        _stateMachine.Add(State.WarningRelogin, ST_WarningRelogin_Enter, null, null);
        //---------------------------------------------------------------------------------------
        _stateMachine.Add(State.End, null, null, null);
    }

    private void OnDestroy()
    {
        // The party panel belongs to MapCommonInterface and outlives this object, so it is hidden
        // here to keep it from staying on screen.
        PanelMapPartySelect party = MapCommonInterface._partySelect;
        if (party != null)
        {
            party.SetActiveImpl(false);
        }
    }

    //=================================================================================================================
    // ●毎フレーム
    public void UpdateOutside()
    {
        // The owner drives the state machine from its own update rather than through a Unity
        // Update method on this object.
        _stateMachine.Update();
    }

    /// <summary>
    /// _selectedFriendInfo and _selectedPartyIdx are not touched here, since later states still
    /// need them.
    /// </summary>
    private void ResetFlg()
    {
        _subState = SubState.Idle;
        _onClickHelperDecide = false;
        _onClickHelperDetail = false;
        _onClickBack = false;
    }

    //=================================================================================================================
    // □Http
    #region State

    private void ST_HttpGetFriendList_Enter()
    {
        // Unlike the friend list state, the helper list state that follows does not call ResetFlg.
        ResetFlg();
        SendFiendGetList();
    }

    private void ST_HttpGetHelperList_Enter()
    {
        SendRefreshHelperList();
    }

    void SendFiendGetList()
    {
        // The progress icon stays up until the response arrives, and the callback hides it before
        // anything else.
        SequenceManager.ShowProgressIcon(true);
        DataManager.accessor.getFriendList((DP_RESULT result) =>
        {
            SequenceManager.ShowProgressIcon(false);
            // Unity's overloaded == makes a destroyed object compare equal to null, so a response
            // that arrives after this object is gone stops here.
            if (this == null)
            {
                return; // なんらかの事故でサポシ取得後にシーケンスが死んだ場合ここで止める。
            }
            // A not-modified reply counts as success, so the flow goes on to the helper list
            // request with the data already held.
            if (result == DP_RESULT.OK || result == DP_RESULT.ERR_API_NOT_MODIFIED)
            {
                _stateMachine.SetNextState(State.HttpRefreshHelper);
            }
            else
            {
                // The first button (res true) resends the same request; the second button, which
                // leaves the flow, is left out during the tutorial by passing a null label, so
                // only retry is offered there.
                SystemWindow.SetErrorWindow((bool res) =>
                {
                    if (res)
                    {
                        SendFiendGetList();
                    }
                    else
                    {
                        _stateMachine.SetNextState(State.Exit);
                    }
                }, "通信エラー", "リトライ", (SequenceManager.IsTutorial() == false) ? "戻る" : null);
            }
        });
    }

    void SendRefreshHelperList()
    {
        SequenceManager.ShowProgressIcon(true);
        DataManager.accessor.getHelperList((DP_RESULT result) =>
        {
            SequenceManager.ShowProgressIcon(false);
            if (this == null)
            {
                return; // なんらかの事故でサポシ取得後にシーケンスが死んだ場合ここで止める。
            }
            // Success also needs a non-empty helper list; an empty or null list shows the same
            // retry window as a network failure.
            FriendInfo[] infos = DataManager.battle.helper;
            if ((result == DP_RESULT.OK || result == DP_RESULT.ERR_API_NOT_MODIFIED)
                && null != infos && 0 < infos.Length)
            {
                _stateMachine.SetNextState(State.SelectHelper);
            }
            else
            {
                SystemWindow.SetErrorWindow((bool res) =>
                {
                    if (res)
                    {
                        SendRefreshHelperList();
                    }
                    else
                    {
                        _stateMachine.SetNextState(State.Exit);
                    }
                }, "通信エラー", "リトライ", (SequenceManager.IsTutorial() == false) ? "戻る" : null);
            }
        });
    }
    #endregion

    //=================================================================================================================
    // □サポート選択
    #region State
    void ST_SelectHelper_Enter()
    {
        ResetFlg();

        // A newly created panel has no rows yet, so a refresh is forced.
        if (_panelHelperSelect == null)
        {
            _needRefreshHelperScrollView = true;

            GameObject _goNull = _initdesc._goNull;
            _panelHelperSelect = PanelHelperSelect.Create(_goNull);

            if (_panelHelperSelect.cachedGameObject.activeSelf == false)
            {
                _panelHelperSelect.cachedGameObject.SetActive(true);
            }

            PanelHelperSelect.InitDesc desc = new PanelHelperSelect.InitDesc();
            desc._listener = this;
            // Only quests pass the selected quest digest to the panel; event modes leave it unset.
            if(s_blackboard._selectedQuestDigest != null)
            {
                desc.selectedQuest = s_blackboard._selectedQuestDigest._qd;
            }
            _panelHelperSelect.Init(desc);
        }
        _panelHelperSelect.BringIn();


        // ProcEnter sets this flag on each entry, so the list is rebuilt once per session and
        // returning from Detail keeps the existing list.
        if (_needRefreshHelperScrollView == true)
        {
            _needRefreshHelperScrollView = false;

            FriendInfo[] infos = DataManager.battle.helper;

            // When the quest or event defines assist helpers, that list replaces the normal helper
            // list in the panel.
            FriendInfo[] assist = GetAssistFriendInfoArrIfExist();
            if( assist != null )
            {
                infos = assist;
            }

            _panelHelperSelect.Refresh(infos);
        }
        // Ends the fade started by whatever state led here.
        SequenceManager.FinishTransition();
    }

    void ST_SelectHelper_Exit()
    {
        // The current sort and info display types are written to local save before the panel is
        // hidden.
        int intSortType = (int)_panelHelperSelect.GetSortType();
        MapLocalSave.SetInt(MapLocalSave.Key.MapHelperSelectSort, intSortType);

        int infoType = (int)_panelHelperSelect.GetInfoType();
        MapLocalSave.SetInt(MapLocalSave.Key.MapHelperSelectInfo, infoType);

        _panelHelperSelect.SetActiveImpl(false);
    }

    /// <summary>
    /// Returns null when there are no assist helpers, so the caller keeps the normal list. Example:
    /// a quest at stepCurrent 2 uses chapter 3, and only non-null helpers with chapter 3 are turned
    /// into FriendInfo entries.
    /// </summary>
    private FriendInfo[] GetAssistFriendInfoArrIfExist()
    {
        QDHelper[] helperArr = null;
        int chapterNumber = 0;
        
        // クエストの場合
        if (s_blackboard._btlMode == BattleMode.Quest)
        {
            // クエスト情報のうち、キャラNPCリストに入る予定のものだけ作る。
            QuestProgressInfo qpi = s_blackboard._selectedQuestDigest;
            if (qpi == null)
                return null;

            QuestDigest qd = qpi._qd;
            if (qd == null)
                return null;

            helperArr = qd.helper;
            if (null == helperArr)
                return null;

            // The chapter is compared as stepCurrent + 1, so stepCurrent 0 matches chapter 1; when
            // no helper has that chapter, null is returned before any entries are built.
            chapterNumber = qpi.stepCurrent + 1;
            if (helperArr.Any(p => p != null && p.chapter == chapterNumber) == false)
                return null;
        }
        else
        {
            // イベントの場合、エンティティがない。
            EventEnesetInfo ene = s_blackboard._selectedEventEneset;
            if (ene == null)
                return null;

            // For events chapterNumber stays 0, so only helpers with chapter 0 are kept, and the
            // caller uses any non-null result, including an empty array.
            helperArr = ene.helper_list;
            if (null == helperArr)
                return null;
        }


        List<FriendInfo> friendInfo = new List<FriendInfo>();
        foreach (QDHelper help in helperArr)
        {
            if (help == null)
                continue;

            if (help.chapter != chapterNumber)
                continue;

            friendInfo.Add(help.CreateFriendInfo());
        }
        return friendInfo.ToArray();
    }
    #endregion

    #region HelperSelect_IListener
    /// <summary>
    /// Listener callbacks only record the click; ST_SelectHelper acts on it during the next update.
    /// </summary>
    public void OnHelperDecide(FriendInfo info)
    {
        _onClickHelperDecide = true;
        _selectedFriendInfo = info;
    }
    public void OnHelperDetail(FriendInfo info)
    {
        // Detail requests are ignored during the tutorial.
        if (SequenceManager.IsTutorial() == false)
        {
            _onClickHelperDetail = true;
            _selectedFriendInfo = info;
        }
    }
    public void OnHelperExit()
    {
        _onClickBack = true;
    }
    #endregion

    /// <summary>
    /// Checks, in order, decide, back (button or Android back) and detail, and the first match
    /// starts a fade; nothing is done while a fade is already running.
    /// </summary>
    void ST_SelectHelper()
    {
        if (_subState != SubState.Idle)
            return;

        if (_onClickHelperDecide == true)
        {
            // The helper is stored before the tutorial check, so it is recorded even though the
            // tutorial stays on this screen.
            DataManager.battle.selectedHelper = _selectedFriendInfo;
            // チュートリアル中の場合に パーティ画面に進まない。
            if (SequenceManager.IsTutorial())
            {
                TutorialManager.MapTapGUI();
                return;
            }
            // Setting FadeOut stops this function from acting again until the fade callback
            // changes the state.
            _subState = SubState.FadeOut;
            _panelHelperSelect.Dismiss();
            SequenceManager.StartTransition(TransitionType.FadeWait, () =>
            {
                _stateMachine.SetNextState(State.SelectParty);
            }, FaderType.Black);
            return;
        }
        else if (_onClickBack || SequenceManager.IsAndroidBack(false))
        {
            _subState = SubState.FadeOut;
            _panelHelperSelect.Dismiss();
            SequenceManager.StartTransition(TransitionType.FadeWait, () =>
            {
                _stateMachine.SetNextState(State.Exit);
            }, FaderType.Black);
            return;
        }
        else if (_onClickHelperDetail == true)
        {
            // The detail path starts the fade without dismissing the list panel; the SelectHelper
            // exit deactivates it when the state changes.
            _subState = SubState.FadeOut;
            SequenceManager.StartTransition(TransitionType.FadeWait, () =>
            {
                _stateMachine.SetNextState(State.Detail);
            }, FaderType.Black);
            return;
        }
    }

    //=================================================================================================================
    void ST_Detail_Enter()
    {
        ResetFlg();

        // The hero detail background is shown here and hidden again in ST_Detail_Exit.
        MapCommonInterface.ShowHeroDetailBG();

        // The exit handler destroys the panel, so it is normally null here and a new one is built
        // for the helper just chosen.
        if (_panelRevenantInfo == null)
        {
            PanelRevenantInfo prevInfo = WidgetUtil.Create<PanelRevenantInfo>("2D_WC/Prefab/Party/Panel_RevenantInfo", _initdesc._goNull);
            _panelRevenantInfo = prevInfo;

            //-----------------------------------------------------
            Camera camera = MapCommonInterface._cameraGUI;
            PanelRevenantInfo.InitDesc desc = new PanelRevenantInfo.InitDesc();
            desc._camera = camera;
            desc._partyManager = null;
            desc._onClickExitCB = RecvMsgExitRevenantInfo;
            prevInfo.InitRevenantInfo(desc);
            // Reads the hero from _selectedFriendInfo, which OnHelperDetail set just before this
            // state was entered.
            prevInfo.SetInfoByCardInfo(_selectedFriendInfo.hero);
        }
        SequenceManager.FinishTransition();
    }
    void ST_Detail_Exit()
    {
        MapCommonInterface.HideBG();

        // Details
        if (_panelRevenantInfo != null)
        {
            // Destroying the panel here means the next Detail visit builds a fresh one.
            WcUtil.SafeDestroyGameObject(ref _panelRevenantInfo);
        }
    }
    void ST_Detail()
    {
        // Leaves immediately, with no fade, to the helper list, or to Exit when helper selection
        // is skipped.
        if (_onClickBack || SequenceManager.IsAndroidBack(false))
        {
            if(_isNoHelper == true)
            {
                _stateMachine.SetNextStateImmediate(State.Exit);
            }
            else
            {
                _stateMachine.SetNextStateImmediate(State.SelectHelper);
            }
            return;
        }
    }
    void RecvMsgExitRevenantInfo()
    {
        // The info panel's close button uses the same back flag as the helper panel, so ST_Detail
        // handles both in one place.
        _onClickBack = true;
    }

    //=================================================================================================================
    // □パーティ選択
    #region State
    void ST_SelectParty_Enter()
    {
        ResetFlg();

        //------------------------------------------------------------------------
        daBattle battle = DataManager.battle;


        if (_panelPartySelect == null)
        {
            // The panel is borrowed from MapCommonInterface on first use and kept for later
            // visits.
            _panelPartySelect = MapCommonInterface._partySelect;
        }

        _panelPartySelect.SetActiveImpl(true);
        // The party index last stored in local save is shown as the initial choice.
        int partyNo = MapLocalSave.GetBattlePartyIndex();
        FriendInfo friend = battle.selectedHelper;

        switch (s_blackboard._btlMode)
        {
            case BattleMode.Quest:
                {
                    QuestProgressInfo progInfo = s_blackboard._selectedQuestDigest;
                    // The quest panel is refreshed only when the digest and both its parts are
                    // present; otherwise it keeps its earlier content.
                    if (progInfo != null && progInfo._qd != null && progInfo._qc != null)
                    {
                        _panelPartySelect.Refresh(partyNo, friend, progInfo._qd, progInfo._qc.stepNow, s_blackboard._chainStoryID);
                    }
                }
                break;
            case BattleMode.Raid:
                {
                    EventEnesetInfo ene = s_blackboard._selectedEventEneset;

                    // The raid score shown depends on the grow flag and the enemy set's growth
                    // coefficients, worked out by RaidUtil.CalcScore.
                    int score = RaidUtil.CalcScore(s_blackboard._isGrow, ene.score,
                        ene.grow_coef_hp, ene.grow_coef_atk);

                    _panelPartySelect.RefreshRaid(partyNo, friend, s_blackboard._selectedEventEneset, score, s_blackboard._raidID);
                    // The skip option depends on whether the enemy set allows a skip for this grow
                    // flag and on the player's skip points.
                    _panelPartySelect.RefreshRaidSkip(s_blackboard._selectedEventEneset.DidGetSkip(s_blackboard._isGrow), DataManager.user.player.skipPt);                   
                }
                break;
            case BattleMode.Subjugation:
                // Subjugation uses the same daily refresh as daily battles, passing its own
                // subjugation ID.
                _panelPartySelect.RefreshDaily(partyNo, friend, s_blackboard._selectedEventEneset, s_blackboard._subjuID);
                break;
            case BattleMode.DailyBattle:
                _panelPartySelect.RefreshDaily(partyNo, friend, s_blackboard._selectedEventEneset, s_blackboard._dailyBtlID);
                break;
            default:
                break;
        }
        _panelPartySelect.BringIn();
        SequenceManager.FinishTransition();
    }

    void ST_SelectParty_Exit()
    {
    }
    #endregion

    void ST_SelectParty()
    {
        // The panel is updated every frame, even during a fade, before the FadeOut check below.
        _panelPartySelect.UpdateOutside();
        
        if (_subState != SubState.Idle)
            return;

        if (_panelPartySelect.IsExit())
        {
            // Exit has priority over the other panel results checked below.
            _subState = SubState.FadeOut;
            // 外的から「サポシかパーティ編成から初期状態を選ぶ指示」があった場合、それは内部で解除する。
            s_defaultState = DefaultState.None;
            SequenceManager.StartTransition(TransitionType.FadeWait, () =>
            {
                _panelPartySelect.SetActiveImpl(false);
                if (_isNoHelper == true)
                {
                    // Without helper selection there is no list to go back to, so the flow ends
                    // immediately inside the fade callback.
                    _stateMachine.SetNextStateImmediate(State.Exit);
                }
                else
                {
                    _stateMachine.SetNextState(State.SelectHelper);
                }
            }, FaderType.Black);
            return;
        }

        
        else if (_panelPartySelect.IsPartyDecide())
        {
            // A pending relogin blocks the entry request and shows the warning instead.
            if (DataManager.accessor.isNeedRelogin())
            {
                _stateMachine.SetNextStateImmediate(State.WarningRelogin);
                return;
            }

            _selectedPartyIdx = _panelPartySelect.GetSelectedPartyIdx();
            // Clearing the default state means the next ProcEnter starts at helper selection
            // again.
            s_defaultState = DefaultState.None;
            switch (s_blackboard._btlMode)
            {
                case BattleMode.Quest:
                    _stateMachine.SetNextStateImmediate(State.HttpVariousQuest);
                    return;
                case BattleMode.Raid:
                    _stateMachine.SetNextStateImmediate(State.HttpRaidBattle);
                    return;
                case BattleMode.Subjugation:
                    _stateMachine.SetNextStateImmediate(State.HttpSubjugationBattle);
                    return;
                case BattleMode.DailyBattle:
                    _stateMachine.SetNextStateImmediate(State.HttpDailyBattle);
                    return;
                // Tutorialは使わないし、次の処理が実行できるリソースがないため、処理終了する。
                default:
                    _stateMachine.SetNextStateImmediate(State.Exit);
                    return;
            }
        }
        else if (_panelPartySelect.IsPartyConfig())
        {
            _selectedPartyIdx = _panelPartySelect.GetSelectedPartyIdx();

            // The chosen index is saved before leaving, and s_defaultState becomes Party so the
            // next ProcEnter returns straight to party selection.
            MapLocalSave.SetBattlePartyIndex(_selectedPartyIdx);

            s_defaultState = DefaultState.Party;
            _stateMachine.SetNextStateImmediate(State.PartyConfig);
            return;
        }
        else if (_panelPartySelect.IsSkipDecide())
        {
            // The skip path runs the same relogin check as a normal entry.
            if (DataManager.accessor.isNeedRelogin())
            {
                _stateMachine.SetNextStateImmediate(State.WarningRelogin);
                return;
            }

            _selectedPartyIdx = _panelPartySelect.GetSelectedPartyIdx();
            s_defaultState = DefaultState.None;
            switch (s_blackboard._btlMode)
            {
                // Only raids support skipping; any other mode ends the flow.
                case BattleMode.Raid:
                    _stateMachine.SetNextStateImmediate(State.HttpRaidSkip);
                    return;
                default:
                    _stateMachine.SetNextStateImmediate(State.Exit);
                    return;
            }
        }
    }


    private int GetHelperID()
    {
        daBattle battle = DataManager.battle;
        FriendInfo helper = battle.selectedHelper;

        // A missing helper becomes ID 0 in the entry request.
        int helperID = (helper != null) ? helper.uid : 0;
        return helperID;
    }
    private int GetPartyIdx()
    {
        // イベント周りはメモリに保存してあるパーティ番号を尊重する
        return _selectedPartyIdx;
    }

    // -----------------------------------------------------------------------
    void ST_HttpVariousQuest_Enter()
    {
        ResetFlg();

        QuestProgressInfo info = s_blackboard._selectedQuestDigest;
        // Any missing part of the quest data ends the flow without sending a request.
        if (info != null && info._qd != null && info._qc != null)
        {
            // The score sent comes from the quest digest, clamped for the current step, and is
            // stored on battle data only after the server accepts the entry.
            int score = info._qd.GetScoreWithClamp(info._qc.stepNow);
            int questId = info.quest_id;
            int chainStoryId  = s_blackboard._chainStoryID;

            int helperId = GetHelperID();
            int partyIdx = GetPartyIdx();
            // The entry request carries the quest ID, chain story ID, helper ID and party index;
            // the score stays in this closure.
            SendVariousQuest(questId, chainStoryId, helperId, partyIdx, score);
        }
        else
        {
            _stateMachine.SetNextState(State.Exit);            
        }
    }

    void SendVariousQuest(int questId, int chainStoryId, int helperId, int partyIdx, int score)
    {
        SequenceManager.ShowProgressIcon(true);
        DataManager.accessor.EntryQuest( (DP_RESULT result, string msg) =>
        {
            SequenceManager.ShowProgressIcon(false);
            if (this == null)
            {
                return; // なんらかの事故でエントリー後にシーケンスが死んだ場合ここで止める。
            }
            // Stored for every response, so the owner can read the last server result after the
            // flow ends.
            _httpResultCode = result;

            switch( result )
            {
                case DP_RESULT.OK:
                    {
                        // The board is cleared only on success, so a failure that returns to
                        // SelectParty still has the quest data for another try.
                        ClearPreBattleInfo();

                        DataManager.battle.score = score;

                        _stateMachine.SetNextStateImmediate(State.PartyDecide);
                    }
                    break;

                default:
                    {
                        // During the tutorial every failed entry throws instead of showing a
                        // window.
                        if (SequenceManager.IsTutorial() == true)
                            throw new System.Exception("ReturnToTitle");    // 強制リトライ

                        if (result == DP_RESULT.ERR_REFRESH_QUEST_DATA)
                        {
                            // A quest reset or a quest that has not arrived ends in Error; all
                            // other failures go back to SelectParty to choose again.
                            ShowErrorWindow(Message.Get(Message.Error.QuestReset), State.Error);
                            break;
                        }
                        if (result == DP_RESULT.ERR_QUEST_NOT_ARRIVAL)
                        {
                            ShowErrorWindow(Message.Get(Message.GameInfo.EventFinished), State.Error);
                            break;
                        }
                        string overlay = null;
                        // The numeric result code is placed into the generic failure message.
                        int errCode = (int)result;
                        if (result == DP_RESULT.ERR_REGULATION_INVALID_DECK)
                        {
                            overlay = GetInvalidRegulationMsg(msg, BattleMode.Quest);
                        }
                        else if (result == DP_RESULT.ERR_USER_NOT_ENOUGH_STAMINA)
                        {
                            overlay = "クエストに必要なＡＰが不足しています。\nもう一度選びなおしてください。";
                        }
                        else
                        {
                            overlay = string.Format("[D61900]ネットワークエラー[-]\nクエストのプレイに失敗しました。\nもう一度選びなおしてください。\n(Err:{0})", errCode);
                        }
                        ShowErrorWindow(overlay, State.SelectParty);
                        break;
                    }
            }
        }, questId, chainStoryId, helperId, partyIdx);
    }

    // -----------------------------------------------------------------------
    void ST_HttpRaidBattle_Enter()
    {
        ResetFlg();
        EventEnesetInfo eventEneset = s_blackboard._selectedEventEneset;
        if (eventEneset != null)
        {
            // The raid entry sends the raid ID, the enemy set's difficulty, the helper ID and the
            // party index.
            SendRaidEntry(s_blackboard._raidID, eventEneset.difficulty, GetHelperID(), GetPartyIdx());
        }
        else
        {
            _stateMachine.SetNextState(State.Exit);
        }
    }

    void SendRaidEntry(int raid_id, int difficulty, int helperID, int partyIdx)
    {
        // Raid, subjugation and daily battle entries all report to OnEventEntryDone, which
        // receives the battle mode from the accessor.
        DataManager.accessor.raidEntry(OnEventEntryDone, raid_id, difficulty, helperID, partyIdx);
    }

    // -----------------------------------------------------------------------
    void ST_HttpRaidSkip_Enter()
    {
        ResetFlg();
        EventEnesetInfo eventEneset = s_blackboard._selectedEventEneset;
        if (eventEneset != null)
        {
            // The skip request sends only the raid ID and difficulty; no helper or party index is
            // passed.
            SendRaidSkipEntry(s_blackboard._raidID, eventEneset.difficulty);
        }
        else
        {
            _stateMachine.SetNextState(State.Exit);
        }
    }

    void SendRaidSkipEntry(int raid_id, int difficulty)
    {
        DataManager.accessor.SkipRaidEntry((DP_RESULT result, daBattleEarning resData) =>
        {
            if (this == null)
            {
                return; // なんらかの事故でエントリー後にシーケンスが死んだ場合ここで止める。
            }
            _httpResultCode = result;
            switch (result)
            {
                // On success the sequence changes straight to the battle result, so no PartyDecide
                // state or board clearing happens on this path.
                case DP_RESULT.OK:
                    {
                        // サーバーで戦闘を行い、終了した後そのままリザルト画面のシーケンスに移行する。
                        SequenceManager.ChangeSequence("BattleResult");
                    }
                    break;
                default:
                    {
                        string errMessage = string.Empty;
                        if (DP_RESULT.ERR_RAID_SKIP_MIN_RANK == result) // ランクが低く、周回数を使用できない
                        {
                            errMessage = Message.Get(Message.GameInfo.RaidMinRank);
                        }
                        else if (DP_RESULT.ERR_RAID_SKIP_MIN_GROW == result)    // 成長フラグが立っていない、周回数を使用できない
                        {
                            errMessage = Message.Get(Message.GameInfo.RaidMinGrow);
                        }
                        else if (DP_RESULT.ERR_USER_ENOUGH_SKIP_PT == result)   // 回収ポイントが足りない
                        {
                            errMessage = Message.Get(Message.GameInfo.RaidNonSkipTicket);
                        }
                        else if (DP_RESULT.ERR_RAID_EVENT_FINISHED == result)
                        {
                            errMessage = Message.Get(Message.Error.RaidEntryFailRaidFinished);
                        }
                        else
                        {
                            errMessage = Message.Get(Message.Error.Unknown);
                        }
                        // Every failed skip, whatever the result code, ends in Error.
                        ShowErrorWindow(errMessage, State.Error);
                    }
                    break;
            }
        }, raid_id, difficulty, 1);
    }
    // -----------------------------------------------------------------------
    void OnEventEntryDone(DP_RESULT result, string msg, BattleMode mode)
    {
        // Same guard as the other server callbacks: a destroyed object stops here.
        if (this == null)
        {
            return; // なんらかの事故でエントリー後にシーケンスが死んだ場合ここで止める。
        }
        _httpResultCode = result;
        if (result == DP_RESULT.OK)
        {
            // The score is read from the board before ClearPreBattleInfo nulls the enemy set.
            EventEnesetInfo eventEneset = s_blackboard._selectedEventEneset;
            DataManager.battle.score = eventEneset.score;
            ClearPreBattleInfo();
            _stateMachine.SetNextStateImmediate(State.PartyDecide);
        }
        else if (result == DP_RESULT.ERR_RAID_EVENT_FINISHED)
        {
            ShowErrorWindow(Message.Get(Message.Error.RaidEntryFailRaidFinished), State.Error);
        }
        else if (result == DP_RESULT.ERR_SUBJU_EVENT_FINISHED)
        {
            string subjuName = null;
            SubjugationSetting old = DataManager.localMap._oldDispSubjuSetting; // 今から入るエントリーをもとに組み立てたlocalMap
            if (old != null)
            {
                subjuName = old.name;   // 今から入るエントリー情報
            }
            // With no stored setting or an empty name, the generic event-finished message is used
            // instead of the named one.
            ShowErrorWindow(GetErrorMsgForEventFinished(subjuName), State.Error);
        }
        else if (result == DP_RESULT.ERR_DAILY_BATTLE_EVENT_FINISHED)
        {
            string btlName = null;
            DailyBattleSetting old = DataManager.localMap._oldDispDailyBtlSetting;
            if (old != null)
            {
                btlName = old.name;
            }
            ShowErrorWindow(GetErrorMsgForEventFinished(btlName), State.Error);
        }
        else if (result == DP_RESULT.ERR_REGULATION_INVALID_DECK)
        {
            // The mode passed back by the accessor picks the word used in the regulation message.
            string overlay = GetInvalidRegulationMsg(msg, mode);
            ShowErrorWindow(overlay, State.SelectParty);
        }
        else
        {
            // Unknown failures go back to SelectParty so the player can try again.
            string overlay = Message.Get(Message.Error.Unknown);
            ShowErrorWindow(overlay, State.SelectParty);
        }
    }

    /// <summary>
    /// Raid has its own place word; Subjugation and DailyBattle share the default event word. A
    /// non-empty server message is added as the condition text, otherwise a generic
    /// check-your-entry message is returned.
    /// </summary>
    private string GetInvalidRegulationMsg(string serverMsg, BattleMode btlMode)
    {
        string place = null;
        switch (btlMode)
        {
            case BattleMode.Quest: place = "クエスト"; break;
            case BattleMode.Raid: place = "襲来"; break;
            default: place = "イベント"; break;
        }

        if( serverMsg.IsNullOrEmpty() == false )
        {
            return string.Format("この{0}では以下の条件を満たす" +
                "\nレブナントのみ使用可能です。" +
                "\n\n[ffff00]{1}[-]", place, serverMsg);
        }
        else
        {
            return string.Format("{0}に参加できないレブナントが" +
                "\n含まれています" +
                "\n参加条件を確認してください。", place);
        }
    }

    /// <summary>
    /// A non-empty event name is inserted into the localized format; otherwise the unnamed variant
    /// is returned.
    /// </summary>
    private string GetErrorMsgForEventFinished(string eventName)
    {
        if (eventName.IsNullOrEmpty() == false)
        {
            string format = Message.Get(Message.Error.EventEntryFailEventFinished);
            return string.Format(format, eventName);
        }
        else
        {
            return Message.Get(Message.Error.EventEntryFailUnknownEventFinished);
        }
    }

    // -----------------------------------------------------------------------
    void ST_HttpSubjugationBattle_Enter()
    {
        ResetFlg();
        EventEnesetInfo eventEneset = s_blackboard._selectedEventEneset;
        if (eventEneset != null)
        {
            SendSubjugationEntry(s_blackboard._subjuID, eventEneset.difficulty, GetHelperID(), GetPartyIdx());
        }
        else
        {
            // Missing enemy set data ends the flow without sending a request.
            _stateMachine.SetNextState(State.Exit);
        }
    }

    void SendSubjugationEntry(int subju_id, int difficulty, int helperID, int partyIdx)
    {
        DataManager.accessor.subjugationEntry(OnEventEntryDone, subju_id, difficulty, helperID, partyIdx);
    }
    // -----------------------------------------------------------------------
    void ST_HttpDailyBattle_Enter()
    {
        ResetFlg();
        EventEnesetInfo eventEneset = s_blackboard._selectedEventEneset;
        if (eventEneset != null)
        {
            // Daily battle entry sends the daily battle ID, difficulty, helper ID and party index,
            // and reports to OnEventEntryDone.
            SendDailyBattleEntry(s_blackboard._dailyBtlID, eventEneset.difficulty, GetHelperID(), GetPartyIdx());
        }
        else
        {
            _stateMachine.SetNextState(State.Exit);
        }
    }
    void SendDailyBattleEntry(int dailyBtlID, int difficulty, int helperID, int partyIdx)
    {
        DataManager.accessor.dailyBattleEntry(OnEventEntryDone, dailyBtlID, difficulty, helperID, partyIdx);
    }

    // -----------------------------------------------------------------------
    void ST_PartyDecide_Enter()
    {
        ResetFlg();

        // The decided party index is written to battle data and to local save, so the next party
        // selection opens on it.
        DataManager.battle.partyIdx = _selectedPartyIdx;
        MapLocalSave.SetBattlePartyIndex(_selectedPartyIdx);

        if (DataManager.battle.selectedHelper != null)  // ヘルパーなしが不正にここにくると落ちるため
            DataManager.battle.useHelper(DataManager.battle.selectedHelper.uid);
    }

    private void ST_WarningRelogin_Enter()
    {
        ResetFlg();
        // Whichever way the dialog closes, the relogin flag is raised and the machine moves to
        // Error, so the owner sees IsError together with _isNeedRelogin.
        InfoWindow.Show((bool flag) =>
        {
            _isNeedRelogin = true;
            _stateMachine.SetNextState(State.Error);
        }, PanelCommonDialog.TitleType.None, string.Empty, "日付が変わりました。\n一度、この画面を離れます。", Message.Get(Message.GameInfo.OK), string.Empty,
            true, true, PanelCommonDialog.WindowType.Type04, 0, 0, true, true);
    }

    // -----------------------------------------------------------------------
    void ST_Exit_Enter()
    {
        ResetFlg();

        // Hides the shared party panel if it was ever taken, then clears the board so a later
        // ProcEnter needs new input.
        if (_panelPartySelect != null)
        {
            _panelPartySelect.SetActiveImpl(false);
        }
        ClearPreBattleInfo();
    }

    
    //=================================================================================================================
    /// <summary>
    /// UI編集向け 他パートへ、フェードインの直後の受けわたし。
    /// シーケンス中では使用してはならない。他パートでは、サポシのリストを編集しているため。
    /// </summary>
    public bool IsEndFadeIn()
    {
        // True while in SelectHelper, whose enter handler ends the incoming fade.
        var st = State.SelectHelper;
        return _stateMachine.CurrentState == st;
    }
    //---------------------------------------------------------------------------------------
    /// <summary>
    /// UI編集向け 他パートへ、選択してもらうために本体を渡すのは避けたい
    /// シーケンス中では使用してはならない。
    /// </summary>
    public GameObject GetHelperListPanel()
    {
        // Returns null until the first SelectHelper entry has created the panel.
        if (_panelHelperSelect != null)
        {
            return _panelHelperSelect.GetHelperListPanel();
        }
        return null;
    }
}
