using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using UnityEngine;
using Xunit;
using ObveZa.Android.Ad;
using ObveZa.MonoBehaviour.WWW;
using ObveZa.Scene.Main;
using Mode = ObveZa.Android.Ad.DatabaseServerManager.Mode;

public class AdTests : EngineTest
{
	private static DatabaseServerManager Database => DatabaseServerManager.Instance;

	private static bool Wait(System.Func<bool> done)
	{
		return MainScene.RunUntil(() =>
		{
			Thread.Sleep(5);
			return done();
		});
	}

	[Fact]
	public void LoadAdStatusStartPostsFillsTheListAndOpensTheScenesAds()
	{
		string file = Path.GetTempFileName();
		File.WriteAllText(file, "{\"adList\": [{\"id\": 1, \"appearanceId\": 6, \"percentage\": 100, \"state01\": 1, \"string02\": \"lead\"}," +
			" {\"id\": 2, \"appearanceId\": 3, \"percentage\": 100, \"string01\": \"Main\"}]}");
		using (HttpListener server = Serve(file, out string url))
		{
			Database.url = Database.fullUrl = url;
			Assert.NotNull(DatabaseServerManager.LoadAdStatusStart("device-1", "us"));
			Assert.True(Wait(() => Database.adList != null));
		}

		Assert.Equal(new[] { 1, 2 }, Database.adList.Select(ad => ad.id));
		Assert.Same(Database.receiver.adList, Database.adList);
		Assert.Equal(1, Printed("server: device_id=device-1 country_code=us"));
		Assert.Equal(1, Printed("LeadDialog.Show(lead)"));
		Assert.Equal(1, Printed("InterstitialAd.AutoShowCreate(ca-app-pub-interstitial)"));
	}

	[Fact]
	public void LoadAdStatusStartRefusesWithoutDeviceIdUrlOrManager()
	{
		Assert.Null(DatabaseServerManager.LoadAdStatusStart("", "us"));
		Database.url = "";
		Assert.Null(DatabaseServerManager.LoadAdStatusStart("device-1", "us"));
		Engine.Reset(new[] { "None", "Main" }, "Main");
		Assert.Null(DatabaseServerManager.LoadAdStatusStart("device-1", "us"));
	}

	[Fact]
	public void ServerErrorCallsFailureAndKeepsTheAdList()
	{
		DatabaseServerManager.Receiver.AdStatus[] before = Database.adList = new[] { Ad(9, Mode.LeadDialog, 100, 1) };
		bool succeeded = false;
		bool failed = false;
		using (HttpListener server = Serve(Path.Combine(Path.GetTempPath(), "no-such-ads.json"), out string url))
		{
			Database.url = Database.fullUrl = url;
			Assert.NotNull(DatabaseServerManager.LoadAdStatusStart("device-1", "us"));
			JsonManager.Create(url, () => succeeded = true, () => failed = true, "device_id", "device-1").Start();
			Assert.True(Wait(() => Printed("AAAAA : 500") == 2));
		}

		Assert.True(failed);
		Assert.False(succeeded);
		Assert.Same(before, Database.adList);
		Assert.Null(Database.receiver);
	}

	[Fact]
	public void JudgeAdViewPicksTheIdByPercentage()
	{
		Database.adList = new[] { null, Ad(1, Mode.None, 0, 0), Ad(1, Mode.None, 100, 0), Ad(2, Mode.None, 0, 0) };

		Assert.Same(Database.adList[2], DatabaseServerManager.JudgeAdView(1));
		Assert.Null(DatabaseServerManager.JudgeAdView(2));
		Assert.Null(DatabaseServerManager.JudgeAdView(3));
	}

	[Fact]
	public void SynchronizedInterstitialHoldsTheSceneUntilDismissed()
	{
		Database.adList = new[] { Ad(1, Mode.DestroySynchronizationShow, 100, 1) };
		List<InterstitialAdManager.Mode> modes = new List<InterstitialAdManager.Mode>();
		bool finished = false;
		SceneManager.SceneChange(SceneManager.Scene.Title, SceneManager.Effect.None, operation => finished = true, true);

		Assert.True(MainScene.RunUntil(() =>
		{
			if (modes.LastOrDefault() != InterstitialAdManager.mode)
			{
				modes.Add(InterstitialAdManager.mode);
				Assert.Equal("Main", Application.loadedLevelName);
			}
			return finished;
		}));
		Assert.Equal(new[] { InterstitialAdManager.Mode.Create, InterstitialAdManager.Mode.Show, InterstitialAdManager.Mode.PresentScreen, InterstitialAdManager.Mode.None }, modes);
		Assert.Equal(1, Printed("InterstitialAd.Create(ca-app-pub-interstitial, InterstitialAdManager, OnReceiveAd,"));
		Assert.Equal(1, Printed("InterstitialAd.Show()"));
		Assert.Equal("Title", Application.loadedLevelName);
	}

