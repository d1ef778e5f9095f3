/*
 * Premium lottery button that only switches availability: once buy_cnt reaches the buy limit,
 * Refresh shows the disable overlay, turns off the button colour component and stops the alpha
 * tween. Reset looks up those three references by child path.
 */
using UnityEngine;

/// <summary>
/// プレミアムボタン
/// </summary>
public class LotteryBtnPremium : _BaseLotteryBtn {
    [SerializeField]
    GameObject _goNullDisable;
    [SerializeField]
    NGUIButtonColorRecursive _btnCol;
    [SerializeField]
    TweenAlpha _twAlpha;


    public override void Refresh(GachaButtonInfo btnInfo)
    {
        // 上限押数いっぱいだったら無効
        var buyLimit = btnInfo.buy_limit;
        bool bDisable = btnInfo.buy_cnt >= buyLimit.limit_cnt;
        WidgetUtil.SafeSetActive(_goNullDisable, bDisable);
        if (_btnCol != null) {
            _btnCol.isEnabled = !bDisable;
        }
        if (_twAlpha != null) {
            // TweenAlpha切る
            _twAlpha.enabled = !bDisable;
        }
    }

    void Reset()
    {
        _goNullDisable = WidgetUtil.FindChildGameObject(cachedGameObject, "Reset_label");
        _btnCol = WidgetUtil.GetComponentWarn<NGUIButtonColorRecursive>(this);
        _twAlpha = WidgetUtil.FindChildByPath<TweenAlpha>(cachedTransform, "Sprite_eff");
    }
}
