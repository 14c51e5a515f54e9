/*
 * Checks two shared pieces on their own: AnimPlayer's clip playback over fixed time steps, and
 * that each instantiated Quad gets its own material.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SharedTests
{
	[Fact]
	public void ReplayingTheRunningClipGoesOnAndAHeldClipStopsOnItsLastFrame() {
		Setup.Fresh();
		Sprite[] run = Enumerable.Range(0, 4).Select(i => Resources.Load<Sprite>("Man/run" + i)).ToArray();
		Sprite[] die = Enumerable.Range(0, 2).Select(i => Resources.Load<Sprite>("Man/die" + i)).ToArray();
		var sr = new GameObject("Man").AddComponent<SpriteRenderer>();
		var anim = new AnimPlayer();
		anim.Add("run", run, 1f);
		anim.Add("die", die, 0.5f, TransparentRamp.None);

		anim.Play("run");
		StandIn.Step(0.25f);
		anim.OnUpdate(sr);
		// Replaying the running clip keeps its time, so 0.5 s in it shows run[2] rather than
		// starting over.
		anim.Play("run");
		StandIn.Step(0.25f);
		anim.OnUpdate(sr);
		Assert.Same(run[2], sr.sprite);

		anim.Play("die", 1, true, 0f);
		// Four quarter-second steps run past the die clip's end, and it holds its last frame.
		for (int i = 0; i < 4; i++) {
			StandIn.Step(0.25f);
			anim.OnUpdate(sr);
		}
		Assert.Same(die[1], sr.sprite);
	}

	[Fact]
	public void EveryCopyOfAQuadHasItsOwnMaterial() {
		Setup.Fresh();
		var tile = new GameObject("Tile").AddComponent<Quad>();
		tile.width = 50;
		tile.material.color = Color.yellow;

		Quad a = Object.Instantiate(tile);
		Quad b = Object.Instantiate(tile);
		// Changing one copy's colour leaves the other copy and the source yellow, while width is
		// copied as set.
		a.material.color = Color.green;
		Assert.Equal(Color.yellow, b.material.color);
		Assert.Equal(Color.yellow, tile.material.color);
		Assert.Equal(50, a.width);
	}
}
