using UnityEngine;

/// <summary>
/// Flies in from the right at the stage's speed. A bird shot down hp times dies; one that reaches
/// the left border loses the stage.
/// </summary>
public class Bird : MonoBehaviour {

	StageBirdShooter stage;
	float speed;
	public int hp = 1;

	/// <summary>
	/// Received through StageBirdShooter's BroadcastMessage, so birds already flying speed up too.
	/// </summary>
	void MB_UpgradeDiffcult(float newSpeed) {
		speed = newSpeed;
	}

	public void Init(StageBirdShooter stage, float speed, bool leftOrRight) {
		this.stage = stage;
		this.speed = speed;
	}

	void Update() {
		if (StageUtils.IsStageStop(stage)) {
			return;
		}
		transform.position -= new Vector3(Time.deltaTime * speed, 0, 0);
		if (transform.position.x < stage.left) {
			stage.SetLose();
			GameObject.DestroyObject(this.gameObject);
		}
	}

	void OnCollisionEnter2D(Collision2D col) {
		if (hp <= 0 || col.transform.name != "Bullet") {
			return;
		}
		hp -= 1;
		if (hp > 0) {
			SoundCtrl.instance.PlayBirdHit();
		} else {
			SoundCtrl.instance.PlayBirdDie();
			GameObject.DestroyObject(this.gameObject);
		}
	}
}
