// Unity engine stand-in: UnityEngine.Time (game time advanced by the frame loop, 1/30 s a frame).
namespace UnityEngine {

	public static class Time {
		static double s_Time;
		static double s_LevelStart;
		static double s_Realtime;

		public static float deltaTime { get; private set; }
		public static float timeScale { get; set; }
		public static int frameCount { get; private set; }

		public static float time { get { return (float)s_Time; } }

		public static float timeSinceLevelLoad { get { return (float)(s_Time - s_LevelStart); } }

		// The frames' unscaled time, so runs repeat exactly.
		public static float realtimeSinceStartup { get { return (float)s_Realtime; } }

		internal static void Reset() {
			s_Time = s_LevelStart = s_Realtime = 0;
			deltaTime = 0;
			timeScale = 1;
			frameCount = 0;
		}

		internal static void Advance() {
			deltaTime = Engine.FrameTime * timeScale;
			s_Time += deltaTime;
			s_Realtime += Engine.FrameTime;
			frameCount++;
		}

		internal static void LevelLoaded() {
			s_LevelStart = s_Time;
		}
	}
}
