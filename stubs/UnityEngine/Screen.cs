// Unity engine stand-in: UnityEngine.Screen (its size set by the host) and SleepTimeout.
namespace UnityEngine {

	public static class SleepTimeout {
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen {
		public static int width { get; private set; }
		public static int height { get; private set; }
		public static float dpi { get; private set; }
		public static int sleepTimeout { get; set; }

		internal static void Reset() {
			Set(1280, 720, 160);
			sleepTimeout = SleepTimeout.SystemSetting;
		}

		internal static void Set(int w, int h, float d) {
			width = w;
			height = h;
			dpi = d;
		}
	}
}
