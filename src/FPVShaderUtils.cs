using UnityEngine;

public class FPVShaderUtils
{
	/// <summary>
	/// Sets the FPV projection parameters.
	/// </summary>
	/// <param name="mainCamFOVRad"> Main camera FOV in radians.</param>
	/// <param name="aspectRatio"> Pixel aspect ratio(device screen width/height ratio).</param>
    /// <param name="depthOffs"> A query for offseting depth used by the FPV camera.</param>
	public static void SetFPVProjectionParams( float mainCamFOVRad, float FPVCamFOVRad, float aspectRatio, float depthOffs)
	{
        Vector4 vec;

		float mainCamFOVTangent = 1.0f / Mathf.Tan(mainCamFOVRad * Mathf.Deg2Rad * 0.5f);
		float FPVCamFOVTangent = 1.0f / Mathf.Tan(FPVCamFOVRad * Mathf.Deg2Rad * 0.5f);
        // Ratio of the two projection cotangents. Equal fields of view give 1, and a narrower FPV
        // field gives a value above 1.
        var scale = FPVCamFOVTangent / mainCamFOVTangent;
        vec.x = scale;
        vec.y = scale;
		vec.z = 0.1f;
        vec.w = depthOffs;

        // Set as a global, so every shader reading _ProjParams sees it without per-material setup.
        // It has to be called again whenever the inputs change.
        Shader.SetGlobalVector("_ProjParams", vec);
	}
}
