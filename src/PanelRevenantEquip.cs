/*
 * Lets the player pick an owned weapon and a slot on one hero card, hands the equip request to a
 * sequence object, and then shows the result. CreateTargetData loads the card and its abilities,
 * and CreateWeaponList rebuilds the filtered weapon items. Clicks then move from weapon choice to
 * slot choice to a confirm panel, with _bEquip and _bConfirm blocking repeated taps. EquipSuccess
 * resets the state, reloads the card and the list, and opens the result dialogs. Polling methods
 * and getters expose the panel state and its buttons to the sequence and to the tutorial.
 */
using UnityEngine;
using System.Collections.Generic;

public class PanelRevenantEquip : MonoBehaviour
{
    public UIScrollView _dragPanel;
    public UITable _uiTable;
    public UILabel _ownedNumMax;
    public UILabel _ownedNumTotal;
    public UILabel[] _abilityTxt;
    public GameObject _btnEquip;
    public GameObject _btnCancel;
    public GameObject _nullBtnSort;
    public GameObject _nullBaseItem;
    public GameObject _objConfirm;
    public GameObject _objNoItemMsg;
    public UISprite[] _abilityIcon;
    public UISprite[] _cursor;
    public WeaponIcon[] _weaponIcon;
    public GameObject _nullEquipConfirm;

    /// <summary>
    /// Target of SendMessage calls for arrow info, long taps and the sort panel, each skipped when
    /// this is null; the EquipWeapon and ChangeWeapon sends use it without a check.
    /// </summary>
    private GameObject _seqObj = null;
    private PartyManager _partyManager = null;
    private PartyManager.MemberData _memData = null;
    private List<WeaponListItem> _weaponList = null;
    private PanelEquipConfirm _panelEquipConfirm = null;
    private CardListItem _baseItem = null;
    private ButtonSort _buttonSort = null;
    /// <summary>
    /// Set while an equip flow or result dialog is open, so repeated taps on the equip button or a
    /// second result dialog are ignored; it is cleared by dialog callbacks, cancel and Reset.
    /// </summary>
    private bool _bEquip = false;
    /// <summary>
    /// Set once the confirm panel is accepted, so the request is built and sent a single time until
    /// Reset or cancel clears it.
    /// </summary>
    private bool _bConfirm = false;
    /// <summary>
    /// Slot chosen in the slot row, with -1 meaning none; in that case the equip button shows a
    /// prompt instead of the confirm panel.
    /// </summary>
    private int _selectedSlot = 0;
    /// <summary>
    /// Index of the weapon tapped in the list; it is later looked up with GetWeapon and put into
    /// the request.
    /// </summary>
    private long _selectedWidx = 0L;

    private void Awake()
    {
        RegisterEventTrigger.SetClick(_btnEquip, new EventDelegate(EventClickEquip));
        RegisterEventTrigger.SetClick(_btnCancel, new EventDelegate(EventClickCancel));
    }

    /// <summary>
    /// Must run before CreateWeaponList, which reads _weaponList.Count without a null check. The
    /// sort button, base item and confirm panel references are dropped here and recreated lazily.
    /// </summary>
    public void Initialize(GameObject seqObj, PartyManager partyManager)
    {
        this._seqObj = seqObj;
        this._partyManager = partyManager;
        this._weaponList = new List<WeaponListItem>();
        this._panelEquipConfirm = null;
        this._baseItem = null;
        this._buttonSort = null;
    }

    public void CreateTargetData(long idx)
    {
        // An idx of 0 with a card already loaded means reload the current card, so a refresh keeps
        // the same hero.
        if (idx == 0 && this._memData != null)
        {
            idx = this._memData._cardInfo.idx;
        }
        this._memData = _partyManager.GetCard(0, idx);
        SetBaseInfo(this._memData);
        ResetScroll();
    }

    public void SetEquipType()
    {
        if (this._weaponList != null)
        {
            heroCharaParameter chara = DataManager.hero.get(_memData._cardInfo.ID);
        }
    }

