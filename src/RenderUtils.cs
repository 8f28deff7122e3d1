using UnityEngine;
using System;
using System.Runtime.InteropServices;
using System.IO;

/// <summary>
/// Utility methods for reading, manipulating and saving RenderTextures. Adapted from a variety of sources.
/// /// </summary>
public class RenderUtils {
	/// <summary>
	/// Gets all the pixels in a rectangle region of a render texture.
	/// The top left corner of the rectangle is (x, y) coordinates and the width and height are given
	/// </summary>
	public static Color[] GetPixels(RenderTexture rt, int x, int y, int width, int height, bool alphaChannel = false){
		// The temporary texture is created linear and without mipmaps, so ReadPixels copies the
		// render texture values without a colour-space conversion; it is destroyed before
		// returning.
		Texture2D tmpTex = new Texture2D(width, height, alphaChannel ? TextureFormat.ARGB32 : TextureFormat.RGB24, false, true);
		RenderTextureToTexture2D(rt, tmpTex, new Rect(x, y, width, height));
		Color[] pixels = tmpTex.GetPixels();
		UnityEngine.Object.Destroy(tmpTex);
		return pixels;
	}

	/// <summary>
	/// Gets the color of a pixel (x, y) of a render texture
	/// </summary>
	public static Color GetPixel(RenderTexture rt, int x, int y, bool alphaChannel = false){
		Texture2D tmpTex = new Texture2D(1, 1, alphaChannel ? TextureFormat.ARGB32 : TextureFormat.RGB24, false, true);
		// ReadPixels writes the region at (0, 0) of the 1x1 texture, so only that pixel holds the
		// read colour.
		RenderTextureToTexture2D(rt, tmpTex, new Rect(x, y, 1, 1));
		Color c = tmpTex.GetPixel(x, y);
		UnityEngine.Object.Destroy(tmpTex);
		return c;
	}

	/// <summary>
	/// Saves a RenderTexture to a PNG file on disk
	/// If <paramref name="filePath"/> is null, saves to Application.persistentDataPath
	/// </summary>
	public static void SavePng(RenderTexture rt, string filePath){
		// With a null path the bytes are written to a time-stamped PNG file inside the
		// persistentDataPath directory.
		if(filePath==null){
			filePath = Path.Combine(Application.persistentDataPath, DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + ".png");
		}
		byte[] bytes = RenderTextureToPngImage(rt);
		File.WriteAllBytes(filePath, bytes);
	}

	/// <summary>
	/// Converts a RenderTexture into a PNG image and return its byte array
	/// </summary>
	public static byte[] RenderTextureToPngImage(RenderTexture rt){
		// Each call allocates a full-size texture, encodes it and destroys it, so the cost grows
		// with the render texture size.
		Texture2D tex = RenderTextureToTexture2D(rt, TextureFormat.ARGB32);
		byte[] bytes = tex.EncodeToPNG();
		UnityEngine.Object.Destroy(tex);
		return bytes;
	}

	/// <summary>
	/// Converts a RenderTexture into a JPEG image with the quality specified and return its byte array
	/// </summary>
	public static byte[] RenderTextureToJpegImage(RenderTexture rt, int quality = 100){
		Texture2D tex = RenderTextureToTexture2D(rt, TextureFormat.ARGB32);
		byte[] bytes = tex.EncodeToJPG(quality);
		UnityEngine.Object.Destroy(tex);
		return bytes;
	}

	/// <summary>
	/// Converts a RenderTexture into a Texture2D
	/// </summary>
	public static Texture2D RenderTextureToTexture2D(RenderTexture rt, [Optional, DefaultParameterValue(TextureFormat.ARGB32)] TextureFormat texFormat){
		return RenderTextureToTexture2D(rt, new Texture2D(rt.width, rt.height, texFormat, false));
	}

	/// <summary>
	/// Saves the contents of a render texture to a Texture2D
	/// </summary>
	public static Texture2D RenderTextureToTexture2D(RenderTexture rt, Texture2D tex){
		return RenderTextureToTexture2D(rt, tex, new Rect(0, 0, rt.width, rt.height));
	}

	/// <summary>
	/// Saves a region of a render texture to a Texture2D
	/// </summary>
	public static Texture2D RenderTextureToTexture2D(RenderTexture rt, Texture2D tex, Rect rect){
		// ReadPixels reads from RenderTexture.active, so the target is made active for the read
		// and the previous one is restored afterwards, leaving other rendering unaffected.
		RenderTexture oldRT = RenderTexture.active;
		RenderTexture.active = rt;
		// The rect is in render texture pixels; the copy lands at the bottom-left of tex, which
		// must be at least as large as the rect.
		tex.ReadPixels(rect, 0, 0, false);
		// Apply uploads the read pixels to the GPU so the texture can be drawn; encoding only
		// needs the CPU copy.
		tex.Apply();
		RenderTexture.active = oldRT;
		return tex;
	}

