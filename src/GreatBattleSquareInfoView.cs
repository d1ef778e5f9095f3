/*
 * Floating text label for a board square. Create instantiates the named prefab under the UI root,
 * and Initialize sets the text and the square to follow. Each frame Update maps the square's world
 * position to a GUI position, skipping while there is no square or no 3D camera.
 */
using UnityEngine;
using GreatBattle;

/// <summary>
/// 大決戦のマス状態表示
/// </summary>
public class GreatBattleSquareInfoView : BaseObject 
{
    [SerializeField] UILabel _label;

    private GreatBattleSquareView _squareView;

    public static GreatBattleSquareInfoView Create(string prefabName)
    {
        // create
        GameObject obj = GameObject.Instantiate(GreatBattle.ResourceManager.GetInstance().GetPrefabFromResouces(prefabName)) as GameObject;
        GreatBattleSquareInfoView view = obj.GetComponent<GreatBattleSquareInfoView>();
        // SetParent passes false, so the prefab keeps its local layout relative to the UI root.
        view.SetParent(ViewManager.GetInstance().GetUIRoot());

        // return
        return view;
    }

    public void SetParent(GameObject parent)
    {
        // set parent
        cachedTransform.SetParent(parent.transform, false);
    }
    
    public void Initialize(GreatBattleSquareView squareView, string text)
    {
        _squareView = squareView;
        _label.text = text;

        // Called directly so the label is placed before the first frame.
        Update();
    }

    void Update()
    {
        if (null != _squareView && null != ViewManager.GetInstance().Get3dCamera())
        {
            Vector3 pos = ViewManager.GetInstance().GetPositionWorldToGui(_squareView.cachedTransform.position);
            cachedTransform.position = pos;
        }
    }
}
