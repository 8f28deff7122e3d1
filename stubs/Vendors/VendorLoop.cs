// Stand-in for the SDKs' native side on the engine's frame loop: a hidden object that ticks the tweens and hands the SDKs' answers to the game on the next frame, as their native callbacks arrive.
using System;
using System.Collections.Generic;
using UnityEngine;

internal sealed class VendorLoop : MonoBehaviour
{
	private static VendorLoop s_Instance;
	private static List<Action> s_Posted = new List<Action>();

	internal static event Action Frame;

	// Raised when the loop object is made anew: the engine was started again, and what was pending belongs to the old run.
	internal static event Action Started;

	internal static void Run()
	{
		if (s_Instance != null) return;
		GameObject go = new GameObject("VendorLoop");
		DontDestroyOnLoad(go);
		s_Instance = go.AddComponent<VendorLoop>();

		s_Posted.Clear();
		if (Started != null) Started();
	}

	internal static void Post(Action answer)
	{
		Run();
		s_Posted.Add(answer);
	}

	private void Update()
	{
		if (Frame != null) Frame();

		List<Action> posted = s_Posted;
		s_Posted = new List<Action>();
		foreach (Action answer in posted) answer();
	}
}
