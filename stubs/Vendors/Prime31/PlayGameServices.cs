// Stand-in for Prime31's Play Game Services plugin: not signed in unless a test signs in; the cloud data of each key is kept in a file in the data folder, and each call ends in GPGManager's succeeded or failed event.
using System;
using System.Collections.Generic;
using System.IO;
using Prime31;
using UnityEngine;

public static class PlayGameServices
{
	// Test hook: the player's Play Games account is signed in (also the achievements service's login).
	public static bool SignedIn;

	private static readonly Dictionary<int, string> s_StateData = new Dictionary<int, string>();

	public static bool isSignedIn()
	{
		return SignedIn;
	}

	public static void setStateData(string data, int key)
	{
		s_StateData[key] = data;
	}

	/// <summary>
	/// The useRemoteDataForConflictResolution argument is ignored in this stub, as are its
	/// counterparts in the load and delete calls: there is only the one local copy per key, so no
	/// conflict arises, unlike the Play Games cloud service, where local and server data can
	/// conflict and this flag picks which one wins.
	/// </summary>
	public static void updateCloudDataForKey(int key, bool useRemoteDataForConflictResolution)
	{
		string data;
		if (!SignedIn || !s_StateData.TryGetValue(key, out data))
		{
			GPGManager.UpdateFailed(SignedIn ? "no state data for key " + key : "not signed in");
			return;
		}
		File.WriteAllText(CloudFile(key), data);
		GPGManager.UpdateSucceeded(key, data);
	}

	public static void loadCloudDataForKey(int key, bool useRemoteDataForConflictResolution)
	{
		string file = CloudFile(key);
		if (!SignedIn || !File.Exists(file))
		{
			GPGManager.LoadFailed(SignedIn ? "no cloud data for key " + key : "not signed in");
			return;
		}
		string data = File.ReadAllText(file);
		s_StateData[key] = data;
		GPGManager.LoadSucceeded(key, data);
	}

	public static void deleteCloudDataForKey(int key, bool useRemoteDataForConflictResolution)
	{
		if (!SignedIn)
		{
			GPGManager.DeleteFailed("not signed in");
			return;
		}
		File.Delete(CloudFile(key));
		s_StateData.Remove(key);
		GPGManager.DeleteSucceeded(key.ToString());
	}

	private static string CloudFile(int key)
	{
		string folder = Path.Combine(Application.persistentDataPath, "PlayGameServices");
		Directory.CreateDirectory(folder);
		return Path.Combine(folder, key + ".txt");
	}
}

public class GPGManager : AbstractManager
{
	public static event Action<string> updateCloudDataForKeyFailedEvent;
	public static event Action<int, string> updateCloudDataForKeySucceededEvent;
	public static event Action<string> loadCloudDataForKeyFailedEvent;
	public static event Action<int, string> loadCloudDataForKeySucceededEvent;
	public static event Action<string> deleteCloudDataForKeyFailedEvent;
	public static event Action<string> deleteCloudDataForKeySucceededEvent;

	internal static void UpdateFailed(string error)
	{
		Answer(() => { if (updateCloudDataForKeyFailedEvent != null) updateCloudDataForKeyFailedEvent(error); });
	}

	internal static void UpdateSucceeded(int key, string data)
	{
		Answer(() => { if (updateCloudDataForKeySucceededEvent != null) updateCloudDataForKeySucceededEvent(key, data); });
	}

	internal static void LoadFailed(string error)
	{
		Answer(() => { if (loadCloudDataForKeyFailedEvent != null) loadCloudDataForKeyFailedEvent(error); });
	}

	internal static void LoadSucceeded(int key, string data)
	{
		Answer(() => { if (loadCloudDataForKeySucceededEvent != null) loadCloudDataForKeySucceededEvent(key, data); });
	}

	internal static void DeleteFailed(string error)
	{
		Answer(() => { if (deleteCloudDataForKeyFailedEvent != null) deleteCloudDataForKeyFailedEvent(error); });
	}

	internal static void DeleteSucceeded(string key)
	{
		Answer(() => { if (deleteCloudDataForKeySucceededEvent != null) deleteCloudDataForKeySucceededEvent(key); });
	}
}
