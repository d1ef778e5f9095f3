/*
 * Party selection screen for one great battle briefing entry. It lists the player's revenants that
 * are valid for that entry's difficulty, and shows its difficulty icon, entry conditions and valid
 * count. Start is gated by a level choice dialog. Initialize must be called before Start, since
 * Start and everything after it read _model and _index. Start queues hero icon loads. Update waits
 * for them to finish, builds the list once, then handles the Android back key and guide arrows
 * every frame. A single GreatBattlePartySelect instance decides validity here and is handed to the
 * lazily created confirm panel.
 */
using System;
using System.Collections.Generic;
using GreatBattle;
using UnityEngine;

public class SeqGreatBattlePartySelect : BaseObject
{
    public const string kResPath = "2D_WC/Prefab/Map/GreatBattle/Panel_Map_Gbt_PartySelect";

    private readonly int MAX_PARTY_INDEX = 4;

    [SerializeField] private TweenPosition _twPos = null;
    [SerializeField] private GuideArrow _arrow = null;
    [SerializeField] private NGUITweenNumeric _twNumForAutoScroll = null;
    [SerializeField] private UIScrollView _uiScrollView = null;

    [SerializeField] private UILabel _labelPartyIdx = null;
    [SerializeField] private UILabel _labelPartyScore = null;
    [SerializeField] private UILabel _labelTitle = null;
    [SerializeField] private UILabel _labelWarning = null;

    [SerializeField] private UISprite _spriteBg01 = null;
    [SerializeField] private UISprite _spriteBg02 = null;

    [SerializeField] private UIGrid _uiGrid = null;
    [SerializeField] private UICenterOnChild _uiCenterOnChild = null;

    [SerializeField] private TextureController _difficultyIcon;
    [SerializeField] private UILabel _labelConditions;
    [SerializeField] private UILabel _labelValidRevenantCount;
    [SerializeField] private UILabel _labelTicketCount;

    private Action<long> _heroDetailCallback;
    private Action _cancelCallback;
    private GreatBattleBriefing _model;
    private int _index;
    private int _currentPartyIndex;
    private bool _initialized = false;
    private SeqGreatBattlePartyConfirm _confirmView;
    private GreatBattleDialogLvChoice _lvChoiceDialog;

    /// <summary>
    /// Shared with the confirm panel through SetData, so both screens judge validity with the same
    /// object.
    /// </summary>
    private GreatBattlePartySelect _partySelect = new GreatBattlePartySelect();

    public void Initialize(GreatBattleBriefing model, int index, Action<long> heroDetailCallback, Action cancelClbk)
    {
        _model = model;
        _index = index;
        _heroDetailCallback = heroDetailCallback;
        _cancelCallback = cancelClbk;
    }

    private void Start()
    {
        // Icons are queued only for characters that are not chips; Update holds off building the
        // list until TextureManager reports loading finished.
        List<GreatBattle.PlayerPartyCharacter> characters = GreatBattle.DataLoader.GetInstance().GetAllCharacters();

        int size = characters.Count;
        for (int i = 0; i < size; i++)
        {
            if (!characters[i].isChip)
            {
                CardInfo card = DataManager.user.player.GetCardInfoByIndex(characters[i].heroIndex);
                TextureManager.LoadHeroIconTexture(TextureManager.GetHeroIconFileName(card.ID));
            }
        }

        SetDifficultyIcon();
        SetConditionLabel ();
        SetValidRevenantCountLabel();
    }

    private void Update()
    {
        // The list is built once, on the first frame after loading completes; until then the back
        // key and arrows are not handled either.
        if (!_initialized)
        {
            if (!TextureManager.IsLoadFinish())
            {
                return;
            }

            SetRevenantList();

            _initialized = true;
        }

        // When the back press is consumed, arrow updating is skipped for this frame.
        if (CheckAndroidBackKey())
        {
            return;
        }

        UpdateArrows();
    }

	public void OnStartClicked()
	{
        // Validity is counted against the selected entry's difficulty; with no valid revenants a
        // dialog replaces the level choice. The touch sound plays in both cases.
        if (_partySelect.GetValidRevenantIndexes(_model.GetInfos()[_index].difficulty).Count == 0)
        {
            ShowNoValidRevenantDilog();
        }
		else
		{
			GoToGreatBattle ();
		}
        Sound.SE.PlaySE ("SE_HANYOU_TOUCH_04", null);
	}

