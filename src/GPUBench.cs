using System.Collections;
using UnityEngine;
using System.Diagnostics;
using Debug = UnityEngine.Debug;


/// <summary>
/// Our simple benchmark component : it records a user-specified number of frames to an offscreen buffer (trying to bypass
/// Vsync restriction on a framerate), averages FPS of the whole run and writes it to GUI.
/// The performed part of the test is defined by walk-throuhg animation which is sampled at the desired number of points;
/// though this approach has advantage in a case that the test run duration doesn't depend on playspeeds of that animation,
/// a better, much more predictable performance can be obtained using time-driven animation.
/// </summary>
public class GPUBench : MonoBehaviour
{
	private int NumBenchFrames = 1000;
	private int FixedResWidth = 1280;
	private int FixedResHeight = 720;
	/// <summary>
	/// Stays negative until a benchmark finishes, which keeps the result hidden in OnGUI.
	/// </summary>
	private float BenchDuration = -1f;

	void Awake()
	{
		// Benchmarks always run at high shader quality, whatever the device grade.
		GraphicsDetailsUtl.SetShaderQuality(GraphicsDetailsUtl.Quality.High);
	}

	//Just for demo playback
	IEnumerator StartCameraFlyThrough(int numRepeats)
	{
		// Expects an object named InGameCamera and an Animation on this object. GameCamera is
		// paused so it does not fight the animated transform, and the camera pose is restored
		// afterwards.
		GameObject gameCamera = GameObject.Find("InGameCamera");
		Vector3 camPos = gameCamera.transform.position;
		Quaternion camRot = gameCamera.transform.rotation;

		GameCamera gameCamScript = gameCamera.GetComponent<GameCamera>();
		if(gameCamScript)
			gameCamScript.enabled = false;

		for (int i = 0; i < numRepeats; ++i)
		{   
			Animation anim = (Animation)gameObject.GetComponent<Animation>();
            foreach (AnimationState state in anim)
            {
                if (anim.Play(state.name))
                {
                    // Each clip plays to its end before the next starts, so a run lasts the sum of
                    // the clip lengths times numRepeats.
                    yield return new WaitForSeconds(anim[state.name].length);
                } 
            }
		}
		gameCamera.transform.position = camPos;
		gameCamera.transform.rotation = camRot;

		if(gameCamScript)
			gameCamScript.enabled = true;
	}


	/// <summary>
	/// Renders all frames in one synchronous call, so the app stalls for the whole run. Rendering
	/// offscreen keeps the rate from being capped by vsync.
	/// </summary>
	private void PerformOffScreenBenchmark(int numFramesPerCamPath)
	{
        var gameCamera = GameObject.Find("InGameCamera");
        var camPos = gameCamera.transform.position;
        var camRot = gameCamera.transform.rotation;

        var gameCamScript = gameCamera.GetComponent<GameCamera>();
        if (gameCamScript)
            gameCamScript.enabled = false;

        var origRT = RenderTexture.active;
        var offscreenRT = new RenderTexture(FixedResWidth, FixedResHeight, 1, RenderTextureFormat.ARGB32);
        if (!offscreenRT)
        {
            Debug.LogError("Unable to create offscreen RT");
        }

        RenderTexture.active = offscreenRT;

        var watch = new Stopwatch();
        watch.Start();

        Camera.main.targetTexture = offscreenRT;
        var anim = (Animation)gameObject.GetComponent<Animation>();
        foreach (AnimationState state in anim)
        {
            // Samples at evenly spaced normalized times. 1000 frames give steps of 0.001, from 0
            // up to 0.999.
            var frameAdvance = 1.0f / numFramesPerCamPath;
            for (int i = 0; i < numFramesPerCamPath; ++i)
            {
                state.normalizedTime = i * frameAdvance;
                state.weight = 1.0f;
                state.enabled = true;
                // The state is enabled only for Sample, so at other times the animation system
                // does not move the camera.
                anim.Sample();
                state.enabled = false;
                Camera.main.Render();
            }
            state.enabled = false;
        }

        watch.Stop();
        // The duration covers animation sampling as well as rendering.
        BenchDuration = watch.ElapsedMilliseconds / 1000f;
        Camera.main.targetTexture = null;
        // Restores the previous render target, so later rendering no longer goes to the offscreen
        // texture.
        RenderTexture.active = origRT;

        gameCamera.transform.position = camPos;
        gameCamera.transform.rotation = camRot;

        if (gameCamScript)
            gameCamScript.enabled = true;
    }
	
	void OnGUI()
	{
		GUILayout.BeginVertical();
		GUILayout.Space(300f);

		if (GUILayout.Button("Demo mode"))
		{
			// to trigger benchmark
			StartCoroutine(StartCameraFlyThrough(1));
		}

		GUILayout.Space(100f);
		if (GUILayout.Button("Run offscreen benchmark"))
		{
			// to trigger benchmark
			PerformOffScreenBenchmark(NumBenchFrames);

		}
		if (BenchDuration > 0.0f)
		{
			// 1000 frames in 4 s show 250.
			var fps = (NumBenchFrames / BenchDuration);
			var resultString = "Benchmark result (" + FixedResWidth + "x" + FixedResHeight + ") : avg FPS :" + fps;
			GUILayout.TextArea(resultString);
		}
		GUILayout.EndVertical();
	}
}
