/*
 * Runs a Unity panel on NGUI where the player picks up to ten material cards to feed into one base
 * card, and shows the cost, the experience gained and the predicted level before the merge.
 * Initialize stores the callbacks and party manager. CreateTargetData builds the base card item.
 * CreateList then builds or refreshes the material icons; it reads _baseItem, so it must run after
 * the base card is set. Each icon click updates the shared selection list and recalculates money,
 * experience, limit-break count and predicted level. The OK button checks those values and opens
 * the confirm panel, whose OK marks the materials in the party manager and passes their indices to
 * the host through _reqCardComposeCB.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// レブナント合成
public class PanelRevenantCompose : MonoBehaviour {
    /// <summary>
    /// Cap on selected materials, enforced in OnClickComposeIcon, shown in the "n/10" label and
    /// passed to the confirm panel.
    /// </summary>
    const int _resourcesNumMax = 10;  // 素材最大数

    #region Property
    /// <summary>
    /// Set only by CreateList, not by CreateTargetData, so it stays stale until the list is
    /// rebuilt.
    /// </summary>
    public long BaseCardIdx => _baseCardIdx;
    #endregion Property

    #region Serialize Field
    [SerializeField] public UIScrollView _scView;
    [SerializeField] public UIGrid _uiGrid;
    [SerializeField] public UILabel _needPrice;
    [SerializeField] public UILabel _ownedMoney;
    [SerializeField] public UILabel _ownedCardMax;
    [SerializeField] public UILabel _ownedCardNum;
    [SerializeField] public UILabel _getExpNum;
    [SerializeField] public UILabel _currentLv;
    [SerializeField] public UILabel _resultLv;
    [SerializeField] public UILabel _resourceStr;
    [SerializeField] public UILabel _limitBreakNum;
    [SerializeField] public UILabel _campaignRateNum;
    [SerializeField] public GameObject _nullBaseItem;
    [SerializeField] public GameObject _nullConfirmList;
    [SerializeField] public GameObject _objBtnSelectOk;
    [SerializeField] public GameObject _objCampaign;
    [SerializeField] public GameObject _objNoItemMsg;
    [SerializeField] public GameObject _objLimitBreak;
    [SerializeField] public GameObject _nullBtnSort;
    #endregion Serialize Field


    #region Field
    /// <summary>
    /// Prefab loaded in Awake and instantiated once per material card under the grid in CreateList.
    /// </summary>
    private GameObject _objPrefab;

    // 生成したGameObj
    private CardListItem _baseItem;
    /// <summary>
    /// Created lazily on the first CreateList and reused on later rebuilds.
    /// </summary>
    private ButtonSort _buttonSort;
    /// <summary>
    /// Created lazily the first time the confirm panel opens and refreshed with new data on each
    /// later opening.
    /// </summary>
    private PanelComposeConfirm _panelComposeConfirm;

    // 当ヒーローに対しての素材リスト
    private List<CardComposeIcon> _listComposeIcons;
    /// <summary>
    /// Kept in click order, and each icon's Number is its position here; SetSelectedNumber
    /// renumbers the icons after a removal so the shown numbers stay consecutive.
    /// </summary>
    private List<CardComposeIcon> _selectedComposeIcons;  // 選択済み素材リスト

    private long _baseCardIdx;
    /// <summary>
    /// Recomputed on every click as base level × 100 × selected count.
    /// </summary>
    private int _needMoney;  // 必要金額
    private int _selectNum;  // 選択数
    private int _calcExp;    // 合成後経験値
    private int _calcLevel;  // 合成後レベル
    /// <summary>
    /// Base card max level plus 5 for each limit-break material that can still take effect.
    /// </summary>
    private int _calcMaxLevel; // 合成後最大レベル
    private int _lbCardNum;  // 限界突破可能な数
    /// <summary>
    /// Hero table limit minus the card's limit breaks so far; for example 4 - 1 = 3 leaves "あと3回".
    /// </summary>
    private int _lbRemainNum;  // 限界突破残り回数
    /// <summary>
    /// Set when OK is pressed and cleared when a dialog closes, the confirm panel is cancelled or
    /// CreateList runs, so repeated taps cannot open a second dialog or confirm panel.
    /// </summary>
    private bool _bConnected; //多重クリックによるアサート対応

    private InitDesc _initDesc;  // 外部設定変数
    #endregion Field


    #region Unity Function
    private void Awake() {
        RegisterEventTrigger.SetClick(_objBtnSelectOk, new EventDelegate(EventClickSelectOK));

        // 素材アイコン取得
        _objPrefab = LoadUtil.ResourcesLoad("2D_WC/Prefab/Party/CardComposeIcon") as GameObject;

        // Hidden until at least one material is selected.
        _resultLv.gameObject.SetActive(false);
    }

    private void OnDestroy() {
        _objPrefab = null;
    }

    #endregion Unity Function


    #region Public Function
    /// <summary>
    /// Must run before CreateTargetData and CreateList, which dereference _initDesc and the two
    /// lists. Clearing the child references makes the next calls instantiate new base, sort and
    /// confirm objects.
    /// </summary>
    public void Initialize(InitDesc desc) {
        _initDesc = desc;

        _listComposeIcons = new List<CardComposeIcon>();
        _selectedComposeIcons = new List<CardComposeIcon>();

        _baseItem = null;
        _buttonSort = null;
        _panelComposeConfirm = null;
    }

    // ターゲットのレブナント情報を設定
    public void CreateTargetData(long idx) {
        // Looks the card up through the party manager and makes it the base item; _baseCardIdx is
        // still set only when CreateList runs.
        var memData = _initDesc._partyMgr.GetCard(0, idx);
        SetBaseInfo(memData);
    }

    public void ResequenceList() {
        // Keeps the current selection and existing icons (listReset false) but re-fetches the
        // sorted list and scrolls back to the start.
        CreateList(_baseCardIdx, false, true);
    }

    /// <summary>
    /// Returns true when the back key is consumed. An open InfoWindow swallows it without action,
    /// and an open confirm panel is cancelled, which also releases the click guard.
    /// </summary>
    public bool CheckAndroidBackKey() {
        if (!SequenceManager.IsAndroidBack(false))
            return false;

        if (InfoWindow.IsShow()) {
            return true;
        }
        if (_nullConfirmList != null && _nullConfirmList.gameObject.activeSelf) {
            RecvMsgClickConfirmCancel();
            return true;
        }
        return false;
    }

    float GetCampaignRate() {
        return DataManager.gameinfo.GetCampaignRate();
    }
    #endregion Public Function


    #region Private Function
    // レブナント素材リスト作成
    public void CreateList(long idx, bool listReset, bool posReset = false) {
        // Unloads textures first. Icons are created with _bLoadTex false, and Update loads a
        // texture only for icons that are scrolled into view.
        TextureManager.UnloadResources(0, true);

        int cardId = DataManager.user.player.GetCardIDByIndex(idx);

        _baseCardIdx = idx;
        // A rebuild always releases the double-click guard, including after a confirm panel was
        // left open.
        _bConnected = false;

        _ownedCardMax.text = DataManager.user.player.cardMax.ToString();
        _ownedCardNum.text = _initDesc._partyMgr.GetTotalCardNum().ToString();

        _nullConfirmList.SetActive(false);

        // キャンペーン対象判定
        if (DataManager.gameinfo != null && DataManager.gameinfo.IsComposeCampaignTarget(cardId)) {
            _objCampaign.SetActive(true);
            float rate = GetCampaignRate();
            _campaignRateNum.text = "[i]獲得経験値" + rate.ToString() + "倍！[/i]";
        } else {
            _objCampaign.SetActive(false);
        }

        GameObject obj = null;
        CardComposeIcon icon = null;
        CardComposeIcon iconTemp = null;
        PartyManager.MemberData memData = null;

        // ベースアイコンのみの挙動を行う
        if (listReset) {
            // 位置リセット
            var localPos = _scView.transform.localPosition;
            // Moving by the negation of the current local position returns the scroll view to its
            // origin.
            localPos *= -1;
            _scView.MoveRelative(localPos);

            // 変数初期化
            _selectNum = 0;
            _needMoney = 0;
            _calcExp = 0;
            _calcLevel = 0;
            _calcMaxLevel = 0;
            _lbCardNum = 0;

            // リスト削除
            if (_listComposeIcons.Count > 0) {
                foreach (var data in _listComposeIcons) {
                    NGUITools.Destroy(data.gameObject);
                }
                _listComposeIcons.Clear();
            }
            _selectedComposeIcons.Clear();

            // Also clears the party manager's own resource list so it matches the emptied
            // selection.
            _initDesc._partyMgr.ResetResourceList();

            _resultLv.gameObject.SetActive(false);
        } else {
            // disable化
            foreach (var data in _listComposeIcons) {
                // Without a reset, every existing icon is disabled first. Those found again in the
                // new list are re-enabled below, and any missing from it stay disabled and are
                // skipped by Update.
                data.SetDisable(true);
            }
        }

        int sortIdx = PartyManager.GetCardSortIndex(PartyManager.ListType.Compose_Resource);
        int[] filterFlag = PartyManager.GetCardFilterFlag(PartyManager.ListType.Compose_Resource);

        // 素材リスト取得
        var cardList = _initDesc._partyMgr.GetComposeCardList((PartyManager.SortType)sortIdx, filterFlag, cardId);

        // ソート生成
        if (_buttonSort == null) {
            obj = NGUITools.AddChild(_nullBtnSort, LoadUtil.ResourcesLoad("2D_WC/Prefab/Party/ButtonSort") as GameObject);
            _buttonSort = obj.GetComponent<ButtonSort>();
            _buttonSort.Initialize(gameObject);
        }

        _buttonSort.SetRevenantSortName((PartyManager.SortType)sortIdx);

        int cnt = 0;

        // 一体も持ってない場合は表示しない
        if (cardList == null) {
            // Only a null list shows the empty message; an empty non-null list shows an empty grid
            // without it.
            _objNoItemMsg.SetActive(true);
        } else {
            _objNoItemMsg.SetActive(false);

            bool isComposeEnable = false;

            for (int i = 0; i < cardList.Count; i++) {
                memData = cardList[i];
                // Looks for an existing icon with the same card idx so a refresh reuses it instead
                // of creating a duplicate.
                iconTemp = _listComposeIcons.Find((data) => { return data.Idx == memData._cardInfo.idx; });

                // ターゲットとなるレブナントはスキップ
                if (memData._cardInfo.idx == _baseCardIdx) {
                    continue;
                }

                if (iconTemp == null) {
                    obj = NGUITools.AddChild(_uiGrid.gameObject, _objPrefab);
                    icon = obj.GetComponent<CardComposeIcon>();
                    _listComposeIcons.Add(icon);

                    bool isPartyMember = _initDesc._partyMgr.ExistsInParty(memData._cardInfo.idx);
                    // Party members are never selectable. Other cards depend on CheckComposeEnable
                    // against the current base card.
                    isComposeEnable = isPartyMember == true ? false : CheckComposeEnable(memData._cardInfo.idx);

                    var iconDesc = new CardComposeIcon.InitDesc();
                    iconDesc._bLoadTex = false;
                    iconDesc._bSelectEnable = isComposeEnable;
                    iconDesc._bPartyMember = isPartyMember;
                    iconDesc._memData = memData;
                    iconDesc._onClickIconCallBack = OnClickComposeIcon;
                    iconDesc._onLongTapIconCallBack = OnLongTapComposeIcon;

                    icon.Initialize(iconDesc);
                } else {
                    // A reused icon is not re-initialized, so its select-enable flag from creation
                    // stays. Only its disabled state and lock display are refreshed.
                    icon = iconTemp;
                    icon.SetDisable(false);
                    icon.RefreshLock();
                }
                // Needs _baseItem, so CreateTargetData must have run before CreateList.
                icon.SetComposeType(_baseItem.HeroID, _baseItem.CheckLimitBreakEnable());
                // Zero-padded to three digits in list order, so the eighth material becomes
                // "ComposeIcon_007".
                icon.gameObject.name = string.Format("ComposeIcon_{0:D3}", cnt);
                cnt++;
            }
        }
        // 選択済みの素材が手動で未選択状態になった場合の処理
        if (_selectedComposeIcons != null) {
            // Iterates backwards because OnClickComposeIcon removes a selected icon from this
            // list; the bounds check guards against the list shrinking during the loop.
            for (int i = _selectedComposeIcons.Count - 1; i >= 0; i--) {
                if (i < _selectedComposeIcons.Count && _selectedComposeIcons[i].IsLocked()) {
                    // A selected icon that is now locked is deselected by simulating a click on
                    // it, which also updates the totals and the numbering.
                    OnClickComposeIcon(_selectedComposeIcons[i]);
                }
            }
        }

        _uiGrid.Reposition();

        if (listReset || posReset) {
            ResetListPosition();
        }

        // "#,0" adds group separators, so 12000 displays as "12,000".
        _needPrice.text = _needMoney.ToString("#,0");
        _ownedMoney.text = DataManager.user.player.money.ToString("#,0");

        // Shows the selection against the cap, for example "3/10".
        _resourceStr.text = _selectNum.ToString() + "/" + _resourcesNumMax.ToString();

        _getExpNum.text = _calcExp.ToString("#,0");
        _resultLv.text = "LV" + _calcLevel.ToString();

        // 矢印コンポーネント生成
        if (_initDesc != null && _initDesc._setArrowParamCB != null) {
            // Passes the scroll view and fixed arrow geometry to the host so the guide arrow
            // follows list scrolling.
            var param = new ArrowParameter(_scView, 48, new Vector3(-198f, 184f, 0f), new Vector3(544f, 184f, 0f));
            // リスト操作時に誘導矢印更新を呼び出し
            _initDesc._setArrowParamCB(param);
        }

        // Calls Update directly so visibility and textures apply at once instead of on the next
        // frame.
        Update();
    }

    // 合成確認画面作成
    private void CreateConfirmList() {
        _nullConfirmList.SetActive(true);

        // The panel is created once. Later openings only pass in the current selection, money and
        // limit-break numbers.
        if (_panelComposeConfirm == null) {
            GameObject obj = NGUITools.AddChild(_nullConfirmList, LoadUtil.ResourcesLoad("2D_WC/Prefab/Party/Panel_ComposeConfirm") as GameObject);
            _panelComposeConfirm = obj.GetComponent<PanelComposeConfirm>();
            _panelComposeConfirm.Initialize(gameObject, _initDesc._partyMgr, _resourcesNumMax);
        }

        var descConfirm = new PanelComposeConfirm.InitDesc();
        // Passes the same list instance, not a copy, so the confirm panel sees the live selection.
        descConfirm._list = _selectedComposeIcons;
        descConfirm._money = _needMoney;
        // Before and after max levels let the confirm panel show the max level gained from
        // limit-break materials.
        descConfirm._beforeMaxLv = _baseItem.GetCardInfo().maxlv;
        descConfirm._afterMaxLv = _calcMaxLevel;
        descConfirm._lbCardNum = _lbCardNum;
        descConfirm._lbRemainNum = _lbRemainNum;
        _panelComposeConfirm.SetComposeInfo(descConfirm);
    }

    // ターゲット情報セット
    private void SetBaseInfo(PartyManager.MemberData memData) {
        if (_baseItem == null) {
            GameObject obj = NGUITools.AddChild(_nullBaseItem, LoadUtil.ResourcesLoad("2D_WC/Prefab/Party/CardListItem") as GameObject);
            _baseItem = obj.GetComponent<CardListItem>();
        }

        memData._bParamCalc = false;

        _baseItem.Initialize(_initDesc._partyMgr, gameObject, memData, -1, true);
        _baseItem.SetCardTex(true);
        _baseItem.EnableCollider(true);
        _baseItem.DispAbility(true);
        _baseItem.DispLockStatus(true);
        _baseItem.SetFrameSize(CardListType.Base);
        //コスト表示は不要のため非表示
        _baseItem.DispCardCost(false);

        //武器アイコンは不要のため非表示
        _baseItem.DispWeaponIcon(false);

        _baseItem.SetStoryOpenCondition(CardListType.Base);

        heroCharaParameter cardData = DataManager.hero.get(memData._cardInfo.ID);
        // Maximum limit breaks for this hero from the hero table; the card's own count is
        // subtracted below.
        int limitBreakNum = cardData.limit_break;

        _lbRemainNum = limitBreakNum - memData._cardInfo.limit_break;
        _limitBreakNum.text = "限界突破\n" + "あと" + _lbRemainNum.ToString() + "回";
        _currentLv.text = "LV" + memData._cardInfo.lv.ToString();

        // Hidden until the selection contains a limit-break material that can still apply.
        _objLimitBreak.SetActive(false);
    }

    //合成可能かどうかのチェック
    private bool CheckComposeEnable(long idx)
    {
        // Returns false when no base item exists or the card type is not one of the three handled.
        // Chara cards qualify when the base can level up or, for limit break, when they are the
        // same hero. Reinforce cards qualify only for level-up. Limit-break cards qualify only
        // when the base can limit break and the card's type matches the base hero.
        bool isComposeEnable = false;
        if(_baseItem != null)
        {
            CardInfo card = DataManager.user.player.GetCardInfoByIndex(idx);
            switch(card.type)
            {
                case CardType.Chara:
                    //レベルアップ可能な場合は合成可能
                    if (_baseItem.CheckLvUpEnable())
                    {
                        isComposeEnable = true;
                    }
                    //限界突破可能なレブナントで業が一致している場合は合成可能
                    else if (_baseItem.CheckLimitBreakEnable() && card.ID == _baseItem.HeroID)
                    {
                        isComposeEnable = true;
                    }
                    break;
                case CardType.CharaReinforce:
                    //レベルアップ可能な場合は合成可能
                    if (_baseItem.CheckLvUpEnable())
                    {
                        isComposeEnable = true;
                    }
                    break;
                case CardType.CharaLimitBreak:
                    //限界突破可能なレブナントで業が一致している場合は合成可能
                    if(_baseItem.CheckLimitBreakEnable())
                    {
                        heroCharaLBParam limitBreak = DataManager.hero.getLimitBreak(card.ID);
                        if(limitBreak != null)
                        {
                            isComposeEnable = limitBreak.CheckTypeMatch(_baseItem.HeroID);
                        }
                    }
                    break;
            }
        }
        return isComposeEnable;
    }

    // スクロールバー位置初期化
    private void ResetListPosition() {
        // Re-enables the scroll view and stops any spring motion before snapping the content back
        // to its start.
        _scView.enabled = true;
        _scView.DisableSpring();
        _scView.ResetPosition();
    }

    // レブナントタッチ
    private void RecvMsgClickRevenant(CardListItem item) {
        if (_initDesc != null && _initDesc._onClickHeroCB != null) {
            // Forwards the tap to the host; it does nothing when no callback was supplied.
            _initDesc._onClickHeroCB();
        }
    }

    // レブナント長押し（レブナント確認画面へ）
    private void RecvMsgLongTouchRevenant(CardListItem item) {
        if (_initDesc != null && _initDesc._onLongTouchHeroCB != null) {
            // Passes the base item's HeroIdx so the host can open its detail screen.
            _initDesc._onLongTouchHeroCB(item.HeroIdx);
        }
    }

    // 合成アイコン長押し（素材確認画面へ）
    private void OnLongTapComposeIcon(CardComposeIcon icon) {
        if (_initDesc != null && _initDesc._onLongTouchIconCB != null) {
            // Passes the material's card idx to the host's detail view.
            _initDesc._onLongTouchIconCB(icon.Idx);
        }
    }

    // 合成素材選択
    private void OnClickComposeIcon(CardComposeIcon icon) {
        // A Number below 0 means unselected. An unselected icon is added only below the cap; a
        // selected one is removed and the rest renumbered. Clicking an unselected icon at the cap
        // changes nothing, but all totals are still recomputed.
        var card = _baseItem.GetCardInfo();
        int baseLv = card.lv;

        _selectNum = _selectedComposeIcons.Count;
        if (_selectNum < _resourcesNumMax && icon.Number < 0) {
            icon.SetSelected(true, _selectNum);
            _selectedComposeIcons.Add(icon);
            Sound.SE.PlaySE(PartyConstants.kSeTouch);
        } else if (icon.Number >= 0) {
            icon.SetSelected(false, -1);
            _selectedComposeIcons.Remove(icon);
            SetSelectedNumber();
            Sound.SE.PlaySE(PartyConstants.kSeCancel);
        }
        _selectNum = _selectedComposeIcons.Count;

        // 必要金額算出
        _needMoney = baseLv * 100 * _selectNum;
        _needPrice.text = _needMoney.ToString("#,0");

        // 素材数表記
        _resourceStr.text = _selectNum.ToString() + "/" + _resourcesNumMax.ToString();

        _calcExp = 0;
        // With nothing selected, selectability is judged against the base card's own max level and
        // current level.
        if (_selectNum <= 0) {
            _calcExp = 0;
            _resultLv.gameObject.SetActive(false);
            _objLimitBreak.SetActive(false);

            // 合成上限になったら素材として選択できないようにする
            ChangeIconState(card.maxlv, card.lv);
        } else {
            _calcMaxLevel = card.maxlv;
            _lbCardNum = 0;

            // Sums experience per material. A Chara card of the same hero, or a limit-break card
            // whose type matches, also counts toward limit breaks.
            foreach (var data in _selectedComposeIcons) {
                _calcExp += CalcAddExp(_baseItem.HeroID, data.CardType, data.Id , data.Lv);
                switch(data.CardType)
                {
                    case CardType.Chara:
                        {
                            //同じ業の限界突破可能なヒーローを同じ業に限界突破するための素材として使用する場合
                            if (data.Id == card.ID)
                            {
                                _lbCardNum++;
                            }
                        }
                        break;
                    case CardType.CharaLimitBreak:
                        {
                            heroCharaLBParam temp = DataManager.hero.getLimitBreak(data.Id);
                            if (temp != null && temp.CheckTypeMatch(_baseItem.HeroID))
                            {
                                _lbCardNum++;
                            }
                        }
                        break;
                }
            }
            // 限界突破対象数がない場合
            if (_lbCardNum <= 0) {
                _objLimitBreak.SetActive(false);

            } else {

                // The effect is capped by the remaining breaks. With 1 remaining and 3 qualifying
                // materials, the max level rises by only 5. With 0 remaining it rises by nothing
                // and the limit-break marker stays hidden.
                int effectLbNum = _lbCardNum;
                if (_lbRemainNum > 0)
                {
                    _objLimitBreak.SetActive(true);
                }
                // 限界突破出来る数量を超える場合
                if (_lbRemainNum < _lbCardNum) {
                    effectLbNum = _lbRemainNum;
                }
                _calcMaxLevel += effectLbNum * 5;
            }
            // キャンペーン対象判定
            if (DataManager.gameinfo.IsComposeCampaignTarget(card.ID)) {
                // The multiplier applies after summing and is truncated to int, for example 5000 ×
                // 1.5 = 7500.
                _calcExp = (int)(_calcExp * GetCampaignRate());
            }

            // Adds the gained experience to the card's current total and caps the resulting level
            // at the predicted max level.
            _calcLevel = CalcLevel(_baseItem.HeroID, card.lv, card.exp + _calcExp, _calcMaxLevel);
            _resultLv.text = "LV" + _calcLevel.ToString();
            _resultLv.gameObject.SetActive(true);

            // 合成上限かどうかの判定
            ChangeIconState(_calcMaxLevel, _calcLevel);
        }
        _getExpNum.text = _calcExp.ToString("#,0");
    }

    // 合成上限になったら素材として選択できないようにする
    public void ChangeIconState(int maxLv, int calcLv)
    {
        // Equal counts as capped, so a card exactly at its max level blocks further selection.
        if (maxLv <= calcLv)
        {
            SetIconSelectDisabled(true);
        }
        else
        {
            SetIconSelectDisabled(false);
        }
    }

    //合成素材選択不可設定
    //フラグがtrueの場合はレベルアップさせるレブナントが限界突破可能な場合は限界突破組み合わせのみを合成可能とする
    private void SetIconSelectDisabled(bool flag)
    {
        foreach(var icon in _listComposeIcons)
        {
            // The limit-break flag lets icons stay selectable for limit-break use while level-up
            // materials are blocked.
            icon.SetSelectDisabled(flag, _baseItem.CheckLimitBreakEnable());
        }
    }

    // ベースレブナントの経験値取得
    public int CalcAddExp(int baseId, CardType type, int resourceId, int resourceLv) {
        // Chara materials give the exp of their rarity from the reinforce table. Reinforce
        // materials give their own exp, with their level forced to 1. Limit-break cards return 0
        // at once. Any other type keeps exp 0. Each level above 1 adds 1000, and a job type other
        // than All that differs from the base's cuts the result to 90%.
        int addExp = 0;
        heroCharaParameter charaParam = DataManager.hero.get(baseId);
        JobType baseJobType = charaParam.job_type;

        JobType jobType = JobType.Max;
        int exp = 0;
        switch (type) {
            case CardType.Chara:
                charaParam = DataManager.hero.get(resourceId);
                jobType = charaParam.job_type;
                reinforceExp reinExpData = DataManager.reinforceExp.get(charaParam.rarity);
                exp = reinExpData.reinforce_exp;
                break;
            case CardType.CharaReinforce:
                heroCharaReinParam reinParam = DataManager.hero.getReinforce(resourceId);
                jobType = reinParam.jobtype;
                exp = reinParam.exp;

                //限界突破用に闘武素材は生成されるが合成に使用する際はプレイヤーは限界突破値（基本1）を保持しているためLvは１扱いとする
                resourceLv = 1;
                break;
            case CardType.CharaLimitBreak:
                //限界突破用変換カードは合成素材として使用できないのでここには来ない想定
                return 0;
        }
        addExp = exp + (resourceLv - 1) * 1000;

        if (jobType != JobType.All && jobType != baseJobType) {
            // The multiplication happens in int before the float division and is then truncated.
            // For example, rarity exp 500 at level 5 gives 4500, which becomes 4050 on a job
            // mismatch.
            addExp = (int)(addExp * 9/10.0f);
        }
        return addExp;
    }

    // ベースレブナント情報をもとに次Lvを算出
    private int CalcLevel(int baseId, int baseLv, int exp, int maxLv) {
        int level = baseLv;
        heroCharaParameter charaParam = DataManager.hero.get(baseId);
        expParam data = DataManager.expTable.getParam(charaParam.exp_type);

        // The table holds experience thresholds. The first entry above exp gives level index+1, so
        // for {100, 300, 600} and exp 350 the index is 2 and the level is 3. If no entry is above
        // exp, the level is Length+1.
        int index = Array.FindIndex<int>(data.table, (int p) => { return p > exp; });
        if (index < 0) {
            // 経験値が最大を超えている
            level = (data.table.Length + 1);
        } else {
            level = index + 1;
        }

        // The limit-break-adjusted max level always caps the result, however much experience is
        // added.
        if (level > maxLv) {
            level = maxLv;
        }
        return level;
    }

    // 素材選択枠に正常な番号を表示する用
    private void SetSelectedNumber() {
        // Assigns consecutive numbers in list order; after the second of three is removed, the
        // other two become 0 and 1.
        int n = 0;
        for (int i = 0; i < _selectedComposeIcons.Count; ++i) {
            if (_selectedComposeIcons[i].Number >= 0) {
                _selectedComposeIcons[i].SetSelected(true, n);
                n++;
            }
        }
    }

    // リストリセット。遷移してくる可能性のあるシーンはRepairSceneで処理
    public void ResetComposeType() {
        // Returns the base card's compose type in the party manager to None.
        _initDesc._partyMgr.ChangeTypeCompose(_baseCardIdx, PartyManager.ComposeType.None);
    }

    // 決定ボタン
    private void EventClickSelectOK() {
        // Ignores taps while a dialog or the confirm panel from an earlier tap is pending.
        if (_bConnected) {
            return;
        }

        _bConnected = true;

        Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");

        // The checks run in order: no materials, not enough money, then a base already at max
        // level that gains no max level. Each dialog's close callback clears the guard. Otherwise
        // the confirm panel opens and the guard stays set until it is cancelled or the list is
        // rebuilt.
        if (_selectNum == 0) {
            InfoWindow.Show((bool sel) => {
                _bConnected = false;
            },
                       PanelCommonDialog.TitleType.None,
                       string.Empty,
                       "素材となるレブナントを選択してください。",
                       "閉じる",
                       string.Empty,
                       true, true,
                       PanelCommonDialog.WindowType.Type04);
        } else if (_needMoney > DataManager.user.player.money) {
            InfoWindow.Show((bool sel) => {
                _bConnected = false;
            },
                       PanelCommonDialog.TitleType.None,
                       string.Empty,
                       "所持マネーが足りません。",
                       "閉じる",
                       string.Empty,
                       true, true,
                       PanelCommonDialog.WindowType.Type04);
        } else if(_calcMaxLevel == _baseItem.GetCardInfo().maxlv && _baseItem.GetCardInfo().maxlv == _baseItem.GetCardInfo().lv) {
            InfoWindow.Show((bool sel) => {
                _bConnected = false;
            },
                       PanelCommonDialog.TitleType.None,
                       string.Empty,
                       "レベルが最大の為、合成できません。",
                       "閉じる",
                       string.Empty,
                       true, true,
                       PanelCommonDialog.WindowType.Type04);
        } else {
            CreateConfirmList();
        }
    }

    // 合成素材確認：OK
    private void RecvMsgClickConfirmOk() {
        // Marks each selected card as a resource in the party manager, then reads the manager's
        // resource list back to build the indices sent to the host.
        foreach (var data in _selectedComposeIcons) {
            _initDesc._partyMgr.ChangeTypeCompose(data.Idx, PartyManager.ComposeType.Resource);
        }

        var memDataList = _initDesc._partyMgr.GetComposeResources();
        // The array is sized from the manager's returned list, not from the local selection.
        long[] idxList = new long[memDataList.Length];
        int idx = 0;
        foreach (var data in memDataList) {
            idxList[idx++] = data._cardInfo.idx;
        }

        if (_initDesc != null && _initDesc._reqCardComposeCB != null) {
            _initDesc._reqCardComposeCB(idxList);
        }
    }

    // 素材確認：閉じる
    private void RecvMsgClickConfirmCancel() {
        // Closing the confirm panel releases the guard so the OK button works again.
        _nullConfirmList.SetActive(false);
        _bConnected = false;
    }

    // ソートボタン
    private void EventClickSort() {
        if (_initDesc != null && _initDesc._onClickSortCB != null) {
            _initDesc._onClickSortCB(PartyManager.ListType.Compose_Resource);
        }
    }

    /// <summary>
    /// Activates and textures only enabled icons whose x position plus the scroll offset lies
    /// between -800 and 1800. Disabled icons keep their active state, but every icon still gets
    /// UpdateOutside.
    /// </summary>
    private void Update() {
        // スクロール
        var localPos = _scView.transform.localPosition;
        foreach (CardComposeIcon icon in _listComposeIcons) {
            if (!icon.IsDisable) {
                if (-800f > icon.GetLocalPositionX() + localPos.x || icon.GetLocalPositionX() + localPos.x > 1800f) {
                    icon.gameObject.SetActive(false);
                } else {
                    icon.gameObject.SetActive(true);
                    icon.SetTex();
                }
            }
            icon.UpdateOutside();
        }

        if (_baseItem != null) {
            _baseItem.UpdateOutside();
        }
    }
    #endregion Private Function


    #region Inner Class

    /// <summary>
    /// Passed to Initialize. _partyMgr is dereferenced without checks and so must be set; each
    /// callback is checked for null before it is called.
    /// </summary>
    public class InitDesc {
        public PartyManager _partyMgr;
        public Action _onClickHeroCB;  //キャラクタータッチ時のコールバック
        public Action<ArrowParameter> _setArrowParamCB;  //小誘導用の矢印コールバック
        public Action<PartyManager.ListType> _onClickSortCB;  //ソートボタンタッチ時のコールバック
        public Action<long> _onLongTouchHeroCB;  //キャラクター長押し時のコールバック
        public Action<long> _onLongTouchIconCB;  //アイコン長押し時のコールバック
        public Action<long[]> _reqCardComposeCB;  //素材へ選択した合成用作業者を送る際のコールバック
    }

    #endregion Inner Class
}
