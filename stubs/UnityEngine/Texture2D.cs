// Unity engine stand-in: UnityEngine.Texture2D (pixels read and written for real; PNG/JPG through StbImageSharp and StbImageWriteSharp).
using System;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
	/// <summary>
	/// Keeps the pixels in one array with the bottom row first; LoadImage flips the top-down rows
	/// that StbImageSharp decodes, and the encoders flip them back for StbImageWriteSharp. The
	/// format only decides whether alpha is kept.
	/// </summary>
	public enum TextureFormat
	{
		RGB24 = 3,
		ARGB32 = 5,
		DXT1 = 10,
		PVRTC_RGB2 = 30,
		PVRTC_RGBA2 = 31,
		PVRTC_RGB4 = 32,
		PVRTC_RGBA4 = 33
	}

	public sealed class Texture2D : Texture
	{
		// For Instantiate.
		Texture2D()
		{
		}

		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true)
		{
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height, format, mipmap, false)
		{
		}

		/// <summary>
		/// This stub ignores the mipmap and linear arguments, unlike Unity, which builds mip levels
		/// when mipmap is true and keeps the data linear when linear is true.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear)
		{
			SetSize(width, height);
			this.format = format;
		}

		public TextureFormat format { get; private set; }

		internal override bool HasAlpha
		{
			get { return format != TextureFormat.RGB24 && format != TextureFormat.DXT1 && format != TextureFormat.PVRTC_RGB2 && format != TextureFormat.PVRTC_RGB4; }
		}

		// The pixels live on the CPU side only: there is nothing to upload.
		public void Apply()
		{
		}

		public bool Resize(int width, int height)
		{
			SetSize(width, height);
			return true;
		}

		public Color GetPixel(int x, int y)
		{
			return Read(x, y);
		}

		public Color GetPixelBilinear(float u, float v)
		{
			return Sample(u, v);
		}

		public Color[] GetPixels()
		{
			return GetPixels(0, 0, width, height);
		}

		// Only the top mip level is kept.
		public Color[] GetPixels(int miplevel)
		{
			return GetPixels();
		}

		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			if (x < 0 || y < 0 || blockWidth < 0 || blockHeight < 0 || x + blockWidth > width || y + blockHeight > height)
				throw new ArgumentException("Texture rectangle is out of bounds");
			Color[] colors = new Color[blockWidth * blockHeight];
			for (int row = 0; row < blockHeight; row++)
				for (int col = 0; col < blockWidth; col++)
					colors[row * blockWidth + col] = Pixels[(y + row) * width + x + col];
			return colors;
		}

		public void SetPixels(Color[] colors)
		{
			SetPixels(colors, 0);
		}

		/// <summary>
		/// This stub ignores miplevel and always writes the full-size pixels, where Unity writes
		/// the given mip level.
		/// </summary>
		public void SetPixels(Color[] colors, int miplevel)
		{
			if (colors.Length < width * height)
				throw new ArgumentException("Array size must be at least width*height");
			for (int i = 0; i < width * height; i++)
				Store(i, colors[i]);
		}

		public void ReadPixels(Rect source, int destX, int destY)
		{
			ReadPixels(source, destX, destY, true);
		}

		// Reads from RenderTexture.active; with no active render texture (the screen) nothing is read.
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
		{
			RenderTexture from = RenderTexture.active;
			if (from == null)
				return;
			int sx = (int)source.x;
			int sy = (int)source.y;
			for (int row = 0; row < (int)source.height; row++)
			{
				for (int col = 0; col < (int)source.width; col++)
				{
					int fx = sx + col, fy = sy + row, tx = destX + col, ty = destY + row;
					if (fx >= 0 && fy >= 0 && fx < from.width && fy < from.height && tx >= 0 && ty >= 0 && tx < width && ty < height)
						Store(ty * width + tx, from.Pixels[fy * from.width + fx]);
				}
			}
		}

		// Compressed GPU data (the only kind the game hands over) is not decoded: the pixels stay as they are.
		public void LoadRawTextureData(byte[] data)
		{
		}

		public bool LoadImage(byte[] data)
		{
			ImageResult image;
			try
			{
				image = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
			}
			catch (Exception)
			{
				image = null;
			}
			if (image == null)
				return false;
			bool alpha = image.SourceComp == StbImageSharp.ColorComponents.GreyAlpha || image.SourceComp == StbImageSharp.ColorComponents.RedGreenBlueAlpha;
			format = alpha ? TextureFormat.ARGB32 : TextureFormat.RGB24;
			SetSize(image.Width, image.Height);
			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					int i = ((height - 1 - y) * width + x) * 4;
					Pixels[y * width + x] = new Color32(image.Data[i], image.Data[i + 1], image.Data[i + 2], image.Data[i + 3]);
				}
			}
			return true;
		}

		public byte[] EncodeToPNG()
		{
			using (MemoryStream stream = new MemoryStream())
			{
				new ImageWriter().WritePng(TopDownBytes(), width, height, Components, stream);
				return stream.ToArray();
			}
		}

		public byte[] EncodeToJPG(int quality)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				new ImageWriter().WriteJpg(TopDownBytes(), width, height, Components, stream, quality);
				return stream.ToArray();
			}
		}

		StbImageWriteSharp.ColorComponents Components
		{
			get { return HasAlpha ? StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha : StbImageWriteSharp.ColorComponents.RedGreenBlue; }
		}

		// The pixels as image files hold them: top row first, 3 or 4 bytes a pixel.
		byte[] TopDownBytes()
		{
			int n = HasAlpha ? 4 : 3;
			byte[] bytes = new byte[width * height * n];
			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					Color32 p = Pixels[y * width + x];
					int i = ((height - 1 - y) * width + x) * n;
					bytes[i] = p.r;
					bytes[i + 1] = p.g;
					bytes[i + 2] = p.b;
					if (n == 4)
						bytes[i + 3] = p.a;
				}
			}
			return bytes;
		}
	}
}
