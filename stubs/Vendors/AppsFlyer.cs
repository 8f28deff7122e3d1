// Stand-in for the AppsFlyer attribution SDK: records the dev key and the launches it is told of; the device's AppsFlyer UID is made once and kept in appsflyer_uid.txt in the data folder.
using System;
using System.IO;
using UnityEngine;

public static class AppsFlyer
{
	private static string s_DevKey;

	public static void setAppsFlyerKey(string key)
	{
		s_DevKey = key;
		Debug.Log("AppsFlyer: dev key " + key);
	}

	public static void trackAppLaunch()
	{
		Debug.Log("AppsFlyer: app launch tracked for dev key " + s_DevKey);
	}

	// "<milliseconds since 1970>-<19 random digits>"
	public static string getAppsFlyerUID()
	{
		string file = Path.Combine(Application.persistentDataPath, "appsflyer_uid.txt");
		if (!File.Exists(file))
		{
			long random = System.Random.Shared.NextInt64(1000000000000000000L, long.MaxValue);
			File.WriteAllText(file, DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + "-" + random);
		}
		return File.ReadAllText(file);
	}
}