	[Fact]
	public void AutoShownInterstitialsNeedPercentageAndTheManagersSwitch()
	{
		Database.adList = new[]
		{
			Ad(1, Mode.DestroyAutoShow, 100, 1),
			Ad(2, Mode.CreateAutoShow, 0, 2),
			Ad(3, Mode.CreateSynchronizationShow, 100, 3),
		};
		ChangeTo(SceneManager.Scene.Title);
		Assert.Equal(1, Printed("AutoShowCreate("));

		InterstitialAdManager.Instance.autoShow = false;
		ChangeTo(SceneManager.Scene.EndlessMain);
		Assert.Equal(0, Printed("InterstitialAd.Create("));
		Assert.Equal(InterstitialAdManager.Mode.None, InterstitialAdManager.mode);
	}

	[Theory]
	[InlineData("JP", "jp-app")]
	[InlineData("us", "other-app")]
	public void LeadDialogFollowsTheSavedCountry(string country, string shown)
	{
		MainScene.Open("http://localhost/never-called", country);
		Database.adList = new[] { Ad(1, Mode.LeadDialogJP, 100, 1), Ad(2, Mode.LeadDialog, 100, 1) };
		Database.adList[0].string02 = "jp-app";
		Database.adList[1].string02 = "other-app";

		ChangeTo(SceneManager.Scene.Title);
		Assert.Equal(1, Printed("LeadDialog.Show("));
		Assert.Equal(1, Printed("LeadDialog.Show(" + shown + ")"));
	}

	[Fact]
	public void InterstitialModeFollowsThePluginsAnswers()
	{
		Assert.True(InterstitialAdManager.Create());
		Assert.Equal(InterstitialAdManager.Mode.Create, InterstitialAdManager.mode);
		Engine.Frame(MainScene.FrameTime);
		Assert.Equal(InterstitialAdManager.Mode.ReceiveAd, InterstitialAdManager.mode);

		Assert.True(InterstitialAdManager.Show());
		Assert.Equal(InterstitialAdManager.Mode.Show, InterstitialAdManager.mode);
		Engine.Frame(MainScene.FrameTime);
		Assert.Equal(InterstitialAdManager.Mode.PresentScreen, InterstitialAdManager.mode);
		Engine.Frame(MainScene.FrameTime);
		Assert.Equal(InterstitialAdManager.Mode.DismissScreen, InterstitialAdManager.mode);

		Assert.True(InterstitialAdManager.AutoShowCreateAd());
		Assert.Equal(1, Printed("InterstitialAd.AutoShowCreate(ca-app-pub-interstitial)"));
	}

	[Fact]
	public void AutoCreateDestroyStartsWithTheManagerAndCreateThenShows()
	{
		InterstitialAdManager.Instance.autoCreateDestroy = true;
		Engine.Frame(MainScene.FrameTime);
		Assert.Equal(1, Printed("InterstitialAd.AutoCreateDestroy(ca-app-pub-interstitial, InterstitialAdManager, OnReceiveAd,"));
		Engine.Frame(MainScene.FrameTime);
		Assert.Equal(InterstitialAdManager.Mode.ReceiveAd, InterstitialAdManager.mode);

		Assert.True(InterstitialAdManager.Create());
		Assert.Equal(InterstitialAdManager.Mode.Show, InterstitialAdManager.mode);
		Assert.Equal(1, Printed("InterstitialAd.Show()"));
	}

	[Fact]
	public void JapaneseOnlyManagerDoesNothingOutsideJapan()
	{
		InterstitialAdManager.Instance.isJapanese = true;
		Assert.False(InterstitialAdManager.Create());
		Assert.False(InterstitialAdManager.Show());
		Assert.False(InterstitialAdManager.AutoCreateDestroy());
		Assert.False(InterstitialAdManager.AutoShowCreateAd());
		Assert.Equal(0, Printed("java:"));
		Assert.Equal(InterstitialAdManager.Mode.None, InterstitialAdManager.mode);

		SaveAndLoad.SaveUserData(new UserData { countryCode = "jp" });
		Assert.True(InterstitialAdManager.Create());
	}
}
