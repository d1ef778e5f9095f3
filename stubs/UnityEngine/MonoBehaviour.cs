// Stand-in for the game engine (UnityEngine): MonoBehaviour, the base of scripts; its callbacks
// (Awake, OnEnable, Start, Update ...) are found by name and run by EngineHost.
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool m_awoken;
		internal bool m_started;
		internal bool m_inAwake;
		internal readonly System.Collections.Generic.List<Coroutine> m_routines = new System.Collections.Generic.List<Coroutine>();

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return StartRoutine(routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = EngineHost.FindMethod(GetType(), methodName);
			if (m == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			object[] args = m.GetParameters().Length == 0 ? null : new object[] { value };
			IEnumerator routine = EngineHost.Invoke(this, m, args) as IEnumerator;
			return routine == null ? null : StartRoutine(routine, methodName);
		}

		Coroutine StartRoutine(IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			if (m_destroyed || !m_gameObject.IsLive)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			return Coroutine.Start(this, routine, methodName);
		}

		public void StopCoroutine(IEnumerator routine)
		{
			Coroutine.Stop(this, c => c.m_root == routine);
		}

		public void StopCoroutine(string methodName)
		{
			Coroutine.Stop(this, c => c.m_methodName == methodName);
		}

		public void StopAllCoroutines()
		{
			Coroutine.Stop(this, c => true);
		}
	}
}
