/*
 * Shows one quest row: a star-off child (0), a star-on child (1) and a Text (2) whose text,
 * captured in Awake, holds an "_S_" placeholder. Each state method rebuilds the text from that
 * original and sets the color and which star shows. Lock uses a different replacement than the
 * other three. Awake starts the row locked, and after AllComplete, Complete does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class FreeLevelQuest : MonoBehaviour {

	private Text text;
	private GameObject starOff;
	private GameObject starOn;
	private string orignStr;

	[HideInInspector]
	public bool isActive = false;


	private bool allComplete = false;

	// Use this for initialization
	void Awake () {
		starOff = transform.GetChild(0).gameObject;
		starOn = transform.GetChild(1).gameObject;
		text = transform.GetChild(2).GetComponent<Text>();

		starOff.SetActive(true);
		starOn.SetActive(false);

		// Keeping the original lets every state replace "_S_" afresh; replacing within text.text
		// would lose the placeholder after the first call.
		orignStr = text.text;
		Lock();

	}

	// Update is called once per frame
	void Update () {
	
	}

	public void Complete()
	{
		if (allComplete)
			return;
		
		starOn.SetActive(true);
		starOff.SetActive(false);

		text.color = FreeSelectMain.inst.highlightColor1;
		text.text = orignStr.Replace("_S_", "C5EFFFFF");
	}

	public void AllComplete()
	{
		starOn.SetActive(true);
		starOff.SetActive(false);
				
		// Multiplying a Color by 0.9 scales all four components, alpha included.
		text.color = FreeSelectMain.inst.highlightColor1 * 0.9f;
		text.text = orignStr.Replace("_S_", "C5EFFFFF");

		allComplete = true;
	}

	public void Unlock()
	{
		text.color = FreeSelectMain.inst.activeColor2nd;
		text.text = orignStr.Replace("_S_", "C5EFFFFF");

		starOn.SetActive(false);
		starOff.SetActive(true);

		isActive = true;
		text.SetAllDirty();

	}

	public void Lock()
	{
		text.color = FreeSelectMain.inst.disableColor;
		text.text = orignStr.Replace("_S_", "1A6D00FF");

		starOn.SetActive(false);
		starOff.SetActive(true);

		// Unlock sets isActive back to true; neither method resets allComplete.
		isActive = false;
		text.SetAllDirty();
	}

}
