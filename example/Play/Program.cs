using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Vectrosity;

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
		Console.WriteLine("Commands: level N, click NAME, set NAME VALUE, wait S, tap X Y, drag X1 Y1 X2 Y2, press X Y, release X Y, show, scene NAME, quit");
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
		case "scene":
			if (a[1] != "ShapeEditor" && a[1] != "Test") {
				Console.WriteLine("! scene opens ShapeEditor or Test; the game's scenes are reached through its buttons");
				break;
			}
			SceneManager.LoadScene(a[1]);
			Wait(Frame * 2);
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

	/// Each text that changed, named by its button where it is a button's label.
	static void PrintChanges() {
		foreach (Text t in UnityEngine.Object.FindObjectsOfType(typeof(Text))) {
			string old;
			if (shown.TryGetValue(t, out old) && old == t.text) continue;
			shown[t] = t.text;
			string name = t.transform.parent != null && t.transform.parent.GetComponent<Button>() != null ? t.transform.parent.name : t.name;
			if (t.text != "") Console.WriteLine(name + ": " + t.text.Replace("\n", " | "));
		}
	}

	/// What is on the screen: in a round each stage's visible objects; then the open windows of
	/// each canvas and any line drawn.
	static void Show() {
		foreach (MonoBehaviour mb in UnityEngine.Object.FindObjectsOfType(typeof(MonoBehaviour))) {
			if (!(mb is IStage)) continue;
			Console.WriteLine(mb.GetType().Name + (((IStage)mb).IsOver() ? " (over)" : ""));
			Camera cam = SideLayer(mb.transform) % 2 == 1 ? GameMain.inst.rightCamera : GameMain.inst.leftCamera;
			foreach (Transform c in mb.transform) ShowObject(c, cam, "  ");
		}
		var lines = new List<string>();
		foreach (Transform root in UnityEngine.Object.FindObjectsOfType(typeof(Transform)))
			if (root.parent == null) ShowUI(root, 0, lines);
		foreach (string l in lines) Console.WriteLine(l);
		foreach (VectorObject2D v in UnityEngine.Object.FindObjectsOfType(typeof(VectorObject2D))) {
			Vector2[] p = v.vectorLine.points2;
			string points = "";
			for (int i = 0; i < p.Length && i < 8; i++) points += string.Format(" ({0:F0}, {1:F0})", p[i].x, p[i].y);
			Console.WriteLine(string.Format("{0}: line of {1} points{2}{3} color {4}", v.name, p.Length, points, p.Length > 8 ? " ..." : "", Rgb(v.vectorLine.color)));
		}
	}

	/// The first game layer (8 and up) in a stage: even on the left side, odd on the right.
	static int SideLayer(Transform t) {
		if (t.gameObject.layer >= 8) return t.gameObject.layer;
		foreach (Transform c in t) {
			int layer = SideLayer(c);
			if (layer >= 8) return layer;
		}
		return 0;
	}

	/// How an object is drawn (colour, sprite or texture, text, turned away), or null if it draws nothing.
	static string Looks(GameObject go) {
		string s = null;
		var sr = go.GetComponent<SpriteRenderer>();
		if (sr != null && sr.enabled) s = " color " + Rgb(sr.color) + (sr.sprite != null ? " sprite " + sr.sprite.name : "");
		var q = go.GetComponent<Quad>();
		if (q != null && go.GetComponent<Renderer>().enabled) s = " color " + Rgb(q.material.color) + (q.material.mainTexture != null ? " texture " + q.material.mainTexture.name : "");
		var tm = go.GetComponent<TextMesh>();
		if (tm != null) s += " text \"" + tm.text + "\"";
		if (s != null && (go.transform.rotation * new Vector3(0, 0, 1)).z < 0.01f) s += " turned away";
		return s;
	}

	static bool Visible(Transform t) {
		if (!t.gameObject.activeInHierarchy) return false;
		if (Looks(t.gameObject) != null) return true;
		foreach (Transform c in t) if (Visible(c)) return true;
		return false;
	}

	/// One line per visible object with its screen position, its visible children indented below.
	static void ShowObject(Transform t, Camera cam, string indent) {
		if (!Visible(t)) return;
		Vector2 p = Scenes.ScreenPoint(cam, t.position);
		Console.WriteLine(string.Format("{0}{1} ({2:F0}, {3:F0}){4}", indent, t.name, p.x, p.y, Looks(t.gameObject)));
		foreach (Transform c in t) ShowObject(c, cam, indent + "  ");
	}

	static string Rgb(Color c) {
		return string.Format("{0:F2},{1:F2},{2:F2}", c.r, c.g, c.b) + (c.a < 1 ? string.Format(",{0:F2}", c.a) : "");
	}

	/// The active texts ("parent/name: text"), images' sprites and controls of the UI under t; each
	/// panel straight on a canvas (a window) as its name with its own lines indented below.
	static void ShowUI(Transform t, int depth, List<string> lines) {
		foreach (Transform c in t) {
			if (!c.gameObject.activeSelf || depth == 0 && !(c is RectTransform)) continue;
			string control = Control(c);
			var text = c.GetComponent<Text>();
			if (control != null) lines.Add(control);
			else if (text != null && text.text != "") lines.Add((depth > 1 ? t.name + "/" : "") + c.name + ": " + text.text.Replace("\n", " | "));
			else if (depth == 0 && text == null) {
				var inner = new List<string>();
				ShowUI(c, 1, inner);
				if (inner.Count > 0 || c.GetComponent<Graphic>() != null) lines.Add(c.name);
				foreach (string l in inner) lines.Add("  " + l);
			}
			else {
				var image = c.GetComponent<Image>();
				if (image != null && image.sprite != null) lines.Add((depth > 1 ? t.name + "/" : "") + c.name + ": sprite " + image.sprite.name);
				ShowUI(c, depth + 1, lines);
			}
		}
	}

	/// A button, toggle, slider or other tap target: its screen position, sprite and label,
	/// toggle state or slider value, "[locked]" when not interactable; null for anything else.
	static string Control(Transform c) {
		var sel = c.GetComponent<Selectable>();
		if (sel == null && c.GetComponent<UnityEngine.EventSystems.IPointerDownHandler>() == null) return null;
		string s = string.Format("{0} {1} ({2:F0}, {3:F0})", sel != null ? sel.GetType().Name.ToLower() : "tap", c.name, c.position.x, c.position.y) + Label(c);
		if (sel is Toggle) s += ((Toggle)sel).isOn ? " on" : " off";
		if (sel is Slider) s += " value " + ((Slider)sel).value;
		if (sel != null && !sel.interactable) s += " [locked]";
		return s;
	}

	/// The sprite and texts an element and its children show.
	static string Label(Transform t) {
		var image = t.GetComponent<Image>();
		string s = image != null && image.sprite != null ? " sprite " + image.sprite.name : "";
		foreach (Transform c in t) {
			if (!c.gameObject.activeSelf) continue;
			var text = c.GetComponent<Text>();
			if (text != null && text.text != "") s += " \"" + text.text.Replace("\n", " | ") + "\"";
			s += Label(c);
		}
		return s;
	}
}
