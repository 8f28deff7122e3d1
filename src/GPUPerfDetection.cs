using UnityEngine;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

/// <summary>
/// Our quick-n-dirty GPU benchmarking to get detailed performance info, can be triggered by the detection routine if CPU indicators are ok.
/// At the moment only fillrate test is used, as pixel processing represents the main bottleneck for our rendering. 
/// In general, our tests exploit the nature of Unity GPU synchronization between individual frames : i.e. we can queue multiple frames (valid for ~2 frames),
/// which really helps the CPU-side performance, but makes us loose the exact notion of when given frame actually finishes processing on the graphics card,
/// thus we fall back to force the synchronization by reading results of an offscreen render (picture value which most probably gets compared against th ethreshold),
/// and then use CPU time measurement to get the estimate for the fillrate value.
/// </summary>
public class GPUPerfDetection
{
	private Material m_GPUPerfDetectMat;

	public GPUPerfDetection()
	{
		// Without the shader the material stays null, and GPUFillrateTest returns -1.
		var sh = Shader.Find("TALNOVIO/GPUPerfDetect");
		if (sh)
		{
			m_GPUPerfDetectMat = new Material(sh);
		}
		else
		{
			Debug.LogError("Unable to load GPU perf detection shader");
		}
	}

	// Simple, old-school OpenGL-based fillrate test :  runs just for a while(300 full-screen overdraw iterations), so we can detect regressions only for cases where
	// there is some progress in the results(real values, not measured on a 60Hz refresh rate).
	// Changes the global RT, so should be used at app beginning (before menus, gameplay scene, LOS and cover calculations etc). 
	public float GPUFillrateTest()
	{
		if (!m_GPUPerfDetectMat)
			return -1.0f;

		// A fixed small target, so the result does not depend on screen resolution.
		var rt = new RenderTexture(256, 128, 0, RenderTextureFormat.Default, RenderTextureReadWrite.Default);

		var watch = new Stopwatch();
		var col = Color.white;
		watch.Start();
		RenderTexture.active = rt;
		GL.PushMatrix();
		GL.LoadOrtho();
		// Each pass clears the target and draws one quad over all of it, 300 passes in all.
		for (int i = 0; i < 300; ++i)
		{
			// Red changes every pass, from 0 up to 299/300.
			col.r = (float)i / 300.0f;
			m_GPUPerfDetectMat.SetPass(0);
            m_GPUPerfDetectMat.SetColor("_Color", col);
			GL.Clear(false, true, Color.black);
            GL.Begin(GL.QUADS);
			GL.Vertex3(0.0f, 0.0f, 0.0f);
			GL.TexCoord2(0.0f, 0.0f);
			GL.Vertex3(1.0f, 0.0f, 0.0f);
			GL.TexCoord2(1.0f, 0.0f);
			GL.Vertex3(1.0f, 1.0f, 0.0f);
			GL.TexCoord2(1.0f, 1.0f);
			GL.Vertex3(0.0f, 1.0f, 0.0f);
			GL.TexCoord2(0.0f, 1.0f);
            GL.End();
		}
		GL.PopMatrix();
		var readback = new Texture2D(1, 1, TextureFormat.RGB24, false);
		readback.ReadPixels(new Rect(0, 0, 1, 1), 0, 0, false);
		RenderTexture.active = null;
		watch.Stop();
		UnityEngine.Object.Destroy(readback);
        float durationSeconds = watch.ElapsedMilliseconds / 1000.0f;
        // The timer counts whole milliseconds, so a run under 1 ms would give a zero duration.
        // 1000 is returned instead of dividing by zero.
        if (watch.ElapsedMilliseconds < 1)
            return 1000.0f;
		// Passes per second: 300 passes in 1.5 s give 200.
		return 300.0f / durationSeconds;
	}
}