	/// <summary>
	/// Creates a Texture2D from PVR file data. Note that only Version3 files are supported - see https://devtools.ea.com/docs/DOC-7514 for a description of their structure
	/// </summary>
	/// <returns>The texture from PVR data</returns>
	public static Texture2D CreateTextureFromPVRData(byte[] pvrBytes){
		// A header shorter than 53 bytes cannot hold the metadata size field read at offset 48.
		if(pvrBytes==null || pvrBytes.Length <= 52){
			return null;
		}

		// The value at offset 48 is the size of the metadata block that follows the 52-byte fixed
		// header; pixel data starts after it. For example, a metadata size of 15 puts the data at
		// offset 67.
		int headerSize = BitConverter.ToInt32(pvrBytes, 48);

		int dataOffset = 52 + headerSize;
		int dataLength = pvrBytes.Length - dataOffset;

		// Header invalid/file empty
		if(dataLength <= 0){
			return null;
		}

		// The pixel format field is read as 8 bytes; any value other than 0 to 3 is rejected and
		// the method returns null.
		long pixelFormat = BitConverter.ToInt64(pvrBytes, 8); // Changed from Int32 to Int64 : http://gamedev.stackexchange.com/questions/66058/unity3d-pvr-image-repuzzled-edition
		TextureFormat format;
		switch(pixelFormat){
		case 0:
			format = TextureFormat.PVRTC_RGB2;
			break;
		case 1:
			format = TextureFormat.PVRTC_RGBA2;
			break;
		case 2:
			format = TextureFormat.PVRTC_RGB4;
			break;
		case 3:
			format = TextureFormat.PVRTC_RGBA4;
			break;
		default:
			return null;
		}

		// Height is stored before width in the header, so the two are read in that order.
		int texHeight = BitConverter.ToInt32(pvrBytes, 24);
		int texWidth = BitConverter.ToInt32(pvrBytes, 28);

		byte[] newData = new byte[dataLength];
		Buffer.BlockCopy(pvrBytes, dataOffset, newData, 0, dataLength);

		// No mipmaps are requested, so the raw data is expected to hold only the top level.
		Texture2D newTexture = new Texture2D(texWidth, texHeight, format, false);
		newTexture.LoadRawTextureData(newData);
		newTexture.Apply();

		return newTexture;
	}

	/// <summary>
	/// Returns a scaled copy of a given texture
	/// </summary>
	public static Texture2D ScaleTexture(Texture2D source, int targetWidth, int targetHeight){
		// Every target pixel samples the source bilinearly, so the source texture must be
		// readable; the result keeps the source format.
		Texture2D result = new Texture2D(targetWidth, targetHeight, source.format, false);
		Color[] rpixels = result.GetPixels(0);
		float incX = (1.0f / (float)targetWidth);
		float incY = (1.0f / (float)targetHeight);
		for(int px = 0; px < rpixels.Length; px++){
			// px is split into column (px % targetWidth) and row (px / targetWidth), then turned
			// into normalized UVs. For a 4-pixel-wide target, px 6 samples u 0.5, v 0.25.
			rpixels[px] = source.GetPixelBilinear(incX * ((float)px % targetWidth), incY * Mathf.Floor(px / targetWidth));
		}
		result.SetPixels(rpixels, 0);
		result.Apply();
		return result;
	}

	/// <summary>
	/// Crops a texture to a rectangle region
	/// See http://answers.unity3d.com/questions/729043/cropping-a-texture.html
	/// </summary>
	public static Texture2D CropTexture(Texture2D src, Rect crop){
		// Copy
		Color[] pixels = src.GetPixels((int)crop.x, (int)crop.y, (int)crop.width, (int)crop.height);

		// Create new
		Texture2D dest = new Texture2D((int)crop.size.x, (int)crop.size.y, src.format, false);

		// Paste
		dest.SetPixels(pixels);
		// The crop rectangle is truncated to whole pixels and must lie inside the source, or
		// GetPixels fails.
		dest.Apply();

		return dest;
	}

