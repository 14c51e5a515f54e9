/*
 * Bobs the object up from its start position by 0 to 0.1 units, repeating every second.
 */
using UnityEngine;

public class HandPoint : MonoBehaviour {
	float y;
	float x;

	void Start() {
		y = transform.position.y;
		x = transform.position.x;
	}
	
	void Update() {
		transform.position = new Vector3(x, y + (Mathf.PingPong(Time.time, 0.5f)) * 0.2f, transform.position.z);
	}
}
