/*
 * Pack-choosing screen for an era gacha. Refresh stores the current SR and rare pack indices,
 * records which master-list entries have rarity 4 or 3, and shows the current packs in both the
 * "before" and "after" scroll views. Shuffle picks a random index from each recorded list and
 * redraws only the "after" view. The button handlers only play a sound and set flags, and the
 * caller polls IsClickedYes/IsClickedNo and reads GetNewSRIdx/GetNewRareIdx to get the chosen
 * packs.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// パックを選択するための画面
/// </summary>
public class LotteryChoosePack : BaseObject {
    public const string kResPath = "2D_WC/Prefab/Lottery/LotteryChoosePack";

    [SerializeField]
    LotteryPackScrollView _packScrollViewBefore;
    [SerializeField]
    LotteryPackScrollView _packScrollViewAfter;
    [SerializeField]
    UILabel _labelGachaName;


    private int _gachaID;
    private bool _onClickYes;
    private bool _onClickNo;

    /// <summary>
    /// These start as the indices passed to Refresh and change only through Shuffle, so they return
    /// the current packs if the player never shuffles.
    /// </summary>
    private int _newSRIdx;
    private int _newRareIdx;
    /// <summary>
    /// Positions in the master gacha list, rebuilt on every Refresh: rarity 4 entries go to the SR
    /// list and rarity 3 entries to the rare list.
    /// </summary>
    private List<int> _srIdxList = new List<int>();
    private List<int> _rareIdxList = new List<int>();

    /// <summary>
    /// はい押した？
    /// </summary>
    public bool IsClickedYes()
    {
        return _onClickYes;
    }

    /// <summary>
    /// いいえ押した？
    /// </summary>
    public bool IsClickedNo()
    {
        return _onClickNo;
    }

    /// <summary>
    /// 新しく出たインデックス取得
    /// </summary>
    public int GetNewSRIdx()
    {
        return _newSRIdx;
    }

    /// <summary>
    /// 新しく出たインデックス取得
    /// </summary>
    public int GetNewRareIdx()
    {
        return _newRareIdx;
    }


    public void Refresh(int gachaID, int curSRIdx, int curRIdx, string gachaName)
    {
        _gachaID = gachaID;
        _newSRIdx = curSRIdx;
        _newRareIdx = curRIdx;

        _srIdxList.Clear();
        _rareIdxList.Clear();

        // The indices are positions in gachaInfo.list; e.g. rarities [3,4,4] give SR indices {1,2}
        // and rare {0}. Other rarities are ignored.
        MstGachaInfo gachaInfo = DataManager.gachainfo.FindMstGachaInfo(gachaID, GachaInfo.LotteryType.Era);
        var lists = gachaInfo.list;
        for (int i = 0; i < lists.Length; i++) {
            var cardInfo = lists[i];
            if (cardInfo.rarity == 4) {
                _srIdxList.Add(i);
            }
            else if (cardInfo.rarity == 3) {
                _rareIdxList.Add(i);
            }
        }

        // Both views start out identical, because _newSRIdx and _newRareIdx were just set to the
        // current indices.
        RefreshScrollView(_packScrollViewBefore, gachaID, curSRIdx, curRIdx);
        RefreshScrollView(_packScrollViewAfter, gachaID, _newSRIdx, _newRareIdx);

        WidgetUtil.SafeSetLabel(_labelGachaName, gachaName);
    }

    private void RefreshScrollView(LotteryPackScrollView packScrollView, int gachaID, int SRIdx, int RareIdx)
    {
        // Builds one character list for the SR pack and one for the rare pack by passing each
        // non-null card id to DataManager.hero.get, then hands both lists to the scroll view.
        daGachaInfo gachaInfo = DataManager.gachainfo;
        if (gachaInfo == null) {
            return;
        }
        daHero hero = DataManager.hero;
        List<heroCharaParameter> SRCharaList = new List<heroCharaParameter>();
        var SRCardList = gachaInfo.FindCardListForBoxByByIdx(gachaID, GachaInfo.LotteryType.Era, SRIdx);
        var SRCardAry = SRCardList.card_ary;
        foreach (var card in SRCardAry) {
            if (card == null) continue;
            var charaParam = hero.get(card.id);
            SRCharaList.Add(charaParam);
        }
        List<heroCharaParameter> RCharaList = new List<heroCharaParameter>();
        var RCardList = gachaInfo.FindCardListForBoxByByIdx(gachaID, GachaInfo.LotteryType.Era, RareIdx);
        var RCardAry = RCardList.card_ary;
        foreach (var card in RCardAry) {
            if (card == null) continue;
            var charaParam = hero.get(card.id);
            RCharaList.Add(charaParam);
        }
        packScrollView.Refresh(SRCharaList, RCharaList);
    }

    public void Shuffle()
    {
        // The int overload of Random.Range excludes its upper bound, so every recorded index can
        // be chosen, including the current one.
        int shuffleIdx = Random.Range(0, _srIdxList.Count);
        _newSRIdx = _srIdxList[shuffleIdx];

        shuffleIdx = Random.Range(0, _rareIdxList.Count);
        _newRareIdx = _rareIdxList[shuffleIdx];

        RefreshScrollView(_packScrollViewAfter, _gachaID, _newSRIdx, _newRareIdx);
    }

    void OnClickYes()
    {
        Sound.SE.PlaySE("SE_FIX", null);
        _onClickYes = true;
    }

    void OnClickNo()
    {
        Sound.SE.PlaySE("SE_CANCEL", null);
        _onClickNo = true;
    }

    void OnClickShuffle()
    {
        Sound.SE.PlaySE("SE_HANYOU_TOUCH_04", null);
        Shuffle();
    }

    void Reset()
    {
        _packScrollViewBefore = WidgetUtil.FindChildByPath<LotteryPackScrollView>(cachedTransform, "Panel_ScrollViewBefore");
        _packScrollViewAfter = WidgetUtil.FindChildByPath<LotteryPackScrollView>(cachedTransform, "Panel_ScrollViewAfter");
        _labelGachaName = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "PostWindow01/Label_GachaName");

        // ClearAndSetClick replaces any existing click handlers on each button, so every button
        // keeps exactly one handler from this class.
        GameObject goBtn = WidgetUtil.FindChildGameObject(cachedGameObject, "Button_OK");
        RegisterEventTrigger.ClearAndSetClick(goBtn, new EventDelegate(this.OnClickYes));
        goBtn = WidgetUtil.FindChildGameObject(cachedGameObject, "Button_Cancel");
        RegisterEventTrigger.ClearAndSetClick(goBtn, new EventDelegate(this.OnClickNo));
        goBtn = WidgetUtil.FindChildGameObject(cachedGameObject, "Button_Shuffle");
        RegisterEventTrigger.ClearAndSetClick(goBtn, new EventDelegate(this.OnClickShuffle));
    }
}
