/*
 * Plays named clips on a square's effect and reports completion through a stored callback. It can
 * also spawn further effects under a parent set with SetParent.
 */
using UnityEngine;

namespace GreatBattle
{
public class SquareEffectView : EffectView {
    System.Action _OnSquareEffectFinished = null;
    GameObject _parent = null;

    public void Play(string effectName, System.Action callback) {
        // Replaces any earlier callback; OnSquareEffectFinished invokes whichever callback was
        // stored last.
        _OnSquareEffectFinished = callback;
        Animation animation = GetComponentInChildren<Animation>();
        animation.Stop();
        animation.PlayQueued(effectName);
    }

    public void SetParent(GameObject parent) {
        _parent = parent;
    }

    public void OnSquareEffectFinished() {
        if (_OnSquareEffectFinished != null) {
            _OnSquareEffectFinished();
        }
    }

    /// <summary>
    /// Spawns the named effect prefab, applies its speedScale to its clips, attaches it under
    /// _parent at the local origin, and records it by name. SetParent must have been called first.
    /// </summary>
    void PlayNewSquareEffect(string effectName) {
        GameObject effect = GameObject.Instantiate(ResourceManager.GetInstance().GetEffect(effectName)) as GameObject;
        EffectView effectView = effect.GetComponentInChildren<EffectView>();
        effectView.root = effect;
        if (effectView.speedScale != 1.0f) {
            Animation animation = effect.GetComponentInChildren<Animation>();
            foreach (AnimationState s in animation) {
                s.speed = effectView.speedScale;
            }
        }

        effect.transform.parent = _parent.transform;
        effect.transform.localPosition = Vector3.zero;

        // Indexing by name overwrites an earlier entry for the same effect name.
        _generatedEffects[effectName] = effect.GetComponentInChildren<EffectView>();
    }
};

} // namespace GreatBattle {