	/// <summary>
	/// Encodes a Texture2D range of formats and qualities to disk for testing
	/// </summary>
	public static void ImageFormatQualityTest(Texture2D texImage, string filePath, int minQuality, int maxQuality, int step){
		// PNG
		byte[] bytes = texImage.EncodeToPNG();
		File.WriteAllBytes(filePath + "PNG.png", bytes);

		// Jpeg
		for(int quality = minQuality; quality <= maxQuality; quality += step){
			bytes = texImage.EncodeToJPG(quality);
			File.WriteAllBytes(filePath + quality.ToString() + ".jpg", bytes);
		}
	}

	#region Colour Space Conversions

	/// <summary>
	/// Convert an RGB color to a HSV representation.
	/// </summary>
	/// <param name="rgb">The color.</param>
	/// <param name="h">The hue.</param>
	/// <param name="s">The saturation.</param>
	/// <param name="v">The value (brightness).</param>
	public static void RGBtoHSV(Color rgb, out float h, out float s, out float v){
		float min, max, delta;

		float[] colors = new float[] {rgb.r, rgb.g, rgb.b};
		min = Mathf.Min(colors);
		max = Mathf.Max(colors);
		v = max;
		delta = max - min;
		// Black gives s 0 and hue -1, so callers see a hue that is not in 0 to 360.
		if(max != 0)
			s = delta / max;
		else{
			s = 0;
			h = -1;
			return;
		}

		// Channels are compared for exact equality with max; ties favour red, then green.
		if(rgb.r == max){
			h = (rgb.g - rgb.b) / delta;
		}else if(rgb.g == max){
			h = 2 + (rgb.b - rgb.r) / delta;
		}else{
			h = 4 + (rgb.r - rgb.g) / delta;
		}
		h *= 60f;
		// Hue comes out in degrees, 0 to under 360, with s and v from 0 to 1.
		if(h < 0)
			h += 360;
	}

	/// <summary>
	/// Convert a HSV color to an RGB color.
	/// </summary>
	/// <param name="h">The hue.</param>
	/// <param name="s">The saturation.</param>
	/// <param name="v">The value (brightness).</param>
	/// <param name="rgb">The color.</param>
	public static void HSVtoRGB(float h, float s, float v, out Color rgb){
		// Grey colours ignore the hue. Alpha is always set to 1.
		if(s == 0){
			rgb.r = v;
			rgb.g = v;
			rgb.b = v;
			rgb.a = 1f;
		}else{
			h /= 60f;
			// h is expected in degrees from 0 to under 360; sector i picks which channel takes v,
			// p, q or t. Sector 6 and above fall into the last case.
			int i = Mathf.FloorToInt(h);
			float f = h - i;
			float p = v * (1 - s);
			float q = v * (1 - s * f);
			float t = v * (1 - s * (1 - f));
			switch(i){
			case 0:
				rgb.r = v;
				rgb.g = t;
				rgb.b = p;
				break;
			case 1:
				rgb.r = q;
				rgb.g = v;
				rgb.b = p;
				break;
			case 2:
				rgb.r = p;
				rgb.g = v;
				rgb.b = t;
				break;
			case 3:
				rgb.r = p;
				rgb.g = q;
				rgb.b = v;
				break;
			case 4:
				rgb.r = t;
				rgb.g = p;
				rgb.b = v;
				break;
			default:
				rgb.r = v;
				rgb.g = p;
				rgb.b = q;
				break;
			}
			rgb.a = 1f;
		}
	}


	/// <summary>
	/// Convert a RGB color to a HSL color.
	/// </summary>
	/// <param name="c">The color.</param>
	/// <param name="h">The hue.</param>
	/// <param name="s">The saturation.</param>
	/// <param name="l">The light.</param>
	/// <remarks> From http://gamedev.stackexchange.com/a/60513 </remarks>
	public static void RGBtoHSL(Color c, out float h, out float s, out float l){
		float cmin = Mathf.Min(Mathf.Min(c.r, c.g), c.b);
		float cmax = Mathf.Max(Mathf.Max(c.r, c.g), c.b);

		// Luminance
		l = (cmin + cmax) / 2.0f;

		if(cmin == cmax){
			s = h = 0;
		} else{
			float delta = cmax - cmin;

			// Saturation
			s = l <= 0.5f ? delta / (cmax + cmin) : delta / (2 - (cmax + cmin));

			// Hue
			h = 0;
			if(c.r == cmax)
				h = (c.g - c.b) / delta;
			else if(c.g == cmax)
				h = 2.0f + (c.b - c.r) / delta;
			else if(c.b == cmax)
				h = 4.0f + (c.r - c.g) / delta;

			// Repeat moves a negative hue from the red sector into 0 to 360.
			h = Mathf.Repeat(h * 60, 360);
		}
	}
	#endregion
}
