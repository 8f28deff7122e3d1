/*
 * Drives the photo editor with taps on scene object paths and checks the results in the editor's
 * state, in the photo meta reloaded from disk, in files and in the log. SaveTwoPhotos writes two
 * photos with thumbnails and meta. WithHubEditor hands it to the hub helper, opens the editor from
 * the gallery's first photo group, and then runs the scenario. Most scenarios first call
 * OpenSecondPhoto, which selects grid entry 1 and confirms that the editor's selected item carries
 * the guid at meta index 1. The last test does the same in the building scene, where the editor is
 * shown directly.
 */
using System.Reflection;
using Server;
using UnityEngine;
using Xunit;
using static Unity;

// The photo editor (Screen_PhotoEditor in Assets/Scenes/hub.txt and dlc.txt) on two photos of the tutorial kit,
// saved as the photo studio saves them, driven by touches.
public class PhotoEditorTests
{
	/// <summary>
	/// Product whose meta, photo files and thumbnails every helper and check reads and writes.
	/// </summary>
	const string Kit = "DodgeViper_prefab";
	/// <summary>
	/// Path prefixes of the same editor under the hub's frontend root and the building scene's
	/// frontend root.
	/// </summary>
	const string InHub = "GuiFrontendHub/Screen_PhotoEditor/";
	const string InDlc = "GuiFrontendMain/Screen_PhotoEditor/";

	// Two photos with their thumbnails and meta, as PhotoStudio.SavePhoto writes them.
	static void SaveTwoPhotos()
	{
		// Each pass loads the meta fresh, so the second pass sees the item the first one saved.
		// The photo and thumbnail are written under the new item's guid before the meta is saved.
		for (int i = 0; i < 2; i++)
		{
			PhotoMeta meta = PhotoMeta.Load(Kit);
			PhotoMeta.ItemData item = meta.GetNewItem();
			GameSave.SavePhoto(Kit, item.Guid, new Texture2D(64, 36, TextureFormat.RGB24, false));
			GameSave.SavePhotoThumbnail(Kit, item.Guid, new Texture2D(32, 18, TextureFormat.RGB24, false), false, 100);
			meta.Save();
			// The meta sorts by the time taken, to the hundredth of a second.
			Thread.Sleep(20);
		}
	}

	// The photo at the index of the grid (the meta's order).
	static string PhotoGuid(int index)
	{
		// Reloads the meta on every call, so after a delete index 0 names the photo that moved up.
		return PhotoMeta.Load(Kit).GetExistingItem(index).Guid;
	}

	// The hub of a player whose tutorial is done, with the editor opened from the photo gallery.
	static void WithHubEditor(Action<GuiFrontend> job)
	{
		// Taps the gallery's photos button, then its first photo group, and asserts that the
		// editor is on top before the scenario runs.
		HubSceneTests.WithHub(frontend =>
		{
			Tap("GuiFrontendHub/Screen_Hub/BottomGroup/button_Photos");
			Tap("GuiFrontendHub/Screen_PhotoGallery/scroller_Photos/ItemRenderer0/PagePhotoGroup/PhotoGroup_0 (Instance)/Button");
			Assert.IsType<GuiMenuPhotoEditor>(frontend.TopView);
			job(frontend);
		}, SaveTwoPhotos);
	}

	static bool Shown(string path)
	{
		// The leading slash makes Find search from the scene root; Find returns null for inactive
		// objects, so this means present and active.
		return GameObject.Find("/" + path) != null;
	}

	static void OpenSecondPhoto(string editor)
	{
		// The grid's first row renderer holds PhotoGroup_1, the second photo. The check reads the
		// private m_MetaData of the selected item photo.
		Tap(editor + "PhotoDirector/scroller_Grid/ItemRenderer0/PhotoGroup_1 (Instance)/Button");
		Assert.Equal(PhotoGuid(1), Unity.Field<PhotoMeta.ItemData>(PhotoEditor.Instance.selectedItemPhoto, "m_MetaData").Guid);
	}

