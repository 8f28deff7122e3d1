using System.Text.RegularExpressions;
using Server;
using UnityEngine;
using Xunit;
using static Unity;

// The hub scene (Assets/Scenes/hub.txt) as the game loads it, driven by touches, and the player's
// example script (README, .ci/run).
public class HubSceneTests
{
	// Runs the job on the hub of a player whose tutorial is done (skipped through the game's own
	// Tutorial.Skip), once its loading sequence has ended; nothing may log an error or exception.
	// Before, if given, runs in the fresh data folder before the hub loads.
	internal static void WithHub(Action<GuiFrontend> job, Action before = null)
	{
		Unity.Start();
		WithLog(() =>
		{
			using (GameServer.Start())
			{
				Tutorial.Instance.Skip();
				if (before != null) before();
				Engine.LoadScene("hub");
				Assert.True(Host.RunUntil(() => Hub.Instance != null && !Hub.Instance.LoadInProgress));
				Engine.Run(0.5f);
				job((GuiFrontend)UnityEngine.Object.FindObjectOfType(typeof(GuiFrontendHub)));
			}
		});
	}

	[Fact]
	public void HubSceneLoadsRunsAndShowsAnEmptyGallery()
	{
		WithHub(frontend =>
		{
			Engine.Run(3f);
			Assert.IsType<GuiMenuHub>(frontend.TopView);
			Assert.Equal(Hub.E_Mode.Hub, Hub.Instance.mode);
			Assert.True(ProductIndexLoader.Instance.isFullyLoaded);

			// H25: a player without a saved model or photo gets the empty gallery; Escape goes back.
			Tap("GuiFrontendHub/Screen_Hub/BottomGroup/button_Photos");
			Assert.IsType<GuiMenuPhotoGallery>(frontend.TopView);
			Assert.NotNull(GameObject.Find("/GuiFrontendHub/Screen_PhotoGallery/scroller_Photos/EmptyGallery"));
			Key(KeyCode.Escape);
			Assert.IsType<GuiMenuHub>(frontend.TopView);
		});
	}

	[Fact]
	public void StoreButtonOpensTheShopWhoseProductsAndTogglesWorkAndCloseReturns()
	{
		WithHub(frontend =>
		{
			Tap("GuiFrontendHub/Screen_Hub/BottomGroup/button_Store");
			Assert.IsType<GuiMenuProductShop>(frontend.TopView);
			Assert.Equal("Screen_Shop", frontend.TopView.name);
			Assert.Equal(Hub.E_Mode.Shop, Hub.Instance.mode);
			Assert.Equal(E_ProductType.Model, ProductIndexLoader.Instance.currentMainCategory);

			// H16: once its box art is in, a product opens its detail popup; the popup's close button
			// goes back to the shop.
			string item = "GuiFrontendHub/Screen_Shop/Models/scroller_ProductsTwo/ItemRenderer0/ModelSmall_0 (Instance)/Box/";
			Assert.True(Host.RunUntil(() => GameObject.Find("/" + item + "ModelImage") != null));
			Tap(item + "Button");
			Assert.IsType<GuiViewPopupProductStandard>(frontend.TopView);
			Tap("GuiFrontendHub/Popup_ProductStandard/CloseButton");
			Assert.IsType<GuiMenuProductShop>(frontend.TopView);

			// H14: a kit category, then another product kind (which clears the category).
			string category = "GuiFrontendHub/Screen_Shop/scroller_ModelCategory/ItemRenderer1";
			Tap(category);
			Assert.Equal(GameObject.Find("/" + category).GetComponent<GuiProductCategoryRendererBase>().data, ProductIndexLoader.Instance.currentCategory);
			Assert.NotEqual("All", ProductIndexLoader.Instance.currentCategory);
			Tap("GuiFrontendHub/Screen_Shop/TopNavigation/Border/Paints_Toggle");
			Assert.Equal(E_ProductType.Paint, ProductIndexLoader.Instance.currentMainCategory);
			Assert.Equal("All", ProductIndexLoader.Instance.currentCategory);

			Tap("GuiFrontendHub/Screen_Shop/CloseButton");
			Assert.IsType<GuiMenuHub>(frontend.TopView);
			Assert.Equal(Hub.E_Mode.Hub, Hub.Instance.mode);
		});
	}

