/*
 * Checks ad rotation and weights, purchases, analytics reports, the ranking client and the menu's
 * flags, each against a channel config built for that test. Channel writes the config resource
 * with FakeAds and FakeAnalytics named in it, clears their static records and opens the menu,
 * which creates the networks. Tests then read FakeAds.shown and FakeAnalytics.events. These
 * records are static and outlive a single test, so Channel clears them first and Dispose frees the
 * tools after each test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// An ad network as a channel's SDK wrapper would be: shows when asked unless the no-ads check says no.
public class FakeAds : IAlralioAds
{
	/// <summary>
	/// Every instance in creation order; tests reach a network by its position here and expect it
	/// to hold the same index it was given in Init.
	/// </summary>
	public static List<FakeAds> all = new List<FakeAds>();
	public static List<string> shown = new List<string>();
	public bool ready = true;
	public int index;
	public AlralioAdsCallbackInfo callback;
	/// <summary>
	/// Must be set through SetAdsCheck before either Show call, because invoking it while it is
	/// null throws.
	/// </summary>
	IsNoAdsDelegate noAds;

	public FakeAds() { all.Add(this); }
	public void Init(AlralioChlCfg cfg, int index, AlralioAdsCallbackInfo callback) { this.index = index; this.callback = callback; }
	public void ShowInterstitial() { if (!noAds()) shown.Add("I" + index); }
	public void ShowRewardedVideo() { if (!noAds()) shown.Add("V" + index); }
	public bool IsInterstitialReady() { return ready; }
	public bool IsRewardedVideoReady() { return ready; }
	public void SetAdsCheck(IsNoAdsDelegate call) { noAds = call; }
	public string GetAdsName() { return "Fake" + index; }
	public void Free() { }
	public void PrepareInterstitial() { }
	public void DestroyInterstitial() { }
	public void PrepareBanner() { }
	public void ShowBanner() { }
	public void HideBanner() { }
	public void DestroyBanner() { }
	public bool IsBannerlReady() { return false; }
	public void PrepareRewardedVideo() { }
	public void DestroyRewardedVideo() { }
}

public class FakeAnalytics : IAlralioAnalytics
{
	public static List<string> events = new List<string>();
	public void Init(AlralioChlCfg cfg, int index) { }
	public void Free() { }
	public void Event(AlralioAnalyticsServerInterface type, int valueInt, string valueStr = "", float valueFloat = 0, Dictionary<string, string> d = null) {
		// Joins type, integer, string and float with spaces, then adds " key=value" for each
		// dictionary entry; d must not be null, and an empty one adds nothing, as in
		// Event_LevelStart 0 M1 0.
		events.Add(type + " " + valueInt + " " + valueStr + " " + valueFloat + string.Concat(d.Select(p => " " + p.Key + "=" + p.Value)));
	}
}

public class PlatformTests : IDisposable
{
	/// <summary>
	/// Each name attribute holds a type name followed by its assembly, which is how the config
	/// reaches the classes above.
	/// </summary>
	const string Analytics = "<Analytics name='FakeAnalytics, Game.Tests'/>";
	const string Ad = "<Ads name='FakeAds, Game.Tests'/>";

	/// Starts the program with a channel config of its own.
	static void Channel(string config) {
		StandIn.RegisterText("Data/AlralioChlCfg", "<Root appUrl='https://store.example/app'>" + config + "</Root>");
		// Tools, config and static records are all cleared before the menu opens, since opening it
		// creates the networks that add to those records.
		AlralioAppTool.FreeAll();
		AlralioAppTool.cfg = new AlralioChlCfg();
		FakeAds.all.Clear();
		FakeAds.shown.Clear();
		FakeAnalytics.events.Clear();
		Setup.Menu();
	}

	/// <summary>
	/// xUnit calls this after every test, on the instance made for that test.
	/// </summary>
	public void Dispose() {
		StandIn.Reset();
		AlralioAppTool.FreeAll();
		AlralioAppTool.cfg = new AlralioChlCfg();
	}

	[Fact]
	public void AdsRotateOverTheReadyNetworks() {
		// With the second network not ready, four requests alternate between the other two: never
		// I1, the first two differ, and the second pair repeats the first.
		Channel(Ad + Ad + Ad);
		FakeAds.all[1].ready = false;
		for (int i = 0; i < 4; i++) AlralioAppTool.AutoAdsShowInterstitial();

		var s = FakeAds.shown;
		Assert.DoesNotContain("I1", s);
		Assert.NotEqual(s[0], s[1]);
		Assert.Equal(new[] { s[0], s[1] }, new[] { s[2], s[3] });
	}

	[Fact]
	public void AdsFollowTheConfiguredWeights() {
		// Weighted random choice: interstitial weights 3, 0, 1 give network 0 three in four of 400
		// requests, about 300, so 240 to 360 is accepted, and network 1 none; the video weight
		// sits only on network 1, so all 20 videos are V1.
		Channel(Ad + Ad + Ad + "<AppConfig key='AdsInterstitialWeight' value='3, 0, 1'/>"
			+ "<AppConfig key='AdsRewardedVideoWeight' value='0, 1, 0'/><AppConfig key='AdsWeightRandom' value='true'/>");
		for (int i = 0; i < 400; i++) AlralioAppTool.AutoAdsShowInterstitial();
		for (int i = 0; i < 20; i++) AlralioAppTool.AutoAdsShowVideo();

		var s = FakeAds.shown;
		Assert.DoesNotContain("I1", s);
		Assert.InRange(s.Count(a => a == "I0"), 240, 360);
		Assert.Equal(20, s.Count(a => a == "V1"));
	}

	[Fact]
	public void PurchasesReachTheShopOnlyThroughASimulatedStoreAndEndTheAds() {
		Channel(Ad + Analytics + "<Product id='com.ixsarel.brainsplit.noad' price='1.99'/>");
		var shop = MenuMain.inst.shopMenu.GetComponent<ShopMenu>();
		// Before simulation mode a purchase has no effect within 2 seconds: NoAd stays 0 and an
		// interstitial still shows.
		shop.OnClickPurchaseProVer();
		Setup.Run(2);
		Assert.Equal(0, PlayerPrefs.GetInt("NoAd", 0));
		AlralioAppTool.AutoAdsShowInterstitial();
		Assert.Single(FakeAds.shown);

		// In simulation mode the respawn purchase leaves Respawn at 30, and the pro purchase sets
		// NoAd, enables the hard mode button and reports the product id and price.
		GameObject.Find("IAPMsgReceiver").GetComponent<AlralioIAPMsgReceiver>().iap.SetSimMode();
		shop.OnClickRespawn();
		Setup.Run(1.1f);
		shop.OnClickPurchaseProVer();
		Setup.Run(1.1f);
		Assert.Equal(30, PlayerPrefs.GetInt("Respawn", 0));
		Assert.Equal(1, PlayerPrefs.GetInt("NoAd", 0));
		Assert.True(MenuMain.inst.hardModeButton.interactable);
		Assert.Contains("Event_PurchaseSuccess 1 com.ixsarel.brainsplit.noad 1.99", FakeAnalytics.events);

		// After that neither kind of ad shows, so shown still holds only the first interstitial.
		AlralioAppTool.AutoAdsShowInterstitial();
		AlralioAppTool.AutoAdsShowVideo();
		Assert.Single(FakeAds.shown);
	}

	[Fact]
	public void AnInterstitialEndsEachRoundUntilTheProPurchase() {
		Channel(Ad);
		// A round left alone for 10 s ends on the result window with one interstitial from network
		// 0.
		Setup.Play("StageHitGrid", "StageEmpty");
		Setup.Run(10);
		Assert.True(GameMain.inst.resultWindow.activeSelf);
		Assert.Equal(new[] { "I0" }, FakeAds.shown);

		// After the pro purchase, a second round ends with no further ad.
		Setup.BackFromFreeRound();
		GameObject.Find("IAPMsgReceiver").GetComponent<AlralioIAPMsgReceiver>().iap.SetSimMode();
		MenuMain.inst.shopMenu.GetComponent<ShopMenu>().OnClickPurchaseProVer();
		Setup.Run(1.1f);
		Setup.Play("StageHitGrid", "StageEmpty");
		Setup.Run(10);
		Assert.True(GameMain.inst.resultWindow.activeSelf);
		Assert.Single(FakeAds.shown);
	}

	[Fact]
	public void GameAndAdEventsAreReportedWithTheirTypeAndValues() {
		Channel(Ad + Analytics);
		// Stocking one SlowDown and one Respawn lets the round use both, so their item events
		// appear in the report.
		PlayerPrefs.SetInt("Respawn", 1);
		PlayerPrefs.SetInt("SlowDown", 1);
		Setup.Play("StageHitGrid", "StageEmpty");
		var main = GameMain.inst;
		main.OnClickSlowDown();
		while (!main.loseWindow.activeSelf) StandIn.Step(Setup.Frame);
		main.OnClickRespawn();
		while (!main.resultWindow.activeSelf) StandIn.Step(Setup.Frame);

		var cb = FakeAds.all[0].callback;
		// The callbacks are called directly; the load failure's reason text is not reported, only
		// the network name.
		cb.onInterstitialClick("Fake0", 0);
		cb.onRewardedVideoLoadFail("Fake0", 0, "no fill");
		AlralioAppTool.AnalyticsItemUse("SlowDown", 3);
		// AnalyticsLevelFail reports 2 as the integer, L2 as the string and star=0 as the one
		// dictionary entry; extra appears nowhere in the output.
		AlralioAppTool.AnalyticsLevelFail("L2", 2, "star", "0", "extra");

		// Order matters: the round's own events come first, then the interstitial request made as
		// the round ended, with its empty string between two spaces, then the calls above.
		Assert.Equal(new[] {
			"Event_LevelStart 0 M1 0", "Event_Item_Use 1 SlowDown 0", "Event_Item_Use 1 Respawn 0", "Event_LevelFail 0 M1 0",
			"Event_Ads_Interstitial_Request 0  0", "Event_Ads_Interstitial_Click 0 Fake0 0", "Event_Ads_RewardedVideo_LoadFail 0 Fake0 0",
			"Event_Item_Use 3 SlowDown 0", "Event_LevelFail 2 L2 0 star=0" }, FakeAnalytics.events);
	}

	/// <summary>
	/// A response type without the reply's fields; the request answers -10000 when the reply is
	/// read as this type.
	/// </summary>
	class Unfit { public int status; }

	[Fact]
	public void RankingClientCallsBackOnceWithEachOutcome() {
		// The expected codes are 0 with rank 1 for a good reply, -404 for an unknown route, -10000
		// for the unfit type, 0 even when the callback throws, and -1 once the server is gone.
		var server = new RankingServer();
		Channel("<AppConfig key='RankingHostUrl' value='" + server.url + "'/>");
		var req = new RankingListTest.ReqUserRecord { userId = "u1", name = "Ann", recordType = 1, recordValue = 42, timestamp = 1 };

		var ok = Rank<RankingListTest.RspUserRecord>("/record", req);
		Assert.Equal(0, ok.Item1);
		Assert.Equal(1, ok.Item2.rank);
		Assert.Equal(-404, Rank<RankingListTest.RspUserRecord>("/none", req).Item1);
		Assert.Equal(-10000, Rank<Unfit>("/record", req).Item1);
		Assert.Equal(0, Rank<RankingListTest.RspUserRecord>("/record", req, true).Item1);
		server.Dispose();
		Assert.Equal(-1, Rank<RankingListTest.RspUserRecord>("/record", req).Item1);
	}

	/// Runs one request; a callback that throws must still be called only once.
	static Tuple<int, T> Rank<T>(string route, RankingListTest.ReqUserRecord req, bool callbackThrows = false) {
		// Each call builds its own component to run the coroutine, so no state carries over
		// between requests.
		var calls = new List<Tuple<int, T>>();
		var client = new GameObject("Ranking").AddComponent<RankingListTest>();
		client.StartCoroutine(RankingListTest.Post<RankingListTest.ReqUserRecord, T>(route, req, (c, r) => {
			calls.Add(Tuple.Create(c, r));
			if (callbackThrows) throw new InvalidOperationException();
		}));
		var e = Record.Exception(() => {
			// The server answers in real time, so the loop sleeps 10 ms per frame for up to 500
			// frames, about 5 seconds, until a callback arrives.
			for (int i = 0; i < 500 && calls.Count == 0; i++) {
				Thread.Sleep(10);
				StandIn.Step(Setup.Frame);
			}
			// A tenth of a second more would catch a second callback, which Assert.Single then
			// rejects.
			Setup.Run(0.1f);
		});
		// The callback's exception must surface through the stepping exactly when the callback was
		// asked to throw.
		Assert.Equal(callbackThrows, e is InvalidOperationException);
		return Assert.Single(calls);
	}

	[Fact]
	public void MenuReadsTheFeatureFlagsAndOpensTheRatePage() {
		Channel("");
		// Feature flags read from this resource: gift with pop 2 counts as on, sign with pop 0 as
		// off, and an unlisted key as off.
		StandIn.RegisterText("Data/DefaultGarbage", "[{\"key\": \"gift\", \"pop\": 2}, {\"key\": \"sign\", \"pop\": 0}]");
		SceneManager.LoadScene("Menu");
		StandIn.Step(Setup.Frame);
		Assert.True(GarbageCtrl.IsOn("gift"));
		Assert.False(GarbageCtrl.IsOn("sign"));
		Assert.False(GarbageCtrl.IsOn("other"));

		// Rating opens the channel's app URL and unlocks the LikeUs achievement.
		MenuMain.inst.OnClickRate();
		Assert.Equal("https://store.example/app", Application.openedUrls.Last());
		Assert.True(Achivement.IsUnlock("LikeUs"));
	}
}
