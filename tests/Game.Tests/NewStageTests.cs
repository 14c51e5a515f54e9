/*
 * Plays three stages through GameMain on the left half and checks their scoring, losing and star
 * changes by driving input, time and collisions directly. Play sets up each round. Odd finds the
 * FindDiff answer anew on every call, because the board is dealt again after a correct tap. Hit
 * delivers a collision message without the physics. Revives come from the one Respawn that Play
 * puts in stock, used through Setup.Revive once a side has lost.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// StageFindDiff, StageActMan and StagePingPong played on the left against StageEmpty, with a
/// revive in stock.
/// </summary>
public class NewStageTests
{
	/// <summary>
	/// Respawn is set before the round starts so that the round sees the one revive in stock.
	/// </summary>
	static GameMain Play(string stage) {
		Setup.Menu();
		PlayerPrefs.SetInt("Respawn", 1);
		Setup.Play(stage, "StageEmpty");
		return GameMain.inst;
	}

	/// <summary>
	/// Calls the collision handler by message, so a contact registers without the two bodies
	/// touching in the physics.
	/// </summary>
	static void Hit(GameObject go, GameObject other) {
		go.SendMessage("OnCollisionEnter2D", new Collision2D { gameObject = other });
	}

	/// <summary>
	/// The answer is the tile whose Shape sprite no other tile shares, so its count, which includes
	/// itself, is 1; Single throws if the board has no such tile or several.
	/// </summary>
	static FindDiffGrid Odd() {
		var grids = Setup.All<FindDiffGrid>();
		return grids.Single(g => grids.Count(o => o.transform.Find("Shape").GetComponent<SpriteRenderer>().sprite == g.transform.Find("Shape").GetComponent<SpriteRenderer>().sprite) == 1);
	}

	[Fact]
	public void FindDiffScoresTheOddTileAndAllowsFewerMistakesWithStars() {
		var main = Play("StageFindDiff");
		var timer = Setup.All<StageFindDiff>()[0].GetTimer();
		Assert.Equal(16, Setup.All<FindDiffGrid>().Length);
		// A second tap on the same answer before the board is dealt again adds nothing, so the
		// score stays 1.
		Setup.Tap(Setup.ScreenOf(Odd()));
		Setup.Tap(Setup.ScreenOf(Odd()));
		Assert.Equal(1, timer.GetScore());

		// Half a second lets the next board come in before Odd is asked again.
		Setup.Run(0.5f);
		var wrong = Setup.All<FindDiffGrid>().First(g => g != Odd());
		// The score carries through three wrong taps and the revive, and the next answer makes it
		// 2.
		for (int i = 0; i < 3; i++) Setup.Tap(Setup.ScreenOf(wrong));
		Setup.Revive();
		Setup.Tap(Setup.ScreenOf(Odd()));
		Assert.Equal(2, timer.GetScore());

		// Each pass runs five seconds in quarter-second steps and then answers, until the timer
		// has given its first star.
		while (timer.GetStar() < 1) {
			for (int i = 0; i < 20; i++) StandIn.Step(0.25f);
			Setup.Tap(Setup.ScreenOf(Odd()));
			Setup.Run(0.5f);
		}
		Setup.Tap(Setup.ScreenOf(Odd()));
		Setup.Run(0.5f);
		// After the star the board grows from 16 tiles to 25.
		Assert.Equal(25, Setup.All<FindDiffGrid>().Length);
		// The top-left text then reads 0/2, the lower mistake allowance the test's name refers to.
		Assert.Contains("0/2", main.leftTopText.text);
	}

	[Fact]
	public void ActManLanesTakeTurnsTheMenMoveAndABladeLoses() {
		var main = Play("StageActMan");
		var men = Setup.All<ActMan>();
		// Button 0 on the left makes every man crouch below half height; button 1, a second later,
		// has them back at full height and above 10 in local y.
		Setup.Tap(main.inputCtrl.GetButton(true, 0).transform.position);
		Assert.All(men, m => Assert.True(m.transform.localScale.y < 0.5f));
		Setup.Run(1);
		Setup.Tap(main.inputCtrl.GetButton(true, 1).transform.position);
		Assert.All(men, m => Assert.True(m.transform.localScale.y == 1 && m.transform.localPosition.y > 10));

		// Out of the blades' way while both lanes get theirs.
		foreach (var m in men) m.GetComponent<BoxCollider2D>().enabled = false;
		// bladed records whether each cage ever held a Knife child during the 11 seconds, so the
		// check holds even if a cage's blade is gone again by the end.
		var cages = Setup.All<ActCage>();
		var bladed = new bool[cages.Length];
		for (float t = 0; t < 11; t += 0.25f) {
			Setup.Run(0.25f);
			for (int i = 0; i < cages.Length; i++) bladed[i] |= cages[i].transform.Find("Knife") != null;
		}
		Assert.All(bladed, Assert.True);

		foreach (var m in men) m.GetComponent<BoxCollider2D>().enabled = true;
		var knife = cages.Select(c => c.transform.Find("Knife")).First(k => k != null);
		// The blade is put 5 above the first man, and one fixed step lets the contact register.
		knife.position = men[0].transform.position + new Vector3(0, 5, 0);
		StandIn.Step(Time.fixedDeltaTime);
		Assert.True(men[0].die);
		Setup.Revive();
		Setup.Run(0.1f);
		// The revive clears every blade and brings the man back.
		Assert.All(cages, c => Assert.Null(c.transform.Find("Knife")));
		Assert.False(men[0].die);

		var stage = Setup.All<StageActMan>()[0];
		// Colliders go off again so that no blade ends the run before the timer's first star,
		// after which starCount shows 1.
		foreach (var m in men) m.GetComponent<BoxCollider2D>().enabled = false;
		while (stage.GetTimer().GetStar() < 1) StandIn.Step(0.25f);
		Assert.Equal(1, stage.starCount);
	}

	[Fact]
	public void ActManDodgeOutlastsASlowFallingBladeAndALateOneLoses() {
		var main = Play("StageActMan");
		// Through reflection, each cage's private genPos list keeps only 0, so every blade is
		// generated at that one position.
		foreach (var cage in Setup.All<ActCage>())
			((List<int>)typeof(ActCage).GetField("genPos", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(cage)).RemoveAll(p => p != 0);
		// fallingTo steps one frame at a time until a knife exists and its local y is at or below
		// the given height, then returns it; it keeps looping for as long as neither happens.
		Func<float, Transform> fallingTo = y => {
			Transform knife = null;
			while (knife == null || knife.localPosition.y > y) {
				StandIn.Step(Setup.Frame);
				knife = Setup.All<ActKnife>().Select(k => k.transform).FirstOrDefault();
			}
			return knife;
		};
		var men = Setup.All<ActMan>();
		Vector2 dodge = main.inputCtrl.GetButton(true, 2).transform.position;

		// A dodge started while the blade is still at 19 outlasts it: after 1.5 s no knife is left
		// and no man has died.
		fallingTo(19);
		Setup.Tap(dodge);
		Setup.Run(1.5f);
		Assert.Empty(Setup.All<ActKnife>());
		Assert.DoesNotContain(men, m => m.die);

		// Started with the blade already down at 14.5, the dodge is too late and a man is dead
		// straight after the tap.
		fallingTo(14.5f);
		Setup.Tap(dodge);
		Assert.Contains(men, m => m.die);
	}

	[Fact]
	public void PingPongBatsReturnTheBallAndTheGoalLoses() {
		var main = Play("StagePingPong1");
		var bat = GameObject.Find("Bat");
		var ball = Setup.All<Ball>().Single().GetComponent<Rigidbody2D>();
		// The ball is served downward at speed 60, checked to one decimal.
		Assert.True(ball.velocity.y < 0);
		Assert.Equal(60, ball.velocity.magnitude, 1);

		// A drag from screen x 400 to 500 moves the bat right of centre, to x above 0.
		StandIn.Touch(new Vector2(400, 500), TouchPhase.Began);
		StandIn.Step(Setup.Frame);
		StandIn.Touch(new Vector2(500, 500), TouchPhase.Moved);
		StandIn.Step(Setup.Frame);
		StandIn.Touch(new Vector2(500, 500), TouchPhase.Ended);
		StandIn.Step(Setup.Frame);
		Assert.True(bat.transform.position.x > 0);

		// bounce sends the contact message, mirrors the vertical velocity by hand, sends the end
		// of contact and runs one fixed step, so the game reacts to the hit without the physics
		// resolving it.
		System.Action<GameObject> bounce = other => {
			Hit(ball.gameObject, other);
			ball.velocity = new Vector2(ball.velocity.x, -ball.velocity.y);
			ball.SendMessage("OnCollisionExit2D", new Collision2D { gameObject = other });
			StandIn.Step(Time.fixedDeltaTime);
		};
		bounce(bat);
		// A return from Bat takes the serve from 60 to 120.
		Assert.Equal(120, ball.velocity.magnitude, 1);
		// UncleBat sends the ball back down.
		bounce(GameObject.Find("UncleBat"));
		Assert.True(ball.velocity.y < 0);

		var stage = Setup.All<StagePingPong>()[0];
		// Putting the ball at the table's bottom loses the side; after the revive the ball is
		// looked up again.
		ball.transform.position = new Vector3(0, stage.bottom, 0);
		StandIn.Step(Time.fixedDeltaTime);
		Setup.Revive();
		Setup.Run(0.1f);
		ball = Setup.All<Ball>().Single().GetComponent<Rigidbody2D>();

		// The player keeps the bat under the ball.
		for (float t = 0; stage.GetTimer().GetStar() < 1; t += Setup.Frame) {
			Assert.True(t < 90, "the ball got past the bat");
			// The bat is clamped 31 inside each table edge, and the loop fails if 90 seconds pass
			// without a star.
			bat.transform.position = new Vector3(Mathf.Clamp(ball.transform.position.x, stage.left + 31, stage.right - 31), bat.transform.position.y, 0);
			StandIn.Step(Setup.Frame);
		}
		// With the star the speed is 152 + 80 = 232.
		Assert.Equal(152 + 80, ball.velocity.magnitude, 1);
		// Off the bats, so that no contact goes on under the bounces sent below.
		ball.transform.position = Vector3.zero;
		StandIn.Step(Time.fixedDeltaTime);

		// A star-mode return from Bat is either a faster shot or, once the ball falls below 60% of
		// the table, a zigzag at 0.8 of base speed that starts sideways.
		for (int i = 0; i < 20 && ball.velocity.magnitude > 200; i++) {
			// Each pass sends a fresh downward 100 into the bat; the loop stops at the first
			// return of 200 or less, the zigzag rather than a fast shot, or after 20 tries.
			ball.velocity = new Vector2(0, -100);
			bounce(bat);
		}
		ball.transform.position = Vector3.zero;
		// One fixed step from the origin with velocity (10, -150) shows the zigzag setting its own
		// speed: magnitude 152 × 0.8 = 121.6, more sideways than vertical.
		ball.velocity = new Vector2(10, -150);
		StandIn.Step(Time.fixedDeltaTime);
		Assert.Equal(152 * 0.8f, ball.velocity.magnitude, 1);
		Assert.True(Mathf.Abs(ball.velocity.x) > Mathf.Abs(ball.velocity.y));
	}
}
