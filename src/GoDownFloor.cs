using System;
using UnityEngine;

/// <summary>
/// One floor of StageGoDown, tagged Floor. It rises by transform while the stage runs and removes
/// itself once it passes the top. GoDownMan reads its type for the conveyor push and the jump. A
/// crash floor breaks 0.3 s after the runner lands on it: it loses its collider and sprite but
/// keeps rising, because the stage spawns rows from, and respawns the runner on, its newest floor.
/// </summary>
public class GoDownFloor : MonoBehaviour
{
	public enum Type
	{
		Normal,
		MoveLeft,
		MoveRight,
		MoveLeftFast,
		MoveRightFast,
		JumpUp,
		Crash
	}

	public Type type;

	public float speed;

	private StageGoDown stage;

	private bool crashed;

	public void Init(StageGoDown s, float speed)
	{
		this.stage = s;
		this.speed = speed;
	}

	/// <summary>
	/// Receives the stage's difficulty broadcast, so a floor already rising speeds up with the
	/// stage.
	/// </summary>
	private void MB_UpgradeDiffcult(float newSpeed)
	{
		this.speed = newSpeed;
	}

	private void FixedUpdate()
	{
		// The same test and step as GoDownMan's lift, so a runner standing here keeps its height
		// on the floor.
		if (!this.stage.IsStart())
		{
			return;
		}
		base.transform.position += new Vector3(0f, this.speed * Time.fixedDeltaTime, 0f);
		if (base.transform.position.y > this.stage.top)
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}

	private void OnCollisionEnter2D(Collision2D coll)
	{
		if (this.type == GoDownFloor.Type.Crash && !this.crashed && coll.gameObject.GetComponent<GoDownMan>() != null)
		{
			this.crashed = true;
			base.Invoke("_Crash", 0.3f);
		}
	}

	private void _Crash()
	{
		SoundCtrl.instance.PlayCrash();
		base.GetComponent<BoxCollider2D>().enabled = false;
		base.GetComponent<SpriteRenderer>().enabled = false;
	}
}
