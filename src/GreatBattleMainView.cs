/*
 * Main screen controller that holds the serialized sub-views and forwards show, hide, enable and
 * effect calls to them. The sub-views cover encounters, dice and item buttons, party status,
 * level, difficulty, map hints, retirement, party switching and the token. SetBoard and SetPlayer
 * have to run before Initialize, which passes those objects on to the sub-views. It also tracks
 * modal objects parented under either the modal node or the token's parent, so they can be
 * destroyed together or have their event views closed. It plays a treasure box too, waiting for
 * its animation before calling back.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using GreatBattle;

public class GreatBattleMainView : BaseObject
{
    [SerializeField]
    GameObject _modalNode; // GreatBattleEncounterView以外のモーダルを追加するノード

    [SerializeField]
    GameObject _battleEncount;
    [SerializeField]
    GameObject _diceButton;
    [SerializeField]
    GameObject _partyStatus;
    [SerializeField]
    GameObject _battleLevel;
    [SerializeField]
    GameObject _rank;
    [SerializeField]
    GameObject _mapHints;
    [SerializeField]
    GameObject _retireButton;
    [SerializeField]
    GreatBattleTokenView _token;
    [SerializeField]
    Animation _animation;
    [SerializeField]
    GreatBattlePartySwitchButtonView _switchButton;
    [SerializeField]
    GameObject _itemButton;

    Board _board;

    Player _player;

    /// <summary>
    /// Objects added through AddModalView or AddModalViewTop. Entries destroyed elsewhere become
    /// Unity-null and are skipped later.
    /// </summary>
    List<GameObject> _modalViews = new List<GameObject>();

    void Update()
    {
    }

    /// <summary>
    /// Needs _board set, since _board.hints is read here; if only SetPlayer has been called, this
    /// throws.
    /// </summary>
    public void Initialize ()
    {
        this._battleEncount.GetComponent<GreatBattleEncountView>().Initialize(this._player);
        this._diceButton.GetComponent<GreatBattleDiceButtonView>().Initialize(this._player);
        this._partyStatus.GetComponent<GreatBattlePartyStatusView>().Initialize(this._player);
        this._battleLevel.GetComponent<GreatBattleLevelView>().Initialize(this._player);
        this._rank.GetComponent<GreatBattleDifficultyView>().Initialize(this._board);
        this._mapHints.GetComponent<GreatBattleMapHintsView>().Initialize(this._board.hints, this._player);
        this._retireButton.GetComponent<GreatBattleRetireButtonView>().Initialize(this._player);
        this._switchButton.GetComponent<GreatBattlePartySwitchButtonView>().Initialize(this._player);
        this._itemButton.GetComponent<GreatBattleItemButtonView>().Initialize(this._player);

        this._token.Initialize(this._player, true);
    }

    
    public void SetBoard (Board board)
    {
        this._board = board;
    }


    public void SetPlayer (Player player)
    {
        this._player = player;
    }
    
    /// <summary>
    /// Hiding works by playing a clip on the screen's Animation, not by deactivating objects;
    /// ShowUI plays the entry clip.
    /// </summary>
    public void HideUI()
    {
        this._animation.Play("gbt_greatbattle_main_loop_01");
    }

    public void ShowUI()
    {
        this._animation.Play("gbt_greatbattle_main_in");
    }

    /// <summary>
    /// Passed to the map hints view as its callback when hints are enabled, so this clip plays once
    /// that view invokes it.
    /// </summary>
    void PopShimatora()
    {
        this._animation.Play("gbt_greatbattle_main_loop");
    }

    public void ShowDiceButton()
    {
        this._diceButton.GetComponent<GreatBattleDiceButtonView>().Show();
        this._itemButton.GetComponent<GreatBattleItemButtonView>().Show();
        // Zero wait and no callback, so PopShimatora does not play on this path.
        this._mapHints.GetComponent<GreatBattleMapHintsView>().Show(0.0f, null);
    }

    public void HideDiceButton()
    {
        this._diceButton.GetComponent<GreatBattleDiceButtonView>().Hide();
        this._itemButton.GetComponent<GreatBattleItemButtonView>().Hide();
        this._mapHints.GetComponent<GreatBattleMapHintsView>().Hide();
    }

    public bool IsDiceButtonEnable()
    {
        return _diceButton.GetComponent<GreatBattleDiceButtonView>().Enabled;
    }

    public void SetDiceButtonEnable(bool enable)
    {
        _diceButton.GetComponent<GreatBattleDiceButtonView>().SetEnable(enable);
    }
    public void SetItemButtonEnable(bool enable)
    {
        _itemButton.GetComponent<GreatBattleItemButtonView>().SetEnable(enable);
    }

    public void SetMapHintsEnable(bool enable, float waitTime)
    {
        if (enable)
        {
            this._mapHints.GetComponent<GreatBattleMapHintsView>().Show(waitTime, PopShimatora);
        }
        else
        {
            this._mapHints.GetComponent<GreatBattleMapHintsView>().Hide();
        }
    }

    public void DiceGetEffect()
    {
        this._diceButton.GetComponent<GreatBattleDiceButtonView>().DiceGetEffect();
    }

    public void ItemGetEffect()
    {
        this._itemButton.GetComponent<GreatBattleItemButtonView>().ItemGetEffect();
    }

    public void ShowBattleEncountView()
    {
        this._battleEncount.GetComponent<GreatBattleEncountView>().Show();
    }

    public void RegisterBattleStartCallback(Action callback)
    {
        this._battleEncount.GetComponent<GreatBattleEncountView>().RegisterBattleStartCallback(callback);
    }

    public void UpdateBattleEncountInfo(Enemy enemy)
    {
        this._battleEncount.GetComponent<GreatBattleEncountView>().UpdateBattleEncountInfo(enemy);
    }

    public void HideBattleEncountView()
    {
        this._battleEncount.GetComponent<GreatBattleEncountView>().Hide();
    }

    public void TearDown()
    {
        this._diceButton.GetComponent<GreatBattleDiceButtonView>().TearDown();
    }

    public void AddModalView(GameObject modalView)
    {
        // Both add methods copy the target's layer onto the modal root only; its children keep
        // their own layers.
        modalView.transform.parent = this._modalNode.transform;
        modalView.layer = this._modalNode.layer;
        _modalViews.Add(modalView);
    }

    public void AddModalViewTop(GameObject modalView)
    {
        // Placed beside the token under the token's parent instead of under the modal node.
        modalView.transform.parent = this._token.cachedTransform.parent;
        modalView.layer = this._token.cachedGameObject.layer;
        _modalViews.Add(modalView);
    }

    public void RemoveModalViews()
    {
        foreach (var modalView in this._modalViews)
        {
            if (modalView != null) GameObject.Destroy(modalView);
        }
        this._modalViews.Clear();
    }

    /// <summary>
    /// Event views are closed through their own Close and dropped from tracking, while other modals
    /// stay listed, and null entries are dropped as well. For example, a list holding one event
    /// view, one other modal and one destroyed object ends up holding only the other modal.
    /// </summary>
    public void CloseRandomEventViews()
    {
        var disposable = new List<GameObject>();
        foreach (var modalView in this._modalViews)
        {
            if (modalView == null) continue;
            var view = modalView.GetComponentInChildren<GreatBattleShowEventView>();
            if (view != null)
            {
                view.Close();
            }
            else
            {
                disposable.Add(modalView);
            }
        }
        this._modalViews = disposable;
    }

    public void Treasure(ItemDetail reward, Action callback)
    {
        // Created under this object with depth 100; the three true flags are passed unchanged to
        // Initialize.
        var treasurebox = ItemTreasureBox.Create(this.gameObject);
        treasurebox.SetDepth(100);
        treasurebox.Initialize(reward, true, true, true);
        // The coroutine runs on this component, so deactivating or destroying this object stops it
        // before the callback or cleanup run.
        StartCoroutine(TreasureImpl(treasurebox, callback));
    }

    private IEnumerator TreasureImpl(ItemTreasureBox treasurebox, Action callback)
    {
        // Polls once per frame until the box reports that its animation has ended.
        while (!treasurebox.IsAnimationEnd())
        {
            yield return null;
        }
        // The callback runs before the box is destroyed.
        if (callback != null) callback();
        WcUtil.SafeDestroyGameObject(ref treasurebox);
    }

    public Vector3 GetTokenPosition()
    {
        return this._token.cachedTransform.position;
    }

    public Vector3 GetItemPosition()
    {
        return this._itemButton.transform.position;
    }

    public Vector3 GetDicePosition()
    {
        return this._diceButton.transform.position;
    }

    public void ChangeTokenReward(Action callback)
    {
        this._token.ChangeReward(true, callback);
    }
}
