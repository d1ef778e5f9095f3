// Stand-in for the game engine (UnityEngine): Time, advancing by a fixed step (1/30 s) each frame.
namespace UnityEngine
{
	public static class Time
	{
		const float Step = 1f / 30f;

		static float s_timeScale = 1f;
		static float s_fixedTime;
		static bool s_inFixedStep;

		public static int frameCount { get; private set; }

		public static float time { get; private set; }

		public static float unscaledDeltaTime { get; private set; }

		public static float realtimeSinceStartup { get; private set; }

		public static float unscaledTime { get; private set; }

		static float s_deltaTime;

		public static float deltaTime { get { return s_inFixedStep ? fixedDeltaTime : s_deltaTime; } }

		public static float fixedDeltaTime { get { return 0.02f; } }

		public static float timeScale
		{
			get { return s_timeScale; }
			set { s_timeScale = value < 0f ? 0f : value; }
		}

		internal static void Advance()
		{
			frameCount++;
			unscaledDeltaTime = Step;
			s_deltaTime = Step * s_timeScale;
			time += s_deltaTime;
			realtimeSinceStartup += Step;
			unscaledTime += Step;
		}

		// True while a fixed step (FixedUpdate) is due in this frame; steps of fixedDeltaTime in game time.
		internal static bool NextFixedStep()
		{
			if (s_fixedTime + fixedDeltaTime > time)
			{
				s_inFixedStep = false;
				return false;
			}
			s_fixedTime += fixedDeltaTime;
			s_inFixedStep = true;
			return true;
		}

		internal static void Reset()
		{
			frameCount = 0;
			time = 0f;
			unscaledDeltaTime = 0f;
			realtimeSinceStartup = 0f;
			unscaledTime = 0f;
			s_deltaTime = 0f;
			s_timeScale = 1f;
			s_fixedTime = 0f;
		}
	}
}
