using UnityEngine;

public static class GraphicsDetailsUtl
{
	// Each quality's value is the highest shader LOD it lets run.
	public enum Quality
	{
		High = 600
	}

	public static void SetShaderQuality(Quality quality)
	{
		Shader.globalMaximumLOD = (int)quality;
	}
}
