// Part of the Unity engine stand-in: Time, advanced by the engine's fixed frame step so that runs repeat exactly.
namespace UnityEngine
{
	public static class Time
	{
		static float m_TimeScale = 1f;
		internal static float timeSinceLevelLoadStart;

		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		/// <summary>
		/// realtimeSinceStartup moves only by the frame step in this stub; in Unity it follows the
		/// wall clock.
		/// </summary>
		public static float realtimeSinceStartup { get; private set; }
		public static float fixedTime => time;
		public static float fixedDeltaTime { get; set; } = Engine.FrameStep;
		public static float fixedUnscaledDeltaTime => Engine.FrameStep;
		public static float smoothDeltaTime => deltaTime;
		public static float maximumDeltaTime { get; set; } = 0.3333333f;
		public static int frameCount { get; private set; }
		public static float timeSinceLevelLoad => time - timeSinceLevelLoadStart;
		public static float timeScale
		{
			get => m_TimeScale;
			set => m_TimeScale = value < 0f ? 0f : value;
		}

		internal static void Reset()
		{
			time = deltaTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = timeSinceLevelLoadStart = 0f;
			frameCount = 0;
			m_TimeScale = 1f;
		}

		internal static void Advance(float step)
		{
			frameCount++;
			unscaledDeltaTime = step;
			deltaTime = step * m_TimeScale;
			time += deltaTime;
			unscaledTime += step;
			realtimeSinceStartup += step;
		}
	}
}
