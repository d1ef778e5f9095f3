/*
 * Runs the options item panel as a state machine that UpdateOutside ticks. In and TopCategory show
 * a two-entry category list built from s_topCategoryInfoArr, and a pick moves to that entry's
 * state; Bringin instead jumps straight to IdleItem. IdleItem shows the item list, whose
 * explanation and use callbacks set flags that are read on the next tick. From there it branches
 * to dialogs, to another sequence, or to server requests that spend AP drinks, search tickets or
 * raid skips. Each dialog state and request shown here returns to IdleItem, and exiting dismisses
 * the list, passes through Out and stops in End, which IsEnd reports.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary >
/// オプション/アイテムパネル.
/// </summary >
public class PanelOptionItem : PanelOptionBase
{
    const string kResPath = "2D_WC/Prefab/Option/Item/PanelOptionItem";
    const string kHeaderFragment = "FRAGMENT";

    /// <summary>
    /// apMaxMessage1, 3 and 4 are shown when the confirm step finds AP, tickets or skips already at
    /// their cap. apMaxMessage2 is used when AP is full at send time, or when the server reports
    /// full stamina.
    /// </summary>
    const string apMaxMessage1 =  "APが一杯のため、\nアイテムは使用できません。\n\n";
    const string apMaxMessage2 = "アイテムを使用する前に\nAPが全て回復されました。\n\n";
    const string apMaxMessage3 =  "TICKETが上限に達しているため、\nアイテムは使用できません。\n\n";
    const string apMaxMessage4 =  "襲来スキップが上限に達しているため、\nアイテムは使用できません。\n\n";
    
    private struct TopCategoryInfo
    {
        public TopCategoryInfo(string sz, QuestType e, State st, string spriteName)
        {
            _contentName = sz;
            _questType = e;
            _state = st;
            _spriteName = spriteName;
        }

        public string _contentName;
        public QuestType _questType;
        public State _state;
        public string _spriteName;
    }
    /// <summary>
    /// Order matters: the category list is filled from this array in order, and the clicked index
    /// is looked up here, so entry 0 leads to IdleItem and entry 1 to IdleFragment.
    /// </summary>
    static readonly TopCategoryInfo[] s_topCategoryInfoArr = new TopCategoryInfo[]
    {
        new TopCategoryInfo("アイテム", QuestType.Main, State.IdleItem, "opt_gui_btn_00_19_00"),
        new TopCategoryInfo("フラグメント", QuestType.Chain, State.IdleFragment, "opt_gui_btn_00_20_00")
    };

    /// <summary>
    /// Loads the prefab, instantiates it as a child of goParent and returns its PanelOptionItem
    /// component.
    /// </summary>
    public static PanelOptionItem Create( GameObject goParent )
    {
        UnityEngine.Object resource = WidgetUtil.ResLoad(kResPath);
        GameObject go = NGUITools.AddChild(goParent, resource as GameObject);
        return go.GetComponent<PanelOptionItem>();
    }

    enum State
    {
        None,
        In,
        Out,
        TopCategory,
        IdleItem,
        Explanation,

        ConfirmUse,
        HttpUseItem,
        HttpRecoverTicket,
        HttpRecoverSkip,
        WebView4ECube,

        IdleFragment,
        End,
    }

    public bool IsEnd()
    {
        return _stateMachine.CurrentState == State.End;
    }
    public void Bringin()
    {
        cachedGameObject.SetActive(true);
        // Skips In and TopCategory and opens the item list directly.
        _stateMachine.SetNextStateImmediate(State.IdleItem);
    }
    public bool IsReady()
    {
        // Ready means the list has finished appearing and input is taken; once Exit raises
        // _subState to 2, this turns false.
        return _stateMachine.CurrentState == State.IdleItem && _subState == 1;
    }
    /// <summary>
    /// Returns true only when the back key led to Exit; in any other state or step it returns
    /// false.
    /// </summary>
    public bool CheckAndroidBackKey()
    {
        if (SequenceManager.IsAndroidBack() == false)
        {
            return false;
        }
        if (IsReady() == true)
        {
            Exit();
            return true;
        }
        return false;
    }

    OptionListRoot _itemRoot;
    OptionItemList _itemList;
    OptionListRoot _fragmentRoot;
    PanelWebDialog _webDialog;
    Animation _animCtrTopCategoryList;
    OptionScenarioTopCategoryList _topCategoryList;
    /// <summary>
    /// Step counter inside a state: 0 waits for the list to appear, 1 takes input, and 2 or more
    /// waits for dismissal. ResetFlg sets it back to 0.
    /// </summary>
    int _subState;
    bool _onClickSelect;
    int _selectedIdx;
    bool _onClickExplanation;
    bool _onClickUse;
    /// <summary>
    /// Set on the first entry to IdleItem and not cleared anywhere in this class, so later entries
    /// skip the setup.
    /// </summary>
    bool _isIdle;
    ItemDetailParam _selectedItemDetailParam;
    PanelCommonHeader _cmnHeader;
    OptionEffectBtnsFader _effectBtnsFader;

    StateMachine<State> _stateMachine;

    void Awake()
    {
        _itemRoot = WidgetUtil.FindChildByPath<OptionListRoot>( cachedTransform, "null_scrollviewItem" );
        _itemList = GetComponentInChildren<OptionItemList>();
        {
            var desc = new OptionItemList.InitDesc();
            desc._onClickExplanation = OnClickExplanation;
            desc._onClickUseCallback = OnClickUse;
            _itemList.Init( desc );
        }
        _effectBtnsFader = OptionCommonInterface.instance.GetEffectBtnsFader();
        // The states from Explanation to WebView4ECube register one handler each. Each shows a
        // dialog or sends a request, and the callback later moves the machine on.
        _stateMachine = new StateMachine< State >( State.None, ToString() );
        _stateMachine.Add( State.None      , null    );
        _stateMachine.Add( State.In        , ST_In_Enter, ST_In );
        _stateMachine.Add( State.Out       , ST_Out_Enter    , ST_Out );
        _stateMachine.Add( State.TopCategory, ST_TopCategory_Enter, ST_TopCategory);
        _stateMachine.Add( State.IdleItem, ST_IdleItem_Enter, ST_IdleItem );
        _stateMachine.Add( State.Explanation, ST_Explanation_Enter    );
        _stateMachine.Add(State.ConfirmUse, ST_ConfirmUse_Enter);
        _stateMachine.Add(State.HttpUseItem, ST_HttpUseItem_Enter);
        _stateMachine.Add(State.HttpRecoverTicket, ST_HttpRecoverTicket_Enter);
        _stateMachine.Add(State.HttpRecoverSkip, ST_HttpRecoverSkip_Enter);
        _stateMachine.Add(State.WebView4ECube, ST_WebView4ECube_Enter);
        _stateMachine.Add( State.IdleFragment, ST_IdleFragment_Enter, ST_IdleFragment );
        _stateMachine.Add( State.End, null    );
        var cmnIF = OptionCommonInterface.instance;
        _cmnHeader = cmnIF.GetHeader();
    }
    public void UpdateOutside()
    {
        _stateMachine.Update();
    }
    void ResetFlg()
    {
        _subState = 0;
        _selectedIdx = 0;
        _onClickSelect = false;
        _onClickExplanation = false;
        _onClickUse = false;
        ResetClickExit();
    }

    /// <summary>
    /// The state changes only when the dialog's callback fires, whatever bool it passes; until then
    /// the machine stays in the calling state.
    /// </summary>
    void ShowInfoWindow(string msg, State nextState)
    {
        InfoWindow.Show(
            (bool ret2) =>
    {
        _stateMachine.SetNextState(nextState);
    }, PanelCommonDialog.TitleType.None, null, msg, "OK", null, true, true, PanelCommonDialog.WindowType.Type04, 0, 0);
    }

    void ShowAlignWindow(string msg, List<AlignWindow.AlignParam> alignParam, State nextState)
    {
        AlignWindow.Show(
            (bool ret2) =>
    {
        _stateMachine.SetNextState(nextState);
    }, PanelCommonDialog.TitleType.None, null, msg, "OK", null, alignParam, true, true, PanelCommonDialog.WindowType.Type04, 0, 0, true);
    }

    #region In_Out

    void ST_In_Enter()
    {
        ResetFlg();
        // The buttons slide to half and the exit button shows while the category list plays its in
        // clip.
        _effectBtnsFader.PlayAnimAll(OptionEffectBtnsFader.BtnState.Half, OptionEffectBtnsFader.ExitState.One);
        // The category list is built once and kept; later entries only reactivate it and replay
        // the clip.
        if (_topCategoryList == null)
        {
            string topCategoryListPath = "2D_WC/Prefab/Option/Scenario/OptionScenarioCategoryList";
            _topCategoryList = WidgetUtil.Create<OptionScenarioTopCategoryList>(topCategoryListPath, cachedGameObject);
            _animCtrTopCategoryList = _topCategoryList.GetComponentInChildren<Animation>();
            {
                var desc = new OptionScenarioTopCategoryList.InitDesc();
                // A click only records the index, and ST_TopCategory acts on it on the next tick.
                desc._onClickElem = (int idx) =>
                {
                    _onClickSelect = true;
                    _selectedIdx = idx;
                };
                desc._onClickScreen = () =>
                {
                    OnClickBG();
                };
                _topCategoryList.Init(desc);
            }
            int num = s_topCategoryInfoArr.Length;
            OptionScenarioTopCategoryList.ElemInfo[] arr = new OptionScenarioTopCategoryList.ElemInfo[num];
            // Every entry is enabled; for example, entry 0 takes its label and sprite from
            // s_topCategoryInfoArr[0].
            for (int i = 0; i < num; ++i)
            {
                var pi = s_topCategoryInfoArr[i];
                var e = new OptionScenarioTopCategoryList.ElemInfo();
                e._spriteName = pi._spriteName;
                e._content = pi._contentName;
                e._enable = true;
                arr[i] = e;
            }
            _topCategoryList.SetTitle("何を表示する？");
            _topCategoryList.Refresh(arr);
        }
        _topCategoryList.cachedGameObject.SetActive(true);
        _animCtrTopCategoryList.Play("OptionScenarioCategoryList_IN");
    }
    void ST_In()
    {
        // Waits for both the category list clip and the fader clips before any choice is taken.
        if (_animCtrTopCategoryList.isPlaying == false && _effectBtnsFader.IsEndAnim() == true)
        {
            _stateMachine.SetNextStateImmediate(State.TopCategory);
        }
    }

    void ST_Out_Enter()
    {
        ResetFlg();
    }
    /// <summary>
    /// Out lasts one tick and passes straight to End.
    /// </summary>
    void ST_Out()
    {
        _stateMachine.SetNextStateImmediate( State.End );
    }
    void ST_TopCategory_Enter()
    {
        ResetFlg();
        _topCategoryList.cachedGameObject.SetActive(true);

        // Here the exit button fades out while the buttons stay at half.
        _effectBtnsFader.PlayAnimAll(OptionEffectBtnsFader.BtnState.Half, OptionEffectBtnsFader.ExitState.Zero);
    }
    void ST_TopCategory()
    {
        // Exit is checked before a selection, so when both arrive in one tick the panel leaves.
        if (IsClickExit() == true)
        {
            _stateMachine.SetNextStateImmediate(State.Out);
            return;
        }
        if (_onClickSelect == true)
        {
            _topCategoryList.cachedGameObject.SetActive(false);
            // The list is hidden before the jump; returning from the fragment view runs
            // ST_TopCategory_Enter, which shows it again.
            State st = s_topCategoryInfoArr[_selectedIdx]._state;
            _stateMachine.SetNextStateImmediate(st);
            return;
        }
    }
    #endregion

    #region Item
    void ST_IdleItem_Enter()
    {
        // Coming back from a dialog leaves the list up and skips setup. The dialog state's
        // ResetFlg has already set _subState to 0, so the handler passes through step 0 again and
        // moves to 1 once IsDoneBringin reports true.
        if (_isIdle == true)
        {
            return;
        }
        _isIdle = true;
        ResetFlg();
        _effectBtnsFader.FadeoutAll();
        _itemRoot.cachedGameObject.SetActive(true);
        _itemRoot.Bringin();
    }
    void ST_IdleItem()
    {
        if (_subState == 0)
        {
            if (_itemRoot.IsDoneBringin() == true)
            {
                _subState++;
            }
        }
        else if (_subState == 1)
        {
            if (IsClickExit() == true)
            {
                Exit();
                Sound.SE.PlaySE("SE_CANCEL");
                return;
            }
            if (_onClickExplanation == true)
            {
                _stateMachine.SetNextStateImmediate( State.Explanation );
                return;
            }
            if (_onClickUse == true)
            {
                // Branches on the detail's type: stone opens the breakdown dialog, potential_item
                // leaves for the Party sequence, and any other type goes to the confirm dialog.
                var treasureKind = _selectedItemDetailParam.GetItemDetail().type;
                switch (treasureKind)
                {
                    case TreasureKind.stone:
                        // Eキューブ
                        _stateMachine.SetNextStateImmediate(State.WebView4ECube);
                        break;
                    case TreasureKind.potential_item:
                        // The mode is set before ChangeSequence, and no state change happens here.
                        SeqParty._mode = SeqParty.Mode.Potential;
                        SequenceManager.ChangeSequence("Party");
                        break;
                    default:
                        _stateMachine.SetNextStateImmediate(State.ConfirmUse);
                        break;
                }
            }
        }
        else if ( _itemRoot.IsDoneDismiss() == true )
        {
            // Reached only when _subState is 2 or more, which Exit sets.
            _itemRoot.cachedGameObject.SetActive( false );
            _stateMachine.SetNextStateImmediate( State.Out );
            return;
        }
    }

    void ST_Explanation_Enter()
    {
        ResetFlg();
        string msg = _selectedItemDetailParam._itemComment;
        if (msg == null)
        {
            // A missing comment still opens a dialog with a fixed error text, so the flow still
            // returns to IdleItem.
            msg = "error 説明文が無い";
        }
        ShowInfoWindow(msg, State.IdleItem);            
    }
    
    void ST_ConfirmUse_Enter()
    {
        ResetFlg();

        // Item codes outside the three cases keep nextState as IdleItem, so confirming them
        // returns to the list without sending a request.
        State nextState = State.IdleItem;
        var itemCode = _selectedItemDetailParam.GetItemCode();

        string msg = null;
        string    msg2 = null;
        var userPlayer = DataManager.user.player;
        switch (itemCode)
        {
            case ItemCode.STAMINA_DRINK:
            case ItemCode.STAMINA_DRINK10:
                nextState = State.HttpUseItem;
                msg2 = string.Format("(現在のAP:{0}/{1})", userPlayer.staminaNow, userPlayer.staminaMax);
                // At or above the cap, the dialog only reports it and returns to IdleItem without
                // asking; for example, 120/120 AP stops here.
                if(userPlayer.staminaNow >= userPlayer.staminaMax)
                {
                    InfoWindow.Show(
                        (bool ret) =>
                    {
                        _stateMachine.SetNextState(State.IdleItem);
                    }, PanelCommonDialog.TitleType.None, null, apMaxMessage1 + msg2, "OK", null, true, true, PanelCommonDialog.WindowType.Type04, 0, 0);
                    return;
                }
                break;
            case ItemCode.SEARCH_TICKET:
                nextState = State.HttpRecoverTicket;
                msg2 = string.Format("(現在のTICKET:{0}/{1})", userPlayer.searchNow, userPlayer.searchMax);
                if (userPlayer.searchNow >= userPlayer.searchMax)
                {
                    InfoWindow.Show(
                        (bool ret) =>
                    {
                        _stateMachine.SetNextState(State.IdleItem);
                    }, PanelCommonDialog.TitleType.None, null, apMaxMessage3 + msg2, "OK", null, true, true, PanelCommonDialog.WindowType.Type04, 0, 0);
                    return;
                }
                break;
            case ItemCode.RAID_SKIP:
                nextState = State.HttpRecoverSkip;
                msg2 = string.Format("(現在の襲来スキップ:{0}/{1})", userPlayer.skipNow, userPlayer.skipMax);
                if (userPlayer.skipNow >= userPlayer.skipMax)
                {
                    InfoWindow.Show(
                        (bool ret) =>
                    {
                        _stateMachine.SetNextState(State.IdleItem);
                    }, PanelCommonDialog.TitleType.None, null, apMaxMessage4 + msg2, "OK", null, true, true, PanelCommonDialog.WindowType.Type04, 0, 0);
                    return;
                }
                break;
        }

        // msg2 stays null for other codes, and string.Format prints null as empty, leaving a blank
        // second line.
        msg = string.Format("{0}を使いますか？\n{1}", _selectedItemDetailParam._itemName, msg2);

        InfoWindow.Show(
            (bool ret) =>
    {
        // Yes goes to the request state chosen above, and No goes back to the list.
        if (ret == true)
        {
            _stateMachine.SetNextState(nextState);
        }
        else
        {
            _stateMachine.SetNextState(State.IdleItem);
        }
    }, PanelCommonDialog.TitleType.None, null, msg, "はい", "いいえ", true, true, PanelCommonDialog.WindowType.Type04, 0, 0);
    }

    void ST_HttpUseItem_Enter()
    {
        ResetFlg();
        var userPlayer = DataManager.user.player;
        // AP is checked again after the confirm dialog, and a full bar ends with apMaxMessage2
        // instead of a request.
        if (userPlayer.staminaNow >= userPlayer.staminaMax)
        {
            string msg = string.Format("(現在のAP:{0}/{1})", userPlayer.staminaNow, userPlayer.staminaMax);
            InfoWindow.Show(
                (bool ret) =>
            {
                _stateMachine.SetNextState(State.IdleItem);
            }, PanelCommonDialog.TitleType.None, null, apMaxMessage2 + msg, "OK", null, true, true, PanelCommonDialog.WindowType.Type04, 0, 0);
            return;
        }

        // UNDEFINED is sent when no item is selected.
        ItemCode itemID = ItemCode.UNDEFINED;
        if (_selectedItemDetailParam != null)
        {
            itemID = _selectedItemDetailParam.GetItemCode();
        }
        SendUseItem(itemID);
    }

    void SendUseItem(ItemCode itemID)
    {
        // APを回復するアイテムなので他のAPIをたたいても反映されるタイミングに注意
        SequenceManager.ShowProgressIcon(true);
        // エネルギー回復のドーピングアイテム使う
        DataManager.accessor.useItem((DP_RESULT res) =>
        {
            SequenceManager.ShowProgressIcon(false);
            // Unity compares a destroyed object equal to null, so the callback stops if the panel
            // was destroyed while waiting. The progress icon is hidden first either way.
            if (this == null)
                return;

            var userPlayer = DataManager.user.player;
            int recoverValue = 0;
            if (_selectedItemDetailParam != null)
            {
                // The amount shown is derived locally from the item code, while the current and
                // maximum AP are read after the response arrives.
                recoverValue = GetRecoverAP(_selectedItemDetailParam.GetItemCode());
            }

            // アイテム使用成功.
            string format = Message.Get(Message.GameInfo.QuestValidationRecoverAP);
            string msg = string.Format(format, recoverValue, userPlayer.staminaNow, userPlayer.staminaMax);
            if (res == DP_RESULT.OK)
            {
                _itemList.Refresh();
                ShowInfoWindow(msg, State.IdleItem);
            }
            else
            {
                // A full-stamina error puts apMaxMessage2 in front of the formatted text. Any
                // other error replaces it with a generic failure message, and both paths return to
                // IdleItem.
                if (res == DP_RESULT.ERR_USER_FULL_STAMINA)
                {
                    msg = apMaxMessage2+  msg;
                }else
                {
                    msg = Message.Get(Message.Error.OptionRecoverAPFailCmn);
                }
                ShowInfoWindow(msg, State.IdleItem);
	        }
        }, itemID, 1);
    }
    /// <summary>
    /// STAMINA_DRINK reports a full bar, for example 150 when staminaMax is 150. STAMINA_DRINK10
    /// reports 10, and any other code reports 0.
    /// </summary>
    int GetRecoverAP( ItemCode code )
    {
        if (code == ItemCode.STAMINA_DRINK)
        {
            return DataManager.user.player.staminaMax;
        }
        if (code == ItemCode.STAMINA_DRINK10)
        {
            return 10;
        }
        return 0;
    }

    void ST_HttpRecoverTicket_Enter()
    {
        ResetFlg();
        // Uses as many tickets as fit: the room left under the cap, limited by how many are owned.
        // For example, searchMax 5, searchNow 3 and 10 owned give min(2, 10) = 2.
        int restMax = DataManager.user.player.searchMax - DataManager.user.player.searchNow;
        int max = DataManager.user.player.GetOwnItem(ItemCode.SEARCH_TICKET);
        if(restMax < max)
        {
            max = restMax;
        }

        SendRecoverTicket(max);
    }

    void SendRecoverTicket(int useVal)
    {
        // ticketを使用するのでQUEST_INFO_LIST 探索にあるWITH_COST_SEARCH_NUM にも影響
        SequenceManager.ShowProgressIcon(true);
        // useVal is both the count sent with the request and the count shown in the result
        // message.
        DataManager.accessor.useItem((DP_RESULT res) =>
        {
            SequenceManager.ShowProgressIcon(false);
            if (this == null)
                return;

            var userPlayer = DataManager.user.player;
            string format = Message.Get(Message.GameInfo.RecoverTicket);
            string msg = string.Format(format, useVal, userPlayer.searchNow, userPlayer.searchMax);
            
            if (res == DP_RESULT.OK)
            {
                _itemList.Refresh();
                ShowInfoWindow(msg, State.IdleItem);
            }
            else
            {
                if (res == DP_RESULT.ERR_USER_FULL_TICKET)
                {
                    // A full-ticket error shows apMaxMessage3 alone, without the formatted counts.
                    msg = apMaxMessage3;
                }else
                {                
                    msg = Message.Get(Message.Error.OptionRecoverTicketFailCmn);
                }

                ShowInfoWindow(msg, State.IdleItem);
	        }
        }, ItemCode.SEARCH_TICKET, useVal);
    }

    void ST_HttpRecoverSkip_Enter()
    {
        ResetFlg();
        // Sized the same way as tickets; for example, skipMax 3, skipNow 0 and 1 owned give min(3,
        // 1) = 1.
        int restMax = DataManager.user.player.skipMax - DataManager.user.player.skipNow;
        int max = DataManager.user.player.GetOwnItem(ItemCode.RAID_SKIP);
        if (restMax < max)
        {
            max = restMax;
        }

        SendRecoverSkip(max);
    }

    void SendRecoverSkip(int useVal)
    {
        SequenceManager.ShowProgressIcon(true);
        DataManager.accessor.useItem((DP_RESULT res) =>
        {
            SequenceManager.ShowProgressIcon(false);
            if (this == null)
                return;

            var userPlayer = DataManager.user.player;
            string format = Message.Get(Message.GameInfo.RecoverSkip);
            string msg = string.Format(format, useVal, userPlayer.skipNow,  userPlayer.skipMax);

            if (res == DP_RESULT.OK)
            {
                _itemList.Refresh();
                ShowInfoWindow(msg, State.IdleItem);
            }
            else
            {
                if (res == DP_RESULT.ERR_USER_FULL_SKIP_PT)
                {
                    msg = apMaxMessage4;
                }else
                {                
                    msg = Message.Get(Message.Error.OptionRecoverSkipFailCmn);
                }

                ShowInfoWindow(msg, State.IdleItem);
	        }
        }, ItemCode.RAID_SKIP, useVal);
    }

    void ST_WebView4ECube_Enter()
    {
        ResetFlg();

        string explanation = "所持しているEキューブの内訳です。\nEキューブは無償分から先に消費されます。";

        var userPlayer = DataManager.user.player;
        List<AlignWindow.AlignParam> alignParam = new List<AlignWindow.AlignParam>();
        // N0 adds group separators and drops decimals, so 12345 becomes 12,345 under an English
        // culture.
        alignParam.Add(new AlignWindow.AlignParam("有償分", userPlayer.ECubePay.ToString("N0"), "個"));
        alignParam.Add(new AlignWindow.AlignParam("無償分", userPlayer.ECubeGiven.ToString("N0"), "個"));

        ShowAlignWindow(explanation, alignParam, State.IdleItem);
    }
    #endregion

    #region Fragment
    void ST_IdleFragment_Enter()
    {
        ResetFlg();
        // The buttons hide fully and the exit button shows, the reverse of TopCategory.
        _effectBtnsFader.PlayAnimAll(OptionEffectBtnsFader.BtnState.Zero, OptionEffectBtnsFader.ExitState.One);
        _cmnHeader.SetTitle(kHeaderFragment);
        _fragmentRoot.cachedGameObject.SetActive(true);
        _fragmentRoot.Bringin();
    }
    void ST_IdleFragment()
    {
        if (_subState == 0)
        {
            if (_fragmentRoot.IsDoneBringin() == true)
            {
                _subState++;
            }
        }
        else if (_subState == 1)
        {
            // Exit here dismisses only the fragment list, and the panel then returns to
            // TopCategory rather than Out.
            if (IsClickExit() == true)
            {
                _fragmentRoot.Dismiss();
                _subState++;
                return;
            }
        }
        else if ( _fragmentRoot.IsDoneDismiss() == true )
        {
            // Reached once _subState is 2 or more, after the dismissal started above has finished.
            _fragmentRoot.cachedGameObject.SetActive( false );
            _stateMachine.SetNextStateImmediate( State.TopCategory );
            return;
        }
    }
    #endregion

    /// <summary>
    /// Both handlers store the clicked item and raise a flag, and ST_IdleItem reads the flags only
    /// in step 1.
    /// </summary>
    void OnClickExplanation(ItemDetailParam param)
    {
        _onClickExplanation = true;
        _selectedItemDetailParam = param;
    }
    void OnClickUse(ItemDetailParam param)
    {
        _onClickUse = true;
        _selectedItemDetailParam = param;
    }

    void Exit()
    {
        // Starts the list's dismissal, fades the buttons back in and moves _subState from 1 to 2.
        // ST_IdleItem then waits for IsDoneDismiss and moves to Out.
        _itemRoot.Dismiss();
        _effectBtnsFader.FadeinAll();

        _subState++;
    }
}
