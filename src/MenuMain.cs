/*
 * Controls the menu scene. Awake sets up sound, language, level data and achievements, then the
 * ad, analytics, share, system and purchase services. Start refreshes the three mode buttons,
 * starts the menu music and shows the first window. Click handlers write LevelMode (0 level, 4
 * challenge, 5 hard challenge) and CurrentLevel to PlayerPrefs before loading the Game scene,
 * where GameMain reads them back; free mode loads its own scene instead.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// 菜单场景主控，也是程序启动的第一个场景
/// </summary>
public class MenuMain : MonoBehaviour {

	/// <summary>
	/// Set in Awake; SetButtonState reads its colours through it, so buttons can be styled only
	/// after Awake.
	/// </summary>
	public static MenuMain inst;
	public static bool enablePurchase = true;
	public static bool enablePurchaseTest = true;

	public GameObject shopMenu;
	public Text debugMsg;
	public Button levelSelectButton;
	public Button hardModeButton;
	public Button freeLevelButton;
	public AchivementFrame achivementFrame;
	public SignWindow signWindow;
	public FirstWindow firstWindow;

	public Color colorActive = Color.white;
	public Color colorDisable = new Color(0.5f, 0.5f, 0.5f);
	public Color colorHighlight = new Color(1f, 0.8f, 0.2f);
	public Color colorHighlignt2 = new Color(0.3f, 0.8f, 0.6f);

	void Awake() {
		inst = this;
		Config.inGame = false;
		SoundCtrl.Init();
		Lang.Init();
		LevelDefine.Load();
		LevelVersionUpdate.Check();
		Achivement.GetAchivementFromStat();

		AlralioAppTool.AnalyticsInit();
		AlralioAppTool.AutoAdsInit(null);
		AlralioAppTool.AutoAdsApplyFromAppConfig();
		AlralioAppTool.AutoAdsSetAdsCheck(AlralioAppTool.DefaultNoAdsCheck);
		AlralioAppTool.InitShare(null, null);
		AlralioAppTool.InitSystemUtils();
		// IAP is initialised here with the shop's setup; GameMain.OnClickGiftPack initialises it
		// again with its own callbacks.
		shopMenu.GetComponent<ShopMenu>().InitIAP();
		StartCoroutine(GarbageCtrl.Init());
		shopMenu.GetComponent<ShopMenu>().InitProductionCount();
	}

	void Start() {
		SetLevelSelectState();
		SetHardModeState();
		SetFreeLevelModeState();
		SoundCtrl.instance.PlayBGM_Menu();
		firstWindow.Show();
	}

	public void LoadGame() {
		SceneManager.LoadScene("Game");
	}

	static void SetButtonState(Button button, bool enable) {
		button.interactable = enable;
		// The button's first child must carry the label Text; a disabled button's label turns
		// colorDisable.
		button.transform.GetChild(0).GetComponent<Text>().color = enable ? inst.colorActive : inst.colorDisable;
	}

	/// <summary>
	/// 按钮文字显示已通过的关卡数
	/// </summary>
	public void SetLevelSelectState() {
		// Levels with a digit above '0' count as passed: "2010" with 4 levels shows 2/4.
		// Characters past levelModeLevelCount are ignored, and a shorter string counts only what
		// it holds.
		string pass = PlayerPrefs.GetString("LevelPass", new string('0', LevelDefine.levelModeLevelCount));
		int passed = 0;
		foreach (char c in pass.Substring(0, Mathf.Min(pass.Length, LevelDefine.levelModeLevelCount))) {
			if (c > '0') {
				passed++;
			}
		}
		// The level select button is always enabled.
		SetButtonState(levelSelectButton, true);
		levelSelectButton.transform.GetChild(0).GetComponent<Text>().text = passed + "/" + LevelDefine.levelModeLevelCount;
	}

	public void SetHardModeState() {
		// Hard mode is enabled only when NoAd is exactly 1.
		SetButtonState(hardModeButton, PlayerPrefs.GetInt("NoAd", 0) == 1);
	}

	public void SetFreeLevelModeState() {
		SetButtonState(freeLevelButton, PlayerPrefs.GetInt("FreeLevelUnlock", 0) == 1);
	}

	public void OnClickLevel(int level) {
		SoundCtrl.instance.PlayButtonClick();
		PlayerPrefs.SetInt("LevelMode", 0);
		PlayerPrefs.SetInt("CurrentLevel", level);
		LoadGame();
	}

	public void OnClickChallenge() {
		SoundCtrl.instance.PlayButtonClick();
		PlayerPrefs.SetInt("LevelMode", 4);
		LoadGame();
	}

	public void OnClickHardChallenge() {
		SoundCtrl.instance.PlayButtonClick();
		// When the button is disabled this returns without loading, after the click sound has
		// already played.
		if (!hardModeButton.interactable) {
			return;
		}
		PlayerPrefs.SetInt("LevelMode", 5);
		LoadGame();
	}

	public void OnClickFreeLevel() {
		SoundCtrl.instance.PlayButtonClick();
		if (!freeLevelButton.interactable) {
			return;
		}
		SceneManager.LoadScene("FreeLevel");
	}

	/// <summary>
	/// 打开评分页，解锁 LikeUs 成就
	/// </summary>
	public void OnClickRate() {
		SoundCtrl.instance.PlayButtonClick();
		AlralioAppTool.OpenAppRatePage();
		Achivement.Unlock(AchivementType.LikeUs);
	}

	public void OnClickShopMenu() {
		SoundCtrl.instance.PlayButtonClick();
		shopMenu.SetActive(!shopMenu.activeInHierarchy);
	}

	public void OnClickAchivement() {
		SoundCtrl.instance.PlayButtonClick();
		achivementFrame.gameObject.SetActive(!achivementFrame.gameObject.activeInHierarchy);
		// The state is refreshed only when the panel opens, not when it closes.
		if (achivementFrame.gameObject.activeInHierarchy) {
			achivementFrame.SetState();
		}
	}

	/// <summary>
	/// 成就列表的一行，行名即成就名
	/// </summary>
	public void OnClickAchivementRow(Transform row) {
		SoundCtrl.instance.PlayButtonClick();
		achivementFrame.SetCurAchivement(row.name, row);
		row.GetComponent<UIEffect>().Reappear();
	}

	/// <summary>
	/// 签到窗口盖住去广告提示，关闭时再显示
	/// </summary>
	public void OnClickSignWindow() {
		SoundCtrl.instance.PlayButtonClick();
		signWindow.uiBuyNoAdText.gameObject.SetActive(false);
		signWindow.gameObject.SetActive(true);
	}

	/// <summary>
	/// 声音开关，保存到 PlayerPrefs 的 Mute
	/// </summary>
	public void OnClickSound() {
		// Toggles Mute between 0 and 1; any stored value above 0 counts as muted, so 2 becomes 0.
		int mute = PlayerPrefs.GetInt("Mute", 0) > 0 ? 0 : 1;
		PlayerPrefs.SetInt("Mute", mute);
		SoundCtrl.instance.Mute(mute > 0);
	}
}
