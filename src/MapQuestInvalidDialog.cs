/*
 * A message dialog with three buttons. Bringin sets the message and button texts, lays out the
 * table, sizes the background to fit it, stores the click callback and plays the show tween. Each
 * button reports its index, 0 to 2, to that callback. GetParentNodeForInsert exposes the table
 * transform, so callers can place content in the area being laid out.
 */
using UnityEngine;

/// <summary>
/// マップ・クエスト無効化処理ダイアログ
/// </summary>
public class MapQuestInvalidDialog : BaseObject
{
    // ================================================================================
    // Const
    // ================================================================================
    public const string kResPath = "2D_WC/Prefab/Map/Quest/MapQuestInvalidDialog";

    // ================================================================================
    // SerializeField
    // ================================================================================
    [SerializeField]
    private UILabel _labelMsg;
    [SerializeField]
    private UILabel _labelBtn0;
    [SerializeField]
    private UILabel _labelBtn1;
    [SerializeField]
    private UILabel _labelBtn2;
    [SerializeField]
    private UITweener _tw;
    [SerializeField]
    private UITable _uitable;
    [SerializeField]
    private Transform _trTable;
    [SerializeField]
    private UISprite _spriteWindowBG;

    // ================================================================================
    // Member Variable
    // ================================================================================
    private System.Action<int> _onClickCallback;
    /// <summary>
    /// Margin added on each side of the measured table: a 300x120 table with padding 10 gives a
    /// 320x140 background.
    /// </summary>
    [SerializeField]
    private int _padding = 10;


    // ================================================================================
    // Function
    // ================================================================================
    public Transform GetParentNodeForInsert()
    {
        return _trTable;
    }

    public void Bringin(string msg, string btn0, string btn1, string btn2, System.Action<int> onClick)
    {
        WidgetUtil.SafeSetLabel(_labelMsg, msg);
        WidgetUtil.SafeSetLabel(_labelBtn0, btn0);
        WidgetUtil.SafeSetLabel(_labelBtn1, btn1);
        WidgetUtil.SafeSetLabel(_labelBtn2, btn2);

        // The table is repositioned before it is measured, so the bounds reflect the new texts.
        _uitable.Reposition();
        Bounds bound = NGUIMath.CalculateRelativeWidgetBounds(_trTable);
        float w = bound.size.x;
        float h = bound.size.y;

        // Sets the table's local Y to half its measured height, so a height of 120 gives Y 60.
        TransformExtension.SetLocalPositionY(_trTable, h / 2f);
        _spriteWindowBG.width = (int)w + _padding * 2;
        _spriteWindowBG.height = (int)h + _padding * 2;

        // Each Bringin replaces the callback; an earlier one is no longer called.
        _onClickCallback = onClick;
        _tw.PlayForward();
    }

    private void OnClick0()
    {
        OnClickImpl(0);
    }

    private void OnClick1()
    {
        OnClickImpl(1);
    }

    private void OnClick2()
    {
        OnClickImpl(2);
    }

    /// <summary>
    /// Nothing in this class plays _tw in reverse; a click only plays the sound and reports the
    /// index.
    /// </summary>
    private void OnClickImpl(int idx)
    {
        Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
        if (_onClickCallback != null)
        {
            _onClickCallback(idx);
        }
    }

    private void Reset()
    {
        // UILabel 系
        _labelMsg = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "PostWindow01/table/TxtMessage");
        _labelBtn0 = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "PostWindow01/table/Null_Buttons/Button0/Label");
        _labelBtn1 = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "PostWindow01/table/Null_Buttons/Button1/Label");
        _labelBtn2 = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "PostWindow01/table/Null_Buttons/Button2/Label");

        // UITweener 系
        _tw = WidgetUtil.FindChildByPath<UITweener>(cachedTransform, "PostWindow01");

        // UITable 系
        _uitable = WidgetUtil.FindChildByPath<UITable>(cachedTransform, "PostWindow01/table");
        // The table transform is taken from the UITable itself, so both fields always refer to the
        // same node.
        _trTable = _uitable.transform;

        // UISprite 系
        _spriteWindowBG = WidgetUtil.FindChildByPath<UISprite>(cachedTransform, "PostWindow01/Base");

        // ボタン
        GameObject go;
        go = WidgetUtil.FindChildGameObject(cachedGameObject, "Button0");
        RegisterEventTrigger.ClearAndSetClick(go, new EventDelegate(OnClick0));
        go = WidgetUtil.FindChildGameObject(cachedGameObject, "Button1");
        RegisterEventTrigger.ClearAndSetClick(go, new EventDelegate(OnClick1));
        go = WidgetUtil.FindChildGameObject(cachedGameObject, "Button2");
        RegisterEventTrigger.ClearAndSetClick(go, new EventDelegate(OnClick2));
    }
}
