/*
 * Moves a particle emitter around the corners of its parent RectTransform. It starts from a chosen
 * or random corner and moves at a set or random speed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class FramePs : MonoBehaviour {
	ParticleSystem ps;
	RectTransform frame;

	Vector3[] corners = new Vector3[4];
	int cur = 0;
	float _speed = -1;

	public int startCorner = -1; // 0~3, -1为随机
	public int speed = -1;		// -1为随机，否则按该速度走动

	void Awake() {
		ps = GetComponent<ParticleSystem>();
		frame = transform.parent.GetComponent<RectTransform>();
	}

	void OnEnable() {
		ps.Play();
	}

	void Start() {

		frame.GetLocalCorners(corners);
		// Each corner is pulled 2 units inward on x and y and shifted by -0.01 on z.
		for (int i = 0; i < 4; i++) {
			if (corners[i].x > 0) {
				corners[i].x -= 2;
			}
			else {
				corners[i].x += 2;
			}
			if (corners[i].y > 0) {
				corners[i].y -= 2;
			}
			else {
				corners[i].y += 2;
			}

			corners[i] += new Vector3(0, 0, -0.01f);
		}

		if (startCorner == -1) {
			cur = UnityEngine.Random.Range(0, 4);
		}
		else {
			cur = startCorner;
		}

		transform.localPosition = corners[cur];
		ps.Play();

		if (speed == -1) {
			// This is the integer Range, so the speed is a whole number from 125 to 199 units per
			// second.
			_speed = UnityEngine.Random.Range(125, 200);
		}
		else {
			_speed = speed;
		}
	}
	
	void Update() {
		int next = (cur + 1) % 4;
		Vector3 np = Vector3.MoveTowards(transform.localPosition, corners[next], Time.deltaTime * _speed);
		// Once the emitter is within 0.1 units of the next corner, the target advances, wrapping
		// from 3 back to 0.
		if ((np - corners[next]).sqrMagnitude < 0.01f) {
			cur = next;
		}
		transform.localPosition = np;
	}
}
