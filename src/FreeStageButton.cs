/*
 * Represents one stage icon in the selection grid. Init renames the object to the stage name,
 * which FreeStageSelectFrame matches later, loads the icon or the lock sprite from Resources and
 * colours it by lock state. OnClick reports to the frame and then highlights the button. Select
 * and CancelSelect switch between the highlight and normal colours only for unlocked stages.
 */
using UnityEngine;
using UnityEngine.UI;

public class FreeStageButton : MonoBehaviour {
	public Image stageIconImage;
	public Text levelText;
	FreeStageSelectFrame frame;
	int level;
	bool unlock;
	string unlockAchivment;

	public void Init(FreeStageSelectFrame frame, string stageName, string iconName, string unlockAchivment, int level, bool unlock)
	{
		this.frame = frame;
		name = stageName;
		this.level = level;
		string iconStr = unlock ? iconName : "StageLock"; 
		// Loads the sprite from a Resources path under "Icon/".
		stageIconImage.sprite = Resources.Load<Sprite>("Icon/" + iconStr);
		levelText.text = FreeSelectMain.StageLevelNumber(level);
		if(!unlock)
		{
			levelText.color = FreeSelectMain.inst.disableColor;
			GetComponent<Image>().color = FreeSelectMain.inst.disableColor;
			stageIconImage.color = FreeSelectMain.inst.disableColor;
		}
		else
		{
			levelText.color = FreeSelectMain.inst.highlightColor2;
			GetComponent<Image>().color = FreeSelectMain.inst.activeColor;
			stageIconImage.color = FreeSelectMain.inst.activeColor;
		}
		this.unlock = unlock;
		this.unlockAchivment = unlockAchivment;
	}

	// Update is called once per frame
	void Update () {
	
	}

	public void OnClick()
	{
		SoundCtrl.instance.PlayButtonClick();
		// SetCurrent clears the previous button first and, when given this button, does not
		// highlight it, so Select runs afterwards.
		frame.SetCurrent (name, level, unlockAchivment, unlock, this);
		Select ();
	}

	public void Select()
	{
		if(unlock)
		{
			levelText.color = FreeSelectMain.inst.highlightColor1;
			GetComponent<Image>().color = FreeSelectMain.inst.highlightColor2;
			stageIconImage.color = FreeSelectMain.inst.highlightColor2;
		}
	}

	public void CancelSelect()
	{
		if(unlock)
		{
			levelText.color = FreeSelectMain.inst.highlightColor2;
			GetComponent<Image>().color = FreeSelectMain.inst.activeColor;
			stageIconImage.color = FreeSelectMain.inst.activeColor;
		}
	}
}
