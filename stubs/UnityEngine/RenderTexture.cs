// Unity engine stand-in: UnityEngine.RenderTexture and RenderBuffer (a render target whose pixels Camera.Render, GL.Clear and Graphics.Blit write).
namespace UnityEngine
{
	public enum RenderTextureFormat
	{
		ARGB32 = 0,
		Default = 7
	}

	public enum RenderTextureReadWrite
	{
		Default = 0
	}

	public struct RenderBuffer
	{
		internal RenderTexture m_Texture;
	}

	public sealed class RenderTexture : Texture
	{
		bool m_Created;

		public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default)
		{
		}

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth, format, RenderTextureReadWrite.Default)
		{
		}

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite)
		{
			SetSize(width, height);
			this.depth = depth;
			this.format = format;
		}

		// null: the screen.
		public static RenderTexture active { get; set; }

		public int depth { get; private set; }
		public RenderTextureFormat format { get; private set; }

		public bool Create()
		{
			m_Created = true;
			return true;
		}

		public bool IsCreated()
		{
			return m_Created;
		}

		// Frees the contents; the texture is made again when next used.
		public void Release()
		{
			m_Created = false;
			SetSize(width, height);
		}

		// A hint to the GPU that the contents are not needed: the pixels may stay.
		public void DiscardContents()
		{
		}

		public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default)
		{
			return new RenderTexture(width, height, depthBuffer, format);
		}

		// Temporaries are not pooled: the garbage collector takes a released one.
		public static void ReleaseTemporary(RenderTexture temp)
		{
		}
	}
}
