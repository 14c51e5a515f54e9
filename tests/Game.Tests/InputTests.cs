/*
 * Stage prefabs are replaced with ProbeStage, which asks for one InputCtrlType and logs each
 * callback InputCtrl sends it. Rounds played with these probes check where drags, taps and buttons
 * land for each layout and inner setting. Probes registers one prefab per input type under the
 * type's name, so Play can pass type names as stage names. The last test instead plays a real
 * level and answers its question on a keypad placed on the right.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// A stage that asks for one input type and records the callbacks InputCtrl routes to it.
/// </summary>
public class ProbeStage : MonoBehaviour, IStage
{
	public InputCtrlType type;
	public List<string> log = new List<string>();
	public bool left;
	GameTimer timer;

	public GameTimer GetTimer() { return timer; }
	public IStage Init(bool leftOrRight, Camera camera, Text topText, Text bottomText, int diffcult, GameTimer timer) { this.timer = timer; left = leftOrRight; return this; }
	public void StartGame() { }
	public void StopGame() { }
	public bool IsStart() { return true; }
	public bool IsOver() { return false; }
	public void Respawn() { }
	/// <summary>
	/// Callbacks log only a sign or label: move+ or move- by the sign of x, and tap when x is
	/// within 1 of zero, as for a tap in the middle of its own side.
	/// </summary>
	public InputCtrlMode GetInputCtrlMode() {
		return new InputCtrlMode {
			type = type,
			onTouchMove = (x, y) => log.Add(x > 0 ? "move+" : "move-"),
			onTouchMoveRL = x => log.Add(x > 0 ? "moveRL+" : "moveRL-"),
			onTap = (x, y) => log.Add(Mathf.Abs(x) < 1 ? "tap" : "tap off centre"),
			onButton0Down = () => log.Add("b0"),
			onButton1Down = () => log.Add("b1"),
			onButton2Down = () => log.Add("b2"),
		};
	}
}

public class InputTests
{
	static void Probes() {
		Setup.Menu();
		foreach (InputCtrlType t in new[] { InputCtrlType.TouchMove, InputCtrlType.Tap, InputCtrlType.TwoButton, InputCtrlType.ThreeButton })
			Scenes.Prefab("Stage/" + t, go => go.AddComponent<ProbeStage>().type = t);
	}

	/// The left and the right stage.
	static ProbeStage[] Play(InputCtrlType left, InputCtrlType right, string layout, bool leftInner, bool rightInner) {
		Setup.Play(left.ToString(), right.ToString(), layout, leftInner, rightInner);
		// OrderBy on !left sorts false after true, so the left probe is index 0.
		return Object.FindObjectsOfType(typeof(ProbeStage)).Cast<ProbeStage>().OrderBy(p => !p.left).ToArray();
	}

	/// <summary>
	/// With Normal the drag at x 400 reaches the left probe and the tap at 1440 the right; Reverse
	/// swaps halves, and a true leftInner turns the same +50 drag into move-.
	/// </summary>
	[Theory]
	[InlineData("Normal", false, 400, 1440, "move+")]
	[InlineData("Normal", true, 400, 1440, "move-")]
	[InlineData("Reverse", false, 1400, 480, "move+")]
	[InlineData("Reverse", true, 1400, 480, "move-")]
	[InlineData("Disorder", true, 1400, 480, "move-")]
	public void DragsAndTapsReachTheirStage(string layout, bool leftInner, float dragX, float tapX, string move) {
		Probes();
		var s = Play(InputCtrlType.TouchMove, InputCtrlType.Tap, layout, leftInner, false);
		Setup.Drag(new Vector2(dragX, 500), new Vector2(50, 0));
		Setup.Tap(new Vector2(tapX, 500));
		// Distinct allows a drag to log several moves, while the tap side must log exactly one
		// tap.
		Assert.Equal(new[] { move }, s[0].log.Distinct());
		Assert.Equal(new[] { "tap" }, s[1].log);
	}

	[Theory]
	[InlineData(InputCtrlType.TwoButton, InputCtrlType.TwoButton)]
	[InlineData(InputCtrlType.ThreeButton, InputCtrlType.ThreeButton)]
	[InlineData(InputCtrlType.ThreeButton, InputCtrlType.TwoButton)]
	public void EveryButtonIsPlacedAndReachesItsStage(InputCtrlType left, InputCtrlType right) {
		Probes();
		foreach (bool leftInner in new[] { false, true })
			foreach (bool rightInner in new[] { false, true })
				for (int i = 0; i < 16; i++) {
					// Each pair of inner flags is played 16 times with the Disorder layout.
					var s = Play(left, right, "Disorder", leftInner, rightInner);
					var buttons = Object.FindObjectsOfType(typeof(InputCtrlButton)).Cast<InputCtrlButton>().ToList();
					// Every button must hang under one of GameMain's two button anchors, and
					// tapping each must reach its own stage: sorted logs read b0 b1 or b0 b1 b2,
					// so no button is lost or crosses sides.
					Assert.All(buttons, b => Assert.True(b.transform.parent == GameMain.inst.leftButtonPos || b.transform.parent == GameMain.inst.rightButtonPos));
					foreach (InputCtrlButton b in buttons) Setup.Tap(b.transform.position);
					Assert.Equal(left == InputCtrlType.TwoButton ? "b0 b1" : "b0 b1 b2", string.Join(" ", s[0].log.OrderBy(x => x)));
					Assert.Equal(right == InputCtrlType.TwoButton ? "b0 b1" : "b0 b1 b2", string.Join(" ", s[1].log.OrderBy(x => x)));
				}
	}

	[Fact]
	public void ReverseLevelKeypadOnTheRightAnswersItsQuestion() {
		Setup.Menu();
		MenuMain.inst.OnClickLevel(3);
		Setup.Run(0.1f);
		var stage = Setup.All<StageNumber>()[0];
		char op;
		// The string from Question with E appended is pressed on the level 3 keypad; the right
		// mark and a score of 1 show the answer was accepted.
		Setup.Press(stage, Setup.Question(stage, out op) + "E", false);
		Assert.True(stage.right.activeSelf);
		Assert.Equal(1, stage.GetTimer().GetScore());
	}
}
