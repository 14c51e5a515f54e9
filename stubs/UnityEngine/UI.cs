// Stand-in for the engine's UI components and event system. A UI element is a RectTransform
// whose world position is in screen pixels and whose sizeDelta is its size; touches that begin
// or end reach the pointer handlers of the element under them, or else of the world object whose
// 2D collider is under them as seen by a camera with a Physics2DRaycaster. A tap that begins and
// ends on an active, interactable Button calls its onClick handlers; a grid layout places its
// children in cells.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public virtual Color color { get; set; } = Color.white;
	}

	public class Text : Graphic
	{
		public string text = "";
		public Font font;
		public int fontSize = 14;
		public void SetAllDirty() { }
	}

	public class Image : Graphic
	{
		public Sprite sprite;
	}

	public class Selectable : Behaviour
	{
		public bool interactable = true;
	}

	public class Button : Selectable
	{
		public Events.UnityEvent onClick = new Events.UnityEvent();
	}

	/// A change of isOn calls the handlers the scene wired to onValueChanged, after the other
	/// toggles of its group have gone off.
	public class Toggle : Selectable
	{
		public ToggleGroup group;
		public Events.UnityEvent<bool> onValueChanged = new Events.UnityEvent<bool>();
		bool _isOn;
		public bool isOn {
			get { return _isOn; }
			set {
				if (_isOn == value) return;
				_isOn = value;
				if (value && group != null)
					foreach (Toggle t in group.Members())
						if (t != this) t.isOn = false;
				onValueChanged.Invoke(value);
			}
		}
	}

	public class ToggleGroup : Behaviour
	{
		internal List<Toggle> Members() {
			var list = new List<Toggle>();
			foreach (Toggle t in Object.FindObjectsOfType(typeof(Toggle)))
				if (t.group == this) list.Add(t);
			return list;
		}
		public IEnumerable<Toggle> ActiveToggles() { return Members().FindAll(t => t.isOn); }
	}

	/// A value set is clamped to minValue..maxValue, and rounded when wholeNumbers is set.
	public class Slider : Selectable
	{
		public Events.UnityEvent<float> onValueChanged = new Events.UnityEvent<float>();
		public float minValue, maxValue = 1;
		public bool wholeNumbers;
		float _value;
		public float value {
			get { return _value; }
			set {
				value = Mathf.Clamp(value, minValue, maxValue);
				if (wholeNumbers) value = (float)System.Math.Round(value);
				if (_value == value) return;
				_value = value;
				onValueChanged.Invoke(value);
			}
		}
	}

	public class RectOffset
	{
		public int top;
	}

	public class GridLayoutGroup : Behaviour
	{
		public Vector2 cellSize = new Vector2(100, 100);
		public Vector2 spacing;
		public RectOffset padding = new RectOffset();

		/// Places its active children in rows of cells from the top left of its rect.
		internal void Layout() {
			Vector2 size = ((RectTransform)transform).sizeDelta, step = cellSize + spacing;
			int columns = Mathf.Max(1, (int)((size.x + spacing.x) / step.x)), i = 0;
			foreach (Transform c in transform)
				if (c.gameObject.activeSelf) {
					c.localPosition = new Vector3((cellSize.x - size.x) / 2 + i % columns * step.x, (size.y - cellSize.y) / 2 - padding.top - i / columns * step.y, 0);
					i++;
				}
		}
	}
}

namespace UnityEngine.Events
{
	/// The handlers a scene wires to a button's click, called in order.
	public class UnityEvent
	{
		List<System.Action> calls = new List<System.Action>();
		public void AddListener(System.Action call) { calls.Add(call); }
		public void Invoke() { foreach (System.Action c in calls.ToArray()) c(); }
	}

