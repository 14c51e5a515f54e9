// Stand-in for the engine's 2D physics bodies, colliders and collision matrix; plain contacts, not
// a physics engine. Bodies move by their velocity and gravity each fixed step. Then two enabled
// colliders on active objects meet when their boxes (bounds, rotation ignored) overlap, one of them
// has a body, their layers have the same parity and the matrix does not keep the pair apart; each
// side gets OnCollisionEnter2D, OnCollisionStay2D each step after, and OnCollisionExit2D when they
// part or a collider is disabled or destroyed. A body against a collider without a body is pushed
// back out on the side it came from, its velocity into the surface zeroed, or reflected when its
// gravityScale is 0; two bodies only get the messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Flags]
	public enum RigidbodyConstraints2D
	{
		None = 0,
		FreezePositionX = 1,
		FreezePositionY = 2,
		FreezeRotation = 4,
		FreezePosition = 3,
		FreezeAll = 7
	}

	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public float gravityScale = 1;
		public float drag;
		public RigidbodyConstraints2D constraints;

		static List<Collider2D[]> touching = new List<Collider2D[]>();
		static Dictionary<Collider2D, Bounds> lastBounds = new Dictionary<Collider2D, Bounds>(ReferenceEqualityComparer.Instance);

		internal static void Simulate(float dt) {
			var colliders = new List<Collider2D>();
			foreach (GameObject go in StandIn.SceneObjects()) {
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.components)
					if (c is Collider2D && ((Collider2D)c).enabled) colliders.Add((Collider2D)c);
				var body = go.GetComponent<Rigidbody2D>();
				if (body == null) continue;
				Vector2 v = body.velocity;
				v.y += -9.81f * body.gravityScale * dt;
				v = v * (1f / (1f + dt * body.drag));
				if ((body.constraints & RigidbodyConstraints2D.FreezePositionX) != 0) v.x = 0;
				if ((body.constraints & RigidbodyConstraints2D.FreezePositionY) != 0) v.y = 0;
				body.velocity = v;
				go.transform.position = go.transform.position + (Vector3)(v * dt);
			}
			Contacts(colliders);
		}

		static void Contacts(List<Collider2D> colliders) {
			var now = new List<Collider2D[]>();
			for (int i = 0; i < colliders.Count; i++)
				for (int j = i + 1; j < colliders.Count; j++) {
					Collider2D a = colliders[i], b = colliders[j];
					Rigidbody2D ba = a.GetComponent<Rigidbody2D>(), bb = b.GetComponent<Rigidbody2D>();
					if (ReferenceEquals(a.gameObject, b.gameObject) || ba == null && bb == null || !Physics2D.Meet(a.gameObject.layer, b.gameObject.layer) || !Overlap(a.bounds, b.bounds)) continue;
					if (bb == null) PushOut(ba, a, b);
					else if (ba == null) PushOut(bb, b, a);
					now.Add(new[] { a, b });
				}
			foreach (Collider2D[] p in touching)
				if (Find(now, p) == null) Send("OnCollisionExit2D", p);
			foreach (Collider2D[] p in now)
				Send(Find(touching, p) == null ? "OnCollisionEnter2D" : "OnCollisionStay2D", p);
			touching = now;
			lastBounds.Clear();
			foreach (Collider2D c in colliders) lastBounds[c] = c.bounds;
		}

		static bool Overlap(Bounds a, Bounds b) {
			return a.min.x < b.max.x && b.min.x < a.max.x && a.min.y < b.max.y && b.min.y < a.max.y;
		}

		static Collider2D[] Find(List<Collider2D[]> list, Collider2D[] p) {
			return list.Find(q => ReferenceEquals(q[0], p[0]) && ReferenceEquals(q[1], p[1]) || ReferenceEquals(q[0], p[1]) && ReferenceEquals(q[1], p[0]));
		}

		static void Send(string message, Collider2D[] p) {
			if (!p[0].gameObject.destroyed) p[0].gameObject.SendMessage(message, new Collision2D { gameObject = p[1].gameObject, collider = p[1] });
			if (!p[1].gameObject.destroyed) p[1].gameObject.SendMessage(message, new Collision2D { gameObject = p[0].gameObject, collider = p[0] });
		}

		/// Wholly out along the axis the body was beside the other on at the last step (the shallower
		/// overlap if both or neither), to the side it was on.
		static void PushOut(Rigidbody2D body, Collider2D mine, Collider2D other) {
			Bounds a = mine.bounds, b = other.bounds, pa, pb;
			if (!lastBounds.TryGetValue(mine, out pa)) pa = a;
			if (!lastBounds.TryGetValue(other, out pb)) pb = b;
			float dx = Math.Min(a.max.x, b.max.x) - Math.Max(a.min.x, b.min.x);
			float dy = Math.Min(a.max.y, b.max.y) - Math.Max(a.min.y, b.min.y);
			bool besideX = pa.max.x <= pb.min.x || pa.min.x >= pb.max.x, besideY = pa.max.y <= pb.min.y || pa.min.y >= pb.max.y;
			bool alongX = besideX != besideY ? besideX : dx < dy;
			Vector2 v = body.velocity;
			if (alongX) {
				if ((body.constraints & RigidbodyConstraints2D.FreezePositionX) != 0) return;
				bool right = pa.center.x > pb.center.x;
				body.transform.position += new Vector3(right ? b.max.x - a.min.x : b.min.x - a.max.x, 0, 0);
				if (right ? v.x < 0 : v.x > 0) v.x = body.gravityScale == 0 ? -v.x : 0;
			}
			else {
				bool up = pa.center.y > pb.center.y;
				body.transform.position += new Vector3(0, up ? b.max.y - a.min.y : b.min.y - a.max.y, 0);
				if (up ? v.y < 0 : v.y > 0) v.y = body.gravityScale == 0 ? -v.y : 0;
			}
			body.velocity = v;
		}
	}

	/// The project's 2D collision matrix: every layer meets every other unless a pair is ignored.
	public static class Physics2D
	{
		static HashSet<int> ignored = new HashSet<int>();

		public static void IgnoreLayerCollision(int layer1, int layer2) {
			ignored.Add(Math.Min(layer1, layer2) * 32 + Math.Max(layer1, layer2));
		}

		/// Both halves are built at the world origin; layers of the same parity are one half's.
		internal static bool Meet(int layer1, int layer2) {
			return (layer1 - layer2) % 2 == 0 && !ignored.Contains(Math.Min(layer1, layer2) * 32 + Math.Max(layer1, layer2));
		}
	}

	public class PhysicsMaterial2D : Object { }

	public abstract class Collider2D : Behaviour
	{
		public PhysicsMaterial2D sharedMaterial;
		public abstract Bounds bounds { get; }
		internal virtual bool OverlapPoint(Vector2 p) { return bounds.Contains(new Vector3(p.x, p.y, bounds.center.z)); }
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1, 1);
		public Vector2 offset;
		public override Bounds bounds {
			get {
				Vector3 s = transform.lossyScale;
				return new Bounds(transform.TransformPoint(offset), new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), 0));
			}
		}
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;
		public Vector2 offset;
		public override Bounds bounds {
			get {
				Vector3 s = transform.lossyScale;
				float r = radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)) * 2;
				return new Bounds(transform.TransformPoint(offset), new Vector3(r, r, 0));
			}
		}
		internal override bool OverlapPoint(Vector2 p) { Bounds b = bounds; return ((Vector2)b.center - p).sqrMagnitude <= b.size.x * b.size.x / 4; }
	}

	public class Collision2D
	{
		public GameObject gameObject { get; set; }
		public Transform transform { get { return gameObject.transform; } }
		public Collider2D collider { get; set; }
	}
}
