using UnityEngine;
using Xunit;
using static Unity;

// The game classes of the kit scene through the first commit's callers: a kit loaded as Game loads it and
// built bag by bag, the tutorial's steps, the paint shop and the photo studio.
public class GameTests
{
	// The kit scene's objects that a kit's load and assembly go through.
	const string KitScene = @"
PaintShop : PaintShop
Game : Game Options Jukebox ModelPartSelector
  m_SingleColorRenderMaterial = @Kits/Part
Game/MainCamera : Camera GameCamera
  tag = ""MainCamera""
  BoxCamera = Game/MainCamera
  PhotoCamera = Game/MainCamera/PhotoCamera
  Background = Game/MainCamera/Background
Game/MainCamera/Background : Background
!Game/MainCamera/PhotoCamera : Camera
  backgroundColor = #2050a0ff
Game/PaintShop_PaintInstances : ProductLoader
  m_ProductType = Paint
Game/PaintShop_PaintInstances/Recent : Category
  OrderOverride = -999
Game/PaintShop_PaintInstances/Recent/Thinner : Paint
  m_Id = ""-""
  m_Color = #ffffff00
Game/PaintShop_PaintInstances/Basic : Category
Game/PaintShop_PaintInstances/Basic/Red : Paint
  m_Id = ""Red""
  m_Material = @Kits/Paints/Red
  m_Color = #c01010ff
PhotoStudio : PhotoStudio
Player : Player AudioSource
BoxManager : BoxManager
!BoxManager/Box_Kit : Box Animator
  m_Cover = BoxManager/Box_Kit/Cover
  m_AnimationRoot = BoxManager/Box_Kit
  m_BagCases = [{m_CaseRoot = BoxManager/Box_Kit/Cases/Bag_A, m_Cover = BoxManager/Box_Kit/Cover}, {m_CaseRoot = BoxManager/Box_Kit/Cases/Bag_B, m_Cover = BoxManager/Box_Kit/Cover}]
BoxManager/Box_Kit/Cover : MeshFilter MeshRenderer
  sharedMesh = @Kits/Cube
  sharedMaterial = @Kits/Part
BoxManager/Box_Kit/Cases
BoxManager/Box_Kit/Cases/Bag_A
BoxManager/Box_Kit/Cases/Bag_B
Manual : Manual
Manual/Book : Book
";

	// The kit scene's frontend without the hub's and the kit scene's own screens.
	// The paint shop screen with its paint and category lists, and the yes/no popup it asks with.
	const string PaintScene = @"
GameGui : GameGui ChooseModel
Gui : TestFrontend
Gui/Screen_PaintShop : GuiMenuPaintShop
Gui/Screen_PaintShop/button_Assemble : GuiButton
Gui/Screen_PaintShop/button_ResetZoom : GuiButton
Gui/Screen_PaintShop/button_Clear : GuiButtonHidingLabel
Gui/Screen_PaintShop/button_Undo : GuiButtonHidingLabel GuiTransform
  m_Rect = (880, 20, 80, 80)
Gui/Screen_PaintShop/button_PaintAll : GuiButton GuiTransform
  m_Rect = (780, 20, 80, 80)
!Gui/Screen_PaintShop/scroller_Categories : GuiScroller GuiPaintCategories
  m_PaintsInventory = Gui/Screen_PaintShop/scroller_Paints
Gui/Screen_PaintShop/scroller_Categories/ItemRenderer : GuiPaintCategoryRenderer
Gui/Screen_PaintShop/scroller_Categories/ItemRenderer/Label : GuiText
Gui/Screen_PaintShop/scroller_Categories/ItemRenderer/Item/ShopImage : GuiImage
!Gui/Screen_PaintShop/scroller_Paints : GuiScroller GuiPaintsInventory
Gui/Screen_PaintShop/scroller_Paints/CloseButton : GuiButton
Gui/Screen_PaintShop/scroller_Paints/ItemRenderer : GuiPaintsRenderer
Gui/Screen_PaintShop/scroller_Paints/ItemRenderer/Image : GuiImage
Gui/Screen_PaintShop/scroller_Paints/ItemRenderer/Separator : GuiImage
Gui/Screen_PaintShop/scroller_Paints/ItemRenderer/Label : GuiText
!Gui/Screen_PaintShop/NoBuy : GuiGroup
Gui/Popup_YesNo : GuiViewPopupYesNoPaint
Gui/Popup_YesNo/CaptionLabel : GuiText
Gui/Popup_YesNo/TextLabel : GuiText
Gui/Popup_YesNo/AcceptButton : GuiButton GuiTransform
  m_Rect = (700, 440, 200, 80)
Gui/Popup_YesNo/CloseButton : GuiButton GuiTransform
  m_Rect = (380, 440, 200, 80)
";

