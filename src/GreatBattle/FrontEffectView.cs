/*
 * Variant of EffectView.PlayEffect that registers the effect on the view manager's front layer. It
 * hides the base static method and keeps the same callback, queued animation and speedScale steps.
 */
using UnityEngine;

namespace GreatBattle
{
    public class FrontEffectView : EffectView
    {
        public static GameObject PlayEffect(string effectName, System.Action callback = null, string animationName = "")
        {
            GameObject effect = (GameObject)GameObject.Instantiate(ResourceManager.GetInstance().GetEffect(effectName));

            // No component is added when one is missing, so the prefab must carry a
            // FrontEffectView.
            FrontEffectView script = effect.GetComponentInChildren<FrontEffectView>();
            script.root = effect;

            if (callback != null)
            {
                script.SetCalback(callback);
            }

            ViewManager.GetInstance().AddFrontView(effect);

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
