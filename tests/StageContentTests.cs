using com.dalbetra.game;
using Server;
using UnityEngine;
using Xunit;
using static Unity;

// The building scene's stages with the served content: the locked paint and sticker sets of the paint and sticker
// shops and their purchase, the photo studio's backgrounds and camera presets. A player past the tutorial builds the
// current kit from the hub, as the player's start does.
public class StageContentTests
{
	// The job in game mode of the current kit, its box opened and its assembly started; nothing may log a warning, an
	// error or an exception.
	static void InGameMode(Action job, bool assembled = false)
	{
		Unity.Start();
		WithLog(() =>
		{
			using (GameServer.Start())
			{
				// The served settings, as a first start fetches them.
				CloudTests.ForgetLoadedSettings();
				Tutorial.Instance.Skip();
				Engine.LoadScene("hub");
				Assert.True(Host.RunUntil(() => Hub.Instance != null && !Hub.Instance.LoadInProgress && GameSettings.Gameplay.Orbits.Length > 0));
				Tap("GuiFrontendHub/Screen_Hub/BottomGroup/button_Workbench");
				Assert.True(Host.RunUntil(() => Game.Instance != null && Game.Instance.Model != null && !Game.LoadInProgress && Frontend != null && Frontend.TopView is GuiMenuBox, 20f));
				// The box's lid, once the box is in place.
				Engine.Run(2f);
				Touch(GameCamera.Instance.CurrentCamera.WorldToScreenPoint(GameObject.Find("BoxManager/Box_Kit/Cover").GetComponent<Renderer>().bounds.center));
				Tap("GuiFrontendMain/Popup_ExpertMode/CloseButton");
				Tap("GuiFrontendMain/Screen_Box/button_StartAssembly");
				if (assembled)
				{
					// The kit put together at once, as the workbench's Assemble button does; its celebration leads to game
					// mode.
					Game.Instance.Model.AssembleAll(false);
					Assert.True(Host.RunUntil(() => Frontend.TopView is GuiViewCelebration, 3f));
					Engine.Run(0.5f);
					Tap("GuiFrontendMain/" + Frontend.TopView.name + "/CloseButton");
				}
				else
				{
					Tap("GuiFrontendMain/Screen_Workbench/CloseButton");
				}
				Assert.IsType<GuiMenuGameMode>(Frontend.TopView);
				job();
			}
		}, warnings: true);
	}

	static string[] Names(Category[] categories)
	{
		return categories.Select(c => c.name).ToArray();
	}

	[Fact]
	public void LockedPaintTabOffersItsSetAndABoughtSetShowsItsPaints()
	{
		InGameMode(() =>
		{
			Tap("GuiFrontendMain/Screen_GameMode/button_PaintShop");
			const string shop = "GuiFrontendMain/Screen_PaintShop/";
			GuiPaintCategories categories = GameObject.Find(shop + "scroller_Categories").GetComponent<GuiPaintCategories>();
			Assert.Equal(new[] { "Recent", "Basic", "BritishAircraft", "GermanAircraft", "GermanArmor", "Medieval", "ModernCars", "Nature", "TraditionalOil" },
				Names(Unity.Field<Category[]>(categories, "m_NonEmptyCategories")));

			// PS5: each locked tab prompts for its own set; buying it answers unpaid and the prompt stays.
			for (int tab = 2; tab <= 5; tab++)
			{
				Tap(shop + "scroller_Categories/ItemRenderer" + tab);
				Assert.NotNull(GameObject.Find("/" + shop + "NoBuy"));
				Assert.Equal("paintSet_" + Unity.Field<Category[]>(categories, "m_NonEmptyCategories")[tab].name, taozhuang1.packname);
			}
			Tap(shop + "NoBuy/button_Buy");
			Assert.Equal(0, PlayerPrefs.GetInt("paintSet_Medieval"));
			Assert.NotNull(GameObject.Find("/" + shop + "NoBuy"));

			// Paid through the Java side's test hook: the set is owned, and its tab shows its paints.
			MainActivity.PayNextPurchase = true;
			Tap(shop + "NoBuy/button_Buy");
			Assert.Equal(1, PlayerPrefs.GetInt("paintSet_Medieval"));
			Assert.Null(GameObject.Find("/" + shop + "NoBuy"));
			Tap(shop + "scroller_Categories/ItemRenderer5");
			Assert.Null(GameObject.Find("/" + shop + "NoBuy"));
			GuiPaintsInventory paints = GameObject.Find(shop + "scroller_Paints").GetComponent<GuiPaintsInventory>();
			Assert.Equal("Medieval", paints.filterCategory.name);
			Assert.Equal(new[] { "Crimson", "Iron" }, Unity.Field<List<ItemPaint>>(paints, "m_FilteredItems").Select(i => i.paint.name).OrderBy(n => n));
		});
	}

