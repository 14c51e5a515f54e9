/*
 * Fills five level panels, each with three quests and a description Text, from FreeLevelRecord.
 * Awake caches the quests and each description's template text. Start rebuilds the description by
 * replacing the "_S_" token with a hex colour string chosen by state: unlocked, locked, or all
 * three quests complete.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class FreeLevelShow_Old : MonoBehaviour {
	public Transform[] Levels;
	public GameObject freeLevelSelectMenu;
	FreeLevelQuest[] levelQuests = new FreeLevelQuest[15];
	Text[] levelDesc = new Text[5];
	/// <summary>
	/// Keeping the template lets each Replace start from the original token instead of an already
	/// replaced string.
	/// </summary>
	string[] orignStr = new string[5];

	// Use this for initialization
	void Awake () 
	{
		for(int i = 0 ; i < 5 ; i ++)
		{
			levelQuests[i * 3] = Levels[i].GetChild(0).GetComponent<FreeLevelQuest>();
			levelQuests[i * 3 + 1] = Levels[i].GetChild(1).GetComponent<FreeLevelQuest>();
			levelQuests[i * 3 + 2] = Levels[i].GetChild(2).GetComponent<FreeLevelQuest>();
			levelDesc[i] = Levels[i].GetChild(3).GetComponent<Text>();
			orignStr[i] = levelDesc[i].text;
		}
	}
	
	void Start()
	{
		for(int i = 0 ; i < 5 ; i ++)
		{
			if(FreeLevelRecord.levelUnlock[i])
			{
				levelQuests[i * 3].Unlock();
				levelQuests[i * 3 + 1].Unlock();
				levelQuests[i * 3 + 2].Unlock();
				levelDesc[i].color = Color.white;
				levelDesc[i].text = orignStr[i].Replace("_S_", "ffc600ff");
			}
			else
			{
				levelDesc[i].color = new Color (0.25f, 0.25f, 0.25f);
				Levels[i].GetComponent<Image>().color = new Color (0.25f, 0.25f, 0.25f);
				levelDesc[i].text = orignStr[i].Replace("_S_", "3f3f3fff");
			}

			// Runs after the lock branch and overwrites its text and colour, so a level with all
			// quests done shows the completed colour even when locked.
			if(FreeLevelRecord.levelQuestComplete[i * 3] && FreeLevelRecord.levelQuestComplete[i * 3 + 1] && FreeLevelRecord.levelQuestComplete[i * 3 + 2])
			{
				levelDesc[i].text = orignStr[i].Replace("_S_", "00ff00ff");
				levelDesc[i].color = Color.white;
				levelQuests[i * 3].AllComplete();
				levelQuests[i * 3 + 1].AllComplete();
				levelQuests[i * 3 + 2].AllComplete();
			}
		}

		// Marks individual completed quests, but only those whose isActive is set.
		for(int i = 0; i < 15 ; i ++)
		{
			if(FreeLevelRecord.levelQuestComplete[i] && levelQuests[i].isActive)
			{
				levelQuests[i].Complete();
			}
		}
	}

	void Update ()
	{	
	}

	public void OnClickStart()
	{
		SoundCtrl.instance.PlayButtonClick();
		freeLevelSelectMenu.SetActive(true);
	}

	public void OnClickReturn()
	{
		SoundCtrl.instance.PlayButtonClick();
		SceneManager.LoadScene("Menu");
	}
}
