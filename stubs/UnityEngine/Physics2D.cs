// Stand-in for the engine's 2D physics bodies and colliders. Bodies move by their velocity and
// gravity each fixed step; collisions are not detected (the engine's physics is not rebuilt), so
// the host sends OnCollisionEnter2D and the like to the game's objects itself.
using System;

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

		internal static void Simulate(float dt) {
			foreach (GameObject go in StandIn.SceneObjects()) {
				var body = go.GetComponent<Rigidbody2D>();
				if (body == null || !go.activeInHierarchy) continue;
				Vector2 v = body.velocity;
				v.y += -9.81f * body.gravityScale * dt;
				v = v * (1f / (1f + dt * body.drag));
				if ((body.constraints & RigidbodyConstraints2D.FreezePositionX) != 0) v.x = 0;
				if ((body.constraints & RigidbodyConstraints2D.FreezePositionY) != 0) v.y = 0;
				body.velocity = v;
				go.transform.position = go.transform.position + (Vector3)(v * dt);
			}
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
