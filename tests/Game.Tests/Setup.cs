using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Shared test setup: the engine stand-in is one global state, so every test starts from a reset
/// with a save folder of its own and no free-mode records cached from another. Scenes and prefabs
/// come from the start's builders.
/// </summary>
static class Setup
{
	public const float Frame = 1 / 60f;

	public static string Fresh() {
		StandIn.Reset();
		string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Application.persistentDataPath = dir;
		typeof(FreeLevelRecord).GetField("doc", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		Stat.Load();
		return dir;
	}

	/// Steps frames of 1/60 s until the given time has passed.
	public static void Run(float seconds) {
		for (float t = 0; t < seconds; t += Frame) StandIn.Step(Frame);
	}

	/// Starts the program as the start does: scenes and prefabs registered, "Menu" loaded.
	public static void Menu() { Scene("Menu"); }

	/// Plays two stages from the menu through the free-mode hand-off file that GameMain reads.
	public static void Play(string left, string right, string layout = "Normal", bool leftInner = false, bool rightInner = false) {
		File.WriteAllText(Path.Combine(Application.persistentDataPath, "TempLevel.xml"), string.Format(
			"<Root><FreeLevel left=\"{0}\" right=\"{1}\" layout=\"{2}\" leftInnerDisorder=\"{3}\" rightInnerDisorder=\"{4}\"/></Root>",
			left, right, layout, leftInner ? "true" : "false", rightInner ? "true" : "false"));
		PlayerPrefs.SetInt("LevelMode", 1);
		MenuMain.inst.LoadGame();
		Run(2 * Frame);
	}

	/// A free round goes back to the free-mode scene, whose menu returns to the main menu.
	public static void BackFromFreeRound() {
		GameMain.inst.OnClickBack();
		StandIn.Step(Frame);
		FreeSelectMain.inst.freeLevelMenu.GetComponent<FreeLevelShowMenu>().OnClickReturn();
		StandIn.Step(Frame);
	}

	/// Every active object of a type in the scene.
	public static T[] All<T>() {
		return UnityEngine.Object.FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
	}

	/// The colour tile that differs from the others, as the player spots it; null between boards.
	public static FindColorGrid OddColorTile() {
		var tiles = All<FindColorGrid>();
		return tiles.FirstOrDefault(g => tiles.Count(o => o.GetComponent<Quad>().material.color == g.GetComponent<Quad>().material.color) == 1);
	}

	/// A touch that goes down, moves by the given offset and lifts.
	public static void Drag(Vector2 from, Vector2 by) {
		StandIn.Touch(from, TouchPhase.Began);
		StandIn.Step(Frame);
		StandIn.Touch(from + by, TouchPhase.Moved);
		StandIn.Step(Frame);
		StandIn.Touch(from + by, TouchPhase.Ended);
		StandIn.Step(Frame);
	}

	/// After the left side lost: the lose window offers the revive, and the player takes it.
	public static GameMain Revive() {
		var main = GameMain.inst;
		Assert.Equal(main.loseColor, main.leftCamera.backgroundColor);
		Run(1.3f);
		Assert.True(main.loseWindow.activeSelf);
		main.OnClickRespawn();
		Assert.False(main.loseWindow.activeSelf);
		StandIn.Step(Frame);
		return main;
	}

	public static void Tap(Vector2 p) {
		StandIn.Touch(p, TouchPhase.Began);
		StandIn.Step(Frame);
		StandIn.Touch(p, TouchPhase.Ended);
		StandIn.Step(Frame);
	}

	/// Where an object of a stage shows on the screen.
	public static Vector2 ScreenOf(Component c, bool left = true) {
		return Scenes.ScreenPoint(left ? GameMain.inst.leftCamera : GameMain.inst.rightCamera, c.transform.position);
	}

	/// Opens a scene the start registers, from a fresh save folder, and runs its first frame.
	public static string Scene(string name) {
		string dir = Fresh();
		Scenes.Register();
		SceneManager.LoadScene(name);
		StandIn.Step(Frame);
		return dir;
	}

	/// Taps the keypad keys of a number stage, as shown on its side.
	public static void Press(StageNumber stage, string keys, bool left = true) {
		foreach (char k in keys) Tap(ScreenOf(stage.transform.Find(k.ToString()), left));
	}

	/// The question as shown, e.g. "12+5", and its answer.
	public static int Question(StageNumber stage, out char op) {
		string q = "";
		foreach (Transform c in stage.numberQuestion.transform)
			q += "0123456789+-*/="[Array.IndexOf(stage.numberQuestion.numberSprite, c.GetComponent<SpriteRenderer>().sprite)];
		int at = q.IndexOfAny("+-*/".ToCharArray());
		op = q[at];
		int a = int.Parse(q.Substring(0, at)), b = int.Parse(q.Substring(at + 1, q.Length - at - 2));
		return op == '+' ? a + b : op == '-' ? a - b : op == '*' ? a * b : a / b;
	}

	/// Plays on, taking a revive at every loss, until both sides have the given stars; gives up at
	/// the next loss, which shows the result.
	public static void ReviveUntil(int stars) {
		var main = GameMain.inst;
		PlayerPrefs.SetInt("Respawn", 99);
		var timers = All<MonoBehaviour>().OfType<IStage>().Select(s => s.GetTimer()).ToList();
		for (float t = 0; !main.resultWindow.activeSelf; t += Frame) {
			Assert.True(t < 300, "no result after 300 s");
			StandIn.Step(Frame);
			if (!main.loseWindow.activeSelf) continue;
			if (timers.All(g => g.GetStar() >= stars)) main.OnClickGiveUp();
			else main.OnClickRespawn();
		}
	}
}
