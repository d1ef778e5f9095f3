/*
 * Keeps several gacha dialog windows under one object and shows one at a time. ShowConfirm and
 * ShowConfirmWithWarning decide from the button's pay type whether stones are spent, activate only
 * the matching window through SetActiveOnly, and pass the button info and click callback to that
 * window's RefreshAndPlay. Reset binds the windows by position, so each window's index in
 * _goNullArr has to equal the Type value it represents.
 */
using UnityEngine;


/// <summary>
/// ガチャで使うダイアログたち
/// </summary>
public class LotteryCommonDialog : BaseObject {
    public const string kResPath = "2D_WC/Prefab/Lottery/LotteryCommonDialog";

    /// <summary>
    /// The values double as indices into _goNullArr; e.g. ConfirmECube (0) is PostWindow01 and
    /// Confirm (5) is PostWindow06, which matches the windows Reset binds to the confirm dialogs.
    /// </summary>
    private enum Type {
        ConfirmECube,
        ConfirmECubeWithWarn,
        LackOfECube,
        LackOfPayedECube,
        LackOfGachaPt,
        Confirm,
        ConfirmWithWarn,
        EmptyBox,
        ConfirmReset,
    }

    [SerializeField]
    GameObject[] _goNullArr;

    [SerializeField]
    LotteryDialogConfirmECube _dialogConfirmECube;
    [SerializeField]
    LotteryDialogConfirmECube _dialogConfirmECubeWithWarn;
    [SerializeField]
    LotteryDialogConfirm _dialogConfirmNormal;
    [SerializeField]
    LotteryDialogConfirm _dialogConfirmWithWarn;


    public void ShowConfirm(GachaButtonInfo btnInfo, System.Action<bool> onClick)
    {
        // 課金石か?
        if (DoUseECube(btnInfo)) {
            SetActiveOnly(Type.ConfirmECube);
            // If the dialog reference is missing, the window is still activated but it is not
            // refreshed and onClick is never passed on.
            if(_dialogConfirmECube != null) {
                this._dialogConfirmECube.RefreshAndPlay(btnInfo, onClick);
            }
        }
        else {
            SetActiveOnly(Type.Confirm);
            if (this._dialogConfirmNormal != null) {
                this._dialogConfirmNormal.RefreshAndPlay(btnInfo, onClick);
            }
        }
    }

    public void ShowConfirmWithWarning(GachaButtonInfo btnInfo, System.Action<bool> onClick)
    {
        // 課金石か?
        if (DoUseECube(btnInfo)) {
            SetActiveOnly(Type.ConfirmECubeWithWarn);
            if (_dialogConfirmECubeWithWarn != null) {
                _dialogConfirmECubeWithWarn.RefreshAndPlay(btnInfo, onClick);
            }
        }
        else {
            SetActiveOnly(Type.ConfirmWithWarn);
            if (_dialogConfirmWithWarn != null) {
                _dialogConfirmWithWarn.RefreshAndPlay(btnInfo, onClick);
            }
        }
    }

    /// <summary>
    /// 課金石使うならtrue
    /// </summary>
    bool DoUseECube(GachaButtonInfo btnInfo)
    {
        if (btnInfo == null) {
            return false;
        }
        GachaButtonInfo.PayType type = btnInfo.type;
        // Point and ticket never use stones, while pay_stone and stone always do. stone_ticket
        // uses stones only when no ticket is owned, so 0 tickets returns true. A null button or
        // any other type returns false, which selects the normal dialog.
        if (type == GachaButtonInfo.PayType.point || type == GachaButtonInfo.PayType.ticket) {
            return false;
        }
        else if (type == GachaButtonInfo.PayType.pay_stone || type == GachaButtonInfo.PayType.stone) {
            return true;
        }
        else if (type == GachaButtonInfo.PayType.stone_ticket) {
            int ticket = LotteryUtil.GetTicketTotal();
            if (ticket >= 1) {
                return false;
            }
            else {
                return true;
            }
        }
        return false;
    }

    void SetActiveOnly(Type e)
    {
        // Every window whose index differs from the enum value is hidden, so at most one stays
        // active.
        int num = (int)e;
        for (int i = 0; i < _goNullArr.Length; i++) {
            WidgetUtil.SafeSetActive(_goNullArr[i], i == num);
        }
    }

    void Reset()
    {
        _goNullArr = new GameObject[7];
        for (int i = 0; i < 7; i++) {
            // D2 pads to two digits: i = 0 gives "PostWindow01" and i = 6 gives "PostWindow07".
            string path = string.Format("PostWindow{0:D2}", i + 1);
            _goNullArr[i] = WidgetUtil.FindChildGameObject(cachedGameObject, path);
        }
        _dialogConfirmECube = WidgetUtil.FindChildByPath<LotteryDialogConfirmECube>(cachedTransform, "PostWindow01");
        _dialogConfirmECubeWithWarn = WidgetUtil.FindChildByPath<LotteryDialogConfirmECube>(cachedTransform, "PostWindow02");
        _dialogConfirmNormal = WidgetUtil.FindChildByPath<LotteryDialogConfirm>(cachedTransform, "PostWindow06");
        _dialogConfirmWithWarn = WidgetUtil.FindChildByPath<LotteryDialogConfirm>(cachedTransform, "PostWindow07");
    }
}