	[Fact]
	public void SecondPhotoOfTheGridOpensAndGoesFullScreenAndBack()
	{
		WithHubEditor(frontend =>
		{
			OpenSecondPhoto(InHub);
			GuiScroller strip = GameObject.Find("/" + InHub + "PhotoEditor/EditedPhotoGroup").GetComponent<GuiScroller>();
			// The edited-photo strip has scrolled so that the chosen photo, index 1, is its first
			// visible item.
			Assert.Equal(1, strip.FirstVisible);

			// A double tap on the photo shows it full screen; a tap on the full-screen photo goes back.
			Tap(InHub + "PhotoEditor/EditedPhotoGroup/ItemRenderer1/ButtonPicture", 0);
			Tap(InHub + "PhotoEditor/EditedPhotoGroup/ItemRenderer1/ButtonPicture");
			Assert.True(Shown(InHub + "ButtonFullscreen"));
			Assert.False(Shown(InHub + "HideGui"));
			Tap(InHub + "ButtonFullscreen");
			Assert.False(Shown(InHub + "ButtonFullscreen"));
			Assert.True(Shown(InHub + "PhotoEditor/MainButtonsGroup/button_Share"));
		});
	}

	[Fact]
	public void LockedEffectPromptsAndABoughtOneIsApplied()
	{
		WithHubEditor(frontend =>
		{
			// The pref is set before the photo opens. With it, entry 1 applies while entry 2 shows
			// the locked prompt.
			PlayerPrefs.SetInt("choosejiangli1", 1);
			OpenSecondPhoto(InHub);
			Tap(InHub + "PhotoEditor/MainButtonsGroup/button_Effects");
			// Entry 2 raises the Locked/effect prompt and leaves the desired effect at 0.
			Tap(InHub + "PhotoEditor/EditGroup/scroller_Effects/ItemRenderer2");
			Assert.True(Shown(InHub + "Locked/effect"));
			Assert.Equal(0, PhotoEditor.Instance.selectedItemPhoto.effectIdDesire);

			// Entry 1 clears the prompt and sets both the editor's selected effect and the photo's
			// desired effect to 1.
			Tap(InHub + "PhotoEditor/EditGroup/scroller_Effects/ItemRenderer1");
			Assert.False(Shown(InHub + "Locked"));
			Assert.Equal(1, PhotoEditor.Instance.selectedPhotoEffectId);
			Assert.Equal(1, PhotoEditor.Instance.selectedItemPhoto.effectIdDesire);
		});
	}

	[Fact]
	public void LockedFramePromptsAndABoughtOneIsApplied()
	{
		WithHubEditor(frontend =>
		{
			PlayerPrefs.SetInt("choosejiangli8", 1);
			OpenSecondPhoto(InHub);
			Tap(InHub + "PhotoEditor/MainButtonsGroup/button_Frames");
			// Same pattern as the effects test, with the border prompt and borderIdDesire.
			Tap(InHub + "PhotoEditor/EditGroup/scroller_Frames/ItemRenderer2");
			Assert.True(Shown(InHub + "Locked/border"));
			Assert.Equal(0, PhotoEditor.Instance.selectedItemPhoto.borderIdDesire);

			Tap(InHub + "PhotoEditor/EditGroup/scroller_Frames/ItemRenderer1");
			Assert.False(Shown(InHub + "Locked"));
			Assert.Equal(1, PhotoEditor.Instance.selectedItemPhoto.borderIdDesire);
		});
	}

