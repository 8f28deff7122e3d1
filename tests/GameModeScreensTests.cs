using Server;
using UnityEngine;
using Xunit;
using static Unity;

// The building scene's game mode and the screens it opens (Assets/Scenes/dlc.txt): save variants, the paint shop's
// Assemble, the workbench's celebration buttons, the inspiration panel, the sticker shop's camera, colours and
// stickers, the tutorial's end. Driven by taps and drags through BuildSceneTests' helpers.
public class GameModeScreensTests
{
	const string Tutorial_Kit = "DodgeViper_prefab";

	static ModelInfo TutorialKit()
	{
		return PersistentInfo.Instance.tutorialModelInfo;
	}

	static void Tap(string path)
	{
		Unity.Tap("GuiFrontendMain/" + path);
	}

	// The kit in the building scene as PersistentInfo.LoadScene hands it over, for a player whose tutorial is at the
	// step given (saved before the tutorial wakes: the kit's info may wake it).
	static Model LoadKit(Func<ModelInfo> kit, Tutorial.E_Progress tutorial = Tutorial.E_Progress.End)
	{
		GameSave.TutorialProgress = tutorial.ToString();
		PersistentInfo.Instance.modelInfo = kit();
		PersistentInfo.Instance.packageName = PersistentInfo.Instance.modelInfo.PackageName;
		Engine.LoadScene("dlc");
		Assert.True(Host.RunUntil(() => Game.Instance != null && Game.Instance.Model != null && !Game.LoadInProgress
			&& !Game.LoadingScreenActive && Frontend != null && Frontend.TopView != null, 10f));
		Engine.Run(3f);
		return Game.Instance.Model;
	}

	// The bag out of the box, its animation over and its first part out: the workbench up.
	static void StartBag(Model model, int bag)
	{
		model.Box.SetCurrentBag(bag);
		Game.Instance.StartBagAssembly(model.Box.bags[bag]);
		Engine.Run(3f);
		Assert.IsType<GuiMenuWorkbench>(Frontend.TopView);
	}

	// The celebration of that name, once it takes its close (0.4 s after it shows), closed.
	static void CloseCelebration(string name)
	{
		Assert.True(Host.RunUntil(() => Frontend.TopView.name == name, 3f));
		Engine.Run(0.5f);
		Tap(name + "/CloseButton");
	}

	// The kit built in its workbench as its Assemble builds it, the celebration closed: game mode.
	static void Finish(Model model)
	{
		model.AssembleAll(false);
		CloseCelebration("Screen_CelebrationFinishedModel");
		Assert.IsType<GuiMenuGameMode>(Frontend.TopView);
		Assert.True(model.completed);
	}

	// The one-bag tutorial kit of a player who has done the tutorial, finished: game mode.
	static Model FinishedTutorialKit()
	{
		Unity.Start();
		Model model = LoadKit(TutorialKit);
		StartBag(model, 0);
		Finish(model);
		return model;
	}

	// A finger along the points, its last move onto the last one, where it lifts.
	static void Drag(IEnumerable<Vector2> points)
	{
		BuildSceneTests.Gesture(points.Append(points.Last()).ToArray());
	}

	[Fact]
	public void EmptySlotDuplicateMakesASecondVariantAndSwitchesToIt()
	{
		FinishedTutorialKit();

		// G19: the slot after the one variant offers a new one; Duplicate saves it and loads it.
		Tap("Screen_GameMode/button_Jobs");
		Tap("Screen_Jobs/List/ItemRenderer1");
		Tap("Popup_NewJob/Group/button_Duplicate");
		Engine.Run(2f);
		GameSave.GetModelSavesInfo(Tutorial_Kit, out int current, out int count);
		Assert.Equal(2, count);
		Assert.Equal(1, current);
		Assert.True(Game.Instance.Model.completed);
		Assert.IsType<GuiViewJobs>(Frontend.TopView);
	}

	[Fact]
	public void ManageDeleteRemovesTheVariantWithItsThumbnail()
	{
		Model model = FinishedTutorialKit();
		// A second variant as the jobs screen leaves it: its save and thumbnail.
		model.Save_Json(1);
		GameSave.SaveModelThumb(Tutorial_Kit, 1, new Texture2D(8, 8).EncodeToPNG());

		// G20: Manage shows the delete buttons on the disabled slots; Yes deletes.
		Tap("Screen_GameMode/button_Jobs");
		Tap("Screen_Jobs/ManageGroup/ButtonManage");
		Tap("Screen_Jobs/List/ItemRenderer1/Used/ButtonDelete");
		Tap("Popup_YesNoGoToTheShop/Group/AcceptButton");
		GameSave.GetModelSavesInfo(Tutorial_Kit, out int current, out int count);
		Assert.Equal(1, count);
		Assert.Equal(0, current);
		Assert.Null(GameSave.LoadModelThumb(Tutorial_Kit, 1));
	}

