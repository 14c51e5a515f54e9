/*
 * Keeps the player's chosen layout difficulty for free-play selection, restoring it from
 * PlayerPrefs in Awake and saving it whenever the toggle group's active toggle changes.
 * SetLayoutEnable merges the layouts allowed by two stages, read from LevelDefine, into one
 * six-flag mask. It pushes each flag to its FreeLevelLayoutToggle and moves the selection to
 * toggle 0 when the current choice is disallowed.
 */
using UnityEngine;
using DG.Tweening;

using UnityEngine.UI;

public class FreeLevelLayout : MonoBehaviour {

	public Text LayoutDiffcultText;

	[HideInInspector]
	public int layoutDiffcult;

	public Toggle[] layoutToggles;
	private bool[] layoutEnable = new bool[6];

	// Use this for initialization
	void Awake () {
		layoutDiffcult = PlayerPrefs.GetInt("FreeLevelLayoutDiffcult", 0);
		// The stored value is used directly as an index, so it must lie within layoutToggles; the
		// manual OnSelectChanged call recolors the label at once.
		layoutToggles[layoutDiffcult].isOn = true;
		layoutToggles[layoutDiffcult].GetComponent<FreeLevelLayoutToggle>().OnSelectChanged(true);
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void OnSelectChanged()
	{
		foreach(Toggle toggle in GetComponent<ToggleGroup>().ActiveToggles ())
		{
			// The toggle's name after its first character must parse as an integer, e.g. "L3"
			// gives 3; the loop stops at the first active toggle, and with none active nothing
			// changes.
			int _diffcult = int.Parse(toggle.name.Substring(1));
			LayoutDiffcultText.text = _diffcult.ToString();
			layoutDiffcult = _diffcult;
			PlayerPrefs.SetInt("FreeLevelLayoutDiffcult", _diffcult);
			break;
		}
	}

	public void SetLayoutEnable(string left, string right)
	{
		bool[] layoutEnable1 = new bool[6];
		bool[] layoutEnable2 = new bool[6];

		for (int i = 0; i < 6; ++i)
		{
			layoutEnable2[i] = true;
		}

		string enableLayoutString1 = LevelDefine.GetEnableLayoutOfFreeStage(left);
		string enableLayoutString2 = LevelDefine.GetEnableLayoutOfFreeStage(right);

		// A null or empty string means the stage allows every layout.
		if (enableLayoutString1 != null && enableLayoutString1 != string.Empty)
		{
			for (int i = 0; i < 6; ++i)
			{
				layoutEnable1[i] = false;
			}

			for (int i = 0; i < enableLayoutString1.Length; ++i)
			{
				// Each character must be a digit from 0 to 5 naming a layout, e.g. "024" enables
				// layouts 0, 2 and 4.
				int index = enableLayoutString1[i] - '0';
				layoutEnable1[index] = true;
			}
		}
		else
		{
			for (int i = 0; i < 6; ++i)
			{
				layoutEnable1[i] = true;
			}
		}

		if (enableLayoutString2 != null && enableLayoutString2 != string.Empty)
		{
			for (int i = 0; i < 6; ++i)
			{
				layoutEnable2[i] = false;
			}

			for (int i = 0; i < enableLayoutString2.Length; ++i)
			{
				int index = enableLayoutString2[i] - '0';
				layoutEnable2[index] = true;
			}
		}
		else
		{
			for (int i = 0; i < 6; ++i)
			{
				layoutEnable2[i] = true;
			}
		}

		for (int i = 0; i < 6; ++i)
		{
			// A layout is enabled only when both stages allow it, e.g. "012" and "1234" leave
			// layouts 1 and 2.
			layoutEnable[i] = layoutEnable2[i] && layoutEnable1[i];
			layoutToggles[i].GetComponent<FreeLevelLayoutToggle>().SetLayoutEnable(layoutEnable[i]);
		}

		// Switches to the first toggle when the current difficulty is no longer allowed.
		if (!layoutEnable[layoutDiffcult]) 
		{
			layoutToggles[0].isOn = true;
			layoutToggles[0].GetComponent<FreeLevelLayoutToggle>().OnSelectChanged(true);
		}

	}

}
