using UnityEngine;
using Xunit;
using static Unity;

// The hub's home screen jobs beside the shop and gallery: the daily build, the contest, the gift
// kit, the cloud progress conflict, the support e-mail and the settings (HubSceneTests' hub).
public class HubHomeScreenTests
{
	[Fact]
	public void DailyBuildLoadsItsKitAndTakesItApart()
	{
		HubSceneTests.WithHub(frontend =>
		{
			// H4 on a start straight into the hub: no box menu of the building scene has started yet.
			GuiMenuBox.gmb = null;
			try
			{
				Tap("GuiFrontendHub/Screen_Hub/button_BestOfPage");
				Assert.Equal(1, PlayerPrefs.GetInt("meirirenwu"));
				Assert.True(Host.RunUntil(() => Game.Instance != null && Game.Instance.Model != null && Game.Instance.Model.hasBox));
				Engine.Run(3f);
				Assert.Equal(PlayerPrefs.GetString("meirimodel"), Game.Instance.Model.ProductInfo.PackageName);
				Assert.True(Game.Instance.Model.Box.chaixie);
			}
			finally
			{
				// as the building scene's hub button leaves it
				WanChengRenWu.time = 0;
			}
		});
	}

	[Fact]
	public void ServedContestOpensItsPageAndItsStartAndEndBringTheNotices()
	{
		HubSceneTests.WithHub(frontend =>
		{
			// A new start of the game: the settings come from the server, whose contest runs now.
			CloudTests.ForgetLoadedSettings();
			GameSettings.Load();
			Assert.True(Host.RunUntil(() => Contest.Instance.IsActiveNow && GameObject.Find("/GuiFrontendHub/Screen_Hub/button_ContestPage") != null));
			Tap("GuiFrontendHub/Screen_Hub/button_ContestPage");
			Assert.Contains("Etcetera: web view opens http://localhost:8888/contest.html", Logged);

			SocialSettings contest = GameSettings.Social;
			try
			{
				// H10: the clock passes the contest's start (its notice's yes opens the page), then its end.
				CloudDateTime.ServerTimeReceived(contest.ContestStartsDate.AddDays(-1));
				Engine.Run(0.5f);
				Assert.Equal("Screen_Hub", frontend.TopView.name);
				CloudDateTime.ServerTimeReceived(DateTime.UtcNow);
				Engine.Run(0.5f);
				Assert.Equal("Popup_ContestStart", frontend.TopView.name);
				Logged.Clear();
				Tap("GuiFrontendHub/Popup_ContestStart/AcceptButton");
				Assert.Contains("Etcetera: web view opens http://localhost:8888/contest.html", Logged);

				CloudDateTime.ServerTimeReceived(contest.ContestEndsDate.AddMinutes(1));
				Engine.Run(0.5f);
				Assert.Equal("Popup_ContestEnd", frontend.TopView.name);
				Tap("GuiFrontendHub/Popup_ContestEnd/CloseButton");
				Assert.Null(GameObject.Find("/GuiFrontendHub/Screen_Hub/button_ContestPage"));
			}
			finally
			{
				CloudDateTime.ServerTimeReceived(DateTime.UtcNow);
			}
		});
	}

