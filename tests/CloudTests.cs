using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Server;
using UnityEngine;
using Xunit;

public class CloudTests
{
	// The application's start (Hub.InitPlugins): the cloud initialised, its action runner in the scene.
	static void StartCloud()
	{
		Unity.Start();
		CloudTelrotro.Init();
		// the service comes from this data folder's "cloud" setting
		CloudTelrotro.Service = new Cloud.WebService(CloudTelrotro.Config);
		Unity.Spawn("CloudActionManager : CloudActionManager");
	}

	static void Send(CloudAction.Base action)
	{
		action.SendImmediateExt();
		Assert.True(Host.RunUntil(() => action.IsDone, 30f));
	}

	// GameSettings keeps its sections in statics: a new start of the game has none loaded.
	internal static void ForgetLoadedSettings()
	{
		foreach (FieldInfo f in typeof(GameSettings).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
		{
			if (!f.IsLiteral && f.FieldType != typeof(Action))
			{
				f.SetValue(null, f.FieldType == typeof(long) ? -1L : null);
			}
		}
	}

	[Fact]
	public void SettingsSyncAdoptsNewerSettingsAndKeepsCurrentOnes()
	{
		StartCloud();
		using (GameServer.Start())
		{
			// the shipped generic settings are version 1, the server has version 2
			ForgetLoadedSettings();
			GameSettings.Load();
			Assert.Equal("", GameSettings.Generic.URLContest);
			Assert.True(Host.RunUntil(() => GameSettings.CountryCode == "CZ"));
			Assert.Equal("http://localhost:8888/contest.html", GameSettings.Generic.URLContest);
			Assert.Equal("2", GlobalSettings.Load("generic").GetString("version", null));

			// the next start: the cached versions are current, so the service's "unchanged" keeps them
			GlobalSettings generic = GlobalSettings.Load("generic");
			generic.SetString("data", "{\"DLCPublicURLRoot\":\"http://localhost:8888/\",\"EmailSupport\":\"kept@example\"}");
			generic.Save();
			GlobalSettings user = GlobalSettings.Load("user");
			user.SetString("country", "DE");
			user.Save();
			ForgetLoadedSettings();
			GameSettings.Load();
			Assert.Equal("DE", GameSettings.CountryCode);
			Assert.True(Host.RunUntil(() => GameSettings.CountryCode == "CZ"));
			Assert.Equal("kept@example", GameSettings.Generic.EmailSupport);
			Assert.Equal("2", GlobalSettings.Load("generic").GetString("version", null));
		}
	}

	[Fact]
	public void TranslationsReachTheTextDatabase()
	{
		StartCloud();
		using (GameServer.Start())
		{
			TextDatabase.Language = GameLanguage.English;
			// an outdated cloud text of an earlier session lies over the shipped one
			TextDatabaseUtility.StoreLocally(GameLanguage.English, new[] { new TextDatabase.Record { Index = 107, Text = "old" } }, 0);
			try
			{
				// as Hub installs it: the provider fetches the texts newer than the stored CRC
				TextDatabase.DataProvider = new TextDatabaseTelrotroDataProvider(false);
				Assert.Equal("old", TextDatabase.Localize[107]);
				Assert.True(Host.RunUntil(() => TextDatabaseUtility.GetChecksum(GameLanguage.English) == 1));
				Assert.Equal("Shop not ready", TextDatabase.Localize[107]);
			}
			finally
			{
				TextDatabase.DataProvider = null;
			}
		}
	}

	[Fact]
	public void ReceiptsOfKnownAndUnknownTransactions()
	{
		StartCloud();
		using (GameServer.Start())
		{
			var known = new CloudAction.Products.FetchReceipt(new[] { new IAP.Transaction { Id = "GPA.0001-0001", ProductId = "kit.hammer" } }, "device");
			Send(known);
			Assert.True(known.IsSuccess);
			Assert.Equal("kit.hammer", known.Receipt.Purchases.Single().ProductIds.Single());
			Assert.False(string.IsNullOrEmpty(known.Receipt.Signature));

			var unknown = new CloudAction.Products.FetchReceipt(new[] { new IAP.Transaction { Id = "GPA.9999", ProductId = "kit.hammer" } }, "device");
			Send(unknown);
			Assert.False(unknown.IsSuccess);
			Assert.Null(unknown.Receipt);
		}
	}

	[Fact]
	public void ActionFailsAfterItsSendsWhenTheServerIsDownOrSilent()
	{
		StartCloud();
		// nothing listens: each send fails at once
		var refused = new CloudAction.Common.GetRegionInfo(0.2f);
		Send(refused);
		Assert.False(refused.IsSuccess);
		Assert.Equal(5, refused.SendCount);
		Assert.Equal("ZZ", refused.CoutryCode);

		// something takes the connection but never answers: each send times out
		var silent = new TcpListener(IPAddress.Loopback, GameServer.DefaultPort);
		silent.Start();
		try
		{
			var timedOut = new CloudAction.Common.GetRegionInfo(0.2f);
			Send(timedOut);
			Assert.Equal(Cloud.E_HttpResultCode.RequestTimeout, timedOut.ResultCode);
			Assert.Equal(5, timedOut.SendCount);
		}
		finally
		{
			silent.Stop();
		}
	}

	[Fact]
	public void LoginReachesTheLocalService()
	{
		Unity.Start();
		bool? connected = null;
		new GameObject("Login").AddComponent<CloudLogin>().Connect(ok => connected = ok);
		Assert.False(connected);
	}
}
