/*
 * Refreshes a stone-paid lottery button from a GachaButtonInfo by writing the original and
 * discounted prices, building a purchase-limit caption and disabling the button once the bought
 * count reaches the limit. Reset binds the serialized references by child path when the component
 * is reset in the editor, so Refresh depends on those paths matching the prefab.
 */
using UnityEngine;

/// <summary>
/// 課金石を消費して引くタイプのボタン
/// </summary>
public class LotteryBtnPayStone : _BaseLotteryBtn {
    [SerializeField]
    UILabel _labelOrgPrice;
    [SerializeField]
    UILabel _labelDiscountPrice;
    [SerializeField]
    UILabel _labelLimit;
    [SerializeField]
    GameObject _goNullDisable;
    [SerializeField]
    NGUIButtonColorRecursive _btnCol;

    public override void Refresh(GachaButtonInfo btnInfo)
    {
        if (btnInfo == null) {
            return;
        }

        WidgetUtil.SafeSetLabel(_labelOrgPrice, GetPriceStr(btnInfo.orgPrice));
        WidgetUtil.SafeSetLabel(_labelDiscountPrice, GetPriceStr(btnInfo.price));

        // 購入制限文字
        var buyLimit = btnInfo.buy_limit;
        string limitStr = string.Empty;
        // The prefix depends only on the reset period; e.g. Daily with limit_cnt 3 gives
        // "1日3回限定！", while a reset type other than Daily or Monthly leaves it empty and gives
        // "3回限定！".
        if (buyLimit.limit_reset == GachaButtonInfo.BuyLimitType.Daily) {
            limitStr = "1日";
        }
        else if (buyLimit.limit_reset == GachaButtonInfo.BuyLimitType.Monthly) {
            limitStr = "1月";
        }
        limitStr = limitStr + buyLimit.limit_cnt + "回限定！";
        WidgetUtil.SafeSetLabel(_labelLimit, limitStr);

        // 上限押数いっぱいだったら無効
        bool bDisable = btnInfo.buy_cnt >= buyLimit.limit_cnt;
        WidgetUtil.SafeSetActive(_goNullDisable, bDisable);
        if (_btnCol != null) {
            _btnCol.isEnabled = !bDisable;
        }
    }

    private string GetPriceStr(int price)
    {
        // Bold number followed by a unit suffix, e.g. 300 gives "[b]300[/b]個"; the [b] tags are
        // label markup.
        return string.Format("[b]{0}[/b]{1}", price, "個");
    }

    void Reset()
    {
        _labelOrgPrice = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "gacha_pts/Label_A");
        _labelDiscountPrice = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "gacha_pts/Label_B");
        _labelLimit = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "Panel/Label_gentei");
        _goNullDisable = WidgetUtil.FindChildGameObject(cachedGameObject, "Reset_label");
        _btnCol = WidgetUtil.GetComponentWarn<NGUIButtonColorRecursive>(this);
    }

}
