// Stand-in for the game engine (UnityEngine.EventSystems): ExecuteEvents calls a handler interface on
// the target object's scripts.
using UnityEngine;

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }

	public class BaseEventData { }

	public static class ExecuteEvents
	{
		public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

		// Runs the function on every enabled script of the target that implements T; true if any did.
		public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
		{
			if (target == null || !target.activeInHierarchy) return false;
			bool any = false;
			foreach (Component c in target.GetComponents<Component>())
			{
				Behaviour b = c as Behaviour;
				if (!(c is T) || (b != null && !b.isActiveAndEnabled)) continue;
				any = true;
				try
				{
					functor((T)(object)c, eventData);
				}
				catch (System.Exception e)
				{
					Debug.LogException(e);
				}
			}
			return any;
		}
	}
}
