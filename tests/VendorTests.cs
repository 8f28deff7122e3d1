using com.dalbetra.game;
using UnityEngine;
using Xunit;

public class VendorTests
{
	[Fact]
	public void JavaPluginRefusesTheLicenceAndPaysOnlyWhenTheTestSaysSo()
	{
		string data = Unity.Start();
		// The store's online config hides the e-mail share.
		File.WriteAllText(Path.Combine(data, "umeng_online_config.txt"), "hideemail=1\n");
		MainActivity.PayNextPurchase = false;
		// What a check that let the copy pass would leave.
		Plugin_Miririo.isSigned = true;
		Plugin_Miririo plugin = new GameObject("Plugin_Miririo").AddComponent<Plugin_Miririo>();
		plugin.Sign = "1";
		Engine.Frame();
		// The three answers came back on the next frame; the signature was refused.
		Assert.False(Plugin_Miririo.isFunctionU || Plugin_Miririo.isFunctionS || Plugin_Miririo.isFunctionK);
		Assert.False(Plugin_Miririo.isSigned);
		Assert.Equal(1, PlayerPrefs.GetInt("hideemail"));

		// A kit bought from its product popup: billing answers unpaid, the kit stays locked.
		GuiViewPopupProductBase<GuiProductModelRenderer>.ispay = false;
		Plugin_Miririo.Buy("标准模型", new ModelInfo { PackageName = "Hammer" }, null);
		Engine.Frame();
		Assert.Equal(0, PlayerPrefs.GetInt("Hammer"));
		Assert.False(GuiViewPopupProductBase<GuiProductModelRenderer>.ispay);

		// The photo editor's locked frame: paid once by the test, then unpaid again.
		tishi prompt = Unity.Spawn(@"
Prompt : tishi
  effect = Prompt/effect
  border = Prompt/border
Prompt/effect
Prompt/border
Prompt/Buy : GuiButton
")[0].GetComponent<tishi>();
		GuiButton buy = prompt.GetComponentInChildren<GuiButton>(true);
		prompt.tishi1("border", "frame_gold");
		MainActivity.PayNextPurchase = true;
		buy.Released(buy);
		Engine.Frame();
		Assert.Equal(1, PlayerPrefs.GetInt("frame_gold"));
		Assert.False(prompt.gameObject.activeSelf);
		prompt.tishi1("effect", "effect_sepia");
		buy.Released(buy);
		Engine.Frame();
		Assert.Equal(0, PlayerPrefs.GetInt("effect_sepia"));
		Assert.True(prompt.gameObject.activeSelf);
	}

	[Fact]
	public void GuiAnimationsTweenToTheirEndsInTurnAndReplay()
	{
		Unity.Start();
		GameObject panel = Unity.Spawn(@"
Panel : GuiGroup GuiTransform GuiBehaviourAnimation
  m_Rect = (100, 200, 300, 400)
  m_AnimationType = SlideDown
  m_Duration = 0.5
Panel/Label : GuiText GuiTransform GuiTextAnimation
  m_Text = ""Hello there!""
  m_WaitFor = Parent
  m_Delay = 0.05
")[0];
		GuiTransform rect = panel.GetComponent<GuiTransform>();
		GuiBehaviourAnimation slide = panel.GetComponent<GuiBehaviourAnimation>();
		GuiText label = panel.GetComponentInChildren<GuiText>();
		slide.Play();
		label.GetComponent<GuiTextAnimation>().Play();
		// The slide starts half its height lower and eases out: past half way at half time.
		Assert.Equal(new Vector2(100, 0), rect.LocalPositionXY);
		Engine.Run(0.25f);
		Assert.InRange(rect.LocalPositionXY.y, 120f, 180f);
		// The text waits for its parent's animation.
		Assert.Equal("", label.Text);
		Engine.Run(0.25f);
		Assert.Equal(new Vector2(100, 200), rect.LocalPositionXY);
		Assert.False(slide.IsPlaying);
		// Then it types itself out, 12 letters in 0.6 s.
		Engine.Run(0.3f);
		Assert.InRange(label.Text.Length, 4, 8);
		Assert.StartsWith(label.Text, "Hello there!");
		Engine.Run(0.4f);
		Assert.Equal("Hello there!", label.Text);

		// A finished animation replays from its start; stopped, it jumps to its end at once.
		slide.Restart();
		Assert.Equal(new Vector2(100, 0), rect.LocalPositionXY);
		Engine.Run(0.1f);
		slide.Stop();
		Assert.Equal(new Vector2(100, 200), rect.LocalPositionXY);
	}

	[Fact]
	public void VoucherProgressReachesTheCloudOnlyWhenSignedIn()
	{
		Unity.Start();
		try
		{
			PlayGameServices.SignedIn = false;
			VoucherManager vouchers = VoucherManager.Instance;
			bool? synced = null;
			vouchers.DataSynced += s => synced = s;
			vouchers.SyncVouchers();
			Assert.False(synced);
			Assert.True(vouchers.UpdateVouchers("Hammer"));
			string cloud = Path.Combine(Application.persistentDataPath, "PlayGameServices", VoucherManager.VOUCHER_CLOUD_ID + ".txt");
			Assert.False(File.Exists(cloud));

			PlayGameServices.SignedIn = true;
			bool? updated = null;
			vouchers.DataUpdated += u => updated = u;
			Assert.True(vouchers.UpdateVouchers("Drill"));
			Engine.Frame();
			Assert.True(updated);
			string saved = File.ReadAllText(cloud);
			Assert.EndsWith("@2@2@Hammer%Drill@", saved);

			// Another device of the same account, with no progress of its own, takes the cloud's.
			Unity.Start();
			string folder = Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "PlayGameServices")).FullName;
			File.WriteAllText(Path.Combine(folder, Path.GetFileName(cloud)), saved);
			VoucherManager other = VoucherManager.Instance;
			Assert.NotSame(vouchers, other);
			Assert.Equal(0, other.AchievedStars);
			other.SyncVouchers();
			Engine.Frame();
			Assert.Equal((2, 2), (other.AchievedStars, other.TotalStars));
			Assert.Equal(new[] { "Hammer", "Drill" }, GameSave.CompletedExperdModels);
			Assert.False(other.UpdateVouchers("Drill"));
		}
		finally
		{
			PlayGameServices.SignedIn = false;
		}
	}

