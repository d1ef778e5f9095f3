/*
 * Each frame, measures how far this object sits horizontally from the centre of the enclosing
 * panel's view, in panel-local units, and passes that distance to the subclass's Proc. The parent
 * UIPanel and UIGrid are found lazily, and frames are skipped until both exist.
 */
using UnityEngine;

public abstract class UICenterProcBase : BaseObject
{
    /// <summary>
    /// ProcBaseは中央から見たSVの幅の半分
    //  各荒野アイコンのにワールド座標x-ProcBase=中央の座標との距離が測れるはずなので
    // それをもとにどんなアニメーションをどれだけするかを実装するならこのクラスを継承して下さい.
    /// </summary>

    private UIPanel _panel;
    protected UIGrid _grid;

    protected abstract void Proc(float dist);    // メインの処理

    private void Update()
    {
        // アタッチしているSVのPanelもとめておく。
        if (_panel == null)
        {
            _panel = NGUITools.FindInParents<UIPanel>(gameObject);
            if (_panel == null)
            {
                return;
            }
        }

        // 親からUIGridを取得
        if( _grid == null )
        {
            _grid = NGUITools.FindInParents<UIGrid>( gameObject );
            if( _grid == null )
            {
                return;
            }
        }

        // SVのビューワインドウの四隅座標を求める
        // 順番的に[0]は左下,[2]は右上の座標になります
        Transform widgetTransform = _panel.cachedTransform;
        Vector3[] corners = _panel.worldCorners;

        // 中心の座標を求める
        var ctCenter = (corners[2] + corners[0]) * 0.5f;

        // 座標変換しないといけない
        Vector3 local1 = widgetTransform.InverseTransformPoint(ctCenter);
        // Both points go into the panel's local space, so the result is in panel units; e.g. a
        // centre at x 0 and this object at x 156 give dist 156.
        Vector3 local2 = widgetTransform.InverseTransformPoint(cachedTransform.position);

        // 座標をもとに位置を測る
        var dist = Mathf.Abs(local2.x - local1.x);
        
        // メインの処理呼び出し
        Proc(dist);
    }

}
