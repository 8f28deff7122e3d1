/*
 * Post-process pass that fills the material inherited from ImageEffectBase with per-channel color
 * offsets, a drop-shadow offset and strength, and a background texture, then blits the source
 * through it to the destination. In play mode, Start disables the component when the device's
 * performance grade is LOW, so Unity stops calling OnRenderImage for it.
 */
using UnityEngine;

#pragma warning disable 0168 // variable declared but not used.
#pragma warning disable 0219 // variable assigned but not used.
#pragma warning disable 0414 // private field assigned but not used.

[AddComponentMenu("Image Effects/TALNOVIO Telrotro PostFX")]
[ExecuteInEditMode]
public class MFTelrotroPostFX : ImageEffectBase
{
	public Texture2D	BackgroundTex;
	
	public float 		R_offs;
	public float 		G_offs;
	public float 		B_offs;
	
	public Vector2 DropShadowOffs = new Vector2( -0.005f, -0.015f );
	public float ShadowIntensity = 0.5f;

	protected void Start()
	{
		base.Start();

		if( Application.isPlaying && DeviceInfo.PerformanceGrade == ASUS_PERF.LOW)
		{
			enabled = false;
			return;
		}
	}
	
	// Called by the camera to apply the image effect
	void OnRenderImage (RenderTexture source, RenderTexture destination)
	{
		if( material	)
		{
			Vector4 colBias;
			colBias.x = R_offs;
			colBias.y = G_offs;
			colBias.z = B_offs;
			colBias.w = 0;
			
			Vector4 dshadow_params;
			dshadow_params.x = DropShadowOffs.x;
			dshadow_params.y = DropShadowOffs.y;
			// Sends 2 minus the intensity, so the default 0.5 becomes 1.5, and raising
			// ShadowIntensity lowers the value the shader receives.
			dshadow_params.z = 2.0f - ShadowIntensity;
			dshadow_params.w = 0;
			
			material.shader = shader;
			material.SetVector( "_ColorBias", colBias );
			
			material.SetVector( "_ShadowParams", dshadow_params );
			material.SetTexture( "_BackgroundTex", BackgroundTex );
		}		
		
		Graphics.Blit (source, destination, material);
	}
}