	// The tutorial kit loaded in the scene as the hub hands it over, the tutorial at the step given; a
	// data folder given is a next session. The scene's objects keep their names: the code finds them by path.
	static string LoadKit(Tutorial.E_Progress tutorial, string scene = KitScene, string data = null, Func<ModelInfo> kit = null)
	{
		if (data == null)
			data = Unity.Start();
		else
			Unity.Restart(Unity.Root, data);
		GameSave.TutorialProgress = tutorial.ToString();
		PersistentInfo.Instance.modelInfo = kit != null ? kit() : PersistentInfo.Instance.tutorialModelInfo;
		foreach (var root in Unity.Spawn(scene))
			root.name = root.name.Replace("(Clone)", "");
		Engine.Run(3f);
		// A downloaded kit arrives when it arrives; its initialization then takes its frames.
		Assert.True(Host.RunUntil(() => Game.Instance.Model != null));
		Engine.Run(1f);
		return data;
	}

	// The free kit of the download host (two bags), as the hub hands it over from the product index.
	static ModelInfo DownloadableKit()
	{
		bool loaded = false;
		ProductIndexLoader.Instance.ProductIndexLoaded += net => loaded = true;
		ProductIndexLoader.Instance.Download();
		Assert.True(Host.RunUntil(() => loaded));
		return (ModelInfo)ProductIndexLoader.Instance.productInfo.Find(p => p.PackageName == "AlternateRotation");
	}

	// A drag of the group from where it is to its place in the kit, as the inventory drives it.
	static void Drag(Group group)
	{
		Model model = Game.Instance.Model;
		Vector3 home = GameCamera.Instance.CurrentCamera.WorldToScreenPoint(group.bounds.center);
		DragGroup drag = Player.Instance.BlackBoard.DragGroup;
		Assert.True(drag.BeginDrag(group, home));
		drag.UpdateDrag(home);
		drag.EndDrag(model.WorkGroup.empty);
	}

