// Stand-in for the engine's static services: time, screen, input, logging, application data,
// player preferences and resource loading. Values come from StandIn, the host's side.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Time moves only when the host calls Advance; fixedDeltaTime is fixed at 0.02 with no setter,
	/// while Unity lets it be set.
	/// </summary>
	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float time { get; private set; }
		public static float fixedDeltaTime { get { return 0.02f; } }
		public static float timeScale { get; set; } = 1f;

		internal static void Advance(float seconds) {
			unscaledDeltaTime = seconds;
			deltaTime = seconds * timeScale;
			time += deltaTime;
		}

		internal static void Reset() { deltaTime = unscaledDeltaTime = time = 0; timeScale = 1; }
	}

	public static class Screen
	{
		/// <summary>
		/// Screen size is a settable 1920 by 1080 here; Unity's width and height are read-only.
		/// </summary>
		public static int width { get; set; } = 1920;
		public static int height { get; set; } = 1080;
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class Input
	{
		internal static List<Touch> touches = new List<Touch>();
		public static int touchCount { get { return touches.Count; } }
		public static Touch GetTouch(int index) { return touches[index]; }
		/// <summary>
		/// The mouse always reads as at the origin with no button down.
		/// </summary>
		public static Vector3 mousePosition { get { return Vector3.zero; } }
		public static bool GetMouseButton(int button) { return false; }
		public static bool GetMouseButtonDown(int button) { return false; }
		public static bool GetMouseButtonUp(int button) { return false; }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.Error.WriteLine(message); }
		public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
	}

	public enum SystemLanguage { Chinese, ChineseSimplified, English }

	public static class Application
	{
		static string _persistentDataPath = Path.Combine(Path.GetTempPath(), "standin-save");
		public static List<string> openedUrls = new List<string>();

		/// The save folder; the host chooses it. PlayerPrefs are kept there too.
		public static string persistentDataPath {
			get { return _persistentDataPath; }
			// Unlike Unity's read-only path, setting it creates the folder and reloads PlayerPrefs
			// from there.
			set { _persistentDataPath = value; Directory.CreateDirectory(value); PlayerPrefs.Load(); }
		}
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
		/// <summary>
		/// OpenURL only records the address, while Unity opens it.
		/// </summary>
		public static void OpenURL(string url) { openedUrls.Add(url); }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, object> values = new Dictionary<string, object>();
		static string File { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.xml"); } }

		internal static void Load() {
			values.Clear();
			if (!System.IO.File.Exists(File)) return;
			foreach (XElement e in XElement.Load(File).Elements())
				values[(string)e.Attribute("key")] = e.Name == "int" ? (object)int.Parse(e.Value) : e.Value;
		}

		static void Save() {
			Directory.CreateDirectory(Application.persistentDataPath);
			var root = new XElement("prefs");
			foreach (KeyValuePair<string, object> p in values)
				root.Add(new XElement(p.Value is int ? "int" : "string", new XAttribute("key", p.Key), p.Value));
			root.Save(File);
		}

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) {
			object v;
			return values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
		}
		public static void SetInt(string key, int value) { values[key] = value; Save(); }
		public static string GetString(string key, string defaultValue) {
			object v;
			return values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
		}
		public static void SetString(string key, string value) { values[key] = value; Save(); }
	}

	public class TextAsset : Object
	{
		public byte[] bytes { get; private set; }
		public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
		internal TextAsset(string name, byte[] bytes) { this.name = name; this.bytes = bytes; }
	}

	public static class Resources
	{
		/// Text assets are those the host registered, else the files under Resources/ beside the
		/// running assembly; prefabs are those the host registered; art and sound the repository
		/// lacks come back as blank placeholders.
		public static Object Load(string path) {
			return (Object)StandIn.LoadPrefab(path) ?? LoadText(path);
		}

		public static T Load<T>(string path) where T : Object {
			if (typeof(T) == typeof(GameObject)) return StandIn.LoadPrefab(path) as T;
			if (typeof(T) == typeof(TextAsset)) return LoadText(path) as T;
			// Other asset types always come back as a blank placeholder named by the path, where
			// Unity returns null for a missing asset.
			var placeholder = (T)Activator.CreateInstance(typeof(T), true);
			placeholder.name = path;
			return placeholder;
		}

		static TextAsset LoadText(string path) {
			string registered;
			if (StandIn.texts.TryGetValue(path, out registered))
				return new TextAsset(Path.GetFileName(path), System.Text.Encoding.UTF8.GetBytes(registered));
			string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
			if (!Directory.Exists(dir)) return null;
			foreach (string f in Directory.GetFiles(dir, Path.GetFileName(path) + ".*"))
				if (Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path))
					return new TextAsset(Path.GetFileName(path), System.IO.File.ReadAllBytes(f));
			return null;
		}
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal bool done;
	}

	public class AsyncOperation : YieldInstruction
	{
		public virtual bool isDone { get { return true; } }
	}

	/// There is no Java VM here: the class records the static calls made to it.
	public class AndroidJavaClass : IDisposable
	{
		public static List<string> calls = new List<string>();
		string className;
		public AndroidJavaClass(string className) { this.className = className; }
		public void CallStatic(string methodName, params object[] args) { calls.Add(className + "." + methodName); }
		public void Dispose() { }
	}
}
