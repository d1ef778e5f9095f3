// Stand-in for the game engine (UnityEngine): Component and Behaviour, with the component look-ups
// (GetComponent(s), InChildren, InParent) and SendMessage by method name.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public class Component : Object
	{
		internal GameObject m_gameObject;
		// Known to EngineHost's frame (set the first time it is in the scene, active).
		internal bool m_registered;

		public GameObject gameObject { get { return m_gameObject; } }

		public Transform transform { get { return m_gameObject.transform; } }

		public override string name
		{
			get { return m_gameObject.name; }
			set { m_gameObject.name = value; }
		}

		public string tag
		{
			get { return m_gameObject.tag; }
			set { m_gameObject.tag = value; }
		}

		/// <summary>
		/// Compares the names only, so an undefined tag just gives false, unlike Unity, which logs
		/// an error for a tag that is not defined.
		/// </summary>
		public bool CompareTag(string tag) { return m_gameObject.tag == tag; }

		internal override void DestroyNow()
		{
			// Destroying a Transform is skipped silently here, unlike Unity, which refuses it and
			// logs an error.
			if (m_destroyed || this is Transform) return;
			EngineHost.Disable(this);
			MonoBehaviour mb = this as MonoBehaviour;
			if ((object)mb != null && mb.m_awoken) EngineHost.Call(mb, "OnDestroy");
			m_destroyed = true;
			m_gameObject.m_components.Remove(this);
		}

		static bool Match(Component c, Type type) { return !c.m_destroyed && type.IsInstanceOfType(c); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_gameObject.m_components)
				if (Match(c, type)) return c;
			return Placeholder(type);
		}

		// What a scene or prefab would have carried: a placeholder object asked for a concrete component gets it.
		Component Placeholder(Type type)
		{
			if (!m_gameObject.m_placeholder || m_destroyed || type.IsAbstract || !typeof(Component).IsAssignableFrom(type)
				|| type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour)) return null;
			// An object collides in 3D or in 2D, not both.
			if ((typeof(Collider2D).IsAssignableFrom(type) && m_gameObject.GetComponents<Collider>().Length > 0)
				|| (typeof(Collider).IsAssignableFrom(type) && m_gameObject.GetComponents<Collider2D>().Length > 0)) return null;
			return EngineHost.AddFilled(m_gameObject, type, 0);
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			foreach (Component c in m_gameObject.m_components)
				if (Match(c, typeof(T))) list.Add((T)(object)c);
			return list.ToArray();
		}

		// Depth first, this object first; inactive objects only when asked.
		static void Collect(Transform t, Type type, bool includeInactive, List<Component> list, bool firstOnly)
		{
			if (!includeInactive && !t.m_gameObject.activeInHierarchy) return;
			foreach (Component c in t.m_gameObject.m_components)
			{
				if (!Match(c, type)) continue;
				list.Add(c);
				if (firstOnly) return;
			}
			foreach (Transform child in t.m_children)
			{
				if (firstOnly && list.Count > 0) return;
				Collect(child, type, includeInactive, list, firstOnly);
			}
		}

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			List<Component> list = new List<Component>();
			Collect(transform, typeof(T), includeInactive, list, true);
			return list.Count > 0 ? (T)(object)list[0] : (T)(object)Placeholder(typeof(T));
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<Component> list = new List<Component>();
			Collect(transform, typeof(T), includeInactive, list, false);
			T[] result = new T[list.Count];
			for (int i = 0; i < result.Length; i++) result[i] = (T)(object)list[i];
			return result;
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; (object)t != null; t = t.m_parent)
			{
				if (!t.m_gameObject.activeInHierarchy) continue;
				Component c = t.GetComponent(typeof(T));
				if ((object)c != null) return (T)(object)c;
			}
			return default(T);
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }

		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }

		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Deliver(m_gameObject, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		// Calls the method of that name on every script of the object that has one; true if any had it.
		internal static bool Deliver(GameObject go, string methodName, object value)
		{
			bool any = false;
			foreach (Component c in go.m_components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb == null || mb.m_destroyed) continue;
				MethodInfo m = EngineHost.FindMethod(mb.GetType(), methodName);
				if (m == null) continue;
				any = true;
				ParameterInfo[] ps = m.GetParameters();
				object[] args = ps.Length == 0 ? null : new object[] { value };
				if (ps.Length > 1) continue;
				object result = EngineHost.Invoke(mb, m, args);
				System.Collections.IEnumerator routine = result as System.Collections.IEnumerator;
				if (routine != null) mb.StartCoroutine(routine);
			}
			return any;
		}
	}

	public class Behaviour : Component
	{
		internal bool m_enabled = true;
		// OnEnable has run and OnDisable not yet.
		internal bool m_enabledState;

		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled == value) return;
				m_enabled = value;
				if (!m_destroyed) EngineHost.Refresh(m_gameObject, false);
			}
		}

		public bool isActiveAndEnabled { get { return m_enabled && m_gameObject.activeInHierarchy; } }
	}
}
