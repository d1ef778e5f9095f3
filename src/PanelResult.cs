/*
 * Drives the post-battle result screen as a frame-by-frame state machine: SetResult stores the
 * earnings and picks the first phase, and Update then runs the Exec method for the current state,
 * which moves on by calling the next Init method. The phases run in a fixed order: hero experience
 * gains, hero level-up windows, user experience, money, bonus rank and point conversion, user
 * level-up, treasure opening and treasure money. They share one timer (_counter), one sub-step
 * index (_step) and one skip flag (_isSkip), and each Init method resets these as its phase needs.
 * Finger taps route to the matching Skip method, and callers poll IsDone to learn when the whole
 * sequence has reached Done.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

//*************************************************************
/// <summary>
/// バトルリザルト結果演出クラス.
/// </summary>
//*************************************************************
public class PanelResult : MonoBehaviour
{
    //! 演出状態.
    private enum ResultDispState
    {
        /// <summary>
        /// Update and OnFingerTap dispatch on these values; Done ends the sequence, and Max is the
        /// idle value held from Awake until SetResult starts a phase, so neither matches any case
        /// and both leave Update doing nothing.
        /// </summary>
        HeroGrowUp = 0, //!< ヒーロー成長.
        LvUpChara,      //!< ヒーローレベルアップ.
        ExpUser,        //!< 経験値.
        GoldUser,       //!< マネー獲得演出.
        BonusUser,      //!< ボーナス演出.
        GachaUser,      //!< ガチャポイント獲得演出.
        LvUpUser,       //!< ユーザーレベルアップ.
        OpenTreasure,   //!< 宝箱開封.
        GoldTreasure,   //!< 獲得金額演出.
        Done,           //!< 演出終了.
        Max
    };

    /// <summary>
    /// Activated in Awake and never hidden here, so it stays visible for the whole sequence while
    /// the panels below are shown and hidden per phase.
    /// </summary>
    public GameObject _objBase = null;              //!< ベースParentオブジェクト.
    /// <summary>
    /// Shown by InitHeroGrowUp and hidden again once every hero experience row has finished.
    /// </summary>
    public GameObject _objHeroResult = null;        //!< ヒーロー経験値獲得オブジェクト.
    /// <summary>
    /// Shown from InitExpUser through the gacha phase and hidden by InitLvUpUser before the user
    /// level-up panel appears.
    /// </summary>
    public GameObject _objUserResult = null;        //!< ユーザー経験値獲得オブジェクト.
    /// <summary>
    /// Hidden while a hero level-up window is open and restored when that window is hidden.
    /// </summary>
    public GameObject _objTitle = null;             //!< タイトルオブジェクト.
    /// <summary>
    /// Parent for the spawned treasure boxes; shown only while there are treasures to open.
    /// </summary>
    public GameObject _objTreasure = null;          //!< 宝箱獲得オブジェクト.

    //-----------------------------------------//
    // ユーザー経験値獲得.
    //-----------------------------------------//
    public Animation _UserResultAnim = null;        //!< ユーザー経験値獲得アニメーション.
    /// <summary>
    /// Indexed by hero position in InitHeroGrowUp, so it needs a slot for each hero that has an
    /// entry in chara_exp.
    /// </summary>
    public GameObject[] _nullCardListItem = null;   //!< ヒーロー獲得リザルト用アイテム位置.
    /// <summary>
    /// Indexed in step with _nullCardListItem; each slot receives one Panel_Result_Exp instance.
    /// </summary>
    public GameObject[] _nullCardExp = null;        //!< ヒーロー獲得表記.
    public UILabel _userExpNum = null;              //!< 獲得経験値テキスト.
    /// <summary>
    /// Shows only the fractional part of the level-plus-progress value, so it wraps back toward
    /// zero each time a level is crossed.
    /// </summary>
    public UISlider _gageSlider = null;             //!< スライダー.
    /// <summary>
    /// Hidden at the start of the user phase and shown once the experience count-up reaches its
    /// target.
    /// </summary>
    public GameObject _objExpToNext = null;         //!< 次のレベルまで表記.
    public UILabel _expToNext = null;               //!< 次のレベルまでの経験値テキスト.
    /// <summary>
    /// Shown during the count-up only when the user level rose and the gauge has wrapped.
    /// </summary>
    public GameObject _objRankUp = null;            //!< ランクアップオブジェクト.

    //-----------------------------------------//
    // マネー獲得演出.
    //-----------------------------------------//
    public UILabel _userGoldNum = null;             //!< 獲得マネー数表記.
    /// <summary>
    /// Updated every frame of the money count-up with the running total.
    /// </summary>
    public UILabel _userGoldCurrent = null;         //!< 現在の所持金.

    //-----------------------------------------//
    // 報酬ボーナス演出.
    //-----------------------------------------//
    public GameObject[] _bonusObjectOn = null;      //!< ボーナスオン.
    /// <summary>
    /// Indexed 0 to 2 alongside _bonusObjectOn, _bonusTitle and _bonusTweener, one slot per bonus
    /// flag rb0, rb1 and rb2.
    /// </summary>
    public GameObject[] _bonusObjectOff = null;     //!< ボーナスオフ.
    public UILabel[] _bonusTitle = null;            //!< ボーナスラベル.
    /// <summary>
    /// Enabled one at a time in the bonus steps to play each earned bonus's tween.
    /// </summary>
    public UITweener[] _bonusTweener = null;        //!< ボーナスTweener.
    /// <summary>
    /// Every entry gets the same rank sprite, chosen from the number of bonuses earned.
    /// </summary>
    public UISprite[] _bonusRank = null;            //!< ボーナスランク.
    public GameObject _objRankRoot = null;          //!< ランク演出親オブジェクト.
    /// <summary>
    /// Shown only when the rank sprite is the top rank, which needs all three bonuses.
    /// </summary>
    public GameObject _objRankEffect = null;         //!< ランクエフェクト.
    /// <summary>
    /// Shown only when the rank multiplier is above 1.0, before the multiplied energy count-up.
    /// </summary>
    public GameObject _objBonusRoot = null;         //!< ボーナス演出親オブジェクト.
    public UISprite _sprBonusLabel = null;          //!< ボーナスラベル変更.
    public UISprite _sprBonusRate = null;           //!< ボーナス倍率変更.

    //-----------------------------------------//
    // ガチャポイント演出.
    //-----------------------------------------//
    public UILabel _getEnergyPt = null;             //!< 獲得エナジー数テキスト.
    /// <summary>
    /// Counts up from zero in bonus step 8 to the gacha points actually gained.
    /// </summary>
    public UILabel _getGachaPt = null;              //!< 獲得ガチャ数数テキスト.
    public UILabel _curGachaPtLabel = null;         //!< 所持エナジー数テキスト.
    public GameObject _objGachaPtConv = null;       //!< エナジーからガチャへ変更.
    /// <summary>
    /// Shown once the gacha point count-up reaches its target.
    /// </summary>
    public GameObject _objGachaEffect = null;       //!< 演出エフェクト.

    /// <summary>
    /// Running money total during the treasure phases, counting up to the current money.
    /// </summary>
    public UILabel _treasureGold = null;            //!< 獲得金額演出.
    public UILabel _getGold = null;                 //!< 獲得金額.
    public UILabel _currentGold = null;             //!< 現在の所持金.
    
    //-----------------------------------------//
    // Private Variables.
    //-----------------------------------------//
    daBattleEarning _battleEarnings = null;         //!< ユーザーと計算したバトル報酬クラス.
    /// <summary>
    /// Created in Awake and handed to each card list item built in InitHeroGrowUp.
    /// </summary>
    PartyManager _partyManager = null;              //!< パーティ情報.
    /// <summary>
    /// Filled by InitHeroGrowUp; the hero phase ends only when every entry reports IsEnd.
    /// </summary>
    List<PanelResultExp> _listCardExp = null;       //!< 経験値獲得リスト.

    /// <summary>
    /// Starts at Max so that Update and taps do nothing until SetResult chooses the first phase.
    /// </summary>
    ResultDispState _state = ResultDispState.Max;   //!< 演出状態.
    /// <summary>
    /// Shared countdown in seconds; each phase sets it to its own hold time before moving on, e.g.
    /// 0.6 after a count-up finishes.
    /// </summary>
    float _counter = 0.0f;                          //!< 演出カウンター.
    /// <summary>
    /// Sub-step index used by both the bonus phase (0 to 9) and the gacha phase (0 to 1); each Init
    /// for these phases resets it to 0.
    /// </summary>
    int _step = 0;                                  //!< 演出ステップ.

    /// <summary>
    /// Holds level plus fractional progress, e.g. level 5 at 40% is 5.4, so one number carries
    /// level crossings during the count-up.
    /// </summary>
    float _curExpRate = 0.0f;                       //!< 現在の経験値.
    /// <summary>
    /// Same level-plus-fraction form as _curExpRate, built from the new level and rate.
    /// </summary>
    float _tgtExpRate = 0.0f;                       //!< 加算する経験値.
    /// <summary>
    /// Set to the whole distance to the target, so adding it scaled by frame time covers the gap in
    /// about one second.
    /// </summary>
    float _expAddSpeed = 0.0f;                      //!< 加算速度.
    /// <summary>
    /// Reused by both the user money count-up and the treasure money count-up; each Init sets a new
    /// start value.
    /// </summary>
    int _curGold = 0;                               //!< 現在の取得マネー数.
    int _tgtGold = 0;                               //!< 加算するマネー数.
    /// <summary>
    /// Only declared here; the count-ups add values computed from _goldAddSpeed.
    /// </summary>
    int _addGold = 0;                               //!< 加算値.
    /// <summary>
    /// Set to the whole distance to the target, so multiplying by frame time gives about a
    /// one-second count-up.
    /// </summary>
    float _goldAddSpeed = 0.0f;                     //!< 加算値.
    /// <summary>
    /// Reused by two count-ups in the bonus phase: multiplied energy in step 6 and gacha points
    /// gained in step 8.
    /// </summary>
    int _curGachaPt = 0;                            //!< 現在の取得ガチャエナジー数.
    int _tgtGachaPt = 0;                            //!< 加算するマネー数.
    /// <summary>
    /// The current gacha point total with treasure-granted entries of item id 11 subtracted, used
    /// for the label and the gained amount.
    /// </summary>
    int _nowGachaPt = 0;                            //!< 加算値.
    /// <summary>
    /// Set to the whole distance of the active count-up, so it runs in about one second.
    /// </summary>
    float _GachaPtSpd = 0.0f;                       //!< 加算値.
    /// <summary>
    /// Multiplier chosen from the number of bonuses earned: 0 gives 1.0, 1 gives 1.3, 2 gives 1.6
    /// and 3 gives 2.0.
    /// </summary>
    float _rankGachaRate = 0.0f;                    //!< ランク倍率.

    bool _questClearBonusFull = true;               //!< クエスト報酬ボーナス.
    bool _questClearRankSFirst = false;             //!< 条件なし 報酬3倍.
    QuestCurrent.Rank _questClearRank = QuestCurrent.Rank.None;//!< クエスト報酬ランク.

    /// <summary>
    /// Index of the next hero checked for a level-up window; advances one hero per frame while no
    /// window is open.
    /// </summary>
    int _lvUpCharaCnt = 0;                          //!< レベルアップキャラクター演出カウンター.

    HelperInfoElem _helperItem = null;              //!< ヒーローの情報.
    /// <summary>
    /// Spawned only when the user level changed, and destroyed with its object once it reports
    /// done.
    /// </summary>
    PanelLvUpUser _lvUpUser = null;                 //!< マネージャーレベルアップ.
    /// <summary>
    /// Holds one box per treasure entry; cleared and destroyed when the treasure money phase ends.
    /// </summary>
    ItemTreasureBox[] _treasure = null;             //!< 獲得宝箱.
    /// <summary>
    /// Set by a tap and read by several phases; once set it also shortens the following phases
    /// until bonus step 3 clears it.
    /// </summary>
    bool _isSkip = false;                           //!< スキップ判定.

    /// <summary>
    /// Non-null only while the looping money count sound plays, so repeated per-frame Play calls
    /// start it once.
    /// </summary>
    CriAtomPlayValue _seMoneyCount = null;
    /// <summary>
    /// Non-null only while the looping experience sound plays, as with _seMoneyCount.
    /// </summary>
    CriAtomPlayValue _seExpUp = null;

    //*************************************************************
    /// <summary>
    /// Awake.
    /// </summary>
    //*************************************************************
    private void Awake()
    {
        // Hides every phase panel up front so nothing shows before SetResult starts the first
        // phase.
        _objHeroResult.SetActive(false);
        _objUserResult.SetActive(false);
        _objTreasure.SetActive(false);

        _objBase.SetActive(true);

        // Effect
        var eff = Instantiate(Resources.Load("Effect_WC/Prefab/Event/ue_res_bg")) as GameObject;

        // Max keeps Update idle until SetResult sets a real state.
        _state = ResultDispState.Max;
        _counter = 0.0f;

        // Created before any card list item is built, since InitHeroGrowUp passes it to each one.
        _partyManager = new PartyManager();
    }

    //*************************************************************
    /// <summary>
    /// Enable.
    /// </summary>
    //*************************************************************
    private void OnEnable()
    {
        // Subscribed while enabled and removed in OnDisable, so taps reach OnFingerTap only while
        // this panel is active.
        FingerGestures.OnFingerTap += OnFingerTap;
    }

    //*************************************************************
    /// <summary>
    /// Disable.
    /// </summary>
    //*************************************************************
    private void OnDisable()
    {
        FingerGestures.OnFingerTap -= OnFingerTap;
    }

    /// <summary>
    /// Drops the references to the earnings and party data when the panel object is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        _battleEarnings = null;
        _partyManager = null;
    }

    //*************************************************************
    /// <summary>
    /// Update.
    /// </summary>
    //*************************************************************
    private void Update()
    {
        // One Exec call per frame for the current phase; each Exec moves the state forward by
        // calling the next Init.
        switch (_state)
        {
        case ResultDispState.HeroGrowUp:        ExecHeroGrowUp();       break;
        case ResultDispState.LvUpChara:         ExecLvUpChara();        break;
        case ResultDispState.ExpUser:           ExecExpUser();          break;
        case ResultDispState.GoldUser:          ExecGoldUser();         break;
        case ResultDispState.BonusUser:         ExecBonusUser();        break;
        case ResultDispState.GachaUser:         ExecGachaUser();        break;
        case ResultDispState.LvUpUser:          ExecLvUpUser();         break;
        case ResultDispState.OpenTreasure:      ExecOpenTreasure();     break;
        case ResultDispState.GoldTreasure:      ExecGoldTreasure();     break;
        }
    }

    //*************************************************************
    /// <summary>
    /// OnFingerTap.
    /// </summary>
    //*************************************************************
    private void OnFingerTap(int fingerIndex, Vector2 fingerPos)
    {
        // LvUpUser, Done and Max have no case here, so taps during the user level-up panel or
        // after the sequence ends do nothing.
        switch (_state)
        {
        case ResultDispState.HeroGrowUp:        SkipHeroGrowUp();       break;
        case ResultDispState.LvUpChara:         SkipLvUpChara();        break;
        case ResultDispState.ExpUser:           SkipExpUser();          break;
        case ResultDispState.GoldUser:          SkipGoldUser();         break;
        case ResultDispState.BonusUser:         SkipBonusUser();        break;
        case ResultDispState.GachaUser:         SkipGachaUser();        break;
        case ResultDispState.OpenTreasure:      SkipOpenTreasure();     break;
        case ResultDispState.GoldTreasure:      SkipGoldTreasure();     break;
        }
    }

    //*************************************************************
    /// <summary>
    /// UpdateHelperRing.
    /// </summary>
    //*************************************************************
    private void UpdateHelperRing()
    {

    }

    //*************************************************************
    /// <summary>
    /// InitHeroGrowUp.
    /// </summary>
    //*************************************************************
    void InitHeroGrowUp()
    {
        // Builds a fresh list each time, so heroes from an earlier call are not carried over.
        _listCardExp = new List<PanelResultExp>();

        _objHeroResult.SetActive(true);
        // This value is not read again in this phase, since InitLvUpChara overwrites it.
        _counter = 0.5f;

        // Heroes past the end of chara_exp are skipped; the index i picks both the hero data and
        // the two layout slots.
        for (int i = 0; i < _battleEarnings.chara.Length; i++) {
            if (i >= _battleEarnings.chara_exp.Length) {
                continue;
            }

            // Spawns a card list item under the i-th slot to show the hero's card.
            GameObject obj = NGUITools.AddChild(_nullCardListItem[i], Resources.Load("2D_WC/Prefab/Party/CardListItem") as GameObject);
            obj.name = "CardListItem_" + i;

            CardListItem cardListItem = obj.GetComponent<CardListItem>();
            var chara = _battleEarnings.chara[i];

            var cardData = DataManager.user.player.GetCardInfoByIndex(chara.cardIdx);
            var charaData = DataManager.user.player.GetCharaInfoByIndex(chara.liveIdx);
            // Builds party member data from the hero's card and character indexes so the card item
            // can be initialized.
            var member = new PartyManager.MemberData(cardData, charaData, PartyManager.CharacterType.None, -1);

            cardListItem.Initialize(_partyManager, base.gameObject, member, i, true);
            cardListItem.SetFrameSize(CardListType.Helper);
            cardListItem.DispStatus(false);
            // Shows the level from before the battle; the experience row built below then takes
            // the hero from there.
            cardListItem.SetDummyLevel(chara.prev.lv);


            // Spawns the experience row in the matching slot and links it to the card item so the
            // two can work together.
            obj = NGUITools.AddChild(_nullCardExp[i], Resources.Load("2D_WC/Prefab/BattleResult/Panel_Result_Exp") as GameObject);
            obj.name = "CardExp_" + i;

            PanelResultExp cardExp = obj.GetComponent<PanelResultExp>();
            cardExp.Initialize(chara, _battleEarnings.chara_exp[i], cardListItem);
            _listCardExp.Add(cardExp);
        }

        // Set after all rows exist so that ExecHeroGrowUp only checks a complete list.
        _state = ResultDispState.HeroGrowUp;
    }

    //*************************************************************
    /// <summary>
    /// ExecHeroGrowUp.
    /// </summary>
    //*************************************************************
    void ExecHeroGrowUp()
    {
        // Moves on once no row is still running; an empty list also passes at once.
        if (!_listCardExp.Any(a => !a.IsEnd()))
        {
            InitLvUpChara();
        }
    }
    //*************************************************************
    /// <summary>
    /// SkipHeroGrowUp.
    /// </summary>
    //*************************************************************
    void SkipHeroGrowUp()
    {

    }

    //-----------------------------------------//
    // ヒーローレベルアップ演出
    //-----------------------------------------//
    //*************************************************************
    /// <summary>
    /// InitLvUpChara.
    /// </summary>
    //*************************************************************
    void InitLvUpChara()
    {
        // The experience rows are hidden before the level-up windows are shown one by one.
        _objHeroResult.SetActive(false);

        _state = ResultDispState.LvUpChara;
        // Not read by ExecLvUpChara; ExecExpUser may use whatever remains here if there is no
        // experience to count up.
        _counter = 2.0f;
        _lvUpCharaCnt = 0;
    }

    //*************************************************************
    /// <summary>
    /// ExecLvUpChara.
    /// </summary>
    //*************************************************************
    void ExecLvUpChara()
    {
        // Checks one hero per frame while no window is open; a hero whose level and level cap are
        // unchanged is passed over without a window.
        if (!LevelUpWindow.IsShow())
        {
            // A null chara array or a counter past the end means every hero has been checked.
            if (_battleEarnings.chara != null && _battleEarnings.chara.Length > _lvUpCharaCnt)
            {
                CharaResultInfo chara = _battleEarnings.chara[_lvUpCharaCnt];

                //レベル, 天井が変わる時.
                if (chara.prev.lv != chara.now.lv
                    || chara.prev.maxlv != chara.now.maxlv
                    )
                {
                    LevelUpWindow.Show(chara, false);
                    CardInfo cardData = DataManager.user.player.GetCardInfoByIndex(chara.cardIdx);
                    LevelUpWindow.LoadCharaTexture(cardData.ID);
                    _objTitle.SetActive(false);
                }
                // Advances even when a window opened, so after it closes the next frame checks the
                // following hero.
                _lvUpCharaCnt++;
            }
            else
            {
                // Total party power is recalculated once after all heroes are handled, before the
                // user phase starts.
                DataManager.user.player.deck.CalcTotalPower();

                InitExpUser();
            }

        }
        else
        {
            // Waits each frame until the open window finishes; hiding it returns control to the
            // next hero check.
            if (!LevelUpWindow.IsDone()) return;

            LevelUpWindow.Hide();
            _objTitle.SetActive(true);
        }
    }

    //*************************************************************
    /// <summary>
    /// SkipLvUpChara.
    /// </summary>
    //*************************************************************
    void SkipLvUpChara()
    {

    }

    //-----------------------------------------//
    /// ユーザー演出
    //-----------------------------------------//
    //*************************************************************
    /// <summary>
    /// InitExpUser.
    /// </summary>
    //*************************************************************
    void InitExpUser()
    {
        // Hides the hero rows again, since SetResult can enter here directly without going through
        // the hero phases.
        _objHeroResult.SetActive(false);

        _objUserResult.SetActive(true);

        // These stay hidden until the experience count-up or the bonus steps show them.
        _objExpToNext.SetActive(false);
        _objRankUp.SetActive(false);
        _objRankRoot.SetActive(false);
        _objRankEffect.SetActive(false);

        // ExecExpUser waits for this animation to finish before counting.
        _UserResultAnim.Play("Btl_res_UserResult_in");

        _state = ResultDispState.ExpUser;

        // Adds the level to the rate so level-ups become one continuous range; e.g. level 5 at 0.4
        // gives 5.4, and level 6 at 0.2 gives 6.2.
        _curExpRate = _battleEarnings.prevExpRate + _battleEarnings.prevLv;
        _tgtExpRate = _battleEarnings.nowExpRate + _battleEarnings.nowLv;
        // With the example values, 6.2 minus 5.4 gives a speed of 0.8 per second, so the count-up
        // takes about one second.
        _expAddSpeed = (_tgtExpRate - _curExpRate) / 1f;

        _userExpNum.text = "＋" + _battleEarnings.exp.ToString();
        // Keeps only the fraction, so 5.4 puts the gauge at 0.4.
        _gageSlider.value = _curExpRate - (int)_curExpRate;

        // A negative amount to the next level is shown as MAX instead of a number.
        if (_battleEarnings.expToNext < 0)
        {
            _expToNext.text = "[FFFF00]MAX[-]";
        }
        else
        {
            // The number is padded to five characters so the label width stays the same.
            _expToNext.text = "あと " + string.Format("{0,5}", _battleEarnings.expToNext);
        }
		
        // The money count-up starts from the money held before the battle.
        _curGold = _battleEarnings.prevMoney;
        _tgtGold = _battleEarnings.nowMoney;

        //宝箱で付与されたマネーは除く
        if (_battleEarnings.treasure != null)
        {
            for (int i = 0; i < _battleEarnings.treasure.Length; i++)
            {
                // Treasure entries of item kind with id 10 are taken off the target, and
                // InitOpenTreasure adds them back during the treasure money count-up.
                if (_battleEarnings.treasure[i].type == TreasureKind.item && _battleEarnings.treasure[i].id == 10)
                {
                    _tgtGold -= _battleEarnings.treasure[i].val;
                }
            }
        }

        // The whole gap is used as speed so the count-up takes about one second; e.g. from 500 to
        // 800 the speed is 300 per second.
        _goldAddSpeed = _tgtGold - _curGold;

        _userGoldNum.text = "＋" + (_tgtGold - _curGold).ToString("#,0");
        _userGoldCurrent.text = _curGold.ToString("#,0") + "マネー";



        // Resets three bonus slots to the off look; every bonus array must have at least three
        // entries.
        for (int i = 0; i < 3; i++)
        {
            _bonusObjectOn[i].SetActive(false);
            _bonusObjectOff[i].SetActive(true);
            _bonusTitle[i].color = Color.gray;
        }

        // Bonus titles are filled from the battle's conditions only when there are any; otherwise
        // the labels keep their existing text.
        BattleBonusCondition[] conditions = DataManager.battle.GetConditions();

        if (conditions != null)
        {
            for (int i = 0; i < _bonusTitle.Length; i++)
            {
                _bonusTitle[i].text = DataManager.battleBonus.GetByCondition(conditions[i]);
            }
        }

        // Counts how many of the three bonus flags are set; with no bonus data the count stays 0.
        int bonusCount = 0;
        if (_battleEarnings.bonus != null)
        {
            if (_battleEarnings.bonus.rb0) { bonusCount++; }
            if (_battleEarnings.bonus.rb1) { bonusCount++; }
            if (_battleEarnings.bonus.rb2) { bonusCount++; }
        }

        // Each count picks a label sprite, a rate sprite, a rank sprite and the gacha multiplier;
        // with 0 the label and rate sprites are emptied and the multiplier is 1.0.
        string rankName = "btl_res_resuit_chainrank_03";
        switch (bonusCount)
        {
            case 0:
                _sprBonusLabel.spriteName = string.Empty;
                _sprBonusRate.spriteName = string.Empty;
                rankName = "btl_res_resuit_chainrank_03";
                _rankGachaRate = 1.0f;
                break;
            case 1:
                _sprBonusLabel.spriteName = "btl_res_bonus_text_B";
                _sprBonusRate.spriteName = "btl_res_bonus_30per";
                rankName = "btl_res_resuit_chainrank_02";
                _rankGachaRate = 1.3f;
                break;
            case 2:
                _sprBonusLabel.spriteName = "btl_res_bonus_text_A";
                _sprBonusRate.spriteName = "btl_res_bonus_60per";
                rankName = "btl_res_resuit_chainrank_01";
                _rankGachaRate = 1.6f;
                break;
            case 3:
                _sprBonusLabel.spriteName = "btl_res_bonus_text_S";
                _sprBonusRate.spriteName = "btl_res_bonus_100per";
                rankName = "btl_res_resuit_chainrank_00";
                _rankGachaRate = 2.0f;
                break;
        }

        // Every rank sprite gets the same name; bonus step 3 checks entry 0 for the top-rank name.
        foreach (var bonusRank in _bonusRank)
        {
            bonusRank.spriteName = rankName;
        }
        // Resizes each sprite to its new image and marks it changed so the new size shows.
        _sprBonusLabel.MakePixelPerfect();
        _sprBonusLabel.MarkAsChanged();
        _sprBonusRate.MakePixelPerfect();
        _sprBonusRate.MarkAsChanged();

        // Hidden now and shown later by bonus steps 4 and 8.
        _objBonusRoot.SetActive(false);
        _objGachaEffect.SetActive(false);

        // Shows the raw battle points first; bonus step 6 counts this label up to the multiplied
        // value.
        _getEnergyPt.text = _battleEarnings.battlePoint.ToString();
        _getGachaPt.text = "＋0";

        // Like the money target, gacha points from item id 10's sibling entry id 11 are taken out
        // so only battle gains are counted in step 7.
        _nowGachaPt = _battleEarnings.nowGachaPt;
        //宝箱で付与されたエナジーは除く
        if (_battleEarnings.treasure != null)
        {
            for (int i = 0; i < _battleEarnings.treasure.Length; i++)
            {
                if (_battleEarnings.treasure[i].type == TreasureKind.item && _battleEarnings.treasure[i].id == 11)
                {
                    _nowGachaPt -= _battleEarnings.treasure[i].val;
                }
            }
        }

        // Shows the adjusted gacha point total with thousands separators.
        _curGachaPtLabel.text = _nowGachaPt.ToString("#,0") + "pts";

        // Revealed at bonus step 7 when the gacha point count-up starts.
        _objGachaPtConv.SetActive(false);
    }

    //*************************************************************
    /// <summary>
    /// ExecExpUser.
    /// </summary>
    //*************************************************************
    void ExecExpUser()
    {
        // Waits for the entry animation; a tap jumps it to its end so it stops on a following
        // frame.
        if (_UserResultAnim.isPlaying)
        {
            if (_isSkip)
            {
                _UserResultAnim["Btl_res_UserResult_in"].time = _UserResultAnim["Btl_res_UserResult_in"].length;
            }
            return;
        }

        // While below the target the value rises; once equal, the else branch holds for the
        // countdown and then moves on.
        if (_curExpRate < _tgtExpRate) {
            PlayExpUpSE();
            // The 0.001 floor keeps the value moving even when the speed times frame time would be
            // tiny.
            _curExpRate += Mathf.Max(0.001f, _expAddSpeed * Time.deltaTime);

            // A tap, or overshooting the target, snaps to the exact target, starts a 0.6-second
            // hold, stops the sound and shows the amount to the next level.
            if (_curExpRate >= _tgtExpRate || _isSkip) {
                _curExpRate = _tgtExpRate;
                _counter = 0.6f;
                StopExpUpSE();
                _objExpToNext.SetActive(true);
            }

            // With the example, 5.9 gives 0.9, and the next step 6.1 gives 0.1, which is lower
            // than 0.9 and marks the level crossing.
            float newExpRate = _curExpRate - (int)_curExpRate;
            // The rank-up marker appears only if the level really rose and the gauge has just
            // wrapped, or at once on a skip.
            if (_battleEarnings.prevLv < _battleEarnings.nowLv) {
                if (newExpRate < _gageSlider.value || _isSkip) {
                    _objRankUp.SetActive(true);
                }
            }
            // Written after the wrap check, since that check compares against the previous gauge
            // value.
            _gageSlider.value = newExpRate;
        } else {
            // If the target was never ahead of the start, this branch runs at once and waits out
            // whatever _counter still holds.
            _counter -= Time.deltaTime;

            // A skip flag set earlier in this phase also ends the hold at once and stays set into
            // the money phase.
            if (_counter <= 0 || _isSkip) {
                InitGoldUser();
            }
        }
    }

    //*************************************************************
    /// <summary>
    /// SkipExpUser.
    /// </summary>
    //*************************************************************
    void SkipExpUser()
    {
        // Only sets the flag; ExecExpUser reads it on later frames.
        _isSkip = true;
    }

    //-----------------------------------------//
    /// マネー演出
    //-----------------------------------------//
    //*************************************************************
    /// <summary>
    /// InitGoldUser.
    /// </summary>
    //*************************************************************
    void InitGoldUser()
    {
        // Reuses the start and target set in InitExpUser, so no other setup is needed.
        _state = ResultDispState.GoldUser;
    }    

    //*************************************************************
    /// <summary>
    /// ExecGoldUser.
    /// </summary>
    //*************************************************************
    void ExecGoldUser()
    {
        // Waits while the user result animation is still playing.
        if (_UserResultAnim.isPlaying)
        {
            return;
        }

        // If there is no money gain, this goes straight to the hold and uses the leftover
        // _counter.
        if (_curGold < _tgtGold)
        {
            PlayMoneyCountSE();
            // The floor of 1 keeps small gains moving: a gap of 30 at 60 frames a second gives
            // 0.5, which truncates to 0, so it rises by 1 per frame.
            _curGold += Mathf.Max(1, (int)(_goldAddSpeed * Time.deltaTime));

            // A tap, or reaching the target, snaps to the exact value, sets a 0.6-second hold and
            // stops the looping sound.
            if (_curGold >= _tgtGold || _isSkip)
            {
                _curGold = _tgtGold;
                _counter = 0.6f;
                StopMoneyCountSE();
            }

            _userGoldCurrent.text = _curGold.ToString("#,0") + "マネー";
        }
        else
        {
            _counter -= Time.deltaTime;

            // A skip flag still set from earlier phases skips this hold too.
            if (_counter <= 0 || _isSkip)
            {
                InitBonusUser();
            }
        }
    }

    //*************************************************************
    /// <summary>
    /// SkipGoldUser.
    /// </summary>
    //*************************************************************
    void SkipGoldUser()
    {
        // Only sets the flag; ExecGoldUser reads it on later frames.
        _isSkip = true;
    }

    //-----------------------------------------//
    /// ボーナス演出
    //-----------------------------------------//
    //*************************************************************
    /// <summary>
    /// InitBonusUser.
    /// </summary>
    //*************************************************************
    void InitBonusUser()
    {
        // A counter of 0 lets step 0 run on the first frame after any animation ends.
        _state = ResultDispState.BonusUser;
        _counter = 0;
        _step = 0;
    }    

    //*************************************************************
    /// <summary>
    /// ExecBonusUser.
    /// </summary>
    //*************************************************************
    void ExecBonusUser()
    {
        //アニメーション中は待つ
        if (_UserResultAnim.isPlaying)
        {
            return;
        }
        
        // Each step sets a wait before the next; a set skip flag bypasses these waits.
        if (_counter > 0 && !_isSkip)
        {
            _counter -= Time.deltaTime;
            return;
        }

        switch (_step)
        {
            // Each of steps 0 to 2 lights one bonus slot only if its flag is set, then waits 0.2
            // seconds, or 0.6 after the third.
            case 0:         //リザルトボーナスアニメーション(1つ目)
                if (_battleEarnings.bonus != null && _battleEarnings.bonus.rb0)
                {
                    _bonusObjectOn[0].SetActive(true);
                    _bonusObjectOff[0].SetActive(false);
                    _bonusTitle[0].color = Color.white;
                    _bonusTweener[0].enabled = true;
                    Sound.SE.PlaySE("SE_RESULT_BONUS", null);
                }
                _counter = 0.2f;
                _step++;
                break;
            case 1:         //リザルトボーナスアニメーション(2つ目)
                if (_battleEarnings.bonus != null && _battleEarnings.bonus.rb1)
                {
                    _bonusObjectOn[1].SetActive(true);
                    _bonusObjectOff[1].SetActive(false);
                    _bonusTitle[1].color = Color.white;
                    _bonusTweener[1].enabled = true;
                    Sound.SE.PlaySE("SE_RESULT_BONUS", null);
                }
                _counter = 0.2f;
                _step++;
                break;
            case 2:         //リザルトボーナスアニメーション(3つ目)
                if (_battleEarnings.bonus != null && _battleEarnings.bonus.rb2)
                {
                    _bonusObjectOn[2].SetActive(true);
                    _bonusObjectOff[2].SetActive(false);
                    _bonusTitle[2].color = Color.white;
                    _bonusTweener[2].enabled = true;
                    Sound.SE.PlaySE("SE_RESULT_BONUS", null);
                }
                _counter = 0.6f;
                _step++;
                break;
            // Shows the rank, with the extra effect only for the top rank, and plays a special
            // sound when the multiplier is 2.0 or more.
            case 3:         //ランク表示
                _objRankRoot.SetActive(true);
                _objRankEffect.SetActive(_bonusRank[0].spriteName == "btl_res_resuit_chainrank_00");
                if (_rankGachaRate >= 2.0f) {
                    Sound.SE.PlaySE("SE_SRANK", null);
                }
                else {
                    Sound.SE.PlaySE("SE_RESULT_BONUS", null);
                }
                // Clears the skip flag so that a tap from earlier phases does not also skip the
                // rank display and the count-ups that follow.
                _isSkip = false;
                _counter = 1.6f;
                _step++;
                break;
            // With a multiplier above 1.0 the bonus panel is shown and steps 5 and 6 count up the
            // multiplied energy; otherwise step 7 comes next.
            case 4:         //ボーナス演出
                if (_rankGachaRate > 1.0f)
                {
                    _objBonusRoot.SetActive(true);
                    _counter = 0.6f;
                    _step++;
                }
                else
                {
                    _counter = 0.6f;
                    _step = 7;
                }
                break;
            // e.g. 100 battle points with two bonuses (1.6) counts from 100 to 160, with speed 60
            // per second.
            case 5:         //ボーナス倍率を適用したエナジーの値の初期化
                _curGachaPt = _battleEarnings.battlePoint;
                _tgtGachaPt = (int)(_battleEarnings.battlePoint * _rankGachaRate);
                _GachaPtSpd = _tgtGachaPt - _curGachaPt;
                _step++;
                break;
            case 6:
                // The same floor of 1 per frame as the money count-up keeps small gaps moving.
                _curGachaPt += Mathf.Max(1, (int)(_GachaPtSpd * Time.deltaTime));
                PlayMoneyCountSE();
                // A tap or reaching the target snaps to the exact value and sets a 0.6-second wait
                // before step 7.
                if (_curGachaPt >= _tgtGachaPt || _isSkip)
                {
                    _curGachaPt = _tgtGachaPt;
                    StopMoneyCountSE();
                    _counter = 0.6f;
                    _step++;
                }
                _getEnergyPt.text = _curGachaPt.ToString();
                break;
            case 7:
                _curGachaPt = 0;
                // Gacha points gained are the adjusted current total minus the value before the
                // battle, counted up from zero.
                _tgtGachaPt = (_nowGachaPt - _battleEarnings.prevGachaPt);
                _GachaPtSpd = _tgtGachaPt;
                _objGachaPtConv.SetActive(true);
                _step++;
                break;
            case 8:
                // Counts up the gained gacha points at about one second for the whole amount, at
                // least 1 per frame.
                _curGachaPt += Mathf.Max(1, (int)(_GachaPtSpd * Time.deltaTime));
                PlayMoneyCountSE();
                // Finishing shows the gacha effect and waits 0.6 seconds before step 9 starts the
                // gacha phase.
                if (_curGachaPt >= _tgtGachaPt || _isSkip)
                {
                    _curGachaPt = _tgtGachaPt;
                    StopMoneyCountSE();
                    _objGachaEffect.SetActive(true);
                    _counter = 0.6f;
                    _step++;
                }
                _getGachaPt.text = "＋" + _curGachaPt.ToString();
                break;
            case 9:
                // Hands over to the gacha phase, which plays the main animation and resets _step.
                InitGachaUser();
                break;
        }
    }

    //*************************************************************
    /// <summary>
    /// SkipBonusUser.
    /// </summary>
    //*************************************************************
    void SkipBonusUser()
    {
        // Taps at step 4 are ignored, so they neither skip the bonus panel wait nor carry into the
        // count-ups that follow.
        if (_step == 4)
        {
            return;
        }
        _isSkip = true;
    }

    //-----------------------------------------//
    /// ガチャポイント演出
    //-----------------------------------------//
    //*************************************************************
    /// <summary>
    /// InitGachaUser.
    /// </summary>
    //*************************************************************
    void InitGachaUser()
    {
        // ExecGachaUser waits for this animation first; a skip jumps it to its end.
        _UserResultAnim.Play("Btl_res_UserResult_main");

        _state = ResultDispState.GachaUser;
        // Hold of two seconds after the main animation before the exit animation plays.
        _counter = 2.0f;
        _step = 0;
    }

    //*************************************************************
    /// <summary>
    /// ExecGachaUser.
    /// </summary>
    //*************************************************************
    void ExecGachaUser()
    {
        //アニメーション中は待つ
        if (_UserResultAnim.isPlaying)
        {
            // A skip flag still set from the bonus phase makes the main animation jump to its end
            // at once.
            if (_isSkip)
            {
                _UserResultAnim["Btl_res_UserResult_main"].time = _UserResultAnim["Btl_res_UserResult_main"].length;
            }
            return;
        }

        // The countdown runs only when no animation is playing, so it starts after the main
        // animation ends.
        if (_counter > 0f)
        {
            _counter -= Time.deltaTime;
        }
        else
        {
            switch (_step)
            {
                // Step 0 starts the exit animation; the frames it plays return early above, and
                // step 1 runs once it has ended.
                case 0:
                    _UserResultAnim.Play("Btl_res_UserResult_out");
                    _step++;
                    break;
                case 1:
                    InitLvUpUser();
                    break;
            }
        }
    }

    //*************************************************************
    /// <summary>
    /// SkipGachaUser.
    /// </summary>
    //*************************************************************
    void SkipGachaUser()
    {
        // Only sets the flag; ExecGachaUser reads it on later frames.
        _isSkip = true;
    }

    //-----------------------------------------//
    /// ユーザーレベルアップ演出
    //-----------------------------------------//
    //*************************************************************
    /// <summary>
    /// InitLvUpUser.
    /// </summary>
    //*************************************************************
    void InitLvUpUser()
    {
        _objUserResult.SetActive(false);

        // A changed user level spawns the level-up panel and waits for it; otherwise the treasure
        // phase follows at once.
        if (_battleEarnings.prevLv != _battleEarnings.nowLv)
        {
            _state = ResultDispState.LvUpUser;

            GameObject obj = NGUITools.AddChild(gameObject, Resources.Load("2D_WC/Prefab/Common/Panel_LvUpUser") as GameObject);
            _lvUpUser = obj.GetComponent<PanelLvUpUser>();

            // The panel gets the full earnings to build its level-up display.
            _lvUpUser.SetLevelUpInfo(_battleEarnings);
            Sound.SE.PlaySE("JINGLE_PLAYER_LEVEL_UP", null);
        }
        else
        {
            InitOpenTreasure();
        }
    }

    //*************************************************************
    /// <summary>
    /// ExecLvUpUser.
    /// </summary>
    //*************************************************************
    void ExecLvUpUser()
    {
        // Polled each frame; once done, the panel object is destroyed and the treasure phase
        // starts.
        if (_lvUpUser.IsDone())
        {
            Destroy(_lvUpUser.gameObject);
            _lvUpUser = null;

            InitOpenTreasure();
        }
    }

    //-----------------------------------------//
    /// 獲得宝箱開封
    //-----------------------------------------//
    //*************************************************************
    /// <summary>
    /// InitOpenTreasure.
    /// </summary>
    //*************************************************************
    void InitOpenTreasure()
    {
        // With no treasure entries the sequence ends here in Done.
        if (_battleEarnings.treasure != null && _battleEarnings.treasure.Length > 0)
        {
            _state = ResultDispState.OpenTreasure;

            _objTreasure.SetActive(true);

            // Target is the current money; the start has treasure money removed below, so the
            // count-up shows only the treasure gain.
            _curGold = _battleEarnings.nowMoney;
            _tgtGold = _curGold;

            int treasureNum = _battleEarnings.treasure.Length;

            // Box spacing narrows as the count grows: under 4 uses 280, 4 to 5 uses 220, 6 uses
            // 185 and more uses 160.
            float width = 0;
            if (treasureNum < 4)
            {
                width = 280;
            }
            else if (treasureNum <= 5)
            {
                width = 220;
            }
            else if (treasureNum <= 6)
            {
                width = 185;
            }
            else
            {
                width = 160;
            }

            // Centres the row: e.g. 3 boxes at 280 give basePos 280 and x positions of -280, 0 and
            // 280.
            float basePos = (treasureNum - 1) * 0.5f * width;

            // The box scale shrinks with the count in the same brackets as the spacing, from 0.95
            // down to 0.55.
            Vector3 defScale = Vector3.one;
            if (treasureNum < 4)
            {
                defScale = Vector3.one * 0.95f;
            }
            else if (treasureNum <= 5)
            {
                defScale = Vector3.one * 0.75f;
            }
            else if (treasureNum <= 6)
            {
                defScale = Vector3.one * 0.65f;
            }
            else
            {
                defScale = Vector3.one * 0.55f;
            }

			// Allocated to the treasure count; ExecOpenTreasure and SkipOpenTreasure walk every
			// entry.
			_treasure = new ItemTreasureBox[treasureNum];

            for (int i = 0; i < treasureNum; i++)
            {
                ItemTreasureBox treasure = ItemTreasureBox.Create(_objTreasure);
				Transform t = treasure.transform;

                t.localPosition = new Vector3(width * i - basePos, 20, -10);
                t.localScale = defScale;

                _treasure[i] = treasure;

                // Each box is built from its matching treasure entry before the row is laid out.
                _treasure[i].Initialize(_battleEarnings.treasure[i], false, false, true);

                //マネーだったら加算する
                if (_battleEarnings.treasure[i].id == 10)
                {
                    // Entries with id 10 are taken off the start value; e.g. 1000 current money
                    // with a 200 entry counts from 800 to 1000.
                    _curGold -= _battleEarnings.treasure[i].val;
                }
            }

            // Whole gap per second, so the treasure money count-up takes about one second.
            _goldAddSpeed = (_tgtGold - _curGold) / 1f;

            _treasureGold.text = _curGold.ToString("#,0") + "マネー";

            // One-second hold after all boxes finish before the money count-up starts.
            _counter = 1.0f;
        }
        else
        {
            _state = ResultDispState.Done;
        }
    }

    //*************************************************************
    /// <summary>
    /// ExecOpenTreasure.
    /// </summary>
    //*************************************************************
    void ExecOpenTreasure()
    {
        //アセット読み込み待ち
        bool canStart = _treasure.All(x => x.IsLoadDone());

        //演出開始
        if (canStart)
        {
            // Boxes start one after another with a 0.15-second stagger: 0, 0.15, 0.3 and so on.
            for (int i = 0; i < _treasure.Length; i++)
            {
                _treasure[i].StartAnimation(0.15f * i);
            }
        }

        //演出終了判定
        bool allEnd = _treasure.All(x => x.IsAnimationEnd());

        //全ての演出が終了したら
        if (allEnd)
        {
            // The hold counts down only after every box has finished its animation.
            _counter -= Time.deltaTime;

            if (_counter <= 0)
            {
                InitGoldTreasure();
            }
        }
    }

    //*************************************************************
    /// <summary>
    /// SkipOpenTreasure.
    /// </summary>
    //*************************************************************
    void SkipOpenTreasure()
    {
        //アセット読み込み待ちだったときはスキップしない
        if (_treasure.Any(x => x.IsLoadWait()))
        {
            // Taps are ignored while any box is still loading its assets.
            return;
        }

        // Skips only the boxes whose animation has not ended, so finished boxes are left as they
        // are.
        for (int i = 0; i < _treasure.Length; i++)
        {
            if (!_treasure[i].IsAnimationEnd())
            {
                _treasure[i].SkipAnimation();
            }
        }
    }

    //-----------------------------------------//
    /// 獲得金額演出
    //-----------------------------------------//
    //*************************************************************
    /// <summary>
    /// InitGoldTreasure.
    /// </summary>
    //*************************************************************
    void InitGoldTreasure()
    {
        // The else branch in ExecGoldTreasure sets a new one-second hold when the count-up ends.
        _counter = 0;
        _state = ResultDispState.GoldTreasure;
    }

    //*************************************************************
    /// <summary>
    /// ExecGoldTreasure.
    /// </summary>
    //*************************************************************
    void ExecGoldTreasure()
    {
        // Rises at about one second for the whole gain, at least 1 per frame; with no gain it goes
        // straight to the hold.
        if (_curGold < _tgtGold)
        {
            _curGold += Mathf.Max(1, (int)(_goldAddSpeed * Time.deltaTime));

            // Reaching the target snaps to the exact value and starts a one-second hold.
            if (_curGold >= _tgtGold)
            {
                _curGold = _tgtGold;
                _counter = 1.0f;
                StopMoneyCountSE();
            }

            _treasureGold.text = _curGold.ToString("#,0") + "マネー";
        }
        else
        {
            // After the hold, all boxes are destroyed, the treasure panel is hidden and the
            // sequence ends in Done.
            _counter -= Time.deltaTime;
            if (_counter <= 0f)
            {
                for (int i = 0; i < _treasure.Length; i++)
                {
                    Destroy(_treasure[i].gameObject);
                    _treasure[i] = null;
                }

                _objTreasure.SetActive(false);

                _state = ResultDispState.Done;
            }
        }
    }

    //*************************************************************
    /// <summary>
    /// SkipGoldTreasure.
    /// </summary>
    //*************************************************************
    void SkipGoldTreasure()
    {
        // The first tap jumps the count to the target and starts a one-second hold; a tap during
        // the hold sets it to zero, so the next frame finishes.
        if (_curGold < _tgtGold)
        {
            _curGold = _tgtGold;
            _counter = 1.0f;
            StopMoneyCountSE();
            _treasureGold.text = _curGold.ToString("#,0") + "マネー";
        }
        else
        {
            _counter = 0;
        }
    }

    //*************************************************************
    /// <summary>
    /// SetResult.
    /// </summary>
    //*************************************************************
    public void SetResult(daBattleEarning earning, bool isDebug = false)
    {
        //********バトル報酬クラスをセットしてからいろいろする*************//
        _battleEarnings = earning;

        // Debug mode calls SetDebugEarnings after storing the earnings and before the phase is
        // chosen.
        if (isDebug)
        {
            SetDebugEarnings();
        }

        //1.ヒーロー獲得経験値演出
        if (_battleEarnings.chara_exp != null && _battleEarnings.chara_exp.Length > 0)
        {
            // Hero experience entries start the full sequence from the hero phase.
            InitHeroGrowUp();
        }
        //2.演習かどうか
        else if (_battleEarnings.exp == 0 && _battleEarnings.gold == 0 && _battleEarnings.bonus_point == 0 && _battleEarnings.battlePoint == 0)
        {
            // With no experience, gold, bonus points or battle points, only the treasure phases
            // run, or the sequence ends in Done when there are no treasures.
            InitOpenTreasure();
        }
        else
        {
            // Otherwise the hero phases are skipped and the sequence starts from the user
            // experience phase.
            InitExpUser();
        }
    }

    //*************************************************************
    /// <summary>
    /// IsDone.
    /// </summary>
    //*************************************************************
    public bool IsDone()
    {
        // Becomes true only after the last treasure phase, or when there is no treasure to open.
        return _state == ResultDispState.Done;
    }

    //*************************************************************
    /// <summary>
    /// PlayMoneyCountSE.
    /// </summary>
    //************************************************************
    private void PlayMoneyCountSE() {
        // Starts the looping sound only if none is playing, so calling this every frame starts it
        // once.
        if (_seMoneyCount == null) {
            _seMoneyCount = Sound.SE.PlaySE("SE_MONEY_COUNT", 1f, true);
        }
    }

    //*************************************************************
    /// <summary>
    /// StopMoneyCountSE.
    /// </summary>
    //************************************************************
    private void StopMoneyCountSE() {
        // Clears the handle after stopping so the next Play call starts the loop again.
        if (_seMoneyCount != null) {
            _seMoneyCount.Stop();
            _seMoneyCount = null;
        }
    }

    //*************************************************************
    /// <summary>
    /// PlayExpUpSE.
    /// </summary>
    //************************************************************
    private void PlayExpUpSE() {
        // Starts the looping experience sound only once per count-up, like PlayMoneyCountSE.
        if (_seExpUp == null) {
            _seExpUp = Sound.SE.PlaySE("SE_BATTLE_EXP_UP", 1f, true);
        }
    }

    //*************************************************************
    /// <summary>
    /// StopExpUpSE.
    /// </summary>
    //************************************************************
    private void StopExpUpSE() {
        // Clears the handle after stopping so the next count-up can start the sound again.
        if (_seExpUp != null) {
            _seExpUp.Stop();
            _seExpUp = null;
        }
    }

    //*************************************************************
    /// <summary>
    /// デバック用.
    /// </summary>
    //*************************************************************
    void SetDebugEarnings()
    {
    }
}
