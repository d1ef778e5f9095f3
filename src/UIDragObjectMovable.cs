/*
 * Extends NGUI's UIDragObject with MoveTo, which moves the drag target by a world-space offset
 * scaled the same way a drag is. After the move it shifts the stored bounds by the distance
 * actually moved and, when restricted to the panel, constrains the target to them.
 */
using UnityEngine;

/// <summary>
/// 折り返し処理を挟んだ移動ができる拡張クラス
/// MapScreenが大き過ぎるため、折り返していないと移動範囲にバグが出てしまう
/// 本来は自分で作成した方が良いが、工数削減のため継承して実装
/// </summary>
public class UIDragObjectMovable : UIDragObject
{
    /// <summary>
    /// 指定位置に移動
    /// 中で使っているメソッドから折り返しは特にせずターゲット位置を更新するだけ
    /// </summary>
    public void MoveTo(Vector3 to)
    {
        if (restrictWithinPanel) UpdateBounds();
        Vector3 _d = to - target.position;
        if (_d.x != 0f || _d.y != 0f)
        {
            // The offset is taken into local space, scaled per axis, then turned back; a scale of
            // (1,0,1) removes vertical movement.
            _d = target.InverseTransformDirection(_d);
            _d.Scale(scale);
            _d = target.TransformDirection(_d);
        }
        Vector3 __target = target.localPosition;

        Move(_d);

        if (restrictWithinPanel)
        {
            // The bounds are shifted by the distance actually moved, so the constraint that
            // follows checks the new position.
            mBounds.center = mBounds.center + (target.localPosition - __target);
            if (dragEffect != DragEffect.MomentumAndSpring && panelRegion.ConstrainTargetToBounds(target, ref mBounds, true))
            {
            }
        }
        // Stops any remaining drag momentum after the jump.
        CancelMovement();
    }
}