	[Fact]
	public void LockedStickerTabOffersItsSet()
	{
		InGameMode(() =>
		{
			Assert.True(Game.Instance.Model.completed);
			Tap("GuiFrontendMain/Screen_GameMode/button_StickerShop");
			Assert.IsType<GuiMenuStickerShop>(Frontend.TopView);
			Assert.Equal(new[] { "BasicShapes", "Dinosaurs01", "Letters", "Numbers", "Bikers01", "Camouflage01", "Damage01", "DirtAndRust01",
				"ExtendedShapes01", "ForgedDetails01", "Gradients01", "Luftwaffe01", "Luftwaffe_Hartmann", "Ornaments01", "RAF01", "Racing01",
				"Racing02", "Racing03", "Wehrmacht01", "Wehrmacht02" }, Names(StickerShop.NonEmptyCategories));

			// SS5: the tab's set is offered at its price tier; the purchase answers unpaid.
			const string shop = "GuiFrontendMain/Screen_StickerShop/";
			Tap(shop + "scroller_StickerCategories/ItemRenderer2");
			Assert.NotNull(GameObject.Find("/" + shop + "NoBuy"));
			Assert.Equal("stickerSet_Letters", taozhuang3.packname);
			Tap(shop + "scroller_StickerCategories/ItemRenderer1");
			Assert.Equal("stickerSet_Dinosaurs01", taozhuang3.packname);
			Assert.Equal(1, taozhuang3.jiazhi);
			Tap(shop + "NoBuy/button_Buy");
			Assert.Equal(0, PlayerPrefs.GetInt("stickerSet_Dinosaurs01"));
			Assert.NotNull(GameObject.Find("/" + shop + "NoBuy"));
		}, true);
	}

	[Fact]
	public void PhotoStudioShootsOnASkyDomeAndTurnsOnTheLiveCamera()
	{
		InGameMode(() =>
		{
			Tap("GuiFrontendMain/Screen_GameMode/button_PhotoStudio");
			const string studio = "GuiFrontendMain/Screen_PhotoStudio/";
			GuiPhotoBackgroudsInventory backgrounds = GameObject.Find(studio + "scroller_Backgrounds").GetComponent<GuiPhotoBackgroudsInventory>();
			Assert.Equal(new[] { BackgroundBase.E_Category.E_CPlane, BackgroundBase.E_Category.E_CUserImage, BackgroundBase.E_Category.E_CModel, BackgroundBase.E_Category.E_CPhoto },
				Unity.Field<List<ItemBackground>>(backgrounds, "m_Items").Select(i => i.background.category));

			// PH2: the kit's first dome, the next one on a second tap; a photo on it is saved.
			Tap(studio + "scroller_Backgrounds/ItemRenderer2");
			Assert.NotNull(GameObject.Find("skydome_01(Clone)"));
			Tap(studio + "scroller_Backgrounds/ItemRenderer2");
			Assert.Null(GameObject.Find("skydome_01(Clone)"));
			Assert.NotNull(GameObject.Find("skydome_02(Clone)"));
			Tap(studio + "button_Shoot");
			Engine.Run(2f);
			Assert.Equal(1, PhotoMeta.Load(Game.Instance.Model.AssetBundleInfo.PackageName).ItemsCount());

			// The live camera hides the dome.
			Tap(studio + "scroller_Backgrounds/ItemRenderer3");
			Assert.True(GameCamera.Instance.Background.IsLiveBackgroundOn());
			Assert.Null(GameObject.Find("skydome_02(Clone)"));
		});
	}

	[Fact]
	public void PhotoStudioCameraButtonCyclesTheKitsPresets()
	{
		InGameMode(() =>
		{
			Tap("GuiFrontendMain/Screen_GameMode/button_PhotoStudio");
			// PH4: the served settings give the kit three presets.
			string button = "GuiFrontendMain/Screen_PhotoStudio/button_Camera";
			GuiButtonHidingLabel camera = GameObject.Find(button).GetComponent<GuiButtonHidingLabel>();
			Assert.True(camera.IsVisible);
			foreach (string expected in new[] { "1/3", "2/3", "3/3", "1/3" })
			{
				Tap(button);
				Assert.Equal(expected, camera.Text);
				Assert.Equal(E_CameraAlign.Predefined, Player.Instance.BlackBoard.Desire.OrbitCamera.ECameraAllign);
			}
		});
	}

	// Paints of several categories, more than a small sort handles by insertion: each category's paints together, in
	// the categories' order, as they register with the paint shop.
	[Fact]
	public void PaintsSortByCategoryThenColour()
	{
		Unity.Start();
		string scene = "PaintShop : PaintShop\n";
		foreach (string category in new[] { "C", "A", "B" })
		{
			scene += category + " : Category\n";
			for (int i = 0; i < 8; i++)
				scene += category + "/" + category + i + " : Paint\n  m_Color = #" + (i * 30).ToString("x2") + "6040ff\n";
		}
		Unity.Spawn(scene);
		PaintManager manager = PaintShop.Instance.paintManager;
		Assert.Equal(new[] { "A(Clone)", "B(Clone)", "C(Clone)" }, Names(manager.nonEmptyCategories));
		Assert.Equal(manager.paints.Select(p => p.category.name).OrderBy(n => n, StringComparer.Ordinal), manager.paints.Select(p => p.category.name));
	}
}