	/// The handlers a scene wires to a UI element's event, called in order.
	public class UnityEvent<T0>
	{
		List<System.Action<T0>> calls = new List<System.Action<T0>>();
		public void AddListener(System.Action<T0> call) { calls.Add(call); }
		public void Invoke(T0 arg) { foreach (System.Action<T0> c in calls.ToArray()) c(arg); }
	}
}

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }

	public class PointerEventData { }

	public class Physics2DRaycaster : Behaviour
	{
		public LayerMask eventMask = -1;
	}

	public class EventSystem
	{
		public static EventSystem current { get; internal set; } = new EventSystem();
		Dictionary<int, GameObject> pressed = new Dictionary<int, GameObject>(), clicked = new Dictionary<int, GameObject>();

		public bool IsPointerOverGameObject() {
			return Input.touchCount > 0 && RaycastUI(Input.GetTouch(0).position) != null;
		}

		/// Lays out the grids first, as the engine's layout pass has done by then. A touch that
		/// begins and ends on the same active button presses it when it is interactable.
		internal void Process() {
			foreach (GameObject go in StandIn.SceneObjects()) {
				var grid = go.GetComponent<UI.GridLayoutGroup>();
				if (grid != null && grid.isActiveAndEnabled) grid.Layout();
			}
			foreach (Touch t in Input.touches) {
				var data = new PointerEventData();
				if (t.phase == TouchPhase.Began) {
					GameObject hit = RaycastUI(t.position) ?? RaycastWorld(t.position);
					GameObject target = Handler<IPointerDownHandler>(hit);
					pressed[t.fingerId] = target ?? Handler<IPointerUpHandler>(hit);
					clicked[t.fingerId] = Handler<UI.Button>(hit);
					if (target != null)
						foreach (IPointerDownHandler h in Handlers<IPointerDownHandler>(target)) h.OnPointerDown(data);
				}
				else if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) {
					GameObject target, button;
					if (pressed.TryGetValue(t.fingerId, out target) && target != null)
						foreach (IPointerUpHandler h in Handlers<IPointerUpHandler>(target)) h.OnPointerUp(data);
					pressed.Remove(t.fingerId);
					if (t.phase == TouchPhase.Ended && clicked.TryGetValue(t.fingerId, out button) && button != null
						&& button == Handler<UI.Button>(RaycastUI(t.position) ?? RaycastWorld(t.position)) && button.GetComponent<UI.Button>().interactable)
						button.GetComponent<UI.Button>().onClick.Invoke();
					clicked.Remove(t.fingerId);
				}
			}
		}

		static GameObject Handler<T>(GameObject go) {
			for (Transform t = go == null ? null : go.transform; t != null; t = t.parent)
				if (Handlers<T>(t.gameObject).Count > 0) return t.gameObject;
			return null;
		}

		static List<T> Handlers<T>(GameObject go) {
			var list = new List<T>();
			if (go == null || !go.activeInHierarchy) return list;
			foreach (Component c in go.components)
				if (c is T && (!(c is Behaviour) || ((Behaviour)c).enabled)) list.Add((T)(object)c);
			return list;
		}

		static GameObject RaycastUI(Vector2 p) {
			GameObject hit = null;
			foreach (GameObject go in StandIn.SceneObjects()) {
				var rt = go.transform as RectTransform;
				var img = go.GetComponent<UI.Image>();
				if (rt == null || img == null || !img.enabled || !go.activeInHierarchy) continue;
				Vector3 c = rt.position, s = rt.lossyScale;
				if (System.Math.Abs(p.x - c.x) <= rt.sizeDelta.x * System.Math.Abs(s.x) / 2 && System.Math.Abs(p.y - c.y) <= rt.sizeDelta.y * System.Math.Abs(s.y) / 2)
					hit = go;
			}
			return hit;
		}

		static GameObject RaycastWorld(Vector2 p) {
			GameObject hit = null;
			float hitZ = float.MaxValue;
			foreach (GameObject camGo in StandIn.SceneObjects()) {
				var cam = camGo.GetComponent<Camera>();
				var ray = camGo.GetComponent<Physics2DRaycaster>();
				if (cam == null || ray == null || !ray.enabled || !camGo.activeInHierarchy || !cam.pixelRect.Contains(p)) continue;
				Vector2 w = cam.ScreenToWorldPoint(p);
				foreach (GameObject go in StandIn.SceneObjects()) {
					if (!go.activeInHierarchy || (ray.eventMask.value & (1 << go.layer)) == 0) continue;
					foreach (Component comp in go.components) {
						var col = comp as Collider2D;
						if (col != null && col.enabled && col.OverlapPoint(w) && go.transform.position.z <= hitZ) {
							hit = go;
							hitZ = go.transform.position.z;
						}
					}
				}
			}
			return hit;
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static void LoadScene(string sceneName) { StandIn.LoadScene(sceneName); }
	}
}
