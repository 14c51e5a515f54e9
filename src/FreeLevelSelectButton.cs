using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One of the five tier buttons of FreeLevelShowMenu; a click shows its tier and highlights it.
/// </summary>
public class FreeLevelSelectButton : MonoBehaviour {
	public FreeLevelShowMenu showMenu;
	public int level;
	public Text levelText;

	public void OnClick()
	{
		SoundCtrl.instance.PlayButtonClick();
		showMenu.ShowQuest(level);
		Select();
	}

	public void Select()
	{
		levelText.color = FreeSelectMain.inst.highlightColor1;
		GetComponent<Image>().color = FreeSelectMain.inst.highlightColor2;
	}

	public void CancelSelect()
	{
		levelText.color = FreeSelectMain.inst.highlightColor2;
		GetComponent<Image>().color = FreeSelectMain.inst.activeColor;
	}
}
