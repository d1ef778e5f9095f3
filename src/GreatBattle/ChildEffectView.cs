/*
 * Spawns an effect prefab as a child of a given object, taking the prefab either from the resource
 * manager's effect table or from an asset bundle. Both paths follow the same steps. They
 * instantiate the prefab, make sure a ChildEffectView drives it and store the callback. Then they
 * snap the effect to the parent's origin and layer, optionally queue an animation and rescale clip
 * speeds.
 */
using UnityEngine;

namespace GreatBattle
{
    public class ChildEffectView : EffectView
    {
        /// <summary>
        /// Unlike EffectView.PlayEffect, nothing is registered with the view manager here. The
        /// parent object decides where the effect lives, and the instantiated root is returned for
        /// the caller to keep.
        /// </summary>
        public static GameObject PlayEffect(string effectName, GameObject parent, System.Action callback = null, string animationName = "")
        {
            GameObject effect = (GameObject)GameObject.Instantiate(ResourceManager.GetInstance().GetEffect(effectName));

            ChildEffectView script = effect.GetComponentInChildren<ChildEffectView>();

            // A prefab without the component still works, because one is added to the root so the
            // root reference and callback have a place to live.
            if (script == null)
            {
                script = effect.AddComponent<ChildEffectView>();
            }

            script.root = effect;

            if (callback != null)
            {
                script.SetCalback(callback);
            }

            Transform transform = effect.transform;
            // Reparenting keeps the world position, so the local position and scale are reset
            // afterwards to sit exactly on the parent's origin at unit scale.
            transform.parent = parent.transform;
            transform.localPosition = Vector3.zero;
            transform.localScale = Vector3.one;
            // Only the root's layer is copied; child objects keep the layers set in the prefab.
            effect.layer = parent.layer;

            if (animationName.Length > 0) effect.GetComponentInChildren<Animation>().PlayQueued(animationName);

            // エフェクトの速度を変更
            if(script.speedScale != 1.0f)
            {
                // Every clip state gets the same speed; for example, speedScale 0.5 halves
                // playback. The prefab needs an Animation somewhere under it, or this loop fails
                // on a null component.
                Animation animation = effect.GetComponentInChildren<Animation>();
                foreach (AnimationState state in animation)
                {
                    state.speed = script.speedScale;
                }
            }

            return effect;
        }

        /// <summary>
        /// Follows the same steps as PlayEffect. Only the prefab source differs, loaded through the
        /// asset bundle lookup instead of the effect table.
        /// </summary>
        public static GameObject PlayEffectFromAssetBundle(string effectName, GameObject parent, System.Action callback = null, string animationName = "")
        {
            var _resourceManager = ResourceManager.GetInstance();
            GameObject effect = (GameObject)GameObject.Instantiate(_resourceManager.GetPrefabFromAssetBundle(effectName));

            ChildEffectView script = effect.GetComponentInChildren<ChildEffectView>();

            if (script == null)
            {
                script = effect.AddComponent<ChildEffectView>();
            }

            script.root = effect;

            if (callback != null)
            {
                script.SetCalback(callback);
            }

            Transform transform = effect.transform;
            transform.parent = parent.transform;
            transform.localPosition = Vector3.zero;
            transform.localScale = Vector3.one;
            effect.layer = parent.layer;

            if (animationName.Length > 0) effect.GetComponentInChildren<Animation>().PlayQueued(animationName);

            // エフェクトの速度を変更
            if(script.speedScale != 1.0f)
            {
                Animation animation = effect.GetComponentInChildren<Animation>();
                foreach (AnimationState state in animation)
                {
                    state.speed = script.speedScale;
                }
            }

            return effect;
        }    

    }
}
