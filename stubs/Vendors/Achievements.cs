// Stand-in for the game services' achievements API (Play Games on Android): the user logs in only when a test has signed in to Play Games (PlayGameServices.SignedIn); the service's progress (0..1 per achievement) is kept in a file in the data folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

public enum E_ServiceType
{
	NONE,
	GOOGLE_PLAY_GAMES
}

public static class Achievements
{
	private static bool s_Initialized;
	private static bool s_Logged;
	private static bool s_Downloaded;
	private static readonly Dictionary<string, float> s_Progress = new Dictionary<string, float>();

	private static string ProgressFile
	{
		get { return Path.Combine(Application.persistentDataPath, "achievements_service.txt"); }
	}

	public static void Init()
	{
		s_Initialized = true;
	}

	public static void Done()
	{
		s_Initialized = false;
		s_Logged = false;
		s_Downloaded = false;
	}

	public static E_ServiceType GetServiceType()
	{
		return E_ServiceType.GOOGLE_PLAY_GAMES;
	}

	// Without a Play Games account the login fails at once; with one, the service's progress is downloaded.
	public static void LogUser(Action<bool> callback)
	{
		s_Logged = s_Initialized && PlayGameServices.SignedIn;
		if (s_Logged && !s_Downloaded)
		{
			if (File.Exists(ProgressFile))
			{
				foreach (string line in File.ReadAllLines(ProgressFile))
				{
					string[] pair = line.Split('=');
					float progress = float.Parse(pair[1], CultureInfo.InvariantCulture);
					float known;
					if (!s_Progress.TryGetValue(pair[0], out known) || known < progress) s_Progress[pair[0]] = progress;
				}
			}
			s_Downloaded = true;
		}
		if (callback != null) callback(s_Logged);
	}

	public static bool IsUserLogged()
	{
		return s_Logged;
	}

	public static bool IsDownloadedAchievementsProgresses()
	{
		return s_Downloaded;
	}

	public static void SetAchievementProgress(Enum id, float progress)
	{
		s_Progress[id.ToString()] = progress;
	}

	public static float GetAchievementProgress(Enum id)
	{
		float progress;
		return s_Progress.TryGetValue(id.ToString(), out progress) ? progress : 0f;
	}

	public static bool IsAchievementUnlocked(Enum id)
	{
		return GetAchievementProgress(id) >= 1f;
	}

	// Progress set while logged out waits in memory for an upload while logged in.
	public static void UploadAchievements(bool force, bool silent)
	{
		if (!s_Logged) return;

		List<string> lines = new List<string>();
		foreach (KeyValuePair<string, float> entry in s_Progress)
		{
			lines.Add(entry.Key + "=" + entry.Value.ToString(CultureInfo.InvariantCulture));
		}
		File.WriteAllLines(ProgressFile, lines);
	}

	public static void ShowAchievements()
	{
		Debug.Log("Achievements: the service's achievements screen opens");
	}
}
