/*
 * Pops up the details of one difficulty: the boss's start and maximum level and the clear bonus
 * list. The caller must call SetData before Start, because SetUp reads _info without a check.
 * Bringin and Dismiss play the scale tween forward and back. After the close button is clicked,
 * Update calls the close-finished callback on each frame in which the dismiss tween is at 0.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PanelGreatBattleDetail : BaseObject {

    public const string kResPath = "2D_WC/Prefab/Map/GreatBattle/Panel_Gbt_Quest_SelectInfo";

    [SerializeField]
    MapQuestBonusCondition _bonusCondition;

    [SerializeField]
    UITweener _twFade;

    [SerializeField]
    UILabel _initialBattleLevel;

    [SerializeField]
    UILabel _maxBattleLevel;

    [SerializeField]
    UILabel[] _labelBonusTitles;

    [SerializeField]
    UILabel[] _labelBonusValues;

    GreatBattleBriefing.Info _info;

    System.Action _onClickClose;
    System.Action _onCloseFinished;
    bool _isClickedClose = false;

    public void Init(System.Action onClickClose, System.Action onCloseFinished) {
        _onClickClose = onClickClose;
        _onCloseFinished = onCloseFinished;
    }

    /// <summary>
    /// All bonus labels start blank, so label slots with no bonus data stay empty.
    /// </summary>
    void Awake() {
        for (int i = 0; i < _labelBonusTitles.Length; i++) {
            _labelBonusTitles[i].text = string.Empty;
        }
        for (int i = 0; i < _labelBonusValues.Length; i++) {
            _labelBonusValues[i].text = string.Empty;
        }
    }

    void Start() {
        SetUp();
    }

    void SetUp() {
        _initialBattleLevel.text = "LV" + _info.battleLevelStart;
        _maxBattleLevel.text = "LV" + _info.battleLevelMax;
        SetupBonusBattleLevelList();
    }

    /// <summary>
    /// Collects distinct item names from the rewards, skipping money and gacha coins. Names are
    /// compared before the item codes are checked.
    /// </summary>
    void SetRewardList() {
        List<string> dn = new List<string>();
        for (int i = 0, length = _info.rewards.Count; i < length; ++i) {
            var reward = _info.rewards[i];
            string name = ItemDetailParam.GetItemName(reward.detail);
            if (dn.Contains(name)) {
                continue;
            }

            var param = new ItemDetailParam();
            param.Refresh(reward.detail);

            if (param.GetItemCode() == ItemCode.MONEY) {
                continue;
            }
            if (param.GetItemCode() == ItemCode.GACHA_COIN) {
                continue;
            }

            dn.Add(name);
        }
    }

    void SetupBonusBattleLevelList() {
        // Needs at least four labels in each array. Row 0 holds the base level added on clear, and
        // rows from 1 up hold the bonuses. Example: two bonuses fill rows 1 and 2, and row 3 stays
        // blank. Bonuses beyond the label count are dropped.
        if (_labelBonusTitles.Length < 4 || _labelBonusValues.Length < 4) {
            return;
        }

        if (_info == null) {
            return;
        }

        _labelBonusTitles[0].text = "クリア時増加決戦LV";
        _labelBonusValues[0].text = "+   " + _info.clearBaseBattleLevel;

        for (int i = 0; i < _info.bonusBattleLevels.Count; i++) {
            var o = _info.bonusBattleLevels[i];
            int index = i + 1;
            if (index < _labelBonusTitles.Length) {
                _labelBonusTitles[index].text = o.title;
            }
            if (index < _labelBonusValues.Length) {
                _labelBonusValues[index].text = "+   " + o.value.ToString();
            }
        }
    }

    public void SetData(GreatBattleBriefing.Info info) {
        _info = info;
    }

    /// <summary>
    /// Returns true when any id is nonzero, and false for null or all-zero arrays.
    /// </summary>
    bool ExistsRecommendAbility(int[] abiIDArr) {
        if (abiIDArr == null) {
            return false;
        }

        foreach (int id in abiIDArr) {
            if (id != 0) {
                return true;
            }
        }

        return false;
    }

    public void Bringin() {
        if (_twFade != null) {
            _twFade.PlayForward();
        }
    }

    /// <summary>
    /// Without a tween, the panel counts as fully shown immediately. IsDoneDismiss does the same
    /// for closing.
    /// </summary>
    public bool IsDoneBringin() {
        if (_twFade != null) {
            return _twFade.tweenFactor >= 1;
        }
        return true;
    }

    public void Dismiss() {
        if (_twFade != null) {
            _twFade.PlayReverse();
        }
    }

    public bool IsDoneDismiss() {
        if (_twFade != null) {
            return _twFade.tweenFactor <= 0;
        }
        return true;
    }

    /// <summary>
    /// This only sets the flag. Update waits until IsDoneDismiss holds before it fires the
    /// close-finished callback.
    /// </summary>
    void OnClickClose() {
        if (_onClickClose != null) {
            _onClickClose();
        }

        _isClickedClose = true;

        Sound.SE.PlaySE("SE_CANCEL");
    }

    void Update() {
        if (_isClickedClose && IsDoneDismiss()) {
            if (_onCloseFinished != null) {
                _onCloseFinished();
            }
        }
    }

    /// <summary>
    /// Wires the close sprite's click and the window tween by child path, and finds the bonus
    /// condition widget among the children.
    /// </summary>
    void Reset() {
        _bonusCondition = WidgetUtil.GetComponentInChildrenWarn<MapQuestBonusCondition>(this);

        GameObject goClose = WidgetUtil.FindChildByPath<Transform>(cachedTransform, "PanelWindow/Window/null_BACK/Sprite").gameObject;
        RegisterEventTrigger.ClearAndSetClick(goClose, new EventDelegate(OnClickClose));

        GameObject goReviveBtn = WidgetUtil.FindChildByPath<Transform>(cachedTransform, "PanelWindow/Window/null_category_02/null_Revenant/btn").gameObject;
        _twFade = WidgetUtil.FindChildByPath<TweenScale>(cachedTransform, "PanelWindow/Window");
    }
}