	[Fact]
	public void ThirdStarGivesTheGiftKitThatTheHubShowsAndAcceptPutsInTheCollection()
	{
		HubSceneTests.WithHub(frontend =>
		{
			// Three kits finished in expert mode in the building scene, as the workbench counts each:
			// the third star picks the catalogue's gift kit (the hub left has no handler on the index).
			Hub.Instance.TryToBuildModel("AlternateRotation");
			Assert.True(Host.RunUntil(() => Game.Instance != null && Game.Instance.Model != null));
			VoucherManager.Instance.UpdateVouchers("Hammer");
			VoucherManager.Instance.UpdateVouchers("DodgeViper_prefab");
			VoucherManager.Instance.UpdateVouchers("AlternateRotation");
			Assert.Equal("Windmill", PersistentInfo.Instance.giftedProduct);

			// H23: back on the hub from the building scene, the gift popup; Accept spends the stars.
			Engine.LoadScene("hub");
			Assert.True(Host.RunUntil(() => GuiFrontendTelrotro.TopScreen() is GuiViewPopupGift));
			Tap("GuiFrontendHub/Popup_Gift/Group/AcceptButton");
			Assert.Equal(0, GameSave.AchievedStars);
			Assert.Equal(3, GameSave.TotalStars);
			ProductIndexLoader.Instance.FilterItems(ProductIndexLoader.CategoryAll, E_ProductType.Model, onlyPurchased: true);
			Assert.Contains(ProductIndexLoader.Instance.GetFilteredItems(E_ProductType.Model), item => item.PackageName == "Windmill");

			// The served gift kit downloads and is built as the collection builds an owned kit.
			Hub.Instance.TryToBuildModel("Windmill");
			Assert.True(Host.RunUntil(() => Game.Instance != null && Game.Instance.Model != null && Game.Instance.Model.hasBox));
			Assert.Equal("Windmill", Game.Instance.Model.ProductInfo.PackageName);
		});
	}

	[Fact]
	public void NewerCloudProgressAsksThenTakesTheCloudsOnAccept()
	{
		HubSceneTests.WithHub(frontend =>
		{
			try
			{
				// C2: a kit in expert mode on this device; another device saved two to the cloud since.
				Assert.IsType<GuiViewPopupAppCloudSynced>(frontend.TopView);
				Assert.Equal("Popup_AppCloudSynced", frontend.TopView.name);
				Tap("GuiFrontendHub/Popup_AppCloudSynced/AcceptButton");
				Assert.Equal(2, GameSave.TotalStars);
				Assert.Equal(new[] { "AlternateRotation", "Hammer" }, GameSave.CompletedExperdModels);
			}
			finally
			{
				PlayGameServices.SignedIn = false;
			}
		}, before: () =>
		{
			GameSave.TotalStars = GameSave.AchievedStars = 1;
			GameSave.CompletedExperdModels = new[] { "AlternateRotation" };
			GameSave.CloudTimestamp = "202001010000000000";
			GameSave.LocalTimestamp = "202002010000000000";
			string cloud = Path.Combine(Application.persistentDataPath, "PlayGameServices");
			Directory.CreateDirectory(cloud);
			File.WriteAllText(Path.Combine(cloud, VoucherManager.VOUCHER_CLOUD_ID + ".txt"), "202003010000000000@2@2@AlternateRotation%Hammer@");
			PlayGameServices.SignedIn = true;
		});
	}

	[Fact]
	public void SupportButtonIsHiddenUnlessTheOnlineParameterAllowsItAndMailsSupport()
	{
		HubSceneTests.WithHub(frontend => Assert.Null(GameObject.Find("/GuiFrontendHub/Screen_Hub/TopGroup/button_Support")));

		// H8: a start after the online parameter hideemail came as 1.
		HubSceneTests.WithHub(frontend =>
		{
			Tap("GuiFrontendHub/Screen_Hub/TopGroup/button_Support");
			Assert.Contains(Logged, line => line.StartsWith("OpenURL: mailto:support@publisher.example?"));
		}, before: () =>
		{
			PlayerPrefs.SetInt("hideemail", 1);
			File.WriteAllText(Path.Combine(Application.persistentDataPath, "umeng_online_config.txt"), "hideemail=1\n");
		});
	}

	[Fact]
	public void TouchOutsideTheSettingsFrameClosesAndSavesThem()
	{
		HubSceneTests.WithHub(frontend =>
		{
			// H27: the music switched off; a touch in the frame off the controls keeps the settings.
			Tap("GuiFrontendHub/Screen_Hub/TopGroup/button_Settings");
			Assert.IsType<GuiViewSettingsControls>(frontend.TopView);
			bool music = GameSave.MusicEnabled;
			Tap("GuiFrontendHub/Screen_SettingsControls/toggle_Music");
			Touch(new Vector2(640, 300));
			Assert.IsType<GuiViewSettingsControls>(frontend.TopView);
			Touch(new Vector2(100, 700));
			Assert.IsType<GuiMenuHub>(frontend.TopView);
			Assert.Equal(!music, GameSave.MusicEnabled);
		});
	}
}
