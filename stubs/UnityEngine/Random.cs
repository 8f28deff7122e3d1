// Unity engine stand-in: UnityEngine.Random (seeded the same at each Engine.Start, so runs repeat).
namespace UnityEngine {

	public static class Random {
		static System.Random s_Random = new System.Random(0);

		public static float value { get { return (float)s_Random.NextDouble(); } }

		// max excluded (min when max <= min).
		public static int Range(int min, int max) {
			return max <= min ? min : s_Random.Next(min, max);
		}

		internal static void Reset() {
			s_Random = new System.Random(0);
		}
	}
}
