/*
 * Drives GameTimer directly in 0.125 s frames through Tick, checking its star schedule, speed-up
 * callbacks, Stop and Resume, count scoring and manual mode. Tick rounds seconds × 8 to a frame
 * count and calls OnUpdate once per frame, so 15.1 s becomes 121 frames, or 15.125 s.
 */
using System.Collections.Generic;
using Xunit;

public class GameTimerTests
{
	[Fact]
	public void StarsComeAtDurationThenEveryDurationOverOnePointFive() {
		Setup.Fresh();
		var timer = new GameTimer(30);
		var steps = new List<int>();
		var stars = new List<int>();
		var banners = new List<int>();
		timer.onUpgrade = d => steps.Add(d);
		timer.onStarAdd = s => stars.Add(s);
		timer.onStarAddInGameMain = n => banners.Add(n);

		// Totals are 15.125 s, then 30.125 s for the first star; with a 30 s duration later stars
		// need 30/1.5 = 20 s each, so 50.375 s and 70.625 s give stars 2 and 3.
		Tick(timer, 15.1f);
		Assert.Equal(new[] { 2 }, steps);
		Tick(timer, 15f);
		Assert.Equal(1, timer.GetStar());
		Assert.Equal(new[] { 1 }, stars);
		Tick(timer, 20.25f);
		Assert.Equal(2, timer.GetStar());
		Tick(timer, 20.25f);
		Assert.Equal(3, timer.GetStar());
		Assert.Equal(new[] { 1, 2, 3 }, banners);
		Assert.Equal(new[] { 2, 2, 2 }, steps);
		// At 90.875 s no fourth star comes, onUpgrade fires with 1 instead, and the time score is
		// the whole seconds, 90.
		Tick(timer, 20.25f);
		Assert.Equal(3, timer.GetStar());
		Assert.Equal(new[] { 2, 2, 2, 1 }, steps);
		Assert.True(timer.IsWin());
		Assert.Equal(90, timer.GetScore());
	}

	[Fact]
	public void StopFreezesTimeAndCountModeScoresCount() {
		Setup.Fresh();
		var timer = new GameTimer(10);
		Tick(timer, 4f);
		// The 20.25 s of frames while stopped add nothing, so totalTimeInt stays 4 and the 10 s
		// goal is met only after 6.1 s more following Resume.
		timer.Stop();
		Tick(timer, 20.25f);
		Assert.Equal(4, timer.totalTimeInt);
		Assert.False(timer.IsWin());
		timer.Resume();
		Tick(timer, 6.1f);
		Assert.True(timer.IsWin());

		// With timeAsScore off, GetScore counts AddScore calls instead of seconds.
		timer.timeAsScore = false;
		timer.AddScore();
		timer.AddScore();
		Assert.Equal(2, timer.GetScore());
	}

	[Fact]
	public void ManualModeAwardsStarsOnlyOnUpgrade() {
		Setup.Fresh();
		var timer = new GameTimer(10);
		var stars = new List<int>();
		timer.onStarAdd = s => stars.Add(s);
		// An Upgrade before SetManualMode gives no star, and in manual mode 30 s of time gives
		// none either; only the two later Upgrades add stars 1 and 2.
		timer.Upgrade();
		Assert.Equal(0, timer.GetStar());
		timer.SetManualMode();
		Tick(timer, 30f);
		Assert.Equal(0, timer.GetStar());
		timer.Upgrade();
		timer.Upgrade();
		Assert.Equal(2, timer.GetStar());
		Assert.Equal(new[] { 1, 2 }, stars);
	}

	static void Tick(GameTimer timer, float seconds) {
		for (int i = 0; i < (int)System.Math.Round(seconds * 8); i++) {
			UnityEngine.StandIn.Step(0.125f);
			timer.OnUpdate();
		}
	}
}
