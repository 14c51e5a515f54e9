/*
 * Holds one side's chosen stage and difficulty for the free mode setup and stores them in
 * PlayerPrefs under Left or Right keys, as chosen by leftOrRight. Awake loads the saved values and
 * fills the labels. OnClickSelect opens the stage menu and hides the parent panel, which comes
 * back through OnSelectOKCall or OnSelectCancelCall.
 */
using UnityEngine;
using UnityEngine.UI;

public class FreeLevelSideSetting : MonoBehaviour {
	public Slider			diffcultSlider;
	public Text				diffcultText;
	public Text				stageName;
	public Text				stageLevel;
	public FreeStageSelectMenu	stageSelectMenu;
	public FreeLevelSelectMenu levelSelectMenu;
	const string defaultStageName = "StagePingPong1";
	public bool leftOrRight;
	[HideInInspector]
	public string curStageName {
		get;
		private set;
	}
	public int curDiffcult {
		get {
			// The slider value is rounded through the "f0" format and then parsed, so 3.6 becomes
			// 4.
			return int.Parse(diffcultSlider.value.ToString("f0"));
		}
	}
	/// <summary>
	/// Stays false through Awake, so setting the slider value there plays no click even if that
	/// change reaches OnDiffcultChanged.
	/// </summary>
	bool start;
	public void OnDiffcultChanged()
	{
		if(start)
			SoundCtrl.instance.PlayButtonClick();
		diffcultText.text = diffcultSlider.value.ToString("f0");
		if(leftOrRight)
			PlayerPrefs.SetInt("FreeLevelLeftDiffcult", curDiffcult);
		else
			PlayerPrefs.SetInt("FreeLevelRightDiffcult", curDiffcult);
	}

	// Use this for initialization
	void Start () 
	{
		start = true;
	}

	void Awake()
	{
		if(leftOrRight)
		{
			// Falls back to defaultStageName when nothing is saved for this side.
			curStageName = PlayerPrefs.GetString("FreeLevelLeftName", defaultStageName);
			diffcultSlider.value = PlayerPrefs.GetInt("FreeLevelLeftDiffcult", 0);
		}
		else
		{
			curStageName = PlayerPrefs.GetString("FreeLevelRightName", defaultStageName);
			diffcultSlider.value = PlayerPrefs.GetInt("FreeLevelRightDiffcult", 0);
		}
		stageName.text = Lang.Get("Name_" + curStageName);
		stageLevel.text = FreeSelectMain.StageLevelNumber(LevelDefine.GetLevelOfFreeStage(curStageName));
	}
	
	// Update is called once per frame
	void Update ()
	{	
	}

	public void OnClickSelect()
	{
		SoundCtrl.instance.PlayButtonClick();
		stageSelectMenu.Show(curStageName, this);
		transform.parent.gameObject.SetActive(false);
	}

	public void OnSelectOKCall(string newStageName)
	{
		transform.parent.gameObject.SetActive(true);
		curStageName = newStageName;
		stageName.text = Lang.Get("Name_" + curStageName);
		stageLevel.text = FreeSelectMain.StageLevelNumber(LevelDefine.GetLevelOfFreeStage(curStageName));
		if(leftOrRight)
			PlayerPrefs.SetString("FreeLevelLeftName", curStageName);
		else
			PlayerPrefs.SetString("FreeLevelRightName", curStageName);
		// After the new name is saved, the level select menu is told to refresh its layout.
		levelSelectMenu.SetLayoutEnable();
	}

	public void OnSelectCancelCall()
	{
		transform.parent.gameObject.SetActive(true);
	}
}