	[Fact]
	public void KitLoadsIsBuiltBagByBagAndResumes()
	{
		using var server = Server.GameServer.Start();
		string data = LoadKit(Tutorial.E_Progress.End, KitScene, null, DownloadableKit);

		// The kit is loaded as the active kit, its box shown with no bag picked.
		Model model = Game.Instance.Model;
		Assert.Equal("AlternateRotation", model.AssetBundleInfo.PackageName);
		Assert.Equal("AlternateRotation", GameSave.CurrentModel);
		Assert.True(model.Box.isShown);
		Assert.Null(model.Box.currentBag);
		Assert.Equal(0f, model.GetProgress());

		var changes = new List<(string, E_ChangeWG_Reason)>();
		model.WorkGroupChanged += (wg, added, reason) => changes.Add((added != null ? added.name : null, reason));

		// The first bag: its initial part comes out on its own; the second part, let go away from its
		// place, goes back; dragged onto its place, it joins.
		Bag bagA = model.Box.bags[0];
		model.Box.SetCurrentBag(0);
		Game.Instance.StartBagAssembly(bagA);
		Engine.Run(3f);
		Assert.False(model.Box.isShown);
		Assert.Equal(new[] { "Base" }, model.WorkGroup.parts.Select(p => p.name));
		Group arm = model.PartGroups.Find(g => g.basePart.name == "Arm");
		DragGroup drag = Player.Instance.BlackBoard.DragGroup;
		Assert.True(drag.BeginDrag(arm, new Vector3(100, 100, 0)));
		drag.EndDrag(model.WorkGroup.empty);
		Assert.Contains(arm, model.PartGroups);
		Drag(arm);
		Assert.True(bagA.assembled);
		Assert.False(model.completed);

		// The second bag: the first bag's build is stored, the bag's parts assembled at once.
		Bag bagB = model.Box.bags[1];
		model.Box.SetCurrentBag(1);
		Assert.True(model.WorkGroup.empty);
		Assert.Equal(2, bagA.workGroupStore.parts.Count);
		Game.Instance.StartBagAssembly(bagB, false);
		Engine.Run(1f);
		model.AssembleAll(false);
		Assert.True(bagB.assembled);
		Assert.Equal(new[] { ("WorkGroup_Bag_A", E_ChangeWG_Reason.SetCurrentBag), ("group: Base", E_ChangeWG_Reason.InitPart),
			("group: Arm", E_ChangeWG_Reason.Connect), (null, E_ChangeWG_Reason.Clean), ("WorkGroup_Bag_B", E_ChangeWG_Reason.SetCurrentBag),
			("group: Wheel", E_ChangeWG_Reason.AssembleAll), ("group: Axle", E_ChangeWG_Reason.AssembleAll) }, changes);

		// The next session goes on with the last bag built, the first one's build stored; dragged in, the
		// kit is complete.
		// (Leaving the app saves the kit; a quit would mark the game's singletons gone for good.)
		Engine.Focus(false);
		LoadKit(Tutorial.E_Progress.End, KitScene, data, DownloadableKit);
		model = Game.Instance.Model;
		Assert.False(model.Box.isShown);
		Assert.Equal(new[] { "Axle", "Wheel" }, model.WorkGroup.parts.Select(p => p.name).Order());
		bagA = model.Box.bags[0];
		Assert.Equal(2, bagA.workGroupStore.parts.Count);
		Assert.False(model.completed);
		Drag(bagA.workGroupStore);
		Assert.Equal(4, model.WorkGroup.parts.Count);
		Assert.True(model.completed);
	}

	[Fact]
	public void TutorialStepsAdvanceInOrder()
	{
		string data = LoadKit(Tutorial.E_Progress.Start);
		Model model = Game.Instance.Model;
		Tutorial tutorial = Tutorial.Instance;

		// Loading the tutorial kit with the box still closed is that step done: the box is shown open.
		Assert.Equal(Tutorial.E_Progress.OpenBox, tutorial.progress);
		Assert.True(model.Box.isShown);

		var steps = new List<Tutorial.E_Progress>();
		tutorial.AdvanceTutorial += (progress, completed, immediately) => steps.Add(progress);

		// A completed step waits for its hint to go away; a second call meanwhile is dropped.
		tutorial.Advance();
		tutorial.Advance();
		Engine.Run(1f);
		Assert.True(tutorial.advancing);
		Assert.Equal(Tutorial.E_Progress.OpenBox, tutorial.progress);
		tutorial.OnTutorialHintDone();
		Engine.Run(0.5f);
		Assert.False(tutorial.advancing);
		Assert.Equal(new[] { Tutorial.E_Progress.StartAssembly }, steps);

		// Starting the first bag is the next step; the bag's parts stay in it for the player to move.
		model.Box.SetCurrentBag(0);
		Game.Instance.StartBagAssembly(model.Box.currentBag);
		Engine.Run(0.5f);
		tutorial.OnTutorialHintDone();
		Engine.Run(2f);
		Assert.Equal(Tutorial.E_Progress.OpenManual, tutorial.progress);
		Assert.True(model.WorkGroup.empty);
		// The steps that other screens name after what they wait for compare as placed: the bag is
		// being moved, no part is in yet.
		Assert.True(tutorial.progress == Tutorial.E_Progress.MoveBag && tutorial.progress < Tutorial.E_Progress.FirstPartInserted);

		// The step is kept for the next session under whichever of its names.
		Unity.Restart(Unity.Root, data);
		tutorial = Tutorial.Instance;
		Assert.Equal(Tutorial.E_Progress.OpenManual, tutorial.progress);

		// Skipping goes through every remaining step once, in order, to the end.
		steps.Clear();
		tutorial.AdvanceTutorial += (progress, completed, immediately) => steps.Add(progress);
		tutorial.Skip();
		Assert.Equal(Enumerable.Range((int)Tutorial.E_Progress.DragPart, Tutorial.E_Progress.End - Tutorial.E_Progress.DragPart + 1).Select(i => (Tutorial.E_Progress)i), steps);
		Assert.True(tutorial.finished);
	}