	[Fact]
	public void GalleryPhotoOpensInTheEditorForEditing()
	{
		WithHub(frontend =>
		{
			// A photo of a kit, saved as the photo studio saves it.
			PhotoMeta meta = PhotoMeta.Load("AlternateRotation");
			GameSave.SavePhoto("AlternateRotation", meta.GetNewItem().Guid, new Texture2D(ItemPhoto.photoSizeX, ItemPhoto.photoSizeY));
			meta.Save();

			// H26: the gallery's kit opens the editor's grid; a photo there opens it for editing.
			Tap("GuiFrontendHub/Screen_Hub/BottomGroup/button_Photos");
			Tap("GuiFrontendHub/Screen_PhotoGallery/scroller_Photos/ItemRenderer0/PagePhotoGroup/PhotoGroup_0 (Instance)/Button");
			Assert.IsType<GuiMenuPhotoEditor>(frontend.TopView);
			Tap("GuiFrontendHub/Screen_PhotoEditor/PhotoDirector/scroller_Grid/ItemRenderer0/PhotoGroup_0 (Instance)/Button");
			Assert.NotNull(PhotoEditor.Instance.selectedItemPhoto);
			Tap("GuiFrontendHub/Screen_PhotoEditor/PhotoEditor/MainButtonsGroup/button_Effects");
			Assert.Equal(0, PhotoEditor.Instance.selectedPhotoEffectId);
		});
	}

	[Fact]
	public void KitPurchaseIsUnpaidUnlessPaidThenDownloadsIntoTheDownloadList()
	{
		WithHub(frontend =>
		{
			// H17: the collection's paid kit; its purchase answers unpaid and owns nothing.
			Tap("GuiFrontendHub/Screen_Hub/BottomGroup/button_Collection");
			// The kits' order follows the shop settings, which the cloud sync may change meanwhile.
			string page = "GuiFrontendHub/Screen_Collection/Models/scroller_ProductsTwo/ItemRenderer0/";
			GuiViewPopupProductStandard.infs = null;
			for (int i = 0; GuiViewPopupProductStandard.infs == null || GuiViewPopupProductStandard.infs.PackageName != "Hammer"; i++)
			{
				if (frontend.TopView is GuiViewPopupProductStandard) Tap("GuiFrontendHub/Popup_ProductStandard/CloseButton");
				string box = page + "ModelSmall_" + i + " (Instance)/Box/";
				// An item takes taps once its box art is in.
				Assert.True(Host.RunUntil(() => GameObject.Find("/" + box + "Button") != null && GameObject.Find("/" + box + "LoadingImg") == null));
				Tap(box + "Button");
				Assert.IsType<GuiViewPopupProductStandard>(frontend.TopView);
			}
			string accept = "GuiFrontendHub/Popup_ProductStandard/ModelInfo/AcceptButton";
			Tap(accept);
			Assert.Equal(0, PlayerPrefs.GetInt("Hammer"));

			// A purchase that this test pays owns the kit; H18: the next accept downloads it.
			com.dalbetra.game.MainActivity.PayNextPurchase = true;
			Tap(accept);
			Assert.Equal(1, PlayerPrefs.GetInt("Hammer"));
			Tap(accept);
			Assert.True(Host.RunUntil(() => PlayerPrefs.GetInt("Hammer1") == 1));

			// H24: back on the hub, the downloads button opens the list of downloads.
			Tap("GuiFrontendHub/Popup_ProductStandard/CloseButton");
			Tap("GuiFrontendHub/Screen_Collection/CloseButton");
			Tap("GuiFrontendHub/View_Downloads/button_Downloads");
			Assert.IsType<GuiViewDownloadList>(frontend.TopView);
			Assert.NotNull(GameObject.Find("/GuiFrontendHub/Screen_DownloadList/Group/scroller_Downloads/ItemRenderer0"));
			Tap("GuiFrontendHub/Screen_DownloadList/Group/CloseButton");
			Assert.IsType<GuiMenuHub>(frontend.TopView);
		});
	}

	// The player as CI runs it, in its own process: a quit ends the persistent singletons for good.
	[Fact]
	public void ExampleScriptRunsFromAFreshStartToTheShopAndBack()
	{
		string configuration = new DirectoryInfo(AppContext.BaseDirectory).Parent.Name;
		string player = Path.Combine(Unity.Root, "stubs", "Player", "bin", configuration, "net10.0", "UnityPlayer.dll");
		string data = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		var start = new System.Diagnostics.ProcessStartInfo("dotnet") { RedirectStandardOutput = true, WorkingDirectory = Unity.Root };
		foreach (string arg in new[] { player, "--data", data, "--script", "example.script" })
		{
			start.ArgumentList.Add(arg);
		}
		string log;
		int code;
		using (var process = System.Diagnostics.Process.Start(start))
		{
			log = process.StandardOutput.ReadToEnd();
			process.WaitForExit();
			code = process.ExitCode;
		}

		Assert.Equal(0, code);
		Assert.DoesNotMatch(new Regex("^Exception: ", RegexOptions.Multiline), log);
		// The dump after the store button's tap shows the shop's view.
		string[] afterDump = log.Substring(log.IndexOf("> dump GuiFrontendHub/Screen_Shop")).Split('\n');
		Assert.StartsWith("Screen_Shop : GuiMenuProductShop", afterDump[1]);
	}
}
