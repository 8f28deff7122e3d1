// Unity engine stand-in: UnityEngine.Application (paths, platform, level loading, quit, log event).
using System;
using System.Globalization;
using System.IO;

namespace UnityEngine {

	public enum RuntimePlatform {
		OSXPlayer = 1,
		WindowsPlayer = 2,
		OSXWebPlayer = 3,
		WindowsWebPlayer = 5,
		Android = 11,
		LinuxPlayer = 13
	}

	public enum SystemLanguage {
		Chinese = 6,
		Czech = 7,
		English = 10,
		French = 14,
		German = 15,
		Italian = 21,
		Japanese = 22,
		Korean = 23,
		Portuguese = 28,
		Russian = 30,
		Spanish = 34,
		Unknown = 42
	}

	public enum ThreadPriority {
		Low = 0,
		BelowNormal = 1,
		Normal = 2,
		High = 4
	}

	public static class Application {
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		static string s_PendingLevel;
		static AsyncOperation s_PendingLoad;

		public static event LogCallback logMessageReceived;

		public static string persistentDataPath { get; private set; }
		public static string temporaryCachePath { get; private set; }
		public static string dataPath { get; private set; }
		public static string loadedLevelName { get; internal set; }
		public static bool isPlaying { get; private set; }
		public static int targetFrameRate { get; set; }
		public static ThreadPriority backgroundLoadingPriority { get; set; }


		public static bool isLoadingLevel { get { return s_PendingLoad != null; } }

		// The host's language, as a phone reports its own.
		public static SystemLanguage systemLanguage {
			get {
				CultureInfo culture = CultureInfo.CurrentUICulture;
				while (!culture.IsNeutralCulture && culture.Parent != culture)
					culture = culture.Parent;
				SystemLanguage language;
				// Cultures whose language this enum lacks, such as Dutch, give Unknown in this
				// stub, while Unity's enum names many more languages.
				return Enum.TryParse(culture.EnglishName, out language) ? language : SystemLanguage.Unknown;
			}
		}

		internal static void Reset(string dataDir) {
			persistentDataPath = dataDir;
			temporaryCachePath = Path.Combine(dataDir, "Cache");
			Directory.CreateDirectory(temporaryCachePath);
			dataPath = Path.Combine(Engine.ProjectRoot, "Assets");
			loadedLevelName = "";
			isPlaying = true;
			targetFrameRate = -1;
			backgroundLoadingPriority = ThreadPriority.BelowNormal;
			s_PendingLevel = null;
			s_PendingLoad = null;
		}

		internal static void RaiseLog(string condition, string stackTrace, LogType type) {
			LogCallback callback = logMessageReceived;
			if (callback != null)
				callback(condition, stackTrace, type);
		}

		// Asks the host to stop after this frame.
		public static void Quit() {
			Engine.QuitRequested = true;
		}

		public static void OpenURL(string url) {
			// This stub only logs the URL, unlike Unity, which opens it in the system's browser.
			Debug.Log("OpenURL: " + url);
		}

		// The level loads at the start of a frame once allowSceneActivation is true; until then progress stays at 0.9.
		public static AsyncOperation LoadLevelAsync(string name) {
			s_PendingLevel = name;
			s_PendingLoad = new AsyncOperation();
			return s_PendingLoad;
		}

		internal static void UpdateLevelLoad() {
			if (s_PendingLoad == null)
				return;
			AsyncOperation load = s_PendingLoad;
			load.progress = 0.9f;
			if (!load.allowSceneActivation)
				return;
			s_PendingLoad = null;
			Engine.LoadScene(s_PendingLevel);
			load.progress = 1;
			load.isDone = true;
		}
	}
}
