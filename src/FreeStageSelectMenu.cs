/*
 * Wraps FreeStageSelectFrame as a modal menu. Show remembers the calling side and preselects its
 * stage. OK and Cancel report back to that caller and hide the menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class FreeStageSelectMenu : MonoBehaviour {
	public FreeStageSelectFrame frame;
	FreeLevelSideSetting whoCall;
	
	public void Show(string stageName, FreeLevelSideSetting caller)
	{
		// A repeat Show while open is ignored, so the first caller is kept.
		if(gameObject.activeSelf)
			return;

		whoCall = caller;
		gameObject.SetActive(true);
		// Passes unlock true and no achievement, so the current stage shows normally with OK
		// enabled.
		frame.SetCurrent(stageName, LevelDefine.GetLevelOfFreeStage(stageName), string.Empty, true, null);
	}

	public string GetCurSelect()
	{
		return frame.curSelectStage;
	}
	
	// Use this for initialization
	void Start () 
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}

	public void OnClickOK()
	{
		SoundCtrl.instance.PlayButtonClick();
		// The click sound plays even when the menu is already hidden.
		if(!gameObject.activeSelf)
			return;

		whoCall.OnSelectOKCall(frame.curSelectStage);
		gameObject.SetActive(false);
	}

	public void OnClickCancel()
	{
		SoundCtrl.instance.PlayButtonClick();
		if(!gameObject.activeSelf)
			return;

		whoCall.OnSelectCancelCall();
		gameObject.SetActive(false);
	}
}
