/*
 * Base for event popups that close by playing a named closing clip and then destroying the whole
 * effect root.
 */
using UnityEngine;

namespace GreatBattle
{
public class GreatBattleShowEventView : EffectView {
    /// <summary>
    /// Protected so subclasses can substitute their own closing clip.
    /// </summary>
    protected string _closeAnimationName = "GreatBattle_ShowEvent_Close";

    public void SetCalback(System.Action callback) {
        base.SetCalback(callback);
    }

    public void Close() {
        Animation animation = GetComponentInChildren<Animation>();
        // Stopping first lets the queued close clip start at once instead of waiting for the
        // current clip.
        animation.Stop();
        animation.PlayQueued(_closeAnimationName);
    }

    public void OnCloseFinished() {
        Destroy(root);
    }
};

} // namespace GreatBattle {
