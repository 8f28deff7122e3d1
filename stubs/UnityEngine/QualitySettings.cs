// Unity engine stand-in: UnityEngine.QualitySettings (the quality levels and the values the game reads back).
namespace UnityEngine {

	public static class QualitySettings {
		static int s_Level;

		public static string[] names { get { return new string[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" }; } }
		public static int antiAliasing { get; private set; }
		public static int vSyncCount { get; set; }

		internal static void Reset() {
			s_Level = 3;
			antiAliasing = 0;
			vSyncCount = 1;
		}

		public static int GetQualityLevel() {
			return s_Level;
		}

		public static void SetQualityLevel(int index, bool applyExpensiveChanges) {
			s_Level = index;
		}
	}
}
