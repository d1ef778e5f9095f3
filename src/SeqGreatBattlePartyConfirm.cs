/*
 * Shows the player's deck parties in a horizontal grid for checking, tracks which party is
 * centred, and on OK stores that party's index as the event's initial party. SetData must run
 * before Start, because SetPartyMember reads the shared GreatBattlePartySelect and difficulty; the
 * parent panel calls it right after instantiating. Start builds the grid and hooks the scroll
 * callback. The first Update then scrolls to the stored index and turns centring on. The OK button
 * first checks the leader slot, then the whole party through the shared validity object.
 */
using System.Collections.Generic;
using UnityEngine;

public class SeqGreatBattlePartyConfirm : BaseObject
{
    public const string kResPath = "2D_WC/Prefab/Map/GreatBattle/Panel_Map_Gbt_PartyConfirmation";

    private const int MAX_PARTY = 1;

    [SerializeField] private UIEndlessGrid _uiGrid = null;
    [SerializeField] private UIScrollView _scrollView = null;
    [SerializeField] private UILabel _partyIndexLabel = null;
    [SerializeField] private GameObject _arrowR = null;
    [SerializeField] private GameObject _arrowL = null;
    [SerializeField] private UICenterOnChild _centerOnChild = null;

    private GreatBattlePartySelect _partySelect;
    private int _dificulty;
    private int _currentPartyIndex = 0;
    private bool _initializePosition = false;

    private void Start()
    {
        // The index comes from shared metadata and is written back only on a successful OK, so
        // reopening starts at the last confirmed party.
        _currentPartyIndex = GreatBattle.MetaDataManager.GetInstance().initialPartyIndex;

        SetPartyMember ();

        // The party index is the panel's clip offset divided by the item width, floored; for
        // example, an offset of 250 with an item width of 100 gives party 2.
        _scrollView.onStoppedMoving += () =>
        {
            _currentPartyIndex = Mathf.FloorToInt(_scrollView.panel.clipOffset.x / _uiGrid.itemWidth);
            OnPartyChanged();
        };

        // Centring stays off until Update has applied the starting offset, so it cannot pull the
        // view back before the initial move.
        _centerOnChild.enabled = false;
    }

    private void Update()
    {
        // Runs once, on the first frame after Start has built the grid.
        if (!_initializePosition)
        {
            _scrollView.MoveRelative(new Vector3(-999 * _currentPartyIndex, 0, 0));
            OnPartyChanged();
            _initializePosition = true;
            _centerOnChild.enabled = true;
        }
    }

    public void SetData(GreatBattlePartySelect partySelect, int dificulty)
    {
        _partySelect = partySelect;
        _dificulty = dificulty;
    }

    public void OnOKClicked()
    {
        Sound.SE.PlaySE ("SE_HANYOU_TOUCH_04", null);

        PartyDeck.DeckStatus selectedDeck = DataManager.user.player.deck.getDeckStatus(_currentPartyIndex);
        // A leader slot whose live value is zero or below is refused before any membership check,
        // with a dialog that only hides itself.
        if (selectedDeck.party[0].live <= 0L)
        {
            OpenInvalidPartyLeaderDialog();
            return;
        }

        if (!IsValidParty(_currentPartyIndex))
        {
            // Dismissing this dialog also closes the confirm panel (see its callback).
            ShowContainsInvalidMemberDilog();
        }
        else
        {
            GreatBattle.MetaDataManager.GetInstance().initialPartyIndex = _currentPartyIndex;
            Close();
        }
    }

    public void OnPartyChanged()
    {
        UpdatePartyIndexText ();
        UpdateArrows();
    }

    /// <summary>
    /// Always returns true, so the parent's back-key chain stops here while this panel is visible.
    /// </summary>
    public bool CheckAndroidBackKey()
    {
        if (InfoWindow.IsShow())
        {
            InfoWindow.Hide();
            return true;
        }

        Close();
        return true;
    }

    private void Close()
    {
        // Only deactivates; the parent keeps and reactivates this instance, and Unity does not
        // rerun Start on reactivation, so the grid is not rebuilt.
        gameObject.SetActive(false);
    }

