/*
 * Builds shop text: price strings through MapUtil for two item codes, a purchase-limit message,
 * and a category label for each TreasureKind.
 */
using UnityEngine;


public static class ShopUtil
{
    public static string GetPriceStr(int val)
    {
        return MapUtil.GetItemNumStr(ItemCode.SHIMATORA_PT, val);
    }

    public static string GetPriceRMStr(int val)
    {
        return MapUtil.GetItemNumStr(ItemCode.TOKEN_ITEM, val);
    }

    public static string GEtLeftStr(int val)
    {
        // For example, 3 gives "3回のみ購入可能".
        return string.Format("{0}回のみ購入可能", val);
    }

    public static string GetCategoryName(TreasureKind kind)
    {
        string szRet = null;
        switch (kind)
        {
            case TreasureKind.potential_item: szRet = "コア"; break;
            case TreasureKind.weapon: szRet = "武器"; break;
            case TreasureKind.item: szRet = "アイテム"; break;
            case TreasureKind.card_lb: szRet = "限界突破チップ"; break;
            case TreasureKind.card_rf: szRet = "強化チップ"; break;
            case TreasureKind.card: szRet = "レブナント"; break;
            case TreasureKind.greatbattle_item: szRet = "大決戦アイテム"; break;
            case TreasureKind.greatbattle_dice: szRet = "大決戦サイコロ"; break;
            // Unknown kinds get text that includes the enum value, so the result is never null.
            default: szRet = string.Format("不正カテゴリ={0}", kind); break;
        }

        return szRet;
    }
};
