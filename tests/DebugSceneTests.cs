using UnityEngine;
using Xunit;
using static Unity;

// The example scene of the debug and test tools (Assets/Scenes/debug.txt) as the player starts it with
// --scene debug, driven by keys and touches.
public class DebugSceneTests
{
	// Runs the job on the loaded scene; nothing may log an error or exception.
	static void WithDebugScene(Action job)
	{
		Unity.Start();
		WithLog(() =>
		{
			Engine.LoadScene("debug");
			Engine.Run(0.5f);
			job();
		});
	}

	[Fact]
	public void SceneStartsItsToolsTheCounterShowsTheFrameRateAndTheAdButtonHidesItsParent()
	{
		WithDebugScene(() =>
		{
			Assert.Equal("30.0", GameObject.Find("/FpsCounter").GetComponent<GuiText>().Text);
			Assert.Null(GameObject.Find("/DebugGui/Debug_Tools/Ads"));
			Assert.NotNull(GameObject.Find("/DebugGui/Screen_FbTest/button_FriendList"));
			Assert.NotNull(GameObject.Find("/DebugGui/Debug_Tools/button_Analyze"));
			Assert.True(DebugGraph.Enabled);
			Assert.False(DebugGraph.RenderEnabled);
		});
	}

	[Fact]
	public void F8TogglesTheGraph()
	{
		WithDebugScene(() =>
		{
			Key(KeyCode.F8);
			Assert.True(DebugGraph.RenderEnabled);
			Key(KeyCode.F8);
			Assert.False(DebugGraph.RenderEnabled);
		});
	}

	[Fact]
	public void OffscreenBenchmarkReportsItsFrameRateAndRestoresTheTargets()
	{
		WithDebugScene(() =>
		{
			Camera camera = Camera.main;
			// "Run offscreen benchmark": GPUBench's second IMGUI button, screen rows 434-456 from the top.
			Touch(new Vector2(640, Screen.height - 445));
			Assert.Contains(Logged, line => line.StartsWith("Benchmark result (1280x720) : avg FPS :"));
			Assert.True(Unity.Field<float>(camera.GetComponent<GPUBench>(), "BenchDuration") > 0f);
			Assert.Null(camera.targetTexture);
			Assert.Null(RenderTexture.active);
		});
	}

	[Fact]
	public void FacebookTestButtonsEachLogInFirstAndGetTheStandInsAnswer()
	{
		WithDebugScene(() =>
		{
			foreach (string button in new[] { "button_FriendList", "button_PlayerInfo", "button_PostText", "button_PostPicture", "button_ShowFriends" })
			{
				Logged.Clear();
				Tap("DebugGui/Screen_FbTest/" + button);
				// Nobody can log in: each stops after the login, which gave the input back.
				Assert.Equal(new[] { "Facebook: init: no Facebook account on this device", "Facebook: login: no Facebook account on this device" }, Logged);
				Assert.True(InputManager.Enabled);
			}
			Assert.Equal(SocialPlugin.State.FAILED, FacebookPlugin.Instance.PluginState);
		});
	}

	[Fact]
	public void AnalyzeButtonWritesAReportAndASecondOneBesideIt()
	{
		WithDebugScene(() =>
		{
			string folder = Path.Combine(Application.persistentDataPath, "LogResources");
			Tap("DebugGui/Debug_Tools/button_Analyze");
			string report = Assert.Single(Directory.GetFiles(folder));
			Assert.Matches(@"ResAn_debug_r\d+_\d\d\.\d\d\.\d{4}-\d\d\.\d\d\.txt$", report);
			string text = File.ReadAllText(report);
			Assert.Contains("Listing UnityEngine.AnimationClip", text);
			Assert.Contains("   - FlyThrough ", text);

			// A report in the same minute takes the next free name.
			Tap("DebugGui/Debug_Tools/button_Analyze");
			Assert.Contains(Directory.GetFiles(folder), file => file == report.Replace(".txt", "~2.txt"));
		});
	}
}
