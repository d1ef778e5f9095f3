/*
 * Runs the past-era area map screen. CoInit loads the area's asset bundles and builds the
 * draggable background with landmark icons and the place shortcut list, then a state machine moves
 * the user from map browsing through auto-scroll, the quest list, quest detail, stamina validation
 * and helper/party selection before handing off to battle or other sequences. Static fields keep
 * the selected place, last state and drag position after this object is destroyed, so returning
 * from battle, party or reward sequences can restore the right view. After a battle, InitialEffect
 * plays result effects and picks the next state. Awake must run before Initialize, the host then
 * calls UpdateOutside each frame, and PreDestroy saves state and clears spawned children.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Component on the prefab that Create instantiates; the host map drives it through the
/// _BaseSeqSubMap overrides Initialize, IsNeedEffect, InitialEffect, UpdateOutside and PreDestroy.
/// </summary>
public class SeqPast : _BaseSeqSubMap
{
    //==============================================
    //  Enumeration
    //==============================================
    public enum State
    {
        /// <summary>
        /// Initial state passed to the state machine in Awake and registered with no handlers, so
        /// nothing runs until CoInit requests a real state (the Reward mode path requests none).
        /// </summary>
        None,
        LoadError,

        Idle,
        AutoScroll,

        QuestListBringIn,
        QuestList,
        QuestListDismiss,

        QuestDetail,
        QuestValidation,

        PreBattle,
        GotoLottery,

        GotoHome,
        GotoTimeDrive,
        GotoSearch,
        GotoAnotherPast,
        GotoOther,

        // デバッグ用.
        DebugEffectOpen,
        DebugEffectResultMain,
        DebugEffectResultFree,

        End,
    }

    /// <summary>
    /// Per-state progress flag: QuestListBringIn uses Idle then Wait, and QuestList and
    /// QuestValidation set FadeOut while a fade transition runs so their updates stop reading
    /// input. ResetFlg puts it back to Idle on each state entry.
    /// </summary>
    private enum SubState
    {
        Idle,
        FadeOut,
        Wait,
    }

    /// <summary>
    /// Row index into s_uiInfoArr, so the order of these values must match the row order of that
    /// table.
    /// </summary>
    private enum UIStateType
    {
        Idle,
        QuestList,
        PreBattle,
        EffectBtlResult,

        HideAll,
        ShowAll,
    }

    /// <summary>
    /// Column index into each UIInfo flag array. HeaderGuide is the seventh column, labelled Etc in
    /// the table, so a new value needs a matching column in every row.
    /// </summary>
    private enum UIType
    {
        BackBtn,
        PlaceScrollView,
        ShimatoraGuide,
        Title,
        BgBuilder,
        BgLandmarkCol,

        // Add if needed.
        HeaderGuide,
    }

    //==============================================
    //  Variables
    //==============================================
    //--------------------------------
    // Private
    //--------------------------------
    private const string kDefaultHelpMessage = "行き先を決めるのだ！";

    /// <summary>
    /// Fallback help texts returned by SelectHelpMessage when no quest message applies; the boss
    /// text is checked before the weapon text, and the default text comes last.
    /// </summary>
    private const string kWeaponQuestHelpMessage = "フリークエストに\n挑戦してみるのだ！";
    private const string kBossQuestHelpMessage = "BOSSに挑戦してみるのだ！";

    /// <summary>
    /// Resources path of the prefab loaded by Create; the prefab must carry a SeqPast component or
    /// Create returns null.
    /// </summary>
    private const string kResPath = "2D_WC/Prefab/Map/Past/Panel_PastMap";

    /// <summary>
    /// Inspector reference to the draggable background. MoveTo, MoveToLandmark, GetDragObjPos and
    /// CreateMap skip their work when it is null.
    /// </summary>
    [SerializeField]
    private PastDragBg _dragBg;
    [SerializeField]
    private GuideArrow _guideArrow;
    /// <summary>
    /// Used only as an interpolator: MoveToLandmark plays it from the current drag position to a
    /// target, and ST_AutoScroll or CoEffectOpen copy its value into _dragBg each frame.
    /// </summary>
    private TweenPosition _dummyMove;

    private MapPastBgBuilder _pastBgBuilder;

    /// <summary>
    /// Scene object found by name in Awake. It parents the quest list, quest detail and pre-battle
    /// panels, and PreDestroyImpl destroys all of its children.
    /// </summary>
    private GameObject _goCommonNull;

    /// <summary>
    /// Created on first use by CreateQuestList, then shown and hidden with SetActive;
    /// CoEffectBattleResult creates a fresh one to show the pre-battle list.
    /// </summary>
    private PanelPastQuestList _panelMapQuest;

    //--------------------------------
    // Group
    //--------------------------------
    private DispQuestInfoCache _diQuestInfoCache;
    /// <summary>
    /// Both caches are built in CoInit from the area info; the place cache takes the quest cache,
    /// so the quest cache is created first.
    /// </summary>
    private DispPastPlaceCache _diPlaceInfoCache;
    /// <summary>
    /// Each icon in this list is destroyed and the list cleared in PreDestroyImpl.
    /// </summary>
    private List<PastPlaceIcon> _landmarks;

    //--------------------------------
    // For Transition
    //--------------------------------
    private int[] helpMessageLot = { 50, 50 };

    /// <summary>
    /// The quest picked in the list. Set by the list callbacks or restored in CoInit for
    /// SelectParty mode, and read by QuestDetail, QuestValidation and PreBattle; QuestDetail and
    /// PreBattle dereference it without a null check.
    /// </summary>
    private DispQuestInfo _selectedDispQuestInfo;
    private int _effectOpenPlaceID;
    /// <summary>
    /// False while CoInit waits for asset bundles; IsReady returns it outside the tutorial.
    /// </summary>
    private bool _isReady;
    /// <summary>
    /// One-shot: when true, the next ST_QuestList_EnterImpl skips refreshing the list contents, and
    /// every entry clears it again. It is set after the bring-in slide, after leaving quest detail
    /// and after the lose effect, so the list that is already showing is kept.
    /// </summary>
    private bool _alreadyDoneRefreshQuestList;
    /// <summary>
    /// One-shot: when true, the next list entry scrolls to
    /// DataManager.localMap._pastOldSelectedIdx; every entry clears it.
    /// </summary>
    private bool _needFocusQuest;

    /// <summary>
    /// Tutorial progress flags read through IsStartClearBonus, IsEndClearBonus,
    /// IsEndOpenTreasureBox and IsEndOpenBossBattle; the main and boss result effects set them.
    /// </summary>
    private bool _flgTutorialStartClearBonus;
    private bool _flgTutorialEndClearBonus;
    /// <summary>
    /// Starts true and is false only while the main-quest treasure box plays, so
    /// IsEndOpenTreasureBox turns true once the clear bonus has started and the box has closed.
    /// </summary>
    private bool _flgTutorialEndTreasureBox = true;
    private bool _flgTutorialEndBossBattleOpen = false;

    //--------------------------------
    // For Flags
    //--------------------------------
    private int _tmpSelectedPlaceID;
    /// <summary>
    /// Set by UI callbacks and read by the next state update. Each state entry calls ResetFlg,
    /// which drops clicks made during a transition; _tmpSelectedPlaceID holds the clicked place
    /// until ST_Idle copies it into s_selectedPlaceID.
    /// </summary>
    private bool _onClickPlaceElem;
    private bool _onClickLandmark;
    private bool _onClickQuest;
    private bool _onClickBack;
    private bool _onClickDetail;
    private SubState _subState;

    //--------------------------------
    // State / Sub sequences
    //--------------------------------
    private StateMachine<State> _stateMachine;
    /// <summary>
    /// The detail sub-sequence is created on each QuestDetail entry and dropped on exit. The
    /// validation and pre-battle sub-sequences are components added on first use and then reused.
    /// </summary>
    private SeqSubMapQuestDetail _seqsubQuestDetail;
    private SeqSubMapQuestValidation _seqsubQuestValidation;
    private SeqSubMapSelectHelperAndParty _seqsubPreBattle;
    /// <summary>
    /// Taken from SeqMap._currentAreaID in CoInit; all quest, place and save lookups on this screen
    /// use it.
    /// </summary>
    private int _curAreaID;

    //--------------------------------
    // UI Interface Class
    //--------------------------------
    private class UIInfo
    {
        /// <summary>
        /// One flag per UIType value, indexed by its integer value.
        /// </summary>
        private bool[] _enableArr;

        public UIInfo(bool[] arr)
        {
            _enableArr = arr;
        }

        /// <summary>
        /// Indexes the flag array with the enum value, so each row must have as many entries as
        /// UIType has values.
        /// </summary>
        public bool GetEnable(UIType e)
        {
            return _enableArr[(int)e];
        }
    }
    /// <summary>
    /// Rows follow UIStateType order and columns follow UIType order. Example: the QuestList row
    /// has only BgBuilder set, so SetActiveUIs hides the back button and header guide, fades out
    /// the place list, guide and title, keeps the background active and turns off landmark taps.
    /// </summary>
    private static readonly UIInfo[] s_uiInfoArr =
    {
//	BackBtn, PlaceScrollView, ShimatoraGuide, Title, BgBuilder, BgLandmarkCol, Etc
        new UIInfo(new[] { true, true, true, true, true, true, true }),    // Idle.
        new UIInfo(new[] { false, false, false, false, true, false, false }),   // QuestList.
        new UIInfo(new[] { false, false, false, false, false, false, false }),  // PreBattle.
        new UIInfo(new[] { false, false, false, false, true, false, false }),  // EffectBtlResult.
        new UIInfo(new[] { false, false, false, false, false, false, false }),  // HideAll
        new UIInfo(new[] { true, true, true, true, true, false, true }),    // ShowAll
    };

    //--------------------------------
    // Static
    //--------------------------------
    private static int s_selectedPlaceID = 0;

    /// <summary>
    /// Static so they outlive this object. PreDestroyImpl saves the last state and drag position,
    /// CoInit reads the last state to restore the quest list, and CreateMap falls back to the saved
    /// drag position.
    /// </summary>
    private static Vector3 s_lastDragObjPos = Vector3.zero;
    private static State s_lastState = State.None;
    /// <summary>
    /// Set by CoEffectConfirmNextStory when the user accepts going to another area, for the next
    /// past map to read.
    /// </summary>
    private static int s_nextAreaID = 0;
    private static int s_nextPlaceID = 0;

    /// <summary>
    /// Write-only: lets outside code pick the place that CoInit and the result effects treat as
    /// selected.
    /// </summary>
    public static int CurrentPlaceID
    {
        set { s_selectedPlaceID = value; }
    }

    public static int NextAreaID
    {
        get { return s_nextAreaID; }
        set { s_nextAreaID = value; }
    }

    public static int NextPlaceID
    {
        get { return s_nextPlaceID; }
        set { s_nextPlaceID = value; }
    }

    //==============================================
    //  Create/Initialize/PreDestroy
    //==============================================
    public static SeqPast Create(GameObject goParent)
    {
        // NGUITools.AddChild parents the loaded prefab under goParent; the instance name is fixed
        // so other code can find it by name.
        GameObject goCreate = NGUITools.AddChild(goParent, Resources.Load(kResPath) as GameObject);
        goCreate.name = "Panel_PastMap";

        return goCreate.GetComponent<SeqPast>();
    }

    //--------------------------------
    // Common
    //--------------------------------
    public override Type _type { get { return _BaseSeqSubMap.Type.Past; } }

    /// <summary>
    /// Loading is asynchronous; the callback fires once CoInit has loaded assets and requested the
    /// starting state.
    /// </summary>
    public override void Initialize(Action callback)
    {
        StartCoroutine(CoInit(callback));
    }

    private IEnumerator CoInit(Action callback)
    {
        // Recording the area as the last TimeDrive selection happens before loading, so it is
        // stored even if loading never finishes.
        int areaID = SeqMap._currentAreaID;

        string bgmName = MapUtil.GetPastMapBGMName(areaID);
        if (false == string.IsNullOrEmpty(bgmName))
        {
            Sound.BGM.Play(bgmName, 0f);
        }

        DataManager.localMap.SetTimeDriveLastSelectedAreaID(areaID);

        _curAreaID = areaID;

        _isReady = false;

        daAreaInfo areaInfo = DataManager.map.getArea(areaID);
        _diQuestInfoCache = new DispQuestInfoCache(areaInfo);
        _diPlaceInfoCache = new DispPastPlaceCache(areaInfo, _diQuestInfoCache);

        // Requests the area's bundles and then polls the shared AssetBundleManager each frame;
        // CreateMap below needs the loaded assets.
        MapUtil.LoadRequestAssetbundlePastMap(areaID);

        AssetBundleManager abMgr = AssetBundleManager.Instance;
        while (false == abMgr.IsLoadFinish())
        {
            yield return null;
        }

        _isReady = true;

        //------------------------
        // Create static stage.
        //------------------------
        var mode = DataManager.localMap._pastMode;
        // Battle-result handling is needed only when returning from a won battle; for example
        // Battle mode after a loss gives false, so CreateMap leaves the boss pins visible.
        bool needBtlResult =
            (mode == LocalDataMap.PastMode.Battle)
            && (DataManager.quest._lastPlayedQuestResult == MapConstants.MapBattleResult.Win);
        CreateMap(_curAreaID, mode, needBtlResult);

        switch (mode)
        {
        case LocalDataMap.PastMode.None:
        case LocalDataMap.PastMode.HomeBanner:
        case LocalDataMap.PastMode.Mission:
        case LocalDataMap.PastMode.Search:
        case LocalDataMap.PastMode.TimeDrive:
        case LocalDataMap.PastMode.LotteryOpen:
            {
                _stateMachine.SetNextState(State.Idle);
                break;
            }

        case LocalDataMap.PastMode.MainMenu:
            {
                // Returning from the main menu reopens the list only if the screen was left from
                // the list or the detail view, using the state PreDestroyImpl saved.
                if (s_lastState == State.QuestList || s_lastState == State.QuestDetail)
                {
                    _stateMachine.SetNextState(State.QuestList);
                }
                else
                {
                    _stateMachine.SetNextState(State.Idle);
                }
                break;
            }

        case LocalDataMap.PastMode.SelectParty:
            {   //SeqPast → SeqBattleHelperListと遷移した場合
                int selectedIdx = DataManager.localMap._pastOldSelectedIdx;
                var diInfoList = _diQuestInfoCache.GetDiInfoList(s_selectedPlaceID);

                // An out-of-range saved index leaves _selectedDispQuestInfo unchanged, while
                // PreBattle entry still reads it.
                if ((0 <= selectedIdx) && (selectedIdx < diInfoList.Count))
                {
                    _selectedDispQuestInfo = diInfoList[selectedIdx];
                }

                _needFocusQuest = true;

                // The place list comes from s_selectedPlaceID, which keeps its value across the
                // party screen because it is static.
                _stateMachine.SetNextState(State.PreBattle);
                break;
            }

        case LocalDataMap.PastMode.Battle:
            {
                //SeqPast → SeqBattle → SeqPast（エフェクト無し）か、SeqPast → SeqReward → SeqPast（エフェクト有り）と遷移するケース.
                _needFocusQuest = true;
                // CoEffect may request a different state later, for example Idle after a main
                // quest reward, which replaces this one.
                _stateMachine.SetNextState(State.QuestList);
                break;
            }

        case LocalDataMap.PastMode.Reward:
            //SeqPast → SeqReward → SeqPast（エフェクト有り）から後継シーケンス(アイテム詳細など)に遷移して SeqPastに戻って来るケース.
            //リストアをしない事. リストアに入らないので状態はIdleとなる.
            break;

        default:
            {
                _stateMachine.SetNextState(State.Idle);
                break;
            }
        }

        // Called on every path, including Reward mode where no state is requested and the machine
        // stays in None.
        callback();
    }

    /// <summary>
    /// Result effects are needed only when the previous sequence is one of the five battle-related
    /// names and past mode is Battle. A loss on a quest whose stamina is 1 or less also returns
    /// false, so no retire prompt is shown for it.
    /// </summary>
    public override bool IsNeedEffect()
    {
        string lastSeqName = SequenceManager.GetLastSequenceName();
        if (lastSeqName != "Battle" &&
            lastSeqName != "BattleResult" &&
            lastSeqName != "Event" &&
            lastSeqName != "Reward" &&
            lastSeqName != "EffectMainQuestClear")
        {
            return false;
        }

        var pastMode = DataManager.localMap._pastMode;
        if (pastMode != LocalDataMap.PastMode.Battle)
        {
            return false;
        }

        daQuest quest = DataManager.quest;
        if (quest._lastPlayedQuestResult == MapConstants.MapBattleResult.Lose)
        {
            if (quest.lastPlayedQuest._qd.stamina <= 1)
            {
                return false;
            }
        }

        return true;
    }

    public override void InitialEffect(Action callback)
    {
        StartCoroutine(CoEffect(callback));
    }

    /// <summary>
    /// Picks the effect by the last battle result, then sets past mode back to None so a later
    /// rebuild of this screen takes the plain Idle path instead of replaying the result.
    /// </summary>
    private IEnumerator CoEffect(Action callback)
    {
        LocalDataMap localMap = DataManager.localMap;

        MapConstants.MapBattleResult result = DataManager.quest._lastPlayedQuestResult;

        switch (result)
        {
        case MapConstants.MapBattleResult.Win:
            {
                // Touch stays off for the whole win sequence; individual effects turn it on only
                // while they need input.
                MapCommonInterface.DisableTouch();

                var curDiQuestInfoList = _diQuestInfoCache.GetDiInfoList(s_selectedPlaceID);

                yield return StartCoroutine(CoEffectBattleResult(localMap._pastOldSelectedIdx, localMap._pastOldDiQuestInfoList, curDiQuestInfoList));

                MapCommonInterface.EnableTouch();
                break;
            }

        case MapConstants.MapBattleResult.Lose:
            {
                yield return StartCoroutine(CoEffectBattleLose());
                break;
            }

        case MapConstants.MapBattleResult.None:
        case MapConstants.MapBattleResult.Forcing:
        default:
            {
                break;
            }
        }

        localMap.SetPastMode(LocalDataMap.PastMode.None);

        callback();
    }

    /// <summary>
    /// In the tutorial, readiness means reaching Idle, not just finishing the load.
    /// </summary>
    public bool IsReady()
    {
        // チュートリアルの場合のみ：Idle状態(QuestList状態では無い)になるのを待つ.
        // こうしているのは、チュートリアル終盤でのエフェクト再生後に「起こせ」イベントを発するのをIdle状態に合わせたいから.
        if (SequenceManager.IsTutorial())
        {
            return (_stateMachine.CurrentState == State.Idle);
        }

        return _isReady;
    }

    /// <summary>
    /// Result effects finish by requesting Idle or QuestList (or a Goto state), so these two states
    /// mark the end of the effect phase.
    /// </summary>
    public bool IsEndEffect()
    {
        return (_stateMachine.CurrentState == State.Idle || _stateMachine.CurrentState == State.QuestList);
    }

    public bool IsGotoTimeDrive()
    {
        return (_stateMachine.CurrentState == State.GotoTimeDrive);
    }

    public bool IsGotoSearch()
    {
        return (_stateMachine.CurrentState == State.GotoSearch);
    }

    public bool IsGotoHome()
    {
        return (_stateMachine.CurrentState == State.GotoHome);
    }

    public bool IsGotoAnotherPast()
    {
        return (_stateMachine.CurrentState == State.GotoAnotherPast);
    }

    /// <summary>
    /// The target is the negated icon position, so the background moves until the icon sits at the
    /// origin; an icon at (200, -50, 0) gives a target of (-200, 50, 0). Returns false without
    /// moving if the icon or _dragBg is missing.
    /// </summary>
    private bool MoveToLandmark(int placeID, bool immidiate)
    {
        PastPlaceIcon icon = GetLandmarkIcon(placeID);
        if (null == icon)
        {
            return false;
        }

        Vector3 pos = icon._oriNullWorldPos;
        Vector3 dstWPos = -pos;

        if (null == _dragBg)
        {
            return false;
        }

        if (immidiate)
        {
            _dragBg.SetTargetWorldPos(dstWPos);
        }
        else
        {
            // The tween starts from the current drag position, and tweenFactor is reset to 0 so
            // the completion checks in ST_AutoScroll and CoEffectOpen start fresh.
            _dummyMove.from = _dragBg.GetDragTarget().position;
            _dummyMove.to = dstWPos;
            _dummyMove.tweenFactor = 0.0f;
            _dummyMove.PlayForward();
        }

        return true;
    }

    private void MoveTo(Vector3 worldPos)
    {
        if (null != _dragBg)
        {
            _dragBg.SetTargetWorldPos(worldPos);
        }
    }

    /// <summary>
    /// Returns the origin when there is no drag background or target, which PreDestroyImpl then
    /// saves as the last position.
    /// </summary>
    private Vector3 GetDragObjPos()
    {
        if ((null != _dragBg) && (null != _dragBg.GetDragTarget()))
        {
            return _dragBg.GetDragTarget().position;
        }

        return Vector3.zero;
    }

    private void FadeInShortcutScrollView()
    {
        if (null != PastCommonInterface._selectPlaceScrollView)
        {
            PastCommonInterface._selectPlaceScrollView.FadeIn();
        }
    }

    private void FadeOutShortcutScrollView()
    {
        if (null != PastCommonInterface._selectPlaceScrollView)
        {
            PastCommonInterface._selectPlaceScrollView.FadeOut();
        }
    }

    /// <summary>
    /// Reports done when there is no scroll view, so waiting loops such as the one in CoEffectOpen
    /// cannot hang on it.
    /// </summary>
    private bool IsDoneFadeShortcutScrollView()
    {
        if (null != PastCommonInterface._selectPlaceScrollView)
        {
            return PastCommonInterface._selectPlaceScrollView.IsDone();
        }

        return true;
    }

    /// <summary>
    /// Applies one row of s_uiInfoArr. The place list, guide and title fade in or out instead of
    /// switching instantly, while the back button, header guide, background and landmark collision
    /// switch at once.
    /// </summary>
    private void SetActiveUIs(UIStateType e)
    {
        UIInfo info = s_uiInfoArr[(int)e];
        WidgetUtil.SafeSetActive(PastCommonInterface._goBack, info.GetEnable(UIType.BackBtn));
        PastCommonInterface.EnablePanelHeaderGuide(info.GetEnable(UIType.HeaderGuide));

        if (info.GetEnable(UIType.PlaceScrollView))
        {
            FadeInShortcutScrollView();
        }
        else
        {
            FadeOutShortcutScrollView();
        }

        if (null != PastCommonInterface._shimatoraGuide)
        {
            if (info.GetEnable(UIType.ShimatoraGuide))
            {
                PastCommonInterface._shimatoraGuide.Fadein();
            }
            else
            {
                PastCommonInterface._shimatoraGuide.Fadeout();
            }
        }

        if (null != _pastBgBuilder)
        {
            if (info.GetEnable(UIType.Title))
            {
                _pastBgBuilder.PlayTitleFadeIn();
            }
            else
            {
                _pastBgBuilder.PlayTitleFadeOut();
            }
            _pastBgBuilder.SetActiveImpl(info.GetEnable(UIType.BgBuilder));
            _pastBgBuilder.EnableLandmarkCollision(info.GetEnable(UIType.BgLandmarkCol));
        }
    }

    /// <summary>
    /// The state machine must exist before Initialize runs, because CoInit requests states on it.
    /// The OnChangeSequnce handler added here is removed in OnDestroy.
    /// </summary>
    private void Awake()
    {
        _pastBgBuilder = GetComponent<MapPastBgBuilder>();
        _dummyMove = WidgetUtil.FindChildByPath<TweenPosition>(cachedTransform, "dummyMove");
        _landmarks = new List<PastPlaceIcon>();

        //-----------------------------------------------------------------------
        _goCommonNull = GameObject.Find("Null_QuestDigest");

        //-----------------------------------------------------------------------
        _stateMachine = new StateMachine<State>(State.None, "SeqPast");
        // Only these states have handlers. GotoHome, GotoTimeDrive, GotoAnotherPast and GotoOther
        // are set only as markers that outside code polls through the IsGoto* queries.
        _stateMachine.Add(State.None, null, null, null);
        _stateMachine.Add(State.Idle, ST_Idle_Enter, ST_Idle, ST_Idle_Exit);
        _stateMachine.Add(State.AutoScroll, ST_AutoScroll_Enter, ST_AutoScroll, ST_AutoScroll_Exit);
        _stateMachine.Add(State.QuestListBringIn, ST_QuestListBringIn_Enter, ST_QuestListBringIn, null);
        _stateMachine.Add(State.QuestList, ST_QuestList_Enter, ST_QuestList, ST_QuestList_Exit);
        _stateMachine.Add(State.QuestListDismiss, ST_QuestListDismiss_Enter, ST_QuestListDismiss, null);
        _stateMachine.Add(State.QuestDetail, ST_QuestDetail_Enter, ST_QuestDetail, ST_QuestDetail_Exit);
        _stateMachine.Add(State.QuestValidation, ST_QuestValidation_Enter, ST_QuestValidation, null);
        _stateMachine.Add(State.PreBattle, ST_PreBattle_Enter, ST_PreBattle, ST_PreBattle_Exit);
        _stateMachine.Add(State.GotoLottery, null, null, null);
        _stateMachine.Add(State.GotoSearch, ST_GotoSearch_Enter, null, null);
        _stateMachine.Add(State.End, null, null, null);

        //-----------------------------------------------------------------------
        SequenceManager._onChangeSequence += OnChangeSequnce;
    }

    /// <summary>
    /// Clearing SeqMap._currentPlaceID makes CreateMap skip its resume-at-current-place branch the
    /// next time the map is built.
    /// </summary>
    private void OnDestroy()
    {
        SequenceManager._onChangeSequence -= OnChangeSequnce;

        SeqMap._currentPlaceID = 0;
    }

    //--------------------------------
    // Update
    //--------------------------------
    public override void UpdateOutside()
    {
        // Driven by the host each frame; states run only through this call.
        _stateMachine.Update();
    }

    //--------------------------------
    // Flag
    //--------------------------------
    private void ResetFlg()
    {
        // -1 marks no pending place click; ST_Idle copies this value only after a click sets it.
        _tmpSelectedPlaceID = -1;
        _onClickPlaceElem = false;
        _onClickLandmark = false;
        _onClickQuest = false;
        _onClickBack = false;
        _onClickDetail = false;
        _subState = SubState.Idle;
    }

    //--------------------------------
    private void OnChangeSequnce(string nextScene, string lastScene)
    {
        // A sequence change runs the same teardown as PreDestroy, so state is saved even when the
        // host switches sequences directly.
        PreDestroyImpl();
    }

    public override void PreDestroy()
    {
        PreDestroyImpl();
    }

    private void PreDestroyImpl()
    {
        // State and drag position are saved before anything is destroyed, because CoInit and
        // CreateMap rebuild the view from them.
        s_lastState = _stateMachine.CurrentState;
        s_lastDragObjPos = GetDragObjPos();

        if (null != _landmarks)
        {
            foreach (var item in _landmarks)
            {
                if (null != item)
                {
                    item.DestroyIcon();
                }
            }

            _landmarks.Clear();
        }

        if (null != _goCommonNull)
        {
            var tr = _goCommonNull.transform;
            int child_count = tr.childCount;
            // Unity's Destroy takes effect at the end of the frame, so childCount and GetChild
            // indices stay valid during this loop.
            for (int i = 0; i < child_count; i++)
            {
                var child = tr.GetChild(i);
                Destroy(child.gameObject);
            }
        }

        // Also ends any running result-effect or dialog-waiting coroutine on this component.
        StopAllCoroutines();
    }

    /// <summary>
    /// Resets the drag background, fills the place shortcut list, sets up the guide arrows, builds
    /// the background and landmarks, sets up dragging, and finally chooses where the view starts.
    /// </summary>
    private void CreateMap(int areaID, LocalDataMap.PastMode mode, bool bNeedBtlResult)
    {
        //----------------------------------------------------
        if (null != _dragBg)
        {
            _dragBg.ResetTargetPos();
        }

        //----------------------------------------------------
        var scrollView = PastCommonInterface._selectPlaceScrollView;
        var initDesc = new PastSelectPlaceScrollView.InitDesc();
        initDesc._onClickElem = OnClickPlaceElem;

        scrollView.Init(initDesc);
        // Bounds are invalidated after Refresh so the scroll view and the arrow parameters below
        // use the new content size.
        scrollView.Refresh(_diPlaceInfoCache.GetSelectInfoList());

        var uiScrollView = scrollView.GetComponent<UIScrollView>();
        uiScrollView.InvalidateBounds();

        {
            Transform l = _guideArrow.TransArrowL;
            Transform r = _guideArrow.TransArrowR;
            var arrowParam = new ArrowParameter();
            arrowParam.SetParamVer(uiScrollView, 88, l.localPosition, r.localPosition);
            _guideArrow.SetParam(arrowParam);
            _guideArrow.UpdateArrow();
        }
        

        //----------------------------------------------------
        var initBgDesc = new MapPastBgBuilder.InitDesc();
        {
            daAreaInfo areaInfo = DataManager.map.getArea(areaID);
            initBgDesc._areaID = areaInfo.areaId;
            initBgDesc._onClickLandmark = OnClickLandmark;
            // Landmarks are built from the place cache, so CoInit must create the caches before
            // this runs.
            initBgDesc._diInfoList = _diPlaceInfoCache.GetLandmarkInfoList();
        }

        _pastBgBuilder.CreatePastmap(initBgDesc);

        // 演出直前ならボスボタンが光っている最中なので監視してフラグスワップする.
        if (bNeedBtlResult)
        {
            int selectedPlaceID = s_selectedPlaceID;
            List<DispQuestInfo> oldDiInfoList = DataManager.localMap._pastOldDiQuestInfoList;
            List<DispQuestInfo> curDiInfoList = _diQuestInfoCache.GetDiInfoList(selectedPlaceID);

            // Same old-versus-current check that CoEffectBattleResultMain uses later, so the pin
            // hidden here is the one that effect reveals.
            if (IsNeedEffectAppearBossBtl(selectedPlaceID, oldDiInfoList, curDiInfoList))
            {
                _pastBgBuilder.HideBossBtlPinAndCircle(selectedPlaceID);
            }
        }

        _pastBgBuilder.PlayTitleAnim();

        //----------------------------------------------------
        if (null != _dragBg)
        {
            Camera camera = MapCommonInterface._cameraGUI;
            var initDesc2 = new _BaseDragBg.InitDesc();
            initDesc2._camera = camera;
            initDesc2._trDragTarget = _dragBg.transform.GetChild(0);
            UIPanel selectPlaceScrollViewPanel = PastCommonInterface._selectPlaceScrollView.GetComponent<UIPanel>();
            Vector3[] corners = selectPlaceScrollViewPanel.worldCorners;
            // Dragging is set up with the viewport position of the shortcut panel's first world
            // corner, and it fades the shortcut list out while a drag is in progress.
            initDesc2._scrollCriteria = camera.WorldToViewportPoint(corners[0]);
            initDesc2._onDragStart = FadeOutShortcutScrollView;
            initDesc2._onDragEnd = FadeInShortcutScrollView;
            _dragBg.Init(initDesc2);
        }

        //----------------------------------------------------
        MoveTo(Vector3.zero);

        // View placement order: after a main battle that moved the main quest to another place,
        // the selected place; in the listed modes or the tutorial, the current place if open, then
        // this area's main quest place, then the last played place; otherwise the saved drag
        // position.
        if ((mode == LocalDataMap.PastMode.Battle) && IsNeedMoveToNextPlace())
        {
            MoveToLandmark(s_selectedPlaceID, true);
            return;
        }

        if (mode == LocalDataMap.PastMode.TimeDrive || mode == LocalDataMap.PastMode.HomeBanner
            || mode == LocalDataMap.PastMode.Search || mode == LocalDataMap.PastMode.Mission
            || mode == LocalDataMap.PastMode.None || SequenceManager.IsTutorial())
        {
            //　途中で離脱した場合、現在選択しているエリア・プレイスの中心へ移動
            if (SeqMap._currentPlaceID != 0 && DataManager.map.IsOpenPlace(_curAreaID, SeqMap._currentPlaceID))
            {
                MoveToLandmark(SeqMap._currentPlaceID, true);
                return;
            }

            // 現在のメインクエストがある場合はそのプレイスを中心にする
            int mainAreaID = 0;
            int placeID = 0;
            bool bExist = DataManager.quest.GetMainQuestAreaAndPlaceID(ref mainAreaID, ref placeID);
            if (bExist)
            {
                if (mainAreaID == _curAreaID)
                {
                    MoveToLandmark(placeID, true);
                    return;
                }
            }

            if (MapLocalSave.DoExistLastPlayedPlaceID(_curAreaID))
            {
                placeID = MapLocalSave.GetLastPlayedPlaceID(_curAreaID);
                MoveToLandmark(placeID, true);
                return;
            }

            // This does not return, so execution reaches the last line and the saved
            // s_lastDragObjPos is the position applied.
            MoveTo(Vector3.zero);
        }

        MoveTo(s_lastDragObjPos);
    }

    //==============================================
    //  Main
    //==============================================
    //--------------------------------
    // Idle
    //--------------------------------
    private void ST_Idle_Enter()
    {
        // Clears clicks left over from earlier states; the header visibility and the Idle UI row
        // are set here, and the screen transition is finished.
        ResetFlg();
        MapCommonInterface.VisibleUI(true, true, false);

        SetActiveUIs(UIStateType.Idle);
        _dragBg.EnableDrag(true);

        // Dragging is switched on and then off again in the tutorial, so the map cannot be
        // scrolled there.
        if (SequenceManager.IsTutorial())
        {
            _dragBg.EnableDrag(false);
        }

        SequenceManager.FinishTransition();
    }

    private void ST_Idle_Exit()
    {
        _dragBg.EnableDrag(false);
    }

    private void ST_Idle()
    {
        _guideArrow.UpdateArrow();
        _dragBg.UpdateOutside();

        // Input priority: home button, then back button or Android back (to TimeDrive), then a
        // shortcut-list place (auto-scroll first), then a landmark tap (straight to the list).
        if (MapCommonInterface.DidClickedGoHome())
        {
            _stateMachine.SetNextStateImmediate(State.GotoHome);
        }
        else if (_onClickBack || SequenceManager.IsAndroidBack(false))
        {
            TutorialManager.MapTapGUI();

            _stateMachine.SetNextStateImmediate(State.GotoTimeDrive);
        }
        else if (_onClickPlaceElem)
        {
            s_selectedPlaceID = _tmpSelectedPlaceID;
            _stateMachine.SetNextStateImmediate(State.AutoScroll);
        }
        else if (_onClickLandmark)
        {
            s_selectedPlaceID = _tmpSelectedPlaceID;
            TutorialManager.MapTapGUI();
            _stateMachine.SetNextStateImmediate(State.QuestListBringIn);
        }
    }

    //--------------------------------
    // AutoScroll
    //--------------------------------
    private void ST_AutoScroll_Enter()
    {
        ResetFlg();
        // Touch stays off while the view scrolls; the exit handler turns it back on whichever way
        // the state ends.
        MapCommonInterface.DisableTouch();

        MoveToLandmark(s_selectedPlaceID, false);
    }

    private void ST_AutoScroll_Exit()
    {
        MapCommonInterface.EnableTouch();
    }

    private void ST_AutoScroll()
    {
        _dragBg.SetTargetWorldPos(_dummyMove.value);

        // Either check ends the scroll, so a tween that stops without factor 1 does not keep the
        // state waiting.
        if (_dummyMove.tweenFactor >= 1.0f)
        {
            _stateMachine.SetNextStateImmediate(State.QuestListBringIn);
        }
        else if (false == _dummyMove.enabled)
        {
            _stateMachine.SetNextStateImmediate(State.QuestListBringIn);
        }
    }

    //--------------------------------
    // QuestListBringIn
    //--------------------------------
    private void ST_QuestList_EnterImpl()
    {
        // Shared by QuestListBringIn, QuestList and CoEffectBattleLose. It creates or reactivates
        // the panel, refreshes it unless the one-shot flag says the contents are current, then
        // optionally scrolls to the saved index.
        ResetFlg();

        if (null == _panelMapQuest)
        {
            _panelMapQuest = CreateQuestList();
        }
        else
        {
            _panelMapQuest.cachedGameObject.SetActive(true);
        }

        MapCommonInterface.ProcEnter(MapCommonInterface.ProcState.PastQuestList);

        SetActiveUIs(UIStateType.QuestList);

        if (_alreadyDoneRefreshQuestList == false)
        {
            int selectedPlaceID = s_selectedPlaceID;
            List<DispQuestInfo> diInfoList = _diQuestInfoCache.GetDiInfoList(selectedPlaceID);
            daPlaceInfo mstPlaceInfo = DataManager.map.FindPlaceInfo(_curAreaID, selectedPlaceID);
            _panelMapQuest.Refresh(diInfoList, mstPlaceInfo);
        }

        _alreadyDoneRefreshQuestList = false;

        // 選択インデックス合わせ.
        if (_needFocusQuest)
        {
            // Focus uses the index saved in local map data, not _selectedDispQuestInfo;
            // RestrictWithinBounds then pulls the scroll view back inside its content.
            MapScrollViewAuxilary auxCtr = WidgetUtil.GetComponentWarn<MapScrollViewAuxilary>(_panelMapQuest.GetScrollView());
            if (null != auxCtr)
            {
                int selectedIdx = DataManager.localMap._pastOldSelectedIdx;
                auxCtr.FocusQuest(selectedIdx);

                UIScrollView scview = _panelMapQuest.GetScrollView()._scrollView;
                scview.RestrictWithinBounds(true);
            }
        }

        _needFocusQuest = false;

        //----------------------------------------
        SequenceManager.FinishTransition();
    }

    private PanelPastQuestList CreateQuestList()
    {
        // The panel is parented under _goCommonNull, so PreDestroyImpl destroys it with the other
        // children.
        PanelPastQuestList panel = PanelPastQuestList.Create(_goCommonNull);

        //--------------------------------
        if (!panel.cachedGameObject.activeSelf)
        {
            panel.cachedGameObject.SetActive(true);
        }

        //--------------------------------
        var initDesc = new PanelPastQuestList.InitDesc();
        initDesc._onClickElem = (DispQuestInfo qd) =>
        {
            _onClickQuest = true;
            _selectedDispQuestInfo = qd;

            // クエスト選択情報を記録
            List<DispQuestInfo> di_info_list = _diQuestInfoCache.GetDiInfoList(s_selectedPlaceID);
            // FindIndex uses reference equality here, so the stored index is -1 when the clicked
            // object is not in the cached list for the selected place.
            int idx = di_info_list.FindIndex(p => { return p == qd; });    // ★クリックされたオブジェクトと同じインスタンスを指しているかチェック★このやり方が無難なはず。
            DataManager.localMap.SetPastSelectedQuestIdx(idx);
        };

        initDesc._onClickDetail = (DispQuestInfo qd) =>
        {
            _onClickDetail = true;
            _selectedDispQuestInfo = qd;
        };

        initDesc._onClickExit = () =>
        {
            _onClickBack = true;
        };

        panel.Init(initDesc);

        return panel;
    }

    private void ST_QuestListBringIn_Enter()
    {
        ST_QuestList_EnterImpl();
        // Buttons stay off while the panel slides in; ST_QuestList_Enter turns them back on.
        _panelMapQuest.GetScrollView().EnableButtonAll(false);

        // Resets the slide tween so BringIn starts from the hidden position even if the panel was
        // shown before.
        _panelMapQuest.ResetTween();
    }

    /// <summary>
    /// The first update starts the slide and later updates wait for it. The refresh-skip flag is
    /// set before moving on, because QuestList entry would otherwise refresh the list that was just
    /// filled.
    /// </summary>
    private void ST_QuestListBringIn()
    {
        if (_subState == SubState.Idle)
        {
            _panelMapQuest.BringIn();
            _subState = SubState.Wait;
        }
        else
        {
            if (_panelMapQuest.IsEndBringIn())
            {
                _alreadyDoneRefreshQuestList = true;
                _stateMachine.SetNextStateImmediate(State.QuestList);
            }
        }
    }

    //--------------------------------
    // QuestList
    //--------------------------------
    private void ST_QuestList_Enter()
    {
        ST_QuestList_EnterImpl();

        if (null != _panelMapQuest)
        {
            _panelMapQuest.EnableBtnAll(true);
        }
    }

    private void ST_QuestList_Exit()
    {
        if (null != _panelMapQuest)
        {
            _panelMapQuest.EnableBtnAll(false);
        }
    }

    private void ST_QuestList()
    {
        // Input is ignored while a fade to PreBattle runs; the fade callback changes state.
        if (_subState != SubState.Idle)
        {
            return;
        }

        if (MapCommonInterface.DidClickedGoHome())
        {
            _stateMachine.SetNextStateImmediate(State.GotoHome);
        }
        else if (_onClickBack || SequenceManager.IsAndroidBack(false))
        {
            _stateMachine.SetNextStateImmediate(State.QuestListDismiss);
        }
        else if (_onClickDetail)
        {
            _stateMachine.SetNextStateImmediate(State.QuestDetail);
        }
        else if (_onClickQuest)
        {
            // In the tutorial the stamina check is skipped; the fade to PreBattle starts only when
            // TutorialManager reports that a helper is needed.
            if (SequenceManager.IsTutorial())
            {
                TutorialManager.MapTapGUI();

                SetSelectedPastMapInfo();

                if (TutorialManager.IsNeedHelper())
                {
                    _subState = SubState.FadeOut;
                    SequenceManager.StartTransition(
                        TransitionType.FadeWait,
                        () =>
                        {
                            _panelMapQuest.cachedGameObject.SetActive(false);
                            _stateMachine.SetNextStateImmediate(State.PreBattle);
                        },
                        FaderType.Black);
                }
            }
            else
            {
                // With no selected quest the stamina cost is 0; a quest the player cannot afford
                // goes to validation instead of the party screen.
                int stamina = (null != _selectedDispQuestInfo) ? _selectedDispQuestInfo._stamina : 0;
                bool bCanPlay = MapUtil.CanPlayQuest(stamina);
                if (bCanPlay)
                {
                    _needFocusQuest = true;
                    _subState = SubState.FadeOut;
                    SequenceManager.StartTransition(
                        TransitionType.FadeWait,
                        () =>
                        {
                            // The list is hidden inside the fade callback so it disappears while
                            // the screen is black.
                            _panelMapQuest.cachedGameObject.SetActive(false);
                            _stateMachine.SetNextStateImmediate(State.PreBattle);
                        },
                        FaderType.Black);
                }
                else
                {
                    _stateMachine.SetNextStateImmediate(State.QuestValidation);
                }
            }
        }
    }

    //--------------------------------
    // QuestListDismiss
    //--------------------------------
    private void ST_QuestListDismiss_Enter()
    {
        // Dismiss starts a slide-out; the panel is deactivated only after IsEndDismiss, then the
        // state returns to Idle.
        ResetFlg();
        _panelMapQuest.Dismiss();
    }

    private void ST_QuestListDismiss()
    {
        if (_panelMapQuest.IsEndDismiss())
        {
            _panelMapQuest.cachedGameObject.SetActive(false);
            _stateMachine.SetNextStateImmediate(State.Idle);
        }
    }

    //--------------------------------
    // QuestDetail
    //--------------------------------
    private void ST_QuestDetail_Enter()
    {
        ResetFlg();

        // Looks up digest and current progress by the selected quest's ID; the callbacks below let
        // the detail view hide or restore this screen's UI and request other sequences.
        int questID = _selectedDispQuestInfo._questID;
        QuestDigest digest = DataManager.quest.findDigest(questID);
        QuestCurrent current = DataManager.quest.findCurrent(questID);

        var initDesc = new SeqSubMapQuestDetail.InitDesc();
        initDesc._goParent = _goCommonNull;
        initDesc._visibleUICallback = (bFlg) =>
        {
            // Showing the detail view's own UI maps to the QuestList row, and hiding it maps to
            // HideAll.
            UIStateType e = (bFlg) ? UIStateType.QuestList : UIStateType.HideAll;
            SetActiveUIs(e);
            MapCommonInterface.VisibleUI(bFlg, bFlg, false);
        };

        initDesc._reqChangeSeqCallback = ChangeSequence;

        _seqsubQuestDetail = new SeqSubMapQuestDetail(initDesc);
        _seqsubQuestDetail.RefreshAndBringin(digest, current);
    }

    private void ST_QuestDetail_Exit()
    {
        _seqsubQuestDetail = null;

        // Set on exit so that returning to QuestList keeps the list and its scroll position as
        // they were.
        _alreadyDoneRefreshQuestList = true;
    }

    private void ST_QuestDetail()
    {
        _seqsubQuestDetail.UpdateOutside();

        // A request for another scene takes priority over the home button, and both take priority
        // over a normal close.
        if (_seqsubQuestDetail.DidRequestOtherScene())
        {
            _stateMachine.SetNextStateImmediate(State.GotoOther);
        }
        else if (MapCommonInterface.DidClickedGoHome())
        {
            _stateMachine.SetNextStateImmediate(State.GotoHome);
        }
        else if (_seqsubQuestDetail.IsDone())
        {
            _stateMachine.SetNextStateImmediate(State.QuestList);
        }
    }

    //--------------------------------
    // QuestValidation
    //--------------------------------
    private void ST_QuestValidation_Enter()
    {
        ResetFlg();

        if (null == _seqsubQuestValidation)
        {
            // Added once and reused; ProcEnter re-arms it with the selected quest's stamina each
            // time.
            _seqsubQuestValidation = cachedGameObject.AddComponent<SeqSubMapQuestValidation>();
        }

        int needStamina = (null != _selectedDispQuestInfo) ? _selectedDispQuestInfo._stamina : 0;
        _seqsubQuestValidation.ProcEnter(needStamina, ChangeSequence, ChangeSequence);
    }

    private void ST_QuestValidation()
    {
        if (_subState != SubState.Idle)
        {
            return;
        }

        // The sub-sequence is not updated once a fade has started, so its end result is handled
        // only once.
        _seqsubQuestValidation.UpdateOutside();

        if (_seqsubQuestValidation.DidRequestOtherScene())
        {
            _stateMachine.SetNextStateImmediate(State.GotoOther);
        }
        else if (_seqsubQuestValidation.IsCancel())
        {
            _stateMachine.SetNextStateImmediate(State.QuestList);
        }
        else if (_seqsubQuestValidation.IsEnd())
        {
            _subState = SubState.FadeOut;
            SequenceManager.StartTransition(
                TransitionType.FadeWait,
                () =>
                {
                    _panelMapQuest.cachedGameObject.SetActive(false);
                    _stateMachine.SetNextStateImmediate(State.PreBattle);
                },
                FaderType.Black);
        }
    }

    //--------------------------------
    // PreBattle
    //--------------------------------
    private void ST_PreBattle_Enter()
    {
        ResetFlg();

        // The helper/party component is added and initialised only once; later entries only
        // refresh the quest and call ProcEnter.
        if (null == _seqsubPreBattle)
        {
            var initDesc = new SeqSubMapSelectHelperAndParty.InitDesc();
            initDesc._goNull = _goCommonNull;
            //----------------------------------------
            _seqsubPreBattle = cachedGameObject.AddComponent<SeqSubMapSelectHelperAndParty>();
            _seqsubPreBattle.Init(initDesc);
        }

        //----------------------------------------
        SetActiveUIs(UIStateType.PreBattle);

        int questID = _selectedDispQuestInfo._questID;
        QuestProgressInfo digest = DataManager.quest.getDigestProgress(questID);
        // Passes the selected quest's progress to the helper/party selection with index 0.
        SeqSubMapSelectHelperAndParty.SetSelectedQuestDigest(digest, 0);

        // A negative difficulty level means the quest has none.
        bool bHasDifficulty = _selectedDispQuestInfo._difficultyLevel >= 0;
        _seqsubPreBattle.ProcEnter(bHasDifficulty);
    }

    private void ST_PreBattle_Exit()
    {
        _seqsubPreBattle.ProcExit();
    }

    private void ST_PreBattle()
    {
        _seqsubPreBattle.UpdateOutside();

        LocalDataMap localMap = DataManager.localMap;

        // Priority: an error goes home, exit returns to the list, a decided party starts the
        // battle, and party config opens the Party sequence.
        if (_seqsubPreBattle.IsError())
        {
            _stateMachine.SetNextStateImmediate(State.GotoHome);
        }
        else if (_seqsubPreBattle.IsExit())
        {
            _stateMachine.SetNextStateImmediate(State.QuestList);
        }
        else if (_seqsubPreBattle.IsPartyDecide())
        {
            // Saves the place so CreateMap can centre on it the next time the area opens.
            MapLocalSave.SetlastPlayedPlaceID(_curAreaID, s_selectedPlaceID);

            if(_selectedDispQuestInfo._type == DispQuestInfo.Type.Main){
                DataManager.map.CopyPlaceList();  //configに進んだ時点で開始時格納してたplacelistに更新.完了後はResetPlaceList()でstartに戻す.
                string startYear = DataManager.quest.GetMainQuestYear();
                if(!MWStringExtensions.IsNullOrEmpty(startYear)){
                    MapLocalSave.SetlastPlayedYear(_curAreaID, startYear);
                    MapLocalSave.Save();
                }
            }
            
            // Stores the list and index in local map data; CoInit and CoEffect read them back
            // after the battle.
            SetSelectedPastMapInfo();
            
            // End is set before the sequence change so no other state reacts during the
            // transition.
            _stateMachine.SetNextStateImmediate(State.End);
            ChangeSequenceToBattleOrEvent();
        }
        else if (_seqsubPreBattle.IsPartyConfig())
        {
            // SelectParty mode makes CoInit restore the PreBattle state and the selected quest
            // when the Party sequence returns here.
            localMap.SetPastMode(LocalDataMap.PastMode.SelectParty);
            SeqParty._mode = SeqParty.Mode.Party;
            _stateMachine.SetNextStateImmediate(State.End);
            ChangeSequence("Party", TransitionType.FadeWait);
        }
    }

    //--------------------------------
    // GotoSearch
    //--------------------------------
    private void ST_GotoSearch_Enter()
    {
        ResetFlg();
        // Marks the search screen as entered from the past map.
        DataManager.localMap.SetSearchMode(LocalDataMap.SearchMode.Past);
    }

    //==============================================
    //  Helper
    //==============================================
    private void SetSelectedPastMapInfo()
    {
        // Reference lookup; the index is -1 when the selected quest is not in this place's list.
        List<DispQuestInfo> diInfoList = _diQuestInfoCache.GetDiInfoList(s_selectedPlaceID);
        int selectedIdx = diInfoList.FindIndex(p => { return p == _selectedDispQuestInfo; });

        LocalDataMap localMap = DataManager.localMap;
        localMap.SetPastModeAndPreBattleInfo(diInfoList, selectedIdx);
    }

    //==============================================
    //  Event
    //==============================================
    public void OnClickBack()
    {
        // Only sets a flag; the current state's update decides what back means (TimeDrive from
        // Idle, dismiss from the list).
        Sound.SE.PlaySE("SE_CANCEL");
        _onClickBack = true;
    }

    private void OnClickLandmark(int placeID)
    {
        // Landmark and shortcut-list clicks only record the place; ST_Idle reads them, and other
        // states ignore them until ResetFlg clears them.
        _tmpSelectedPlaceID = placeID;
        _onClickLandmark = true;
    }

    private void OnClickPlaceElem(DispPastPlaceSelectInfo info)
    {
        _tmpSelectedPlaceID = info._placeID;
        _onClickPlaceElem = true;
    }

    /// <summary>
    /// Returns the static selection, which keeps its value after the screen is rebuilt.
    /// </summary>
    public int GetSelectedLandmark()
    {
        return s_selectedPlaceID;
    }

    //
    // Public methods.
    //
    public PastPlaceIcon GetLandmarkIcon(int placeID)
    {
        return (_pastBgBuilder.GetLandmarkIcon(placeID));
    }

    public MapQuestListElem GetQuestListItem(int index)
    {
        if (null != _panelMapQuest)
        {
            return _panelMapQuest.GetQuestListItem(index);
        }
        return null;
    }

    public GameObject GetQuestListExitObject()
    {
        if (null != _panelMapQuest)
        {
            return _panelMapQuest.GetExitObject();
        }
        return null;
    }

    public GameObject GetHelperListPanel()
    {
        if (null != _seqsubPreBattle)
        {
            return _seqsubPreBattle.GetHelperListPanel();
        }
        return null;
    }

    /// <summary>
    /// True only while QuestList is current and the active panel's bring-in has finished.
    /// </summary>
    public bool IsEndQuestListFadeIn()
    {
        if (_stateMachine.CurrentState == State.QuestList
            && null != _panelMapQuest
            && _panelMapQuest.cachedGameObject.activeSelf
            && _panelMapQuest.IsEndBringIn())
        {
            return true;
        }

        return false;
    }

    public bool IsEndHelperListFadeIn()
    {
        if (null != _seqsubPreBattle)
        {
            return _seqsubPreBattle.IsEndFadeIn();
        }

        return false;
    }

    public bool IsStartClearBonus()
    {
        return _flgTutorialStartClearBonus;
    }

    public bool IsEndClearBonus()
    {
        return _flgTutorialEndClearBonus;
    }

    /// <summary>
    /// Needs both the start flag and the box-closed flag, so it stays false before any clear bonus.
    /// </summary>
    public bool IsEndOpenTreasureBox()
    {
        return (_flgTutorialStartClearBonus && _flgTutorialEndTreasureBox);
    }

    public bool IsEndOpenBossBattle()
    {
        return _flgTutorialEndBossBattleOpen;
    }

    //==============================================
    //  UTILITIES
    //==============================================
    public string SelectHelpMessage()
    {
        // When the main quest is in this area, messages whose val equals the first main quest's ID
        // are gathered and their weights summed from helpMessageLot, indexed by message type, so
        // types must be 0 or 1.
        var questMster = DataManager.quest;
        if (questMster.questMessageList != null)
        {
            if (questMster.DoExistMainQuest() && questMster.GetMainQuestAreaID() == _curAreaID)
            {
                List<QuestMessageList> MessageList = new List<QuestMessageList>();
                int lotMax = 0;
                for (int i = 0; i < questMster.questMessageList.Length; i++)
                {
                    if (questMster.questMessageList[i].val == questMster._mainQuestList[0].id)
                    {
                        MessageList.Add(questMster.questMessageList[i]);
                        lotMax += helpMessageLot[(int)questMster.questMessageList[i].type];
                    }
                }

                if (MessageList.Count == 1)
                {
                    return MessageList[0].message;
                }
                else if (MessageList.Count > 1)
                {
                    // Returns the first message at which the running weight reaches lotMax. With
                    // two messages weighted 50 each, lotMax is 100; the first gives 50 and the
                    // second reaches 100, so the second is returned.
                    int num = 0;
                    foreach (var message in MessageList)
                    {
                        num += helpMessageLot[(int)message.type];
                        if (num >= lotMax)
                        {

                            return message.message;
                        }
                    }
                }

            }

            // If no main-quest message is chosen, the first Gacha-type message is used; with no
            // message list at all, only the free-quest checks below decide.
            int count = questMster.questMessageList.Length;
            for (int i = 0; i < count; i++)
            {
                if (questMster.questMessageList[i].type == QuestMessageList.Type.Gacha)
                {
                    return questMster.questMessageList[i].message;
                }
            }
        }

        bool existBoss =
            ExistFreeQuest(QuestDigest.FreeQuestType.BossBattle, _curAreaID);
        if (existBoss)
        {
            return kBossQuestHelpMessage;
        }

        bool existWeapon =
            ExistFreeQuest(QuestDigest.FreeQuestType.WeaponBattle, _curAreaID);
        if (existWeapon)
        {
            return kWeaponQuestHelpMessage;
        }

        return kDefaultHelpMessage;
    }

    /// <summary>
    /// True if any free quest in the other-quest list has the given free type and belongs to the
    /// area; the first match ends the scan.
    /// </summary>
    private bool ExistFreeQuest(QuestDigest.FreeQuestType type, int areaID)
    {
        List<QuestCurrent> otherQuest = DataManager.quest._otherQuestList;
        daQuest dq = DataManager.quest;
        foreach (var oq in otherQuest)
        {
            if (oq.type != QuestType.Free) continue;
            QuestDigest d = dq.findDigest(oq.id);
            if (d.GetFreeQuestType() != type) continue;
            if (d.area_id != areaID) continue;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Shows the list as it is, then runs the retire or AP-recovery prompt with the lost quest's
    /// stamina before requesting QuestList without another refresh.
    /// </summary>
    private IEnumerator CoEffectBattleLose()
    {
        ST_QuestList_EnterImpl();

        QuestProgressInfo qpi = DataManager.quest.lastPlayedQuest;
        int stamina = qpi._qd.stamina;
        yield return StartCoroutine(MapUtil.CoConfirmBattleRetireCureAP(stamina));

        _needFocusQuest = false;
        _alreadyDoneRefreshQuestList = true;
        _stateMachine.SetNextState(State.QuestList);
    }

    /// <summary>
    /// Resets the tutorial flags, then shows the pre-battle list and plays the effect for the
    /// quest's type. On an early exit no state is requested here, so the QuestList that CoInit
    /// requested for Battle mode remains.
    /// </summary>
    private IEnumerator CoEffectBattleResult(int oldSelectedIdx, List<DispQuestInfo> oldDiInfoList, List<DispQuestInfo> curDiInfoList)
    {
        _flgTutorialEndClearBonus = false;
        _flgTutorialStartClearBonus = false;
        _flgTutorialEndTreasureBox = true;

        //--------------------------------
        MapCommonInterface.ProcEnter(MapCommonInterface.ProcState.PastQuestList);
        SetActiveUIs(UIStateType.EffectBtlResult);

        //--------------------------------
        // 特殊対応：演出の最初だけ「成功か前のターンの表示」にしてるから、最初だけは更新する.
        if ((oldSelectedIdx < 0) || !(oldSelectedIdx < oldDiInfoList.Count))
        {
            yield break;
        }
        DispQuestInfo selectedOldDiInfo = oldDiInfoList[oldSelectedIdx];
        int selectedIdx = oldDiInfoList.FindIndex(p => { return p == selectedOldDiInfo; });    // ★クリックされたオブジェクトと同じインスタンスを指しているかチェック★このやり方が無難なはず。
        if (selectedOldDiInfo == null) yield break;

        int placeID = s_selectedPlaceID;
        daPlaceInfo mstPlaceInfo = DataManager.map.FindPlaceInfo(_curAreaID, placeID);
        if (null != oldDiInfoList && null != mstPlaceInfo)
        {
            _panelMapQuest = CreateQuestList();
            // The new panel is filled with the old list so the effects start from the pre-battle
            // display and then update it.
            _panelMapQuest.Refresh(oldDiInfoList, mstPlaceInfo);

            MapScrollViewAuxilary auxCtr = WidgetUtil.GetComponentWarn<MapScrollViewAuxilary>(_panelMapQuest.GetScrollView());
            if (null != auxCtr)
            {
                auxCtr.FocusQuest(selectedIdx);
            }
        }

        // List buttons stay off for the whole result sequence.
        _panelMapQuest.EnableBtnAll(false);

        var diQuestType = selectedOldDiInfo._type;
        if (diQuestType == DispQuestInfo.Type.Main)
        {
            yield return StartCoroutine(CoEffectBattleResultMain(selectedOldDiInfo, selectedIdx, oldDiInfoList, curDiInfoList));
        }
        else if (diQuestType == DispQuestInfo.Type.Boss)
        {
            yield return StartCoroutine(CoEffectBattleResultBoss(selectedOldDiInfo, selectedIdx, oldDiInfoList, curDiInfoList));
        }
        else if (diQuestType == DispQuestInfo.Type.Free)
        {
            yield return StartCoroutine(CoEffectBattleResultFree(selectedOldDiInfo, selectedIdx, oldDiInfoList, curDiInfoList));
        }
    }

    private IEnumerator CoEffectBattleResultMain(DispQuestInfo oldDiQuestInfo, int selectedIdx, List<DispQuestInfo> oldDiInfoList, List<DispQuestInfo> curDiInfoList)
    {
        yield return StartCoroutine(CoEffectMainStep(selectedIdx, oldDiInfoList));

        // 欠片を手に入れたかチェック
        int fragmentID = 0;
        if (IsNeedConfirmRaid(out fragmentID))
        {
            MapCommonInterface.EnableTouch();
            yield return StartCoroutine(CoConfirmRaid(fragmentID));
            MapCommonInterface.DisableTouch();
        }

        // Remaining chapters return to the list. For example, CurrentChapter 1 with total 3 gives
        // 2 < 3, so the method ends here; CurrentChapter 2 gives 3 < 3, false, so the completion
        // effects follow.
        if ((oldDiQuestInfo.CurrentChapter() + 1) < oldDiQuestInfo._chapterTotal)
        {
            _stateMachine.SetNextState(State.QuestList);
            yield break;
        }

        //--------------------------------
        // クエストクリア報酬の演出.
        ItemDetail complatedReward = DataManager.quest._lastCompletedReward;
        if (null != complatedReward)
        {
            // The list slides out before the treasure box, and touch is turned on so the box and
            // item panels can be tapped.
            yield return StartCoroutine(CoEffectSlideoutQuestList());

            MapCommonInterface.EnableTouch();

            _flgTutorialStartClearBonus = true;
            _flgTutorialEndTreasureBox = false;
            yield return StartCoroutine(CoEffectTreasureOpen(complatedReward));
            _flgTutorialEndTreasureBox = true;

            if (null != complatedReward)
            {
                yield return StartCoroutine(CoEffectItemGet(complatedReward, PanelGetItem.MsgType.Main, false));
            }

            _flgTutorialEndClearBonus = true;
        }

        //--------------------------------
        // ボスバトル出現の演出.
        if (IsNeedEffectAppearBossBtl(s_selectedPlaceID, oldDiInfoList, curDiInfoList))
        {
            if (_pastBgBuilder != null)
            {
                yield return _pastBgBuilder.CoEfAppearBossBtl(s_selectedPlaceID);
            }

            _flgTutorialEndBossBattleOpen = true;
        }

        //--------------------------------
        // マップアイコン出現のコルーチン
        if (IsNeedMoveToNextPlace())
        {
            MapCommonInterface.DisableTouch();
            daQuest quest = DataManager.quest;
            if (quest.DoExistMainQuest())
            {
                int placeId = quest.GetMainQuestPlaceID();
                bool isNeedNewPlaceEffect = IsNeedNewPlaceEffect(quest.GetMainQuestAreaID(), placeId);
                yield return StartCoroutine(CoEffectOpen(placeId, isNeedNewPlaceEffect));
            }
            MapCommonInterface.EnableTouch();
        }

        if (IsNeedConfirmOpenGacha())
        {
            //メインクエストをクリアしたらガチャが開くかも！
            int qid = DataManager.quest.lastPlayedQuest.quest_id;
            List<GachaSimpleInfo> list = DataManager.lottery.gacha_simple_info;
            // Finds the lottery entry whose condition is the cleared quest; a missing entry makes
            // CoConfirmOpenGacha return at once.
            GachaSimpleInfo gachaInfo =
                list.Find(p => (null != p) && null != p.condition && p.condition.id == qid);
            yield return StartCoroutine(CoConfirmOpenGacha(gachaInfo));
        }
        if (IsNeedReviewPopup(DataManager.quest.lastPlayedQuest.quest_id))
        {
            yield return StartCoroutine(CoReviewPopup());
        }

        //--------------------------------
        if (IsNeedConfirmNextStory() && !SequenceManager.IsTutorial())
        {
            yield return StartCoroutine(CoEffectConfirmNextStory());
        }
        else
        {
            _stateMachine.SetNextState(State.Idle);
            yield break;
        }
    }

    /// <summary>
    /// Plays the step effect on the selected row, waits for it, then raises that row's shown
    /// progress; with no panel or scroll view it does nothing.
    /// </summary>
    private IEnumerator CoEffectMainStep(int selectedIdx, List<DispQuestInfo> list)
    {
        if (_panelMapQuest == null)
        {
            yield break;
        }

        var questScrollView = _panelMapQuest.GetScrollView();
        if (questScrollView == null)
        {
            yield break;
        }

        questScrollView.PlayEffectStepStory(selectedIdx);
        while (false == questScrollView.IsDoneEffectStepStory(selectedIdx))
        {
            yield return null;
        }

        questScrollView.DestroyEffectStepStory();
        questScrollView.IncrementMainProgress(selectedIdx);
    }

    private IEnumerator CoEffectSlideoutQuestList()
    {
        // Clears focus so the next list entry does not jump back to the old index.
        _needFocusQuest = false;

        if (null != _panelMapQuest)
        {
            _panelMapQuest.Dismiss();
            while (false == _panelMapQuest.IsEndDismiss())
            {
                yield return null;
            }

            _panelMapQuest.cachedGameObject.SetActive(false);
        }
    }

    private IEnumerator CoEffectTreasureOpen(ItemDetail complatedReward)
    {
        // Created under this object at depth 50 and destroyed once its animation reports the end.
        ItemTreasureBox treasurebox = ItemTreasureBox.Create(cachedGameObject);
        treasurebox.SetDepth(50);
        treasurebox.Initialize(complatedReward, true, true, false);

        while (false == treasurebox.IsAnimationEnd())
        {
            yield return null;
        }

        WcUtil.SafeDestroyGameObject<ItemTreasureBox>(ref treasurebox);
    }

    private IEnumerator CoEffectItemGet(ItemDetail complatedReward, PanelGetItem.MsgType msgType, bool isMessage = false)
    {
        // Like the treasure box, the panel is created at depth 50, played, awaited and destroyed.
        PanelGetItem getItem = PanelGetItem.Create(cachedGameObject);
        getItem.SetDepth(50);
        getItem.Refresh(complatedReward, msgType, isMessage);
        getItem.PlayEffect();

        while (false == getItem.IsEffectEnd())
        {
            yield return null;
        }

        WcUtil.SafeDestroyGameObject<PanelGetItem>(ref getItem);
    }

    /// <summary>
    /// True only when the current list has an open boss quest and the old list had none. For
    /// example, a boss that was closed before and is open now gives true; a boss open in both lists
    /// gives false. A null list gives false.
    /// </summary>
    private bool IsNeedEffectAppearBossBtl(int placeID, List<DispQuestInfo> oldDiQuestInfoList, List<DispQuestInfo> curDiQuestInfoList)
    {
        if ((null == oldDiQuestInfoList)
            || (null == curDiQuestInfoList))
        {
            return false;
        }

        //--------------------------------
        bool bv = curDiQuestInfoList.Any(p => (null != p) && (p._type == DispQuestInfo.Type.Boss) && (p._isOpen));
        bv &= (false == oldDiQuestInfoList.Any(p => ((null != p) && (p._type == DispQuestInfo.Type.Boss) && (p._isOpen))));

        return bv;
    }

    /// <summary>
    /// True only after a main quest when the current main quest is in this area but at a different
    /// place than the selected one.
    /// </summary>
    private bool IsNeedMoveToNextPlace()
    {
        QuestProgressInfo questProgressInfo = DataManager.quest.lastPlayedQuest;
        if (null == questProgressInfo)
        {
            return false;
        }
        QuestDigest qd = questProgressInfo._qd;
        if (qd.type != QuestType.Main)
        {
            return false;
        }
        daQuest quest = DataManager.quest;
        if (!quest.DoExistMainQuest())
        {
            return false;
        }
        if (quest.GetMainQuestAreaID() != _curAreaID)
        {
            return false;
        }
        if (quest.GetMainQuestPlaceID() != s_selectedPlaceID)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// True when the last played quest was a main quest and some lottery entry's condition ID
    /// equals it.
    /// </summary>
    private bool IsNeedConfirmOpenGacha()
    {
        daQuest quest = DataManager.quest;
        QuestProgressInfo questProgressInfo = quest.lastPlayedQuest;
        if (null == questProgressInfo)
        {
            return false;
        }
        QuestDigest qd = questProgressInfo._qd;
        if (qd.type != QuestType.Main)
        {
            return false;
        }
        List<GachaSimpleInfo> list = DataManager.lottery.gacha_simple_info;
        bool bCheck = list.Exists(p => (null != p) && null != p.condition && p.condition.id == qd.quest_id);
        return bCheck;
    }

    private IEnumerator CoConfirmOpenGacha(GachaSimpleInfo gachaInfo)
    {
        if (null == gachaInfo)
        {
            yield break;
        }

        // The yes choice starts the lottery transition and leaves bDone false; only the no choice
        // ends the wait loop.
        string msg = gachaInfo.name + "が開放されました。\nガチャへ行きますか？";

        //--------------------------------
        bool bDone = false;
        InfoWindow.Show(
            (bool sel) =>
            {
                if (true == sel)
                {
                    _stateMachine.SetNextStateImmediate(State.GotoLottery);

                    LocalDataMap localMap = DataManager.localMap;
                    localMap.SetPastMode(LocalDataMap.PastMode.LotteryOpen);

                    //--------------------------------
                    LotteryGlobalParam.SetTransitionParam(LotteryGlobalParam.TransitionType.PastMap, GachaInfo.LotteryType.Era, gachaInfo.gacha_id);
                    ChangeSequence("Lottery", TransitionType.FadeWait);
                }
                else
                {
                    bDone = true;
                }
            },
            PanelCommonDialog.TitleType.None, null, msg,
            "はい", "いいえ", true, true, PanelCommonDialog.WindowType.Type04, 0, 0, true, true
        );

        //--------------------------------
        while (false == bDone)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Reports the first fragment item among the battle's treasure, skipping null entries;
    /// fragmentID stays 0 when there is none.
    /// </summary>
    private bool IsNeedConfirmRaid(out int fragmentID)
    {
        fragmentID = 0;

        daBattleEarning earning = DataManager.battle.earning;
        if (null == earning)
        {
            return false;
        }

        ItemDetail[] treasure = earning.treasure;
        if (null == treasure)
        {
            return false;
        }

        foreach (ItemDetail td in treasure)
        {
            if (null == td)
            {
                continue;
            }

            if (td.type == TreasureKind.fragment_item)
            {
                fragmentID = td.id;
                return true;
            }
        }

        return false;
    }

    private IEnumerator CoConfirmRaid(int fragmentID)
    {
        PanelFirstDescTexture panelFirstDesc = PanelFirstDescTexture.Create();
        // D5 pads the ID to five digits: fragment 42 gives "past_raid_00042".
        string texName = string.Format("past_raid_{0:D5}", fragmentID);

        //--------------------------------
        bool bDone = false;
        panelFirstDesc.Show(
            (bool sel) =>
            {
                Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
                bDone = true;
            },
            texName
            );

        while (false == bDone)
        {
            yield return null;
        }
    }

    /// <summary>
    /// True only for the one quest ID QID_END, when the review guide setting is on and the player
    /// has not yet read it.
    /// </summary>
    private bool IsNeedReviewPopup(int clearedQID)
    {
        // 最終ボスクリア時にレビュー誘導を行う.
        const int QID_END = 10013801;
        if (clearedQID != QID_END)
        {
            return false;
        }

        if (!DataManager.gameinfo.settings.review_guide)
        {
            return false;
        }

        if (DataManager.user.player.CheckClientFlag(USER_FLAGS.READ_REVIEW_QUESTEND))
        {
            return false;
        }

        return true;
    }

    private IEnumerator CoReviewPopup()
    {
        bool windowClose = false;
        FirstDesc.ShowFirstDesc(
            () => { windowClose = true; }, eFirstDescID.REVIEW_SENGOKU_QUEST, null, true
        );

        while (!windowClose)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Unlike IsNeedMoveToNextPlace, a main quest in another area also returns true here; the same
    /// place in the same area returns false.
    /// </summary>
    private bool IsNeedConfirmNextStory()
    {
        daQuest quest = DataManager.quest;
        QuestProgressInfo questProgressInfo = quest.lastPlayedQuest;
        if (null == questProgressInfo)
        {
            return false;
        }
        QuestDigest qd = questProgressInfo._qd;
        if (qd.type != QuestType.Main)
        {
            return false;
        }
        if (!quest.DoExistMainQuest())
        {
            return false;
        }
        if (quest.GetMainQuestAreaID() != _curAreaID)
        {
            return true;
        }
        if (quest.GetMainQuestPlaceID() != s_selectedPlaceID)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// True only when the place is missing from the pre-battle place list for that area; a null or
    /// empty list gives false, so nothing is treated as new.
    /// </summary>
    private bool IsNeedNewPlaceEffect(int areaId, int placeId)
    {
        var place_list = DataManager.map._placeListBeforeBattle;
        if (null == place_list || 1 > place_list.Count) {
            return false;
        }
        for (int i = 0; i < place_list.Count; i++) {
            if (place_list[i].area_id != areaId) continue;
            for (int j = 0; j < place_list[i].place_id.Length; j++)
            {
                if (place_list[i].place_id[j] == placeId) return false;
            }
        }
        return true;
    }
    private IEnumerator CoEffectConfirmNextStory()
    {
        int areaID = 0;
        int placeID = 0;
        bool bExist = DataManager.quest.GetMainQuestAreaAndPlaceID(ref areaID, ref placeID);
        daAreaInfo mstAreaInfo = DataManager.map.getArea(areaID);
        daPlaceInfo mstPlaceInfo = DataManager.map.FindPlaceInfo(areaID, placeID);

        bool bDone = false;
        string message = null;
        // A main quest in another area asks to move. Area ID 1 goes to GotoSearch; any other area
        // stores NextAreaID and NextPlaceID and goes to GotoAnotherPast. Declining returns to
        // Idle.
        if (areaID != _curAreaID)
        {
            message = string.Format(Message.Get(Message.GameInfo.MainStoryOpen), mstAreaInfo.name, mstPlaceInfo.name);
            InfoWindow.Show(
                (bool sel) =>
                {
                    if (true == sel)
                    {
                        if (areaID == 1)
                        {
                            _stateMachine.SetNextState(State.GotoSearch);
                        }
                        else
                        {
                            NextAreaID = areaID;
                            NextPlaceID = placeID;
                            _stateMachine.SetNextState(State.GotoAnotherPast);
                        }
                    }
                    else
                    {
                        _stateMachine.SetNextState(State.Idle);
                    }
                    bDone = true;
                },
                PanelCommonDialog.TitleType.None, null, message,
                "はい", "いいえ", true, true, PanelCommonDialog.WindowType.Type04, 0, 0, true, true
            );
        }
        else
        {
            // Same area: an OK-only notice, and any answer returns to Idle.
            message = string.Format("{0}の{1}に\n新しいクエストが発生しました。", mstAreaInfo.name, mstPlaceInfo.name);
            InfoWindow.Show(
                (bool sel) =>
                {
                    _stateMachine.SetNextState(State.Idle);
                    bDone = true;
                },
                PanelCommonDialog.TitleType.None, null, message,
                "OK", null, true, true, PanelCommonDialog.WindowType.Type04, 0, 0, true, true
            );
        }

        while (false == bDone)
        {
            yield return null;
        }
    }

    private IEnumerator CoEffectBattleResultBoss(DispQuestInfo oldDiQuestInfo, int selectedIdx, List<DispQuestInfo> oldDiInfoList, List<DispQuestInfo> curDiInfoList)
    {
        // Matches the current entry by quest ID, since the old and new lists hold different
        // instances.
        DispQuestInfo curDiQuestInfo = curDiInfoList.Find(p => ((null != p) && (p._questID == oldDiQuestInfo._questID)));

        // クエストクリア報酬の演出.
        ItemDetail complatedReward = DataManager.quest._lastCompletedReward;
        if (null != complatedReward)
        {
            MapCommonInterface.EnableTouch();

            _flgTutorialStartClearBonus = true;
            yield return StartCoroutine(CoEffectTreasureOpen(complatedReward));
            yield return StartCoroutine(CoEffectItemGet(complatedReward, PanelGetItem.MsgType.FreeOrBoss, false));

            MapCommonInterface.DisableTouch();
        }

        //--------------------------------
        if (curDiQuestInfo._fragmentTotal > oldDiQuestInfo._fragmentTotal)
        {
            int gain = curDiQuestInfo._fragmentTotal - oldDiQuestInfo._fragmentTotal;
            int dummyOwn = oldDiQuestInfo._ownFragmentTotal + gain;
            int dummyMax = oldDiQuestInfo._needFragmentTotal;
            yield return StartCoroutine(CoEffectBossFragmentUP(selectedIdx, dummyOwn, dummyMax));
        }

        //--------------------------------
        if (null != DataManager.battle.earning &&
            null != DataManager.battle.earning.fragment_items &&
            DataManager.battle.earning.fragment_items.Length >= 1)
        {
            yield return StartCoroutine(CoEffectSlideoutQuestList());
            yield return StartCoroutine(CoEffectMergeFragments(DataManager.battle.earning.fragment_items));

            _flgTutorialEndClearBonus = true;

            _stateMachine.SetNextState(State.Idle);
        }
        else
        {
            _alreadyDoneRefreshQuestList = false;
            _stateMachine.SetNextState(State.QuestList);
        }
    }

    private IEnumerator CoEffectBossFragmentUP(int selectedIdx, int curOwn, int curMax)
    {
        if (null == _panelMapQuest)
        {
            yield break;
        }
        PastMapQuestScrollView questScrollView = _panelMapQuest.GetScrollView();
        if (null == questScrollView)
        {
            yield break;
        }

        Sound.SE.PlaySE("SE_FRAGMENT_COUNT_UP");

        questScrollView.PlayEffectFragmentUP(selectedIdx);

        // 欠片の数は先にセットしておいた方がいい.
        questScrollView.SetFragmentTotal(selectedIdx, curOwn, curMax);

        while (false == questScrollView.IsDoneEffectFragmentUP(selectedIdx))
        {
            yield return null;
        }

        questScrollView.DestroyEffectFragmentUP();
    }

    /// <summary>
    /// Only the first item drives the compose animation; every non-null item then gets its own
    /// get-item panel with touch enabled.
    /// </summary>
    private IEnumerator CoEffectMergeFragments(ItemDetail[] itemArr)
    {
        if (null == itemArr)
        {
            yield break;
        }

        if (itemArr.Length <= 0)
        {
            yield break;
        }

        //--------------------------------
        var coEffectFragmentComp = MapUtil.CoEffectFragmentCompose(cachedGameObject, VisibleUIForEffectFragmentCompose, itemArr[0]);
        yield return StartCoroutine(coEffectFragmentComp);
        MapCommonInterface.EnableTouch();

        //--------------------------------
        for (int i = 0; i < itemArr.Length; ++i)
        {
            ItemDetail item = itemArr[i];
            if (null != item)
            {
                yield return StartCoroutine(CoEffectItemGet(item, PanelGetItem.MsgType.None, true));
            }
        }
    }

    /// <summary>
    /// Switches both the shared map UI and this screen's UI row, used by the compose effect to hide
    /// and restore the screen.
    /// </summary>
    private void VisibleUIForEffectFragmentCompose(bool b)
    {
        MapCommonInterface.VisibleUI(b, b, false);
        if (b)
        {
            SetActiveUIs(UIStateType.ShowAll);
        }
        else
        {
            SetActiveUIs(UIStateType.HideAll);
        }
    }

    private IEnumerator CoEffectBattleResultFree(DispQuestInfo oldDiQuestInfo, int selectedIdx, List<DispQuestInfo> oldDiInfoList, List<DispQuestInfo> curDiInfoList)
    {
        DispQuestInfo curDiQuestInfo = curDiInfoList.Find(p => ((null != p) && (p._questID == oldDiQuestInfo._questID)));
        // Ranks compare by enum order; for example a rank higher than before plays the rank-up
        // effect and then stores the new rank on the row.
        if (curDiQuestInfo._resultRank > oldDiQuestInfo._resultRank)
        {
            yield return StartCoroutine(CoEffectFreeRankup(selectedIdx, curDiQuestInfo._resultRank));
        }

        //--------------------------------
        ItemDetail complatedReward = DataManager.quest._lastCompletedReward;
        // A reward slides out the list and ends in Idle; with no reward the list stays and
        // QuestList is requested.
        if (null != complatedReward)
        {
            yield return StartCoroutine(CoEffectSlideoutQuestList());

            MapCommonInterface.EnableTouch();
            yield return StartCoroutine(CoEffectTreasureOpen(complatedReward));
            yield return StartCoroutine(CoEffectItemGet(complatedReward, PanelGetItem.MsgType.FreeOrBoss, false));

            _stateMachine.SetNextState(State.Idle);
        }
        else
        {
            _stateMachine.SetNextState(State.QuestList);
        }
    }

    private IEnumerator CoEffectFreeRankup(int selectedIdx, QuestCurrent.Rank curRank)
    {
        if (null == _panelMapQuest)
        {
            yield break;
        }
        PastMapQuestScrollView questScrollView = _panelMapQuest.GetScrollView();
        if (null == questScrollView)
        {
            yield break;
        }

        questScrollView.PlayEffectRankup(selectedIdx, curRank);
        while (false == questScrollView.IsDoneEffectRankup(selectedIdx))
        {
            yield return null;
        }

        questScrollView.DestroyEffectRankup();
        questScrollView.SetResultRank(selectedIdx, curRank);
    }

    /// <summary>
    /// Hides the first shortcut element and the shortcut list, and when the place is new scrolls to
    /// it and plays the unlock and message effects. It then fades the list back in and plays the
    /// main-element release effect on the first element.
    /// </summary>
    private IEnumerator CoEffectOpen(int placeID, bool isNeedNewPlaceEffect)
    {
        daPlaceInfo mstPlaceInfo = DataManager.map.FindPlaceInfo(_curAreaID, placeID);

        PastSelectPlaceScrollView scrollview = PastCommonInterface._selectPlaceScrollView;
        scrollview.enabled = false;
        {
            MapScrollViewAuxilary auxCtr = WidgetUtil.GetComponentWarn<MapScrollViewAuxilary>(scrollview);
            if (null != auxCtr)
            {
                var trMainElem = auxCtr.GetElem(0);
                trMainElem.gameObject.SetActive(false);
            }
        }

        //--------------------------------
        FadeOutShortcutScrollView();

        if (isNeedNewPlaceEffect)
        {
            MoveToLandmark(mstPlaceInfo.placeId, false);
            // Scrolls the view with the tween, copying its final value once more after factor 1 so
            // the view ends exactly on target.
            while (_dummyMove.tweenFactor < 1.0f)
            {
                _dragBg.SetTargetWorldPos(_dummyMove.value);
                yield return null;
            }
            _dragBg.SetTargetWorldPos(_dummyMove.value);
        }

        if (isNeedNewPlaceEffect)
        {
            PastPlaceIcon landmark = _pastBgBuilder.GetLandmarkIcon(placeID);
            Vector3 pos = landmark.cachedTransform.position;

            MapCommonEffect efPlaceIcon = WidgetUtil.Create<MapCommonEffect>("2D_WC/Prefab/Map/Past/PastEfReleasePlace", cachedGameObject);
            efPlaceIcon.transform.position = pos;
            Transform trLandmarkIcon = efPlaceIcon.cachedTransform;
            UISprite spriteIcon = WidgetUtil.FindChildByPath<UISprite>(trLandmarkIcon, "Null_place_icon/Null_Normal_Place/Panel_icon/Sprite_icon");
            spriteIcon.atlas = _pastBgBuilder._landmarkIconAtlas;
            spriteIcon.spriteName = PastUtil.GetSpriteIconName(_curAreaID, DispPastPlaceLandmarkInfo.IconMode.Main);
            UILabel labelPlace = WidgetUtil.FindChildByPath<UILabel>(trLandmarkIcon, "Null_place_icon/Null_Normal_Place/Panel_Flag/Label_Name");
            labelPlace.text = mstPlaceInfo.name;

            MapCommonEffect efParticle = WidgetUtil.Create<MapCommonEffect>("Effect_WC/Prefab/Search/ue_search_release_a");

            Vector3 particlePos = Vector3.zero;

            Camera guiCam = MapCommonInterface._cameraGUI;
            Camera effectCam = efParticle.GetComponentInChildren<Camera>();
            if ((null != guiCam) && (null != effectCam))
            {
                // The particle uses another camera, so the icon position goes from GUI-camera
                // world space to screen space to effect-camera world space, flattened to z = 0.
                Vector3 screenPoint = guiCam.WorldToScreenPoint(pos);
                particlePos = effectCam.ScreenToWorldPoint(screenPoint);
                particlePos.z = 0.0f;
            }

            Transform trParticleRoot = efParticle.transform.FindChild("tube");
            if (null != trParticleRoot)
            {
                trParticleRoot.position = particlePos;
            }

            while ((false == efPlaceIcon.IsDone()) || (false == efParticle.IsDone()))
            {
                yield return null;
            }

            WcUtil.SafeDestroyGameObject<MapCommonEffect>(ref efPlaceIcon);
            WcUtil.SafeDestroyGameObject<MapCommonEffect>(ref efParticle);
        }

        if (isNeedNewPlaceEffect)
        {
            MapCommonEffect efMessage = WidgetUtil.Create<MapCommonEffect>("2D_WC/Prefab/Map/Past/PastMessage", cachedGameObject);
            UILabel label = efMessage.GetComponentInChildren<UILabel>();
            if (null != label)
            {
                label.text = string.Format("「{0}」へ行けるようになりました。", mstPlaceInfo.name);
            }
            while (false == efMessage.IsDone())
            {
                yield return null;
            }

            WcUtil.SafeDestroyGameObject<MapCommonEffect>(ref efMessage);
        }

        FadeInShortcutScrollView();
        while (false == IsDoneFadeShortcutScrollView())
        {
            yield return null;
        }

        {
            PastSelectPlaceScrollView scview = PastCommonInterface._selectPlaceScrollView;
            scview.enabled = false;
            MapCommonEffect efMainElem = WidgetUtil.Create<MapCommonEffect>("2D_WC/Prefab/Map/Past/PastEfReleasePlaceElem", cachedGameObject);
            if (null != efMainElem)
            {
                PastSelectPlaceMainElem elem = WidgetUtil.GetComponentWarn<PastSelectPlaceMainElem>(efMainElem);
                if (null != elem)
                {
                    // The release effect shows the first entry's data and is placed over the
                    // hidden first element, which is shown again once the effect ends.
                    DispPastPlaceSelectInfo diInfo = scview.GetDiInfoByIdx(0);
                    elem.Refresh(diInfo);
                }

                MapScrollViewAuxilary auxCtr = WidgetUtil.GetComponentWarn<MapScrollViewAuxilary>(scview);
                Transform trMainElem = null;
                if (null != auxCtr)
                {
                    trMainElem = auxCtr.GetElem(0);
                }
                if (null != trMainElem)
                {
                    efMainElem.cachedTransform.position = trMainElem.position;
                }

                while (false == efMainElem.IsDone())
                {
                    yield return null;
                }

                WcUtil.SafeDestroyGameObject<MapCommonEffect>(ref efMainElem);

                if (null != trMainElem)
                {
                    trMainElem.gameObject.SetActive(true);
                }
            }

            // The shortcut list was disabled for the effect and is enabled again here.
            scview.enabled = true;
        }
    }
}