    private void UpdatePartyIndexText()
    {
        string partyIndexText = "Ⅰ";
        // Indexes 0 to 4 map to Roman numerals; any other value falls back to the first.
        switch(_currentPartyIndex)
        {
            case 0: partyIndexText = "Ⅰ"; break;
            case 1: partyIndexText = "Ⅱ"; break;
            case 2: partyIndexText = "Ⅲ"; break;
            case 3: partyIndexText = "Ⅳ"; break;
            case 4: partyIndexText = "Ⅴ"; break;
            default: partyIndexText = "Ⅰ"; break;
        }
        _partyIndexLabel.text = partyIndexText;
    }

    private void UpdateArrows()
    {
        _arrowR.SetActive(_currentPartyIndex < 0);
        _arrowL.SetActive(_currentPartyIndex > 0);
    }

    private void SetPartyMember()
    {
        // One element is built per party, each from the deck status at the same index.
        int count = MAX_PARTY;

        PartyManager partyManager = new PartyManager();

        UnityEngine.Object resourcesLoad = LoadUtil.ResourcesLoad("2D_WC/Prefab/Map/Helper/MapPartyElem");
        for (int index = 0; index < count; index++)
        {
            GameObject itemObj = Instantiate(resourcesLoad) as GameObject;
            MapPartyElem item = itemObj.GetComponent<MapPartyElem>();

            // 親子付け
            WidgetUtil.Parent(item.cachedTransform, _uiGrid.transform);
            // A two-digit zero-padded name keeps SortAlphabetically in numeric order, for example
            // "02" before "10".
            item.name = index.ToString("D2");

            PartyDeck.DeckStatus selectedDeck = DataManager.user.player.deck.getDeckStatus(index);

            var datas = new List<PartyManager.MemberData>();
            for (int i = 0, size = selectedDeck.party.Length; i < size; i++)
            {
                PartyDeck.DeckInfo deckInfo = selectedDeck.party[i];
                long heroIndex = deckInfo.hero;
                long chara = deckInfo.live;

                // A hero index of zero or below is an empty slot and is not checked; set slots
                // that fail the difficulty rule are flagged by slot position.
                if (heroIndex > 0 && !_partySelect.IsValidMember(heroIndex, _dificulty))
                    item.SetInvalidRevenant(true, i);

                datas.Add (new PartyManager.MemberData(
                    DataManager.user.player.GetCardInfoByIndex (heroIndex), DataManager.user.player.GetCharaInfoByIndex (chara), PartyManager.CharacterType.None, i));
            }

            // One flag per member, true when the card has a special effect shown for the current
            // great battle event.
            var spEffectFlags = new bool[datas.Count];
            var eventId = GreatBattle.MetaDataManager.GetInstance().GetCurrentGreatBattleId();
            for (int i = 0; i < datas.Count; i++)
            {
                var isSpecialAbility = DataManager.ability.FindSpecialEffectInDispTime(DispTDEventInfo.EventType.GreatBattle, eventId, datas[i].GetCardID());
                spEffectFlags[i] = isSpecialAbility;
            }

            // データの作成
            item.Refresh (0, datas.ToArray(), null, spEffectFlags);
        }

        _scrollView.enabled = false;

        // リスト設定
        _uiGrid.totalElem = count;
        _uiGrid.SortAlphabetically();

        OnPartyChanged();
    }

    private bool IsValidParty(int index)
    {
        return _partySelect.IsValidParty(index, _dificulty);
    }

    private List<long> GetValidHeroIndexes()
    {
        return _partySelect.GetValidRevenantIndexes(_dificulty);
    }

    private void OpenInvalidPartyLeaderDialog ()
    {
        InfoWindow.Hide();
        InfoWindow.Show((bool sel) => {
            // Unity's overloaded null check makes the callback do nothing if this panel was
            // destroyed while the dialog was open.
            if (this == null)
                return;

            InfoWindow.Hide();
        }, 
        PanelCommonDialog.TitleType.None, null, "リーダーが設定されていないメンバーでは参加できません。", 
        "OK", null, true, true, PanelCommonDialog.WindowType.Type04);
    }

    private void ShowContainsInvalidMemberDilog()
    {
        // Any open info window is hidden first, so only one dialog shows at a time.
        InfoWindow.Hide();
        InfoWindow.Show((bool sel) => {
            if (this == null)
                return;

            InfoWindow.Hide();
            Close();
        }, 
        PanelCommonDialog.TitleType.None, null, "参加できないレブナントがメンバーにいます。", 
        "閉じる", null, true, true, PanelCommonDialog.WindowType.Type04);
    }
}