	[Fact]
	public void LeavingTheEditedPhotoSavesItsEffectFrameAndThumbnail()
	{
		WithHubEditor(frontend =>
		{
			PlayerPrefs.SetInt("choosejiangli1", 1);
			PlayerPrefs.SetInt("choosejiangli8", 1);
			string guid = PhotoGuid(1);
			// Gives the thumbnail an old write time, so the later Year check can prove the file
			// was rewritten on leaving.
			string thumb = Path.Combine(Application.persistentDataPath, "Models", Kit, "Photos", "Thumbs", guid + ".png");
			File.SetLastWriteTimeUtc(thumb, new DateTime(2000, 1, 1));
			OpenSecondPhoto(InHub);
			Tap(InHub + "PhotoEditor/MainButtonsGroup/button_Effects");
			Tap(InHub + "PhotoEditor/EditGroup/scroller_Effects/ItemRenderer1");
			Tap(InHub + "HideGui/CloseButton");
			Tap(InHub + "PhotoEditor/MainButtonsGroup/button_Frames");
			Tap(InHub + "PhotoEditor/EditGroup/scroller_Frames/ItemRenderer1");
			Tap(InHub + "HideGui/CloseButton");
			Tap(InHub + "HideGui/CloseButton");

			// The meta reloaded from disk still holds the same guid at index 1, now with effect 1
			// and border 1. Photo 0 keeps effect 0, so only the edited photo changed.
			PhotoMeta.ItemData saved = PhotoMeta.Load(Kit).GetExistingItem(1);
			Assert.Equal(guid, saved.Guid);
			Assert.Equal(1, saved.EffectId);
			Assert.Equal(1, saved.BorderId);
			Assert.True(File.GetLastWriteTimeUtc(thumb).Year > 2000);
			Assert.Equal(0, PhotoMeta.Load(Kit).GetExistingItem(0).EffectId);
		});
	}

	[Fact]
	public void ManageDeletesAPhotoAndDoneLeavesManaging()
	{
		WithHubEditor(frontend =>
		{
			string kept = PhotoGuid(1);
			Tap(InHub + "PhotoDirector/MainButtonsGroup/button_Manage");
			// In manage mode, the delete button of group 0 removes the first photo.
			Tap(InHub + "PhotoDirector/scroller_Grid/ItemRenderer0/PhotoGroup_0 (Instance)/button_DeletePhoto");
			Assert.Equal(1, PhotoMeta.Load(Kit).ItemsCount());
			Assert.Equal(kept, PhotoGuid(0));
			// GetFiles searches only the top folder, so the thumbnails in the Thumbs subfolder are
			// not counted; one photo png remains.
			Assert.Single(Directory.GetFiles(Path.Combine(Application.persistentDataPath, "Models", Kit, "Photos"), "*.png"));

			Tap(InHub + "PhotoDirector/DoneGroup/Group/button_Done");
			// Done clears tapToDeletePhoto, and the group's plain Button is active again in place
			// of the delete button.
			Assert.False(((GuiMenuPhotoEditor)frontend.TopView).tapToDeletePhoto);
			Assert.True(Shown(InHub + "PhotoDirector/scroller_Grid/ItemRenderer0/PhotoGroup_0 (Instance)/Button"));
		});
	}

	[Fact]
	public void CloseGoesBackToTheGallery()
	{
		WithHubEditor(frontend =>
		{
			// Closing from the grid returns to the gallery view and marks the editor as hidden.
			Tap(InHub + "HideGui/CloseButton");
			Assert.IsType<GuiMenuPhotoGallery>(frontend.TopView);
			Assert.False(PhotoEditor.Instance.isShown);
		});
	}

	const string Share = "GuiFrontendHub/Popup_Share/";

	static void OpenShare()
	{
		OpenSecondPhoto(InHub);
		Tap(InHub + "PhotoEditor/MainButtonsGroup/button_Share");
		Assert.True(Shown(Share + "ShareButtonList"));
		// Focuses the text field, types the share text, then lets half a second pass before the
		// entries are tapped.
		Tap(Share + "ShareTextInput");
		Assert.True(TouchScreenKeyboard.Type("Look at my kit"));
		Engine.Run(0.5f);
	}