	[Fact]
	public void PaintShopPaintsTheKitAndUndoes()
	{
		LoadKit(Tutorial.E_Progress.End, KitScene + PaintScene);
		Model model = Game.Instance.Model;
		model.Box.SetCurrentBag(0);
		model.AssembleAll(false);
		Part arm = model.WorkGroup.parts.Find(p => p.name == "Arm");
		Part base_ = model.WorkGroup.parts.Find(p => p.name == "Base");
		Color grey = arm.materials[0].color;
		Color red = new Color(0xc0 / 255f, 0x10 / 255f, 0x10 / 255f, 1f);

		// The paint shop as game mode opens it: the screen on top, the first paint of the list picked.
		var screen = GuiFrontendTelrotro.ShowScreen<GuiMenuPaintShop>();
		Game.Instance.OpenPaintShop();
		Engine.Run(0.5f);
		Assert.Equal("Red", PaintShop.Instance.selectedPaint.name);

		// Paint all, confirmed: the built parts take the paint's colour.
		Tap(screen.GetChild<GuiButton>("button_PaintAll"), 0);
		Engine.Run(0.5f);
		var popup = GuiFrontendTelrotro.TopScreen();
		Tap(popup.GetChild<GuiButton>("AcceptButton"), 0);
		Engine.Run(0.5f);
		Assert.Equal(red, arm.materials[0].color);
		Assert.Equal(red, base_.materials[0].color);
		Assert.Equal("Red", arm.GetPaintRecord(null, 0).paint.name);

		// Undo takes the whole paint-all back.
		var undo = screen.GetChild<GuiButtonHidingLabel>("button_Undo");
		Assert.True(undo.IsEnabled);
		Tap(undo, 0);
		Engine.Run(0.5f);
		Assert.Equal(grey, arm.materials[0].color);
		Assert.Equal(grey, base_.materials[0].color);
		Assert.Null(arm.GetPaintRecord(null, 0));
		Assert.False(undo.IsEnabled);
	}

	[Fact]
	public void PhotoStudioSavesPhotosThatTheGalleryReadsBack()
	{
		LoadKit(Tutorial.E_Progress.End);

		PhotoStudio studio = PhotoStudio.Instance;
		Game.Instance.OpenPhotoStudio();
		Assert.True(studio.isShown);
		Assert.Equal(0, studio.modelPhotosCounter);

		float twenty = GameAchievements.Instance.GetAchievementProgress(E_AchievementID.CreateTwentyPhotos);
		int saved = 0;
		studio.SavedPhoto += () => saved++;
		studio.CreatePhoto(null, null);
		Engine.Run(0.5f);
		studio.CreatePhoto(null, null);
		Engine.Run(0.5f);
		Assert.Equal(2, saved);
		Assert.Equal(2, studio.modelPhotosCounter);
		// Each photo is a twentieth of the twenty-photos achievement.
		Assert.Equal(twenty + 10f, GameAchievements.Instance.GetAchievementProgress(E_AchievementID.CreateTwentyPhotos));

		PhotoMeta meta = PhotoMeta.LoadAll().Single(m => m.ModelName == "DodgeViper_prefab");
		Assert.Equal(2, meta.ItemsCount());
		PhotoMeta.ItemData newest = meta.GetExistingItem(0);
		Texture2D photo = GameSave.LoadPhoto("DodgeViper_prefab", newest.Guid);
		Assert.Equal(ItemPhoto.photoSizeX, photo.width);
		Assert.Equal(new Color32(0x20, 0x50, 0xa0, 0xff), (Color32)photo.GetPixel(10, 10));
		Texture2D thumb = GameSave.LoadPhotoThumbnail("DodgeViper_prefab", newest.Guid);
		Assert.Equal(ItemPhoto.photoSizeX / 4, thumb.width);
	}
}
