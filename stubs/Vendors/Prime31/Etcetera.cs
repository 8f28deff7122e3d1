// Stand-in for Prime31's Etcetera plugin: the web view, the rate-this-app prompt and the album's answer are logged; the Android photo album holds the one picture that a test or the player names; image size and scaling work on that file through the engine's image code.
using System;
using System.IO;
using Prime31;
using UnityEngine;

public static class Etcetera
{
	public static void ShowWeb(string url)
	{
		Debug.Log("Etcetera: web view opens " + url);
	}

	public static void AskForReview()
	{
		Debug.Log("Etcetera: rate-this-app prompt");
	}
}

public static class EtceteraAndroid
{
	// Test and player hook: the picture file the user picks in the album; null or a missing file: the user backs out.
	public static string AlbumPicture;

	public static void promptForPictureFromAlbum(string name)
	{
		string picked = null;
		if (!string.IsNullOrEmpty(AlbumPicture) && File.Exists(AlbumPicture))
		{
			// The game gets its own copy, named after the request, which it may scale in place.
			picked = Path.Combine(Application.persistentDataPath, name + Path.GetExtension(AlbumPicture));
			File.Copy(AlbumPicture, picked, true);
			Debug.Log("EtceteraAndroid: the album hands over " + AlbumPicture);
		}
		else
		{
			Debug.Log("EtceteraAndroid: the user backs out of the album");
		}
		EtceteraAndroidManager.AlbumChooserAnswered(picked);
	}

	public static Vector2 getImageSizeAtPath(string path)
	{
		Texture2D image = LoadImage(path);
		Vector2 size = new Vector2(image.width, image.height);
		UnityEngine.Object.Destroy(image);
		return size;
	}

	public static void scaleImageAtPath(string path, float scale)
	{
		Texture2D image = LoadImage(path);
		int width = Math.Max(1, (int)(image.width * scale));
		int height = Math.Max(1, (int)(image.height * scale));
		Color[] pixels = new Color[width * height];
		for (int y = 0; y < height; ++y)
		{
			for (int x = 0; x < width; ++x)
			{
				pixels[y * width + x] = image.GetPixelBilinear((x + 0.5f) / width, (y + 0.5f) / height);
			}
		}

		Texture2D scaled = new Texture2D(width, height, TextureFormat.RGB24, false);
		scaled.SetPixels(pixels);
		scaled.Apply();
		File.WriteAllBytes(path, scaled.EncodeToPNG());
		UnityEngine.Object.Destroy(image);
		UnityEngine.Object.Destroy(scaled);
	}

	private static Texture2D LoadImage(string path)
	{
		Texture2D image = new Texture2D(1, 1, TextureFormat.RGB24, false);
		if (!image.LoadImage(File.ReadAllBytes(path)))
		{
			UnityEngine.Object.Destroy(image);
			throw new IOException("EtceteraAndroid: not an image: " + path);
		}
		return image;
	}
}

public class EtceteraAndroidManager : AbstractManager
{
	public static event Action<string> albumChooserSucceededEvent;
	public static event Action albumChooserCancelledEvent;

	internal static void AlbumChooserAnswered(string path)
	{
		Answer(() =>
		{
			if (path != null)
			{
				if (albumChooserSucceededEvent != null) albumChooserSucceededEvent(path);
			}
			else if (albumChooserCancelledEvent != null)
			{
				albumChooserCancelledEvent();
			}
		});
	}
}
