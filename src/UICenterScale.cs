/*
 * Scales this object from _focusScale at the view centre to _unfocusScale one grid cell away; with
 * the defaults, half a cell gives 0.85, and Lerp clamps anything beyond one cell.
 */
using UnityEngine;

public class UICenterScale : UICenterProcBase
{
    public float _focusScale = 1.0f;   // フォーカスなときのスケール
    public float _unfocusScale = 0.7f; // 非フォーカス時のスケール
    
    // ProcBaseからオーバーライドしている
    protected override void Proc(float dist)
    {
        // distは0~_grid.cellWidthの値を引数で受け取る
        // f(_focusScale,_unfocusScale)を_grid.cellWidthを最大値とし滑らかに遷移させている感じかと
        var val = Mathf.Lerp(_focusScale, _unfocusScale, dist / _grid.cellWidth);
        cachedTransform.localScale = new Vector3(val, val, val);

    }
}
