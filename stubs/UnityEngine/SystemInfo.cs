// Unity engine stand-in: UnityEngine.SystemInfo (the host machine as the device).
using System;
using System.IO;

namespace UnityEngine {

	public static class SystemInfo {
		public static string deviceModel { get { return "Player stand-in"; } }
		public static string graphicsDeviceName { get { return "Renderer stand-in"; } }
		public static bool supportsImageEffects { get { return true; } }

		public static int systemMemorySize {
			get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); }
		}

		// Made once per data folder and kept there, as a device keeps its own.
		public static string deviceUniqueIdentifier {
			get {
				string file = Path.Combine(Application.persistentDataPath, "device-id");
				if (!File.Exists(file))
					File.WriteAllText(file, Guid.NewGuid().ToString("N"));
				return File.ReadAllText(file).Trim();
			}
		}
	}
}
