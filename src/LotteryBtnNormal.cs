/*
 * Lottery button that shows the price in bold with the gacha coin unit and shows either the
 * single-draw or the ten-draw number graphic, chosen by lot_cnt.
 */
using UnityEngine;

/*
勇者ガチャ
*/
public class LotteryBtnNormal : _BaseLotteryBtn
{
    [SerializeField]
    UILabel _labelPrice;
    [SerializeField]
    GameObject _goNullOne;
    [SerializeField]
    GameObject _goNullTen;

    public override void Refresh(GachaButtonInfo btnInfo)
	{
        if(btnInfo == null){
            return;
        }

        string uiPrice = string.Format("[b]{0}{1}[/b]", btnInfo.price, DataManager.item.GetUnit(ItemCode.GACHA_COIN));
        WidgetUtil.SafeSetLabel(_labelPrice, uiPrice);

        // Any lot_cnt other than 1, including 0 or 5, shows the ten-draw object.
        if(btnInfo.lot_cnt == 1){
            WidgetUtil.SafeSetActive(_goNullOne, true);
            WidgetUtil.SafeSetActive(_goNullTen, false);
        }
        else {
            WidgetUtil.SafeSetActive(_goNullOne, false);
            WidgetUtil.SafeSetActive(_goNullTen, true);
        }
	}

    /// <summary>
    /// Unity calls Reset in the editor when the component is added or reset, and it fills the
    /// serialized references from fixed child paths.
    /// </summary>
    void Reset()
    {
        _labelPrice = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "gacha_pts/Label");
        _goNullOne = WidgetUtil.FindChildGameObject(cachedGameObject, "text_number_1");
        _goNullTen = WidgetUtil.FindChildGameObject(cachedGameObject, "text_number_10");
    }
}
