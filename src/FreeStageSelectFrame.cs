/*
 * Builds the stage button grid and tracks the current selection. Awake creates one button per
 * FreeStage of each level. A stage is unlocked when its level is unlocked and, if it names an
 * achievement, that achievement is also unlocked. SetCurrent updates the name and level labels,
 * shows OK only for unlocked stages, clears the previous highlight, and then either adopts the
 * given button or finds a child by stage name.
 */
using UnityEngine;
using UnityEngine.UI;

public class FreeStageSelectFrame : MonoBehaviour {
	public GameObject buttonType;
	GameObject viewContent;
	public Text selectStageNameText;
	public Text selectStageLevelText;
	public GameObject okButton;
	[HideInInspector]
	public FreeStageButton curBtn;
	public string curSelectStage {
		get;
		private set;
	}

	public void SetCurrent(string stageName, int level, string unlockAchivement, bool unlock, FreeStageButton who)
	{
		curSelectStage = stageName;
		if(unlock)
			selectStageNameText.text = Lang.Get("Name_" + stageName);
		else
		{
			// A locked stage with no achievement shows the level-lock message. Otherwise the
			// achievement name is formatted into the unlock message, and the stage name follows in
			// colour.
			if(unlockAchivement == string.Empty)
			{
				selectStageNameText.text = Lang.Get("UI_FreeStageLevelLock") + "\n<color=#1A6D00FF>" + Lang.Get("Name_" + stageName) + "</color>";
			}
			else
			{
				selectStageNameText.text = string.Format(Lang.Get("UI_FreeStageUnlockAch"), Lang.Get("Ach_" + unlockAchivement)) + "\n<color=#1A6D00FF>" + Lang.Get("Name_" + stageName) + "</color>";
			}
		}
		selectStageLevelText.text = FreeSelectMain.StageLevelName(level);
		if(unlock)
		{
			okButton.SetActive(true);
		}
		else
		{
			okButton.SetActive(false);
		}

		if(curBtn)
		{
			curBtn.CancelSelect();
		}

		// A null caller, as FreeStageSelectMenu.Show passes, means searching the children by name.
		// If none matches, curBtn keeps the button that was just cancelled.
		if(who == null)
		{
			for(int i = 0 ; i < transform.childCount ; i ++)
			{
				if(transform.GetChild(i).name == stageName)
				{
					curBtn = transform.GetChild(i).GetComponent<FreeStageButton>();
					curBtn.Select();
					break;
				}
			}
		}
		else
		{
			curBtn = who;
		}
	}

	void OnEnable()
	{
	}

	// Use this for initialization
	void Awake () 
	{
		viewContent = gameObject;
		for(int i = 0 ; i < LevelDefine.freeStageLevelCount ; i ++)
		{
			bool unlockLevel = FreeLevelRecord.levelUnlock[i];
			System.Collections.Generic.List<FreeStage> freeStageList = LevelDefine.freeStageList[i];
			foreach(FreeStage stage in freeStageList)
			{		
				bool unlock = unlockLevel;
				// A stage inside an unlocked level can still be locked behind its achievement.
				if(unlockLevel && stage.unlockAchivement != string.Empty)
				{
					if(!Achivement.IsUnlock(stage.unlockAchivement))
					{
						unlock = false;
					}
				}

				GameObject btn = Instantiate(buttonType);
				btn.transform.SetParent(viewContent.transform);
				// Scale is reset to 1 after reparenting into the grid.
				btn.transform.localScale = new Vector3(1,1,1);
				btn.GetComponent<FreeStageButton>().Init(this, stage.stageName, stage.icon, stage.unlockAchivement, i, unlock);
			}
		}
		// No button is highlighted until SetCurrent runs.
		curBtn = null;
	}

	
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}

	private void _ResizeGridContent()
	{
		// 高度和x方向坐标有关，根据这个控制content的高度
		float cellSizeY = viewContent.GetComponent<GridLayoutGroup> ().cellSize.y;
		float spacingY = viewContent.GetComponent<GridLayoutGroup> ().spacing.y;
		float spacingX = viewContent.GetComponent<GridLayoutGroup> ().spacing.x;
		float cellSizeX = viewContent.GetComponent<GridLayoutGroup> ().cellSize.x;
		float topPadding = viewContent.GetComponent<GridLayoutGroup> ().padding.top;
		
		
		// For example, with width 600, cell 100 and spacing 20 there are 5 columns, and 12
		// children need 3 rows, giving a height of 3*120 - 20 + top padding. A width narrower than
		// one cell gives 0 columns, and the modulo below then throws.
		int columnCount = (int)(viewContent.GetComponent<RectTransform> ().sizeDelta.x / (cellSizeX + spacingX));
		
		viewContent.GetComponent<RectTransform> ().sizeDelta = new Vector2 (viewContent.GetComponent<RectTransform> ().sizeDelta.x, 
                                                                            (viewContent.transform.childCount % columnCount == 0 ? viewContent.transform.childCount / columnCount : 
                                                                                 (viewContent.transform.childCount / columnCount + 1)) * (spacingY + cellSizeY) - spacingY + topPadding);
	}
}
