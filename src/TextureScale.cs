using UnityEngine;

public static class TextureScale
{
	// Scales the texture's pixels bilinearly to width x height into target, or, with no target,
	// resizes the texture itself.
	public static void Bilinear(Texture2D texture, int width, int height, Texture2D target)
	{
		Texture2D scaled = RenderUtils.ScaleTexture(texture, width, height);
		if (target == null)
		{
			target = texture;
			target.Resize(width, height);
		}
		target.SetPixels(scaled.GetPixels());
		target.Apply();
		Object.Destroy(scaled);
	}
}
