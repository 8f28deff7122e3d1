// Unity engine stand-in: UnityEngine.Texture (a picture of width x height pixels, held on the CPU side; row 0 is the bottom).
namespace UnityEngine
{
	public enum FilterMode
	{
		Point = 0,
		Bilinear = 1
	}

	public enum TextureWrapMode
	{
		Repeat = 0,
		Clamp = 1
	}

	public class Texture : Object
	{
		internal int m_Width;
		internal int m_Height;
		// Allocated on first use; every format the game uses has 8 bits a channel.
		Color32[] m_Pixels;

		public int width { get { return m_Width; } }
		public int height { get { return m_Height; } }

		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;

		internal virtual bool HasAlpha { get { return true; } }

		internal Color32[] Pixels
		{
			get { return m_Pixels ??= new Color32[m_Width * m_Height]; }
		}

		internal void SetSize(int width, int height)
		{
			m_Width = width;
			m_Height = height;
			m_Pixels = null;
		}

		internal void Store(int index, Color c)
		{
			Color32 p = c;
			if (!HasAlpha)
				p.a = 255;
			Pixels[index] = p;
		}

		// The colour is converted once: a benchmark clears a 1280x720 target a thousand times.
		internal void Fill(Color c)
		{
			Color32 p = c;
			if (!HasAlpha)
				p.a = 255;
			System.Array.Fill(Pixels, p);
		}

		// The pixel at (x, y), wrapped or clamped as wrapMode says.
		internal Color Read(int x, int y)
		{
			if (m_Width == 0 || m_Height == 0)
				return Color.clear;
			if (wrapMode == TextureWrapMode.Clamp)
			{
				x = x < 0 ? 0 : x >= m_Width ? m_Width - 1 : x;
				y = y < 0 ? 0 : y >= m_Height ? m_Height - 1 : y;
			}
			else
			{
				x = ((x % m_Width) + m_Width) % m_Width;
				y = ((y % m_Height) + m_Height) % m_Height;
			}
			return Pixels[y * m_Width + x];
		}

		// Bilinear sample at normalized coordinates, pixel centres at (i + 0.5) / size.
		internal Color Sample(float u, float v)
		{
			float fx = u * m_Width - 0.5f;
			float fy = v * m_Height - 0.5f;
			int x = (int)System.MathF.Floor(fx);
			int y = (int)System.MathF.Floor(fy);
			float tx = fx - x;
			float ty = fy - y;
			Color bottom = Color.Lerp(Read(x, y), Read(x + 1, y), tx);
			Color top = Color.Lerp(Read(x, y + 1), Read(x + 1, y + 1), tx);
			return Color.Lerp(bottom, top, ty);
		}

		// Copies the whole of source onto this texture, scaled to its size.
		internal void CopyFrom(Texture source)
		{
			for (int y = 0; y < m_Height; y++)
				for (int x = 0; x < m_Width; x++)
					Store(y * m_Width + x, source.m_Width == m_Width && source.m_Height == m_Height
						? source.Read(x, y)
						: source.Sample((x + 0.5f) / m_Width, (y + 0.5f) / m_Height));
		}
	}
}
