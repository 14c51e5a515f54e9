// Stand-in for the engine's object model: objects, components, transforms and behaviours.
// It keeps the engine's rules that the game relies on (fake null after Destroy, lifecycle
// messages, Instantiate cloning a hierarchy); the frame loop that drives it is in StandIn.cs.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		string _name = "";
		internal bool destroyed;

		public virtual string name { get { return _name; } set { _name = value; } }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object a, Object b) {
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object o) { return o is Object ? this == (Object)o : (o == null && destroyed); }
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		/// <summary>
		/// ToString gives only the name, where Unity adds the type in parentheses.
		/// </summary>
		public override string ToString() { return _name; }

		public static T Instantiate<T>(T original) where T : Object { return StandIn.Clone(original); }
		public static void Destroy(Object obj) { StandIn.DestroyLater(obj); }
		public static void DestroyImmediate(Object obj) { StandIn.DestroyNow(obj); }
		[Obsolete("use Object.Destroy instead.")]
		public static void DestroyObject(Object obj) { StandIn.DestroyLater(obj); }
		public static void DontDestroyOnLoad(Object target) {
			// The root of any object passed in is marked to be kept, whereas Unity applies
			// DontDestroyOnLoad only to root objects and warns otherwise.
			GameObject go = target as GameObject ?? (target as Component).gameObject;
			go.transform.root.gameObject.keep = true;
		}
		public static Object[] FindObjectsOfType(Type type) {
			var found = new List<Object>();
			foreach (GameObject go in StandIn.SceneObjects())
				if (go.activeInHierarchy)
					foreach (Component c in go.components)
						if (type.IsInstanceOfType(c)) found.Add(c);
			Array res = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) res.SetValue(found[i], i);
			return (Object[])res;
		}
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal Transform _transform;
		internal bool _active = true;
		internal bool asset;
		internal bool keep;
		public int layer;
		public string tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) {
			this.name = name;
			_transform = new Transform();
			_transform._gameObject = this;
			components.Add(_transform);
			StandIn.roots.Add(this);
		}

		public Transform transform { get { return _transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return _active; } }
		public bool activeInHierarchy {
			get { return _active && !asset && (_transform.parent == null || _transform.parent.gameObject.activeInHierarchy); }
		}

		public T GetComponent<T>() {
			foreach (Component c in components)
				if (c is T && !c.destroyed) return (T)(object)c;
			return default(T);
		}

		public T AddComponent<T>() where T : Component, new() { return (T)AddComponent(typeof(T)); }

		internal Component AddComponent(Type type) {
			if (type == typeof(RectTransform)) {
				var rt = new RectTransform();
				_transform.CopyTo(rt);
				components[components.IndexOf(_transform)] = rt;
				_transform = rt;
				return rt;
			}
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
			var comp = (Component)Activator.CreateInstance(type);
			comp._gameObject = this;
			components.Add(comp);
			if (activeInHierarchy) StandIn.Activate(comp);
			return comp;
		}

		internal Component GetComponent(Type type) {
			foreach (Component c in components)
				if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}

		public void SetActive(bool value) {
			if (_active == value) return;
			bool before = activeInHierarchy;
			_active = value;
			bool after = activeInHierarchy;
			if (before != after) StandIn.ActiveChanged(this, after);
		}

		/// <summary>
		/// Find matches a whole name only; Unity also accepts a path with slashes.
		/// </summary>
		public static GameObject Find(string name) {
			foreach (GameObject go in StandIn.SceneObjects())
				if (go.activeInHierarchy && go.name == name) return go;
			return null;
		}

		/// <summary>
		/// The options argument is ignored, so a missing receiver never reports an error as
		/// RequireReceiver does in Unity.
		/// </summary>
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) {
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour && !c.destroyed) StandIn.CallMessage(c, methodName, value);
		}

		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) {
			if (!activeInHierarchy) return;
			SendMessage(methodName, value, options);
			foreach (Transform child in _transform.children.ToArray())
				child.gameObject.BroadcastMessage(methodName, value, options);
		}
	}

	public class Component : Object
	{
		internal GameObject _gameObject;
		public GameObject gameObject { get { return _gameObject; } }
		public Transform transform { get { return _gameObject._transform; } }
		public override string name { get { return _gameObject.name; } set { _gameObject.name = value; } }
		public string tag { get { return _gameObject.tag; } set { _gameObject.tag = value; } }
		public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) {
			_gameObject.SendMessage(methodName, value, options);
		}
		public void BroadcastMessage(string methodName, object value, SendMessageOptions options) {
			_gameObject.BroadcastMessage(methodName, value, options);
		}
	}

	public class Behaviour : Component
	{
		internal bool _enabled = true;
		public bool enabled {
			get { return _enabled; }
			set {
				if (_enabled == value) return;
				_enabled = value;
				if (gameObject.activeInHierarchy) StandIn.EnabledChanged(this, value);
			}
		}
		public bool isActiveAndEnabled { get { return _enabled && gameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		public void Invoke(string methodName, float time) { StandIn.AddInvoke(this, methodName, time, -1); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { StandIn.AddInvoke(this, methodName, time, repeatRate); }
		public void CancelInvoke() { StandIn.CancelInvoke(this, null); }
		public void CancelInvoke(string methodName) { StandIn.CancelInvoke(this, methodName); }
		public Coroutine StartCoroutine(IEnumerator routine) { return StandIn.StartCoroutine(this, routine); }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	public sealed class HideInInspector : Attribute { }

	public class Transform : Component, IEnumerable
	{
		internal Transform _parent;
		internal List<Transform> children = new List<Transform>();
		Vector3 _localPosition;
		Quaternion _localRotation = Quaternion.identity;
		Vector3? _eulerHint = Vector3.zero;
		Vector3 _localScale = Vector3.one;

		internal void CopyTo(Transform t) {
			t._gameObject = _gameObject;
			t._parent = _parent;
			t.children = children;
			t._localPosition = _localPosition;
			t._localRotation = _localRotation;
			t._eulerHint = _eulerHint;
			t._localScale = _localScale;
			if (_parent != null) _parent.children[_parent.children.IndexOf(this)] = t;
			foreach (Transform c in children) c._parent = t;
		}

		public Transform root { get { return _parent == null ? this : _parent.root; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		/// <summary>
		/// Only direct children with exactly this name are searched; Unity's Transform.Find also
		/// takes a slash-separated path.
		/// </summary>
		public Transform Find(string n) {
			foreach (Transform c in children) if (c.name == n) return c;
			return null;
		}

		public Transform parent {
			get { return _parent; }
			set { SetParent(value); }
		}

		public void SetParent(Transform p) { SetParent(p, true); }

		public void SetParent(Transform p, bool worldPositionStays) {
			if (p == _parent) return;
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			bool before = gameObject.activeInHierarchy;
			if (_parent != null) _parent.children.Remove(this);
			else StandIn.roots.Remove(gameObject);
			_parent = p;
			if (p != null) p.children.Add(this);
			else StandIn.roots.Add(gameObject);
			if (worldPositionStays) {
				position = pos;
				rotation = rot;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				_localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			bool after = gameObject.activeInHierarchy;
			if (before != after) StandIn.ActiveChanged(gameObject, after);
		}

		static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

		public Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }
		public Vector3 localScale { get { return _localScale; } set { _localScale = value; } }

		public Quaternion localRotation {
			get { return _localRotation; }
			set { _localRotation = value; _eulerHint = null; }
		}

		public Quaternion rotation {
			get { return _parent == null ? _localRotation : _parent.rotation * _localRotation; }
			set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}

		public Vector3 localEulerAngles {
			get { return _eulerHint ?? _localRotation.eulerAngles; }
			set { _localRotation = Quaternion.Euler(value); _eulerHint = value; }
		}

		public Vector3 eulerAngles {
			get { return _parent == null || _parent.IsUnrotated() ? localEulerAngles : rotation.eulerAngles; }
			set {
				if (_parent == null || _parent.IsUnrotated()) localEulerAngles = value;
				else rotation = Quaternion.Euler(value);
			}
		}

		bool IsUnrotated() {
			Quaternion r = rotation;
			return Math.Abs(r.x) < 1e-6f && Math.Abs(r.y) < 1e-6f && Math.Abs(r.z) < 1e-6f;
		}

		public Vector3 lossyScale {
			get { return _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale); }
		}

		public Vector3 TransformPoint(Vector3 p) {
			Vector3 local = _localRotation * Vector3.Scale(_localScale, p) + _localPosition;
			return _parent == null ? local : _parent.TransformPoint(local);
		}

		public Vector3 InverseTransformPoint(Vector3 p) {
			if (_parent != null) p = _parent.InverseTransformPoint(p);
			p = Quaternion.Inverse(_localRotation) * (p - _localPosition);
			return new Vector3(Div(p.x, _localScale.x), Div(p.y, _localScale.y), Div(p.z, _localScale.z));
		}

		public Vector3 position {
			get { return _parent == null ? _localPosition : _parent.TransformPoint(_localPosition); }
			set { _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
		}

		public Vector3 up {
			get { return rotation * Vector3.up; }
			set { rotation = Quaternion.FromToRotation(Vector3.up, value); }
		}

		public void Rotate(Vector3 eulers) { Rotate(eulers.x, eulers.y, eulers.z); }
		public void Rotate(float x, float y, float z) { localRotation = _localRotation * Quaternion.Euler(new Vector3(x, y, z)); }

		public void RotateAround(Vector3 point, Vector3 axis, float angle) {
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}
	}

	public sealed class RectTransform : Transform
	{
		public Vector2 sizeDelta = new Vector2(100, 100);
		public Vector2 anchoredPosition {
			// anchoredPosition is just the local x and y, ignoring anchors and pivot, which Unity
			// takes into account.
			get { return localPosition; }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}
		public void GetLocalCorners(Vector3[] corners) {
			// Corners always sit around a centered pivot at plus or minus half of sizeDelta; Unity
			// derives them from the rect, so an off-center pivot shifts them.
			float hx = sizeDelta.x / 2, hy = sizeDelta.y / 2;
			corners[0] = new Vector3(-hx, -hy, 0);
			corners[1] = new Vector3(-hx, hy, 0);
			corners[2] = new Vector3(hx, hy, 0);
			corners[3] = new Vector3(hx, -hy, 0);
		}
	}
}
