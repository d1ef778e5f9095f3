// Stand-in for the game engine (UnityEngine): Object, the base of everything the engine owns, with
// its null-on-destroyed equality, Destroy, Instantiate, FindObjectOfType and DontDestroyOnLoad.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int s_nextId;
		internal readonly int m_id = ++s_nextId;
		internal bool m_destroyed;
		string m_name = "";

		public virtual string name
		{
			get { return m_name; }
			set { m_name = value ?? ""; }
		}

		static bool IsNull(Object o) { return (object)o == null || o.m_destroyed; }

		public static bool operator ==(Object x, Object y)
		{
			bool xn = IsNull(x), yn = IsNull(y);
			if (xn || yn) return xn && yn;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y) { return !(x == y); }

		public static implicit operator bool(Object exists) { return !IsNull(exists); }

		public override bool Equals(object other)
		{
			if (other == null) return m_destroyed;
			Object o = other as Object;
			return (object)o != null && this == o;
		}

		public override int GetHashCode() { return m_id; }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		// Called when the object is really destroyed (engine's own clean-up; components run OnDestroy).
		internal virtual void DestroyNow()
		{
			m_destroyed = true;
		}

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			EngineHost.ScheduleDestroy(obj, t);
		}

		public static void DestroyObject(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (IsNull(obj)) return;
			obj.DestroyNow();
		}

		public static void DontDestroyOnLoad(Object target)
		{
			if (IsNull(target)) return;
			GameObject go = target as GameObject;
			if ((object)go == null && target is Component) go = ((Component)target).gameObject;
			if ((object)go != null) go.transform.root.gameObject.m_dontDestroyOnLoad = true;
		}

		public static Object FindObjectOfType(Type type)
		{
			// Returns the first match in the order the scene lists its objects; Unity makes no
			// promise about which match comes back.
			foreach (Object o in FindAll(type)) return o;
			return null;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> list = new List<T>();
			foreach (Object o in FindAll(typeof(T))) list.Add((T)o);
			return list.ToArray();
		}

		// Active scene objects (and their components) of the given type, in creation order.
		static IEnumerable<Object> FindAll(Type type)
		{
			foreach (GameObject go in EngineHost.SceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsAssignableFrom(typeof(GameObject))) { yield return go; continue; }
				foreach (Component c in go.m_components.ToArray())
				{
					if (!c.m_destroyed && type.IsInstanceOfType(c)) yield return c;
				}
			}
		}

		public static Object Instantiate(Object original)
		{
			return Clone(original, null, false, Vector3.zero, Quaternion.identity);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Clone(original, null, true, position, rotation);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Clone(original, null, false, Vector3.zero, Quaternion.identity);
		}

		static Object Clone(Object original, Transform parent, bool place, Vector3 position, Quaternion rotation)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject go = original as GameObject;
			Component comp = original as Component;
			if ((object)comp != null) go = comp.gameObject;
			if ((object)go == null)
			{
				// Assets (materials, textures ...): a copy of the same kind with the same values.
				Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
				foreach (FieldInfo f in AllFields(original.GetType())) f.SetValue(copy, f.GetValue(original));
				copy.m_name = original.m_name + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			EngineHost.s_suppressLifecycle++;
			GameObject clone;
			try
			{
				clone = CloneTree(go, map);
				clone.name = go.name + "(Clone)";
				if (place)
				{
					clone.transform.position = position;
					clone.transform.rotation = rotation;
				}
				if ((object)parent != null) clone.transform.SetParent(parent, false);
				foreach (KeyValuePair<Object, Object> kv in map)
				{
					Component src = kv.Key as Component;
					if ((object)src != null && !(src is Transform)) CopyFields(src, kv.Value, map);
				}
			}
			finally
			{
				EngineHost.s_suppressLifecycle--;
			}
			EngineHost.Refresh(clone);
			if ((object)comp != null) return map[comp];
			return clone;
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
		{
			GameObject dst = new GameObject(src.name);
			map[src] = dst;
			map[src.transform] = dst.transform;
			dst.m_activeSelf = src.m_activeSelf;
			dst.m_placeholder = src.m_placeholder;
			dst.tag = src.tag;
			dst.layer = src.layer;
			Transform st = src.transform, dt = dst.transform;
			dt.m_localPosition = st.m_localPosition;
			dt.m_localRotation = st.m_localRotation;
			dt.m_localScale = st.m_localScale;
			foreach (Component c in src.m_components)
			{
				if (c is Transform || c.m_destroyed) continue;
				Component n = dst.AddComponentCore(c.GetType(), false, false);
				Behaviour b = c as Behaviour;
				if ((object)b != null) ((Behaviour)n).m_enabled = b.m_enabled;
				map[c] = n;
			}
			foreach (Transform child in st.m_children.ToArray())
			{
				if (child.m_destroyed) continue;
				GameObject cc = CloneTree(child.gameObject, map);
				cc.transform.SetParentCore(dt);
			}
			return dst;
		}

		// Every instance field of a type and its bases, up to (not including) the engine's own classes.
		internal static IEnumerable<FieldInfo> AllFields(Type t)
		{
			for (; t != null && t != typeof(object); t = t.BaseType)
			{
				bool engine = t.Assembly == typeof(Object).Assembly && t.Namespace == "UnityEngine" &&
					(t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour));
				if (engine) yield break;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					yield return f;
			}
		}

		// The fields the engine keeps for a script: public or [SerializeField], not static, readonly or
		// [NonSerialized], of a type it can keep.
		internal static bool IsSerialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
			if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) return false;
			return Keeps(f.FieldType);
		}

		// Numbers, strings, enums, the engine's objects, structs, the project's [Serializable] classes,
		// and arrays / lists of those; not delegates, interfaces or the runtime's other collections.
		internal static bool Keeps(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && Keeps(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Keeps(t.GetGenericArguments()[0]);
			if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
			// Every struct outside the System namespaces counts as kept here, while Unity keeps a
			// project's own struct only if it is marked [Serializable].
			if (t.IsValueType) return true;
			return t.IsClass && t.IsSerializable && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t);
		}

		static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in AllFields(src.GetType()))
			{
				if (!IsSerialized(f)) continue;
				f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
			}
		}

		// A serialized value as the clone gets it: references into the cloned hierarchy point at the
		// clones, arrays / lists / plain [Serializable] classes are copied, anything else is shared.
		static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
		{
			if (v == null) return null;
			Object o = v as Object;
			if ((object)o != null)
			{
				Object m;
				return map.TryGetValue(o, out m) ? m : o;
			}
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string || depth > 8) return v;
			if (t.IsArray)
			{
				Array a = (Array)v;
				Array n = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
				return n;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList n = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) n.Add(CopyValue(e, map, depth + 1));
				return n;
			}
			if (Keeps(t) && !t.IsValueType && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
			{
				object n = Activator.CreateInstance(t, true);
				foreach (FieldInfo f in AllFields(t))
				{
					// Every instance field of a nested [Serializable] class is copied here,
					// private ones too, and delegates bound to a cloned object are rebound to its
					// clone; Unity copies only public or [SerializeField] fields and never carries
					// delegates over.
					if (f.IsStatic || f.IsNotSerialized) continue;
					object fv = f.GetValue(v);
					Delegate d = fv as Delegate;
					Object target = d == null ? null : d.Target as Object;
					Object mapped;
					if ((object)target != null && map.TryGetValue(target, out mapped))
						fv = Delegate.CreateDelegate(d.GetType(), mapped, d.Method);
					else if (d == null) fv = CopyValue(fv, map, depth + 1);
					f.SetValue(n, fv);
				}
				return n;
			}
			return v;
		}
	}
}
