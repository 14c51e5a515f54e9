/*
 * Runs a timed hand-guessing stage with two rows of hands. The upper row is the opponent's and
 * keeps cycling at random; the lower row is the player's and is revealed one hand at a time. Each
 * of the three buttons fixes the current player hand, and FingerGuess.IsOppWin compares it with
 * the opponent hand at the same index. A win moves on to the next hand, and winning the last hand
 * starts a new round after a short pause. A wrong pick or an expired countdown loses. Init must
 * run before StartGame, because it builds the hand arrays and hooks up the timer callbacks.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class StageFingerGuess : MonoBehaviour, IStage, ISetLose  {
	/// <summary>
	/// Side flag passed to the camera, the layer helpers and CameraLose, so the stage renders and
	/// loses on its own half.
	/// </summary>
	private bool leftOrRight;
	private Camera stageCamera;

	public int count;
	/// <summary>
	/// Number of hands in each row. It starts at count, and star bonuses raise it, but the arrays
	/// only change size at the next _NewRound that sees needRebuild.
	/// </summary>
	private int curCount;
	public GameObject fingerGuessType;
	public TextMesh timerText;
	private bool needRebuild;


	private GameObject[] oppFinger;
	private GameObject[] myFinger;

	private bool isOver = false;
	/// <summary>
	/// isGameLose is set at once to block input and the countdown. isOver only turns true after a
	/// delay (1s from SetLose, 0.5s on timeout), so IsOver reports the end only after that pause.
	/// </summary>
	private bool isGameLose = false;


	private float roundTimer = 0;
	private float roundTime = 0;
	private int diffcult = 0;

    private Text topText;
	private Text bottomText;
	private bool isStartGame = false;    //游戏是否在进行中

	private GameTimer gameTimer;

    public void SetLose() {
		GameMain.inst.CameraLose(leftOrRight);
        gameTimer.Stop ();
		isGameLose = true;
		Invoke ("_SetLoseLater", 1);
	}

	void _SetLoseLater () {
		isOver = true;
	}

	public bool IsStart () {
		return isStartGame;
	}

	public GameTimer GetTimer () {
		return gameTimer;
	}

	public bool IsOver () {
		return isOver;
	}

    public IStage Init(bool leftOrRight, Camera ca, Text topText, Text bottomText, int diffcult, GameTimer timer) {
        stageCamera = ca;
		this.leftOrRight = leftOrRight;
        this.topText = topText;
		this.bottomText = bottomText;
		bottomText.text = StageUtils.LoadCtrlDesc(this, leftOrRight);
		GameStageBorder.SetCameraSizeFixSizeNoButton(ca, 250f, 300f, 200f, 200f);
		StageUtils.SetLayer (leftOrRight, timerText.gameObject);
		bottomText.text = string.Empty;

		curCount = count;

		_BuildFingers ();

		gameTimer = timer;

		UpgradeDiffcult (diffcult);

		timer.onUpgrade = UpgradeDiffcult;
		timer.onStarAdd = UpgradeStarAdd;
		return this;
	}

	void _BuildFingers () {
		oppFinger = new GameObject[curCount];
		myFinger = new GameObject[curCount];
		// The hands are centred on x=0. With 3 hands, width is 80 and startX is -80, giving x =
		// -80, 0, 80. With 4 hands, width is 60 and startX is -90, giving -90, -30, 30, 90.
		float width = myFinger.Length > 3 ? 60 : 80;
		float startX = -(myFinger.Length - 1) * width / 2;

		for (int i = 0; i < myFinger.Length; i++) {
			oppFinger [i] = GameObject.Instantiate (fingerGuessType);
			StageSetter.SetLayer(oppFinger [i].transform, StageUtils.GetLayer (leftOrRight));
			oppFinger [i].transform.parent = transform;
			oppFinger [i].transform.position = new Vector3 (startX + i * width, 102.5f, 0);
			// Turns the opponent row to face the player row below it.
			oppFinger [i].transform.eulerAngles = new Vector3 (0, 0, 180);


			myFinger [i] = GameObject.Instantiate (fingerGuessType);
			StageSetter.SetLayer(myFinger [i].transform, StageUtils.GetLayer (leftOrRight));
			myFinger [i].transform.parent = transform;
			myFinger [i].transform.position = new Vector3 (startX + i * width, -57.5f, 0);

		}
	}

	void UpgradeDiffcult(int diffcultAdd) {
		diffcult += diffcultAdd;
		if (diffcult > 10) {
			diffcult = 10;
		}
		// With curCount 3, difficulty 0 gives 14s and difficulty 10 gives 14 - 10*0.7 = 7s. The
		// cap of 10 keeps the time at 4 + curCount or more.
		roundTime = 8 + curCount * 2 - (diffcult * (0.4f + 0.1f * curCount));
	}

	/// <summary>
	/// The bonus is added to count rather than curCount, so repeated calls don't stack. Star counts
	/// other than 1 and 2 change nothing.
	/// </summary>
	void UpgradeStarAdd (int starCount) {
		if (starCount == 1) {
            curCount = count + 1;
            needRebuild = true;
		} else if (starCount == 2) {
            needRebuild = true;
            curCount = count + 2;
		}
	}

	void _NewRound () {
		if (needRebuild) {
			// The old hands are destroyed using the old array length before _BuildFingers replaces
			// both arrays with curCount entries.
			for (int i = 0; i < oppFinger.Length; i++) {
				DestroyObject (oppFinger [i]);
				DestroyObject (myFinger [i]);
			}
			_BuildFingers ();
		}


		roundTimer = roundTime;
		for (int j = 0; j < myFinger.Length; j++) {
			oppFinger [j].GetComponent<FingerGuess> ().StartRandom (Random.Range (0.4f, 0.6f));
		}
		myCurFinger = 0;
		// Only the first player hand is shown and cycling. The rest stay hidden until _WinTest
		// reaches them.
		myFinger [0].GetComponent<FingerGuess> ().StartRandom (1000);
		for (int j = 1; j < myFinger.Length; j++) {
			myFinger [j].SetActive (false);
		}
		newRoundDelay = false;
	}

	int myCurFinger = 0;
	bool newRoundDelay = false;

	/// <summary>
	/// Locks the chosen finger into the current player hand. It colours that hand by the result,
	/// then either advances or loses.
	/// </summary>
	void _WinTest (int fingerType) {
		myFinger [myCurFinger].GetComponent<FingerGuess> ().SetFinger (fingerType);
		bool won = oppFinger [myCurFinger].GetComponent<FingerGuess> ().IsOppWin(myFinger [myCurFinger].GetComponent<FingerGuess>());
		myFinger [myCurFinger].GetComponent<FingerGuess> ().SetColor (won);
		if (won) {
			SoundCtrl.instance.PlayRight();
			if (myCurFinger == myFinger.Length - 1) {
				// Freezes the countdown in Update during the 0.5s pause before the next round.
				newRoundDelay = true;
				Invoke ("_NewRound", 0.5f);
			} else {
				myCurFinger++;
				myFinger [myCurFinger].GetComponent<FingerGuess> ().StartRandom (1000);
				myFinger [myCurFinger].SetActive (true);
			}
		} else {
			SoundCtrl.instance.PlayWrong();
			SetLose ();
		}
	}

	public void StartGame() {
		isStartGame = true;
		_NewRound ();
	}

	public void StopGame() {
		isStartGame = false;
		for (int i = 0; i < myFinger.Length; i++) {
			myFinger [i].GetComponent<FingerGuess> ().OnGameStop ();
			oppFinger [i].GetComponent<FingerGuess> ().OnGameStop ();
		}

	}

	public InputCtrlMode GetInputCtrlMode() {
		// The buttons are crossed over: button 1 picks finger 2 and button 2 picks finger 1, with
		// the image indices matching.
		return new InputCtrlMode {
			type = InputCtrlType.ThreeButton,
			button0ImageIdx = 11,
			button1ImageIdx = 13,
			button2ImageIdx = 12,
            onButton0Down = _OnButton0,
            onButton1Down = _OnButton2,
			onButton2Down = _OnButton1
		};
    }


    // Update is called once per frame
    void Update () {
        if (StageUtils.IsStageStop(this)) {
            return;
        }
		if (isGameLose) {
			return;
		} 
		if (newRoundDelay) {
			timerText.text = roundTimer.ToString ("f1");
			return;
		}
		roundTimer -= Time.deltaTime;
		// A timeout also stops the player hands. Unlike SetLose, it does not call CameraLose or
		// stop gameTimer.
		if (roundTimer < 0) {
			roundTimer = 0;
			isGameLose = true;
			Invoke ("_SetLoseLater", 0.5f);
			timerText.text = "0";
			for (int i = 0; i < myFinger.Length; i++) {
				myFinger [i].GetComponent<FingerGuess> ().OnGameStop ();
			}
		} else {
			timerText.text = roundTimer.ToString ("f1");
		}
	}

    void _OnButton0() {
        if (StageUtils.IsStageStop(this)) {
            return;
        }
        if (isGameLose) {
            return;
        }
        _WinTest(0);
    }

    void _OnButton1() {
        if (StageUtils.IsStageStop(this)) {
            return;
        }
        if (isGameLose) {
			return;
		}
		_WinTest(1);
	}

	void _OnButton2 () {
        if (StageUtils.IsStageStop(this)) {
            return;
        }
        if (isGameLose) {
			return;
		}
		_WinTest(2);
	}

	/// <summary>
	/// Clears both end flags, resumes the timer and cancels any pending _SetLoseLater or _NewRound.
	/// It also resets the player hands to the normal colour, but roundTimer and the current hand
	/// are left as they were.
	/// </summary>
	public void Respawn () {
		isOver = false;
		isGameLose = false;
		gameTimer.Resume ();
		CancelInvoke ();
		for (int i = 0; i < myFinger.Length; i++) {
			myFinger [i].GetComponent<SpriteRenderer> ().color = StageUtils.styleColors [StageUtils.StyleNormal];
		}
	}
}
