/*
 * A popup listing three ways to recover AP: the 10-point drink, the 1-point drink and E cubes.
 * Each is shown as a MapQuestCureAPElem row. Create loads the prefab, stores the use and close
 * callbacks, then builds and fills the rows for the AP the quest needs. A use click reports the
 * row's DispCureAP, and the close button reports through the close callback. Bringin and Dismiss
 * play the scale tween forward and back, and the IsDone checks are polled until the tween reaches
 * its end.
 */
using UnityEngine;

/// <summary>
/// マップクエスト・ＡＰ回復列挙ビュー
/// </summary>
public class MapQuestCureAPScrollView : CommonScrollViewBase<MapQuestCureAPElem>
{
    // ――――――――――――――――――――――――――
    // 静的
    // ――――――――――――――――――――――――――
    private const string kResPath = "2D_WC/Prefab/Map/Quest/MapQuestCureAPScrollView";

    // ================================================================================
    // SerializeField
    // ================================================================================
    [SerializeField]
    private TweenScale _tweener;

    // ================================================================================
    // Member Variable
    // ================================================================================
    private System.Action<DispCureAP> _onClickUse;
    private System.Action _onClickClose;

    // ================================================================================
    // Static Function
    // ================================================================================
    public static MapQuestCureAPScrollView Create(GameObject goParent, int needAP, System.Action<DispCureAP> onClickUse, System.Action onClickClose)
    {
        // Callbacks are stored before Refresh so that _onClickUse is already set when InitElem
        // passes it to each row.
        MapQuestCureAPScrollView me = WidgetUtil.Create<MapQuestCureAPScrollView>(kResPath, goParent);
        me._onClickUse = onClickUse;
        me._onClickClose = onClickClose;
        me.Refresh(needAP);
        return me;
    }

    // ================================================================================
    // Member Function
    // ================================================================================
    public void Bringin()
    {
        if (_tweener != null)
        {
            _tweener.PlayForward();
        }
    }

    /// <summary>
    /// Without a tweener the popup counts as fully shown at once; IsDoneDismiss does the same for
    /// hiding.
    /// </summary>
    public bool IsDoneBringin()
    {
        if (_tweener != null)
        {
            return _tweener.tweenFactor >= 1f;
        }
        return true;
    }

    public void Dismiss()
    {
        if (_tweener != null)
        {
            _tweener.PlayReverse();
        }
    }

    public bool IsDoneDismiss()
    {
        if (_tweener != null)
        {
            return _tweener.tweenFactor <= 0f;
        }
        return true;
    }

    private void Refresh(int needAP)
    {
        // Three rows, matching the three entries built below, in the same order.
        CreateScrollView(3);

        DispCureAP[] dispCureAPArr = new DispCureAP[3];
        // ドリンク10
        {
            PlayerInfo pInfo = DataManager.user.player;
            DispCureAP diInfo = new DispCureAP();
            diInfo._itemName = DataManager.item.GetName(ItemCode.STAMINA_DRINK10);
            diInfo._spriteName = ItemDetailParam.GetCategoryIconName(TreasureKind.item, ItemCode.STAMINA_DRINK10, ItemDetailParam.IconType.Large);
            diInfo._own = pInfo.GetOwnItem(ItemCode.STAMINA_DRINK10);
            const int valueRecoveryPerVial = 10;
            // Drinks needed to cover the shortfall, rounded up: needAP 25 with 7 stamina gives
            // 18/10 = 1.8, so 2. If stamina already meets the need, the result is 0 or negative,
            // so that row is usable even with none owned.
            int vialNeed10AP = Mathf.CeilToInt((float)(needAP - pInfo.staminaNow) / (float)valueRecoveryPerVial);
            diInfo._need = vialNeed10AP;
            diInfo._useType = ITEMUSE_TYPE.USE_STAMINADRINK10;
            dispCureAPArr[0] = diInfo;
        }
        // ドリンク1
        {
            PlayerInfo pInfo = DataManager.user.player;
            DispCureAP diInfo = new DispCureAP();
            diInfo._itemName = DataManager.item.GetName(ItemCode.STAMINA_DRINK);
            diInfo._spriteName = ItemDetailParam.GetCategoryIconName(TreasureKind.item, ItemCode.STAMINA_DRINK, ItemDetailParam.IconType.Large);
            diInfo._own = pInfo.GetOwnItem(ItemCode.STAMINA_DRINK);
            // A single 1-point drink is always listed as the need, whatever the shortfall.
            diInfo._need = 1;
            diInfo._useType = ITEMUSE_TYPE.USE_STAMINADRINK;
            dispCureAPArr[1] = diInfo;
        }
        // Eキューブ
        {
            PlayerInfo pInfo = DataManager.user.player;
            DispCureAP diInfo = new DispCureAP();
            // The E cube row uses the stone category icon and the player's total cube count, with
            // a fixed need of 10.
            diInfo._itemName = "Eキューブ";
            diInfo._spriteName = ItemDetailParam.GetCategoryIconName(TreasureKind.stone, ItemCode.UNDEFINED, ItemDetailParam.IconType.Large);
            diInfo._own = pInfo.ECubeTotal;
            diInfo._need = 10;
            diInfo._useType = ITEMUSE_TYPE.USE_STONE;
            dispCureAPArr[2] = diInfo;
        }

        for (int i = 0; i < dispCureAPArr.Length; ++i)
        {
            // A row that could not be fetched is skipped and is left without data.
            MapQuestCureAPElem iv = GetElem(i);
            if (iv == null)
            {
                continue;
            }

            DispCureAP diInfo = dispCureAPArr[i];
            iv.Refresh(diInfo);
        }
    }

    protected override string GetResPath()
    {
        return MapQuestCureAPElem.kResPath;
    }

    protected override void InitElem(int idx)
    {
        MapQuestCureAPElem iv = GetElem(idx);
        // Rows are named "item00", "item01" and so on, by index.
        iv.name = string.Format("item{0:D2}", idx);
        iv.Init(_onClickUse);
    }

    private void OnClickClose()
    {
        // Plays the cancel sound even if no close callback is set.
        Sound.SE.PlaySE("SE_CANCEL");
        if (_onClickClose != null)
        {
            _onClickClose();
        }
    }

    private void Reset()
    {
        // Filled by Unity's editor Reset: the tween on "null_tw" and the click binding on
        // "btnClose".
        _tweener = WidgetUtil.FindChildByPath<TweenScale>(cachedTransform, "null_tw");
        GameObject go;
        go = WidgetUtil.FindChildGameObject(cachedGameObject, "btnClose");
        RegisterEventTrigger.ClearAndSetClick(go, new EventDelegate(OnClickClose));
    }
}
