using Server;
using UnityEngine;
using Xunit;

// The building scene (Assets/Scenes/dlc.txt) as the game loads it: the startup model set as the hub sets
// it, driven by touches on its GUI and on the kit's box.
public class BuildSceneTests
{
	static readonly List<string> Logged = new List<string>();

	static void OnLog(string text, string stackTrace, LogType type)
	{
		if (type == LogType.Exception || type == LogType.Error)
		{
			Logged.Add(type + ": " + text + "\n" + stackTrace);
		}
	}

	static GuiFrontend Frontend
	{
		get { return (GuiFrontend)UnityEngine.Object.FindObjectOfType(typeof(GuiFrontendMain)); }
	}

	// Until the kit is loaded and its first screen is up.
	static bool Loaded()
	{
		return Game.Instance != null && Game.Instance.Model != null && !Game.LoadInProgress && !Game.LoadingScreenActive
			&& Frontend != null && Frontend.TopView is GuiMenuBox;
	}

	// The scene with the tutorial kit as the startup model, as Hub.OpenTutorialModel hands it over.
	static void LoadTutorialKit()
	{
		Unity.Start();
		Logged.Clear();
		PersistentInfo.Instance.modelInfo = PersistentInfo.Instance.tutorialModelInfo;
		Engine.LoadScene("dlc");
		Assert.True(Host.RunUntil(Loaded));
	}

	static void Touch(Vector2 p)
	{
		Engine.Touch(0, TouchPhase.Began, p.x, p.y);
		Engine.Frame();
		Engine.Touch(0, TouchPhase.Ended, p.x, p.y);
		Engine.Frame();
		Engine.Run(1f);
	}

	static void Tap(string path)
	{
		GameObject go = GameObject.Find("/" + path);
		Assert.True(go != null, path);
		Touch(go.GetComponent<GuiTransform>().ScreenPosition.center);
	}

	// A touch on a 3D object of the box, through the camera that shows it.
	static void TouchObject(string path)
	{
		GameObject go = GameObject.Find(path);
		Assert.True(go != null, path);
		Touch(GameCamera.Instance.CurrentCamera.WorldToScreenPoint(go.GetComponent<Renderer>().bounds.center));
	}

	static void WithLog(Action test)
	{
		Application.logMessageReceived += OnLog;
		try
		{
			test();
			Assert.True(Logged.Count == 0, string.Join("\n", Logged));
		}
		finally
		{
			Application.logMessageReceived -= OnLog;
		}
	}

	[Fact]
	public void SceneLoadsTheStartupKitRunsAndLeavesWithoutErrors()
	{
		WithLog(() =>
		{
			LoadTutorialKit();
			Engine.Run(3f);
			Model model = Game.Instance.Model;
			Assert.Equal("DodgeViper_prefab", model.AssetBundleInfo.PackageName);
			Assert.Same(BoxManager.Instance.FindBox("Box_Kit"), model.Box);
			Assert.True(model.Box.gameObject.activeSelf);
			Assert.Equal(Game.E_Mode.Box, Game.Instance.mode);

			// Leaving through the game's own scene change unloads every object of the scene.
			Game.Instance.LoadScene("dlc");
			Assert.True(Host.RunUntil(() => Game.Instance != null && Game.Instance.Model == null && Frontend != null && Frontend.TopView != null));
			Engine.Run(1f);
		});
	}

	[Fact]
	public void FreshStartRunsTheTutorialInTheBuildingSceneWithItsKit()
	{
		WithLog(() =>
		{
			using (GameServer.Start())
			{
				Unity.Start();
				Logged.Clear();
				Engine.LoadScene("hub");
				Assert.True(Host.RunUntil(() => Application.loadedLevelName == "dlc" && Loaded(), 20f));
				Engine.Run(1f);
			}
			Assert.Equal("DodgeViper_prefab", Game.Instance.Model.AssetBundleInfo.PackageName);
			Assert.True(Tutorial.Instance.inProgress);
			Assert.Equal(Tutorial.E_Progress.OpenBox, Tutorial.Instance.progress);
			Assert.True(Frontend.Contains("Screen_Tutorial"));
			Assert.Equal("Screen_Box", Frontend.TopView.name);
		});
	}

	[Fact]
	public void StartAssemblyFromTheOpenedBoxReachesTheWorkbench()
	{
		WithLog(() =>
		{
			LoadTutorialKit();
			Model model = Game.Instance.Model;

			// The lid opens, a bag comes out, and only then is Start offered.
			TouchObject("BoxManager/Box_Kit/Cover");
			Assert.True(model.Box.isCoverOpened);
			Assert.Null(GameObject.Find("/GuiFrontendMain/Screen_Box/button_StartAssembly"));
			TouchObject(model.name + "/BoxContent/Bag_A");
			Assert.True(model.Box.isBagOut);
			Assert.Equal("Bag_A", model.Box.currentBag.name);

			Tap("GuiFrontendMain/Screen_Box/button_StartAssembly");
			Engine.Run(2f);
			Assert.IsType<GuiMenuWorkbench>(Frontend.TopView);
			Assert.Equal(Game.E_Mode.Workbench, Game.Instance.mode);
			Assert.Equal(1, model.BuildNum);
			Assert.False(model.Box.gameObject.activeSelf);
			// The tutorial has gone on to the manual.
			Assert.Equal(Tutorial.E_Progress.OpenManual, Tutorial.Instance.progress);
		});
	}
}
