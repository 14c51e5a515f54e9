using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The start: does the engine's part (screen, save folder, scenes and prefabs, frames at 60 per
/// second) and reads typed commands, printing what a player would read after each one.
/// </summary>
public static class Program
{
	const float Frame = 1 / 60f;
	static Dictionary<Text, string> shown = new Dictionary<Text, string>();

	public static void Main(string[] args) {
		Screen.width = 1920;
		Screen.height = 1080;
		Application.persistentDataPath = args.Length > 0 ? args[0] : Path.Combine(Directory.GetCurrentDirectory(), "save");
		Scenes.Register();
		SceneManager.LoadScene("Menu");
		StandIn.Step(Frame);
		Console.WriteLine("Commands: level N, click NAME, set NAME VALUE, wait S, tap X Y, drag X1 Y1 X2 Y2, press X Y, release X Y, show, quit");
		PrintChanges();

		string line;
		while ((line = Console.ReadLine()) != null) {
			string[] a = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (a.Length == 0) continue;
			try {
				if (a[0] == "quit") break;
				Run(a);
			}
			catch (Exception e) {
				Console.WriteLine("! " + e);
			}
			PrintChanges();
		}
	}

	static void Run(string[] a) {
		switch (a[0]) {
		case "level":
			Click("Level" + a[1]);
			break;
		case "click":
			Click(a[1]);
			break;
		case "set":
			Set(a[1], a[2]);
			break;
		case "wait":
			Wait(float.Parse(a[1]));
			break;
		case "tap":
			Touch(P(a, 1), TouchPhase.Began);
			Touch(P(a, 1), TouchPhase.Ended);
			break;
		case "press":
			Touch(P(a, 1), TouchPhase.Began);
			break;
		case "release":
			Touch(P(a, 1), TouchPhase.Ended);
			break;
		case "drag":
			Vector2 from = P(a, 1), to = P(a, 3);
			Touch(from, TouchPhase.Began);
			for (int i = 1; i <= 10; i++) Touch(from + (to - from) * (i / 10f), TouchPhase.Moved);
			Touch(to, TouchPhase.Ended);
			break;
		case "show":
			Show();
			break;
		default:
			Console.WriteLine("? unknown command");
			break;
		}
	}

	static Vector2 P(string[] a, int i) { return new Vector2(float.Parse(a[i]), float.Parse(a[i + 1])); }

	/// The active control of that name on the screen (the last one built, on top), or why there is
	/// none to use.
	static T Find<T>(string name) where T : Selectable {
		T found = null;
		foreach (T s in UnityEngine.Object.FindObjectsOfType(typeof(T)))
			if (s.name == name) found = s;
		if (found == null) Console.WriteLine("! no " + (typeof(T) == typeof(Button) ? "button " : "slider or toggle ") + name + " on the screen");
		else if (!found.interactable) Console.WriteLine("! " + name + " is locked");
		else return found;
		return null;
	}

	/// Taps the button where it shows, so that what covers it takes the tap as it would a finger's.
	static void Click(string name) {
		Button b = Find<Button>(name);
		if (b == null) return;
		Touch(b.transform.position, TouchPhase.Began);
		Touch(b.transform.position, TouchPhase.Ended);
		Wait(Frame * 2);
	}

	static void Set(string name, string value) {
		Selectable s = Find<Selectable>(name);
		if (s is Slider) ((Slider)s).value = float.Parse(value);
		else if (s is Toggle) ((Toggle)s).isOn = value == "1" || value == "on";
		else if (s != null) Console.WriteLine("! " + name + " is no slider or toggle");
	}

	static void Touch(Vector2 p, TouchPhase phase) {
		StandIn.Touch(p, phase);
		StandIn.Step(Frame);
	}

	static void Wait(float seconds) {
		for (float t = 0; t < seconds; t += Frame) StandIn.Step(Frame);
	}

	static void PrintChanges() {
		foreach (Text t in UnityEngine.Object.FindObjectsOfType(typeof(Text))) {
			string old;
			if (shown.TryGetValue(t, out old) && old == t.text) continue;
			shown[t] = t.text;
			if (t.text != "") Console.WriteLine(t.name + ": " + t.text.Replace("\n", " | "));
		}
	}

	/// Every active object of each stage, with its position on the screen.
	static void Show() {
		if (!GameMain.inst) {
			Console.WriteLine("(menu)");
			return;
		}
		foreach (MonoBehaviour mb in UnityEngine.Object.FindObjectsOfType(typeof(MonoBehaviour))) {
			if (!(mb is IStage)) continue;
			Console.WriteLine(mb.GetType().Name + (((IStage)mb).IsOver() ? " (over)" : ""));
			ShowTree(mb.transform, FindCamera(mb), "  ");
		}
	}

	static Camera FindCamera(MonoBehaviour stage) {
		foreach (Transform t in stage.transform) {
			if (t.gameObject.layer == 8 || t.gameObject.layer == 16) return GameMain.inst.leftCamera;
			if (t.gameObject.layer == 9 || t.gameObject.layer == 17) return GameMain.inst.rightCamera;
		}
		return GameMain.inst.leftCamera;
	}

	static void ShowTree(Transform t, Camera cam, string indent) {
		foreach (Transform c in t) {
			if (!c.gameObject.activeInHierarchy) continue;
			Vector2 p = Scenes.ScreenPoint(cam, c.position);
			Console.WriteLine(string.Format("{0}{1} ({2:F0}, {3:F0})", indent, c.name, p.x, p.y));
		}
	}
}
