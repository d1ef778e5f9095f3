// Stand-in for the game engine (UnityEngine): EngineHost is NOT part of the engine's surface. It is the
// stand-in's own handle for the host (start/ and the tests): it runs frames, builds scenes and assets
// through hooks the host sets, presses keys, and keeps the registry of live objects and scripts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineHost
	{
		// Called by SceneManager.LoadScene(name) after the old scene's objects are destroyed.
		public static Action<string> SceneBuilder;

		// Called by Resources.Load(path, type); returns the asset or null.
		public static Func<string, Type, Object> AssetLoader;

		// Makes the clip that an Animation without clips (one the host built in place of a prefab's) answers a
		// name with; clip data is not loaded, so the host may give it the events its art would carry.
		public static Func<string, AnimationClip> ClipMaker;

		internal static AnimationClip BlankClip(string name)
		{
			return ClipMaker != null ? ClipMaker(name) : new AnimationClip { name = name };
		}

		// Where Debug.* writes.
		public static TextWriter Log = Console.Out;

		static string s_dataRoot;

		// Root folder of persistentDataPath and PlayerPrefs (default: $GAME_DATA_DIR, else ./run/data).
		public static string DataRoot
		{
			get
			{
				if (s_dataRoot == null)
				{
					string env = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
					s_dataRoot = Path.GetFullPath(string.IsNullOrEmpty(env) ? Path.Combine("run", "data") : env);
				}
				return s_dataRoot;
			}
			set
			{
				s_dataRoot = value == null ? null : Path.GetFullPath(value);
				PlayerPrefs.Load();
			}
		}

		// Scene objects in creation order; assets (prefabs) apart, held weakly.
		static readonly List<GameObject> s_objects = new List<GameObject>();
		static readonly List<WeakReference<GameObject>> s_assets = new List<WeakReference<GameObject>>();
		// Components that have been in the scene, active: the ones a frame visits.
		static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		static readonly List<Animation> s_animations = new List<Animation>();
		static readonly List<ParticleSystem> s_particles = new List<ParticleSystem>();
		static readonly List<KeyValuePair<Object, float>> s_destroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();
		internal static readonly List<AsyncOperation> s_operations = new List<AsyncOperation>();
		internal static readonly List<WWW> s_requests = new List<WWW>();
		internal static readonly HashSet<KeyCode> s_keysDown = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_keysPressed = new HashSet<KeyCode>();
		internal static int s_suppressLifecycle;

		public static GameObject CreatePrefab(string name)
		{
			return new GameObject(name, true) { m_placeholder = true };
		}

		public static IEnumerable<GameObject> RootObjects
		{
			get
			{
				foreach (GameObject go in SceneObjects())
					if ((object)go.transform.m_parent == null) yield return go;
			}
		}

		// Requests the game has sent that have not been answered yet.
		public static int PendingRequests
		{
			get { lock (s_requests) return s_requests.FindAll(w => !w.isDone).Count; }
		}

		public static void PressKey(KeyCode key)
		{
			s_keysPressed.Add(key);
		}

		public static T AddFilled<T>(GameObject go) where T : Component
		{
			return (T)AddFilled(go, typeof(T));
		}

		public static Component AddFilled(GameObject go, Type type)
		{
			return AddFilled(go, type, 3);
		}

		// depth bounds the child objects made for Component and GameObject fields.
		internal static Component AddFilled(GameObject go, Type type, int depth)
		{
			Component c;
			s_suppressLifecycle++;
			try
			{
				int before = go.m_components.Count;
				c = go.AddComponentCore(type, false);
				// the component and the ones it required
				foreach (Component each in go.m_components.GetRange(before, go.m_components.Count - before)) Fill(go, each, depth);
			}
			finally
			{
				s_suppressLifecycle--;
			}
			Refresh(go);
			return c;
		}

		// Wires a fresh component's (or plain object's) empty fields as a scene or prefab would have.
		static void Fill(GameObject go, object target, int depth)
		{
			foreach (FieldInfo f in Object.AllFields(target.GetType()))
			{
				if (!Object.IsSerialized(f)) continue;
				Type t = f.FieldType;
				// The serializer makes each element of an array of a plain serializable class.
				Array given = f.GetValue(target) as Array;
				if (given != null && depth > 0 && IsPlain(t.GetElementType()))
					for (int i = 0; i < given.Length; i++)
						if (given.GetValue(i) == null) given.SetValue(Plain(go, t.GetElementType(), depth), i);
				if (f.GetValue(target) != null) continue;
				if (t == typeof(GameObject))
				{
					if (depth > 0) f.SetValue(target, Child(go, f.Name));
				}
				else if (typeof(Component).IsAssignableFrom(t))
				{
					if (depth <= 0 || t.IsAbstract || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)) continue;
					GameObject child = Child(go, f.Name);
					Component c = child.AddComponentCore(t, false);
					foreach (Component each in child.m_components.ToArray()) Fill(child, each, depth - 1);
					f.SetValue(target, c);
				}
				else if (t == typeof(string)) f.SetValue(target, "");
				else if (t.IsArray) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
				else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, Activator.CreateInstance(t));
				else if (depth > 0 && IsPlain(t)) f.SetValue(target, Plain(go, t, depth));
			}
		}

		static bool IsPlain(Type t)
		{
			return t.IsClass && !typeof(Object).IsAssignableFrom(t) && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
		}

		static object Plain(GameObject go, Type t, int depth)
		{
			object plain = Activator.CreateInstance(t, true);
			Fill(go, plain, depth - 1);
			return plain;
		}

		static GameObject Child(GameObject parent, string name)
		{
			GameObject child = new GameObject(name, parent.m_isAsset) { m_placeholder = true };
			child.transform.SetParentCore(parent.transform);
			return child;
		}

		// The question the device shows (showAlert2: title, message, its two buttons, the object and method its
		// answer goes to), null when none waits.
		public static string[] Alert;

		// A tap on the question's button (0 or 1): the device's message "Index0" or "Index1" to the named object.
		public static void AnswerAlert(int button)
		{
			string[] alert = Alert;
			Alert = null;
			GameObject.Find(alert[4])?.SendMessage(alert[5], "Index" + button);
		}

		// Sends OnApplicationQuit to the scripts, once.
		public static void Quit()
		{
			if (Application.s_quitRequested) return;
			Application.s_quitRequested = true;
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
				if (!mb.m_destroyed && !mb.m_gameObject.m_isAsset) Call(mb, "OnApplicationQuit");
		}

		// True once Application.Quit (or Quit here) has run.
		public static bool QuitRequested { get { return Application.s_quitRequested; } }

		// Sends OnApplicationPause(paused) to the scene's scripts.
		public static void Pause(bool paused)
		{
			SendToAll("OnApplicationPause", paused);
		}

		internal static void SendToAll(string method, object arg)
		{
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
				if (!mb.m_destroyed && mb.m_gameObject.IsLive) Call(mb, method, arg);
		}

		public static void Reset()
		{
			List<GameObject> all = new List<GameObject>(s_objects);
			foreach (WeakReference<GameObject> w in s_assets)
			{
				GameObject asset;
				if (w.TryGetTarget(out asset)) all.Add(asset);
			}
			foreach (GameObject go in all)
			{
				go.m_destroyed = true;
				foreach (Component c in go.m_components) c.m_destroyed = true;
			}
			s_objects.Clear();
			s_assets.Clear();
			s_behaviours.Clear();
			s_animations.Clear();
			s_particles.Clear();
			s_destroyQueue.Clear();
			s_operations.Clear();
			s_requests.Clear();
			s_keysDown.Clear();
			s_keysPressed.Clear();
			s_suppressLifecycle = 0;
			Coroutine.Clear();
			Time.Reset();
			SceneManagement.SceneManager.Reset();
			Resources.Reset();
			Application.s_quitRequested = false;
			Alert = null;
			Application.targetFrameRate = -1;
			Input.Reset();
			Random.seed = 0;
			PlayerPrefs.Load();
		}

		// One frame: time, Start, FixedUpdate, Update, timed things, coroutines, LateUpdate, async work, destroys.
		public static void Frame()
		{
			Time.Advance();
			s_keysDown.Clear();
			s_keysDown.UnionWith(s_keysPressed);
			s_keysPressed.Clear();

			foreach (MonoBehaviour mb in s_behaviours.ToArray())
			{
				if (mb.m_started || !Running(mb)) continue;
				mb.m_started = true;
				IEnumerator routine = Call(mb, "Start") as IEnumerator;
				if (routine != null && Running(mb)) mb.StartCoroutine(routine);
			}
			while (Time.NextFixedStep())
				Each("FixedUpdate");
			Each("Update");
			foreach (Animation a in s_animations.ToArray())
				if (!a.m_destroyed && a.m_enabled && a.m_gameObject.IsLive) a.Advance(Time.deltaTime);
			foreach (ParticleSystem p in s_particles.ToArray())
				if (!p.m_destroyed && p.m_gameObject.IsLive) p.Advance(Time.deltaTime);
			Coroutine.StepAll();
			Each("LateUpdate");

			WWW.WaitPending();
			SceneManagement.SceneManager.ProcessLoads();
			foreach (AsyncOperation op in s_operations.ToArray()) op.m_isDone = true;
			s_operations.Clear();

			foreach (KeyValuePair<Object, float> d in s_destroyQueue.ToArray())
			{
				if (d.Value > Time.time) continue;
				s_destroyQueue.Remove(d);
				if (!d.Key.m_destroyed) d.Key.DestroyNow();
			}
			s_objects.RemoveAll(go => go.m_destroyed);
			if (Time.frameCount % 300 == 0) s_assets.RemoveAll(w => { GameObject a; return !w.TryGetTarget(out a) || a.m_destroyed; });
			s_behaviours.RemoveAll(mb => mb.m_destroyed);
			s_animations.RemoveAll(a => a.m_destroyed);
			s_particles.RemoveAll(p => p.m_destroyed);
		}

		static bool Running(MonoBehaviour mb)
		{
			return !mb.m_destroyed && mb.m_enabledState && mb.m_gameObject.IsLive;
		}

		static void Each(string method)
		{
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
				if (mb.m_started && Running(mb)) Call(mb, method);
		}

		internal static void Register(GameObject go)
		{
			if (go.m_isAsset) s_assets.Add(new WeakReference<GameObject>(go));
			else s_objects.Add(go);
		}

		// An object moved between the scene and an asset (by SetParent); the scene list stays in creation order.
		internal static void Moved(GameObject go)
		{
			if (go.m_isAsset)
			{
				s_objects.Remove(go);
				s_assets.Add(new WeakReference<GameObject>(go));
				return;
			}
			int i = s_objects.FindIndex(o => o.m_id > go.m_id);
			s_objects.Insert(i < 0 ? s_objects.Count : i, go);
		}

		static void Register(Component c)
		{
			c.m_registered = true;
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb != null) s_behaviours.Add(mb);
			Animation a = c as Animation;
			if ((object)a != null) s_animations.Add(a);
			ParticleSystem p = c as ParticleSystem;
			if ((object)p != null) s_particles.Add(p);
		}

		// Scene objects (not assets, not destroyed), in creation order.
		internal static IEnumerable<GameObject> SceneObjects()
		{
			for (int i = 0; i < s_objects.Count; i++)
			{
				GameObject go = s_objects[i];
				if (!go.m_destroyed && !go.m_isAsset) yield return go;
			}
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			s_destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		// Destroys the scene's objects except those kept with DontDestroyOnLoad (before a new scene).
		internal static void ClearScene()
		{
			foreach (GameObject go in new List<GameObject>(RootObjects))
				if (!go.m_destroyed && !go.m_dontDestroyOnLoad) go.DestroyNow();
		}

		// Runs Awake / OnEnable / OnDisable for the object (and its children) as its state now asks.
		internal static void Refresh(GameObject go) { Refresh(go, true); }

		internal static void Refresh(GameObject go, bool children)
		{
			if (s_suppressLifecycle > 0 || go.m_destroyed) return;
			foreach (Component c in go.m_components.ToArray())
			{
				if (!c.m_registered && !c.m_destroyed && go.IsLive) Register(c);
				Behaviour b = c as Behaviour;
				if ((object)b == null || b.m_destroyed) continue;
				MonoBehaviour mb = b as MonoBehaviour;
				// A script whose Awake is still running is finished by the outer call.
				if ((object)mb != null && mb.m_inAwake) continue;
				if ((object)mb != null && !mb.m_awoken && go.IsLive)
				{
					mb.m_awoken = true;
					mb.m_inAwake = true;
					try
					{
						Call(mb, "Awake");
					}
					finally
					{
						mb.m_inAwake = false;
					}
				}
				bool want = !b.m_destroyed && b.m_enabled && go.IsLive;
				if (want && !b.m_enabledState)
				{
					b.m_enabledState = true;
					if ((object)mb != null) Call(mb, "OnEnable");
				}
				else if (!want && b.m_enabledState)
				{
					b.m_enabledState = false;
					if ((object)mb != null) Call(mb, "OnDisable");
				}
				if ((object)mb != null && !go.IsLive) mb.StopAllCoroutines();
			}
			if (!children) return;
			foreach (Transform t in go.transform.m_children.ToArray()) Refresh(t.m_gameObject, true);
		}

		// OnDisable for everything enabled under the object, before it is destroyed.
		internal static void Deactivate(GameObject go)
		{
			foreach (Transform t in go.transform.m_children.ToArray()) Deactivate(t.m_gameObject);
			foreach (Component c in go.m_components.ToArray()) Disable(c);
		}

		internal static void Disable(Component c)
		{
			Behaviour b = c as Behaviour;
			if ((object)b == null) return;
			MonoBehaviour mb = b as MonoBehaviour;
			if (b.m_enabledState)
			{
				b.m_enabledState = false;
				if ((object)mb != null) Call(mb, "OnDisable");
			}
			if ((object)mb != null) mb.StopAllCoroutines();
		}

		// A method of that name declared by the type or a base (any accessibility); the most derived wins.
		internal static MethodInfo FindMethod(Type type, string name)
		{
			Dictionary<string, MethodInfo> byName;
			if (!s_methods.TryGetValue(type, out byName)) s_methods[type] = byName = new Dictionary<string, MethodInfo>();
			MethodInfo found;
			if (byName.TryGetValue(name, out found)) return found;
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1 &&
						(found == null || m.GetParameters().Length < found.GetParameters().Length)) found = m;
			byName[name] = found;
			return found;
		}

		internal static object Call(MonoBehaviour mb, string name, params object[] args)
		{
			MethodInfo m = FindMethod(mb.GetType(), name);
			if (m == null) return null;
			return Invoke(mb, m, m.GetParameters().Length == 0 ? null : args);
		}

		// Runs a script's method; what it throws is logged and the frame goes on.
		internal static object Invoke(object target, MethodInfo m, object[] args)
		{
			ParameterInfo[] ps = m.GetParameters();
			if (ps.Length == 1)
			{
				object v = args == null || args.Length == 0 ? null : args[0];
				Type pt = ps[0].ParameterType;
				if (v == null && pt.IsValueType) v = Activator.CreateInstance(pt);
				args = new object[] { v };
			}
			try
			{
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			return null;
		}
	}
}
