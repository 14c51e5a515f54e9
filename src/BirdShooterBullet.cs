using UnityEngine;

/// <summary>
/// Flies straight along the turret's direction; any collision spends it, and it is removed once
/// it leaves the stage.
/// </summary>
public class BirdShooterBullet : MonoBehaviour {

	public float speed = 300f;
	StageBirdShooter stage;
	Vector3 dir;
	bool hit = false;

	public void Init(StageBirdShooter stage, bool leftOrRight, Vector3 dir) {
		this.stage = stage;
		this.dir = dir.normalized;
		transform.up = dir;
		GetComponent<SpriteRenderer>().color = StageUtils.leftRightStyleColor[leftOrRight ? 0 : 1];
	}

	void Update() {
		if (StageUtils.IsStageStop(stage)) {
			return;
		}
		Vector3 p = transform.position;
		if (hit || p.y > stage.top + 50 || p.y < stage.bottom - 50 || p.x > stage.right + 50 || p.x < stage.left - 50) {
			GameObject.DestroyObject(this.gameObject);
			return;
		}
		transform.position += dir * speed * Time.deltaTime;
	}

	void OnCollisionEnter2D(Collision2D col) {
		hit = true;
	}
}