	[Fact]
	public void PaintShopAssembleCompletesTheKit()
	{
		Unity.Start();
		Model model = LoadKit(TutorialKit);
		StartBag(model, 0);
		Tap("Screen_Workbench/CloseButton");
		Tap("Screen_GameMode/button_PaintShop");

		// PS6: the kit's bag is not built yet, so Assemble is enabled, and builds it; the workbench, closed, brings its
		// celebration, whose close brings game mode.
		Tap("Screen_PaintShop/button_Assemble");
		Assert.True(model.completed);
		CloseCelebration("Screen_CelebrationFinishedModel");
		Assert.IsType<GuiMenuGameMode>(Frontend.TopView);
		Assert.False(model.celebrationShouldBeOpened);
	}

	[Fact]
	public void WorkbenchCelebrationButtonsOpenTheCelebrations()
	{
		Unity.Start();
		StartBag(LoadKit(TutorialKit), 0);

		Tap("Screen_Workbench/button_Celeb1");
		Assert.Equal("Screen_CelebrationFinishedBag", Frontend.TopView.name);
		CloseCelebration("Screen_CelebrationFinishedBag");
		Tap("Screen_Workbench/button_Celeb2");
		Assert.Equal("Screen_CelebrationFinishedModel", Frontend.TopView.name);
	}

	[Fact]
	public void InspirationPanelOfAFinishedKitResizesHidesAndShowsAgain()
	{
		using (GameServer.Start())
		{
			Unity.Start();
			// The download host's free kit, whose pictures the host serves: two bags, the first one's build joined last.
			bool indexLoaded = false;
			ProductIndexLoader.Instance.ProductIndexLoaded += net => indexLoaded = true;
			ProductIndexLoader.Instance.Download();
			Assert.True(Host.RunUntil(() => indexLoaded));
			Model model = LoadKit(() => (ModelInfo)ProductIndexLoader.Instance.productInfo.Find(p => p.PackageName == "AlternateRotation"));
			StartBag(model, 0);
			model.AssembleAll(false);
			CloseCelebration("Screen_CelebrationFinishedBag");
			Group bagA = model.Box.bags[0].workGroupStore;
			Tap("Screen_Workbench/button_BoxView");
			StartBag(model, 1);
			model.AssembleAll(false);
			CloseCelebration("Screen_CelebrationFinishedBag");
			model.AddToWorkGroup(bagA, E_ChangeWG_Reason.Drag);
			CloseCelebration("Screen_CelebrationFinishedModel");
			Assert.True(model.completed);

			// G24: both pictures are in; the small panel shows.
			string panel = "Screen_GameMode/Inspiration/";
			Assert.True(Host.RunUntil(() => GameObject.Find("/GuiFrontendMain/" + panel + "InspirationSmall/button_Next") != null, 5f));
			Tap(panel + "InspirationSmall/button_Resize");
			Assert.NotNull(GameObject.Find("/GuiFrontendMain/" + panel + "InspirationBig/Image"));
			Tap(panel + "InspirationBig/button_ShowHide");
			Assert.Null(GameObject.Find("/GuiFrontendMain/" + panel + "InspirationBig"));
			Tap(panel + "InspirationHidden/button_ShowHide");
			Assert.NotNull(GameObject.Find("/GuiFrontendMain/" + panel + "InspirationSmall/Image"));
		}
	}

