// Stand-in for the game engine (UnityEngine): Resources and AssetBundle load assets through the host's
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

		public TextAsset() { }

		public TextAsset(string text) { m_text = text ?? ""; }

		public string text { get { return m_text; } }
	}

	public sealed class AudioClip : Object
	{
	}

	public sealed class Font : Object
	{
	}

	public class AssetBundleCreateRequest : AsyncOperation
	{
		public AssetBundle assetBundle { get; internal set; }
	}

	public class AssetBundleRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}

	// A bundle file stands for its name only: its assets come from EngineHost.AssetLoader, asked with
	// "bundle-file-name/asset-name", with blank placeholders as for Resources.
	public sealed class AssetBundle : Object
	{
		static readonly List<AssetBundle> s_loaded = new List<AssetBundle>();

		AssetBundle(string name) { this.name = name; }

		public static AssetBundle LoadFromFile(string path)
		{
			if (!File.Exists(path)) return null;
			return Open(Path.GetFileName(path));
		}

		public static AssetBundle LoadFromMemory(byte[] binary)
		{
			return binary == null ? null : Open("memory");
		}

		public static AssetBundleCreateRequest LoadFromFileAsync(string path)
		{
			AssetBundleCreateRequest req = new AssetBundleCreateRequest { assetBundle = LoadFromFile(path) };
			EngineHost.s_operations.Add(req);
			return req;
		}

		public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary)
		{
			AssetBundleCreateRequest req = new AssetBundleCreateRequest { assetBundle = LoadFromMemory(binary) };
			EngineHost.s_operations.Add(req);
			return req;
		}

		static AssetBundle Open(string name)
		{
			AssetBundle b = new AssetBundle(name);
			s_loaded.Add(b);
			return b;
		}

		public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }

		public T LoadAsset<T>(string name) where T : Object { return LoadAsset(name, typeof(T)) as T; }

		public Object LoadAsset(string name, Type type)
		{
			string path = this.name + "/" + name;
			Object found = EngineHost.AssetLoader == null ? null : EngineHost.AssetLoader(path, type);
			return found ? found : Resources.Placeholder(path, type);
		}

		public AssetBundleRequest LoadAssetAsync(string name, Type type)
		{
			AssetBundleRequest req = new AssetBundleRequest { asset = LoadAsset(name, type) };
			EngineHost.s_operations.Add(req);
			return req;
		}

		public string[] GetAllAssetNames() { return new string[0]; }

		public void Unload(bool unloadAllLoadedObjects)
		{
			s_loaded.Remove(this);
			m_destroyed = true;
		}
	}
}
