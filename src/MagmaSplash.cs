/*
 * Every 2 or 3 seconds, places the sprite at y -6 with a random x and scale and tweens it upward.
 * When the tween completes, it plays the particles and hides the sprite.
 */
using System;
using System.Collections;
using UnityEngine;

public class MagmaSplash : MonoBehaviour {
	public ParticleSystem ps;
	public SpriteRenderer spriteRenderer;

	void Awake() {
		spriteRenderer.gameObject.SetActive(false);
		ps.Stop();
	}

	void Start() {
		StartCoroutine(_Splash());
	}

	IEnumerator _Splash() {
		yield return new WaitForSeconds(UnityEngine.Random.Range(2, 4));
		while (true) {
			Play();
			yield return new WaitForSeconds(UnityEngine.Random.Range(2, 4));
		}
	}

	void Play() {
		spriteRenderer.gameObject.SetActive(true);
		transform.localPosition = new Vector3(UnityEngine.Random.Range(-8, 8), -6, 10);
		float k = UnityEngine.Random.Range(0.6f, 1.4f);
		transform.localScale = new Vector3(k, k, 1);

		// Stops any running tween first, so an unfinished move does not keep running alongside the
		// new one.
		iTween.Stop(gameObject);
		iTween.MoveTo(gameObject, iTween.Hash("y", UnityEngine.Random.Range(-4, -2), "time", UnityEngine.Random.Range(1, 2), "easetype", iTween.EaseType.linear, "oncomplete", "_OnComplete"));
	}

	void _OnComplete() {
		ps.Play();
		spriteRenderer.gameObject.SetActive(false);
	}
}
