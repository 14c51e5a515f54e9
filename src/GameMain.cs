/*
 * Runs one round of the split-screen game. Start reads LevelMode and CurrentLevel from PlayerPrefs
 * to load a LevelInfo, builds a timer and a stage for each side, wires up input, and then either
 * waits for a touch behind the how-to tips or starts at once. Update drives input and both timers
 * every frame, plays the countdown ticks and ends the round as soon as either stage is over.
 * RoundOver records stats and offers a respawn while respawns remain; FinishGame scores the round,
 * saves records and achievements and shows the result. The left timer alone drives the on-screen
 * clock, the star text and the pass tips.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

/// <summary>
/// 游戏场景主控：读取关卡，创建左右两个场景，驱动计时、输入、复活、减速和结算
/// </summary>
public class GameMain : MonoBehaviour {

	/// <summary>
	/// Holds the most recently awakened instance, so other scripts can reach this scene's
	/// controller statically.
	/// </summary>
	public static GameMain inst;
	public static bool easyVersion = false;

	public Camera leftCamera;
	public Camera rightCamera;
	public Transform leftButtonPos;
	public Transform rightButtonPos;
	public Text leftTopText;
	public Text rightTopText;
	public Text leftBottomText;
	public Text rightBottomText;
	public Text leftDescText;
	public Text rightDescText;
	public Text leftDescSmallText;
	public Text rightDescSmallText;
	public Text timerText;
	public Text starText;
	public Text resultText;
	public GameObject buttonType;
	public Sprite[] ButtonImage;
	public LevelPassTips levelPassTips;
	public GameObject howToTips;
	public GameObject loseWindow;
	public GameObject resultWindow;
	public InGameGiftWindow giftWindow;

	public Color[] styleColors = {
		new Color(0.25f, 0.6f, 1f), new Color(1f, 0.8f, 0.2f), new Color(1f, 0.3f, 0.3f),
		new Color(0.5f, 0.5f, 0.5f), new Color(0.3f, 0.8f, 0.6f), new Color(1f, 1f, 1f) };
	public Color[] uiColors = { new Color(0.3f, 0.7f, 1f), new Color(1f, 0.45f, 0.45f) };
	public Color[] uiTipsColors = { new Color(0.3f, 0.7f, 1f, 0.8f), new Color(1f, 0.45f, 0.45f, 0.8f) };
	public Color[] backgroundColors = { new Color(0.05f, 0.1f, 0.2f), new Color(0.2f, 0.05f, 0.08f) };
	public Color loseColor = new Color(0.25f, 0.25f, 0.25f);
	/// <summary>
	/// Time.timeScale while a slow-down item is in use; 0.5 halves the speed of everything driven
	/// by scaled time.
	/// </summary>
	public float slowDownScale = 0.5f;

	[HideInInspector]
	public InputCtrl inputCtrl;

	LevelInfo info;
	int levelMode;
	int levelIdx;
	IStage leftStage;
	IStage rightStage;
	GameTimer leftTimer;
	GameTimer rightTimer;
	/// <summary>
	/// One lose flag per side, index 0 for left and 1 for right, so CameraLose reacts once per side
	/// until a respawn clears both.
	/// </summary>
	bool[] lose = new bool[2];
	bool waitHowTo;
	bool inRound;
	bool roundOver;
	bool inSlowDown;
	/// <summary>
	/// statSaved, firstWin and statTime let SaveStat count a round once across respawns; statTime
	/// is the play time already reported.
	/// </summary>
	bool statSaved;
	bool firstWin;
	float statTime;
	string lastTick;

	void Awake() {
		inst = this;
		SoundCtrl.Init();
		Lang.Init();
		LevelDefine.Load();

		// StageUtils gets its colour tables here, before Start creates any stage;
		// leftRightStyleColor gets the same uiColors array as leftRightUIColor.
		StageUtils.styleColors = styleColors;
		StageUtils.leftRightUIColor = uiColors;
		StageUtils.leftRightUITipsColor = uiTipsColors;
		StageUtils.leftRightStyleColor = uiColors;
		Config.inGame = true;
	}

	void Start() {
		levelMode = PlayerPrefs.GetInt("LevelMode", 0);
		levelIdx = PlayerPrefs.GetInt("CurrentLevel", 0);
		info = LoadLevelInfo();

		// 难度<=0 表示采用另一侧的难度
		int diffL = info.leftDiffcult <= 0 ? info.rightDiffcult : info.leftDiffcult;
		int diffR = info.rightDiffcult <= 0 ? info.leftDiffcult : info.rightDiffcult;

		leftTimer = CreateTimer(0);
		// Indices 0 and 2 pick the left and the right pair of starUpgrade characters.
		rightTimer = CreateTimer(2);
		// Only the left timer's star events reach the pass tips.
		leftTimer.onStarAddInGameMain = levelPassTips.Show;
		leftTimer.onStar0SpeedUp = levelPassTips.ShowSpeedUp;

		leftStage = CreateStage(info.leftType, Config.Left, leftCamera, leftTopText, leftBottomText, diffL, leftTimer);
		rightStage = CreateStage(info.rightType, !Config.Left, rightCamera, rightTopText, rightBottomText, diffR, rightTimer);

		inputCtrl = new InputCtrl();
		inputCtrl.Init();
		// Input is wired only after both stages exist, because the controller takes both of them.
		inputCtrl.ApplyInputCtrlMode(leftStage, rightStage, info.leftInnerDisorder, info.rightInnerDisorder, info.inputLayout);

		// The tips appear only in level mode; the round then starts on the first touch, in Update.
		if (levelMode == 0 && info.showGameHowToTips) {
			howToTips.SetActive(true);
			waitHowTo = true;
		}
		else {
			StartRound();
		}
	}

	LevelInfo LoadLevelInfo() {
		LevelInfo ret;
		switch (levelMode) {
		case 1:
			return FreeLevelRecord.LoadFreeLevel();
		case 2:
			return LevelDefine.LoadLevelInfo_Achivement(levelIdx);
		case 3:
			return LevelDefine.LoadLevelInfo_NoAdTest();
		case 4:
		case 5:
			// 挑战模式：左右两侧各自从挑战列表中随机抽取，其余为默认值
			ret = new LevelInfo();
			// Challenge rounds last 60 and turn on all four star upgrades ("1111").
			ret.time = 60;
			ret.star1Mode = ret.star2Mode = "000";
			ret.starUpgrade = "1111";
			ret.leftType = levelMode == 4 ? LevelDefine.ChallengeRandom() : LevelDefine.HardChallengeRandom();
			ret.rightType = levelMode == 4 ? LevelDefine.ChallengeRandom() : LevelDefine.HardChallengeRandom();
			return ret;
		default:
			return LevelDefine.LoadLevelInfo_LevelMode(levelIdx);
		}
	}

	/// <summary>
	/// starUpgrade 四位依次为：左侧星1、左侧星2、右侧星1、右侧星2
	/// </summary>
	GameTimer CreateTimer(int upgradeIdx) {
		var timer = new GameTimer(info.time);
		// Any character other than '0' turns an upgrade on, and starUpgrade needs at least
		// upgradeIdx + 2 characters. For "1010", the left side gets star1 on and star2 off, and
		// the right side the same.
		timer.useStar1Upgrade = info.starUpgrade[upgradeIdx] != '0';
		timer.useStar2Upgrade = info.starUpgrade[upgradeIdx + 1] != '0';
		return timer;
	}

	IStage CreateStage(GameObject prefab, bool leftOrRight, Camera ca, Text topText, Text bottomText, int diffcult, GameTimer timer) {
		int side = leftOrRight == Config.Left ? 0 : 1;
		// Side 0 draws into the left half of the screen (x 0 to 0.5) and side 1 into the right
		// half (x 0.5 to 1).
		ca.rect = new Rect(side * 0.5f, 0, 0.5f, 1);
		ca.backgroundColor = backgroundColors[side];
		GameObject go = Instantiate(prefab);
		// The prefab needs a component implementing IStage on its root; otherwise GetComponent
		// returns null and the Init call fails.
		IStage stage = go.GetComponent<IStage>();
		stage.Init(leftOrRight, ca, topText, bottomText, diffcult, timer);
		return stage;
	}

	void StartRound() {
		waitHowTo = false;
		howToTips.SetActive(false);
		inRound = true;
		leftStage.StartGame();
		rightStage.StartGame();
		SoundCtrl.instance.PlayBGM();
		AlralioAppTool.AnalyticsLevelStart(GetStatName(), levelIdx);
	}

	void Update() {
		if (waitHowTo) {
			if (Input.touchCount > 0) {
				StartRound();
			}
			return;
		}
		if (!inRound || roundOver) {
			return;
		}

		inputCtrl.OnUpdate();
		leftTimer.OnUpdate();
		rightTimer.OnUpdate();

		timerText.text = leftTimer.timerStr;
		starText.text = leftTimer.GetStar().ToString();
		// 每颗星到来前的最后三秒播放倒计时
		if (timerText.text != lastTick) {
			lastTick = timerText.text;
			int sec = int.Parse(lastTick);
			if (sec >= 1 && sec <= 3 && leftTimer.GetStar() < 3) {
				SoundCtrl.instance.PlayTick(sec - 1);
			}
		}

		// Either side being over ends the round for both.
		if (leftStage.IsOver() || rightStage.IsOver()) {
			RoundOver();
		}
	}

	/// <summary>
	/// 一侧失败：停止计时、记录统计，有复活次数时询问复活，否则直接结算
	/// </summary>
	void RoundOver() {
		roundOver = true;
		leftTimer.Stop();
		rightTimer.Stop();
		// Slow-down is cancelled first, so timeScale is back at 1 before the lose window may set
		// it to 0.
		CancalSlowDown();
		SaveStat();
		if (PlayerPrefs.GetInt("Respawn", 0) > 0) {
			// Scaled time stays frozen behind the lose window; OnClickRespawn and FinishGame set
			// it back to 1.
			Time.timeScale = 0;
			loseWindow.SetActive(true);
		}
		else {
			FinishGame();
		}
	}

	int GetStar() {
		// The round's star count is that of the weaker side, so left 3 and right 1 gives 1.
		return Mathf.Min(leftTimer.GetStar(), rightTimer.GetStar());
	}

	int GetScore() {
		return leftTimer.GetScore() + rightTimer.GetScore();
	}

	string GetStatName() {
		if (levelMode == 0) return "L" + levelIdx;
		if (levelMode == 2) return "A" + levelIdx;
		return "M" + levelMode;
	}

	/// <summary>
	/// 第一次失败记一局；复活后再失败只累加时间，复活后赢了则把失败改记为胜利
	/// </summary>
	void SaveStat() {
		// The longer of the two sides' total times counts as the round's time.
		float time = Mathf.Max(leftTimer.totalTime, rightTimer.totalTime);
		bool win = GetStar() > 0;
		if (!statSaved) {
			Stat.LevelStat(GetStatName(), win, time);
			firstWin = win;
			statSaved = true;
		}
		else {
			// Only the time since the last save is added: 40 at the first loss and 55 at the next
			// adds 15. A win is passed only on the first save that wins after an earlier loss.
			Stat.LevelStatAddTimeOnly(GetStatName(), time - statTime, win && !firstWin);
			firstWin = firstWin || win;
		}
		statTime = time;
	}

	public void OnClickRespawn() {
		int respawn = PlayerPrefs.GetInt("Respawn", 0);
		// This does nothing unless the round is over and respawns remain, so one loss cannot spend
		// two respawns.
		if (!roundOver || respawn <= 0) {
			return;
		}
		PlayerPrefs.SetInt("Respawn", respawn - 1);
		AlralioAppTool.AnalyticsItemUse("Respawn");

		Time.timeScale = 1;
		loseWindow.SetActive(false);
		leftStage.Respawn();
		rightStage.Respawn();
		leftCamera.backgroundColor = backgroundColors[0];
		rightCamera.backgroundColor = backgroundColors[1];
		lose[0] = lose[1] = false;
		leftTimer.OnRespawn();
		rightTimer.OnRespawn();
		// Stages restart after the timers' OnRespawn, and roundOver is cleared last, so Update
		// resumes only after everything has been reset.
		leftStage.StartGame();
		rightStage.StartGame();
		roundOver = false;
		SoundCtrl.instance.PlayRespawn();
	}

	public void OnClickGiveUp() {
		// Checking the result window stops FinishGame from running twice.
		if (roundOver && !resultWindow.activeSelf) {
			FinishGame();
		}
	}

	/// <summary>
	/// 失败窗口中购买礼包；结果回到本场景，与商店的礼包一样各加 7 次复活和减速
	/// </summary>
	public void OnClickGiftPack() {
		SoundCtrl.instance.PlayButtonClick();
		giftWindow.InPruchase();
		// IAP is initialised again here with this scene's callbacks, with null in the first
		// callback slot.
		AlralioAppTool.IAPInit(Config.items, Config.consumeItems, null, OnGiftFail, OnGiftSucc, OnGiftFail);
		AlralioAppTool.IAPPurchase("com.ixsarel.brainsplit.giftpack");
	}

	void OnGiftSucc(string productId) {
		// A success for any other product is ignored, and the gift window stays in its purchasing
		// state.
		if (productId != "com.ixsarel.brainsplit.giftpack") {
			return;
		}
		PlayerPrefs.SetInt("Respawn", PlayerPrefs.GetInt("Respawn", 0) + 7);
		PlayerPrefs.SetInt("SlowDown", PlayerPrefs.GetInt("SlowDown", 0) + 7);
		giftWindow.FinishPruchase();
	}

	void OnGiftFail(string productId) {
		giftWindow.FailPruchase();
	}

	void FinishGame() {
		// timeScale is reset first because the lose window may have frozen time.
		Time.timeScale = 1;
		loseWindow.SetActive(false);
		leftStage.StopGame();
		rightStage.StopGame();
		SoundCtrl.instance.StopBGM();

		int star = GetStar();
		int score = GetScore();
		if (star > 0) {
			SoundCtrl.instance.PlayWin();
			AlralioAppTool.AnalyticsLevelFinish(GetStatName(), levelIdx);
		}
		else {
			SoundCtrl.instance.PlayLose();
			AlralioAppTool.AnalyticsLevelFail(GetStatName(), levelIdx);
		}
		SaveResult(star, score);

		resultText.text = star.ToString() + "\n" + score.ToString();
		resultWindow.SetActive(true);
		AlralioAppTool.AutoAdsShowInterstitial();
	}

	void SaveResult(int star, int score) {
		if (levelMode == 0) {
			if (star > 0) {
				// LevelPass holds one digit per level: the best star count, all '0' by default.
				// "0210" with levelIdx 1 and 3 stars becomes "0310"; levelIdx must fall inside the
				// stored string.
				char[] pass = PlayerPrefs.GetString("LevelPass", new string('0', LevelDefine.levelModeLevelCount)).ToCharArray();
				if (pass[levelIdx] < '0' + star) {
					pass[levelIdx] = (char)('0' + star);
					PlayerPrefs.SetString("LevelPass", new string(pass));
				}
			}
			if (score > PlayerPrefs.GetInt("LevelRecord_" + levelIdx, 0)) {
				PlayerPrefs.SetInt("LevelRecord_" + levelIdx, score);
			}
		}
		else if (levelMode == 1) {
			int oldStar, oldScore;
			FreeLevelRecord.GetRecord(info, out oldStar, out oldScore);
			// The record is merged field by field, so a better score earned with fewer stars keeps
			// the old star count.
			if (star > oldStar || score > oldScore) {
				FreeLevelRecord.SaveRecord(info, Mathf.Max(star, oldStar), Mathf.Max(score, oldScore));
			}
		}
		else if (levelMode == 3) {
			if (star > PlayerPrefs.GetInt("BuyNoAdTestStar", 0)) {
				PlayerPrefs.SetInt("BuyNoAdTestStar", star);
			}
			if (score > PlayerPrefs.GetInt("BuyNoAdTestRecord", 0)) {
				PlayerPrefs.SetInt("BuyNoAdTestRecord", score);
			}
			if (star >= 3) {
				Achivement.Unlock(AchivementType.Test);
			}
		}

		if (star >= 3) {
			Achivement.Unlock(AchivementType.Star3);
		}
		if (star > 0 && (levelMode == 4 || levelMode == 5)) {
			Achivement.Unlock(AchivementType.Challenge);
		}
		Achivement.GetAchivementFromStat();
	}

	public void OnClickBack() {
		Time.timeScale = 1;
		Config.inGame = false;
		// Free mode returns to the free-level menu and every other mode to the main menu.
		// timeScale is reset because slow-down or the lose window may have changed it.
		SceneManager.LoadScene(levelMode == 1 ? "FreeLevel" : "Menu");
	}

	/// <summary>
	/// 使用一次减速道具，直到 CancalSlowDown
	/// </summary>
	public void OnClickSlowDown() {
		int slowDown = PlayerPrefs.GetInt("SlowDown", 0);
		// Allowed only during an active round, only one at a time, and only while items remain.
		if (!inRound || roundOver || inSlowDown || slowDown <= 0) {
			return;
		}
		PlayerPrefs.SetInt("SlowDown", slowDown - 1);
		AlralioAppTool.AnalyticsItemUse("SlowDown");
		Achivement.Unlock(AchivementType.SlowDown);
		inSlowDown = true;
		Time.timeScale = slowDownScale;
	}

	public void CancalSlowDown() {
		if (inSlowDown) {
			inSlowDown = false;
			Time.timeScale = 1;
		}
	}

	/// <summary>
	/// 失败一侧的摄像机显示失败；重复调用无影响
	/// </summary>
	public void CameraLose(bool leftOrRight) {
		// The colour change and die sound happen once per side until OnClickRespawn clears lose.
		int side = leftOrRight == Config.Left ? 0 : 1;
		if (lose[side]) {
			return;
		}
		lose[side] = true;
		(side == 0 ? leftCamera : rightCamera).backgroundColor = loseColor;
		SoundCtrl.instance.PlayDie();
	}

	/// <summary>
	/// 只重建一侧的输入控制，并通知该侧场景
	/// </summary>
	public void RebuildCtrl(bool leftOrRight) {
		bool left = leftOrRight == Config.Left;
		IStage stage = left ? leftStage : rightStage;
		inputCtrl.RebuildCtrl(leftOrRight, stage, left ? info.leftInnerDisorder : info.rightInnerDisorder);
		((MonoBehaviour)stage).BroadcastMessage("MC_RebuildInput", null, SendMessageOptions.DontRequireReceiver);
	}

	public void ShowDesc(bool leftOrRight, string text) {
		Text t = leftOrRight == Config.Left ? leftDescText : rightDescText;
		// Killing the tweens that target this text cancels a previous call's pending hide, so the
		// new message stays for its full 2.5 seconds. DelayedCall ignores timeScale by default, so
		// the text hides even while time is frozen or slowed.
		DOTween.Kill(t);
		t.text = text;
		t.gameObject.SetActive(true);
		DOVirtual.DelayedCall(2.5f, () => {
			t.gameObject.SetActive(false);
		}).SetTarget(t);
	}

	public void ShowDescSmall(bool leftOrRight, string richText) {
		Text t = leftOrRight == Config.Left ? leftDescSmallText : rightDescSmallText;
		// No timer runs here; the text stays until HideDescSmall.
		t.text = richText;
		t.gameObject.SetActive(true);
	}

	public void HideDescSmall(bool leftOrRight) {
		(leftOrRight == Config.Left ? leftDescSmallText : rightDescSmallText).gameObject.SetActive(false);
	}
}
