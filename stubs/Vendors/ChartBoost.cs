// Stand-in for the Chartboost ads SDK: switched on or off by Init; no ad ever gets cached, so none is shown and the game's input is never handed over to an ad.
using System;
using UnityEngine;

public static class ChartBoost
{
	public static bool IsEnabled { get; private set; }

	public static void Init(bool enabled, Action<bool> gameInputEnabled)
	{
		IsEnabled = enabled;
	}

	public static bool HasCachedInterstitial(string location)
	{
		return false;
	}

	public static void CacheInterstitial(string location)
	{
		Debug.Log("ChartBoost: interstitial requested; no ad arrives");
	}

	public static void ShowInterstitial(string location)
	{
		Debug.Log("ChartBoost: no interstitial cached; nothing shown");
	}
}
