using Server;
using UnityEngine;
using Xunit;
using static Unity;

// The building scene (Assets/Scenes/dlc.txt) as the game loads it: the startup model set as the hub sets
// it, driven by touches on its GUI and on the kit's box.
public class BuildSceneTests
{
	// Until the kit is loaded and its first screen is up.
	internal static bool Loaded()
	{
		return Game.Instance != null && Game.Instance.Model != null && !Game.LoadInProgress && !Game.LoadingScreenActive
			&& Frontend != null && Frontend.TopView is GuiMenuBox;
	}

	// The scene with the tutorial kit as the startup model, as Hub.OpenTutorialModel hands it over.
	static void LoadTutorialKit()
	{
		Unity.Start();
		PersistentInfo.Instance.modelInfo = PersistentInfo.Instance.tutorialModelInfo;
		Engine.LoadScene("dlc");
		Assert.True(Host.RunUntil(Loaded));
	}

	// A touch on a 3D object of the box, through the camera that shows it.
	static void TouchObject(string path)
	{
		GameObject go = GameObject.Find(path);
		Assert.True(go != null, path);
		Touch(GameCamera.Instance.CurrentCamera.WorldToScreenPoint(go.GetComponent<Renderer>().bounds.center));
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

			// Start is offered once the lid is open: the kit's one bag comes out with it.
			Assert.Null(GameObject.Find("/GuiFrontendMain/Screen_Box/button_StartAssembly"));
			TouchObject("BoxManager/Box_Kit/Cover");
			Assert.True(model.Box.isCoverOpened);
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

	// A gesture of one or two fingers: their points frame by frame, down at the first, up at the last.
	internal static void Gesture(Vector2[] finger0, Vector2[] finger1 = null)
	{
		for (int i = 0; i < finger0.Length; i++)
		{
			TouchPhase phase = i == 0 ? TouchPhase.Began : i == finger0.Length - 1 ? TouchPhase.Ended : TouchPhase.Moved;
			Engine.Touch(0, phase, finger0[i].x, finger0[i].y);
			if (finger1 != null)
				Engine.Touch(1, phase, finger1[i].x, finger1[i].y);
			Engine.Frame();
		}
	}

	internal static Vector2[] Line(Vector2 from, Vector2 to, int steps = 8)
	{
		return Enumerable.Range(0, steps + 1).Select(i => from + (to - from) * (i / (float)steps)).ToArray();
	}

	static void RunUntil(Tutorial.E_Progress progress)
	{
		Assert.True(Host.RunUntil(() => Tutorial.Instance.progress == progress, 5f), "at " + Tutorial.Instance.progress);
	}

	[Fact]
	public void TutorialWorkbenchStepsFollowTheTouches()
	{
		WithLog(() =>
		{
			LoadTutorialKit();
			TouchObject("BoxManager/Box_Kit/Cover");
			Tap("GuiFrontendMain/Screen_Box/button_StartAssembly");
			RunUntil(Tutorial.E_Progress.OpenManual);

			// The manual (more than two pages) is shown; a drag from its right page to the left turns it.
			Manual manual = Game.Instance.AssemblyManual;
			Assert.True(Host.RunUntil(() => manual.isShown && Tutorial.Instance.hintShown, 3f));
			Camera camera = GameCamera.Instance.CurrentCamera;
			Vector3 left = camera.WorldToScreenPoint(manual.leftDownCornerW), right = camera.WorldToScreenPoint(manual.rightUpCornerW);
			float y = (left.y + right.y) / 2;
			Gesture(Line(new Vector2(Mathf.Lerp(left.x, right.x, 0.9f), y), new Vector2(Mathf.Lerp(left.x, right.x, 0.1f), y)));
			RunUntil(Tutorial.E_Progress.DragPart);
			Assert.Equal(1, manual.LeftPageIndex);

			// Inventory item 1 dragged up onto the kit joins it.
			Rect item = ((GuiInventory)UnityEngine.Object.FindObjectOfType(typeof(GuiInventory))).GetItemPosition(1);
			Vector2 start = new Vector2(item.center.x, Screen.height - item.center.y), middle = new Vector2(640, 360);
			Gesture(Line(start, start + new Vector2(0, 40), 2).Concat(Line(start + new Vector2(0, 40), middle)).ToArray());
			RunUntil(Tutorial.E_Progress.Orbit);
			Assert.Single(Game.Instance.Model.WorkGroup.parts);

			// Swipe, pinch, two-finger drag (twice) and double tap.
			Gesture(Line(new Vector2(500, 360), new Vector2(650, 360), 3));
			RunUntil(Tutorial.E_Progress.Zoom);
			Gesture(Line(new Vector2(340, 360), new Vector2(580, 360), 6), Line(new Vector2(940, 360), new Vector2(700, 360), 6));
			RunUntil(Tutorial.E_Progress.Pan);
			for (int i = 0; i < 2; i++)
				Gesture(Line(new Vector2(200, 300), new Vector2(1000, 300), 10), Line(new Vector2(200, 420), new Vector2(1000, 420), 10));
			RunUntil(Tutorial.E_Progress.ResetZoom);
			Gesture(new[] { new Vector2(640, 300), new Vector2(640, 300) });
			Gesture(new[] { new Vector2(640, 300), new Vector2(640, 300), new Vector2(640, 300) });
			RunUntil(Tutorial.E_Progress.SlideInventory);
			// Its inventory's third item can be placed: the step goes on to the next by itself.
			RunUntil(Tutorial.E_Progress.ConnectFirstPart);
		});
	}
}