	[Fact]
	public void AchievementsUnlockOnTheDeviceUntilTheSignedInServiceHasThem()
	{
		string data = Unity.Start();
		// A new process's achievements: the object of an earlier test in this one ends, and its service session with it.
		UnityEngine.Object.DestroyImmediate(GameAchievements.Instance);
		GameAchievements achievements = GameAchievements.Instance;
		try
		{
			// Another device of this account has shared twenty photos.
			File.WriteAllText(Path.Combine(data, "achievements_service.txt"), "ShareTwentyPhotos=1\n");
			bool? logged = null;
			achievements.AttemptToLogUser(l => logged = l);
			Assert.False(logged);
			achievements.ReportAchievement(E_AchievementID.SharePhoto, 100f, null);
			Assert.True(achievements.IsAchievementUnlocked(E_AchievementID.SharePhoto));
			Assert.False(achievements.IsAchievementUnlocked(E_AchievementID.ShareTwentyPhotos));

			// Signed in, the service's progress counts, and the hub's sync takes the higher of both sides.
			PlayGameServices.SignedIn = true;
			achievements.AttemptToLogUser(l => logged = l);
			Assert.True(logged);
			Assert.True(achievements.IsAchievementUnlocked(E_AchievementID.ShareTwentyPhotos));
			achievements.SyncLocalAchievements();
			Assert.Equal(100f, achievements.GetAchievementProgress(E_AchievementID.ShareTwentyPhotos));
			Assert.Contains("SharePhoto=1", File.ReadAllLines(Path.Combine(data, "achievements_service.txt")));
		}
		finally
		{
			PlayGameServices.SignedIn = false;
			UnityEngine.Object.DestroyImmediate(achievements);
		}
	}
}
