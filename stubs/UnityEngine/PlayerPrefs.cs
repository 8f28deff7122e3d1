// Unity engine stand-in: UnityEngine.PlayerPrefs (kept in PlayerPrefs.json in the data folder; written by Save and on quit).
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine {

	public static class PlayerPrefs {
		// A value is stored with its kind ("int", "float", "string"); a getter of another kind sees the default.
		static Dictionary<string, string[]> s_Values = new Dictionary<string, string[]>();
		static string s_File;

		internal static void Load(string dataDir) {
			s_File = Path.Combine(dataDir, "PlayerPrefs.json");
			s_Values = File.Exists(s_File)
				? JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(s_File))
				: new Dictionary<string, string[]>();
		}

		public static void Save() {
			// Until Load has named a file, Save writes nothing in this stub, while Unity always
			// writes to its own store.
			if (s_File != null)
				File.WriteAllText(s_File, JsonSerializer.Serialize(s_Values));
		}

		static string Get(string key, string kind) {
			string[] entry;
			return s_Values.TryGetValue(key, out entry) && entry[0] == kind ? entry[1] : null;
		}

		public static bool HasKey(string key) {
			return s_Values.ContainsKey(key);
		}

		public static void DeleteKey(string key) {
			s_Values.Remove(key);
		}

		public static void DeleteAll() {
			s_Values.Clear();
		}

		public static int GetInt(string key) {
			return GetInt(key, 0);
		}

		public static int GetInt(string key, int defaultValue) {
			string text = Get(key, "int");
			return text == null ? defaultValue : int.Parse(text, CultureInfo.InvariantCulture);
		}

		public static void SetInt(string key, int value) {
			s_Values[key] = new string[] { "int", value.ToString(CultureInfo.InvariantCulture) };
		}

		public static float GetFloat(string key) {
			return GetFloat(key, 0);
		}

		public static float GetFloat(string key, float defaultValue) {
			string text = Get(key, "float");
			return text == null ? defaultValue : float.Parse(text, CultureInfo.InvariantCulture);
		}

		public static string GetString(string key) {
			return GetString(key, "");
		}

		public static string GetString(string key, string defaultValue) {
			return Get(key, "string") ?? defaultValue;
		}

		public static void SetString(string key, string value) {
			s_Values[key] = new string[] { "string", value ?? "" };
		}
	}
}
