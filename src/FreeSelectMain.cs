/*
 * Sets up the free mode selection scene. Awake publishes inst, initialises sound, language, level
 * data and records, then briefly activates the menus so FindObjectsOfType can reach their Text
 * components. It sets fonts by Lang.fontType, translates texts whose object name starts with
 * "LangText", and then deactivates everything except freeLevelMenu.
 */
using UnityEngine;
using UnityEngine.UI;

public class FreeSelectMain : MonoBehaviour {
	public Font chsFont;
	public Font enFont;
	public Font defaultFont;
	public static string[] levelStr = new string[] {"I", "II", "III", "IV", "V", "VI", "VII"};

	public static string StageLevelNumber(int level)
	{
		// The level is used directly as an index, so only 0–6 are valid.
		return levelStr[level];
	}

	public static string StageLevelName(int level)
	{
		return Lang.Get("FreeStageLevel") + " " + StageLevelNumber(level);
	}
	
	public GameObject stageSelectMenu;
	public GameObject freeLevelMenu;
	public GameObject freeLevelSelectMenu;
	public GameObject loading;
	public static FreeSelectMain inst;

	public Color disableColor;
	public Color activeColor;
	public Color activeColor2nd;
	public Color highlightColor1;
	public Color highlightColor2;

	// Use this for initialization
	void Awake ()
	{
		// Other classes read colours through inst, so this Awake must run before they use it.
		inst = this;
		SoundCtrl.Init();
		Lang.Init ();
		LevelDefine.Load();
		FreeLevelRecord.Load ();
		FreeLevelRecord.CalcLevelState ();

		loading.SetActive (true);
		stageSelectMenu.SetActive (true);
		freeLevelMenu.SetActive (true);
		freeLevelSelectMenu.SetActive (true);
		// FindObjectsOfType returns only active objects, which is why the menus were switched on
		// just before this.
		Text[] texts = FindObjectsOfType(typeof(Text)) as Text[];	
		foreach(Text text in texts)
		{
			if(text.name != "ErrorMsg" && text.name != "DebugMsg")
			{
				switch(Lang.fontType)
				{
				case 0:
					text.font = defaultFont;
					break;
				case 1:
					text.font = chsFont;
					break;
				case 2:
					text.font = enFont;
					break;
				}
			}	

			if(text.transform.name.StartsWith("LangText"))
			{
				// The existing text is used as the language key and replaced by its translation.
				text.text = Lang.Get(text.text);
				text.SetAllDirty();
			}

			if(text.name == "LangText_Ach")
			{
				text.color = Color.black;
			}
		}
		stageSelectMenu.SetActive (false);
		freeLevelSelectMenu.SetActive (false);
		loading.SetActive (false);
	}
	
	void Start ()
	{	
	}
	
	void Update ()
	{
		
	}
}
