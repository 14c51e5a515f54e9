/*
 * Plays whole GameMain rounds, started from the menu or through Setup.Play, and checks the outcome
 * in the UI and in saved progress. The cases are a level won by tapping showing HitGrid cells and
 * the odd colour tile, the last level, a loss redeemed with a respawn, and the slow-down item. The
 * last case covers the stage sets the two challenge modes draw. Tests that go back to the menu
 * call OnClickBack and step one frame before reading MenuMain.inst.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameMainTests
{
	[Fact]
	public void LevelPlayedFromMenuToItsResult() {
		Setup.Menu();
		// LevelMode 0 with CurrentLevel 0 makes LoadGame start level 0, whose stages are
		// StageHitGrid on the left and StageFindColor on the right.
		PlayerPrefs.SetInt("LevelMode", 0);
		PlayerPrefs.SetInt("CurrentLevel", 0);
		MenuMain.inst.LoadGame();
		Setup.Run(0.1f);
		Setup.Tap(new Vector2(960, 540));

		// Each quarter second every showing HitGrid cell is tapped, and so is the odd tile when
		// there is one; the loop gives up after 65 simulated seconds without a star.
		for (float t = 0; GameMain.inst.starText.text != "1"; t += 0.25f) {
			Assert.True(t < 65, "no star after 65 s");
			foreach (HitGrid g in Object.FindObjectsOfType(typeof(HitGrid)))
				if (g.IsAppear()) Setup.Tap(Setup.ScreenOf(g));
			var odd = Setup.OddColorTile();
			if (odd != null) Setup.Tap(Setup.ScreenOf(odd, false));
			Setup.Run(0.25f);
		}
		Setup.Run(10);

		Assert.True(GameMain.inst.resultWindow.activeSelf);
		// LevelPass holds one character per level with level 0 first, as the level 7 test's
		// 00000001 also shows.
		Assert.Equal('1', PlayerPrefs.GetString("LevelPass", "")[0]);
		Assert.True(PlayerPrefs.GetInt("LevelRecord_0", 0) >= 60);
		int play, win, fail;
		// Stat keeps per-level play, win and fail counts under keys such as L0.
		Stat.GetOneRecord("L0", out play, out win, out fail);
		Assert.Equal(1, win);

		GameMain.inst.OnClickBack();
		StandIn.Step(Setup.Frame);
		Assert.True(MenuMain.inst);
		// The level button shows passed levels over eight, so a single win reads 1/8.
		Assert.Equal("1/8", MenuMain.inst.levelSelectButton.transform.GetChild(0).GetComponent<Text>().text);
	}

	[Fact]
	public void LastLevelIsWonAndSaved() {
		Setup.Menu();
		MenuMain.inst.OnClickLevel(7);
		Setup.Run(0.1f);
		// Counting both types gives 2 only when level 7 built exactly one StageActMan and one
		// StageHitGrid.
		Assert.Equal(2, Setup.All<MonoBehaviour>().Count(m => m is StageActMan || m is StageHitGrid));
		Setup.ReviveUntil(1);

		Assert.Equal("1", GameMain.inst.resultText.text.Split('\n')[0]);
		// Only the last of the eight flags is set, so the string is level 7's pass alone.
		Assert.Equal("00000001", PlayerPrefs.GetString("LevelPass", ""));
		Assert.True(PlayerPrefs.GetInt("LevelRecord_7", 0) >= 90);
		GameMain.inst.OnClickBack();
		StandIn.Step(Setup.Frame);
		Assert.Equal("1/8", MenuMain.inst.levelSelectButton.transform.GetChild(0).GetComponent<Text>().text);
	}

	[Fact]
	public void LossThenReviveSpendsARespawn() {
		Setup.Menu();
		// One respawn is stocked, and StageEmpty on the right leaves the untouched StageHitGrid as
		// the side that loses within 10 s.
		PlayerPrefs.SetInt("Respawn", 1);
		Setup.Play("StageHitGrid", "StageEmpty");
		var main = GameMain.inst;
		Setup.Run(10);

		Assert.True(main.loseWindow.activeSelf);
		Assert.Equal(main.loseColor, main.leftCamera.backgroundColor);
		var stage = (IStage)Object.FindObjectsOfType(typeof(StageHitGrid))[0];
		Assert.True(stage.IsOver());

		// The respawn spends the item, closes the lose window, resets the stage and the camera
		// colour, and restarts the clock, as the changed timer text after 1.1 s shows.
		main.OnClickRespawn();
		Assert.Equal(0, PlayerPrefs.GetInt("Respawn"));
		Assert.False(main.loseWindow.activeSelf);
		Assert.False(stage.IsOver());
		Assert.Equal(main.backgroundColors[0], main.leftCamera.backgroundColor);
		string before = main.timerText.text;
		Setup.Run(1.1f);
		Assert.NotEqual(before, main.timerText.text);

		// Another 10 s ends the round in the result window rather than a second loss.
		Setup.Run(10);
		Assert.True(main.resultWindow.activeSelf);
		Assert.False(main.loseWindow.activeSelf);
	}

	[Fact]
	public void SlowDownIsSpentOnceAndCancelledByALoss() {
		Setup.Menu();
		PlayerPrefs.SetInt("SlowDown", 2);
		Setup.Play("StageHitGrid", "StageEmpty");
		var main = GameMain.inst;

		// Two clicks spend only one of the two stocked items and halve the time scale.
		main.OnClickSlowDown();
		main.OnClickSlowDown();
		Assert.Equal(0.5f, Time.timeScale);
		Assert.Equal(1, PlayerPrefs.GetInt("SlowDown"));

		while (main.leftCamera.backgroundColor != main.loseColor) StandIn.Step(Setup.Frame);
		// Once the left camera shows the lose colour, the time scale is back at 1 and no result
		// window is open.
		Assert.Equal(1f, Time.timeScale);
		Assert.False(main.resultWindow.activeSelf);
	}

	[Fact]
	public void ChallengesDrawBothStagesAndHardModeWaitsForThePurchase() {
		Setup.Menu();
		MenuMain.inst.OnClickChallenge();
		Setup.Run(0.1f);
		// Both drawn stages must come from the challenge list; after the Pro purchase, hard mode
		// must draw only from the hard list.
		var challenge = new[] { "StageHitGrid", "StageFindColor", "StageDodgeBall", "StageJumpMan", "StageGravityMan", "StagePingPong" };
		var stages = Object.FindObjectsOfType(typeof(MonoBehaviour)).OfType<IStage>().ToList();
		Assert.Equal(2, stages.Count);
		Assert.All(stages, s => Assert.Contains(s.GetType().Name, challenge));

		GameMain.inst.OnClickBack();
		StandIn.Step(Setup.Frame);
		// Before the purchase the hard button is not interactable and clicking it keeps the menu;
		// SetPurchaseVerPro and then SetHardModeState let it start a round.
		Assert.False(MenuMain.inst.hardModeButton.interactable);
		MenuMain.inst.OnClickHardChallenge();
		StandIn.Step(Setup.Frame);
		Assert.True(MenuMain.inst);

		ShopMenu.SetPurchaseVerPro();
		MenuMain.inst.SetHardModeState();
		MenuMain.inst.OnClickHardChallenge();
		Setup.Run(0.1f);
		var hard = new[] { "StageSpace", "StageGoDown", "StageMemory", "StageActMan" };
		Assert.All(Object.FindObjectsOfType(typeof(MonoBehaviour)).OfType<IStage>(), s => Assert.Contains(s.GetType().Name, hard));
	}
}
