/*
 * Drives a descending enemy: Init records its tint and stage, collects child transforms named "F"
 * as muzzles, and, if it has a bullet prefab, starts _Fire after 3 seconds, repeating every
 * fireCD. Update moves it down at speed, calls an immediate loss once it is within 16 units of the
 * stage bottom, and destroys it at zero hp or 32 units below the bottom. Only collisions with
 * objects named "Bullet" cost hp; the last point spawns explosions and maybe an item, and earlier
 * ones flash the sprite yellow.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;

public class EnemyShip : MonoBehaviour {


	StageSpace stage;
	[HideInInspector]
	public float speed;

	public GameObject bulletType;
	public int hp;
	public bool isBig;
	bool hit = false;
	Color color;
	/// <summary>
	/// Reached by the stage's BroadcastMessage when difficulty rises, so ships already falling
	/// speed up too.
	/// </summary>
	void MB_UpgradeDiffcult(float newSpeed){
		speed = newSpeed;
	}
	public void Hit(){
		hit = true;
	}
	List<Transform> firePoints = new List<Transform> ();
	public float fireCD = 1;
	public int fireCount = 1;

	public void Init(StageSpace stage, float speed){
		color = GetComponent<SpriteRenderer> ().color;
		this.stage = stage;
		this.speed = speed;
		StageUtils.SetLayer3 (stage.leftOrRight, gameObject);
		if (bulletType != null) {
			InvokeRepeating ("_Fire", 3, fireCD);
		}
		for(int i=0;i<transform.childCount;i++){
			if (transform.GetChild (i).name == "F") {
				firePoints.Add (transform.GetChild (i));
			}
		}
	}

	// Update is called once per frame
	void Update () {
		if (!stage.IsStart ()) {
			return;
		}
		if (hp <= 0) {
			GameObject.DestroyObject (this.gameObject);
			return;
		}
		transform.position -= new Vector3 (0, Time.deltaTime * speed, 0);
		if (transform.position.y < stage.GetBottom () + 16) {
			stage.SetLose (true);
		}
		if (transform.position.y < stage.GetBottom () - 32) {
			GameObject.DestroyObject (this.gameObject);
		}
	}
	void OnCollisionEnter2D(Collision2D col){
		if (col.transform.name == "Bullet") {
			hp -= 1;
			if (hp <= 0) {
				if (isBig) {
					stage.CreateExplodeBig (transform.position);
				} else {
					stage.CreateExplode (transform.position);
				}
				SoundCtrl.instance.PlayExp();
				stage.CreateItem (transform.position, isBig);
			} else {
				DOTween.Kill(this);
				
				SoundCtrl.instance.PlayHit ();
				stage.CreateHit (col.transform.position);
				// Tweens 0 to 1 over 0.1 s and yoyos once, a 0.2 s flash; killing a running flash
				// first and restoring the color in OnKill keeps repeated hits from leaving the
				// sprite yellow.
				DOVirtual.Float(0,1,0.1f,(f)=>{
					GetComponent<SpriteRenderer>().color = Color.Lerp(color, Color.yellow, f);
				}).SetTarget(this).SetLoops(2, LoopType.Yoyo).OnKill(()=>{
					GetComponent<SpriteRenderer>().color = color;
				});
			}
		}
	}

	void OnDisable(){
		DOTween.Kill (this);
	}

	void _Fire(){
		foreach (Transform f in firePoints) {
			for (int i = 0; i < fireCount; i++) {
				if (i == 0) {
					var res = GameObject.Instantiate (bulletType);
					res.transform.parent = this.transform.parent;
					res.transform.name = "Bullet";
					res.transform.up = f.up;
					res.transform.position = f.position;
					res.GetComponent<Bullet> ().Init (stage, false);
				} else {
					DOVirtual.DelayedCall (0.25f*i, () => {
						var res = GameObject.Instantiate (bulletType);
						res.transform.parent = this.transform.parent;
						res.transform.name = "Bullet";
						res.transform.up = f.up;
						res.transform.position = f.position;
						res.GetComponent<Bullet> ().Init (stage, false);
					}).SetTarget (this);
				}
			}
		}
	}
}
