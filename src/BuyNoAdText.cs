/*
 * Shows a no-ad hint for 5 seconds, or until the shop menu opens. It then fades itself and its
 * first child's Image over one second and deactivates. It hides at once whenever NoAd is 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuyNoAdText : MonoBehaviour {

	private bool startFade = false;
	private float timer;

	void OnEnable() {
		if (PlayerPrefs.GetInt("NoAd", 0) == 1) {
			gameObject.SetActive(false);
			return;
		}
		Invoke("_Hide", 5f);
		startFade = false;
	}

	void OnDisable() {
		// Cancels a pending fade so the next enable starts a fresh 5 second wait.
		CancelInvoke("_Hide");
	}

	void _Hide() {
		startFade = true;
		timer = 1;
	}

	void Start() {
	
	}
	
	void Update() {
		if (startFade) {
			timer -= Time.deltaTime;
			GetComponent<Text>().color = new Color(GetComponent<Text>().color.r, GetComponent<Text>().color.g, GetComponent<Text>().color.b, timer);
			transform.GetChild(0).GetComponent<Image>().color = new Color(transform.GetChild(0).GetComponent<Image>().color.r, transform.GetChild(0).GetComponent<Image>().color.g, transform.GetChild(0).GetComponent<Image>().color.b, timer);
			if (timer < 0) {
				gameObject.SetActive(false);
			}
		}

		// The !startFade check stops the timer from being reset to 1 on every frame the shop is
		// open.
		if (MenuMain.inst && MenuMain.inst.shopMenu.activeInHierarchy && !startFade) {
			_Hide();
		}

		if (PlayerPrefs.GetInt("NoAd", 0) == 1) {
			gameObject.SetActive(false);
		}
	}
}
