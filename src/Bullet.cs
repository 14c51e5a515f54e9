/*
 * Moves a fired projectile and removes it: Init sets its Rigidbody2D velocity along its current
 * facing, and Update destroys it after any collision or once it is more than 50 units past a stage
 * edge.
 */
using UnityEngine;

public class Bullet : MonoBehaviour {


	// Use this for initialization
	void Start () {
	}

	public bool isPlayer = false;
	StageSpace stage;

	/// <summary>
	/// Callers must set the bullet's facing before calling this, since the velocity is taken from
	/// transform.up at this moment.
	/// </summary>
	public void Init(StageSpace stage, bool isPlayer){
		this.stage = stage;
		this.isPlayer = isPlayer;
		this.GetComponent<Rigidbody2D> ().velocity = transform.up * speed;
		if (isPlayer) {
			StageUtils.SetLayer2 (stage.leftOrRight, gameObject);
			GetComponent<SpriteRenderer> ().color = StageUtils.leftRightStyleColor [stage.leftOrRight ? 0 : 1];
		} else {
			StageUtils.SetLayer4 (stage.leftOrRight, gameObject);
		}
	}

	public float speed = 400.0f;
	public bool rotate = false;
	// Update is called once per frame
	void Update () {
		if (this.stage == null || !stage.IsStart ()) {
			return;
		}
		if (hit || transform.position.y > stage.top + 50 || transform.position.y < stage.bottom - 50 || transform.position.x > stage.right + 50 || transform.position.x < stage.left - 50) {
			GameObject.DestroyObject (this.gameObject);
		}
		if(rotate){
			transform.eulerAngles += new Vector3 (0, 0, Time.deltaTime * 360);
		}

	}
	bool hit = false;
	void OnCollisionEnter2D(Collision2D col){
		if (hit) {
			return;
		}
		hit = true;
	}
}
