/*
 * Lottery button that can be paid with a gacha ticket or with stones. Refresh chooses the ticket
 * display only when the type is stone_ticket and at least one ticket is owned, then shows the
 * matching icon and price text. LotteryCommonDialog.DoUseECube applies the same ticket test when
 * choosing its confirm dialog.
 */
using UnityEngine;

/// <summary>
/// 課金石かチケットで引くボタン
/// </summary>
public class LotteryBtnStoneTicket : _BaseLotteryBtn {
    [SerializeField]
    UILabel _labelPrice;
    [SerializeField]
    GameObject _goNullTicket;
    [SerializeField]
    GameObject _goNullECube;
    [SerializeField]
    GameObject _goFirstSSR;

    /// <summary>
    /// チケットが1枚以上あったらチケット1枚で引くボタン、それ以外は課金石ボタン
    /// </summary>
    public override void Refresh(GachaButtonInfo btnInfo)
    {
        if (btnInfo == null) {
            return;
        }

        string priceStr = null;
        // The ticket path always charges one ticket and uses the ticket item's unit text; e.g.
        // with 2 tickets owned it shows 1 plus that unit. Any other type, or zero tickets, shows
        // btnInfo.price with the stone suffix.
        if (btnInfo.type == GachaButtonInfo.PayType.stone_ticket && LotteryUtil.GetTicketTotal() >= 1) {
            WidgetUtil.SafeSetActive(_goNullTicket, true);
            WidgetUtil.SafeSetActive(_goNullECube, false);
            priceStr = GetPriceStr(1, DataManager.item.GetUnit(ItemCode.GACHA_TICKET));

        }
        else {
            WidgetUtil.SafeSetActive(_goNullECube, true);
            WidgetUtil.SafeSetActive(_goNullTicket, false);
            priceStr = GetPriceStr(btnInfo.price, "個");
        }
        WidgetUtil.SafeSetLabel(_labelPrice, priceStr);
        // 1回目の確定SSR
        WidgetUtil.SafeSetActive(_goFirstSSR, btnInfo.IsFirstSSRDetermination());
    }


    /// <summary>
    /// Same bold markup as the other buttons, but with a caller-supplied unit so the ticket and
    /// stone paths share it.
    /// </summary>
    private string GetPriceStr(int price, string unit)
    {
        return string.Format("[b]{0}[/b]{1}", price, unit);
    }

    void Reset()
    {
        _labelPrice = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "gacha_Ecube/Label");
        _goNullTicket = WidgetUtil.FindChildGameObject(cachedGameObject, "Ticket_icon_bt");
        _goNullECube = WidgetUtil.FindChildGameObject(cachedGameObject, "ecube_icon_bt");
        _goFirstSSR = WidgetUtil.FindChildGameObject(cachedGameObject, "Panel_balloon_first_SSR");
    }
}
