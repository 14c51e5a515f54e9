using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// DodgeBall, BirdShooter and FingerGuess played on the left through GameMain; the stand-in's
/// physics finds the contacts.
/// </summary>
public class BallStageTests
{
	/// Puts a on b and runs one fixed step, in which they meet.
	static void Hit(Component a, Component b) {
		a.transform.position = b.transform.position;
		StandIn.Step(Time.fixedDeltaTime);
	}

	[Fact]
	public void DodgeBallBatIsDraggedBallsBounceAndATouchLoses() {
		Setup.Menu();
		PlayerPrefs.SetInt("Respawn", 1);
		Setup.Play("StageDodgeBall", "StageEmpty");
		var bat = Setup.All<DodgeBallBat>()[0];
		// Dragging 40 pixels right and 30 up from the bat's screen point must carry the bat to
		// positive x and y.
		Setup.Drag(Setup.ScreenOf(bat), new Vector2(40, 30));
		Assert.True(bat.transform.position.x > 0 && bat.transform.position.y > 0);

		// Out of the balls' way while they gather.
		var box = bat.GetComponent<BoxCollider2D>();
		box.enabled = false;
		Setup.Run(12);
		var balls = Setup.All<DodgeBall>();
		Assert.Equal(8, balls.Length);
		Assert.All(balls, b => Assert.True(Mathf.Abs(b.transform.position.x) < 180 && Mathf.Abs(b.transform.position.y) < 200));
		Vector3 p = balls[0].transform.position;
		Setup.Run(0.1f);
		Assert.NotEqual(p, balls[0].transform.position);

		box.enabled = true;
		Hit(balls[0], bat);
		var timer = Setup.All<StageDodgeBall>()[0].GetTimer();
		// The timer's total is read right after the contact and must not change a second later, so
		// a hit stops the clock.
		float lostAt = timer.totalTime;
		Setup.Run(1);
		Assert.Equal(lostAt, timer.totalTime);
		var main = Setup.Revive();
		StandIn.Step(Setup.Frame);
		// The predicate uses Object's conversion to bool, which is false once destroyed, so every
		// ball from before the revive must be gone.
		Assert.DoesNotContain(balls, b => b);
		Assert.Equal(Vector3.zero, bat.transform.position);
		Setup.Run(1.5f);
		Hit(Setup.All<DodgeBall>()[0], bat);
		Assert.Equal(main.loseColor, main.leftCamera.backgroundColor);
	}

	[Fact]
	public void BirdShooterTurretIsAimedBirdsAreShotAndOneGettingThroughLoses() {
		Setup.Menu();
		PlayerPrefs.SetInt("Respawn", 1);
		Setup.Play("StageBirdShooter", "StageEmpty");
		var stage = Setup.All<StageBirdShooter>()[0];
		Setup.Drag(new Vector2(400, 500), new Vector2(-100, 0));
		Assert.True(stage.shooter.transform.up.x < -0.1f);

		Setup.Run(6);
		var bullet = stage.bulletsNode.GetChild(stage.bulletsNode.childCount - 1);
		Vector3 p = bullet.position;
		StandIn.Step(Setup.Frame);
		Assert.True(bullet.position.x < p.x && bullet.position.y > p.y);
		var birds = Setup.All<Bird>();
		Assert.All(birds, b => Assert.Equal("Bird", b.name));
		p = birds[0].transform.position;
		StandIn.Step(Setup.Frame);
		Assert.True(birds[0].transform.position.x < p.x);

		Hit(bullet, birds[0]);
		StandIn.Step(Setup.Frame);
		// Both are destroyed by the next frame, as Object's bool conversion shows.
		Assert.False(birds[0]);
		Assert.False(bullet);

		// A bird moved just right of stage.left stands for one getting through, so the next frame
		// loses. The birds present then must be gone after Revive.
		birds[1].transform.position = new Vector3(stage.left + 0.1f, 0, 0);
		StandIn.Step(Setup.Frame);
		birds = Setup.All<Bird>();
		Setup.Revive();
		StandIn.Step(Setup.Frame);
		Assert.DoesNotContain(birds, b => b);
		Setup.Run(5);
		Assert.NotEmpty(Setup.All<Bird>());
		Assert.NotEqual(0, stage.bulletsNode.childCount);
	}

	/// The opponent's hands (top row, left to right) or the player's shown ones.
	static FingerGuess[] Hands(bool opp) {
		// The comparison parses as (y > 0) == opp, so hands above the world origin are the
		// opponent's.
		return Setup.All<FingerGuess>().Where(f => f.transform.position.y > 0 == opp).OrderBy(f => f.transform.position.x).ToArray();
	}

	static int Shape(FingerGuess f) {
		// A sprite named "Finger/2" gives 2, the number after the prefix.
		return int.Parse(f.GetComponent<SpriteRenderer>().sprite.name.Substring("Finger/".Length));
	}

	/// Taps the button whose picture shows the hand that beats this one.
	static void Beat(FingerGuess opp, int add = 2) {
		// For an opponent shape of 1, add 2 gives (1 + 2) % 3 = 0 and "Button/11". Add 0 gives
		// "Button/12", which the test uses to play the losing hand.
		string icon = "Button/" + (11 + (Shape(opp) + add) % 3);
		Setup.Tap(Setup.All<InputCtrlButton>().First(b => b.transform.Find("image").GetComponent<Image>().sprite.name == icon).transform.position);
	}

	[Fact]
	public void FingerGuessHandsAreBeatenInTurnAndAWrongHandLoses() {
		Setup.Menu();
		PlayerPrefs.SetInt("Respawn", 1);
		Setup.Play("StageFingerGuess", "StageEmpty");
		var stage = Setup.All<StageFingerGuess>()[0];
		Setup.Run(1);
		for (int i = 0; i < 3; i++) {
			// Each beaten hand adds one shown player hand: one before the first tap, three before
			// the third.
			Assert.Equal(i + 1, Hands(false).Length);
			Beat(Hands(true)[i]);
		}
		// After the third hand is beaten, the player's hands go back to one, and timerText shows a
		// larger number a second later.
		float left = float.Parse(stage.timerText.text);
		Setup.Run(1);
		Assert.Single(Hands(false));
		Assert.True(float.Parse(stage.timerText.text) > left);

		Beat(Hands(true)[0], 0);
		Setup.Revive();
		Setup.Run(1);
		Beat(Hands(true)[0]);
		Assert.Equal(2, Hands(false).Length);
		// After the revive, a correct hand keeps the left camera's background off loseColor.
		Assert.NotEqual(GameMain.inst.loseColor, GameMain.inst.leftCamera.backgroundColor);
	}
}
