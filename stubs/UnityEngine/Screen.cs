// Unity engine stand-in: UnityEngine.Screen (a 1280x720 screen at 160 dpi) and SleepTimeout.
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
			width = 1280;
			height = 720;
			dpi = 160;
			sleepTimeout = SleepTimeout.SystemSetting;
		}
	}
}
