/*
 * Drives a five-page level overview in which each page holds three quests and has a matching
 * select button. Awake gathers the quests into one flat array. Start unlocks or greys each page
 * from FreeLevelRecord, marks completed quests and opens the first page that still has an
 * incomplete quest. ShowQuest switches the active page when another button is chosen.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class FreeLevelShowMenu : MonoBehaviour {
	public Transform[] Levels;
	public FreeLevelSelectButton[] levelSelectButtons;
	public FreeLevelSelectButton curBtn;
	public GameObject freeLevelSelectMenu;
	/// <summary>
	/// Quest j of level i sits at index i*3+j, matching the first three children of Levels[i].
	/// </summary>
	FreeLevelQuest[] levelQuests = new FreeLevelQuest[15];

	// Use this for initialization
	void Awake () 
	{
		for(int i = 0 ; i < 5 ; i ++)
		{
			levelQuests[i * 3] = Levels[i].GetChild(0).GetComponent<FreeLevelQuest>();
			levelQuests[i * 3 + 1] = Levels[i].GetChild(1).GetComponent<FreeLevelQuest>();
			levelQuests[i * 3 + 2] = Levels[i].GetChild(2).GetComponent<FreeLevelQuest>();
		}
	}

	public void ShowQuest(int idx)
	{
		// Choosing the page already shown changes nothing.
		if(levelSelectButtons[idx] == curBtn)
		{
			return;
		}
		curBtn.CancelSelect();
		curBtn = levelSelectButtons[idx];
		for(int i = 0 ; i < 5 ; i ++)
		{
			if(i == idx)
				Levels[i].gameObject.SetActive(true);
			else
				Levels[i].gameObject.SetActive(false);
		}
	}

	void Start()
	{
		// Stays 4 when every quest is complete, so the last page opens.
		int firstActiveLevel = 4;
		for(int i = 0 ; i < 5 ; i ++)
		{
			if(FreeLevelRecord.levelUnlock[i])
			{
				levelQuests[i * 3].Unlock();
				levelQuests[i * 3 + 1].Unlock();
				levelQuests[i * 3 + 2].Unlock();
			}
			else
			{
				Levels[i].GetComponent<Image>().color = FreeSelectMain.inst.disableColor;
			}

			// The loop runs upward, so the lowest level with any incomplete quest wins.
			if(!FreeLevelRecord.levelQuestComplete[i * 3] || !FreeLevelRecord.levelQuestComplete[i * 3 + 1] || !FreeLevelRecord.levelQuestComplete[i * 3 + 2])
			{
				if(i < firstActiveLevel)
					firstActiveLevel = i;
			}
		}

		for(int i = 0 ; i < 15 ; i ++)
		{
			if(FreeLevelRecord.levelQuestComplete[i] && levelQuests[i].isActive)
			{
				levelQuests[i].Complete();
			}
		}

		levelSelectButtons[firstActiveLevel].Select();
		curBtn = levelSelectButtons[firstActiveLevel];

		for(int i = 0 ; i < 5 ; i ++)
		{
			if(i == firstActiveLevel)
				Levels[i].gameObject.SetActive(true);
			else
				Levels[i].gameObject.SetActive(false);
		}
	}
	
	void Update ()
	{	
	}

	public void OnClickStart()
	{
		SoundCtrl.instance.PlayButtonClick();
		// Hides this overview before opening the level select menu.
		gameObject.SetActive(false);
		freeLevelSelectMenu.SetActive(true);
	}

	public void OnClickReturn()
	{
		SoundCtrl.instance.PlayButtonClick();
		SceneManager.LoadScene("Menu");
	}
}
