/*
 * After Reappear is called, dips the alpha of the Image on this GameObject and brings it back.
 * Update drives the effect each frame and restores full opacity at the end.
 */
using UnityEngine;

using UnityEngine.UI;

public class UIEffect : MonoBehaviour {

	enum EffectType {
		None,
		Reappear
    }

	EffectType type = EffectType.None;
	float duration;

	float timer = 0;
	public void Appear() {
	}
	public void Reappear(float time = 0.1f) {
		duration = time;
		timer = 0;
		type = EffectType.Reappear;
	}

	// Update is called once per frame
	void Update () {
		// With duration 0.1, alpha falls from 1 at timer 0 to 0.75 at 0.05, climbs back to 0.875
		// at 0.075, and is set to 1 once timer passes 0.1.
		if (type == EffectType.Reappear) {
			if (timer > duration/2) {
				float progress = (timer-duration/2)/(duration/2);

				var c = GetComponent<Image>().color;
				c.a = 0.75f + progress/4;
				GetComponent<Image>().color = c;
			} else {
				float progress = 1.0f- timer/(duration/2);
				var c = GetComponent<Image>().color;
				c.a = 0.75f + progress/4;
				GetComponent<Image>().color = c;
			}
			timer += Time.deltaTime;
			if ( timer > duration ) {
				type = EffectType.None;
				timer = 0;
				var c = GetComponent<Image>().color;
				c.a = 1;
				GetComponent<Image>().color = c;
			}

		}
	}
}
