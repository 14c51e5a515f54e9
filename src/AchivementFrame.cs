/*
 * Drives an achievement list panel in which each child object is named after an achievement. That
 * name is the key for Achivement lookups, for Lang text keys and for the AchivementType enum.
 * SetState restyles every child as completed or in progress. SetCurAchivement fills the shared
 * detail texts for one entry and moves the highlight to it, keeping the parsed type in curAchType
 * for OnClickStart. Start selects the first child.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class AchivementFrame : MonoBehaviour {
	public Text dateText;
	public Text descText;

	public Text unlockText;
	public Image unlockImage;

	public GameObject loading;

	/// <summary>
	/// Holds the highlighted child and its parsed type. Both change only when the entry's name
	/// parses as an AchivementType.
	/// </summary>
	private Transform curChild;
	private AchivementType curAchType = AchivementType.None;
	

	void Awake() {
		
	}

	public void SetState() {
		Achivement.GetAchivementFromStat();

		// Each child is expected to have a completed icon at GetChild(0).GetChild(0), a
		// not-completed icon at GetChild(0).GetChild(1) and a Text at GetChild(2). Children whose
		// names start with None are skipped.
		for (int i = 0; i < transform.childCount; i++) {
			Transform c = transform.GetChild(i);
			if (c.name.StartsWith("None")) {
				continue;
			}

			bool achived;
			int month;
			int day;
			Achivement.GetInfo(c.name, out achived, out month, out day);
			if (achived) {
				c.GetChild(0).GetChild(0).gameObject.SetActive(true);
				c.GetChild(0).GetChild(1).gameObject.SetActive(false);
				c.GetChild(2).gameObject.GetComponent<Text>().text = "<color=#A1FFA1FF>" + Lang.Get("Ach_" + c.name) + "</color>\n<size=30>" + Lang.Get("UI_AchComplete") + "</size>";
				c.GetChild(2).GetComponent<Text>().color = MenuMain.inst.colorActive;
			}
			else {
				String progress = Achivement.GetProgress(c.name);
				c.GetChild(0).GetChild(1).gameObject.SetActive(true);
				c.GetChild(0).GetChild(1).gameObject.GetComponent<Image>().color = MenuMain.inst.colorDisable;
				c.GetChild(0).GetChild(0).gameObject.SetActive(false);
				c.GetChild(2).gameObject.GetComponent<Text>().text = "<color=#1A6D00FF>" + Lang.Get("Ach_" + c.name) + "</color>\n<size=30>" + progress + "</size>";
				c.GetChild(2).GetComponent<Text>().color = MenuMain.inst.colorDisable;
			}
		}

	}
	
	void Start() {
		SetCurAchivement(transform.GetChild(0).name, transform.GetChild(0));
	}

	public void SetColor(Transform child, bool select) {
		if (select) {
			child.GetComponent<Image>().color = MenuMain.inst.colorHighlignt2;
			child.GetChild(0).GetComponent<Image>().color = MenuMain.inst.colorHighlight;
			child.GetChild(2).GetComponent<Text>().color = MenuMain.inst.colorHighlight;
		}
		else {
			child.GetComponent<Image>().color = MenuMain.inst.colorActive;
			child.GetChild(0).GetComponent<Image>().color = MenuMain.inst.colorActive;
			child.GetChild(2).GetComponent<Text>().color = MenuMain.inst.colorActive;
		}
	}

	public void SetCurAchivement(string name, Transform who) {
		bool achived;
		int month;
		int day;
		string date;
		Achivement.GetInfo(name, out achived, out month, out day, out date);
		if (name == "NoAd") {
			unlockText.text = Lang.Get("UI_AchNoAdUnlock");
			unlockImage.gameObject.SetActive(false);
			unlockText.fontSize = 32;
			if (!MenuMain.enablePurchase && Lang.Has("Acd_NoAd_DisablePurchase")) {
				descText.text = Lang.Get("Acd_NoAd_DisablePurchase");
			}
			else {
				descText.text = Lang.Get("Acd_NoAd");
			}
		}
		else {
			String iconName = LevelDefine.GetUnlockStageIconName(name);
			// A null icon name means no stage icon is shown. The font size is left as the previous
			// selection set it.
			if (iconName == null) {
				unlockImage.gameObject.SetActive(false);
				unlockText.text = String.Empty;
			}
			else {
				unlockImage.sprite = Resources.Load<Sprite>("Icon/" + iconName);
				unlockImage.gameObject.SetActive(true);
				unlockText.text = Lang.Get("UI_AchNoFreeStage");
				unlockText.fontSize = 24;
			}
			descText.text = Lang.Get("Acd_" + name);
		}

		if (achived) {
			dateText.text = date;
		}
		else {
			dateText.text = "????/??/??";
		}

		// Enum.Parse throws for names that are not enum members. Such an entry still updates the
		// texts above, but the method returns before the highlight and curAchType change.
		AchivementType at;
		try {
			at = (AchivementType)Enum.Parse(typeof(AchivementType), name);
		} catch (Exception) {
			return;
		}
		// The old highlight is cleared before curChild is replaced; otherwise two entries would
		// stay coloured.
		if (curChild != null) {
			SetColor(curChild, false);
		}
		curAchType = at;
		curChild = who;
		SetColor(curChild, true);
	}
	
	void Update() {

	}

	public void OnClickStart() {
		// The values are stored before LoadGame: the enum's integer value and LevelMode 2. If no
		// selection ever parsed, the stored value is AchivementType.None.
		PlayerPrefs.SetInt("CurrentLevel", (int)curAchType);
		PlayerPrefs.SetInt("LevelMode", 2);
		SoundCtrl.instance.PlayButtonClick();
		MenuMain.inst.LoadGame();
	}
}
