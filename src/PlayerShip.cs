/*
 * Controls the player's ship: Init tints and layers it for its side, holds fire and sets the
 * cooldown for curType; GameStart allows firing 2.5 seconds later and GameStop halts it. Each
 * Update lets the repeat executor run the fire callback at fireCD intervals, spawning the bullet
 * pattern for curType. Touching an object named "Item" switches the weapon type, while any other
 * contact explodes the ship, reports a delayed loss to the stage and destroys the ship on the next
 * Update.
 */
using UnityEngine;
using DG.Tweening;

public class PlayerShip : MonoBehaviour {


	[HideInInspector]
	StageSpace stage;


	public GameObject bulletType;
	public GameObject bullet1Type;
	public GameObject bullet2Type;
	public GameObject bullet3Type;


	bool hit = false;
	[HideInInspector]
	public int curType = 0;

	public void Init(StageSpace stage){
		this.stage = stage;

			StageUtils.SetLayer1 (stage.leftOrRight, gameObject);
		GetComponent<SpriteRenderer> ().color = StageUtils.leftRightStyleColor [stage.leftOrRight ? 0 : 1];
		fire = false;
		_Set ();
	}
	bool fire = false;
	public void GameStart(){
		DOVirtual.DelayedCall (2.5f, () => {
			fire = true;
		}).SetTarget(this);
	}
	void OnDisable(){
		DOTween.Kill (this);
	}
	public void GameStop(){
		fire = false;
	}
	 
	float fireCD = 0.0f;
	/// <summary>
	/// Maps weapon type to a cooldown in seconds; a type outside 0 to 3 keeps the previous value.
	/// </summary>
	void _Set(){
		switch (curType) {
		case 0:
			fireCD = 0.5f;
			break;
		case 1:
			fireCD = 0.1f;
			break;
		case 2://双管
			fireCD = 0.25f;
			break;
		case 3://散射
			fireCD = 0.5f;
			break;
		}
	}
	int firePoint = 0;
	AlralioRepeatExecutor re = new AlralioRepeatExecutor(false);
	// Update is called once per frame
	void Update () {
		if (hit) {
			GameObject.DestroyObject (this.gameObject);
		}
		re.OnUpdate (fireCD, () => {

			if (!fire) {
				return;
			}

			if (curType == 0) {
				var res = GameObject.Instantiate (bulletType);
				res.transform.parent = this.transform.parent;
				res.transform.name = "Bullet";
				res.transform.up = new Vector3 (0, 1, 0);
				res.transform.position = this.transform.position + new Vector3 (0, 16, 0);
				res.GetComponent<Bullet> ().Init (stage, true);
			} else if (curType == 1) {
				// One bullet per tick, cycling through four muzzles, so with the 0.1 s cooldown a
				// full sweep takes 0.4 s; firePoint 0 fires from x −12 tilted 12°, leaning
				// outward, through to x 12 tilted −12°.
				float[] pos = new float[]{ -12, -4, 4, 12 };
				float[] rotates = new float[]{ 12, 4, -4, -12 };
				var res = GameObject.Instantiate (bullet1Type);
				res.transform.parent = this.transform.parent;
				res.transform.name = "Bullet";
				res.transform.eulerAngles = new Vector3(0,0,rotates[firePoint]);
				res.transform.position = this.transform.position + new Vector3 (pos[firePoint], 16, 0);
				res.GetComponent<Bullet> ().Init (stage, true);
				firePoint = (firePoint + 1) % 4;
			} else if (curType == 2) {
				float[] pos = new float[]{ -8, 8 };
				for (int i = 0; i < pos.Length; i++) {
					var res = GameObject.Instantiate (bullet2Type);
					res.transform.parent = this.transform.parent;
					res.transform.name = "Bullet";
					res.transform.up = new Vector3 (0, 1, 0);
					res.transform.position = this.transform.position + new Vector3 (pos [i], 16, 0);
					res.GetComponent<Bullet> ().Init (stage, true);
				}
			} else if (curType == 3) {
				// Five bullets at once, fanned from 20° to −20° across 16 units.
				float[] pos = new float[]{ -8, -4, 0, 4, 8 };
				float[] rotates = new float[]{ 20, 10, 0, -10, -20 };
				for (int i = 0; i < pos.Length; i++) {
					var res = GameObject.Instantiate (bullet3Type);
					res.transform.parent = this.transform.parent;
					res.transform.name = "Bullet";
					res.transform.eulerAngles = new Vector3(0,0,rotates[i]);
					res.transform.position = this.transform.position + new Vector3 (pos [i], 16, 0);
					res.GetComponent<Bullet> ().Init (stage, true);
				}
			}

		});
	}
	void OnCollisionEnter2D(Collision2D col){
		if (col.gameObject.name == "Item") {
			// The item's type is copied before _Set so the cooldown matches the new weapon.
			curType = col.gameObject.GetComponent<SpaceItem> ().type;
			SoundCtrl.instance.PlayRight ();
			_Set ();
		} else {
			stage.CreateExplode (transform.position);
			stage.SetLose (false);
			hit = true;
			SoundCtrl.instance.PlayExp ();
		}
	}
	void _Fire(){

	}
}
