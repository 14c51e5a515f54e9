/*
 * Drives a 2D ball's speed on every physics step. SlowDown, StarAddMode and the collision
 * callbacks set the state that FixedUpdate reads: speed, superSpeed, superMode, slowDown and
 * shakeTimer. Leaving a collision with "UncleBat", or with "Bat" while in star mode, picks a
 * random super mode that sets the speed, direction and shake of the next flight. SetSpeed should
 * be called first, because every target speed is derived from speed. While col shows a live
 * contact, FixedUpdate leaves the velocity to the physics solver.
 */
using UnityEngine;

public class Ball : MonoBehaviour {

	public GameObject ps;
	public GameObject psLong;

	float speed;

	[HideInInspector]
	public IStage stage;

	float slowDownRate = 0.6f;
	bool slowDown;
	float slowAccel;

	Vector2 curDir;
	float oldY = 1;
	int col;
	bool inCol;

	float superSpeed;
	float shakeDuration;
	float shakeTimer;

	/// <summary>
	/// Does nothing if a slow-down is already running. Otherwise it scales the current velocity by
	/// the rate (rate 0.6 turns a length of 10 into 6) and schedules _SlowCover after time seconds
	/// to end it.
	/// </summary>
	public void SlowDown(float slowDownRate, float time) {
		if (slowDown) {
			return;
		}

		slowDown = true;
		this.slowDownRate = slowDownRate;
		oldColor = GetComponent<Quad> ().material.color;

		// s = v0 * t + 1/2 * a * t^2
		// s = slowDownRate * speed
		// v = speed
		// t = t

		slowAccel = (1 - slowDownRate) * speed / time;

		{
			var rigid = GetComponent<Rigidbody2D> ();
			var v = (Vector3)rigid.velocity;
			rigid.velocity = v.normalized * v.magnitude * slowDownRate;
		}

		// The string must match the method name exactly, or the slow-down never ends on its own.
		Invoke ("_SlowCover", time);
	}

	void Start() {
		ps.SetActive (true);
		psLong.SetActive (false);
	}

	bool starAddMode;
	/// <summary>
	/// Nothing shown clears starAddMode, so once called, every later step runs the star branch of
	/// FixedUpdate.
	/// </summary>
	public void StarAddMode() {
		starAddMode = true;

		ps.SetActive (false);
		psLong.SetActive (true);

		var rigid = GetComponent<Rigidbody2D>();

		var v = (Vector3)rigid.velocity;
		v.Normalize ();
		superMode = 1;
		superSpeed = speed + 80;
		rigid.velocity = v * superSpeed;
	}

    void _SlowCover() {
		if (slowDown) {
			slowDown = false;
		}
	}

	public void SetSpeed(float speed) {
		this.speed = speed;
	}

	float yChangeTimer;
	Color oldColor;

	void FixedUpdate() {
		// col is raised on collision enter and lowered on exit, so speed control pauses during
		// contact.
		if (col > 0) {
			return;
		}

		if (stage != null && StageUtils.IsStageStop (stage)) {
			GetComponent<Rigidbody2D> ().velocity = Vector3.zero;
			return;
		}

		var rigid = GetComponent<Rigidbody2D>();

		// The heading is only recorded above speed 3 (squared speed 9), so curDir keeps a usable
		// direction for restarting a nearly stopped ball.
		if (rigid.velocity.sqrMagnitude > 9.0f) {
			curDir = rigid.velocity.normalized;
		}

		if (starAddMode) {
			if (slowDown) {
				var v = (Vector3)rigid.velocity;
				rigid.velocity = v.normalized * slowDownRate * speed;
			} else {
				var superSpeed = speed;
				if (this.superMode == 2) {
					superSpeed = this.superSpeed;
					if (rigid.velocity.y < 0) {
						var stageP = (StagePingPong)stage;
						if (stageP != null) {
							// This is the height 60% of the way from bottom to top, for example 6
							// when bottom is 0 and top is 10.
							var yDepth = (stageP.top - stageP.bottom) * 0.6f + stageP.bottom;
							if (transform.position.y < yDepth) {
								// A Bat hit in star mode sets -9999 here, so the first step below
								// yDepth launches a fresh random downward direction.
								if (shakeTimer < -1000) {
									var zv = new Vector3 (UnityEngine.Random.Range (0.9f, 1.0f) * (UnityEngine.Random.Range (0, 2) == 0 ? -1 : 1), -0.6f, 0);
									zv.Normalize ();
									rigid.velocity = zv * superSpeed;
									shakeTimer = shakeDuration;
								}

								// After that, the x direction flips every shakeDuration seconds
								// while the ball falls below yDepth.
								shakeTimer -= Time.deltaTime;
								if (shakeTimer < 0) {
									shakeTimer = shakeDuration;
									rigid.velocity = new Vector2 (-rigid.velocity.x, rigid.velocity.y);
									shakeTimer = shakeDuration;
								}
							}
						}
					}
				} else if (this.superMode == 1) {
					superSpeed = this.superSpeed;
				}

				// Speed is only corrected when the squared speed misses the target by more than 9.
				// With a target of 20 (400), a squared speed of 405 is left alone.
				if (Mathf.Abs (rigid.velocity.SqrMagnitude () - superSpeed * superSpeed) > 9) {
					if (rigid.velocity.sqrMagnitude > 9) {
						var v = (Vector3)rigid.velocity;
						v.Normalize ();
						rigid.velocity = v * superSpeed;
					} else {
						rigid.velocity = curDir * superSpeed;
					}
				}
			}

			return;
		}

		if (slowDown) {
			var v = (Vector3)rigid.velocity;
			rigid.velocity = v.normalized * slowDownRate * speed;
		} else {
			var superSpeed = speed;

			if (superMode == 0) {
				superSpeed = speed;
			}
			else if (superMode == 1) {
				superSpeed = this.superSpeed;
			}
			else if (superMode == 2) {
				superSpeed = this.superSpeed;
			}
			else {
				superSpeed = this.superSpeed;
				shakeTimer -= Time.deltaTime;

				if (shakeTimer < 0) {
					rigid.velocity = new Vector2 (-rigid.velocity.x, rigid.velocity.y);
					shakeTimer = shakeDuration;
				}
			}

			if (Mathf.Abs (rigid.velocity.SqrMagnitude () - superSpeed * superSpeed) > 9) {
				if (rigid.velocity.sqrMagnitude > 9) {
					var v = (Vector3)rigid.velocity;
					v.Normalize ();
					rigid.velocity = v * superSpeed;
				} else {
					rigid.velocity = curDir * superSpeed;
				}
			}
		}
	}
	int superMode = 0;

