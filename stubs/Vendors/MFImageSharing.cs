// Stand-in for the image-sharing plugin (Android share intents): no share app is installed, so no target is available and app intents go nowhere; an e-mail intent logs its address and subject; the pictures folder lies under the data folder, so a saved picture lands on disk.
using System.IO;
using UnityEngine;

public static class MFImageSharing
{
	// There is no native plugin to bind or release.
	public static void Init()
	{
	}

	public static void Close()
	{
	}

	public static string GetExternalStoragePicturesFilepath(string folder, string fileName)
	{
		string pictures = Path.Combine(Application.persistentDataPath, "Pictures", folder);
		Directory.CreateDirectory(pictures);
		return Path.Combine(pictures, fileName);
	}

	public static void InvokeMediaScanner(string path)
	{
		Debug.Log("MFImageSharing: media scanner adds " + path + " to the gallery");
	}

	public static bool IsShareTargetAvailable(string app, string mimeType)
	{
		return false;
	}

	public static void NativeIntentEmail(string address, string subject, string message, string attachment, string chooserText)
	{
		Debug.Log("MFImageSharing: e-mail to " + address + ", subject " + subject);
	}

	public static void NativeIntentWithoutUsedApps(string imagePath, string text, string subject, string chooserText)
	{
		Debug.Log("MFImageSharing: share chooser for " + imagePath + " has no app to offer");
	}

	public static void NativeIntentSpecificApp(string app, string imagePath, string text, string subject, string chooserText)
	{
		Debug.Log("MFImageSharing: " + app + " is not installed; " + imagePath + " not shared");
	}
}
