using UnityEngine;
using DG.Tweening;

public class Stone : MonoBehaviour {
	

	StageSpace stage;
	[HideInInspector]
	public float speed;


	float rotate = 0f;
	/// <summary>
	/// Received through StageSpace's BroadcastMessage, so falling rocks speed up with difficulty.
	/// </summary>
	void MB_UpgradeDiffcult(float newSpeed){
		speed = newSpeed;
	}
	bool hit = false;
	public void Hit(){
		hit = true;
	}
	public void Init(StageSpace stage, float speed){
		this.stage = stage;
		this.speed = speed;
		StageUtils.SetLayer3 (stage.leftOrRight, gameObject);
		// Spin speed of 0 to 45 degrees per second, picked once.
		rotate = Random.Range (0f, 45f);
	}
	
	// Update is called once per frame
	void Update () {
		if (!stage.IsStart ()) {
			return;
		}
		if (hit) {
			GameObject.DestroyObject (this.gameObject);
			return;
		}
		transform.position -= new Vector3 (0, Time.deltaTime * speed, 0);
		GetComponent<Transform> ().Rotate (0, 0, rotate * Time.deltaTime);

		// A rock reaching the bottom is only removed; unlike an enemy, it never ends the stage.
		if (transform.position.y < stage.GetBottom () - 32) {
			GameObject.DestroyObject (this.gameObject);
		}
	}
	/// <summary>
	/// The first collision explodes the rock; it is removed on the next Update.
	/// </summary>
	void OnCollisionEnter2D(Collision2D col){
		if (hit) {
			return;
		}
		stage.CreateExplode (transform.position);
		hit = true;
		SoundCtrl.instance.PlayExp ();
	}
}
