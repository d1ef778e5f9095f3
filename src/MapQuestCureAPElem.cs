/*
 * One row of the AP recovery list, showing an item's name, icon, owned count and needed count.
 * Init stores the use callback. Refresh stores the DispCureAP, fills the widgets, and enables the
 * use button only when enough of the item is owned. A click passes that stored DispCureAP back
 * through the callback.
 */
using UnityEngine;

/// <summary>
/// マップクエスト　ＡＰ回復項目の単体ビュー
/// </summary>
public class MapQuestCureAPElem : BaseObject
{
    // ================================================================================
    // Const
    // ================================================================================
    public const string kResPath = "2D_WC/Prefab/Map/Quest/MapQuestCureAPElem";

    // ================================================================================
    // SerializeField
    // ================================================================================
    [SerializeField]
    private UILabel _labelName;
    [SerializeField]
    private UISprite _spriteItem;
    [SerializeField]
    private UILabel _labelOwn;
    [SerializeField]
    private UILabel _labelNeed;
    [SerializeField]
    private Collider _btnCol;
    [SerializeField]
    private GameObject _goNullBlackMask;

    // ================================================================================
    // Member Variable
    // ================================================================================
    private DispCureAP _diInfo;
    /// <summary>
    /// Set by Init; it is called with whatever DispCureAP the latest Refresh stored, or null if
    /// Refresh has not run yet.
    /// </summary>
    private System.Action<DispCureAP> _onClickUse;

    // ================================================================================
    // Function
    // ================================================================================
    public void Init(System.Action<DispCureAP> onClickUse)
    {
        this._onClickUse = onClickUse;
    }

    public void Refresh(DispCureAP diInfo)
    {
        // Kept so that OnClickUse can hand the same data back to the caller.
        _diInfo = diInfo;

        WidgetUtil.SafeSetLabel(_labelName, diInfo._itemName);
        WidgetUtil.SafeSetSpriteName(_spriteItem, diInfo._spriteName);
        // Owned 5 shows as "×5"; the need label puts the same count after a prefix.
        WidgetUtil.SafeSetLabel(_labelOwn, string.Format("×{0}", diInfo._own));
        WidgetUtil.SafeSetLabel(_labelNeed, string.Format("必要数×{0}", diInfo._need));

        // 所持数が足りていればボタンクリックを有効にする
        bool isOwnEnough = diInfo._own >= diInfo._need;
        // Disabling the collider stops btnUse from taking clicks; own 2 with need 3 disables it
        // and shows the black mask.
        if (_btnCol != null)
        {
            _btnCol.enabled = isOwnEnough;
        }
        
        // マスク表示
        WidgetUtil.SafeSetActive(_goNullBlackMask, !isOwnEnough);
    }

    private void OnClickUse()
    {
        // The sound plays even when no callback is set.
        Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
        if (_onClickUse != null)
        {
            _onClickUse(_diInfo);
        }
    }

    /// <summary>
    /// Unity calls Reset in the editor, so the serialized references and the btnUse click binding
    /// are set up by that editor call rather than during play.
    /// </summary>
    private void Reset()
    {
        // UILabel 系
        _labelName = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "LabelName");
        _labelOwn = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "LabelOwn");
        _labelNeed = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "null_need/LabelNeed");

        // Sprite 系
        _spriteItem = WidgetUtil.FindChildByPath<UISprite>(cachedTransform, "null_icon/SpriteItem");

        // Collider 系
        _btnCol = WidgetUtil.FindChildByPath<Collider>(cachedTransform, "btnUse");

        // GameObject 系
        _goNullBlackMask = WidgetUtil.FindChildGameObject(cachedGameObject, "null_mask");

        GameObject go;
        go = WidgetUtil.FindChildGameObject(cachedGameObject, "btnUse");
        RegisterEventTrigger.ClearAndSetClick(go, new EventDelegate(OnClickUse));
    }
}
