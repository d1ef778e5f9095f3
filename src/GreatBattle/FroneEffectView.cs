/*
 * Spawns the named effect prefab, links its FroneEffectView to the spawned root and to an optional
 * callback, and adds it to the view manager as a front view. It then optionally queues a named
 * animation and applies the component's speed scale.
 */
namespace GreatBattle
{
  public class FroneEffectView : EffectView
  {
    public FroneEffectView()
    {
    }

    public static UnityEngine.GameObject PlayEffect(string effectName, System.Action callback = null, string animationName = "")
    {
      UnityEngine.GameObject gameObject = UnityEngine.Object.Instantiate<UnityEngine.GameObject>(ResourceManager.GetInstance().GetEffect(effectName));
      FroneEffectView componentInChildren = gameObject.GetComponentInChildren<FroneEffectView>();
      componentInChildren.root = gameObject;
      if (callback != null)
        componentInChildren.SetCalback(callback);
      ViewManager.GetInstance().AddFrontView(gameObject);
      if (animationName.Length > 0)
        gameObject.GetComponentInChildren<UnityEngine.Animation>().PlayQueued(animationName);
      // A speedScale of exactly 1.0 is normal speed, so this loop runs only when the prefab sets
      // another value. It then sets that speed on every AnimationState that the child Animation
      // enumerates.
      if ((double) componentInChildren.speedScale != 1.0)
      {
        foreach (UnityEngine.AnimationState animationState in gameObject.GetComponentInChildren<UnityEngine.Animation>())
          animationState.speed = componentInChildren.speedScale;
      }
      return gameObject;
    }
  }
}
