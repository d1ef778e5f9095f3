/*
 * Builds and runs the quest detail popup, its recommended-hero window and the quest skip popup on
 * the map. SeqSubMapQuestDetail and SeqSubMapQuestSkip each wrap a small state machine. The owner
 * calls RefreshAndBringin to create or reuse the panel and start its bring-in, calls UpdateOutside
 * every frame, polls IsDone or DidRequestOtherScene, and finally calls Delete. Panel buttons only
 * set flags through callbacks, and the state handlers act on those flags on a later update.
 * RecommendCheck groups displayed heroes by requested ability and rarity, and RecommendWindow lays
 * those groups out as icon grids in a scroll area.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// おすすめウインドウ一枚
public class RecommendWindow : BaseObject
{
    public const string WindowPath = "2D_WC/Prefab/Map/Quest/RecommendWindow";
    private const string TitlePath = "2D_WC/Prefab/Map/Quest/RecommendTitle";

    /// <summary>
    /// Icons per grid row; after the sixth icon in a row, the next one starts a new row.
    /// </summary>
    private const int LineMax = 6;
    /// <summary>
    /// Number of rarity buckets per ability; it must match the second dimension of the table that
    /// RecommendCheck builds.
    /// </summary>
    private const int RareMax = 6;

    [SerializeField]
    private Transform _drawScroll;
    [SerializeField]
    private UIScrollView _scrollView;

    /// <summary>
    /// Added to the collider centre after sizing, which moves the scroll hit area up by 20.
    /// </summary>
    private Vector3 CenterOffset = new Vector3(0f, 20f, 0f);
    /// <summary>
    /// x is the left edge of every icon row; y is the drop from a title to its first row, and also
    /// from a section's end to the next title.
    /// </summary>
    private Vector3 CardStart = new Vector3(-351f, -100f, 0);
    private Vector3 CardOffset = new Vector3(136f, -136f, 0);
    private Color BlankColor = new Color(0.5803922f, 0.5803922f, 0.5803922f);
    /// <summary>
    /// Set by the tap handlers and never cleared in this class; the detail sequence polls them each
    /// frame while the window exists.
    /// </summary>
    private bool isDone = false;
    private bool _onClickParty = false;
    private bool _onClickLottery = false;

    void Awake()
    {
    }

    /// <summary>
    /// The child is parented first, so the scale, rotation and position written afterwards are
    /// relative to the new parent.
    /// </summary>
    void TransformSetParent(Transform parent, Transform child, Vector3 pos, Quaternion rot, Vector3 scale)
    {
        child.SetParent(parent);
        child.localScale = scale;
        child.localRotation = rot;
        child.localPosition = pos;
    }
    // おすすめキャラのリストを設定
    public void Refresh(int[] abiIDArr,List<int>[,] recommendIds)
    {
        // With a null list nothing is laid out, and the collider and scroll state are left as they
        // were.
        if (abiIDArr == null)
        {
            return;
        }
        // Position of the icon within the current ability's section; it drives row wrapping and
        // names the icon, so names restart at 0 in each section.
        int limitCard = 0;
        Vector3 pos = Vector3.zero;
        for (int j = 0; j < abiIDArr.Length; j++)
        {
            abilityParameter ability = DataManager.ability.GetAbility(abiIDArr[j]);
            // Ids without an ability record get no title and no icons, and the cursor does not
            // move.
            if (ability == null)
            {
                continue;
            }
            //タイトルらべる
            UnityEngine.Object tLabel01 = WidgetUtil.ResLoad(TitlePath);
            GameObject tTitle01 = UnityEngine.Object.Instantiate(tLabel01) as GameObject;
            tTitle01.transform.GetChild(1).GetComponent<UILabel>().text = "【" + ability.name + "】を持つレブナント一覧";
            TransformSetParent(_drawScroll, tTitle01.transform, pos, Quaternion.identity, Vector3.one);
            CardInfo[] card = DataManager.user.player.card;
            pos.Set(CardStart.x, pos.y + CardStart.y, 0f);
            limitCard = 0;
            // Buckets are indexed by rarity minus 1, so walking down from the top bucket lists
            // higher-rarity heroes first.
            for (int rare = RareMax - 1; rare >= 0; --rare)
            {
                foreach (int cid in recommendIds[j, rare])
                {
                    var icon_texture = new GameObject();
                    UITexture t = icon_texture.AddComponent<UITexture>();
                    TextureController tc = icon_texture.AddComponent<TextureController>();
                    string file_name = TextureManager.GetHeroIconFileName(cid);
                    TextureManager.LoadHeroIconTexture(file_name);
                    tc.LoadWaitAndSet(file_name);
                    t.SetDimensions(128, 128);
                    t.gameObject.layer = gameObject.layer;
                    // Grey by default; the icon turns white only if some card the player owns has
                    // this hero's id.
                    t.color = BlankColor;
                    foreach (CardInfo info in card)
                    {
                        if (info.ID == cid)
                        {
                            t.color = Color.white;
                            break;
                        }
                    }
                    icon_texture.name = limitCard.ToString();
                    TransformSetParent(_drawScroll, icon_texture.transform, pos, Quaternion.identity, Vector3.one);

                    // Example: the icon with limitCard 5 sits at x -351 + 5*136 = 329, then the
                    // cursor returns to x -351 and drops 136; icons 0 to 4 only step right by 136.
                    if ((limitCard % LineMax) >= (LineMax - 1))
                    {
                        pos.x = CardStart.x;
                        pos.y += CardOffset.y;
                    }
                    else
                    {
                        pos.x += CardOffset.x;
                    }
                    limitCard += 1;
                }
            }
            // Next title goes 100 below the cursor at x 0. If the section ended on a full row, the
            // cursor has already dropped 136, so the gap is 236.
            pos = new Vector3(0f, pos.y + CardStart.y, 0f);
        }
        BoxCollider col = _drawScroll.GetComponent<BoxCollider>();
        // The height is the total content depth: if pos.y is -336, the height is 336 and the
        // centre y is -168 + 20 = -148.
        col.size = new Vector3(col.size.x, -pos.y, col.size.z);
        col.center = new Vector3(0f, pos.y * 0.5f, 0f) + CenterOffset;

        // Scrolling is turned on only when the content is at least as tall as the panel's visible
        // area.
        if (col.size.y >= _scrollView.GetComponent<UIPanel>().GetViewSize().y)
        {
            _scrollView.enabled = true;
        }
        else
        {
            _scrollView.enabled = false;
        }
    }

    public void OnTapClose()
    {
        Sound.SE.PlaySE(SoundConstants.kSEHanyouTouch04);
        isDone = true;

    }
    public void OnTapPartyBtn()
    {
        Sound.SE.PlaySE(SoundConstants.kSEHanyouTouch04);
        _onClickParty = true;
    }
    public void OnTapGachaBtn()
    {
        Sound.SE.PlaySE(SoundConstants.kSEHanyouTouch04);
        _onClickLottery = true;
    }

    public bool IsDone()
    {
        return isDone;
    }

    public bool IsClickedParty()
    {
        return _onClickParty;
    }
    public bool IsClickedLottery()
    {
        return _onClickLottery;
    }
}

/// <summary>
/// Flow: DetailIn (bring-in), then Detail (waiting for input), then DetailOut (dismiss), then
/// Close, with a side trip Detail to Recommend and back. GoToParty and GoToLottery have no handlers
/// registered, and only a new RefreshAndBringin moves the machine out of them. DidRequestOtherScene
/// reports those two states.
/// </summary>
public class SeqSubMapQuestDetail
{
    enum State
    {
        None,

        DetailIn,
        Detail,
        DetailOut,

        Recommend,
        Close,

        GoToParty,
        GoToLottery,
    };

    /// <summary>
    /// Holds the parent for created panels, an optional callback that hides (false) or shows (true)
    /// other UI while the recommend window is open, and an optional callback that requests a scene
    /// change by name.
    /// </summary>
    public struct InitDesc
    {
        public GameObject _goParent;
        public Action<bool> _visibleUICallback;

        public Action<string, TransitionType> _reqChangeSeqCallback;
    };

    public SeqSubMapQuestDetail(InitDesc desc)
    {
        Init(desc);
    }
    public bool DidRequestOtherScene()
    {
        return _statemachine.CurrentState == State.GoToLottery || _statemachine.CurrentState == State.GoToParty;
    }

    /// <summary>
    /// Destroys both panels whatever the state; this is needed after a scene request, because Close
    /// has not run then.
    /// </summary>
    public void Delete()
    {
        WcUtil.SafeDestroyGameObject(ref _questDetail);
        WcUtil.SafeDestroyGameObject(ref _recommendWindow);
    }

    void Init(InitDesc desc)
    {
        _initdesc = desc;

        _statemachine = new StateMachine<State>(State.None, "SeqSubQuestDetail");
        _statemachine.Add(State.DetailIn, ST_DetailIn_Enter, ST_DetailIn, null);
        _statemachine.Add(State.Detail, ST_Detail_Enter, ST_Detail, null);
        _statemachine.Add(State.DetailOut, ST_DetailOut_Enter, ST_DetailOut, null);
        _statemachine.Add(State.Recommend, ST_Recommend_Enter, ST_Recommend, ST_Recommend_Exit);
        _statemachine.Add(State.Close, ST_Close_Enter, null, null);
    }

    public void RefreshAndBringin(QuestDigest qd, QuestCurrent qc)
    {
        QDDropItem[] dropItemArr = qd.GetDropItemArr(qc.current_chapter);
        int score = qd.GetScore(qc.current_chapter);
        int[] abiIDArr = qd.disp_ability_ids;
        RefreshAndBringin(qd.bonus_text_list, dropItemArr, score, abiIDArr);
    }

    public void RefreshAndBringin(BattleBonusCondition[] bonus_text_list, QDDropItem[] dropItemArr, int score, int[] abiIDArr)
    {
        // RecommendCheck must run first: it rebuilds _abiIDArr, which the detail panel receives in
        // place of abiIDArr.
        RecommendCheck(abiIDArr);// -> abiIDArrを撮る
        if (dropItemArr != null)
        {
            dropItemArr = dropItemArr.Distinct().ToArray();
        }
        // The detail panel is created once and reused by later calls.
        if (_questDetail == null)
        {
            _questDetail = WidgetUtil.Create<MapQuestDetail>("2D_WC/Prefab/Map/Quest/Panel_Quest_SelectInfo", _initdesc._goParent);
            _questDetail.Init(OnClickRecommendInDetailWindow, OnClickCloseInDetailWindow);
        }

        _questDetail.Refresh(bonus_text_list, dropItemArr, score, _abiIDArr);
        _statemachine.SetNextState(State.DetailIn);
    }

    /// <summary>
    /// Fills _recommendIds[ability index, rarity - 1] with the cids of displayed heroes that have
    /// that ability. It copies an ability id into _abiIDArr only when at least one hero matched,
    /// and leaves 0 otherwise. Example: abiIDArr {10, 20}, with heroes having 10 but none having
    /// 20, gives {10, 0}. A repeated id in abiIDArr, or a hero with a repeated ability, adds one
    /// entry per match. A null array keeps the previous results.
    /// </summary>
    void RecommendCheck(int[] abiIDArr)
    {
        if (abiIDArr == null)
        {
            return;
        }
        _abiIDArr = new int[abiIDArr.Length];
        _recommendIds = new List<int>[abiIDArr.Length, 6];
        int limitHero = 6;

        for (int i=0;i<abiIDArr.Length;i++)
        {
            _abiIDArr[i] = 0;
            for (int j = 0; j < limitHero; j++)
            {
                _recommendIds[i, j] = new List<int>();
            }
        }
        heroCharaParameter[] heroInfo = DataManager.hero.heroinfo;
        CardInfo[] card = DataManager.user.player.card;
        foreach (heroCharaParameter info in heroInfo)
        {
            if (!info.IsDispAtOption())
            {
                continue;
            }
            if (info.ability_id == null)
            {
                continue;
            }
            for (int ab = 0; ab < info.ability_id.Length; ab++)
            {
                for (int ref_ab = 0; ref_ab < abiIDArr.Length; ref_ab++)
                {
                    if (info.ability_id[ab] == abiIDArr[ref_ab])
                    {
                        // Rarity is 1-based here; a value outside 1 to 6 would index outside the
                        // table's second dimension.
                        _recommendIds[ref_ab, (int)info.rarity - 1].Add(info.cid);
                        if (_abiIDArr[ref_ab] == 0)
                        {
                            _abiIDArr[ref_ab] = abiIDArr[ref_ab];
                        }
                    }
                }
            }
        }
    }

    void OnClickRecommendInDetailWindow()
    {
        _onClickRecommend = true;
    }

    void OnClickCloseInDetailWindow()
    {
        _onClickClose = true;
    }

    public bool IsDone()
    {
        return _statemachine.CurrentState == State.Close;
    }

    public void UpdateOutside()
    {
        _statemachine.Update();
    }

    /// <summary>
    /// Every enter handler calls this, so a click or Android back press handled in the previous
    /// state is not acted on again.
    /// </summary>
    void ResetFlg()
    {
        _onClickClose = false;
        _onClickRecommend = false;
        SequenceManager.SetAndroidBack(false);
    }

    void ST_DetailIn_Enter()
    {
        ResetFlg();
        _questDetail.Bringin();
    }
    void ST_DetailIn()
    {
        if (_questDetail.IsDoneBringin())
        {
            _statemachine.SetNextStateImmediate(State.Detail);
            return;
        }
    }

    void ST_Detail_Enter()
    {
        ResetFlg();
        WidgetUtil.SafeSetActive(_questDetail, true);
    }
    /// <summary>
    /// Back and close both dismiss the panel; the recommend click hides the panel and opens the
    /// recommend window instead.
    /// </summary>
    void ST_Detail()
    {
        if (SequenceManager.IsAndroidBack())
        {
            _statemachine.SetNextStateImmediate(State.DetailOut);
            return;
        }

        if (_onClickClose)
        {
            _statemachine.SetNextStateImmediate(State.DetailOut);
            return;
        }

        if (_onClickRecommend)
        {
            WidgetUtil.SafeSetActive(_questDetail, false);
            _statemachine.SetNextStateImmediate(State.Recommend);
            return;
        }
    }

    void ST_DetailOut_Enter()
    {
        ResetFlg();
        _questDetail.Dismiss();
    }
    void ST_DetailOut()
    {
        if (_questDetail.IsDoneDismiss())
        {
            _statemachine.SetNextStateImmediate(State.Close);
            return;
        }
    }

    void ST_Recommend_Enter()
    {
        ResetFlg();
        if (_recommendWindow == null)
        {
            _recommendWindow = WidgetUtil.Create<RecommendWindow>(RecommendWindow.WindowPath, _initdesc._goParent);
            _recommendWindow.Refresh(_abiIDArr, _recommendIds);
        }
        if (_initdesc._visibleUICallback != null)
            _initdesc._visibleUICallback(false);
    }
    void ST_Recommend_Exit()
    {
        WcUtil.SafeDestroyGameObject(ref _recommendWindow);
        if (_initdesc._visibleUICallback != null)
            _initdesc._visibleUICallback(true);
    }
    /// <summary>
    /// Checks run in priority order: party, lottery, back, then close. Back and close return to
    /// Detail, and Recommend's exit handler then destroys the window and shows the other UI again.
    /// </summary>
    void ST_Recommend()
    {
        if (_recommendWindow.IsClickedParty())
        {
            _statemachine.SetNextStateImmediate(State.GoToParty);
            if (_initdesc._reqChangeSeqCallback != null)
                _initdesc._reqChangeSeqCallback("Party", TransitionType.FadeWait);
            return;
        }
       
        if (_recommendWindow.IsClickedLottery())
        {
            _statemachine.SetNextStateImmediate(State.GoToLottery);
            if (_initdesc._reqChangeSeqCallback != null)
                _initdesc._reqChangeSeqCallback("Lottery", TransitionType.FadeWait);
            return;
        }

        if (SequenceManager.IsAndroidBack())
        {
            _statemachine.SetNextStateImmediate(State.Detail);
            return;
        }
        if (_recommendWindow.IsDone())
        {
            _statemachine.SetNextStateImmediate(State.Detail);
            return;
        }
    }

    void ST_Close_Enter()
    {
        WcUtil.SafeDestroyGameObject(ref _questDetail);
        WcUtil.SafeDestroyGameObject(ref _recommendWindow);
    }

    // ------------------------------------------------------------------------
    InitDesc _initdesc;

    MapQuestDetail _questDetail;
    RecommendWindow _recommendWindow;// 詳細ウインドウから生成
    StateMachine<State> _statemachine;

    private int[] _abiIDArr;
    private List<int>[,] _recommendIds;
    bool _onClickClose;
    bool _onClickRecommend;
}

/// <summary>
/// Uses the same bring-in, wait, dismiss and close flow as the detail sequence, but for the skip
/// panel and with no recommend branch.
/// </summary>
public class SeqSubMapQuestSkip
{
    enum State
    {
        None,

        DetailIn,
        Detail,
        DetailOut,

        Close,

        GoToResult,
    };

    public struct InitDesc
    {
        public GameObject _goParent;
    };

    public SeqSubMapQuestSkip(InitDesc desc)
    {
        Init(desc);
    }
    /// <summary>
    /// True from an OK tap until the next state entry clears it in ResetFlg; ST_Detail ignores OK,
    /// so the owner must poll this.
    /// </summary>
    public bool DidRequestSkip()
    {
        return _onClickOk;
    }
    public void Delete()
    {
        WcUtil.SafeDestroyGameObject(ref _questSkip);
    }

    void Init(InitDesc desc)
    {
        _initdesc = desc;

        _statemachine = new StateMachine<State>(State.None, "SeqSubQuestDetail");
        _statemachine.Add(State.DetailIn, ST_DetailIn_Enter, ST_DetailIn, null);
        _statemachine.Add(State.Detail, ST_Detail_Enter, ST_Detail, null);
        _statemachine.Add(State.DetailOut, ST_DetailOut_Enter, ST_DetailOut, null);
        _statemachine.Add(State.Close, ST_Close_Enter, null, null);
    }

    public void RefreshAndBringin(int nowTicket, int nextTicket, int nowAp, int nextAp)
    {
        if (_questSkip == null)
        {
            _questSkip = WidgetUtil.Create<MapQuestSkip>("2D_WC/Prefab/Map/Quest/Panel_Quest_SkipInfo", _initdesc._goParent);
            _questSkip.Init(OnClickOkInSkipWindow, OnClickCloseInSkipWindow);
        }
        _questSkip.Refresh(nowTicket, nextTicket, nowAp, nextAp);
        _statemachine.SetNextState(State.DetailIn);
    }

    void OnClickOkInSkipWindow()
    {
        _onClickOk = true;
    }

    void OnClickCloseInSkipWindow()
    {
        _onClickClose = true;
    }

    public bool IsDone()
    {
        return _statemachine.CurrentState == State.Close;
    }

    public void UpdateOutside()
    {
        _statemachine.Update();
    }

    void ResetFlg()
    {
        _onClickOk = false;
        _onClickClose = false;
        SequenceManager.SetAndroidBack(false);
    }

    void ST_DetailIn_Enter()
    {
        ResetFlg();
        _questSkip.Bringin();
    }
    void ST_DetailIn()
    {
        if (_questSkip.IsDoneBringin())
        {
            _statemachine.SetNextStateImmediate(State.Detail);
            return;
        }
    }

    void ST_Detail_Enter()
    {
        ResetFlg();
        WidgetUtil.SafeSetActive(_questSkip, true);
    }
    void ST_Detail()
    {
        if (SequenceManager.IsAndroidBack())
        {
            _statemachine.SetNextStateImmediate(State.DetailOut);
            return;
        }

        if (_onClickClose)
        {
            _statemachine.SetNextStateImmediate(State.DetailOut);
            return;
        }
    }
    void ST_DetailOut_Enter()
    {
        ResetFlg();
        _questSkip.Dismiss();
    }
    void ST_DetailOut()
    {
        if (_questSkip.IsDoneDismiss())
        {
            _statemachine.SetNextStateImmediate(State.Close);
            return;
        }
    }

    void ST_Close_Enter()
    {
        WcUtil.SafeDestroyGameObject(ref _questSkip);
    }

    // ------------------------------------------------------------------------
    InitDesc _initdesc;

    MapQuestSkip _questSkip;
    StateMachine<State> _statemachine;
    bool _onClickOk;
    bool _onClickClose;
}