    public void CreateWeaponList()
    {
        //リストのインスタンスが残っている場合、
        if (this._weaponList.Count > 0)
        {
            // Old items are destroyed before the early returns below, so an invalid card leaves an
            // empty list.
            foreach (WeaponListItem im in this._weaponList)
            {
                NGUITools.Destroy(im.gameObject);
            }
            this._weaponList.Clear();
        }
        if (_memData == null || _memData._cardInfo == null)
        {
            //memDataが不正の場合は作成しない
            return;
        }
        heroCharaParameter chara = DataManager.hero.get(_memData._cardInfo.ID);
        if(chara == null)
        {
            //指定Heroのパラメータが不正の場合は作成しない
            return;
        }

        // Sort order and filter come from the settings stored for the equip list type, and the
        // hero's weapon_type limits which weapons are returned.
        int sortType = WeaponManager.GetWeaponSortIndex(WeaponManager.ListType.Weapon_Equip);
        int filterFlag = WeaponManager.GetWeaponFilterFlag(WeaponManager.ListType.Weapon_Equip);
        bool isExist;
        List<WeaponManager.WeaponMember> weaponList = SingletonMonoBehaviour<WeaponManager>.Instance.GetAllWeapons((WeaponUtil.SortType)sortType, filterFlag, out isExist, chara.weapon_type);

        GameObject inst = null;
        WeaponListItem itScr = null;
        // Any pending selection or equip flow is discarded because the item set is being rebuilt.
        this._bEquip = false;
        this._bConfirm = false;
        this._selectedSlot = -1;

        //ソートボタン作成
        if (this._buttonSort == null)
        {
            // Created once and reused; later rebuilds only refresh its label for the current sort
            // type.
            inst = NGUITools.AddChild(_nullBtnSort, SingletonMonoBehaviour<ResourceManager>.Instance.Load("2D_WC/Prefab/Party/ButtonSort", false) as GameObject);
            this._buttonSort = inst.GetComponent<ButtonSort>();
            this._buttonSort.Initialize(this.gameObject);
        }
        this._buttonSort.SetWeaponSortName((WeaponUtil.SortType)sortType);

        this._objNoItemMsg.SetActive(!isExist);


        GameObject resource = SingletonMonoBehaviour<ResourceManager>.Instance.Load("2D_WC/Prefab/Party/WeaponListItem", false) as GameObject;
        if (weaponList != null)
        {
            // A non-null list hides the empty message even when isExist was false, so the message
            // stays visible only when GetAllWeapons returned null.
            this._objNoItemMsg.SetActive(false);
            for (int i = 0; i < weaponList.Count; i++)
            {
                if (weaponList[i] == null || weaponList[i]._weaponInfo == null)
                {
                    //インスタンスかweaponInfoがnullの場合は作成しない
                    continue;
                }
                //UITableの子にアイテムを作成
                inst = NGUITools.AddChild(this._uiTable.gameObject, resource);
                // Names carry the source index, e.g. i = 7 gives WeaponListItem_007. Skipped null
                // entries leave gaps, so positions in _weaponList can differ from source indices.
                inst.name = string.Format("{0}_{1:D3}", "WeaponListItem", i);
                itScr = inst.GetComponent<WeaponListItem>();
                this._weaponList.Add(itScr);
                itScr.Initialize(this.gameObject, weaponList[i]._weaponInfo.idx, false);
                itScr.DispAbilityInfo(true);
            }
        }

        // 所持数表示
        this._ownedNumMax.text = DataManager.user.player.weaponMax.ToString();
        this._ownedNumTotal.text = SingletonMonoBehaviour<WeaponManager>.Instance.GetTotalWeaponNum().ToString();

        SetEquipType();
        ResetScroll();

        if (this._seqObj != null)
        {
            // The drag panel and fixed layout values are handed to the sequence object for its
            // scroll arrows.
            ArrowParameter arrow = new ArrowParameter(this._dragPanel, 88, new Vector3(-247f, 0f, 0f), new Vector3(530f, 0f, 0f));
            this._seqObj.SendMessage("SetArrowInfoCB", arrow);
        }

        // During the tutorial the list cannot be dragged; Reset turns dragging back on.
        if(SequenceManager.IsTutorial())
        {
            _dragPanel.enabled = false;
        }

        // Called directly so items are shown or hidden for the new layout at once, without waiting
        // for the next frame.
        Update();
    }