    public void OnExitClicked()
    {
        // The panel is hidden first, then the confirm panel is destroyed so the next check builds
        // a fresh one, and only then does the cancel callback run.
        gameObject.SetActive(false);
        if (_confirmView != null)
        {
            Destroy(_confirmView.gameObject);
            _confirmView = null;
        }
        Sound.SE.PlaySE ("SE_CANCEL", null);

        if (_cancelCallback != null)
        {
            _cancelCallback();
        }
    }

    public void OnPartyClicked()
    {
        Sound.SE.PlaySE ("SE_HANYOU_TOUCH_04", null);
        SequenceManager.ChangeSequence("Party", TransitionType.FadeWait);
    }

    private void OnPartyRevenantClicked(long idx)
    {
        if (_heroDetailCallback != null)
        {
            _heroDetailCallback(idx);
        }
    }

    public void OnPartyCheckClicked()
    {
        // The confirm panel is created once and reused; SetData is given the shared validity
        // object and difficulty before that panel's Start can read them.
        if (_confirmView == null)
        {
            UnityEngine.Object resourcesLoad = LoadUtil.ResourcesLoad(SeqGreatBattlePartyConfirm.kResPath);
            var obj = Instantiate(resourcesLoad) as GameObject;
            _confirmView = obj.GetComponent<SeqGreatBattlePartyConfirm>();
            _confirmView.SetData(_partySelect, _model.GetInfos()[_index].difficulty);
            WidgetUtil.Parent(_confirmView.cachedTransform, gameObject.transform);
        }

        _confirmView.gameObject.SetActive(true);
        Sound.SE.PlaySE ("SE_HANYOU_TOUCH_04", null);
    }

    public bool CheckAndroidBackKey()
    {
        // Returns false only when there was no back press. Otherwise the press goes to the first
        // of these that applies: info window, visible confirm panel, level dialog, and finally
        // exit.
        bool isAndroidBack = SequenceManager.IsAndroidBack();
        if (!isAndroidBack)
        {
            return false;
        }

        if (InfoWindow.IsShow())
        {
            InfoWindow.Hide();
            return true;
        }

        if (_confirmView != null && _confirmView.gameObject.activeSelf)
        {
            if (_confirmView.CheckAndroidBackKey())
                return true;
        }

        // Destroying the level dialog here bypasses its callback, so no level is saved and no
        // battle starts.
        if (_lvChoiceDialog != null)
        {
            Destroy(_lvChoiceDialog.cachedGameObject);
            _lvChoiceDialog = null;
            return true;
        }

        OnExitClicked();
        return true;
    }

    public void UpdateArrows()
    {
        _arrow.UpdateArrow();
    }

    private void GoToGreatBattle()
    {
        // Guards against opening a second level dialog while one is already shown.
        if (_lvChoiceDialog == null)
        {
            _lvChoiceDialog = WidgetUtil.Create<GreatBattleDialogLvChoice>("2D_WC/Prefab/Map/GreatBattle/GreatBattle_Dialog_LvChoice");
            _lvChoiceDialog.cachedTransform.parent = this.cachedTransform;
            _lvChoiceDialog.cachedTransform.localScale = Vector3.one;
            GreatBattleBriefing.Info info = _model.GetInfos()[_index];
            // The maximum is the recorded battle level when it is positive, otherwise the start
            // level; for example, battleLevel 0 and start 5 give a maximum of 5.
            int battleLevelMax = (info.battleLevel > 0) ? info.battleLevel : info.battleLevelStart;
            int greatbattleId = GreatBattle.MetaDataManager.GetInstance().GetCurrentGreatBattleId();
            int lastPlayedBattleLevel = MapLocalSave.GetLastPlayedGreatBattleLevel(greatbattleId, info.difficulty);
            // No saved level (zero or below) falls back to the start level; a saved level is
            // clamped into range, so with start 3, maximum 8 and saved 10 the dialog opens at 8.
            if (lastPlayedBattleLevel <= 0)
            {
                lastPlayedBattleLevel = info.battleLevelStart;
            }
            else
            {
                lastPlayedBattleLevel = Mathf.Clamp(lastPlayedBattleLevel, info.battleLevelStart, battleLevelMax);
            }
            // A positive level is saved locally, the battle is started through the model, and the
            // level is stored in metadata; any result then destroys the dialog and clears the
            // field, allowing a new one.
            _lvChoiceDialog.Initialze(_model, info.difficulty, info.clearBonusToken, lastPlayedBattleLevel, info.battleLevelStart, battleLevelMax, info.isMaxBattleLevel(), (int level) => {
                if (level > 0)
                {
                    MapLocalSave.SetLastPlayedGreatBattleLevel(greatbattleId, info.difficulty, level);
                    _model.GoToGreatBattle(_index);
                    MetaDataManager.GetInstance().battleLv = level;
                }
                WcUtil.SafeDestroyGameObject(ref _lvChoiceDialog);
            });
        }
    }

