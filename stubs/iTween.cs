// Stand-in for the iTween animation library: MoveTo runs over the stand-in's frames and calls its
// oncomplete method by name on the moved object.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween
{
	public enum EaseType { linear, spring, easeInOutBack }

	GameObject target;
	Vector3 from, to;
	bool isLocal, unscaled, started, moveY;
	float time = 1, delay, elapsed;
	/// <summary>
	/// The default ease here is easeInOutBack; the library's default is easeOutExpo.
	/// </summary>
	EaseType ease = EaseType.easeInOutBack;
	string oncomplete;

	static List<iTween> tweens = new List<iTween>();

	internal static void Clear() { tweens.Clear(); }

	public static Hashtable Hash(params object[] args) {
		var h = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
		return h;
	}

	public static void Stop(GameObject target) { tweens.RemoveAll(t => t.target == target); }

	public static void MoveTo(GameObject target, Hashtable args) {
		var t = new iTween { target = target };
		if (args.Contains("isLocal")) t.isLocal = (bool)args["isLocal"];
		if (args.Contains("ignoretimescale")) t.unscaled = (bool)args["ignoretimescale"];
		if (args.Contains("time")) t.time = Convert.ToSingle(args["time"]);
		if (args.Contains("delay")) t.delay = Convert.ToSingle(args["delay"]);
		if (args.Contains("easetype")) t.ease = (EaseType)args["easetype"];
		if (args.Contains("oncomplete")) t.oncomplete = (string)args["oncomplete"];
		// Only "position" or "y" set the goal. The library's "x", "z", "path" and other keys are
		// ignored, so a move given only "x" heads for the origin here.
		if (args.Contains("position")) {
			object p = args["position"];
			t.to = p is Vector2 ? (Vector3)(Vector2)p : (Vector3)p;
		}
		else if (args.Contains("y")) {
			t.moveY = true;
			t.to = new Vector3(0, Convert.ToSingle(args["y"]), 0);
		}
		tweens.Add(t);
	}

	Vector3 Position {
		get { return isLocal ? target.transform.localPosition : target.transform.position; }
		set { if (isLocal) target.transform.localPosition = value; else target.transform.position = value; }
	}

	internal static void Tick() {
		foreach (iTween t in tweens.ToArray()) {
			if (t.target == null) { tweens.Remove(t); continue; }
			if (!t.target.activeInHierarchy || !tweens.Contains(t)) continue;
			t.Update(t.unscaled ? Time.unscaledDeltaTime : Time.deltaTime);
		}
	}

	void Update(float dt) {
		if (delay > 0) {
			delay -= dt;
			if (delay > 0) return;
			dt = -delay;
		}
		if (!started) {
			started = true;
			from = Position;
			if (moveY) to = new Vector3(from.x, to.y, from.z);
		}
		elapsed += dt;
		float f = time <= 0 ? 1 : Math.Min(elapsed / time, 1);
		Position = from + (to - from) * Ease(f);
		if (f >= 1) {
			tweens.Remove(this);
			if (oncomplete != null) target.SendMessage(oncomplete, null, SendMessageOptions.DontRequireReceiver);
		}
	}

	float Ease(float f) {
		switch (ease) {
			case EaseType.spring:
				return (float)((Math.Sin(f * Math.PI * (0.2f + 2.5f * f * f * f)) * Math.Pow(1f - f, 2.2f) + f) * (1f + (1.2f * (1f - f))));
			case EaseType.easeInOutBack: {
				double s = 1.70158 * 1.525, x = f * 2;
				if (x < 1) return (float)(0.5 * x * x * ((s + 1) * x - s));
				x -= 2;
				return (float)(0.5 * (x * x * ((s + 1) * x + s) + 2));
			}
			default:
				return f;
		}
	}
}
