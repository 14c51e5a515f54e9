/*
 * Shows purchase progress in one Text: each method swaps in a localized message, coloured green
 * while purchasing or finished and orange on failure.
 */
using UnityEngine;
using UnityEngine.UI;

public class InGameGiftWindow : MonoBehaviour {
	public Text text;
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void InPruchase() {
		text.text = Lang.Get("UI_InGamePurchasing");
		text.color = new Color(133/255f, 230/255f, 0/255f);
	}

	public void FinishPruchase() {
		text.text = Lang.Get("UI_PurchaseFinish");
		text.color = new Color(133/255f, 230/255f, 0/255f);
	}

	public void FailPruchase() {
		text.text = Lang.Get("UI_PurchaseFail");
		text.color = new Color(255/255f, 170/255f, 0/255f);
	}
}
