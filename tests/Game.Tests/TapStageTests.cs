/*
 * Plays FindColor, HitGrid, Memory and Number on the left beside StageEmpty, checking scoring, the
 * change a star brings, losing and the revive. Star awards a star at once instead of waiting out
 * the timer. The helpers read the stage's own answer (odd tile, required number, question), so
 * each tap is right or wrong on purpose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class TapStageTests
{
	/// Awards the next star as the timer would when it runs out.
	static void Star(IStage stage) {
		stage.GetTimer().SetManualMode();
		stage.GetTimer().Upgrade();
	}

	[Fact]
	public void FindColorScoresTheOddTileOnceAndLosesOnMistakes() {
		Setup.Menu();
		PlayerPrefs.SetInt("Respawn", 1);
		Setup.Play("StageFindColor", "StageEmpty");
		var stage = Setup.All<StageFindColor>()[0];
		Assert.Equal(9, Setup.All<FindColorGrid>().Length);

		var odd = Setup.OddColorTile();
		Setup.Tap(Setup.ScreenOf(odd));
		// The second tap on the same tile adds nothing.
		Setup.Tap(Setup.ScreenOf(odd));
		Assert.Equal(1, stage.GetTimer().GetScore());

		Star(stage);
		Setup.Run(0.4f);
		// The star deals a new board: the old odd tile is destroyed, which Unity's object
		// comparison reads as false, and 16 tiles replace 9.
		Assert.False(odd);
		Assert.Equal(16, Setup.All<FindColorGrid>().Length);

		odd = Setup.OddColorTile();
		var other = Setup.All<FindColorGrid>().First(g => g != odd);
		Setup.Tap(Setup.ScreenOf(other));
		Assert.False(stage.IsOver());
		// One mistake is allowed; the second ends play and opens the lose window.
		Setup.Tap(Setup.ScreenOf(other));
		Assert.True(stage.IsOver());
		Assert.True(GameMain.inst.loseWindow.activeSelf);

		GameMain.inst.OnClickRespawn();
		Setup.Run(0.5f);
		Assert.False(stage.IsOver());
		Setup.Tap(Setup.ScreenOf(Setup.OddColorTile()));
		Assert.Equal(2, stage.GetTimer().GetScore());
	}

	static void TapAll(List<HitGrid> grids) {
		// Each tile gets its own finger id, so all touches begin in one frame and end in the next.
		for (int i = 0; i < grids.Count; i++) StandIn.Touch(Setup.ScreenOf(grids[i]), TouchPhase.Began, i);
		StandIn.Step(Setup.Frame);
		for (int i = 0; i < grids.Count; i++) StandIn.Touch(Setup.ScreenOf(grids[i]), TouchPhase.Ended, i);
		StandIn.Step(Setup.Frame);
	}

	static List<HitGrid> Up() {
		// A tile counts as up while its ps object is active.
		return Setup.All<HitGrid>().Where(g => g.ps.gameObject.activeSelf).ToList();
	}

	[Fact]
	public void HitGridTilesGoWhenTappedAndComeInBiggerBatchesAfterAStar() {
		Setup.Menu();
		Setup.Play("StageHitGrid", "StageEmpty");
		var stage = Setup.All<StageHitGrid>()[0];
		// Tapping every up tile each quarter second for 12 s keeps the stage going with at least
		// 12 scored.
		for (float t = 0; t < 12; t += 0.25f) {
			TapAll(Up());
			Setup.Run(0.25f);
		}
		Assert.False(stage.IsOver());
		Assert.True(stage.GetTimer().GetScore() >= 12);

		// After the star every up tile is cleared, then frames run until the next batch appears,
		// and that batch holds at least 2 tiles.
		Star(stage);
		while (Up().Count > 0) TapAll(Up());
		Setup.Run(0.3f);
		while (Up().Count == 0) StandIn.Step(Setup.Frame);
		Assert.True(Up().Count >= 2);

		// Ten seconds with no taps end the round on the result window.
		Setup.Run(10);
		Assert.True(stage.IsOver());
		Assert.True(GameMain.inst.resultWindow.activeSelf);
	}

	static void Solve(StageMemory stage) {
		var numbers = Setup.All<MemoryGrid>().Where(g => g.number >= 0).ToList();
		// The required number is read again before each tap, so the tiles are answered in the
		// stage's order.
		for (int i = 0; i < numbers.Count; i++) Setup.Tap(Setup.ScreenOf(numbers.First(g => g.number == stage.GetReqNumber())));
	}

	[Fact]
	public void MemoryIsAnsweredInOrderLostOnMistakesAndDealtAfreshOnRevive() {
		Setup.Menu();
		PlayerPrefs.SetInt("Respawn", 1);
		Setup.Play("StageMemory", "StageEmpty");
		var stage = Setup.All<StageMemory>()[0];
		// 15.1 seconds outlasts the first memory time; later deals are waited out with 0.4 s and
		// then 14.1 s.
		Setup.Run(15.1f);
		Assert.False(stage.inMemoryTime);
		Solve(stage);
		Assert.Equal(1, stage.GetTimer().GetScore());

		Star(stage);
		Setup.Run(0.4f);
		Assert.True(stage.inMemoryTime);
		Setup.Run(14.1f);
		var wrong = Setup.All<MemoryGrid>().First(g => g.number != stage.GetReqNumber());
		for (int i = 0; i < 3; i++) Setup.Tap(Setup.ScreenOf(wrong));
		Assert.True(stage.IsOver());

		GameMain.inst.OnClickRespawn();
		StandIn.Step(Setup.Frame);
		var grids = Setup.All<MemoryGrid>();
		// The revive deals afresh: numbers 0 to 4 and two blanks, -1, on tiles 60 wide.
		Assert.Equal(new[] { -1, -1, 0, 1, 2, 3, 4 }, grids.Select(g => g.number).OrderBy(n => n));
		Assert.Equal(60, grids[0].GetComponent<Quad>().width);
		Setup.Run(14.1f);
		Solve(stage);
		// A blank tapped after solving neither scores nor ends play.
		Setup.Tap(Setup.ScreenOf(grids.First(g => g.number < 0)));
		Assert.Equal(2, stage.GetTimer().GetScore());
		Assert.False(stage.IsOver());
	}

	[Fact]
	public void NumberScoresRightAnswersOnceAndMultipliesAfterAStar() {
		Setup.Menu();
		PlayerPrefs.SetInt("Respawn", 1);
		Setup.Play("StageNumber", "StageEmpty");
		var stage = Setup.All<StageNumber>()[0];
		char op;
		int answer = Setup.Question(stage, out op);

		// A wrong answer shows the wrong mark and scores nothing; a second E after a right answer
		// does not score again.
		Setup.Press(stage, (answer + 1) + "E");
		Assert.True(stage.wrong.activeSelf);
		Assert.Equal(0, stage.GetTimer().GetScore());
		Setup.Run(0.9f);
		Setup.Press(stage, answer + "EE");
		Assert.True(stage.right.activeSelf);
		Assert.Equal(1, stage.GetTimer().GetScore());
		// The right mark is gone after 0.35 s.
		Setup.Run(0.35f);
		Assert.False(stage.right.activeSelf);

		var ops = new List<char>();
		Star(stage);
		// After the star, questions are answered right until a multiplication has come up, up to
		// 30 of them, and every one scores.
		for (int i = 0; i < 30 && !ops.Contains('*'); i++) {
			Setup.Press(stage, Setup.Question(stage, out op) + "E");
			ops.Add(op);
			Setup.Run(0.35f);
		}
		Assert.Contains('*', ops);
		Assert.Equal(1 + ops.Count, stage.GetTimer().GetScore());

		// 27 seconds without answers end the round, and the revive resumes it.
		Setup.Run(27);
		Assert.True(stage.IsOver());
		GameMain.inst.OnClickRespawn();
		Setup.Run(1);
		Assert.False(stage.IsOver());
	}
}
