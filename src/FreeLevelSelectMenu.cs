/*
 * On Start it passes the two chosen stage names to the layout panel so it can enable matching
 * layouts. On the Start click it writes both sides' stage names, difficulties, layout and time as
 * attributes of one FreeLevel element into TempLevel.xml, sets LevelMode to 1 and loads the Game
 * scene.
 */
using System.Xml;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// 自由模式的设置面板：左右两侧的设置和布局选择，开始时把选择写入 TempLevel.xml 交给游戏场景
/// </summary>
public class FreeLevelSelectMenu : MonoBehaviour {
	public FreeLevelSideSetting leftSetting;
	public FreeLevelSideSetting rightSetting;
	public FreeLevelLayout layout;
	public GameObject freeLevelMenu;
	public float time = 60;

	/// <summary>
	/// 布局序号 0-2 依次为正常、上下倒置、乱序，3-5 为同样的布局再加上两侧内部乱序
	/// </summary>
	static InputLayout[] layouts = new InputLayout[] {InputLayout.Normal, InputLayout.Reverse, InputLayout.Disorder};

	void Start ()
	{
		SetLayoutEnable();
	}

	public void SetLayoutEnable()
	{
		layout.SetLayoutEnable(leftSetting.curStageName, rightSetting.curStageName);
	}

	public void OnClickStart()
	{
		SoundCtrl.instance.PlayButtonClick();
		// Layout indices 3 and above turn on inner disorder for both sides together; index 4 gives
		// layout Reverse with both InnerDisorder flags true.
		bool innerDisorder = layout.layoutDiffcult >= 3;

		XmlDocument doc = new XmlDocument();
		XmlElement root = doc.CreateElement("Root");
		doc.AppendChild(root);
		XmlElement e = doc.CreateElement("FreeLevel");
		root.AppendChild(e);
		e.SetAttribute("left", leftSetting.curStageName);
		e.SetAttribute("right", rightSetting.curStageName);
		e.SetAttribute("leftDiffcult", leftSetting.curDiffcult.ToString());
		e.SetAttribute("rightDiffcult", rightSetting.curDiffcult.ToString());
		// "% 3" maps indices 3-5 back onto the three base layouts, and the enum's name is written
		// as the value.
		e.SetAttribute("layout", layouts[layout.layoutDiffcult % 3].ToString());
		e.SetAttribute("leftInnerDisorder", innerDisorder ? "true" : "false");
		e.SetAttribute("rightInnerDisorder", innerDisorder ? "true" : "false");
		// ToString follows the current culture, so a fractional time may be written with a comma
		// as its decimal separator.
		e.SetAttribute("time", time.ToString());
		doc.Save(Application.persistentDataPath + "/TempLevel.xml");

		// LevelMode 1 makes GameMain load the level through FreeLevelRecord.LoadFreeLevel, and
		// makes its Back button return to the FreeLevel scene.
		PlayerPrefs.SetInt("LevelMode", 1);
		SceneManager.LoadScene("Game");
	}

	public void OnClickBack()
	{
		SoundCtrl.instance.PlayButtonClick();
		gameObject.SetActive(false);
		freeLevelMenu.SetActive(true);
	}
}
