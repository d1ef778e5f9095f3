/*
 * Drives one row of the map's quest list. Init stores the row index and the click callbacks.
 * Refresh takes a DispQuestInfo and keeps it, fills the labels and icons, shows only the child
 * group for its quest type, and reskins the background from a per-type sprite and color table. The
 * kept info later gates taps, so closed quests ignore them, and decides which effect may run: the
 * step marker for Main, the rank-up animation for Free, or the fragment effect for Boss. Each
 * effect is created by a Play method, polled by an IsDone method and removed by a Destroy method,
 * so callers run them in that order.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class MapQuestListElem : BaseObject
{
    /// <summary>
    /// Passed to Init. _index is the value handed back through both callbacks so the owner can tell
    /// which row was tapped. Either callback may be null, and then that tap does nothing.
    /// </summary>
    public struct InitDesc
    {
        public int _index;
        public System.Action<int> _onClickElem;
        public System.Action<int> _onClickDetail;
    }

    public const string kResPath = "2D_WC/Prefab/Map/Quest/MapQuestListElem";
    /// <summary>
    /// Prefab that PlayEffectFragmentUP creates under the Boss group.
    /// </summary>
    const string kResPathFragmentProgress = "2D_WC/Prefab/Map/Quest/MapQuestFragmentProgress";


    /// <summary>
    /// Column indexes into s_spriteBgNameArr, so the member order must match the column order of
    /// every row there.
    /// </summary>
    private enum BgType
    {
        AP,
        BG,
        TreasureInfoLine,
        ProgressOff,
        ProgressOn,
        BonusBg,
    }


    /// <summary>
    /// Tint for the _spriteBgPieceArr sprites, indexed by the same quest index as the rows of
    /// s_spriteBgNameArr.
    /// </summary>
    static readonly Color[] s_spriteBgColorArr = new Color[]
    {
        MapUtil.GetFloatColor(218, 61, 13),
        MapUtil.GetFloatColor(70, 137, 25),
        MapUtil.GetFloatColor(31, 108, 236),
    };
    // Quest1 = Main Quest, Quest2 = Free Quest, Quest3 = Boss Quest
    static readonly string[,] s_spriteBgNameArr = new string[,]
    {
        {
            "MAP_Gui_questpanel_ap_01",
            "MAP_Gui_questpanel_01",
            "MAP_Gui_questpanel_line_01",
            "MAP_Gui_questprogress_off_01",
            "MAP_Gui_questprogress_on_01",
            "MAP_Gui_questpanel_bonusbg_01",
        },
        {
            "MAP_Gui_questpanel_ap_02",
            "MAP_Gui_questpanel_02",
            "MAP_Gui_questpanel_line_02",
            "MAP_Gui_questprogress_off_02",
            "MAP_Gui_questprogress_on_02",
            "MAP_Gui_questpanel_bonusbg_02",
        },
        {
            "MAP_Gui_questpanel_ap_03",
            "MAP_Gui_questpanel_03",
            "MAP_Gui_questpanel_line_03",
            "MAP_Gui_questprogress_off_03",
            "MAP_Gui_questprogress_on_03",
            "MAP_Gui_questpanel_bonusbg_03",
        },
    };

    /// <summary>
    /// Quest indexes, used as row numbers in s_spriteBgNameArr and positions in _nullTypeArr.
    /// Refresh gets the same index by casting DispQuestInfo.Type to int.
    /// </summary>
    const int kMainQuest = 0;
    const int kFreeQuest = 1;
    const int kBossQuest = 2;
    const string kSpriteNameProgressOnMain = "MAP_Gui_questprogress_on_01";
    const string kSpriteNameProgressOnFree = "MAP_Gui_questprogress_on_02";
    const string kSpriteNameProgressOnHero = "MAP_Gui_questprogress_on_03";
    /// <summary>
    /// Maps a quest index to the lit progress sprite, the same names as the ProgressOn column. Any
    /// index other than 0 or 1, including out-of-range ones, falls to the third sprite.
    /// MapQuestProgress.SetType relies on this.
    /// </summary>
    public static string GetSpriteNameProgressOn(int questIdx)
    {
        if (questIdx == kMainQuest) return kSpriteNameProgressOnMain;
        if (questIdx == kFreeQuest) return kSpriteNameProgressOnFree;
        return kSpriteNameProgressOnHero;
    }


    /// <summary>
    /// Inspector references filled by Reset from fixed child paths. Most setters below check for
    /// null, so a missing child leaves that part of the row unchanged.
    /// </summary>
    [SerializeField] GameObject	_nullInfoLimit;
    [SerializeField] GameObject _nullInfoAnother;
    [SerializeField] GameObject _nullInfoBtn;
    /// <summary>
    /// One group per quest type, in quest-index order (main, free, extra, as Reset fills it).
    /// Refresh activates just the matching one.
    /// </summary>
    [SerializeField] GameObject[] _nullTypeArr;
    [SerializeField] UISprite _spriteNew;
    [SerializeField] UISprite _spriteClear;
    [SerializeField] UILabel _labelQuestTitle;
    [SerializeField] UILabel _labelQuestLv;
    [SerializeField] UILabel _labelAp;
    [SerializeField] UILabel _labelNeedFragmentTotal;
    [SerializeField] UILabel _labelOwnFragmentTotal;
    [SerializeField] MapQuestRewardBox _rewardBox;
    /// <summary>
    /// Step sprites that SetProgress indexes directly, so the array must hold at least as many
    /// entries as the chapter total and have no null slots.
    /// </summary>
    [SerializeField] UISprite[] _progress;
    [SerializeField] TextureController _texCtrQuestIcon;
    [SerializeField] UILabel _labelConditions;
    [SerializeField] GameObject _nullClose;
    /// <summary>
    /// Markers created by PlayEffectStepStory, held here until DestroyEffectStepStory destroys
    /// them.
    /// </summary>
    List<MapQuestProgress> _progressCtrList = new List<MapQuestProgress>();
    TextureController _texCtr;
    MapQuestRankup _efRankupCtr;
    MapCommonEffect _efFragmentUPCtr;

    [SerializeField] UISprite _spriteAPBg;
    [SerializeField] UISprite _spriteBG;
    [SerializeField] UISprite _spriteTreasureInfoLine;
    [SerializeField] UISprite _spriteBgPiece04;
    [SerializeField] UISprite[] _spriteBgPieceArr;
    [SerializeField] UILabel _labelChapterAndStory;
    [SerializeField] UISprite _spriteFreeQuestRank;
    [SerializeField] UILabel _labelFreeQuestRankNone;
    /// <summary>
    /// Every collider under the row, as found by Reset, toggled together by EnableButton.
    /// </summary>
    [SerializeField] Collider[] _colliderArr;

    /// <summary>
    /// Last info passed to Refresh. The click handlers and every effect method read it, so Refresh
    /// must run before them.
    /// </summary>
    DispQuestInfo _diInfo;
    InitDesc _initdesc;


    /// <summary>
    /// Plays the marker at the current step. A negative _stepNow is clamped, so -1 plays at slot 0.
    /// </summary>
    public void PlayEffectStepStory()
    {
        int n = Mathf.Max(0, _diInfo._stepNow);
        PlayEffectStepStory(n);
    }
    /// <summary>
    /// Main quests only. Creates a MapQuestProgress, parents it beside the step sprites at the
    /// local position of _progress[idx], and starts its animation; idx must be a valid index into
    /// _progress. The list is cleared first, so IsDone and Destroy deal only with this marker.
    /// </summary>
    public void PlayEffectStepStory(int idx)
    {
        if (_diInfo._type != DispQuestInfo.Type.Main) return;

        _progressCtrList.Clear();


        var parent = _progress[0].cachedTransform.parent;
        var progressCtr = WidgetUtil.Create<MapQuestProgress>(MapQuestProgress.kResPath);
        var target = _progress[idx];
        var pos = target.cachedTransform.localPosition;

        WidgetUtil.Parent(progressCtr.cachedTransform, parent, pos, Quaternion.identity);

        // Uses the same quest index as Refresh, so the marker matches the row's lit progress
        // sprites.
        int questIdx = (int)(_diInfo._type);
        progressCtr.SetType(questIdx);
        progressCtr.PlayAnim();

        _progressCtrList.Add(progressCtr);
    }
    /// <summary>
    /// True when every tracked marker has finished, and also when none was created, so polling
    /// never waits on a row without the effect.
    /// </summary>
    public bool IsDoneEffectStepStory()
    {
        foreach (var progressCtr in _progressCtrList)
        {
            if (progressCtr.IsEndPlayAnim() == false)
                return false;
        }
        return true;
    }
    /// <summary>
    /// Destroys every tracked marker and empties the list. With an empty list it does nothing.
    /// </summary>
    public void DestroyEffectStepStory()
    {
        foreach (var progressCtr in _progressCtrList)
        {
            var tmp = progressCtr;
            WcUtil.SafeDestroyGameObject(ref tmp);
        }
        _progressCtrList.Clear();
    }

    /// <summary>
    /// Free quests only. Hides the static rank icon, places the rank-up effect where the icon was
    /// under the same parent, and animates from the stored _resultRank to cur. DestroyEffectRankup
    /// shows the icon again.
    /// </summary>
    public void PlayEffectRankup(QuestCurrent.Rank cur)
    {
        if (_diInfo._type != DispQuestInfo.Type.Free) return;
        
        _efRankupCtr = WidgetUtil.Create<MapQuestRankup>(MapQuestRankup.kResPath);
        if (_efRankupCtr == null) return;
        if (_spriteFreeQuestRank == null) return;

        WidgetUtil.SafeEnableWidget(_spriteFreeQuestRank, false);
        var pos = _spriteFreeQuestRank.cachedTransform.localPosition;
        WidgetUtil.Parent(_efRankupCtr.cachedTransform, _spriteFreeQuestRank.cachedTransform.parent, pos, Quaternion.identity);
        _efRankupCtr.Play(_diInfo._resultRank, cur);
    }
    /// <summary>
    /// Reports done when no effect exists, for example on a row that is not Free.
    /// </summary>
    public bool IsDoneEffectRankup() { return _efRankupCtr != null ? _efRankupCtr.IsDonePlayAnim() : true; }
    /// <summary>
    /// Destroys the effect through a ref so the field is cleared, then re-enables the rank icon
    /// that PlayEffectRankup hid.
    /// </summary>
    public void DestroyEffectRankup()
    {
        WcUtil.SafeDestroyGameObject(ref _efRankupCtr);
        WidgetUtil.SafeEnableWidget(_spriteFreeQuestRank, true);
    }

    /// <summary>
    /// Boss quests only. Creates the fragment effect under _nullTypeArr[2], the group for quest
    /// index 2.
    /// </summary>
    public void PlayEffectFragmentUP()
    {
        if (_diInfo._type != DispQuestInfo.Type.Boss) return;
        
        var parentObj = _nullTypeArr[2]; 
        _efFragmentUPCtr = WidgetUtil.Create<MapCommonEffect>(kResPathFragmentProgress, parentObj);
        if (_efFragmentUPCtr == null) return;
    }
    /// <summary>
    /// Having no effect counts as done.
    /// </summary>
    public bool IsDoneEffectFragmentUP() { return _efFragmentUPCtr != null ? _efFragmentUPCtr.IsDone() : true; }
    public void DestroyEffectFragmentUP()
    {
        WcUtil.SafeDestroyGameObject(ref _efFragmentUPCtr);
    }

    /// <summary>
    /// Redraws the Main step sprites with n lit out of the stored chapter total, using the main
    /// sprite row.
    /// </summary>
    public void SetProgressForMain(int n) { SetProgress(n, _diInfo._chapterTotal, kMainQuest); }

    /// <summary>
    /// Writes both fragment counts. Refresh fills the same labels from DispQuestInfo for Boss rows.
    /// </summary>
    public void SetFragmentTotal(int own, int max)
    {
        WidgetUtil.SafeSetLabel(_labelOwnFragmentTotal, own.ToString());
        WidgetUtil.SafeSetLabel(_labelNeedFragmentTotal, max.ToString());
    }

    /// <summary>
    /// Enables or disables all child colliders. A null array or a null entry is skipped.
    /// </summary>
    public void EnableButton(bool b)
    {
        if (_colliderArr == null) return;

        foreach (var c in _colliderArr)
        {
            if (c == null) continue;
            c.enabled = b;
        }
    } 

    public void Init(InitDesc desc)
    {
        _initdesc = desc;
    }
    /// <summary>
    /// Keeps diInfo for later calls, hides the limit and another-info groups, and fills the fields
    /// shared by all quest types. It then applies the per-type parts and the colors.
    /// </summary>
    public void Refresh(DispQuestInfo diInfo)
    {
        _diInfo = diInfo;

        if (_nullInfoLimit != null) _nullInfoLimit.SetActive(false);
        if (_nullInfoAnother != null) _nullInfoAnother.SetActive(false);
        {
            SetTitle(diInfo._name);
            SetAP(diInfo._stamina);
            SetQuestLv(diInfo._difficulty);
            EnableNewIcon(diInfo.IsNew());
            EnableClearIcon(diInfo.IsCompleted());
            MapUtil.SetQuestTypeIconForPast(_texCtrQuestIcon, diInfo._type
                , diInfo._heroOrWeaponID, diInfo._difficultyLevel);
            // The closed overlay shows when the quest is not open. Its condition label is filled
            // either way.
            WidgetUtil.SafeSetActive(_nullClose, !diInfo._isOpen);
            WidgetUtil.SafeSetLabel(_labelConditions,diInfo._openConditions);
        }

        // The type's integer value is the quest index for _nullTypeArr, the sprite table rows and
        // the colors. A value outside 0..2 would throw on the table lookups below.
        int questIdx = (int)diInfo._type;
        if (_nullTypeArr != null)
        {
            for (int i = 0; i < _nullTypeArr.Length; ++i)
            {
                bool isActive = i == questIdx;
                WidgetUtil.SafeSetActive(_nullTypeArr[i], isActive);
            }
        }

        // Main rows light _stepNow of _chapterTotal step sprites and draw the reward box as
        // closed. They also show chapter and story text, such as 3-5, from the campaign lookup by
        // quest ID.
        if (diInfo._type == DispQuestInfo.Type.Main)
        {
            SetProgress(diInfo._stepNow, diInfo._chapterTotal, questIdx);
            SetTreasureBoxIcon(diInfo._rewardBoxData, false);

            EnableChapterAndStory(true);
            int chapter = 0;
            int story = 0;
            DataManager.episode.getCampaginIndex(_diInfo._questID, out chapter, out story);
            SetChapterAndStory(chapter, story);
        }
        else if (diInfo._type == DispQuestInfo.Type.Free)
        {
            // Free rows show the best rank or the no-rank label, and draw the reward in its opened
            // state once the quest is completed.
            SetProgressFree(_diInfo._resultRank);
            SetTreasureBoxIcon(diInfo._rewardBoxData, diInfo.IsCompleted());
            EnableChapterAndStory(false);
        }
        else
        {
            // Any other type is handled as Boss: it shows fragment counts and the reward box, with
            // no chapter text.
            WidgetUtil.SafeSetLabel(_labelNeedFragmentTotal, diInfo._needFragmentTotal.ToString());
            WidgetUtil.SafeSetLabel(_labelOwnFragmentTotal, diInfo._ownFragmentTotal.ToString());
            SetTreasureBoxIcon(diInfo._rewardBoxData, diInfo.IsCompleted());
            EnableChapterAndStory(false);
        }


        // Reskins the panel from the table row for this quest type; for example, questIdx 1 picks
        // the _02 names.
        if (_spriteAPBg != null) _spriteAPBg.spriteName = s_spriteBgNameArr[questIdx, (int)BgType.AP];
        if (_spriteBG != null) _spriteBG.spriteName = s_spriteBgNameArr[questIdx, (int)BgType.BG];
        if (_spriteTreasureInfoLine != null) _spriteTreasureInfoLine.spriteName = s_spriteBgNameArr[questIdx, (int)BgType.TreasureInfoLine];
        if (_spriteBgPiece04)   _spriteBgPiece04.spriteName = s_spriteBgNameArr[questIdx, (int)BgType.BonusBg];
        if (s_spriteBgColorArr != null)
        {
            // Tints each background piece. Null entries are skipped, but the array itself must be
            // set.
            foreach (var sprite in _spriteBgPieceArr)
            {
                if (sprite == null) continue;

                sprite.color = s_spriteBgColorArr[questIdx];
            }
        }

        // During the tutorial the info button is hidden, which also stops OnClickDetail taps.
        if( SequenceManager.IsTutorial() )
            _nullInfoBtn.SetActive(false);
    }
    
    /// <summary>
    /// Maps a QuestType to a quest index. Any type not listed falls back to 0, the main row.
    /// </summary>
    int GetQuestIdx( QuestType type )
    {
        switch (type)
        {
        case QuestType.Main:
            return 0;
        case QuestType.Free:
            return 1;
        case QuestType.HeroChara:
            return 2;
        default:
            return 0;
        }
    }


    void SetTitle(string sz)
    {
        if (_labelQuestTitle != null) _labelQuestTitle.text = sz;
    }
    void SetAP(int val)
    {
        if (_labelAp != null) {
            if( SequenceManager.IsTutorial() )  // チュートリアル中は-表示
                _labelAp.text = "-";
            else
                _labelAp.text = val.ToString();
        }
    }
    void SetQuestLv(int val)
    {
        if (_labelQuestLv != null) _labelQuestLv.text = val.ToString();
    }
    void EnableChapterAndStory(bool b)
    {
        if (_labelChapterAndStory != null) _labelChapterAndStory.enabled = b;
    }
    void SetChapterAndStory(int chapter, int story)
    {
        if (_labelChapterAndStory != null) _labelChapterAndStory.text = string.Format("{0}-{1}", chapter, story);
    }
    /// <summary>
    /// Shows the first max step sprites and hides the rest, then picks on or off sprites from the
    /// questIdx row. With progress 2 and max 5, slots 0-1 get ProgressOn, slots 2-4 get
    /// ProgressOff, and slots 5 and up are hidden. A max above _progress.Length throws.
    /// </summary>
    void SetProgress(int progress, int max, int questIdx)
    {
        var arrLen = _progress.Length;
        for (int i = 0; i < arrLen; ++i)
        {
            _progress[i].enabled = i < max;
        }

        for (int i = 0; i < max; ++i)
        {
            bool isOn = (i < progress);
            BgType type = isOn ? BgType.ProgressOn : BgType.ProgressOff;

            _progress[i].spriteName = s_spriteBgNameArr[questIdx, (int)type];
        }
    }
    /// <summary>
    /// None shows the no-rank label. Any other rank shows the rank sprite named by
    /// MapUtil.GetResultRankName.
    /// </summary>
    public void SetProgressFree(QuestCurrent.Rank rank)
    {
        if (rank != QuestCurrent.Rank.None)
        {
            EnableFreeQuestRankNone(false);
            EnableFreeQuestRank(true);
            if (_spriteFreeQuestRank != null)
            {
                _spriteFreeQuestRank.spriteName = MapUtil.GetResultRankName(rank);
            }
        }
        else
        {
            EnableFreeQuestRankNone(true);
            EnableFreeQuestRank(false);
        }
    }
    void EnableFreeQuestRankNone(bool b)
    {
        if (_labelFreeQuestRankNone != null) _labelFreeQuestRankNone.enabled = b;
    }
    void EnableFreeQuestRank(bool b)
    {
        if (_spriteFreeQuestRank != null) _spriteFreeQuestRank.enabled = b;
    }
    void EnableNewIcon(bool b)
    {
        if (_spriteNew != null) _spriteNew.enabled = b;
    }
    void EnableClearIcon(bool b)
    {
        if (_spriteClear != null) _spriteClear.enabled = b;
    }
    /// <summary>
    /// Rows pass no append skill, so MapQuestRewardBox takes its treasure-box path from here.
    /// </summary>
    void SetTreasureBoxIcon(RewardBoxData data, bool isOpen)
    {
        if (_rewardBox != null) _rewardBox.Refresh(data, null, isOpen);
    }
    /// <summary>
    /// Toggles only the collider on this GameObject, unlike EnableButton, which covers all
    /// children. GetComponent must find one.
    /// </summary>
    public void SetTouchEnable(bool flag)
    {
        GetComponent<Collider>().enabled    = flag;
    }
    /// <summary>
    /// A row tap is ignored while the quest is closed or when there is no callback. Otherwise it
    /// plays the touch sound and reports the Init index.
    /// </summary>
    void OnClickElem()
    {
        if (_diInfo._isOpen && _initdesc._onClickElem != null)
        {
            Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
            _initdesc._onClickElem(_initdesc._index);
        }
    }
    /// <summary>
    /// The info button tap uses the same gate and reports through the detail callback.
    /// </summary>
    void OnClickDetail()
    {
        if (_diInfo._isOpen && _initdesc._onClickDetail != null)
        {
            Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
            _initdesc._onClickDetail(_initdesc._index);
        }
    }


    /// <summary>
    /// Unity calls Reset in the editor when the component is added or reset. It binds every
    /// reference by fixed child names, so renaming a child in the prefab leaves that field null. It
    /// also registers the tap handlers on the row and on info_btn.
    /// </summary>
    void Reset()
    {
        _nullInfoLimit = WidgetUtil.FindChildGameObject(cachedGameObject, "Null_Info_Quest_limit");
        _nullInfoAnother = WidgetUtil.FindChildGameObject(cachedGameObject, "Null_Info_Another");
        _nullInfoBtn = WidgetUtil.FindChildGameObject(cachedGameObject, "null_info");
        _nullTypeArr = new GameObject[3];
        _nullTypeArr[0] = WidgetUtil.FindChildGameObject(cachedGameObject, "Null_quest_main");
        _nullTypeArr[1] = WidgetUtil.FindChildGameObject(cachedGameObject, "Null_quest_free");
        _nullTypeArr[2] = WidgetUtil.FindChildGameObject(cachedGameObject, "Null_quest_extra");
        _spriteNew = WidgetUtil.FindChildByPath<UISprite>(cachedTransform, "Null_Icon_New/Icon_New");
        _spriteClear = WidgetUtil.FindChildByPath<UISprite>(cachedTransform, "Null_Icon_New/Icon_Clear");
        _labelQuestTitle = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "Null_questTitle/Label_QuestTitle");
        _labelQuestLv = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "Null_questTitle/Quest_LV_enemy/Label_Quest_Lv_num");
        _labelAp = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "Null_questtype/Null_Info_Ap/Label_UseAp");
        _labelNeedFragmentTotal = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "Null_questtype/Null_quest_extra/Label_Fragment");
        _labelOwnFragmentTotal = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "Null_questtype/Null_quest_extra/Label_FragmentGet");
        _rewardBox = WidgetUtil.GetComponentInChildrenWarn<MapQuestRewardBox>(this);
        var nullProgress = WidgetUtil.FindChildGameObject(cachedGameObject, "Null_quest_progress");
        _progress = nullProgress.GetComponentsInChildren<UISprite>();
        // Keeps only sprites whose names start with Sprite_quest_progress_, in the hierarchy order
        // GetComponentsInChildren returns, and that order sets the step slot order.
        _progress = _progress.Where(p => p.name.StartsWith("Sprite_quest_progress_")).ToArray<UISprite>();
        _texCtrQuestIcon = WidgetUtil.FindChildByPath<TextureController>(cachedTransform, "Null_questtype/Null_quest_icon/Texture_quest_icon");
        _labelConditions = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "null_close/LabelCondition");
        _nullClose = WidgetUtil.FindChildGameObject(cachedGameObject, "null_close");

        _spriteAPBg = WidgetUtil.FindChildByPath<UISprite>(cachedTransform, "Null_questtype/Null_Info_Ap/Sprite_Ap");
        _spriteBG = WidgetUtil.FindChildByPath<UISprite>(cachedTransform, "Quest_panel_type");
        _spriteTreasureInfoLine = WidgetUtil.FindChildByPath<UISprite>(cachedTransform, "Null_questtype/Null_quest_main/Null_quest_progress/Treasure_info_line");
        _spriteFreeQuestRank = WidgetUtil.FindChildByPath<UISprite>(cachedTransform, "Null_questtype/Null_quest_free/Sprite_icon_chainrank");
        _labelFreeQuestRankNone = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "Null_questtype/Null_quest_free/Label_no_chainrank");
        _labelChapterAndStory = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "Null_questtype/Null_quest_icon/Label_maimquest_number");
        _colliderArr = this.GetComponentsInChildren<Collider>();
        
        _spriteBgPiece04   = WidgetUtil.FindChildByPath<UISprite>(cachedTransform, "Null_questtype/Treasure_info/Sprite_bg_circle");
        _spriteBgPieceArr  = new UISprite[4];
        _spriteBgPieceArr[0] = WidgetUtil.FindChildByPath<UISprite>(cachedTransform, "Null_questTitle/null_info/Sprite_BG");
        _spriteBgPieceArr[1] = WidgetUtil.FindChildByPath<UISprite>(cachedTransform, "Quest_panel_type/Sprite_bg_01");
        _spriteBgPieceArr[2] = WidgetUtil.FindChildByPath<UISprite>(cachedTransform, "Quest_panel_type/Sprite_bg_02");
        _spriteBgPieceArr[3] = WidgetUtil.FindChildByPath<UISprite>(cachedTransform, "Null_questtype/Treasure_info/Sprite_bg");

        RegisterEventTrigger.ClearAndSetClick(cachedGameObject, new EventDelegate(OnClickElem));
        var infoButton = WidgetUtil.FindChildGameObject(cachedGameObject, "info_btn");
        RegisterEventTrigger.ClearAndSetClick(infoButton, new EventDelegate(OnClickDetail));

    }
}