    private void ShowNoValidRevenantDilog()
    {
        InfoWindow.Hide();
        InfoWindow.Show((bool sel) => {
            if (this == null)
                return;
            InfoWindow.Hide();
        },
        PanelCommonDialog.TitleType.None, null, "参加可能なレブナントを\n所持していません。",
        "OK", null, true, true, PanelCommonDialog.WindowType.Type04);
    }

    private void ShowContainsInvalidMemberDilog()
    {
        InfoWindow.Hide();
        InfoWindow.Show((bool sel) => {
            if (this == null)
                return;
            InfoWindow.Hide();
        }, 
        PanelCommonDialog.TitleType.None, null, "レブナントがセットされていないメンバーがいます。", 
        "閉じる", null, true, true, PanelCommonDialog.WindowType.Type04);
    }

    private void SetDifficultyIcon()
    {
        // Difficulties 0 to 4 map to icons; any other value makes the dictionary indexer throw
        // KeyNotFoundException.
        Dictionary<int, string> iconPath = new Dictionary<int, string>(){
            {0, "MAP_Gui_icon_gbt_01"},
            {1, "MAP_Gui_icon_gbt_02"},
            {2, "MAP_Gui_icon_gbt_03"},
            {3, "MAP_Gui_icon_gbt_04"},
            {4, "MAP_Gui_icon_gbt_05"}
        };

        GreatBattleBriefing.Info info = _model.GetInfos()[_index];
        string path = iconPath[info.difficulty];
        TextureManager.LoadQuestTexture(path);
        _difficultyIcon.LoadWaitAndSet(path);
    }

    private void SetRevenantList()
    {
        // Cells are 130 by 130, and the same values position the elements and size the scroll
        // width below.
        const int CELL_WIDTH = 130;
        const int CELL_HEIGHT = 130;

        _uiGrid.cellWidth = CELL_WIDTH;
        _uiGrid.cellHeight = CELL_HEIGHT;

        var difficulty = _model.GetInfos()[_index].difficulty;
        var eventId = GreatBattle.MetaDataManager.GetInstance().GetCurrentGreatBattleId();

        List<long> validRevenants = _partySelect.GetValidRevenantIndexes(difficulty);
        int size = validRevenants.Count;
        UnityEngine.Object resourcesLoad = LoadUtil.ResourcesLoad(SeqGreatBattleRevenantElem.kResPath);

        for (int i = 0; i < size; i++)
        {
            var container = Instantiate(resourcesLoad) as GameObject;
            var elem = container.GetComponent<SeqGreatBattleRevenantElem>();
            WidgetUtil.Parent(elem.cachedTransform, _uiGrid.transform);
            elem.name = i.ToString("D2");

            CardInfo card = DataManager.user.player.GetCardInfoByIndex(validRevenants[i]);
            elem.SetData(card, eventId, OnPartyRevenantClicked);
            // Layout is two rows filled column by column: column i / 2, with even i on the upper
            // row (y 130) and odd i on the lower row (y 0); for example, i = 3 lands at x 130, y
            // 0.
            container.transform.localPosition = new Vector3(CELL_WIDTH * (i / 2), CELL_HEIGHT + -1 * CELL_HEIGHT * (i % 2), 0f);
        }

        // (size + 1) / 2 in integer math rounds up to whole columns, so 5 revenants give 3 columns
        // and a width of 390.
        int width = Mathf.RoundToInt(((size + 1) / 2)) * CELL_WIDTH;
        ArrowParameter arrowParameter = new ArrowParameter(_uiScrollView, 0, width, 44, new Vector3(-445, -12, 0), new Vector3(444, -12, 0));
        // The guide arrow gets the scroll view and content width here; UpdateArrows refreshes it
        // each frame afterwards.
        _arrow.SetParam(arrowParameter);
    }

    private void SetValidRevenantCountLabel()
    {
        var difficulty = _model.GetInfos()[_index].difficulty;
        var count = _partySelect.GetValidRevenantIndexes(difficulty).Count;

        _labelValidRevenantCount.text = count.ToString() + "体";
        // The warning label shows only when no revenant is valid.
        _labelWarning.enabled = count <= 0;
    }

    private void SetConditionLabel()
    {
        _labelConditions.text = "【参加条件】" + _model.GetInfos()[_index].requireText;
    }
}
