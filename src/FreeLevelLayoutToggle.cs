/*
 * Colors a layout toggle's label (child 1) and background by its selected and interactable state,
 * using FreeSelectMain colors. _check remembers the last selection, so SetLayoutEnable can restore
 * the right label color when re-enabled. start turns true in Start, so selections made earlier,
 * such as the one FreeLevelLayout.Awake triggers, play no click sound.
 */
using UnityEngine;
using UnityEngine.UI;

public class FreeLevelLayoutToggle : MonoBehaviour {

	private bool start = false;
	private bool _check;

	// Use this for initialization
	void Start () {
		start = true;

	}

	// Update is called once per frame
	void Update () {
	
	}

	public void OnSelectChanged(bool check)
	{
		_check = check;

		if (check)
		{
			if (start)
				SoundCtrl.instance.PlayButtonClick();
			transform.GetChild(1).GetComponent<Text>().color = FreeSelectMain.inst.highlightColor2;
		}
		else
		{
			// An unselected toggle gets the disabled label color when it is not interactable.
			if (GetComponent<Toggle>().interactable)
			{
				transform.GetChild(1).GetComponent<Text>().color = FreeSelectMain.inst.activeColor2nd;
			}
			else
			{
				transform.GetChild(1).GetComponent<Text>().color = FreeSelectMain.inst.disableColor;
			}
		}
	}

	public void SetLayoutEnable(bool enable)
	{
		if (!enable)
		{
			// Disabling leaves _check unchanged, so re-enabling restores the highlight.
			GetComponent<Toggle>().interactable = false;
			GetComponent<Image>().color = FreeSelectMain.inst.disableColor;
			transform.GetChild(1).GetComponent<Text>().color = FreeSelectMain.inst.disableColor;
		}
		else 
		{
			GetComponent<Image>().color = FreeSelectMain.inst.activeColor;
			GetComponent<Toggle>().interactable = true;

			if (_check)
				transform.GetChild(1).GetComponent<Text>().color = FreeSelectMain.inst.highlightColor2;
			else
				transform.GetChild(1).GetComponent<Text>().color = FreeSelectMain.inst.activeColor2nd;
		}
	}
}
