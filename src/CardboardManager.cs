using System;
using UnityEngine;

// Switches the Cardboard VR mode for the game and tells the VR interface when it is entered and left.
public class CardboardManager : MonoBehaviour
{
	public static bool VRModeSupported
	{
		get { return Cardboard.Supported; }
	}

	public event Action VRModeEntered;
	public event Action VRModeLeft;

	public bool ExhibitMode { get; set; }

	public bool VRModeActive
	{
		get { return Cardboard.SDK.VRModeEnabled; }
		set
		{
			// Only a change raises an event, so leaving on every scene load is harmless.
			if (value == Cardboard.SDK.VRModeEnabled) return;

			Cardboard.SDK.VRModeEnabled = value;
			Action handler = value ? VRModeEntered : VRModeLeft;
			if (handler != null) handler();
		}
	}

	public void Recenter()
	{
		Cardboard.SDK.Recenter();
	}
}
