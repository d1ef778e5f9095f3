/*
 * Plays the quest clear presentation through a state machine driven from Update. SetEffectInfo
 * supplies the cleared quest id and type beforehand. The WaitLoad entry reads them, picks one of
 * three modes, and refreshes the story list, era element and next game panel reached through the
 * EfScenarioCommonInterface singleton. Story and repair history clears play an L or R clip on
 * _animMain, while hero quest clears load a character texture and run a created effect. All paths
 * wait in WaitTap for a screen tap before End moves on to the tutorial or the Map sequence, and
 * each frame Update also plays sounds as watched child objects become active.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SeqEffectScenarioClear : BaseObject {
    public const string kResPathEfElem = "2D_WC/Prefab/EffectScenarioClear/EfScEffectClearStoryElem";

    private enum State {
        None,
        DebugMenu,
        WaitLoad,
        ClearStory,
        ClearChapter,
        WaitTap,
        WaitLoadHeroQuest,
        EffectHeroQuestSlideIn,
        EffectHeroQuestElem,
        End,
    }

    private enum Mode {
        StoryClear,
        RepairHistory,
        HeroQuestClear,
    }

    public class EffectInfo {
        public int _clearedQuestID;
        public QuestType _questType;

    }
    /// <summary>
    /// Must be set through SetEffectInfo before WaitLoad is entered, because its enter method reads
    /// this without a null check.
    /// </summary>
    private static EffectInfo s_effectInfo = null;
    public static void SetEffectInfo(EffectInfo info) {
        s_effectInfo = info;
    }

    private const string kAnimStoryL = "EfScClear_storyClear_L";
    private const string kAnimStoryR = "EfScClear_storyClear_R";
    private const string kAnimChapterL = "EfScClear_repairHistory_L";
    private const string kAnimChapterR = "EfScClear_repairHistory_R";
    private const int kGachaTotal = 2;

    [SerializeField]
    private GameObject _goNullEffect;
    [SerializeField]
    private Animation _animMain;
    [SerializeField]
    private UILabel _storyProgressNow;
    [SerializeField]
    private UILabel _storyProgressMax;

    [SerializeField]
    private GameObject _skipParticle;
    [SerializeField]
    private Animation[] _skipAnim;

    private Color IconColor = new Color(0, 0.61718750f, 1);
    private float _skipableTime = 7.6f;

    private struct SeData {
        public string _seName;
        public string _path;
        public bool _isActiveSelf;
        public bool _playActive;
        public int _maxCnt;
        public int _nowCnt;
        public GameObject _gameObject;
        public SeData(string seName, string path, bool playActive, int maxCnt) {
            _seName = seName;
            _path = path;
            _isActiveSelf = false;
            _playActive = playActive;
            _maxCnt = maxCnt;
            _nowCnt = 0;
            _gameObject = null;
        }
    }

    /// <summary>
    /// Each entry plays its sound when the object at its path under _animMain becomes active, at
    /// most _maxCnt times. These are per-instance arrays, so the counts start at zero for each
    /// instance.
    /// </summary>
    private SeData[] kMainSeDataList = new SeData[]
    {
        new SeData("SE_QUEST_CLEAR_NEXT_PANEL", "halo", true, 1),
        new SeData("SE_QUEST_CLEAR_PANEL_OPEN", "anchor_storyList/anchor_storyList/Panel_storyList/null_elem00", true, 1),
        new SeData("SE_QUEST_CLEAR_PANEL_OPEN", "anchor_storyList/anchor_storyList/Panel_storyList/null_elem01", true, 1),
        new SeData("SE_QUEST_CLEAR_PANEL_OPEN", "anchor_storyList/anchor_storyList/Panel_storyList/null_elem02", true, 1),
        new SeData("SE_QUEST_CLEAR_PANEL_OPEN", "anchor_storyList/anchor_storyList/Panel_storyList/null_elem03", true, 1),
        new SeData("SE_QUEST_CLEAR_PANEL_OPEN", "anchor_storyList/anchor_storyList/Panel_storyList/null_elem04", true, 1),
        new SeData("SE_QUEST_CLEAR_PANEL_OPEN", "anchor_storyList/anchor_storyList/Panel_storyList/null_elem05", true, 1),
        new SeData("SE_QUEST_CLEAR_PANEL_OPEN", "anchor_storyList/anchor_storyList/Panel_storyList/null_elem06", true, 1),
        new SeData("SE_QUEST_CLEAR_PANEL_OPEN", "anchor_storyList/anchor_storyList/Panel_storyList/null_elem07", true, 1),
        new SeData("SE_QUEST_CLEAR_TEXT", "EfScEffectRepairFinish/comp/CompText01", true, 1),
        new SeData("SE_QUEST_CLEAR_TEXT", "EfScEffectRepairFinish/comp/CompText02", true, 1),
        new SeData("SE_QUEST_CLEAR_WINDOW", "anchor_nextGame/PanelNextGame", true, 1),
        new SeData("SE_QUEST_CLEAR", "EfScEffectClearStoryBig", true, 1),
        new SeData("SE_QUEST_CLEAR_LAST", "EfScEffectRepairFinish", true, 1),
    };
    /// <summary>
    /// Watched instead of the main list while the mode is HeroQuestClear.
    /// </summary>
    private SeData[] kHeloSeDataList = new SeData[]
    {
        new SeData("SE_QUEST_CLEAR", "EfScEffectClearStoryBig/SE", true, 1)
    };

    private EfScenarioRevenantQuest _effectRevenantQuestClear;

    private StateMachine<State> _stateMachine;
    private Mode _mode;
    private string _cullentAnimName = string.Empty;

    private QuestDigest _clearedHeroQuestDigest;
    private int _clearedHeroQuestCharID;

    private bool _clearedElemRight;

    private bool _onClickScreen;
    private bool _onClickDebugStoryClear;

    private void Awake() {
        // Registers each state with its _Enter method and its per-state method; no state is given
        // an exit handler.
        _stateMachine = new StateMachine<State>(State.None, this.ToString());
        _stateMachine.Add(State.None,
            null, null, null);
        _stateMachine.Add(State.DebugMenu,
            ST_DebugMenu_Enter, ST_DebugMenu, null);
        _stateMachine.Add(State.WaitLoad,
            ST_WaitLoad_Enter, ST_WaitLoad, null);
        _stateMachine.Add(State.ClearStory,
            ST_ClearStory_Enter, ST_ClearStory, null);
        _stateMachine.Add(State.ClearChapter,
            ST_ClearChapter_Enter, ST_ClearChapter, null);
        _stateMachine.Add(State.WaitTap,
            ST_WaitTap_Enter, ST_WaitTap, null);
        _stateMachine.Add(State.WaitLoadHeroQuest,
            ST_WaitLoadHeroQuest_Enter, ST_WaitLoadHeroQuest, null);
        _stateMachine.Add(State.EffectHeroQuestSlideIn,
            ST_EffectHeroQuestSlideIn_Enter, ST_EffectHeroQuestSlideIn, null);
        _stateMachine.Add(State.EffectHeroQuestElem,
            ST_EffectHeroQuestElem_Enter, ST_EffectHeroQuestElem, null);
        _stateMachine.Add(State.End,
            ST_End_Enter, null, null);


        // Needs an object named btnScreen with a UIEventTrigger in the scene; otherwise Awake
        // throws before the tap handler is added.
        var btnScreen = GameObject.Find("btnScreen");
        var eventTrigger = btnScreen.GetComponent<UIEventTrigger>();
        eventTrigger.onClick.Add(new EventDelegate(OnClickScreen));
    }

    private void Start() {
        // The sequence starts at WaitLoad; DebugMenu is not entered from here.
        _stateMachine.SetNextState(State.WaitLoad);
    }

    private void Update() {
        _stateMachine.Update();
        // Until WaitLoad's enter sets _mode, it holds its default StoryClear, so the main list is
        // watched during the first frames.
        if (_mode == Mode.HeroQuestClear) {
            SeCheck(kHeloSeDataList);
        } else {
            SeCheck(kMainSeDataList);
        }
    }

    private void TransformSetParent(Transform parent, Transform child, Vector3 pos, Quaternion rot, Vector3 scale) {
        child.SetParent(parent);
        child.localScale = scale;
        child.localRotation = rot;
        child.localPosition = pos;
    }
    private void TransformSetParent(Transform parent, Transform child, Vector3 pos) {
        TransformSetParent(parent, child, pos, Quaternion.identity, Vector3.one);
    }
    private void TransformSetParent(Transform parent, Transform child) {
        TransformSetParent(parent, child, Vector3.zero);
    }

    /// <summary>
    /// Called on each state entry, so a flag set earlier cannot satisfy the new state's check at
    /// once.
    /// </summary>
    private void ResetFlg() {
        _onClickDebugStoryClear = false;
        _onClickScreen = false;
    }
    /// <summary>
    /// For each animation, jumps the first playing clip to its end so that it finishes on the next
    /// sample. An animation with no playing clip is disabled instead.
    /// </summary>
    private void SkipAnim() {
        _skipParticle.SetActive(false);
        foreach(var a in _skipAnim) {
            bool flg = true;
            foreach(AnimationState state in a) {
                if(a.IsPlaying(state.name)) {
                    a[state.name].time = a.GetClip(state.name).length;
                    flg = false;
                    break;
                }
            }
            if(flg) {
                a.enabled = false;
            }
        }
    }
    /// <summary>
    /// Writes go through data[i] because SeData is a struct. Indexing the array changes the stored
    /// element, while a copy in a local or foreach variable would lose the count and the cached
    /// object.
    /// </summary>
    private void SeCheck(SeData[] data) {
        for (int i = 0; i < data.Length; i++) {
            if(data[i]._nowCnt < data[i]._maxCnt) {
                if (data[i]._gameObject == null) {
                    var transform = WidgetUtil.FindChildByPath<Transform>(_animMain.transform, data[i]._path);
                    // The path may not exist yet; the entry is retried on the next frame.
                    if (transform == null) { continue; }
                    data[i]._gameObject = transform.gameObject;
                    // The first observed state is the baseline. An object that is already active
                    // when found sounds only after it goes inactive and then active again.
                    data[i]._isActiveSelf = data[i]._gameObject.activeSelf;
                }
                // Example: with _playActive true and _maxCnt 1, an object found inactive that the
                // animation switches on plays the sound once. _nowCnt becomes 1, and the entry is
                // skipped from then on. Turning the object off only updates the baseline.
                if (data[i]._gameObject.activeSelf != data[i]._isActiveSelf) {
                    if (data[i]._gameObject.activeSelf == data[i]._playActive) {
                        Sound.SE.PlaySE(data[i]._seName);
                        data[i]._nowCnt ++;
                    }
                    data[i]._isActiveSelf = data[i]._gameObject.activeSelf;
                }
            }
        }        
    }

    private void ST_DebugMenu_Enter() {
        ResetFlg();
    }

    private void ST_DebugMenu() {
        if (_onClickDebugStoryClear) {
            _stateMachine.SetNextStateImmediate(State.WaitLoad);

            return;
        }
    }

    private void ST_WaitLoad_Enter() {
        var questType = s_effectInfo._questType;
        ResetFlg();
        // 演確遊戯かヒーロークエストなら別処理
        if (questType == QuestType.HeroChara || SceneManager.GetActiveScene().name == "EffectHeroQuestClear") {
            _mode = Mode.HeroQuestClear;
            return;
        }

        // データ収集
        var commonInterface = SingletonMonoBehaviour<EfScenarioCommonInterface>.Instance;
        var storyList = commonInterface.GetStoryList();

        var episodeMan = DataManager.episode;
        var clearedQuestDesc = episodeMan.getEpisodeDesc(s_effectInfo._clearedQuestID);

        var episodes = episodeMan.getMainEpisode();
        var episode = episodes[clearedQuestDesc.index];
        var clearedQuestDigest = DataManager.quest.findDigest(s_effectInfo._clearedQuestID);

        var clearedAreaInfo = DataManager.map.getArea(clearedQuestDigest.area_id);

        // ストーリー一覧更新
        List<int> gachaIDList = new List<int>();
        {
            // Collects the condition ids of gacha entries that point at an existing main quest,
            // skipping null entries and null conditions; the story list takes them in its refresh.
            var gachaSimples = DataManager.lottery.gacha_simple_info;
            foreach (var gacha_simple in gachaSimples) {
                if (gacha_simple == null)
                    continue;
                GachaSimpleInfo.Condition condition = gacha_simple.condition;
                if (condition == null)
                    continue;
                if (!episodeMan.DoExist(condition.id, QuestType.Main))
                    continue;

                gachaIDList.Add(condition.id);
            }

        }

        // The receiver must sit on the same object as _animMain. Its side is set here, before any
        // clip plays, so that its signals pick the matching L or R clips.
        var animSignalReceiver = _animMain.GetComponent<EfScenarioAnimSignalReciver>();
        animSignalReceiver._mode = _clearedElemRight ? EfScenarioAnimSignalReciver.Mode.R : EfScenarioAnimSignalReciver.Mode.L;

        storyList.Refresh(episode, clearedQuestDesc.step, gachaIDList);
        // && binds tighter than ||, so this test covers two cases. In the first, the cleared quest
        // isn't the final main quest and its step is the episode's last index. In the second, it
        // is the final main quest and its step reaches episodeMax - 1. Example: an episode of 8
        // quests at step 7 gives 7 >= 7, so RepairHistory; step 5 gives StoryClear.
        if (clearedQuestDesc.step >= episode.quest.Length - 1 && s_effectInfo._clearedQuestID != DataManager.quest.questMainLast.questId ||
            clearedQuestDesc.step >= DataManager.quest.questMainLast.episodeMax - 1 && s_effectInfo._clearedQuestID == DataManager.quest.questMainLast.questId) {
            // 昔話を修復したQUEST最終
            _mode = Mode.RepairHistory;
        } else {
            _mode = Mode.StoryClear;
        }

        // 時代エレメント表示
        {
            var eraelm = commonInterface.GetEraElem();
            eraelm.Refresh(clearedAreaInfo);
        }

        // ネクストゲーム情報
        {
            var nextGame = commonInterface.GetNextGame();
            // Passing the cleared quest id lets the panel decide whether to show its fixed notice
            // instead of the story name.
            nextGame.Refresh(QuestProgressInfo.Create(clearedQuestDigest), s_effectInfo._clearedQuestID);
        }

        // ストーリー進捗
        _storyProgressNow.text = (clearedQuestDesc.step + 1).ToString();
        if (clearedQuestDesc.index == DataManager.quest.questMainLast.episodeId) {
            _storyProgressMax.text = DataManager.quest.questMainLast.episodeMax.ToString();
        } else {
            _storyProgressMax.text = (episode.quest.Length).ToString();
        }
    }

    private void ST_WaitLoad() {
        // RepairHistory takes the last branch and plays the chapter clips.
        if (_mode == Mode.HeroQuestClear) {
            _stateMachine.SetNextStateImmediate(State.WaitLoadHeroQuest);
        } else if (_mode == Mode.StoryClear) {
            _stateMachine.SetNextStateImmediate(State.ClearStory);
        } else {
            _stateMachine.SetNextStateImmediate(State.ClearChapter);
        }
    }

    private void ST_ClearStory_Enter() {
        ResetFlg();
        // The named clip must exist in _animMain; ST_ClearStory then waits until nothing in it
        // plays.
        _cullentAnimName = _clearedElemRight ? kAnimStoryR : kAnimStoryL;
        _animMain.Play(_cullentAnimName);
    }
    private void ST_ClearStory() {
        if (!_animMain.isPlaying) {
            _stateMachine.SetNextStateImmediate(State.WaitTap);
            return;
        }

    }

    private void ST_ClearChapter_Enter() {
        ResetFlg();
        // The chapter path plays the repairHistory clips for the chosen side.
        _cullentAnimName = _clearedElemRight ? kAnimChapterR : kAnimChapterL;
        _animMain.Play(_cullentAnimName);
    }
    private void ST_ClearChapter() {
        if (!_animMain.isPlaying) {
            _stateMachine.SetNextStateImmediate(State.WaitTap);
            return;
        }
    }

    private void ST_WaitTap_Enter() {
        ResetFlg();
    }
    /// <summary>
    /// Only OnClickScreen sets _onClickScreen, and only during this state.
    /// </summary>
    private void ST_WaitTap() {
        if (_onClickScreen) {
            _stateMachine.SetNextStateImmediate(State.End);
            return;
        }
    }

    private void ST_WaitLoadHeroQuest_Enter() {
        ResetFlg();

        // データ収集
        int questID = s_effectInfo._clearedQuestID;
        QuestDigest clearedQuestDigest = DataManager.quest.findDigest(questID);

        // ヒーロークエスト
        int clearedHeroQuestCharID = DataManager.episode.findEpisodeOwnerID(clearedQuestDigest);

        // テクスチャロード
        {
            var name = TextureManager.GetPartyCharaStandFileName(clearedHeroQuestCharID);
            TextureManager.LoadPartyCharaStand(name);
        }

        // Kept for the slide-in state, which needs them once loading has finished.
        _clearedHeroQuestDigest = clearedQuestDigest;
        _clearedHeroQuestCharID = clearedHeroQuestCharID;
    }

    private void ST_WaitLoadHeroQuest() {
        // Polls each frame until TextureManager reports that loading is finished.
        if (TextureManager.IsLoadFinish()) {
            _stateMachine.SetNextStateImmediate(State.EffectHeroQuestSlideIn);
            return;
        }
    }

    private void ST_EffectHeroQuestSlideIn_Enter() {
        ResetFlg();

        // エフェクト生成
        _effectRevenantQuestClear = WidgetUtil.Create<EfScenarioRevenantQuest>("2D_WC/Prefab/EffectScenarioClear/EfScEffectReveQuest", _goNullEffect);
        _effectRevenantQuestClear.Refresh(_clearedHeroQuestDigest, _clearedHeroQuestCharID);
        _effectRevenantQuestClear.SlideInHero();
    }

    private void ST_EffectHeroQuestSlideIn() {
        if (_effectRevenantQuestClear.IsEndSlideIn()) {
            _stateMachine.SetNextStateImmediate(State.EffectHeroQuestElem);
            return;
        }
    }

    private void ST_EffectHeroQuestElem_Enter() {
        ResetFlg();
        
        _effectRevenantQuestClear.PlayElemEffect();
    }
    private void ST_EffectHeroQuestElem() {
        if (_effectRevenantQuestClear.IsEndElemEffect()) {
            // The hero quest path ends in the same WaitTap as the main paths.
            _stateMachine.SetNextStateImmediate(State.WaitTap);
            return;
        }
    }

    private void ST_End_Enter() {
        ResetFlg();
        // Tutorial runs advance the tutorial step and move to the next tutorial sequence instead
        // of returning to the map.
        if (SequenceManager.IsTutorial()) {
            TutorialManager.UpdateTutorialStep();
            TutorialManager.NextTutorialSequence(true);
        } else {
            SequenceManager.ChangeSequence("Map");
        }
    }

    /// <summary>
    /// Example: in an episode of 5 quests, step 2 gives quest[3]. Step 4 gives the first quest of
    /// the next main episode, and after the last episode the method returns null.
    /// </summary>
    public QuestDigest FindNextQuestDigest(int qid) {
        var episodeMan = DataManager.episode;
        var curDesc = episodeMan.getEpisodeDesc(qid);

        var episodes = episodeMan.getMainEpisode();
        var episode = episodes[curDesc.index];
        int nextqid = 0;
        if (curDesc.step < episode.quest.Length - 1) {
            nextqid = episode.quest[curDesc.step + 1];
        } else {
            int nextIndex = curDesc.index + 1;
            if (nextIndex < episodes.Length) {
                EpisodeInfo nextEpisode = episodes[curDesc.index + 1];
                nextqid = nextEpisode.quest[0];
            } else {
                return null;
            }
        }
        return DataManager.quest.findDigest(nextqid);
    }

    public void OnClickScreen() {
        // Taps outside WaitTap are ignored and play no sound.
        if (_stateMachine.CurrentState == State.WaitTap) {
            _onClickScreen = true;
            Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
        }
    }

    private bool IsDebugMode() {
        string lastSequence = SequenceManager.GetLastSequenceName();
         // True when there is no previous sequence name or when the previous one is either clear
         // effect scene.
         return ( String.IsNullOrEmpty(lastSequence) ||
            lastSequence == "EffectHeroQuestClear" ||
            lastSequence == "EffectMainQuestClear" );
    }
}