    /// <summary>
    /// The table is repositioned first, so item positions are current before the scroll view is
    /// moved back.
    /// </summary>
    private void ResetScroll()
    {
        //UIPanelスクロールビューの座標をリセット
        this._dragPanel.DisableSpring();
        this._uiTable.Reposition();
        ResetListPosition();
    }

    /// <summary>
    /// Resets the scroll view and then moves it by the negative of its local position, bringing it
    /// to the origin: a position of (120, 0, 0) is moved by (-120, 0, 0).
    /// </summary>
    private void ResetListPosition()
    {
        this._dragPanel.DisableSpring();
        this._dragPanel.ResetPosition();
        Vector3 offset = this._dragPanel.transform.localPosition;
        offset *= -1;
        this._dragPanel.MoveRelative(offset);
    }

    /// <summary>
    /// The card item is created once under _nullBaseItem and refreshed for each card; the ability
    /// row is then rebuilt from the hero's ability ids.
    /// </summary>
    private void SetBaseInfo(PartyManager.MemberData memData)
    {
        if (this._baseItem == null)
        {
            GameObject inst = NGUITools.AddChild(this._nullBaseItem, SingletonMonoBehaviour<ResourceManager>.Instance.Load("2D_WC/Prefab/Party/CardListItem", false) as GameObject);
            this._baseItem = inst.GetComponent<CardListItem>();
        }

        _baseItem.Initialize(this._partyManager, this.gameObject, memData, -1, true);
        _baseItem.SetCardTex(true);
        _baseItem.EnableCollider(true);
        _baseItem.DispAbility(true);
        _baseItem.SetFrameSize(CardListType.NormList);

        heroCharaParameter chara = DataManager.hero.get(memData._cardInfo.ID);
        abilityParameter param = null;
        // Every icon starts hidden, with icon i showing the generic sprite of type i + 1, and
        // every label starts empty, so nothing from the previous card remains.
        for (int i = 0; i < this._abilityIcon.Length; i++)
        {
            this._abilityIcon[i].gameObject.SetActive(false);
            this._abilityIcon[i].spriteName = GlobalUtil.GetAbilityTypeSpName((AbilityType)(i + 1), true, true, 0);
        }

        foreach (UILabel item in this._abilityTxt)
        {
            item.text = string.Empty;
        }

        // Only the first _abilityIcon.Length ability ids are read. The sprite, text and the icon
        // made visible are all indexed by type.
        for (int i = 0; i < chara.ability_id.Length; i++)
        {
            if (this._abilityIcon.Length > i)
            {
                param = DataManager.ability.GetAbility(chara.ability_id[i]);
                if (param != null)
                {
                    // Only these four types are shown. Each one fills icon and label (int)type -
                    // 1, e.g. a type of value 3 fills slot 2.
                    switch (param.ability_type)
                    {
                        case AbilityType.Attack:
                        case AbilityType.Field:
                        case AbilityType.Action:
                        case AbilityType.Musou:
                            // A locked ability keeps the generic type sprite but is still shown
                            // with its name.
                            if (PartyAbilityExt.IsUnlocked(memData._cardInfo.idx, memData._cardInfo.ID, param.ability_id))
                            {
                                this._abilityIcon[(int)param.ability_type - 1].spriteName = GlobalUtil.GetAbilityTypeSpName(param, true, false, false);
                            }
                            this._abilityIcon[(int)param.ability_type - 1].gameObject.SetActive(true);
                            this._abilityTxt[(int)param.ability_type - 1].text = param.name;
                            break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Closes the slot row and the confirm panel, clears the flags and the selection, and turns
    /// dragging back on, including after the tutorial lock.
    /// </summary>
    public void Reset()
    {
        this._bEquip = false;
        this._bConfirm = false;
        this._selectedSlot = -1;
        this._objConfirm.SetActive(false);
        if (this._panelEquipConfirm != null)
        {
            this._panelEquipConfirm.gameObject.SetActive(false);
        }
        _dragPanel.enabled = true;
    }

    /// <summary>
    /// Reset clears _bEquip before OpenEquipSuccessWindow runs, whose own guard would otherwise
    /// skip the dialog. Passing Cidx reloads the card that was equipped.
    /// </summary>
    public void EquipSuccess(WeaponManager.RequestParam equip)
    {
        Reset();
        CreateTargetData(equip.Cidx);
        CreateWeaponList();
        OpenEquipSuccessWindow(equip);
    }

    /// <summary>
    /// Runs every frame and on demand. An item stays active only while its x plus the panel x lies
    /// between -800 and 1800: an item at 1000 with the panel at -300 gives 700 and is shown, while
    /// one at 2200 gives 1900 and is hidden.
    /// </summary>
    private void Update()
    {
        float x = this._dragPanel.transform.localPosition.x;
        foreach (WeaponListItem pic in _weaponList)
        {
            if (-800f > (pic.GetLocalPositionX()) + x || (pic.GetLocalPositionX() + x) > 1800f)
            {
                //画面外なら非表示
                pic.gameObject.SetActive(false);
            }
            else
            {
                //画面内なら表示
                pic.gameObject.SetActive(true);
                // Only visible items load their texture and refresh.
                pic.SetTexture();
                pic.UpdateOutside();
            }
        }

        if(this._baseItem != null)
        {
            this._baseItem.UpdateOutside();
        }
    }

    /// <summary>
    /// Each slot icon gets the card's weapon id for that slot and is marked equipped when it is the
    /// primary slot, e.g. primary_widx 1 marks only icon 1. The card's weapons array must have at
    /// least as many entries as _weaponIcon.
    /// </summary>
    private void SetSlotSelectInfo()
    {
        for (int i = 0; i < _weaponIcon.Length; i++)
        {
            CardInfo info = this._memData._cardInfo;
            int wid = info.weapons[i].wid;
            bool equip = (info.primary_widx == i) ? true : false;
            this._weaponIcon[i].Initialize(OnClickWeaponIcon, i, wid, equip);
        }

        // All cursors start hidden until a slot icon is tapped.
        for (int i = 0; i < _cursor.Length; i++)
        {
            this._cursor[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// RecvMsg methods are private but are reached by name through Unity SendMessage; this one
    /// forwards the hero index of a long-tapped card.
    /// </summary>
    private void RecvMsgLongTouchRevenant(CardListItem item)
    {
        if (this._seqObj != null)
        {
            this._seqObj.SendMessage("RecvMsgRevenantLongTap", item.HeroIdx);
        }
    }

    private void RecvMsgLongTapWeapon(WeaponListItem item)
    {
        // During the tutorial a long tap on a weapon does nothing.
        if(SequenceManager.IsTutorial())
        {
            return;
        }

        if (this._seqObj != null)
        {
            this._seqObj.SendMessage("RecvMsgGoWeaponInfo", item);
        }
    }

    private void RecvMsgClickWeapon(WeaponListItem item)
    {
        // Taps are ignored while the slot row is open, so the chosen weapon cannot change during
        // slot selection.
        if (!this._objConfirm.activeSelf)
        {
            Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
            this._selectedWidx = item.Idx;
            this._objConfirm.SetActive(true);
            SetSlotSelectInfo();
            _dragPanel.enabled = false;

            TutorialTapGUI();
        }
    }

    /// <summary>
    /// Closes only the slot row and turns dragging back on; the chosen weapon and slot are kept.
    /// </summary>
    private void EventClickCancel()
    {
        if (this._objConfirm.activeSelf)
        {
            Sound.SE.PlaySE("SE_CANCEL");
            _objConfirm.SetActive(false);
            _dragPanel.enabled = true;
        }
    }

    /// <summary>
    /// _bEquip guards against double taps. With no slot chosen, a prompt is shown whose callback
    /// clears the flag again.
    /// </summary>
    private void EventClickEquip()
    {
        if(this._bEquip)
        {
            return;
        }

        this._bEquip = true;

        if (this._selectedSlot == -1)
        {
            InfoWindow.Show((Sel) => {
               this._bEquip = false;
               this._selectedSlot = -1;
            }, PanelCommonDialog.TitleType.None, string.Empty, "スロットを選択してください。", "閉じる");

            return;
        }

        // If the confirm panel is already showing, _bEquip stays set and nothing else happens.
        if(this._panelEquipConfirm != null && this._panelEquipConfirm.gameObject.activeSelf)
        {
            return;
        }

        // Built once on first use, loaded through Resources.Load rather than ResourceManager, and
        // then reused.
        if (this._panelEquipConfirm == null)
        {
            GameObject inst = NGUITools.AddChild(this._nullEquipConfirm, Resources.Load("2D_WC/Prefab/Party/Panel_EquipConfirm") as GameObject);
            inst.name = "PanelEquipConfirm";
            this._panelEquipConfirm = inst.GetComponent<PanelEquipConfirm>();
            this._panelEquipConfirm.Initialize(this.gameObject);
        }

        this._panelEquipConfirm.gameObject.SetActive(true);
        // The confirm panel receives the chosen weapon together with the card's current weapon in
        // the chosen slot.
        WeaponInfo weapon = DataManager.user.player.GetWeapon(this._selectedWidx);
        CardInfo.WeaponData cardWeapon = this._memData._cardInfo.GetWeapon(this._selectedSlot);
        this._panelEquipConfirm.EquipWeapon(weapon, cardWeapon, this._selectedSlot);

        TutorialTapGUI();
    }

    /// <summary>
    /// Exactly one cursor stays visible. icon.Slot indexes _cursor directly, so the cursor array
    /// must cover every slot.
    /// </summary>
    private void OnClickWeaponIcon(WeaponIcon icon)
    {
        Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");

        for (int i = 0; i < this._cursor.Length; i++)
        {
            this._cursor[i].gameObject.SetActive(false);
        }

        this._cursor[icon.Slot].gameObject.SetActive(true);

        this._selectedSlot = icon.Slot;

        TutorialTapGUI();
    }

    /// <summary>
    /// _bConfirm stops a second request. The request is built from the stored card index, weapon
    /// and _selectedSlot, and is placed in the static WeaponManager.reqParam before EquipWeapon is
    /// sent.
    /// </summary>
    private void RecvMsgWeaponChangeOk(int selectedSlot)
    {
        if(this._bConfirm)
        {
            return;
        }

        this._bConfirm = true;

        WeaponManager.reqParam = new WeaponManager.RequestParam(this._memData._cardInfo.idx, this._selectedWidx, this._selectedSlot);

        _seqObj.SendMessage("EquipWeapon");

        TutorialTapGUI();
    }

    /// <summary>
    /// Clearing both flags lets the equip button and the confirm panel be used again; the confirm
    /// panel must already exist here.
    /// </summary>
    private void RecvMsgWeaponChangeCancel()
    {
        _bEquip = false;
        _bConfirm = false;
        this._panelEquipConfirm.gameObject.SetActive(false);
    }

    private void EventClickSort()
    {
        if (this._seqObj != null)
        {
            _seqObj.SendMessage("RecvMsgOpenWeaponSortPanel", WeaponManager.ListType.Weapon_Equip);
        }
    }

    /// <summary>
    /// Reports the equip and, when the slot differs from the card's primary slot, follows with a
    /// main-weapon prompt. For example, primary_widx 0 and Sidx 2 shows slot 3 in the message and
    /// then asks.
    /// </summary>
    private void OpenEquipSuccessWindow(WeaponManager.RequestParam equip)
    {
        if (_bEquip)
        {
            return;
        }

        _bEquip = true;

        string message = string.Empty;
        weaponParameter param = DataManager.user.player.GetWeaponParameter(equip.Cidx, equip.Sidx);
        if (param == null)
        {
            //武器パラメータが取れなかったらタイトルに戻る
            throw new System.Exception("ReturnToTitle");
        }
        message = string.Format("スロット{0}に\n{1}を装備しました。", (equip.Sidx + 1), param.name);

        //メイン武器を変更したか記録
        CardInfo cardinfo = DataManager.user.player.GetCardInfoByIndex(equip.Cidx);
        bool bChange = false;
        if(cardinfo != null && cardinfo.primary_widx != equip.Sidx)
        {
            bChange = true;
        }

        // _bEquip is cleared before ConfirmMainWeaponChange is called, so that method's guard lets
        // the prompt open.
        InfoWindow.Show((Sel) => {
             this._bEquip = false;
             if(bChange)
             {
                //メイン武器への変更確認
                ConfirmMainWeaponChange(equip, param.name);
             }
        }, PanelCommonDialog.TitleType.None, string.Empty, message, "閉じる");
    }

    /// <summary>
    /// Choosing yes sends ChangeWeapon and leaves _bEquip set, so IsEquipSuccess stays false;
    /// choosing no clears the flag.
    /// </summary>
    private void ConfirmMainWeaponChange(WeaponManager.RequestParam equip, string weaponName)
    {
        if (_bEquip)
        {
            return;
        }

        _bEquip = true;

        string message = weaponName + "\nをメイン武器に設定しますか？";
        InfoWindow.Show((Sel) =>
        {
            if (Sel)
            {
                _seqObj.SendMessage("ChangeWeapon");
            }
            else
            {
                _bEquip = false;
            }
        }, PanelCommonDialog.TitleType.None, string.Empty, message, "はい", "いいえ");
    }

    /// <summary>
    /// This and the next two checks report only whether the given object is active.
    /// </summary>
    public bool IsEndFadeIn()
    {
        return gameObject.activeSelf;
    }

    public bool IsEndEquipWindowFadeIn()
    {
        return _objConfirm.activeSelf;
    }

    public bool IsEndEquipConfirmFadeIn()
    {
        if(this._panelEquipConfirm != null)
        {
            return this._panelEquipConfirm.gameObject.activeSelf;
        }
        return false;
    }

    /// <summary>
    /// True only when no equip flow, result dialog or main-weapon prompt is pending and no request
    /// has been confirmed since the last reset.
    /// </summary>
    public bool IsEquipSuccess()
    {
        return ((_bEquip == false) && (_bConfirm == false));
    }
    
    /// <summary>
    /// Returns null for an index at or past the end, e.g. index 3 when there are three items.
    /// </summary>
    public WeaponListItem GetWeaponListItem(int index)
    {
        if (_weaponList != null && this._weaponList.Count > index)
        {
            return this._weaponList[index];
        }
        return null;
    }

    public WeaponIcon GetEquipSlotIcon(int index)
    {
        if (_weaponIcon != null && this._weaponIcon.Length > index)
        {
            return this._weaponIcon[index];
        }
        return null;
    }

    public GameObject GetEquipConfirmOKBtn()
    {
        if(this._panelEquipConfirm != null)
        {
            return this._panelEquipConfirm.GetConfirmOKBtn();
        }

        return null;
    }

    public GameObject GetEquipOKBtn()
    {
        return this._btnEquip;
    }

    /// <summary>
    /// Each handled tap is reported to the tutorial sequence found in the scene, if there is one.
    /// </summary>
    private void TutorialTapGUI()
    {
        if(SequenceManager.IsTutorial())
        {
            SeqPartyTutorial seq = GameObject.FindObjectOfType<SeqPartyTutorial>();
            if(seq != null)
            {
                seq.OnTapGUI();
            }
        }
    }
}
