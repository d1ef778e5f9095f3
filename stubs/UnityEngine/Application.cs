// Stand-in for the game engine (UnityEngine): the application, screen, device and input, as plain
// values; Debug writes to EngineHost.Log.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		internal static bool s_quitRequested;

		public static bool isPlaying { get { return true; } }

		public static int targetFrameRate = -1;

		// A folder under EngineHost.DataRoot, created on demand.
		public static string persistentDataPath
		{
			get { return Directory.CreateDirectory(Path.Combine(EngineHost.DataRoot, "persistent")).FullName; }
		}

		public static string streamingAssetsPath
		{
			get { return Directory.CreateDirectory(Path.Combine(EngineHost.DataRoot, "StreamingAssets")).FullName; }
		}

		/// <summary>
		/// Only logs the address, unlike Unity, which hands it to the device to open.
		/// </summary>
		public static void OpenURL(string url)
		{
			Debug.Log("Application.OpenURL: " + url);
		}

		// Sends OnApplicationQuit and leaves a flag the host reads (EngineHost.QuitRequested).
		public static void Quit()
		{
			Debug.Log("Application.Quit");
			EngineHost.Quit();
		}
	}

	public static class Screen
	{
		/// <summary>
		/// Screen size and dpi are fixed numbers, unlike Unity, which reports the real display or
		/// window.
		/// </summary>
		public static int width { get { return 640; } }

		public static int height { get { return 1136; } }

		public static float dpi { get { return 326f; } }
	}

	public static class SystemInfo
	{
		public static string deviceModel { get { return "Stand-in device"; } }

		public static string operatingSystem { get { return "Linux stand-in"; } }

		public static bool supportsGyroscope { get { return false; } }
	}

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
		Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean,
		Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
		Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
	}

	public enum KeyCode { Escape = 27 }

	public enum TouchPhase { Began, Moved, Stationary, Ended }

	public struct Touch
	{
		public TouchPhase phase { get; set; }

		public Vector2 position { get; set; }
	}

	public class Gyroscope
	{
		public bool enabled { get; set; }

		public float updateInterval { get; set; }
	}

	public static class Input
	{
		static Gyroscope s_gyro = new Gyroscope();

		public static Gyroscope gyro { get { return s_gyro; } }

		// The host presses keys with EngineHost.PressKey; down during the next frame only.
		public static bool GetKeyDown(KeyCode key) { return EngineHost.s_keysDown.Contains(key); }

		/// <summary>
		/// No mouse or touch input ever arrives here: the button is never down and touchCount stays
		/// 0, so GetTouch throws for every index.
		/// </summary>
		public static bool GetMouseButtonDown(int button) { return false; }

		public static int touchCount { get { return 0; } }

		public static Touch GetTouch(int index) { throw new ArgumentException("Index out of bounds."); }

		internal static void Reset() { s_gyro = new Gyroscope(); }
	}

	public enum AndroidActivityIndicatorStyle { Small = 2 }

	public static class Handheld
	{
		public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style) { }

		public static void StartActivityIndicator() { }

		public static void StopActivityIndicator() { }
	}

	public static class Debug
	{
		static void Write(string level, object message)
		{
			TextWriter log = EngineHost.Log;
			if (log == null) return;
			lock (log) log.WriteLine(level + message);
		}

		public static void Log(object message) { Write("", message); }

		public static void LogWarning(object message) { Write("Warning: ", message); }

		public static void LogError(object message) { Write("Error: ", message); }

		public static void LogException(Exception exception) { Write("Exception: ", exception); }

		public static void Assert(bool condition)
		{
			if (!condition) Write("Assertion failed", "");
		}
	}

	public static class Profiler
	{
		public static uint usedHeapSize { get { return (uint)Math.Min(GC.GetTotalMemory(false), uint.MaxValue); } }
	}

	public static class GUI
	{
		// Nothing is drawn.
		public static void Label(Rect position, string text) { }
	}
}
