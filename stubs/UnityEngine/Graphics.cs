// Unity engine stand-in: UnityEngine.Graphics (Blit copies pixels, render targets switch; mesh drawing is not rebuilt).
namespace UnityEngine
{
	public static class Graphics
	{
		public static RenderBuffer activeColorBuffer { get { return new RenderBuffer { m_Texture = RenderTexture.active }; } }
		public static RenderBuffer activeDepthBuffer { get { return new RenderBuffer { m_Texture = RenderTexture.active }; } }

		public static void SetRenderTarget(RenderTexture rt)
		{
			RenderTexture.active = rt;
		}

		public static void SetRenderTarget(RenderBuffer colorBuffer, RenderBuffer depthBuffer)
		{
			RenderTexture.active = colorBuffer.m_Texture;
		}

		public static void Blit(Texture source, RenderTexture dest)
		{
			RenderTexture.active = dest;
			if (dest != null)
				dest.CopyFrom(source);
		}

		// The material's shader is not run: the pixels are copied as they are.
		public static void Blit(Texture source, RenderTexture dest, Material mat)
		{
			Blit(source, dest);
		}

		public static void Blit(Texture source, RenderTexture dest, Material mat, int pass)
		{
			Blit(source, dest);
		}

		public static void DrawMeshNow(Mesh mesh, Matrix4x4 matrix)
		{
		}
	}
}
