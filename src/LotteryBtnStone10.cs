/*
 * Stone 10-draw button whose Refresh writes the bold price with its unit suffix and shows the
 * first-draw SSR balloon when IsFirstSSRDetermination is true, with Reset binding both references
 * by child path.
 */
using UnityEngine;

/// <summary>
/// 課金石10連
/// </summary>
public class LotteryBtnStone10 : _BaseLotteryBtn {
    [SerializeField]
    UILabel _labelPrice;
    [SerializeField]
    GameObject _goFirstSSR;

    public override void Refresh(GachaButtonInfo btnInfo)
    {
        if (btnInfo == null) {
            return;
        }
        // 書いてある値段
        string priceStr = string.Format("[b]{0}[/b]{1}", btnInfo.price, "個");
        WidgetUtil.SafeSetLabel(_labelPrice, priceStr);

        // 1回目の確定SSR
        WidgetUtil.SafeSetActive(_goFirstSSR, btnInfo.IsFirstSSRDetermination());
    }

    void Reset()
    {
        _labelPrice = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "gacha_cube/Label");
        _goFirstSSR = WidgetUtil.FindChildGameObject(cachedGameObject, "Panel_balloon_first_SSR");
    }
}
