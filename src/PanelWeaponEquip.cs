/*
 * Runs the weapon-equip screen, where the weapon being equipped is shown as a base item above a
 * horizontally scrolling list of heroes that can take it. CreateTargetData sets that weapon, and
 * CreateRevenantList fills the list from PartyManager. Clicking a hero opens a slot window built
 * from the hero's weapons. The equip button then opens a confirmation panel, and its OK handler
 * stores a WeaponManager.RequestParam and calls the owner's request callback. The owner later
 * reports back through EquipSuccess, which switches the slot window to its finished state. The
 * _bEquip and _bConfirm flags block repeated input during this flow, and Reset clears both.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
     
public class PanelWeaponEquip : MonoBehaviour
{
  /// <summary>
  /// Row of the slot window for one weapon slot: the selection cursor and the icon showing the
  /// weapon in that slot.
  /// </summary>
  [Serializable]
  public class _EquipWeapon
  {
    public UISprite cursor;
    public WeaponIcon icon;
  }

  /// <summary>
  /// Inspector-assigned UI for one weapon ability entry.
  /// </summary>
  [Serializable]
  public class _WeaponAbility
  {
    public GameObject obj;
    public UISprite icon;
    public UILabel inst;
  }

  /// <summary>
  /// One hero ability row; the row at index j stands for AbilityType j+1, matching how
  /// SetSelectRevenantInfo indexes it.
  /// </summary>
  [Serializable]
  public class _HeroAbility
  {
    public UISprite icon;
    public UILabel name;
  }
  
  [SerializeField] public UIEndlessGrid      _grid;                 // 武器表示グリッド
  [SerializeField] public UIScrollView       _scView;               // スクロール
  [SerializeField] public TweenPosition      _twPos;                // UIアニメ
  
  [SerializeField] public UILabel                _ownedNumMax;      // 最大所持数の値
  [SerializeField] public UILabel                _ownedNumTotal;    // 所持してる数の値
  [SerializeField] public UILabel                _heroLvNum;        // 英雄のLvの値
  [SerializeField] public UILabel                _heroLvMax;        // 英雄のLv上限値
  [SerializeField] public UILabel                _heroName;         // 英雄の名前
  [SerializeField] public UILabel                _confirmTxt;       // 確認用テキスト
  [SerializeField] public CardIcon           _heroIcon;             // 英雄のアイコン
  [SerializeField] public GameObject         _btnEquip;             // 装着ボタン
  [SerializeField] public GameObject         _btnCancel;            // 戻るボタン
  [SerializeField] public GameObject         _btnClose;           // 選択終了ボタン
  [SerializeField] public GameObject         _nullSortBtn;          // 表示順変更ボタンを登録するGameObject
  [SerializeField] public GameObject         _nullBaseItem;         // ベースを登録するGameObject
  [SerializeField] public GameObject         _nullEquipConfirm;     // 確認用ウインドウを登録するGameObject
  [SerializeField] public GameObject         _objConfirm;           // 特性確認ウインドウ
  [SerializeField] public GameObject     _objNoItemMsg;         // 表示できる装備武器が存在しない時のテキスト

  [SerializeField] public _EquipWeapon[]     _equipWeapon;          // 武器スロット
  [SerializeField] public _WeaponAbility[]   _weaponAbility;        // 武器特性
  [SerializeField] public _HeroAbility[]     _heroAbility;          // 英雄特性
  
  /// <summary>
  /// Owner-supplied callbacks and PartyManager; the null checks before each callback call tolerate
  /// a missing descriptor or callback.
  /// </summary>
  InitDesc                            _initDesc;          // 初期化情報
  /// <summary>
  /// Pool of list items that the endless grid recycles; it holds maxElemHol entries, not one per
  /// hero.
  /// </summary>
  List<CardListItem>                  _revList;           // 英雄リスト要素
  /// <summary>
  /// Full list of heroes for the grid, indexed by the grid's real index; null means no hero can
  /// take the weapon.
  /// </summary>
  List<PartyManager.MemberData>       _cardInfoList;      // 英雄情報リスト
  List<int>                           _revAbilityGroupList;// 英雄リストの所持特性
  WeaponListItem                      _baseItem;          // ベースとして表示されている武器
  ButtonSort                          _buttonSort;        // 表示順変更ボタン
  PanelEquipConfirm                   _panelEquipConfirm; // 装着確認ウインドウ
  CardListItem                        _selectedItem;      // 選択された英雄
  GameObject                          _objPrefab;         // 英雄リスト要素
  /// <summary>
  /// Set while the equip flow or a dialog is in progress, so repeated clicks are ignored until a
  /// handler clears it.
  /// </summary>
  bool _bEquip;                                           // 処理中かどうか(装着)
  /// <summary>
  /// Set once the equip request has been sent, so a second OK press sends nothing more.
  /// </summary>
  bool _bConfirm;                                         // 処理中かどうか(確認画面)
  /// <summary>
  /// Slot chosen in the slot window; -1 means no slot is chosen yet.
  /// </summary>
  int  _selectedSlot;                                     // 選択しているスロット
  /// <summary>
  /// Index of the weapon being equipped; GetWeapon looks the owned weapon up by it.
  /// </summary>
  long  _selectedWidx;                                     // ベースの武器
  /// <summary>
  /// Weapon ID taken from that owned weapon; it keeps its previous value if the lookup returns
  /// null.
  /// </summary>
  int  _selectedWID;                                     // ベースの武器
  
  /// <summary>
  /// Registers the three button handlers and sets up a one-row grid of 9 columns with its recycled
  /// item pool. These items get no PartyManager here; CreateRevenantList with listReset creates new
  /// ones that have it.
  /// </summary>
  void Awake()
  {
    RegisterEventTrigger.SetClick(_btnEquip, new EventDelegate(EventClickEquip));
    RegisterEventTrigger.SetClick(_btnCancel, new EventDelegate(EventClickCancel));
    RegisterEventTrigger.SetClick(_btnClose, new EventDelegate(EventClickClose));
    
    _grid.maxElemVer = 1;
    _grid.maxElemHol = 9;
    _grid.onInitializeItem = OnRefreshCallback;
    
    _objPrefab = LoadUtil.ResourcesLoad("2D_WC/Prefab/Party/CardListItem") as GameObject;
    
    GameObject go = null;
    CardListItem csCardListItem = null;
    
    _revList = new List<CardListItem>();
    
    for(int i = 0; i < _grid.maxElemHol; i++)
    {
      go = NGUITools.AddChild(_grid.gameObject, _objPrefab);
      // Names "00" to "08" are zero-padded so that SortAlphabetically keeps them in creation
      // order.
      go.name = i.ToString("D2");
      csCardListItem = go.GetComponent<CardListItem>();
      _revList.Add(csCardListItem);
      csCardListItem.Initialize(null, gameObject, null);
    }
    
  }
  
  /// <summary>
  /// Grid recycle callback. wrapIdx picks the pooled item and realIdx picks the hero data; for
  /// example, real item 12 may be drawn into pool slot 3.
  /// </summary>
  void OnRefreshCallback( GameObject go, int wrapIdx, int realIdx )
  {
    if (_cardInfoList != null)
    {
      CardListItem csCardListItem = _revList[wrapIdx];
      csCardListItem.Refresh(_initDesc._partyManager, -1, _cardInfoList[realIdx]);
      csCardListItem.EnableCollider(true);
      csCardListItem.DispAbility(true);
      csCardListItem.DispLockStatus(true);
    }
  }



  /// <summary>
  /// Must be called before CreateRevenantList, which reads _initDesc and _revAbilityGroupList
  /// without checking for null.
  /// </summary>
  public void Initialize(InitDesc desc)
  {
    _initDesc = desc;
    
    _revAbilityGroupList = new List<int>();
    _panelEquipConfirm = null;
    _baseItem = null;
    _buttonSort = null;
    _objConfirm.SetActive(false);
  }
  
  /// <summary>
  /// Handles the Android back key for the top layer only: the confirm panel closes before the slot
  /// window, and true means the key was used.
  /// </summary>
  public bool CheckAndroidBackKey()
  {
    if(SequenceManager.IsAndroidBack() == true)
    {
      if(IsOpenEquipConfirmWindow() == true)
      {
        RecvMsgWeaponChangeCancel();
        return true;
      }
      else if(IsOpenEquipWindow() == true)
      {
        EventClickCancel();
        return true;
      }
    }
    return false;
  }
  
  /// <summary>
  /// Creates the base weapon item on first use and shows the weapon idx. An idx of 0 or less shows
  /// the weapon stored earlier in _selectedWidx instead.
  /// </summary>
  public void CreateTargetData(long idx)
  {
    if(_baseItem == null)
    {
      GameObject basef = NGUITools.AddChild(
        _nullBaseItem, LoadUtil.ResourcesLoad("2D_WC/Prefab/Party/WeaponListItem") as GameObject);
      _baseItem = basef.GetComponent<WeaponListItem>();
    }
    
    if(idx <= 0)
    {
      _baseItem.Initialize(gameObject, _selectedWidx, true);
    }
    else
    {
      _selectedWidx = idx;
      _baseItem.Initialize(gameObject, idx, true);
    }
    _baseItem.DispAbilityInfo(true);
  }
  
  /// <summary>
  /// Rebuilds the hero list for the current weapon. With listReset it also scrolls back to the
  /// start, rebuilds the item pool and plays the slide-in; without it the visible items are only
  /// refreshed.
  /// </summary>
  public void CreateRevenantList(bool listReset)
  {
    Reset();
    
    GameObject     go             = null;
    CardListItem csCardListItem = null;
    
    if (_scView != null && listReset)
    {
      Vector3 loc = _scView.transform.localPosition;
      // Moving by the negated position returns the view to its origin; a localPosition of
      // (-500,0,0) moves by (500,0,0).
      loc *= -1f;
      _scView.MoveRelative(loc);
    }
    
    if(listReset)
    {
      if(_revList.Count > 0)
      {
        foreach (CardListItem hero in _revList)
        {
          NGUITools.Destroy(hero.gameObject);
        }
        _revList.Clear();
      }
      
      for (int i = 0; i < _grid.maxElemHol; i++)
      {
        go = NGUITools.AddChild(_grid.gameObject, _objPrefab);
        go.name = i.ToString("D2");
        csCardListItem = go.GetComponent<CardListItem>();
        _revList.Add(csCardListItem);
        csCardListItem.Initialize(_initDesc._partyManager, gameObject, null);
      }
    }
    
    int sortType       = (int)PartyManager.GetCardSortIndex(PartyManager.ListType.Weapon_Equip);
    int[] filterFlags  = PartyManager.GetCardFilterFlag(PartyManager.ListType.Weapon_Equip);
    

    // Hero candidates are filtered by the weapon ID, so the index stored in _selectedWidx is
    // resolved to an ID first.
    WeaponInfo equipData = DataManager.user.player.GetWeapon(_selectedWidx);
    if (equipData != null)
    {
      _selectedWID = equipData.ID;
    }
    _cardInfoList = _initDesc._partyManager.GetCardsFromEquipWeaponEnable((PartyManager.SortType)sortType, filterFlags, _selectedWID);

    _revAbilityGroupList.Clear();
    if(_cardInfoList == null)
    {
      _objNoItemMsg.SetActive(true);
    }
    else
    {
      _objNoItemMsg.SetActive(false);
      // Collects every ability group held by any listed hero, so the base item can mark which of
      // its abilities find a match.
      for(int s = 0; s < _cardInfoList.Count; s++)
      {
        AddRevenantAbilityGroupList(_cardInfoList[s].GetCardID());
      }
    }
    
    if(_baseItem != null)
    {
      _baseItem.CheckMatchAbility(_revAbilityGroupList);
    }
    
    int cardOwned = _initDesc._partyManager.GetTotalCardNum();
    int cardMax   = DataManager.user.player.cardMax;
    _ownedNumMax.text      = cardMax.ToString();
    _ownedNumTotal.text    = cardOwned.ToString();
    // The count turns red once the limit is reached; for example, 100 owned with a maximum of 100
    // shows red.
    _ownedNumTotal.color   = (cardOwned < cardMax) ? PartyConstants.kColorWhite : PartyConstants.kColorRed;
    
    _grid.totalElem         = _cardInfoList == null ? 0 : _cardInfoList.Count;
    
    if(listReset)
    {
      _grid.SortAlphabetically();
      ListSlideIn(0.0f);
    }
    else
    {
      _grid.ForceUpdateItems();
    }

    _scView.enabled         = true;

    if(_initDesc != null && _initDesc._setArrowParamCB != null)
    {
      // The scroll length is item count times item width minus 4; for example, 12 heroes at width
      // 110 give 1316.
      ArrowParameter arrowParam = new ArrowParameter(_scView, 0, (_grid.totalElem * _grid.itemWidth) - 4, 88, new Vector3(-247, 0, 0), new Vector3(530, 0, 0));
      _initDesc._setArrowParamCB(arrowParam);
    }

  
    if(_buttonSort == null)
    {
      go = NGUITools.AddChild(
        _nullSortBtn, LoadUtil.ResourcesLoad("2D_WC/Prefab/Party/ButtonSort") as GameObject);
      _buttonSort = go.GetComponent<ButtonSort>();
      _buttonSort.Initialize(this.gameObject);
    }
    _buttonSort.SetRevenantSortName((PartyManager.SortType)sortType);
    
    // Calls Update directly so the new items get their textures before the next frame.
    Update();
  }
  
  /// <summary>
  /// Runs every frame to update each pooled hero item and the base item.
  /// </summary>
  void Update()
  {
    if(_revList != null)
    {
      foreach (CardListItem cListItem in _revList)
      {
        cListItem.SetCardTex(true);
        cListItem.UpdateOutside();
      }
    }
    if(_baseItem != null)
    {
      _baseItem.UpdateOutside();
    }
  }

  /// <summary>
  /// Adds each ability group of the hero that is positive and not already listed; abilities missing
  /// from DataManager are skipped.
  /// </summary>
  void AddRevenantAbilityGroupList(int heroId)
  {
    heroCharaParameter per = DataManager.hero.get(heroId);
    if (per != null)
    {
      abilityParameter para = null;
      foreach (int abilityId in per.ability_id)
      {
        para = DataManager.ability.GetAbility(abilityId);
        if (para != null && para.ability_group > 0 && !_revAbilityGroupList.Contains(para.ability_group))
        {
          _revAbilityGroupList.Add(para.ability_group);
        }
      }
    }
  }
  
  /// <summary>
  /// Returns the panel to its idle state: no flow in progress, no slot chosen, both windows hidden
  /// and slot icons touchable again.
  /// </summary>
  public void Reset()
  {
    _bEquip                  = false;
    _bConfirm                = false;
    _selectedSlot            = -1;
    _objConfirm.SetActive(false);
    if(_panelEquipConfirm != null)
    {
      _panelEquipConfirm.gameObject.SetActive(false);
    }
    
    foreach (_EquipWeapon slot in this._equipWeapon) 
    {
      slot.icon.SetTouchEnable(true);
    }

  }

  /// <summary>
  /// Called by the owner when the equip request succeeds. _bEquip is cleared first so that the
  /// guard in OpenEquipSuccessWindow lets it through.
  /// </summary>
  public void EquipSuccess(WeaponManager.RequestParam equip)
  {
    _bEquip = false;
    _panelEquipConfirm.gameObject.SetActive(false);
    
    OpenEquipSuccessWindow(equip);
  }
  



  
  /// <summary>
  /// Sets _bEquip again, so the slot window stays locked until Reset, and redraws the chosen hero
  /// in the finished state.
  /// </summary>
  void OpenEquipSuccessWindow(WeaponManager.RequestParam equip)
  {
    if(_bEquip)
    {
        return;
    }
    
    _bEquip = true;
    
    Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");

    if(_selectedItem != null)
    {
      SetSelectRevenantInfo(_selectedItem.GetCardInfo(), true);
      
      PartyManager.MemberData memberData = _selectedItem.GetMemberData();
      if(memberData != null)
      {
        // Clears the member data's _bParamCalc flag after the weapon change.
        memberData._bParamCalc = false;
      }
    }
  }
  
  /// <summary>
  /// Asks whether to make the named weapon the main weapon. On yes _bEquip stays set while the
  /// owner's callback runs; on no it is cleared.
  /// </summary>
  void ConfirmMainWeaponChange(WeaponManager.RequestParam equip, string weaponName)
  {
    if (_bEquip)
    {
      return;
    }

    _bEquip = true;
    string msg = weaponName + "\nをメイン武器に設定しますか？";
    InfoWindow.Show(
      delegate(bool sel)
      {
        if (sel)
        {
          _initDesc._reqChangeWeaponCB();
        }
        else
        {
          _bEquip = false;
        }
      },
      PanelCommonDialog.TitleType.None,
      string.Empty, 
      msg,
      "はい","いいえ");
  }
  
  /// <summary>
  /// Receives a long tap on a weapon item and passes the item to the owner.
  /// </summary>
  void RecvMsgLongTapWeapon(WeaponListItem item)
  {
    if (_initDesc != null && _initDesc._onLongTouchWeaponCB != null)
    {
      Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
      _initDesc._onLongTouchWeaponCB(item);
    }

  }

  /// <summary>
  /// Receives a weapon item click; the owner callback takes no argument, so the item is not passed
  /// on.
  /// </summary>
  void RecvMsgClickWeapon(WeaponListItem item)
  {
    if (_initDesc != null && _initDesc._onClickWeaponCB != null)
    {
      Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
      _initDesc._onClickWeaponCB();
    }
  }  
  
  /// <summary>
  /// Receives a long tap on a hero item and passes the item to the owner.
  /// </summary>
  void RecvMsgLongTouchRevenant(CardListItem item)
  {
    if (_initDesc != null && _initDesc._onLongTouchRevenantCB != null)
    {
      Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
      _initDesc._onLongTouchRevenantCB(item);
    }
  }

  /// <summary>
  /// Ignored while the slot window is open, so another hero cannot replace the one already chosen.
  /// </summary>
  void RecvMsgClickRevenant(CardListItem item)
  {
    if (!_objConfirm.activeSelf)
    {
      _selectedItem = item;
      
      Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
      _objConfirm.SetActive(true);
      // Scrolling stays off while the window is open; EventClickCancel and CreateRevenantList turn
      // it back on.
      _scView.enabled = false;
      SetSelectRevenantInfo(_selectedItem.GetCardInfo(), false);
    }
  }

  /// <summary>
  /// Fills the slot window for a hero. With finished false it asks the player to choose a slot;
  /// with true it reports the result and locks the slots.
  /// </summary>
  void SetSelectRevenantInfo(CardInfo info, bool finished)
  {
    SetSlotSelectInfo(info);
    
    _heroIcon.Initialize(info.ID);
    _heroLvNum.text     = info.lv.ToString();
    _heroLvMax.text     = PartyLevelUtil.GetColoredStringLvMax(info);
    // 英雄名
    heroCharaParameter para = DataManager.hero.get(info.ID);
    _heroName.text = (para != null) ? para.name : string.Empty;
    // テキストメッセージ
    _confirmTxt.text = (finished) ? string.Empty : "どのスロットにセットしますか？";
    
    if(finished == true)
    {
      // After equipping, the message names the slot that was chosen for the weapon.
      int idx  = (_selectedSlot >= 0) ? _selectedSlot : info.primary_widx;
      int wid  = info.weapons[idx].wid;
      weaponParameter para2 = DataManager.weapon.get(wid);
      _confirmTxt.text = "「" + para2.name + "」をスロット" + (idx+1).ToString() + "にセットしました";
      
      _btnClose.SetActive(true);
      _btnEquip.SetActive(false);
      _btnCancel.SetActive(false);

      _equipWeapon[idx].cursor.gameObject.SetActive(true);
      foreach (_EquipWeapon slot in this._equipWeapon) 
      {
        slot.icon.SetTouchEnable(false);
      }
    }
    else
    {
      _confirmTxt.text    = "どのスロットにセットしますか？";

      _btnClose.SetActive(false);
      _btnEquip.SetActive(true);
      _btnCancel.SetActive(true);
    }
    
    // Hides every ability row and sets its default sprite for type j+1, so types the hero lacks
    // stay hidden.
    for(var j = 0; j < _heroAbility.Length; j++)
    {
      _heroAbility[j].icon.gameObject.SetActive(false);
      _heroAbility[j].icon.spriteName = GlobalUtil.GetAbilityTypeSpName((AbilityType)(j+1), true, true);
      _heroAbility[j].name.text = string.Empty;
    }
    
    heroCharaParameter herobase = DataManager.hero.get(info.ID);
    if(herobase != null)
    {
      abilityParameter ap = null;
      // 基本のスキル
      for(var i = 0; i < herobase.ability_id.Length; i++)
      {
        // The check compares the ability position with the row count. A hero's abilities beyond
        // that position are skipped even when their type has a row.
        if(_heroAbility.Length > i)
        {
          ap = DataManager.ability.GetAbility(herobase.ability_id[i]);
          if(ap != null)
          {
            switch (ap.ability_type)
            {
              case AbilityType.Attack:
              case AbilityType.Field:
              case AbilityType.Action:
              case AbilityType.Musou:
              	// A locked ability is still shown with its name but keeps the default sprite from
              	// the reset loop.
              	if(PartyAbilityExt.IsUnlocked(info.idx, info.ID, ap.ability_id)) // 売却や切換で変わる
              	{
                  _heroAbility[(int)ap.ability_type - 1].icon.spriteName = 
                      GlobalUtil.GetAbilityTypeSpName(ap, true, false);
                }
                _heroAbility[(int)ap.ability_type - 1].icon.gameObject.SetActive(true);
                _heroAbility[(int)ap.ability_type - 1].name.text = ap.name;
                break;
              case AbilityType.Always:
                break;
            }
          }
        }
      }

      // 追加スキル(最大能力開放)
      if(info.potentialLv != null)
      {
        // Potential abilities with a level above 0 are always shown and overwrite the row of their
        // type, including a base ability already placed there.
        for(var i = 0; i < info.potentialLv.Length; i++)
        {
          if(info.potentialLv[i] > 0)
          {
            ap = info.GetPotentialAbility(i); // 売却や切換で変わる
            if(ap != null)
            {
              switch (ap.ability_type)
              {
                case AbilityType.Attack:
                case AbilityType.Field:
                case AbilityType.Action:
                case AbilityType.Musou:
                  _heroAbility[(int)ap.ability_type - 1].icon.gameObject.SetActive(true);
                  _heroAbility[(int)ap.ability_type - 1].icon.spriteName =
                      GlobalUtil.GetAbilityTypeSpName(info.CanAwakening(), ap, true, false);
            
                  _heroAbility[(int)ap.ability_type - 1].name.text = ap.name;
                  break;
                default:
                  break;
              }
            }
          }
        }
      }
    }
  }

  /// <summary>
  /// Sets up one icon per slot from the hero's weapons and marks the main weapon slot. Every cursor
  /// is hidden until a slot is clicked.
  /// </summary>
  void SetSlotSelectInfo(CardInfo info)
  {
    if(info != null)
    {
      for (int i = 0; i < _equipWeapon.Length; i++)
      {
        int wid  = info.weapons[i].wid;
        bool isMainWeapon = (info.primary_widx == i) ? true : false;
        _equipWeapon[i].icon.Initialize(OnClickWeaponIcon, i, wid, isMainWeapon, true);
        _equipWeapon[i].cursor.gameObject.SetActive(false);
      }
    }
  }

  /// <summary>
  /// Shows only the cursor of the clicked slot and stores that slot for EventClickEquip.
  /// </summary>
  void OnClickWeaponIcon(WeaponIcon icon)
  {  
    Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");

    for(int i = 0; i < _equipWeapon.Length; i++)
    {
      _equipWeapon[i].cursor.gameObject.SetActive(i == icon.Slot);
    }
    _selectedSlot = icon.Slot;
  }
  
  /// <summary>
  /// Needs a chosen slot. Without one a dialog appears and its close callback releases _bEquip.
  /// With one, the confirmation panel is created on first use and given the weapon to equip, the
  /// hero's current weapon in that slot, and the slot.
  /// </summary>
  void EventClickEquip()
  {
    if (_bEquip)
    {
      return;
    }

    _bEquip = true;
    if(_selectedSlot == -1)
    {
      InfoWindow.Show(
        delegate(bool sel)
        {
          _bEquip = false;
        },
        PanelCommonDialog.TitleType.None,
        string.Empty, 
        "スロットを選択してください。",
        "閉じる");
        Sound.SE.PlaySE(PartyConstants.kSeCancel);
    }
    else
    {
      if(_panelEquipConfirm != null && _panelEquipConfirm.gameObject.activeSelf)
      {
        return;
      }
      if(_panelEquipConfirm == null)
      {
        var basef = NGUITools.AddChild(
          _nullEquipConfirm, LoadUtil.ResourcesLoad("2D_WC/Prefab/Party/Panel_EquipConfirm") as GameObject);
        _panelEquipConfirm = basef.GetComponent<PanelEquipConfirm>();
        _panelEquipConfirm.Initialize(this.gameObject);
      }
      _panelEquipConfirm.gameObject.SetActive(true);
      
      WeaponInfo haveParent  = DataManager.user.player.GetWeapon(_selectedWidx);
      CardInfo.WeaponData pwd = _selectedItem.GetCardInfo().GetWeapon(_selectedSlot);
 

      _panelEquipConfirm.EquipWeapon(haveParent, pwd, _selectedSlot);
      Sound.SE.PlaySE(PartyConstants.kSeFix);
    }
  }
  
  void EventClickCancel()
  {
    if (_objConfirm.activeSelf)
    {
      // The chosen slot is discarded, so reopening the window starts with no slot selected.
      _selectedSlot             = -1;
      _objConfirm.SetActive(false);
      _scView.enabled           = true;
      Sound.SE.PlaySE(PartyConstants.kSeCancel);
    }
  }

  /// <summary>
  /// Hands the finish to the owner first, then hides the slot window.
  /// </summary>
  void EventClickClose()
  {
    if(_initDesc != null && _initDesc._onClickEquipFinishCB != null)
    {
      _initDesc._onClickEquipFinishCB();
      _objConfirm.SetActive(false);
      Sound.SE.PlaySE(PartyConstants.kSeTouch);
    }
  }
  
  /// <summary>
  /// The request is stored in WeaponManager.reqParam before the owner callback runs, so the request
  /// it starts can read hero, weapon and slot from there.
  /// </summary>
  void RecvMsgWeaponChangeOk()
  {
    if(_bConfirm)
    {
        return;
    }
    if(_initDesc != null && _initDesc._reqEquipWeaponCB != null)
    {
      _bConfirm = true;
      WeaponManager.reqParam = new WeaponManager.RequestParam(_selectedItem.HeroIdx, _selectedWidx, _selectedSlot);
      _initDesc._reqEquipWeaponCB();
      Sound.SE.PlaySE(PartyConstants.kSeFix);
    }
  }
    
  /// <summary>
  /// Clears both guards so that equipping can start again from the slot window.
  /// </summary>
  void RecvMsgWeaponChangeCancel()
  {
    _bEquip   = false;
    _bConfirm = false;
    _panelEquipConfirm.gameObject.SetActive(false);
    Sound.SE.PlaySE(PartyConstants.kSeCancel);
  }
  
  /// <summary>
  /// Forwards the sort button press with this screen's list type.
  /// </summary>
  void EventClickSort()
  {
    if(_initDesc != null && _initDesc._onClickSortCB != null)
    {
      _initDesc._onClickSortCB(PartyManager.ListType.Weapon_Equip);
    }
  }  
 
  /// <summary>
  /// Searches only the pooled items, so a hero whose item is not currently drawn returns null.
  /// </summary>
  public CardListItem GetCardListItem(int id)
  {
    if (_revList != null)
    {
      return _revList.Find(p => p.HeroID == id);
    }
    
    return null;
  }
  
  /// <summary>
  /// Returns null when idx is past the last slot.
  /// </summary>
  public WeaponIcon GetEquipSlot(int idx)
  {
    if(_equipWeapon != null && _equipWeapon.Length > idx)
    {
      return _equipWeapon[idx].icon;
    }
    return null;
  }
  
  public GameObject GetEquipBtn()
  {
    return _btnEquip;
  }
  
  public GameObject GetEquipCloseBtn()
  {
    return _btnClose;
  }
  
  public GameObject GetEquipConfirmBtn()
  {
    if(_panelEquipConfirm != null)
    {
      return _panelEquipConfirm.GetConfirmOKBtn();
    }
    return null;
  }
  
  public bool IsOpenEquipWindow()
  {
    return _objConfirm.activeSelf;
  }
  
  /// <summary>
  /// True whenever the confirmation panel is hidden.
  /// </summary>
  public bool IsOpenEquipResultWindow()
  {
    return !_panelEquipConfirm.gameObject.activeSelf;
  }
  
  public bool IsOpenEquipConfirmWindow()
  {
    if(_panelEquipConfirm != null)
    {
      return _panelEquipConfirm.gameObject.activeSelf;
    }
    return false;
  }

  /// <summary>
  /// Slides the list in from x 1800 to 0 over 0.6 seconds after the given delay.
  /// </summary>
  void ListSlideIn(float delay)
  {
    if(_twPos != null)
    {  
      _twPos.enabled = true;
      _twPos.delay = delay;
      _twPos.duration = 0.6f;
      _twPos.from.x = 1800;
      _twPos.to.x = 0;
      
      _twPos.ResetToBeginning();
      _twPos.PlayForward();
    }
  }
  
  /// <summary>
  /// False when there is no tween; otherwise true once the slide-in has fully played.
  /// </summary>
  public bool IsEndFadeIn()
  {
    if(_twPos != null)
    {
      return _twPos.tweenFactor >= 1;
    }
    return false;
  }
  
  /// <summary>
  /// Filled by the owner and passed to Initialize; each callback is checked for null before it is
  /// called.
  /// </summary>
  public class InitDesc
  {
    public PartyManager         _partyManager;
    public Action<ArrowParameter> _setArrowParamCB;
    public Action<WeaponListItem> _onLongTouchWeaponCB;
    public Action<CardListItem> _onLongTouchRevenantCB;
    public Action<PartyManager.ListType> _onClickSortCB;          // 並び替え
    public Action _onClickWeaponCB;                               // 武器クリック
    public Action _onClickEquipFinishCB;                          // 装備終了
    public Action _reqChangeWeaponCB;                             // 武器選択
    public Action _reqEquipWeaponCB;                              // 確認OK
  }
}
