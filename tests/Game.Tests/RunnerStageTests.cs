/*
 * Drives the five runner stages through their controls, the speed and hazards that an upgrade or a
 * star brings, a loss through a contact, and what the revive resets. Hold, Tap and Meet supply the
 * inputs and the one step that lets a placed object meet the player. LoseThenRevive asserts the
 * loss and then the revive. Play puts the stage beside StageEmpty, and One takes the first object
 * of a kind.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The runner stages played on the left through GameMain; each loses through a contact the
/// stand-in's physics finds.
/// </summary>
public class RunnerStageTests
{
	/// <summary>
	/// Throws when no object of the kind exists, so a missing object fails the test at once.
	/// </summary>
	static T One<T>() { return Setup.All<T>()[0]; }

	/// The stage on the left beside an idle half, with one revive in stock.
	static T Play<T>(string stage) {
		Setup.Menu();
		PlayerPrefs.SetInt("Respawn", 1);
		Setup.Play(stage, "StageEmpty");
		return One<T>();
	}

	static void Hold(int button, float seconds) {
		// The button position comes from the left side's controls; the touch is ended and given
		// one more frame so the release registers before the next input.
		Vector2 p = GameMain.inst.inputCtrl.GetButton(Config.Left, button).transform.position;
		StandIn.Touch(p, TouchPhase.Began);
		Setup.Run(seconds);
		StandIn.Touch(p, TouchPhase.Ended);
		StandIn.Step(Setup.Frame);
	}

	/// <summary>
	/// A touch at a fixed screen point, used by stages that act on a tap rather than on a button.
	/// </summary>
	static void Tap() { Setup.Tap(new Vector2(480, 540)); }

	/// One fixed step, so that what was just put in contact meets.
	static void Meet() { StandIn.Step(Time.fixedDeltaTime); }

	/// The contact ended the side's play and the round offers the revive; the revive resumes it.
	static void LoseThenRevive(IStage stage) {
		// 1.5 seconds gives the loss time to bring up the lose window.
		Setup.Run(1.5f);
		Assert.True(stage.IsOver());
		Assert.True(GameMain.inst.loseWindow.activeSelf);
		GameMain.inst.OnClickRespawn();
		StandIn.Step(Setup.Frame);
		Assert.False(stage.IsOver());
		Assert.False(GameMain.inst.loseWindow.activeSelf);
	}

	[Fact]
	public void GravityManFlipsPastScrollingBlocks() {
		var man = Play<GravityMan>("StageGravityMan");
		var stage = One<StageGravityMan>();
		var body = man.GetComponent<Rigidbody2D>();
		// A tap flips gravity: the scale turns negative, the man moves up, and his sprite is
		// turned upside down with y scale -1.
		Tap();
		Assert.True(body.gravityScale < 0 && body.velocity.y > 0);
		Assert.Equal(-1, man.transform.localScale.y);

		var block = One<GravityBlock>();
		float speed = block.speed, x = block.transform.position.x;
		// An upgrade of 2 raises the block speed by 8, and the block then moves left.
		stage.GetTimer().onUpgrade(2);
		Assert.Equal(speed + 8, block.speed);
		Setup.Run(0.5f);
		Assert.True(block.transform.position.x < x);

		// One star and 4.1 seconds bring a GravityWeapon.
		stage.GetTimer().onStarAdd(1);
		Setup.Run(4.1f);
		Assert.NotEmpty(Setup.All<GravityWeapon>());

		// The man is on the ceiling: a spike block held over him there thrusts its spike down.
		block.speed = 0;
		block.transform.position = new Vector3(man.transform.position.x - 50, stage.top, 0);
		block.transform.localScale = new Vector3(1, -1, 1);
		// The spike gets up to 2 seconds, in 0.1 s steps, to reach him.
		for (float t = 0; !man.die; t += 0.1f) {
			Assert.True(t < 2, "the spike never reached the man");
			Setup.Run(0.1f);
		}
		LoseThenRevive(stage);
		Assert.False(man.die);
		// The revive restores normal gravity, shows the man, removes the weapons and moves every
		// block to the right edge, x above right - 5.
		Assert.True(body.gravityScale > 0 && man.GetComponent<Renderer>().enabled);
		Assert.Empty(Setup.All<GravityWeapon>());
		Assert.All(Setup.All<GravityBlock>(), b => Assert.True(b.transform.position.x > stage.right - 5));
	}

	[Fact]
	public void GravityManStandingStillOnTheFloorAtSpeed64IsReachedByAThrustOutSpike() {
		var man = Play<GravityMan>("StageGravityMan");
		One<StageGravityMan>().GetTimer().onUpgrade(2);
		// Away from the blocks while the stage speeds up from 48 through 56 to 64, as in level 5.
		var body = man.GetComponent<Rigidbody2D>();
		Vector3 floor = man.transform.position;
		float gravity = body.gravityScale;
		// With gravity off he stays put at x 3000 through the 70 seconds.
		body.gravityScale = 0;
		man.transform.position = new Vector3(3000, 0, 0);
		Setup.Run(70);
		Assert.Equal(64, One<GravityBlock>().speed);

		// Back on the floor with his gravity restored, he stands still and must be hit within 30
		// seconds.
		man.transform.position = floor;
		body.gravityScale = gravity;
		for (float t = 0; !man.die; t += 1) {
			Assert.True(t < 30, "no spike reached the man thrust out");
			Setup.Run(1);
		}
	}

	[Fact]
	public void JumpManJumpsSlamsAndMeetsKnivesAtTheSecondStar() {
		var man = Play<JumpMan>("StageJumpMan");
		var stage = One<StageJumpMan>();
		Transform holder = stage.transform.Find("T");
		float x = holder.position.x;
		Setup.Run(1);
		// step is the holder's leftward travel in one second; after the upgrade of 2, the next
		// second's travel is 8 to 10 more.
		float step = x - holder.position.x;
		stage.GetTimer().onUpgrade(2);
		x = holder.position.x;
		Setup.Run(1);
		Assert.InRange(x - holder.position.x - step, 8, 10);

		Tap();
		float y = man.transform.position.y;
		Setup.Run(0.1f);
		Assert.True(man.transform.position.y > y);
		// Two more taps in the air slam him down at 140 or faster.
		Tap();
		Tap();
		Assert.True(man.GetComponent<Rigidbody2D>().velocity.y <= -140);

		// With the holder gone, no obstacle is in play while the second star's knives are awaited,
		// for up to 8.1 seconds.
		Object.Destroy(holder.gameObject);
		stage.GetTimer().onStarAdd(2);
		for (float t = 0; Setup.All<JumpWeapon>().Length == 0; t += 0.1f) {
			Assert.True(t < 8.1f, "no knife at the second star");
			Setup.Run(0.1f);
		}
		var knife = One<JumpWeapon>();
		// Put 12 above the man, the knife kills him within one fixed step.
		knife.transform.position = man.transform.position + new Vector3(0, 12, 0);
		Meet();
		Assert.True(man.die);

		LoseThenRevive(stage);
		Assert.False(man.die);
		Assert.Empty(Setup.All<JumpWeapon>());
		// The revive removes the knives and rebuilds the holder, leaving exactly one child named
		// T.
		Assert.Single(stage.transform.Cast<Transform>(), t => t.name == "T");
	}

	[Fact]
	public void SpaceShipMovesFiresAndTakesItems() {
		var ship = Play<PlayerShip>("StageSpace");
		var stage = One<StageSpace>();
		float x = ship.transform.position.x;
		// Holding button 1 for half a second moves the ship right by 70 to 90.
		Hold(1, 0.5f);
		Assert.InRange(ship.transform.position.x - x, 70, 90);
		Setup.Run(2.5f);
		Assert.Contains(Setup.All<Bullet>(), b => b.isPlayer && b.GetComponent<Rigidbody2D>().velocity.y > 0);

		// Without buttons the left side is rebuilt for dragging; the expected x adds the world
		// distance between screen x 600 and 400, so the ship follows the drag to three decimals.
		stage.useButton = false;
		GameMain.inst.RebuildCtrl(Config.Left);
		Camera cam = GameMain.inst.leftCamera;
		x = ship.transform.position.x + cam.ScreenToWorldPoint(new Vector2(400, 500)).x - cam.ScreenToWorldPoint(new Vector2(600, 500)).x;
		StandIn.Touch(new Vector2(600, 500), TouchPhase.Began);
		StandIn.Step(Setup.Frame);
		StandIn.Touch(new Vector2(400, 500), TouchPhase.Moved);
		StandIn.Step(Setup.Frame);
		Assert.Equal(x, ship.transform.position.x, 3);

		// An upgrade of 10 and two stars bring enemies with more than 1 hp, all at speed 35.5,
		// within 10 seconds.
		stage.GetTimer().onUpgrade(10);
		stage.GetTimer().onStarAdd(2);
		for (float t = 0; !Setup.All<EnemyShip>().Any(e => e.hp > 1); t += 0.25f) {
			Assert.True(t < 10, "no enemy of the star sets");
			Setup.Run(0.25f);
		}
		Assert.All(Setup.All<EnemyShip>(), e => Assert.Equal(35.5f, e.speed));

		// Touching an enemy loses; after the revive the ship is looked up again.
		ship.transform.position = One<EnemyShip>().transform.position;
		Meet();
		LoseThenRevive(stage);
		ship = One<PlayerShip>();
		Setup.Run(0.3f);
		// An item appears within 0.3 s of the revive; touching it gives its type to the ship,
		// which fires again within 3 seconds.
		var item = One<SpaceItem>();
		item.transform.position = ship.transform.position;
		Meet();
		Assert.Equal(item.type, ship.curType);
		Setup.Run(3);
		Assert.Contains(Setup.All<Bullet>(), b => b.isPlayer);
	}

	[Fact]
	public void DodgeManRunsUnderFallingTrapRows() {
		var man = Play<DodgeMan>("StageDodgeMan");
		var stage = One<StageDodgeMan>();
		float x = man.transform.position.x;
		Hold(1, 0.5f);
		// Half a second right moves him 50 to 70; a second left ends left of the start with the
		// sprite flipped.
		Assert.InRange(man.transform.position.x - x, 50, 70);
		Hold(0, 1);
		Assert.True(man.transform.position.x < x && man.GetComponent<SpriteRenderer>().flipX);

		Setup.Run(6);
		float g = One<DodgeTrap>().GetComponent<Rigidbody2D>().gravityScale;
		// An upgrade of 4 adds 1 to every trap's gravity scale.
		stage.GetTimer().onUpgrade(4);
		Assert.All(Setup.All<DodgeTrap>(), t => Assert.Equal(g + 1, t.GetComponent<Rigidbody2D>().gravityScale));

		One<DodgeTrap>().transform.position = man.transform.position + new Vector3(0, 10, 0);
		Meet();
		Assert.True(man.die);
		LoseThenRevive(stage);
		Assert.False(man.die);
		// The revive resets the traps to 15, all at the top.
		Assert.Equal(15, Setup.All<DodgeTrap>().Length);
		Assert.All(Setup.All<DodgeTrap>(), t => Assert.Equal(stage.top, t.transform.position.y));
	}

	[Fact]
	public void GoDownManRidesRisingFloorsUntilTheSpikes() {
		var man = Play<GoDownMan>("StageGoDown");
		var stage = One<StageGoDown>();
		var floor = One<GoDownFloor>();
		Setup.Run(0.5f);
		float x = man.transform.position.x, y = floor.transform.position.y;
		// The man rests 3 above the floor's position, to one decimal.
		Assert.Equal(y + 3, man.transform.position.y, 1);
		Hold(1, 0.5f);
		Assert.InRange(man.transform.position.x - x, 45, 65);
		// During the half-second hold the floor rises between 0.4 and 0.6 of stage.speed.
		Assert.InRange(floor.transform.position.y - y, stage.speed * 0.4f, stage.speed * 0.6f);
		// Out of the way while the floors are searched.
		var box = man.GetComponent<BoxCollider2D>();
		box.enabled = false;

		stage.GetTimer().onUpgrade(10);
		// After the upgrade the floor moves at the stage's new speed.
		Assert.Equal(stage.speed, floor.speed);
		stage.GetTimer().onStarAdd(2);
		GoDownFloor crash;
		for (float t = 0; (crash = Setup.All<GoDownFloor>().FirstOrDefault(f => f.type == GoDownFloor.Type.Crash)) == null; t += 0.25f) {
			Assert.True(t < 90, "no crash floor at the second star");
			Setup.Run(0.25f);
		}
		box.enabled = true;
		// Placed 3 above the crash floor and at rest, he breaks it: 0.4 s later that floor's
		// collider is off.
		man.transform.position = crash.transform.position + new Vector3(0, 3, 0);
		man.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
		Setup.Run(0.4f);
		Assert.False(crash.GetComponent<BoxCollider2D>().enabled);

		// Through the broken floor onto one below or the bottom spikes, or up to the top ones.
		for (float t = 0; !man.die; t += 0.25f) {
			Assert.True(t < 30, "the man never met the spikes");
			Setup.Run(0.25f);
		}
		LoseThenRevive(stage);
		Assert.False(man.die);
		// The revive leaves the man's collider 20 high.
		Assert.Equal(20, man.GetComponent<BoxCollider2D>().size.y);
	}
}
