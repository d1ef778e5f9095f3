// Stand-in for the game engine (UnityEngine): scene loading (the host's EngineHost.SceneBuilder builds a
// scene's objects) and AsyncOperation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		internal bool m_isDone;

		public bool isDone { get { return m_isDone; } }
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		readonly string m_name;

		internal Scene(string name) { m_name = name; }

		public string name { get { return m_name ?? ""; } }
	}

	public static class SceneManager
	{
		static string s_active = "";
		static readonly List<KeyValuePair<string, AsyncOperation>> s_pending = new List<KeyValuePair<string, AsyncOperation>>();
		static readonly List<string> s_levels = new List<string>();

		public static Scene GetActiveScene() { return new Scene(s_active); }

		// The load happens during the next frame (EngineHost.Frame).
		public static void LoadScene(string sceneName)
		{
			s_pending.Add(new KeyValuePair<string, AsyncOperation>(sceneName, null));
		}

		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			AsyncOperation op = new AsyncOperation();
			s_pending.Add(new KeyValuePair<string, AsyncOperation>(sceneName, op));
			return op;
		}

		internal static void ProcessLoads()
		{
			while (s_pending.Count > 0)
			{
				KeyValuePair<string, AsyncOperation> load = s_pending[0];
				s_pending.RemoveAt(0);
				EngineHost.ClearScene();
				s_active = load.Key;
				if (!s_levels.Contains(load.Key)) s_levels.Add(load.Key);
				try
				{
					if (EngineHost.SceneBuilder != null) EngineHost.SceneBuilder(load.Key);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
				// The level number sent with OnLevelWasLoaded is this scene name's place in the
				// order of first loads, starting at 0. Unity instead passes the scene's build
				// index.
				EngineHost.SendToAll("OnLevelWasLoaded", s_levels.IndexOf(load.Key));
				if (load.Value != null) load.Value.m_isDone = true;
			}
		}

		internal static void Reset()
		{
			s_active = "";
			s_pending.Clear();
			s_levels.Clear();
		}
	}
}