	[Fact]
	public void ShareOffersItsEntriesOneUnderAnotherOnScreen()
	{
		WithHubEditor(frontend =>
		{
			OpenShare();
			Assert.IsType<GuiViewPopupShare>(frontend.TopView);
			// Three entries, and the contest's while one runs.
			int i = 0;
			// Counts the consecutive ItemRenderer entries that are shown and checks that each one
			// lies fully inside the screen; i ends at that count.
			for (; Shown(Share + "ShareButtonList/ItemRenderer" + i); i++)
			{
				Rect entry = GameObject.Find("/" + Share + "ShareButtonList/ItemRenderer" + i).GetComponent<GuiTransform>().ScreenPosition;
				Assert.True(entry.x >= 0 && entry.y >= 0 && entry.xMax <= Screen.width && entry.yMax <= Screen.height, "entry " + i + " at " + entry);
			}
			// The fourth entry exists only while a contest is active.
			Assert.Equal(Contest.Instance.IsActiveNow ? 4 : 3, i);
		});
	}

	[Fact]
	public void FacebookEntrySharesTheChosenPhotoWithTheTypedText()
	{
		WithHubEditor(frontend =>
		{
			OpenShare();
			Tap(Share + "ShareButtonList/ItemRenderer0");
			string shared = Path.Combine(Application.persistentDataPath, "Telrotro_photo.jpg");
			// The log line must carry both the file path and the typed text, which proves the text
			// reached the share call.
			Assert.Contains("MainActivity: Share " + shared + " to 1: Look at my kit", Logged);
			Assert.True(File.Exists(shared));
		});
	}

	[Fact]
	public void GalleryEntrySavesThePictureAndTellsIt()
	{
		WithHubEditor(frontend =>
		{
			OpenShare();
			Tap(Share + "ShareButtonList/ItemRenderer1");
			// The gallery entry writes exactly one png into the Pictures subfolder and logs a
			// media scanner addition.
			Assert.Single(Directory.GetFiles(Path.Combine(Application.persistentDataPath, "Pictures", "Telrotro"), "*.png"));
			Assert.Contains(Logged, l => l.StartsWith("MFImageSharing: media scanner adds "));
		});
	}

	[Fact]
	public void SystemEntryOpensTheShareChooser()
	{
		WithHubEditor(frontend =>
		{
			OpenShare();
			Tap(Share + "ShareButtonList/ItemRenderer2");
			// The chooser is given a png copy, unlike the jpg used by entry 0 and the contest
			// entry.
			string shared = Path.Combine(Application.persistentDataPath, "Telrotro_photo.png");
			Assert.Contains("MFImageSharing: share chooser for " + shared + " has no app to offer", Logged);
		});
	}

