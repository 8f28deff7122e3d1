// Stand-in for the Umeng analytics SDK: what the game reports is recorded (logged and appended to umeng_events.txt in the data folder); online config parameters come from umeng_online_config.txt there (key=value lines; empty when absent).
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Umeng
{
	public static class Analytics
	{
		private static readonly Dictionary<string, string> s_Config = new Dictionary<string, string>();

		public static void StartWithAppKeyAndChannelId(string appKey, string channelId)
		{
			Record("start app key " + appKey + ", channel " + channelId);
		}

		public static void UpdateOnlineConfig()
		{
			s_Config.Clear();
			string file = Path.Combine(Application.persistentDataPath, "umeng_online_config.txt");
			if (!File.Exists(file)) return;

			foreach (string line in File.ReadAllLines(file))
			{
				int separator = line.IndexOf('=');
				if (separator > 0) s_Config[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim();
			}
		}

		public static string GetConfigParamForKey(string key)
		{
			string value;
			return key != null && s_Config.TryGetValue(key, out value) ? value : string.Empty;
		}

		internal static void Record(string line)
		{
			Debug.Log("Umeng: " + line);
			File.AppendAllText(Path.Combine(Application.persistentDataPath, "umeng_events.txt"), line + "\n");
		}
	}

	public static class GA
	{
		public enum PaySource
		{
			短信
		}

		public static void Pay(double cash, PaySource source, string item, int amount, double price)
		{
			Analytics.Record("pay " + cash + " by " + source + " for item " + item + " x" + amount + " at " + price);
		}
	}
}
