/*
 * Token trail effect that glides from a start point toward a target under the UI root, then runs
 * its callback and destroys itself.
 */
using UnityEngine;
using GreatBattle;
using System;

/// <summary>
/// 大決戦トークンのエフェクト
/// </summary>
public class GreatBattleTokenEffectView : BaseObject
{
    private Vector3 _target;
    private Action _callback;

    public static GreatBattleTokenEffectView Create(Vector3 start, Vector3 target, Action callback)
    {
        GameObject prefab = GreatBattle.ResourceManager.GetInstance().GetEffect(GreatBattle.ResourceManager.Effect.TokenTrail);
        GameObject obj = GameObject.Instantiate(prefab) as GameObject;
        
        var view = obj.GetComponent<GreatBattleTokenEffectView>();
        view.Initialize(target, ViewManager.GetInstance().GetUIRoot(), callback);
        // The world start position is set after Initialize reparents the object, so reparenting
        // cannot move it away.
        view.cachedTransform.position = start;

        return view;
    }

    void Initialize(Vector3 target, GameObject parent, Action callback)
    {
        cachedTransform.SetParent(parent.transform, false);
        _callback = callback;
        _target = target;
    }

    void Update()
    {
        // Each frame covers 10% of the remaining gap: a gap of 10 becomes 9, then 8.1, so the
        // motion slows near the target.
        cachedTransform.position += (_target - cachedTransform.position) * 0.1f;

        // Finishes once the squared distance falls below 0.05, about 0.22 units; the callback runs
        // before the object is destroyed.
        if ((_target - cachedTransform.position).sqrMagnitude < 0.05f)
        {
            // 終了
            if (_callback != null)
                _callback();

            Destroy(gameObject);
        }
    }
}
