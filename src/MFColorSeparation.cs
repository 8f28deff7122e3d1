/*
 * Applies the color separation shader to each frame, turning the separation width in pixels into a
 * fraction of the source width.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("Image Effects/TALNOVIO color separation")]
public class MFColorSeparation : ImageEffectBase
{
	public float SeparationInPixels = 0.5f;

	protected void Start()
	{
		base.Start();
		
		if (Application.isPlaying)
		{
			if ((int)DeviceInfo.PerformanceGrade == (int)DevicePerformanceGrade.Low)
			{
				// bail out on low grade devices
				
				enabled = false;
				
				return;
			}
		}
	}

	void OnRenderImage (RenderTexture source, RenderTexture destination) 
	{
		if (material)
		{
			material.shader = shader;
			// 0.5 pixels on a 1920-wide source gives about 0.00026.
			material.SetVector("_Params", new Vector4(SeparationInPixels / source.width, 0.0f, 0.0f, 0.0f));
		}

		Graphics.Blit(source, destination, material);
	}
}
