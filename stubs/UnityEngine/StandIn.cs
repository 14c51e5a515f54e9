// Stand-in for the engine's player loop, asset and scene loading. StandIn is the host's side and
// the only class here that is not the engine's: the start and the tests use it to step frames,
// inject touches, register prefabs and scene builders, and reset between runs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class StandIn
	{
		internal static List<GameObject> roots = new List<GameObject>();
		static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		internal static Dictionary<string, string> texts = new Dictionary<string, string>();
		static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static List<Touch> queuedTouches = new List<Touch>();
		static List<Object> destroyQueue = new List<Object>();
		static string sceneToLoad;
		static bool inFrame;
		static int building;
		static List<Component> pending = new List<Component>();
		static float fixedAccumulator;
		internal static int frameCount;

		class InvokeEntry { public MonoBehaviour target; public string method; public float due; public float repeat; }
		static List<InvokeEntry> invokes = new List<InvokeEntry>();

		class Routine { public MonoBehaviour owner; public Stack<IEnumerator> stack = new Stack<IEnumerator>(); public object wait; public float resumeAt; public int readyFrame; public Coroutine handle; }
		static List<Routine> routines = new List<Routine>();

		/// Clears every object, prefab, text, scene, timer, tween, touch and setting between runs.
		public static void Reset() {
			foreach (GameObject go in roots.ToArray()) MarkDestroyed(go);
			roots.Clear();
			prefabs.Clear();
			texts.Clear();
			scenes.Clear();
			queuedTouches.Clear();
			destroyQueue.Clear();
			invokes.Clear();
			routines.Clear();
			pending.Clear();
			sceneToLoad = null;
			building = 0;
			fixedAccumulator = 0;
			frameCount = 0;
			Time.Reset();
			Screen.width = 1920;
			Screen.height = 1080;
			Input.touches.Clear();
			EventSystem.current = new EventSystem();
			DG.Tweening.DOTween.Clear();
			iTween.Clear();
		}

		/// Makes an object built by the host into a prefab asset stored under a Resources path.
		/// Assets take no part in the frame; Instantiate copies them into the scene, active.
		public static void RegisterPrefab(string path, GameObject prefab) {
			roots.Remove(prefab);
			prefab.asset = true;
			prefab._active = true;
			prefabs[path] = prefab;
		}

		/// Makes a text into a text asset under a Resources path, in place of the file there.
		public static void RegisterText(string path, string text) { texts[path] = text; }

		/// The builder makes the root objects of a scene; it runs when the scene is loaded.
		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		/// A touch that the next frame reports, in screen pixels.
		public static void Touch(Vector2 position, TouchPhase phase, int fingerId = 0) {
			queuedTouches.Add(new Touch { position = position, phase = phase, fingerId = fingerId });
		}

		/// Runs one frame of the given length.
		public static void Step(float seconds) {
			inFrame = true;
			try {
				frameCount++;
				Time.Advance(seconds);
				// A touch lasts only the one frame after it was queued. The engine reports a held
				// touch every frame until it ends, so here a held finger needs a queued touch for
				// each frame.
				Input.touches.Clear();
				Input.touches.AddRange(queuedTouches);
				queuedTouches.Clear();
				EventSystem.current.Process();

				var behaviours = ActiveBehaviours();
				foreach (MonoBehaviour mb in behaviours)
					if (!mb.started && mb.isActiveAndEnabled && !mb.destroyed) { mb.started = true; Call(mb, "Start"); }

				fixedAccumulator += Time.deltaTime;
				float frameDelta = Time.deltaTime;
				while (fixedAccumulator >= Time.fixedDeltaTime) {
					fixedAccumulator -= Time.fixedDeltaTime;
					Time.deltaTime = Time.fixedDeltaTime;
					foreach (MonoBehaviour mb in ActiveBehaviours())
						if (mb.started) Call(mb, "FixedUpdate");
					Rigidbody2D.Simulate(Time.fixedDeltaTime);
				}
				Time.deltaTime = frameDelta;

				foreach (MonoBehaviour mb in behaviours)
					if (mb.started && mb.isActiveAndEnabled && !mb.destroyed) Call(mb, "Update");

				// No LateUpdate pass is made. The engine calls LateUpdate after Update and the
				// coroutines.
				RunInvokes();
				RunRoutines();
				DG.Tweening.DOTween.Tick();
				iTween.Tick();

				foreach (Object o in destroyQueue.ToArray()) DestroyNow(o);
				destroyQueue.Clear();
			}
			finally {
				inFrame = false;
			}
			if (sceneToLoad != null) {
				string n = sceneToLoad;
				sceneToLoad = null;
				LoadScene(n);
			}
		}

		internal static IEnumerable<GameObject> SceneObjects() {
			var list = new List<GameObject>();
			foreach (GameObject r in roots.ToArray()) Collect(r.transform, list);
			return list;
		}

		static void Collect(Transform t, List<GameObject> list) {
			if (t.gameObject.destroyed) return;
			list.Add(t.gameObject);
			foreach (Transform c in t.children) Collect(c, list);
		}

		static List<MonoBehaviour> ActiveBehaviours() {
			var list = new List<MonoBehaviour>();
			foreach (GameObject go in SceneObjects())
				if (go.activeInHierarchy)
					foreach (Component c in go.components)
						if (c is MonoBehaviour && ((MonoBehaviour)c).enabled) list.Add((MonoBehaviour)c);
			return list;
		}

		// ---- scenes and assets ----

		internal static void LoadScene(string name) {
			// A load asked for between frames happens at once here. The engine always finishes a
			// LoadScene in the next frame.
			if (inFrame) { sceneToLoad = name; return; }
			Action build;
			// An unknown scene throws here, whereas the engine logs an error and keeps the current
			// scene.
			if (!scenes.TryGetValue(name, out build)) throw new InvalidOperationException("Scene '" + name + "' is not registered");
			foreach (GameObject go in roots.ToArray())
				if (!go.keep) DestroyNow(go);
			Batch(build);
		}

		internal static GameObject LoadPrefab(string path) {
			GameObject go;
			return prefabs.TryGetValue(path, out go) ? go : null;
		}

		// ---- lifecycle ----

		/// Awake and OnEnable of what the action creates wait until it has finished, as when the
		/// engine loads a scene or instantiates a hierarchy.
		/// One made while an outer batch is being woken (Instantiate in an Awake) wakes only its own.
		internal static void Batch(Action action) {
			int mark = pending.Count;
			building++;
			try { action(); }
			finally { building--; }
			if (building == 0) {
				while (pending.Count > mark) {
					Component c = pending[mark];
					pending.RemoveAt(mark);
					RunActivate(c);
				}
			}
		}

		internal static void Activate(Component c) {
			if (building > 0) { if (!pending.Contains(c)) pending.Add(c); return; }
			RunActivate(c);
		}

		static void RunActivate(Component c) {
			var mb = c as MonoBehaviour;
			if (mb == null || mb.destroyed || !mb.gameObject.activeInHierarchy) return;
			if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
			if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Call(mb, "OnEnable");
		}

		internal static void ActiveChanged(GameObject go, bool active) {
			foreach (Component c in go.components.ToArray()) {
				if (active) Activate(c);
				else {
					var mb = c as MonoBehaviour;
					if (mb != null && mb.awoken && mb.enabled) Call(mb, "OnDisable");
					if (mb != null) routines.RemoveAll(r => r.owner == mb);
				}
			}
			foreach (Transform child in go.transform.children.ToArray())
				if (child.gameObject._active) ActiveChanged(child.gameObject, active);
		}

		internal static void EnabledChanged(Behaviour b, bool enabled) {
			var mb = b as MonoBehaviour;
			if (mb == null) return;
			if (enabled) Activate(mb);
			else if (mb.awoken) Call(mb, "OnDisable");
		}

		/// As in the engine, never at once: a call the host makes between frames (a button's
		/// handler) takes effect at the end of the next frame.
		internal static void DestroyLater(Object o) {
			if (ReferenceEquals(o, null) || o.destroyed) return;
			if (!destroyQueue.Contains(o)) destroyQueue.Add(o);
		}

		internal static void DestroyNow(Object o) {
			if (ReferenceEquals(o, null) || o.destroyed) return;
			var go = o as GameObject;
			if (go != null) {
				if (go.activeInHierarchy) ActiveChanged(go, false);
				CallDestroy(go);
				if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
				else roots.Remove(go);
				MarkDestroyed(go);
				return;
			}
			var c = o as Component;
			if (c != null) {
				var mb = c as MonoBehaviour;
				if (mb != null && mb.awoken) {
					if (mb.enabled && mb.gameObject.activeInHierarchy) Call(mb, "OnDisable");
					Call(mb, "OnDestroy");
				}
				c.gameObject.components.Remove(c);
			}
			o.destroyed = true;
		}

		static void CallDestroy(GameObject go) {
			foreach (Component c in go.components.ToArray()) {
				var mb = c as MonoBehaviour;
				if (mb != null && mb.awoken) Call(mb, "OnDestroy");
			}
			foreach (Transform child in go.transform.children.ToArray()) CallDestroy(child.gameObject);
		}

		static void MarkDestroyed(GameObject go) {
			go.destroyed = true;
			foreach (Component c in go.components) c.destroyed = true;
			foreach (Transform child in go.transform.children) MarkDestroyed(child.gameObject);
		}

		// ---- messages ----

		static Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();

		static MethodInfo FindMethod(Type type, string name) {
			string key = type.FullName + ":" + name;
			MethodInfo m;
			if (methodCache.TryGetValue(key, out m)) return m;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
				foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (mi.Name == name && mi.GetParameters().Length <= 1) { m = mi; break; }
				if (m != null) break;
			}
			methodCache[key] = m;
			return m;
		}

		internal static void Call(Component c, string name) { CallMessage(c, name, null); }

		internal static bool CallMessage(Component c, string name, object arg) {
			MethodInfo m = FindMethod(c.GetType(), name);
			if (m == null) return false;
			object[] args = m.GetParameters().Length == 0 ? null : new object[] { Convert(arg, m.GetParameters()[0].ParameterType) };
			try {
				object ret = m.Invoke(c, args);
				var routine = ret as IEnumerator;
				if (routine != null) StartCoroutine((MonoBehaviour)c, routine);
			}
			catch (TargetInvocationException e) {
				// The script's exception is rethrown and ends the rest of the frame. The engine
				// logs it and goes on with the other scripts.
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
			return true;
		}

		static object Convert(object arg, Type to) {
			if (arg == null || to.IsInstanceOfType(arg)) return arg;
			if (arg is IConvertible && typeof(IConvertible).IsAssignableFrom(to)) return System.Convert.ChangeType(arg, to);
			return arg;
		}

		// ---- Invoke ----

		internal static void AddInvoke(MonoBehaviour mb, string method, float time, float repeat) {
			invokes.Add(new InvokeEntry { target = mb, method = method, due = Time.time + time, repeat = repeat });
		}

		internal static void CancelInvoke(MonoBehaviour mb, string method) {
			invokes.RemoveAll(e => e.target == (object)mb && (method == null || e.method == method));
		}

		static void RunInvokes() {
			foreach (InvokeEntry e in invokes.ToArray()) {
				if (!invokes.Contains(e)) continue;
				if (e.target.destroyed) { invokes.Remove(e); continue; }
				if (e.due > Time.time) continue;
				if (e.repeat > 0) e.due += e.repeat;
				else invokes.Remove(e);
				CallMessage(e.target, e.method, null);
			}
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine) {
			var r = new Routine { owner = mb, handle = new Coroutine() };
			r.stack.Push(routine);
			routines.Add(r);
			Advance(r);
			return r.handle;
		}

		static void RunRoutines() {
			foreach (Routine r in routines.ToArray()) {
				if (!routines.Contains(r)) continue;
				if (r.owner.destroyed || !r.owner.gameObject.activeInHierarchy) { routines.Remove(r); continue; }
				if (Ready(r)) Advance(r);
			}
		}

		static bool Ready(Routine r) {
			if (r.wait == null) return frameCount >= r.readyFrame;
			if (r.wait is WaitForSeconds) return Time.time >= r.resumeAt;
			if (r.wait is Coroutine) return ((Coroutine)r.wait).done;
			if (r.wait is AsyncOperation) return ((AsyncOperation)r.wait).isDone;
			// Any other yielded value, such as an int, counts as already met. A routine that
			// yields one from Update therefore resumes in that same frame's pass, where the engine
			// would wait a frame.
			return true;
		}

		static void Advance(Routine r) {
			while (r.stack.Count > 0) {
				IEnumerator top = r.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch { routines.Remove(r); r.handle.done = true; throw; }
				if (!more) { r.stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator) { r.stack.Push((IEnumerator)y); continue; }
				r.wait = y;
				r.readyFrame = frameCount + 1;
				if (y is WaitForSeconds) r.resumeAt = Time.time + ((WaitForSeconds)y).seconds;
				return;
			}
			routines.Remove(r);
			r.handle.done = true;
		}

		// ---- Instantiate ----

		internal static T Clone<T>(T original) where T : Object {
			var go = original as GameObject ?? (original as Component).gameObject;
			var map = new Dictionary<Object, Object>();
			GameObject copy = null;
			Batch(delegate {
				copy = CloneObject(go, null, map);
				copy.name = go.name + "(Clone)";
				copy.transform.localPosition = go.transform.position;
				copy.transform.rotation = go.transform.rotation;
				foreach (KeyValuePair<Object, Object> p in map)
					if (p.Key is Component) CopyFields((Component)p.Key, (Component)p.Value, map);
				if (copy.activeInHierarchy) ActivateTree(copy);
			});
			return (T)map[original];
		}

		static void ActivateTree(GameObject go) {
			foreach (Component c in go.components) Activate(c);
			foreach (Transform child in go.transform.children)
				if (child.gameObject._active) ActivateTree(child.gameObject);
		}

		static GameObject CloneObject(GameObject src, Transform parent, Dictionary<Object, Object> map) {
			var dst = new GameObject(src.name);
			map[src] = dst;
			dst.layer = src.layer;
			dst.tag = src.tag;
			dst._active = src._active;
			if (src.transform is RectTransform) dst.AddComponent(typeof(RectTransform));
			map[src.transform] = dst.transform;
			if (parent != null) {
				roots.Remove(dst);
				dst.transform._parent = parent;
				parent.children.Add(dst.transform);
			}
			dst.transform.localPosition = src.transform.localPosition;
			dst.transform.localScale = src.transform.localScale;
			dst.transform.localRotation = src.transform.localRotation;
			if (src.transform is RectTransform) ((RectTransform)dst.transform).sizeDelta = ((RectTransform)src.transform).sizeDelta;
			foreach (Component c in src.components) {
				if (c is Transform) continue;
				var n = (Component)Activator.CreateInstance(c.GetType());
				n._gameObject = dst;
				dst.components.Add(n);
				map[c] = n;
				if (c is Behaviour) ((Behaviour)n)._enabled = ((Behaviour)c)._enabled;
			}
			foreach (Transform child in src.transform.children) CloneObject(child.gameObject, dst.transform, map);
			return dst;
		}

		static Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();

		static List<FieldInfo> SerializedFields(Type type) {
			List<FieldInfo> list;
			if (fieldCache.TryGetValue(type, out list)) return list;
			list = new List<FieldInfo>();
			Assembly stubs = typeof(StandIn).Assembly;
			for (Type t = type; t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					if (t.Assembly == stubs || (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serializable(f.FieldType))
						list.Add(f);
				}
			}
			fieldCache[type] = list;
			return list;
		}

		static bool Serializable(Type t) {
			if (t.IsArray) return Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract) return false;
			bool marked = t.IsDefined(typeof(SerializableAttribute), false);
			return t.IsValueType ? t.Namespace == "UnityEngine" || marked : marked;
		}

		static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map) {
			foreach (FieldInfo f in SerializedFields(src.GetType()))
				f.SetValue(dst, CopyValue(f.GetValue(src), map));
		}

		/// Objects inside the copy map to their copies; an event's handlers are copied too, those
		/// that call a method of a copied component then calling it on the copy, as the engine
		/// does with the handlers wired in a prefab.
		static object CopyValue(object v, Dictionary<Object, Object> map) {
			if (v == null) return null;
			var o = v as Object;
			if (o != null) { Object m; return map.TryGetValue(o, out m) ? m : o; }
			var arr = v as Array;
			if (arr != null) {
				Array n = Array.CreateInstance(arr.GetType().GetElementType(), arr.Length);
				for (int i = 0; i < arr.Length; i++) n.SetValue(CopyValue(arr.GetValue(i), map), i);
				return n;
			}
			var list = v as IList;
			if (list != null) {
				var n = (IList)Activator.CreateInstance(v.GetType());
				foreach (object e in list) n.Add(CopyValue(e, map));
				return n;
			}
			var call = v as Delegate;
			if (call != null) { Object m; return call.Target is Object && map.TryGetValue((Object)call.Target, out m) ? Delegate.CreateDelegate(call.GetType(), m, call.Method) : call; }
			if (v.GetType().Namespace == "UnityEngine.Events") {
				object n = Activator.CreateInstance(v.GetType());
				foreach (FieldInfo f in v.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic)) f.SetValue(n, CopyValue(f.GetValue(v), map));
				return n;
			}
			return v;
		}
	}
}
