// Stand-in for the game engine (UnityEngine): GameObject, a named, active-or-not node carrying
// components, in the scene or (as a prefab asset) outside it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal bool m_activeSelf = true;
		internal bool m_isAsset;
		internal bool m_dontDestroyOnLoad;
		// Made by the stand-in in place of scene or prefab data: asked for a component it lacks, it gets one.
		internal bool m_placeholder;
		readonly Transform m_transform;

		/// <summary>
		/// Any string is accepted as a tag here; Unity throws when a tag is set that is not defined
		/// in the project's tag list.
		/// </summary>
		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, false) { }

		internal GameObject(string name, bool asset)
		{
			this.name = name;
			m_isAsset = asset;
			m_transform = new Transform();
			m_transform.m_gameObject = this;
			m_components.Add(m_transform);
			EngineHost.Register(this);
		}

		public Transform transform { get { return m_transform; } }

		public GameObject gameObject { get { return this; } }

		public bool activeSelf { get { return m_activeSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_transform; (object)t != null; t = t.m_parent)
					if (!t.m_gameObject.m_activeSelf) return false;
				return true;
			}
		}

		// In the scene, active, not destroyed: scripts on it get their callbacks.
		internal bool IsLive
		{
			get { return !m_destroyed && !m_isAsset && activeInHierarchy; }
		}

		public void SetActive(bool value)
		{
			// On a destroyed object the call does nothing here, while Unity throws a
			// MissingReferenceException.
			if (m_activeSelf == value || m_destroyed) return;
			m_activeSelf = value;
			EngineHost.Refresh(this);
		}

		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			bool rooted = name.StartsWith("/");
			string path = rooted ? name.Substring(1) : name;
			int slash = path.IndexOf('/');
			string first = slash < 0 ? path : path.Substring(0, slash);
			foreach (GameObject go in EngineHost.SceneObjects())
			{
				if (go.name != first || !go.activeInHierarchy) continue;
				if (rooted && (object)go.m_transform.m_parent != null) continue;
				if (slash < 0) return go;
				Transform t = go.m_transform.Find(path.Substring(slash + 1));
				if ((object)t != null && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			return null;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponentCore(typeof(T), true);
		}

		internal Component AddComponentCore(Type type, bool lifecycle, bool addRequired = true)
		{
			// Unity throws a MissingReferenceException here rather than an
			// InvalidOperationException.
			if (m_destroyed) throw new InvalidOperationException("AddComponent on a destroyed GameObject");
			// A clone copies its original's components one by one; those already met the requirements.
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				Type r = req.m_Type0;
				if (addRequired && r != null && r != type && (object)GetComponent(r) == null && !r.IsAbstract) AddComponentCore(r, lifecycle);
			}
			if (type == typeof(Transform)) return m_transform;
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_gameObject = this;
			m_components.Add(c);
			if (lifecycle) EngineHost.Refresh(this, false);
			return c;
		}

		public Component GetComponent(Type type) { return m_transform.GetComponent(type); }

		public T GetComponent<T>() { return m_transform.GetComponent<T>(); }

		public T[] GetComponents<T>() { return m_transform.GetComponents<T>(); }

		public T GetComponentInChildren<T>() { return m_transform.GetComponentInChildren<T>(); }

		public T GetComponentInChildren<T>(bool includeInactive) { return m_transform.GetComponentInChildren<T>(includeInactive); }

		public T[] GetComponentsInChildren<T>() { return m_transform.GetComponentsInChildren<T>(); }

		public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_transform.GetComponentsInChildren<T>(includeInactive); }

		public void SendMessage(string methodName) { m_transform.SendMessage(methodName); }

		public void SendMessage(string methodName, object value) { m_transform.SendMessage(methodName, value); }

		public void SendMessage(string methodName, SendMessageOptions options) { m_transform.SendMessage(methodName, options); }

		public void SendMessage(string methodName, object value, SendMessageOptions options) { m_transform.SendMessage(methodName, value, options); }

		internal override void DestroyNow()
		{
			if (m_destroyed) return;
			// Callbacks first (children too), then the objects go.
			EngineHost.Deactivate(this);
			foreach (Transform child in m_transform.m_children.ToArray()) child.m_gameObject.DestroyNow();
			foreach (Component c in m_components.ToArray()) c.DestroyNow();
			m_transform.m_destroyed = true;
			if ((object)m_transform.m_parent != null) m_transform.m_parent.m_children.Remove(m_transform);
			m_destroyed = true;
		}
	}
}
