/*
 * Show opens this window for 1.8 seconds and hides the scanline object. The window fades during
 * its last half second, and then Hide deactivates it and brings the scanline back.
 */
using UnityEngine;
using UnityEngine.UI;

public class FirstWindow : MonoBehaviour {
	public GameObject scanline;

	bool show = false;
	/// <summary>
	/// This start value matters only until Show sets show, because Update does nothing before that.
	/// </summary>
	float timer = 1000;

	void Start() {
	
	}
	
	void Update() {
		if (show) {
			timer -= Time.deltaTime;
			if (timer < 0) {
				Hide();
			}

			if (timer < 0.5f) {
				for (int i = 0; i < transform.childCount; i++) {
					if (transform.GetChild(i).GetComponent<Text>() != null) {
						Color c = transform.GetChild(i).GetComponent<Text>().color;
						// Alpha scales from 1 to 0 over the last 0.5 s; for example, a timer of
						// 0.25 gives 0.5. Only Text or Image children are faded.
						c.a = timer / 0.5f;
						transform.GetChild(i).GetComponent<Text>().color = c;
					}
					else if (transform.GetChild(i).GetComponent<Image>() != null) {
						Color c = transform.GetChild(i).GetComponent<Image>().color;
						c.a = timer / 0.5f;
						transform.GetChild(i).GetComponent<Image>().color = c;
					}
				}
			}
		}
	}

	public void Hide() {
		gameObject.SetActive(false);
		scanline.SetActive(true);
	}

	public void Show() {
		timer = 1.8f;
		show = true;
		gameObject.SetActive(true);
		scanline.SetActive(false);
		// Children faded out by an earlier show start opaque again.
		for (int i = 0; i < transform.childCount; i++) {
			Graphic g = transform.GetChild(i).GetComponent<Graphic>();
			if (g != null) {
				Color c = g.color;
				c.a = 1;
				g.color = c;
			}
		}
	}

}
