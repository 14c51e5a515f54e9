using UnityEngine;

public class SpaceItem : MonoBehaviour {
	

	public int type = 0;

	public void Init(StageSpace stage){
		// Falls at a fixed 100 units per second whatever the difficulty.
		GetComponent<Rigidbody2D> ().velocity = new Vector3 (0, -100, 0);
		StageUtils.SetLayer4 (stage.leftOrRight, gameObject);
	}

	// Use this for initialization
	void Start () {

	}
	bool hit = false;
	// Update is called once per frame
	void Update () {
		// Removed on the Update after its first collision.
		if (hit) {
			GameObject.DestroyObject (this.gameObject);
		}
	}
	void OnCollisionEnter2D(Collision2D col){
		if (hit) {
			return;
		}
		hit = true;

	}


}
