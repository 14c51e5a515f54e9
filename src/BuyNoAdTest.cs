/*
 * Refreshes a no-ad test panel from PlayerPrefs each time it is enabled. A computed state picks
 * the button and description texts. The saved star count fills three star images, and the saved
 * record fills the best-score text.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class BuyNoAdTest : MonoBehaviour {
	public GameObject button;
	public Text desc;
	public Text buttonText;
	public Transform level;
	public Sprite starSprite;
	public Sprite starSpriteEmpty;


	private int state; // 0, not pass; 1, pass; 2, bought

	public void SetState() {
		int star = PlayerPrefs.GetInt("BuyNoAdTestStar", 0);
		int record = PlayerPrefs.GetInt("BuyNoAdTestRecord", 0);
		// NoAd takes priority over stars. For example, NoAd 0 with 3 or more stars gives state 1,
		// and with 2 stars gives state 0.
		if (PlayerPrefs.GetInt("NoAd", 0) == 1) {
			state = 2;
		}
		else if (star >= 3) {
			state = 1;
		}
		else {
			state = 0;
		}

		if (state == 2) {
			button.SetActive(true);
			button.GetComponent<Button>().interactable = false;
			buttonText.text = Lang.Get("TakeBuyNoAd");
			desc.text = Lang.Get("BuyNoAdTestBought");
		}
		else if (state == 1) {
			button.SetActive(true);
			buttonText.text = Lang.Get("TakeBuyNoAd");
			desc.text = Lang.Get("BuyNoAdTestPassed");
		}
		else if (state == 0) {
			button.SetActive(true);
			buttonText.text = Lang.Get("StartBuyNoAdTest");
			desc.text = Lang.Get("BuyNoAdTestNoPass");
		}

		if (star > 0) {
			// With star 2, stars 0 and 1 get starSprite and star 2 gets the empty sprite. The Min
			// keeps counts above 3 within the three images.
			for (int i = 0; i < Mathf.Min(star, 3); i++) {
				level.GetChild(1).GetChild(i).GetComponent<Image>().sprite = starSprite;
			}
			for (int i = star; i < 3; i++) {
				level.GetChild(1).GetChild(i).GetComponent<Image>().sprite = starSpriteEmpty;
			}
		}
		else {
			level.GetChild(0).GetComponent<Image>().color = Color.white;
			for (int i = 0; i < 3; i++) {
				level.GetChild(1).GetChild(i).GetComponent<Image>().sprite = starSpriteEmpty;
			}
		}

		if (record > 0) {
			// The Best label is drawn 10 points smaller than the text's own font size, for example
			// 30 for a size 40 text.
			int recordFontsize = level.GetChild(2).GetComponent<Text>().fontSize - 10;

			level.GetChild(2).GetComponent<Text>().text = String.Format("<size={0}>{1}:</size> {2}", recordFontsize, Lang.Get("Best"), record.ToString());
		}
		else {
			level.GetChild(2).GetComponent<Text>().text = "--";
		}
	}

	void OnEnable() {
		SetState();
	}
	
	void Start() {
	
	}
	
	void Update() {
	
	}
}
