// Stand-in for the game engine (UnityEngine): Resources (and AssetBundle) load assets through the host's
// EngineHost.AssetLoader; plain assets it does not supply are blank placeholders of the asked type.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> s_placeholders = new Dictionary<string, Object>();

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		public static Object Load(string path, Type systemTypeInstance)
		{
			Object found = null;
			if (EngineHost.AssetLoader != null) found = EngineHost.AssetLoader(path, systemTypeInstance);
			if (found) return found;
			return Placeholder(path, systemTypeInstance);
		}

		// A blank asset of a plain type (texture, material, text ...); none for GameObject or an unnamed type.
		internal static Object Placeholder(string path, Type type)
		{
			if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) || type.IsAbstract) return null;
			string key = type.FullName + ":" + path;
			Object o;
			if (s_placeholders.TryGetValue(key, out o) && o) return o;
			o = (Object)Activator.CreateInstance(type, true);
			o.name = Path.GetFileName(path);
			s_placeholders[key] = o;
			return o;
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			AsyncOperation op = new AsyncOperation();
			EngineHost.s_operations.Add(op);
			return op;
		}

		internal static void Reset() { s_placeholders.Clear(); }
	}

	public class TextAsset : Object
	{
		readonly string m_text = "";

		TextAsset() { }

		// For the host's EngineHost.AssetLoader, to hand out a text asset with content.
		public TextAsset(string text) { m_text = text ?? ""; }

		public string text { get { return m_text; } }
	}

	public sealed class AudioClip : Object
	{
	}

	public sealed class Font : Object
	{
	}

	// A bundle's data is not read: its assets come by name through EngineHost.AssetLoader, as for Resources.
	public sealed class AssetBundle : Object
	{
		AssetBundle() { }

		public static AssetBundle LoadFromMemory(byte[] binary)
		{
			return binary == null || binary.Length == 0 ? null : new AssetBundle();
		}

		public Object LoadAsset(string name) { return Resources.Load(name); }

		public void Unload(bool unloadAllLoadedObjects) { m_destroyed = true; }
	}
}