	void OnCollisionEnter2D(Collision2D coll) {
		// Hitting the bat ends a slow-down early and restores the color saved in SlowDown.
		if (coll.gameObject.name == "Bat" && slowDown) {
			slowDown = false;
			CancelInvoke ("_SlowCover");
			GetComponent<Quad> ().material.color = oldColor;
		}

		col++;
	}
	void OnCollisionExit2D(Collision2D coll) {
		col--;

		SoundCtrl.instance.PlayPingpong();

		var rigid = GetComponent<Rigidbody2D> ();

		if (coll.gameObject.name == "UncleBat") {
			ps.SetActive (false);
			psLong.SetActive (true);

			// The integer Random.Range excludes its upper bound, so this picks mode 1, 2 or 3.
			superMode = UnityEngine.Random.Range (1, 4);

			if (superMode == 1) {
				superSpeed = speed + 60;
				// The x part gets a random size and sign, y is fixed downward, and the vector is
				// normalized so superSpeed alone sets the length.
				var v = new Vector3 (UnityEngine.Random.Range (0.6f, 1.4f) * (UnityEngine.Random.Range (0, 2) == 0 ? -1 : 1), -0.8f, 0);
				v.Normalize ();
				rigid.velocity = v * superSpeed;
			} else if (superMode == 2) {
				superSpeed = speed + 30;
				var v = new Vector3 (UnityEngine.Random.Range (0.8f, 1.2f) * (UnityEngine.Random.Range (0, 2) == 0 ? -1 : 1), -0.35f, 0);
				v.Normalize ();
				rigid.velocity = v * superSpeed;
			} else {
				superSpeed = speed * 0.8f;
				shakeDuration = UnityEngine.Random.Range (0.5f, 0.6f);
				shakeTimer = shakeDuration;
				var v = new Vector3 (UnityEngine.Random.Range (0.9f, 1.0f) * (UnityEngine.Random.Range (0, 2) == 0 ? -1 : 1), -0.6f, 0);
				v.Normalize ();
				rigid.velocity = v * superSpeed;
			}

		} else if (coll.gameObject.name == "Bat") {
			superMode = 0;

			var v = (Vector3)rigid.velocity;
			v.Normalize ();
			if (starAddMode) {
				ps.SetActive (false);
				psLong.SetActive (true);

				// Picks mode 1 or 2 only; the shake of mode 2 starts in FixedUpdate.
				superMode = UnityEngine.Random.Range (1, 3);
				if (superMode == 1) {
					superSpeed = speed + 80;
					rigid.velocity = v * superSpeed;
				} else {
					superSpeed = speed * 0.8f;
					shakeDuration = UnityEngine.Random.Range (0.5f, 0.6f);
					shakeTimer = -9999;
				}
			} else {
				rigid.velocity = v * speed;
				ps.SetActive (true);
				psLong.SetActive (false);
			}
		}
	}
	void OnCollisionStay2D() {
		inCol = true;
	}
}