	[Fact]
	public void ContestEntryMailsThePhotoToTheContestWhileOneRuns()
	{
		WithHubEditor(frontend =>
		{
			// A contest of the social settings runs now; its address comes with the generic settings.
			FieldInfo social = typeof(GameSettings).GetField("m_SocialSettings", BindingFlags.Static | BindingFlags.NonPublic);
			// Swaps in private static social settings whose window runs from a day ago to a day
			// ahead, so IsActiveNow is true. The finally block restores them and clears the
			// contest address, so later tests see the usual share list.
			object before = social.GetValue(null);
			social.SetValue(null, new SocialSettings(DateTime.UtcNow.AddDays(-1), DateTime.UtcNow.AddDays(1)));
			GameSettings.Generic.EmailContest = "contest@publisher.example";
			try
			{
				Assert.True(Contest.Instance.IsActiveNow);
				OpenShare();
				// Entry 3 is the contest entry, present only while a contest is active.
				Tap(Share + "ShareButtonList/ItemRenderer3");
				Assert.Contains(Logged, l => l.StartsWith("MFImageSharing: e-mail to contest@publisher.example, subject "));
				Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "Telrotro_photo.jpg")));
			}
			finally
			{
				social.SetValue(null, before);
				GameSettings.Generic.EmailContest = string.Empty;
			}
		});
	}

	// The editor opened again (another gallery visit, or after deleting) fills its photo strip anew, so that the
	// chosen photo renders and takes an effect.
	[Fact]
	public void ReopenedEditorRendersTheChosenPhotoAgain()
	{
		WithHubEditor(frontend =>
		{
			PlayerPrefs.SetInt("choosejiangli1", 1);
			OpenSecondPhoto(InHub);
			Tap(InHub + "HideGui/CloseButton");
			Tap(InHub + "HideGui/CloseButton");
			Tap("GuiFrontendHub/Screen_PhotoGallery/scroller_Photos/ItemRenderer0/PagePhotoGroup/PhotoGroup_0 (Instance)/Button");
			Tap(InHub + "PhotoDirector/scroller_Grid/ItemRenderer0/PhotoGroup_0 (Instance)/Button");
			Assert.NotNull(PhotoEditor.Instance.selectedItemPhoto.textureRender);
			Tap(InHub + "PhotoEditor/MainButtonsGroup/button_Effects");
			Tap(InHub + "PhotoEditor/EditGroup/scroller_Effects/ItemRenderer1");
			Assert.Equal(1, PhotoEditor.Instance.selectedItemPhoto.effectIdDesire);
		});
	}

	// In the building scene the studio's photo album opens the editor (GuiMenuPhotoStudio.OpenPhotoAlbum); its
	// scene text holds the same widgets in the same order as the hub's, and the same share popup.
	[Fact]
	public void BuildingSceneEditorOpensTheSecondPhotoSharesItAndDeletes()
	{
		Unity.Start();
		// Photos are saved before the scene loads, since this test does not go through the hub
		// helper.
		SaveTwoPhotos();
		WithLog(() =>
		{
			using var server = GameServer.Start();
			Tutorial.Instance.Skip();
			PersistentInfo.Instance.modelInfo = PersistentInfo.Instance.tutorialModelInfo;
			Engine.LoadScene("dlc");
			// Waits until the game and its model exist, loading is over and the loading screen is
			// gone; only then is the editor shown for the kit.
			Assert.True(Host.RunUntil(() => Game.Instance != null && Game.Instance.Model != null && !Game.LoadInProgress && !Game.LoadingScreenActive));
			Engine.Run(1f);
			PhotoEditor.Instance.Show(true, Frontend, Game.Instance.Model.AssetBundleInfo.DisplayNameId, Kit);
			Engine.Run(0.5f);

			OpenSecondPhoto(InDlc);
			Tap(InDlc + "PhotoEditor/EditedPhotoGroup/ItemRenderer1/ButtonPicture", 0);
			Tap(InDlc + "PhotoEditor/EditedPhotoGroup/ItemRenderer1/ButtonPicture");
			Tap(InDlc + "ButtonFullscreen");
			Tap(InDlc + "PhotoEditor/MainButtonsGroup/button_Share");
			// The share popup here sits under the building scene's frontend root.
			Tap("GuiFrontendMain/Popup_Share/ShareButtonList/ItemRenderer2");
			Assert.Contains(Logged, l => l.StartsWith("MFImageSharing: share chooser for "));
			Key(KeyCode.Escape);

			Tap(InDlc + "HideGui/CloseButton");
			Tap(InDlc + "PhotoDirector/MainButtonsGroup/button_Manage");
			Tap(InDlc + "PhotoDirector/scroller_Grid/ItemRenderer0/PhotoGroup_0 (Instance)/button_DeletePhoto");
			Tap(InDlc + "PhotoDirector/DoneGroup/Group/button_Done");
			// After the delete and Done, the meta holds one photo, and the grid shows its normal
			// button again.
			Assert.Equal(1, PhotoMeta.Load(Kit).ItemsCount());
			Assert.True(Shown(InDlc + "PhotoDirector/scroller_Grid/ItemRenderer0/PhotoGroup_0 (Instance)/Button"));
		});
	}
}
