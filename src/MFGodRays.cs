using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("Image Effects/TALNOVIO GodRays")]
public class MFGodRays : MonoBehaviour
{
	public Texture2D 	m_SunTexture;
	public Transform	m_SunPosition;
	
	public float		m_SunSrcGlowSize = 0.5f;
	
	public float		m_Density 	= 0.75f;
	private float		m_Decay		= 0.5f;
	public float		m_Intensity	= 0.7f;
	public int			m_SafetyBorderSize = 8;
	
	private Material	m_RenderGlowMat;
	private Material	m_RadialBlurMat;
	private Material	m_CompositeMat;
	
	
	void Start()
	{
		Shader 	renderGlowShader 	= Shader.Find("TALNOVIO/Internal/GodRaysGlow");
		Shader 	radialBlurShader 	= Shader.Find("TALNOVIO/Internal/GodRaysBlur");
		Shader 	compositeShader 	= Shader.Find("TALNOVIO/PostFX/AddComposite");
		
		m_RenderGlowMat 	= new Material(renderGlowShader);
		m_RadialBlurMat 	= new Material(radialBlurShader);
		
		m_CompositeMat 		= new Material(compositeShader);
	}
	
	/// <summary>
	/// Gives the sun's position in viewport space (0..1 across the screen, origin bottom-left).
	/// Returns false when there is no main camera, no sun transform, or the sun is behind the
	/// camera.
	/// </summary>
	private bool GetSunScreenPos(out Vector2 screenPos)
	{
		screenPos = Vector2.zero;
		
		if(!Camera.main || !m_SunPosition)
			return false;
			
		Vector3 		posWS 	= m_SunPosition.transform.position;
		Vector3 		posCS 	= Camera.main.worldToCameraMatrix.MultiplyPoint(posWS);
		// Unity camera space looks down negative Z, so a positive z means the sun is behind the
		// viewer.
		if(posCS.z > 0)
			return false;
		 		
		Vector3	posVIEW = Camera.main.WorldToViewportPoint(posWS);		
		screenPos.x = posVIEW.x; 
		screenPos.y = posVIEW.y;
		
		return true;
	}
	
	/// <summary>
	/// The scene is copied to destination before source is reused as scratch space for the sun
	/// sprite. Swapping that order would lose the scene.
	/// </summary>
	void OnRenderImage (RenderTexture source, RenderTexture destination)
	{
		// Find where in the screen the sun should be 
		Vector2 screenSunPos = Vector2.zero;
		if(!GetSunScreenPos(out screenSunPos))
		{
			// With no visible sun, nothing is allocated, so this early return leaks no
			// temporaries.
			Graphics.Blit (source, destination);
			return;
		}
		
		// Copy the scene to the target first
		Graphics.Blit (source, destination);

		// Preserve the active RT and switch to the source
	    RenderTexture rtStore = RenderTexture.active;
		RenderTexture.active = source;
		
		// Render the sun, which we will blend against the scene in a while to make it look like its a volumetric glow
		source.DiscardContents();
		GL.Clear (false, true, Color.black);
		GL.PushMatrix();
		GL.LoadOrtho();
		
		// Leave some pixel space at the borders
		GL.Viewport (new Rect(m_SafetyBorderSize,m_SafetyBorderSize,source.width-2*m_SafetyBorderSize, source.height-2*m_SafetyBorderSize));
		
		float 		quadSize = m_SunSrcGlowSize;
		const float	zFar	 = 1.0f;
		// Ortho space spans 0..1 on both axes, so scaling the height by the aspect keeps the
		// sprite square in pixels. At 1920x1080, asp is 1.78 and a 0.5 half-size covers about 1920
		// by 1920 pixels.
		float		asp      = (float)source.width / (float)source.height;
		m_RenderGlowMat.SetTexture ("_MainTex", m_SunTexture);
		m_RenderGlowMat.SetPass (0);
		GL.Begin (GL.QUADS);
		GL.TexCoord2 (0.0f, 0.0f); 
		GL.Vertex3 (screenSunPos.x - quadSize, screenSunPos.y - quadSize*asp, zFar);
		GL.TexCoord2 (1.0f, 0.0f); 
		GL.Vertex3 (screenSunPos.x + quadSize, screenSunPos.y - quadSize*asp, zFar);
		GL.TexCoord2 (1.0f, 1.0f); 
		GL.Vertex3 (screenSunPos.x + quadSize, screenSunPos.y + quadSize*asp, zFar);
		GL.TexCoord2 (0.0f, 1.0f); 
		GL.Vertex3 (screenSunPos.x - quadSize, screenSunPos.y + quadSize*asp, zFar);
		GL.End ();
		GL.PopMatrix ();
		
		// Restore render state, blit the sky with the rendered sun to a tiny texture
		RenderTexture.active = rtStore;
		// Halving, then quartering, keeps each downsample step smooth.
		RenderTexture lrRT0 = RenderTexture.GetTemporary(source.width/2, source.height/2);
		RenderTexture lrRT1 = RenderTexture.GetTemporary(source.width/4, source.height/4);
		RenderTexture lrRT2 = RenderTexture.GetTemporary(source.width/4, source.height/4);
		lrRT0.DiscardContents();
		Graphics.Blit (source, lrRT0);
		lrRT1.DiscardContents();
		Graphics.Blit (lrRT0, lrRT1);
		
		// Do radial blur (in godrays shader)
		// -----------------------------------------------------------------------------------------
		// Setup paramters for rendering the main color texture
		Vector4 v = Vector4.zero;	
		Vector4 lightPos = Vector4.zero;
		v.x 		= m_Density;
		v.y			= m_Decay;
		v.z			= m_Intensity;
		lightPos.x	= screenSunPos.x;
		lightPos.y	= screenSunPos.y;
		
		// Render the glow with some fancy radial blur
		m_RadialBlurMat.SetVector ("_ScreenLightPos", lightPos);
		m_RadialBlurMat.SetVector ("_Params", v);
	 	// Clamp stops the blur from wrapping samples in from the opposite edge.
	 	lrRT1.wrapMode = TextureWrapMode.Clamp;
		lrRT2.wrapMode = TextureWrapMode.Clamp;
	
		// Render lowres results first
		lrRT2.DiscardContents();
		// Three ping-pong passes leave the result in lrRT2, which the composite reads. An even
		// pass count would end in lrRT1.
		Graphics.Blit (lrRT1, lrRT2, m_RadialBlurMat, 0);
		lrRT1.DiscardContents();
		Graphics.Blit (lrRT2, lrRT1, m_RadialBlurMat, 0);
		lrRT2.DiscardContents();
		Graphics.Blit (lrRT1, lrRT2, m_RadialBlurMat, 0);

		// Add the result to the framebuffer
		Graphics.Blit (lrRT2, destination, m_CompositeMat, 0);
				
		// Temporaries are taken every frame, so every one must be released here.
		RenderTexture.ReleaseTemporary (lrRT0);
		RenderTexture.ReleaseTemporary (lrRT1);
		RenderTexture.ReleaseTemporary (lrRT2);
	}
}