	[Fact]
	public void StickerShopCameraStepsTheViewsAndToggleShowsAndHidesTheColours()
	{
		FinishedTutorialKit();
		Tap("Screen_GameMode/button_StickerShop");
		BlackBoard.OrbitCameraDesire orbit = Player.Instance.BlackBoard.Desire.OrbitCamera;
		Assert.Equal(E_CameraAlign.Custom, orbit.ECameraAllign);

		// SS4: the camera button steps from the user's view to the axis views in turn, and the camera follows.
		Quaternion before = GameCamera.Instance.Transform.rotation;
		Tap("Screen_StickerShop/button_Camera");
		Assert.Equal(E_CameraAlign.Left, orbit.ECameraAllign);
		Engine.Run(1f);
		Assert.True(Quaternion.Angle(before, GameCamera.Instance.Transform.rotation) > 30f);
		Tap("Screen_StickerShop/button_Camera");
		Assert.Equal(E_CameraAlign.Right, orbit.ECameraAllign);

		// The colours start out at the screen's right edge, only their toggle on it; it brings them in and takes them out.
		GuiBehaviour colours = GameObject.Find("/GuiFrontendMain/Screen_StickerShop/scroller_PaintsInventory").GetComponent<GuiBehaviour>();
		Assert.Equal(1280f, colours.GuiTransform.Position.x);
		Tap("Screen_StickerShop/scroller_PaintsInventory/toggle_Show");
		Assert.Equal(1080f, colours.GuiTransform.Position.x);
		Tap("Screen_StickerShop/scroller_PaintsInventory/toggle_Show");
		Assert.Equal(1280f, colours.GuiTransform.Position.x);
	}

	[Fact]
	public void StickerShopKeepsATappedAndADraggedStickerThroughAReloadAndClearRemovesThem()
	{
		Model model = FinishedTutorialKit();
		Tap("Screen_GameMode/button_StickerShop");
		const string shop = "Screen_StickerShop/";
		const string apply = shop + "group_Gizmo/group_Inner/group_Bottom/button_Apply";
		GuiStickerGizmo gizmo = Frontend.GetView<GuiMenuStickerShop>().GetComponentInChildren<GuiStickerGizmo>(true);

		// SS1: a tapped sticker shows its gizmo; Apply keeps it.
		Tap(shop + "scroller_Stickers/ItemRenderer0");
		Assert.True(gizmo.IsVisible);
		Tap(apply);

		// The next one, pulled along the sticker column and then out of it onto the kit in the middle of the screen, stays.
		Vector2 star = GameObject.Find("/GuiFrontendMain/" + shop + "scroller_Stickers/ItemRenderer1").GetComponent<GuiTransform>().ScreenPosition.center;
		Drag(new[] { star, star + new Vector2(0, 20) }.Concat(BuildSceneTests.Line(star + new Vector2(0, 40), new Vector2(640, 360))));
		Engine.Run(1f);
		Assert.True(gizmo.IsVisible);

		// Its gizmo follows a finger across the kit; its handle pulled outward makes the sticker larger.
		Vector2 centre = gizmo.GuiTransform.ScreenPosition.center;
		Drag(BuildSceneTests.Line(centre, centre - new Vector2(0, 60)));
		Assert.Equal(centre - new Vector2(0, 60), gizmo.GuiTransform.ScreenPosition.center);
		Vector2 handle = gizmo.GetChild<GuiButton>("group_Inner/button_RotateScale").GuiTransform.ScreenPosition.center;
		Drag(BuildSceneTests.Line(handle, handle + new Vector2(30, 30)));
		Tap(apply);
		Tap(shop + "CloseButton");

		// G1: game mode saved the kit; loaded again, it has both stickers.
		model = LoadKit(TutorialKit);
		Assert.IsType<GuiMenuGameMode>(Frontend.TopView);
		Assert.Equal(new[] { "Circle", "Star" }, model.Stickers.Select(s => s.StickerName));
		Assert.True(model.Stickers[1].Projector.Size > 1.2f);

		// SS3: Clear, accepted, takes them off.
		Tap("Screen_GameMode/button_StickerShop");
		Tap(shop + "button_Clear");
		Tap("Popup_DisassemblyYesNo/AcceptButton");
		Assert.Empty(model.Stickers);
	}

	[Fact]
	public void TutorialEndPutsTheKitInARegularSlotAndTheHubComesUp()
	{
		using (GameServer.Start())
		{
			// The tutorial's last step: its kit goes on in game mode; it was built in the workbench.
			Unity.Start();
			Model model = LoadKit(TutorialKit, Tutorial.E_Progress.MainMenu);
			Game.Instance.OpenWorkbench();
			Engine.Run(1f);
			Finish(model);

			// T3: on the tutorial's last step the hub button ends it: the kit goes into slot 0 and the hub loads.
			Tap("Screen_GameMode/button_Hub");
			Assert.True(Tutorial.Instance.finished);
			GameSave.GetModelSavesInfo(Tutorial_Kit, out int current, out int count);
			Assert.Equal(1, count);
			Assert.Equal(0, current);
			Assert.True(Host.RunUntil(() => Hub.Instance != null && !Hub.Instance.LoadInProgress, 20f));
		}
	}
}
