// Stand-in for the game engine (UnityEngine): PlayerPrefs, kept in a file under EngineHost.DataRoot
// (written on every change) and read back on the next run.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		// key -> [kind ("i", "f", "s"), value]
		static Dictionary<string, string[]> s_values;

		static string FilePath { get { return Path.Combine(EngineHost.DataRoot, "PlayerPrefs.json"); } }

		static Dictionary<string, string[]> Values
		{
			get
			{
				if (s_values == null) Load();
				return s_values;
			}
		}

		internal static void Load()
		{
			s_values = new Dictionary<string, string[]>();
			if (!File.Exists(FilePath)) return;
			try
			{
				s_values = JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(FilePath)) ?? s_values;
			}
			catch (JsonException e)
			{
				Debug.LogException(e);
			}
		}

		public static void Save()
		{
			Directory.CreateDirectory(EngineHost.DataRoot);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
		}

		static void Set(string key, string kind, string value)
		{
			Values[key] = new string[] { kind, value };
			// Each change is written to the file at once here, while Unity keeps changes in memory
			// until Save is called or the application quits.
			Save();
		}

		static string Get(string key, string kind)
		{
			string[] v;
			return Values.TryGetValue(key, out v) && v.Length == 2 && v[0] == kind ? v[1] : null;
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }

		public static void DeleteKey(string key)
		{
			if (Values.Remove(key)) Save();
		}

		public static void SetInt(string key, int value) { Set(key, "i", value.ToString(CultureInfo.InvariantCulture)); }

		public static int GetInt(string key) { return GetInt(key, 0); }

		public static int GetInt(string key, int defaultValue)
		{
			string v = Get(key, "i");
			return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture);
		}

		public static void SetFloat(string key, float value) { Set(key, "f", value.ToString("R", CultureInfo.InvariantCulture)); }

		public static float GetFloat(string key) { return GetFloat(key, 0f); }

		public static float GetFloat(string key, float defaultValue)
		{
			string v = Get(key, "f");
			return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture);
		}

		public static void SetString(string key, string value) { Set(key, "s", value ?? ""); }

		public static string GetString(string key) { return GetString(key, ""); }

		public static string GetString(string key, string defaultValue)
		{
			return Get(key, "s") ?? defaultValue;
		}
	}
}
