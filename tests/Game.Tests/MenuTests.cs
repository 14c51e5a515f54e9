/*
 * Exercises the menu scene's windows by clicking through them and checking UI state, PlayerPrefs
 * and the .xd save files. The windows are achievements, the shop and in-game purchases, the Pro
 * test level, daily sign-in, the splash and frame effects, sound, and the start-up reset of
 * retuned levels. StartWith prepares a save in a fresh data folder before Stat.Load and the first
 * Menu load, so start-up code reads it as a newly launched program would; the other tests begin
 * with Setup.Menu. Dispose runs both reset calls after each test, since xUnit makes and disposes
 * one instance per test.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class MenuTests : IDisposable
{
	public void Dispose() {
		StandIn.Reset();
		AlralioAppTool.FreeAll();
	}

	/// Starts the program on a save prepared beforehand, read as a new process reads it.
	static string StartWith(Action<string> save) {
		string dir = Setup.Fresh();
		save(dir);
		// Stat.Load and Scenes.Register run only after the save callback has written its data, so
		// both see it.
		Stat.Load();
		Scenes.Register();
		SceneManager.LoadScene("Menu");
		StandIn.Step(Setup.Frame);
		return dir;
	}

	static string TextOf(Transform t) { return t.GetComponent<Text>().text; }

	[Fact]
	public void AchievementListShowsDatesAndProgressAndStartsTheAchievementLevel() {
		StartWith(dir => {
			// Achivement_BQ holds the completion date that the BQ row shows later, and ManDieCount
			// 37 gives the ManDie row its 37/100 progress.
			PlayerPrefs.SetString("Achivement_BQ", "2020/05/06");
			PlayerPrefs.SetInt("ManDieCount", 37);
		});
		var menu = MenuMain.inst;
		var frame = menu.achivementFrame;
		menu.OnClickAchivement();
		StandIn.Step(Setup.Frame);
		// Rows are found by achievement name; child 0 holds the complete and incomplete marks, and
		// child 2 the description text.
		Transform bq = frame.transform.Find("BQ"), manDie = frame.transform.Find("ManDie");
		Assert.True(bq.GetChild(0).GetChild(0).gameObject.activeSelf);
		Assert.Contains(Lang.Get("UI_AchComplete"), TextOf(bq.GetChild(2)));
		Assert.True(manDie.GetChild(0).GetChild(1).gameObject.activeSelf);
		Assert.Contains("37/100", TextOf(manDie.GetChild(2)));
		Assert.Equal(Lang.Get("Acd_LikeUs"), frame.descText.text);

		// Choosing BQ shows its stored date and hides the unlock image; the row's alpha dips below
		// 1 a few frames later and is back at 1 after 0.1 s.
		menu.OnClickAchivementRow(bq);
		Assert.Equal("2020/05/06", frame.dateText.text);
		Assert.Equal(Lang.Get("Acd_BQ"), frame.descText.text);
		Assert.False(frame.unlockImage.gameObject.activeSelf);
		Setup.Run(3 * Setup.Frame);
		Assert.True(bq.GetComponent<Image>().color.a < 1);
		Setup.Run(0.1f);
		Assert.Equal(1, bq.GetComponent<Image>().color.a);

		// An unfinished row shows the date placeholder, the free stage it unlocks and a
		// highlighted text colour; the NoAd row shows its own unlock text.
		menu.OnClickAchivementRow(manDie);
		Assert.Equal("????/??/??", frame.dateText.text);
		Assert.Equal("Icon/StageFindDiff", frame.unlockImage.sprite.name);
		Assert.Equal(Lang.Get("UI_AchNoFreeStage"), frame.unlockText.text);
		Assert.Equal(menu.colorHighlight, manDie.GetChild(2).GetComponent<Text>().color);

		menu.OnClickAchivementRow(frame.transform.Find("NoAd"));
		Assert.Equal(Lang.Get("UI_AchNoAdUnlock"), frame.unlockText.text);
		// Starting from the NoAd row runs LevelMode 2 with StageFindColor on both sides.
		frame.OnClickStart();
		Setup.Run(2 * Setup.Frame);
		Assert.Equal(2, PlayerPrefs.GetInt("LevelMode"));
		Assert.Equal(2, Object.FindObjectsOfType(typeof(StageFindColor)).Length);
	}

	[Fact]
	public void ShopShowsItsItemsAndTheGiftPackBoughtInGameStaysUnpaidUntilTheStoreIsSimulated() {
		Setup.Menu();
		var menu = MenuMain.inst;
		var shop = menu.shopMenu.GetComponent<ShopMenu>();
		// The no-ad text on the sign window is hidden once the shop has been open for 1.1 s.
		GameObject adText = menu.signWindow.uiBuyNoAdText.gameObject;
		Assert.True(adText.activeSelf);
		menu.OnClickShopMenu();
		Setup.Run(1.1f);
		Assert.False(adText.activeSelf);
		Assert.StartsWith("Revive x30", shop.respawnDescText.text);
		Assert.StartsWith("Slow down x50", shop.slowDownDescText.text);
		Assert.Equal("0", shop.respawnCountText.text);

		PlayerPrefs.SetInt("Respawn", 1);
		Setup.Play("StageHitGrid", "StageEmpty");
		Setup.Run(10);
		var main = GameMain.inst;
		Assert.True(main.loseWindow.activeSelf);
		// Before SetSimMode the gift pack fails and the stocked respawn stays at 1; afterwards it
		// pays 7 of each, so Respawn reaches 8 and SlowDown 7.
		main.OnClickGiftPack();
		Setup.Run(2);
		Assert.Equal(Lang.Get("UI_PurchaseFail"), main.giftWindow.text.text);
		Assert.Equal(1, PlayerPrefs.GetInt("Respawn"));

		GameObject.Find("IAPMsgReceiver").GetComponent<AlralioIAPMsgReceiver>().iap.SetSimMode();
		main.OnClickGiftPack();
		Setup.Run(1.1f);
		Assert.Equal(Lang.Get("UI_PurchaseFinish"), main.giftWindow.text.text);
		Assert.Equal(8, PlayerPrefs.GetInt("Respawn"));
		Assert.Equal(7, PlayerPrefs.GetInt("SlowDown"));

		// Back in the menu the shop shows the 7 slow-downs, and a second gift pack bought from the
		// shop raises respawns from 8 to 15.
		Setup.BackFromFreeRound();
		shop = MenuMain.inst.shopMenu.GetComponent<ShopMenu>();
		MenuMain.inst.OnClickShopMenu();
		Assert.Equal("7", shop.slowDownCountText.text);
		shop.OnClickGiftPack();
		Setup.Run(1.1f);
		Assert.Equal("15", shop.respawnCountText.text);
	}

	/// With a store that pays, only the gift pack's tap buys: the shop's buttons are hidden until
	/// it opens, and the Pro purchase is locked until the test has a star.
	[Fact]
	public void ATapPressesAShownButtonButNotAHiddenOrLockedOne() {
		Setup.Menu();
		Setup.Run(2);
		GameObject.Find("IAPMsgReceiver").GetComponent<AlralioIAPMsgReceiver>().iap.SetSimMode();
		Transform shop = MenuMain.inst.shopMenu.transform;
		// Both positions are read while the shop is still closed; Respawn plus NoAd staying at 0
		// shows that none of the first three taps bought anything.
		Vector2 gift = shop.Find("BuyGiftPack").position, pro = shop.Find("BuyPro").position;
		Setup.Tap(gift);
		Setup.Tap(GameObject.Find("Shop").transform.position);
		Setup.Tap(pro);
		Setup.Run(1.6f);
		Assert.Equal(0, PlayerPrefs.GetInt("Respawn") + PlayerPrefs.GetInt("NoAd"));
		Setup.Tap(gift);
		Setup.Run(1.6f);
		Assert.Equal(7, PlayerPrefs.GetInt("Respawn"));
	}

	[Fact]
	public void NoAdsTestPlaysItsLevelAndItsStarsAndBestAreShown() {
		Setup.Menu();
		// When no StageJumpMan prefab loads, one holding StageEmpty is registered under that path,
		// so no JumpMan exists and man stays null.
		if (Resources.Load<GameObject>("Stage/StageJumpMan") == null)
			Scenes.Prefab("Stage/StageJumpMan", go => go.AddComponent<StageEmpty>());
		MenuMain.inst.OnClickShopMenu();
		MenuMain.inst.shopMenu.GetComponent<ShopMenu>().OnClickProVerTest();
		Setup.Run(2 * Setup.Frame);
		// The Pro test runs as LevelMode 3.
		Assert.Equal(3, PlayerPrefs.GetInt("LevelMode"));
		// The right side's odd tiles are tapped, and the man on the left jumps each trap.
		var man = Setup.All<JumpMan>().FirstOrDefault();
		for (float t = 0; GameMain.inst.starText.text != "1"; t += Setup.Frame) {
			Assert.True(t < 65, "no star after 65 s");
			var odd = Setup.OddColorTile();
			if (odd != null) Setup.Tap(Setup.ScreenOf(odd, false));
			// The man is made to jump when his vertical velocity is zero and a sibling named T
			// lies 24 to 30 units ahead; the tap at x 480 is on the left half.
			if (man != null && man.GetComponent<Rigidbody2D>().velocity.y == 0 && man.transform.parent.Cast<Transform>().Any(c => c.name == "T" && c.position.x - man.transform.position.x > 24 && c.position.x - man.transform.position.x < 30))
				Setup.Tap(new Vector2(480, 540));
			StandIn.Step(Setup.Frame);
		}
		// After the first star, the loop allows up to 30 s more for the result window.
		for (float t = 0; !GameMain.inst.resultWindow.activeSelf; t += 1) {
			Assert.True(t < 30, "no result 30 s after the last tap");
			Setup.Run(1);
		}
		Assert.Equal(1, PlayerPrefs.GetInt("BuyNoAdTestStar"));
		int best = PlayerPrefs.GetInt("BuyNoAdTestRecord");
		Assert.True(best >= 60);

		GameMain.inst.OnClickBack();
		StandIn.Step(Setup.Frame);
		// The test panel shows one filled and one empty star and the best score after the Best
		// label; the shop's level row repeats the star and the bare score.
		var test = (BuyNoAdTest)Object.FindObjectsOfType(typeof(BuyNoAdTest))[0];
		Assert.Same(test.starSprite, test.level.GetChild(1).GetChild(0).GetComponent<Image>().sprite);
		Assert.Same(test.starSpriteEmpty, test.level.GetChild(1).GetChild(1).GetComponent<Image>().sprite);
		Assert.Equal("<size=30>Best:</size> " + best, TextOf(test.level.GetChild(2)));
		var shop = MenuMain.inst.shopMenu.GetComponent<ShopMenu>();
		MenuMain.inst.OnClickShopMenu();
		Assert.Same(shop.starSprite, shop.level.GetChild(1).GetChild(0).GetComponent<Image>().sprite);
		Assert.Equal(best.ToString(), TextOf(shop.level.GetChild(2)));
	}

	[Fact]
	public void ThreeStarsInTheNoAdsTestAndTheProPurchaseEarnTheirAchievements() {
		Setup.Menu();
		var shop = MenuMain.inst.shopMenu.GetComponent<ShopMenu>();
		MenuMain.inst.OnClickShopMenu();
		shop.OnClickProVerTest();
		Setup.Run(2 * Setup.Frame);
		// Three stars in the test unlock Test; NoAd stays locked until the Pro purchase is paid in
		// sim mode.
		Setup.ReviveUntil(3);
		Assert.Equal(3, PlayerPrefs.GetInt("BuyNoAdTestStar"));
		Assert.True(Achivement.IsUnlock("Test"));

		GameMain.inst.OnClickBack();
		StandIn.Step(Setup.Frame);
		Assert.False(Achivement.IsUnlock("NoAd"));
		GameObject.Find("IAPMsgReceiver").GetComponent<AlralioIAPMsgReceiver>().iap.SetSimMode();
		shop = MenuMain.inst.shopMenu.GetComponent<ShopMenu>();
		shop.OnClickPurchaseProVer();
		Setup.Run(1.1f);
		Assert.True(Achivement.IsUnlock("NoAd"));
	}

	[Fact]
	public void DailySignInGivesOneOfEachOnceADayKeptInTheSaveWithOldDaysPruned() {
		// Day keys are D followed by the date as yyyy-MM-dd, and the save holds one element named
		// by each key.
		string yesterday = "D" + DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd");
		// The program has run since yesterday.
		typeof(SignWindow).GetField("today", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, yesterday);
		// The save holds a long-past day and yesterday; opening the menu drops the old day and
		// keeps yesterday.
		string dir = StartWith(d => File.WriteAllText(d + "/DailySign.xd", "<Root><D2000-01-01/><" + yesterday + "/></Root>"));
		var menu = MenuMain.inst;
		var sign = menu.signWindow;
		menu.OnClickSignWindow();
		Setup.Run(0.6f);
		Assert.Equal(new Vector3(960, 540, 0), sign.transform.localPosition);
		Assert.False(sign.uiBuyNoAdText.gameObject.activeSelf);
		Assert.False(sign.imageSigned.activeSelf);
		string save = File.ReadAllText(dir + "/DailySign.xd");
		Assert.DoesNotContain("D2000-01-01", save);
		Assert.Contains(yesterday, save);

		// Signing twice gives only one respawn and one slow-down, writes today's key to the save
		// and marks the window signed; closing it shows the no-ad text again.
		sign.OnClickDailySign();
		sign.OnClickDailySign();
		Assert.Equal(1, PlayerPrefs.GetInt("Respawn"));
		Assert.Equal(1, PlayerPrefs.GetInt("SlowDown"));
		Assert.True(sign.imageSigned.activeSelf);
		Assert.Equal(Lang.Get("UI_DailySignDone"), TextOf(sign.transform.Find("LangText_DailySign")));
		Assert.Contains("D" + DateTime.Now.ToString("yyyy-MM-dd"), File.ReadAllText(dir + "/DailySign.xd"));
		sign.OnClickClose();
		Assert.True(sign.uiBuyNoAdText.gameObject.activeSelf);

		// After a menu reload the window is read as signed again, and a further sign adds nothing.
		SceneManager.LoadScene("Menu");
		StandIn.Step(Setup.Frame);
		MenuMain.inst.OnClickSignWindow();
		Assert.True(MenuMain.inst.signWindow.imageSigned.activeSelf);
		MenuMain.inst.signWindow.OnClickDailySign();
		Assert.Equal(1, PlayerPrefs.GetInt("Respawn"));

		MenuMain.inst.OnClickShopMenu();
		MenuMain.inst.signWindow.OnClickGiftPack();
		Assert.True(MenuMain.inst.shopMenu.activeSelf);
	}

	[Fact]
	public void MenuSplashFadesAndHidesWhileTheFrameAndMagmaEffectsRun() {
		Setup.Menu();
		var first = MenuMain.inst.firstWindow;
		Assert.True(first.gameObject.activeSelf);
		Assert.False(first.scanline.activeSelf);
		// At 1.5 s the title is partway through its fade; the blob must appear before 3.1 s, and
		// by then the first window is hidden and the scanline shown.
		Setup.Run(1.5f);
		Assert.InRange(first.transform.Find("Title").GetComponent<Text>().color.a, 0.1f, 0.9f);
		Transform magma = GameObject.Find("MagmaSplash").transform;
		GameObject blob = magma.Find("Blob").gameObject;
		for (float t = 1.5f; !blob.activeSelf; t += Setup.Frame) {
			Assert.True(t < 3.1f, "no splash within 3 s");
			StandIn.Step(Setup.Frame);
		}
		Assert.False(first.gameObject.activeSelf);
		Assert.True(first.scanline.activeSelf);
		// While the blob is active the splash sits near y -6 with a scale between 0.6 and 1.4;
		// after it ends the splash rests at y -4 or -3.
		Assert.InRange(magma.position.y, -6f, -5.9f);
		Assert.InRange(magma.localScale.x, 0.6f, 1.4f);
		for (float t = 0; blob.activeSelf; t += Setup.Frame) {
			Assert.True(t < 1.2f, "the splash does not end");
			StandIn.Step(Setup.Frame);
		}
		Assert.Contains(magma.position.y, new[] { -4f, -3f });

		// FramePs moves along the edge of a 196 by 76 box: each sampled position has |x| at 98 or
		// |y| at 38 and never lies outside.
		Transform ps = MenuMain.inst.levelSelectButton.transform.Find("FramePs");
		Vector3 p = ps.localPosition;
		Setup.Run(0.1f);
		Assert.NotEqual(p, ps.localPosition);
		foreach (Vector3 q in new[] { p, ps.localPosition }) {
			Assert.True(Mathf.Abs(Mathf.Abs(q.x) - 98) < 0.01f || Mathf.Abs(Mathf.Abs(q.y) - 38) < 0.01f);
			Assert.True(Mathf.Abs(q.x) <= 98.01f && Mathf.Abs(q.y) <= 38.01f);
		}

		// Show sets the title and logo back to full alpha within one frame.
		first.Show();
		StandIn.Step(Setup.Frame);
		Assert.Equal(1, first.transform.Find("Title").GetComponent<Text>().color.a);
		Assert.Equal(1, first.transform.Find("Logo").GetComponent<Image>().color.a);
	}

	[Fact]
	public void RoundShowsTheHowToHandAndTheSpeedUpAndStarBanners() {
		Setup.Menu();
		MenuMain.inst.OnClickLevel(0);
		Setup.Run(0.2f);
		Transform hand = GameMain.inst.howToTips.transform;
		float y = hand.position.y;
		Setup.Run(0.1f);
		// Between 0.2 s and 0.3 s into level 0, the how-to hand rises without passing y 540.
		Assert.True(hand.position.y > y && hand.position.y <= 540.1f);
		GameMain.inst.OnClickBack();
		StandIn.Step(Setup.Frame);

		Setup.Play("StageEmpty", "StageEmpty");
		var tips = GameMain.inst.levelPassTips;
		// At 30.2 s the banner is the speed-up one (child 3, pointer not upright, image off) and
		// it is gone by 33.7 s; at 60.7 s the star banner (child 0, image on) shows and hides
		// within 3.1 s.
		Setup.Run(30.2f);
		Assert.True(tips.gameObject.activeSelf);
		Assert.False(tips.tips.GetComponent<Image>().enabled);
		Assert.True(tips.tips.GetChild(3).gameObject.activeSelf && !tips.tips.GetChild(0).gameObject.activeSelf);
		Transform pointer = tips.tips.GetChild(3).Find("Pointer");
		Assert.NotEqual(Vector3.up, pointer.up);
		Setup.Run(3.5f);
		Assert.False(tips.gameObject.activeSelf);

		Setup.Run(27);
		Assert.True(tips.gameObject.activeSelf);
		Assert.True(tips.tips.GetComponent<Image>().enabled);
		Assert.True(tips.tips.GetChild(0).gameObject.activeSelf && !tips.tips.GetChild(3).gameObject.activeSelf);
		Setup.Run(3.1f);
		Assert.False(tips.gameObject.activeSelf);
	}

	[Fact]
	public void SoundComesFromItsPrefabKeepsAcrossScenesAndTheMenuToggleSavesMute() {
		// Mute 1 in the save mutes both sources at start; one and the same SoundCtrl lasts through
		// a round and the return, and the menu toggle clears Mute.
		StartWith(dir => PlayerPrefs.SetInt("Mute", 1));
		var sound = SoundCtrl.instance;
		Assert.True(sound.bgm.mute && sound.effectAudioSource.mute);
		Setup.Play("StageEmpty", "StageEmpty");
		Assert.Same(sound, SoundCtrl.instance);
		Assert.Single(Object.FindObjectsOfType(typeof(SoundCtrl)));
		Setup.BackFromFreeRound();
		Assert.Same(sound, SoundCtrl.instance);

		MenuMain.inst.OnClickSound();
		Assert.Equal(0, PlayerPrefs.GetInt("Mute"));
		Assert.False(sound.bgm.mute || sound.effectAudioSource.mute);
	}

	[Fact]
	public void StartResetsRetunedLevelsOnceAndReadsStatForAchievements() {
		StartWith(dir => {
			// LevelPass is 70 characters with flags at indexes 1, 4 and 69; start-up clears level
			// 4's flag and record once, keeps level 1's, and sets LevelVersion 1.
			PlayerPrefs.SetString("LevelPass", "01001".PadRight(69, '0') + "1");
			PlayerPrefs.SetInt("LevelRecord_1", 70);
			PlayerPrefs.SetInt("LevelRecord_4", 80);
			// Total counts of 60 plays and 55 fails and 12 fails on L2 unlock OldPlayer, Fail and
			// SameFail.
			File.WriteAllText(dir + "/Stat.xd", "<Root><Total playCount=\"60\" failCount=\"55\"/><L2 failCount=\"12\"/></Root>");
		});
		string pass = PlayerPrefs.GetString("LevelPass", "");
		Assert.Equal('1', pass[1]);
		Assert.Equal('0', pass[4]);
		Assert.Equal(70, PlayerPrefs.GetInt("LevelRecord_1"));
		Assert.Equal(0, PlayerPrefs.GetInt("LevelRecord_4"));
		Assert.Equal(1, PlayerPrefs.GetInt("LevelVersion"));
		Assert.True(Achivement.IsUnlock("OldPlayer"));
		Assert.True(Achivement.IsUnlock("Fail") && Achivement.IsUnlock("SameFail"));
		Assert.Equal("1/8", TextOf(MenuMain.inst.levelSelectButton.transform.GetChild(0)));

		// With LevelVersion already 1, a reload leaves the 2 at index 4 in place, so the reset
		// runs only once.
		PlayerPrefs.SetString("LevelPass", "01002".PadRight(70, '0'));
		SceneManager.LoadScene("Menu");
		StandIn.Step(Setup.Frame);
		Assert.Equal('2', PlayerPrefs.GetString("LevelPass", "")[4]);

		// SameFail unlocks from the L2 fail count alone, with no Total element and with an XML
		// declaration before Root.
		StartWith(dir => File.WriteAllText(dir + "/Stat.xd", "<?xml version=\"1.0\" encoding=\"utf-8\"?><Root><L2 failCount=\"12\"/></Root>"));
		Assert.True(Achivement.IsUnlock("SameFail"));
	}
}
