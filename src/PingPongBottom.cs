/*
 * Any collision with this object removes the colliding object through the stage and marks the
 * round as lost.
 */
using UnityEngine;

public class PingPongBottom : MonoBehaviour {
	public StagePingPong stage;

	void OnTriggerEnter2D() {
	}
	void OnCollisionEnter2D(Collision2D col) {
		stage.DeleteBall (col.gameObject);
		stage.SetLose ();
	}
}
