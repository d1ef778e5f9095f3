/*
 * Spawns a player effect as a modal view and can place it at the player's piece on screen.
 */
using UnityEngine;

namespace GreatBattle
{
public class PlayerEffectView : EffectView {

    public static GameObject PlayEffect(string effectName, System.Action callback = null, string animationName = "") {
        // Sets root to the spawned top object, so later root operations act on the whole instance
        // and not just the child holding this component.
        GameObject effect = GameObject.Instantiate(ResourceManager.GetInstance().GetEffect(effectName)) as GameObject;
        PlayerEffectView effectView = effect.GetComponentInChildren<PlayerEffectView>();
        effectView.root = effect;

        if (callback != null) {
            effectView.SetCalback(callback);
        }

        ViewManager.GetInstance().AddModalView(effect);

        // The default empty name skips queueing, which leaves the prefab's own playback untouched.
        if (animationName.Length > 0) {
            effect.GetComponentInChildren<Animation>().PlayQueued(animationName);
        }

        // Every state of the first Animation found, including one just queued, gets the prefab's
        // speedScale; for example, 2.0 plays each clip at double speed.
        if (effectView.speedScale != 1.0f) {
            Animation animation = effect.GetComponentInChildren<Animation>();
            foreach (AnimationState s in animation) {
                s.speed = effectView.speedScale;
            }
        }

        return effect;
    }

    public void SetPositionToPlayer() {
        root.transform.localPosition = ViewManager.GetInstance().GetPlayerPiecePositionGUI(false);
    }
};

} // namespace GreatBattle {
