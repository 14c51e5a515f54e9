/*
 * Runs the mental-arithmetic stage. CreateQuestion builds an addition, subtraction, multiplication
 * or division question from the op tables and stores its answer. NumberButton presses reach Input,
 * InputClear and InputEnter, which build a typed number of up to three digits and check it.
 * Feedback is held in rightShown and wrongShown and cleared by delayed NextQuestion and ResetWrong
 * calls, which a key press may run first. Update counts curTimer down and ends the stage at zero,
 * and a correct answer refills it through StageUtils.CalcNextTime.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class StageNumber : MonoBehaviour, IStage {
	bool leftOrRight;
	Camera stageCamera;

	public int level;
	public int opLevel;
	int curLevel;
	int curOpLevel;

	public NumberShow numberQuestion;
	public NumberShow numberAnswer;

	public GameObject right;
	public GameObject wrong;

	int diffcult;

	Text topText;
	Text bottomText;
	bool isOver;

	GameTimer gameTimer;

	public IStage Init(bool leftOrRight, Camera ca, Text topText, Text bottomText, int diffcult, GameTimer timer) {
		this.stageCamera = ca;
		this.leftOrRight = leftOrRight;
		this.topText = topText;
		this.bottomText = bottomText;
		GameStageBorder.SetCameraSizeFixSizeNoButton (ca, 320, 350, 140, 80);

		this.gameTimer = timer;

		UpgradeDiffcult (diffcult);
		timer.timeAsScore = false;
		timer.onUpgrade = UpgradeDiffcult;
		timer.onStarAdd = UpgradeStarAdd;

		curLevel = level;
		curOpLevel = opLevel;

		bottomText.text = string.Empty;

		// Only one of the left and right child variants stays active. When leftOrRight is true,
		// children named with _Right are hidden; otherwise those named with _Left are.
		for (int i = 0; i < transform.childCount; ++i) {

			if (leftOrRight) {
				if (transform.GetChild (i).name.Contains ("_Right")) {
					transform.GetChild (i).gameObject.SetActive (false);
				}
			} else {
				if (transform.GetChild (i).name.Contains ("_Left")) {
					transform.GetChild (i).gameObject.SetActive (false);
				}
			}

			StageUtils.SetLayer (leftOrRight, transform.GetChild (i).gameObject);
		}

		curTimer = questionTime;

		StageUtils.SetLayer (leftOrRight, right);
		StageUtils.SetLayer (leftOrRight, wrong);

		wrongShown = false;
		right.SetActive (false);
		wrong.SetActive (false);

		return this;
	}
	public bool IsOver() { return isOver; }

	float questionTime;
	float curTimer;
	int answer;
	int answerInput;

	bool wrongShown;
	bool rightShown;
	bool isStartGame;

	public bool IsStart() { return isStartGame; }

	/// <summary>
	/// Indexed as [size row, operand, min/max], with inclusive bounds. Row 1 of op0 draws the first
	/// operand from 4..9 and the second from 3..8.
	/// </summary>
	static int[,,] op0 = new int[,,] {
		{{2, 5}, {2, 4}},
		{{4, 9}, {3, 8}},
		{{6, 11}, {5, 10}},
		{{8, 14}, {7, 13}},
		{{10, 17}, {9, 15}}
	};

	static int[,,] op1 = new int[,,] {
		{{2, 4}, {2, 4}},
		{{4, 7}, {3, 5}},
		{{6, 8}, {4, 7}},
		{{8, 11}, {5, 8}},
		{{9, 13}, {6, 9}}
	};

	static int[,,] op2 = new int[,,] {
		{{2, 5}, {2, 5}},
		{{3, 6}, {3, 6}},
		{{4, 7}, {4, 7}},
		{{5, 8}, {5, 8}},
		{{6, 9}, {6, 9}}
	};

	public GameTimer GetTimer ()
	{
		return gameTimer;
	}

	public InputCtrlMode GetInputCtrlMode() {
		return new InputCtrlMode();
	}

	public void Input(int number) {
		if (StageUtils.IsStageStop (this)) {
			return;
		}

		// Leading zeros are ignored, and a digit that would take the entry past 999 is dropped.
		if (answerInput == 0 && number == 0) {
			return;
		}

		if (answerInput * 10 + number > 999) {
			return;
		}

		// While feedback is shown, the digit is not added. After a wrong answer it clears the
		// entry; after a right answer it moves to the next question without waiting for the
		// delayed call.
		if (wrongShown) {
			answerInput = 0;
			numberAnswer.Create (answerInput, leftOrRight);

			ResetWrong ();
			return;
		}

		if (rightShown) {
			answerInput = 0;
			numberAnswer.Create (answerInput, leftOrRight);

			NextQuestion ();
			return;
		}

		answerInput = answerInput * 10 + number;
		numberAnswer.Create (answerInput, leftOrRight);
	}
	public void InputEnter() {
		if (StageUtils.IsStageStop (this)) {
			return;
		}

		if (rightShown || wrongShown) {
			return;
		}

		if (answer == answerInput) {
			right.SetActive (true);
			wrong.SetActive (false);
			rightShown = true;

			curTimer = StageUtils.CalcNextTime(curTimer, questionTime);
			gameTimer.AddScore ();

			SoundCtrl.instance.PlayRight();
			// NextQuestion returns early unless rightShown is set, so if a key press has already
			// moved on, this delayed call does nothing.
			Invoke ("NextQuestion", 0.3f);
		} else {
			wrong.SetActive (true);
			right.SetActive (false);
			wrongShown = true;
			SoundCtrl.instance.PlayWrong ();
			Invoke ("ResetWrong", 0.8f);
		}
	}
	public void InputClear() {
		if (StageUtils.IsStageStop (this)) {
			return;
		}

		answerInput = 0;
		numberAnswer.Create (answerInput, leftOrRight);

		// Both calls return early unless their feedback is showing, so C clears the entry and also
		// ends any pending feedback at once.
		ResetWrong ();
		NextQuestion ();
	}
	public void ResetWrong() {
		if (!wrongShown) {
			return;
		}

		right.SetActive (false);
		wrong.SetActive (false);

		wrongShown = false;

		answerInput = 0;
		numberAnswer.Create (answerInput, leftOrRight);
	}
	public void NextQuestion() {
		if (!rightShown) {
			return;
		}

		right.SetActive (false);
		wrong.SetActive (false);

		rightShown = false;

		CreateQuestion ();
	}

	public void CreateQuestion() {
		ResetWrong ();

		int[,,] op = null;
		switch (curOpLevel) {
		case 0:
			op = op0;
			break;

		case 1:
			op = op1;
			break;

		case 2:
			op = op2;
			break;
		}
		var s = curLevel;
		// Outside the easy version the next row is used, so s reaches 4, the last of the five
		// rows, when curLevel is 3.
		if (!GameMain.easyVersion) {s += 1;}
		// The operation is drawn from 0..curOpLevel: 0 is addition or subtraction, 1
		// multiplication and 2 division. All of them use the table chosen by curOpLevel.
		var n = UnityEngine.Random.Range (0, curOpLevel + 1);

		if (n == 0) {
			if (UnityEngine.Random.Range (0, 100) < 50) {
				var n1 = UnityEngine.Random.Range (op [s, 0, 0], op [s, 0, 1] + 1);
				var n2 = UnityEngine.Random.Range (op [s, 1, 0], op [s, 1, 1] + 1);

				answer = n1 + n2;
				numberQuestion.Create (n1, n2, NumberShow.ADD, leftOrRight);
			} else {
				var n1 = UnityEngine.Random.Range (op [s, 0, 0], op [s, 0, 1] + 1);
				var n2 = UnityEngine.Random.Range (op [s, 1, 0], op [s, 1, 1] + 1);

				answer = n1;
				// Shows (n1 + n2) - n2, so the answer is n1 and never negative.
				numberQuestion.Create (n1 + n2, n2, NumberShow.SUB, leftOrRight);
			}
		} else if (n == 1) {
			var n1 = UnityEngine.Random.Range (op [s, 0, 0], op [s, 0, 1] + 1);
			var n2 = UnityEngine.Random.Range (op [s, 1, 0], op [s, 1, 1] + 1);

			answer = n1 * n2;
			numberQuestion.Create (n1, n2, NumberShow.MUL, leftOrRight);
		} else if (n == 2) {
			var n1 = UnityEngine.Random.Range (op [s, 0, 0], op [s, 0, 1] + 1);
			var n2 = UnityEngine.Random.Range (op [s, 1, 0], op [s, 1, 1] + 1);

			answer = n1;
			// Shows (n1 * n2) / n2, so it always divides exactly. n1 4 and n2 6 show 24 / 6 with
			// answer 4.
			numberQuestion.Create (n1 * n2, n2, NumberShow.DIV, leftOrRight);
		}

		answerInput = 0;
		numberAnswer.Create (answerInput, leftOrRight);
	}

	/// <summary>
	/// Recomputed from level and opLevel on every call. Stars first raise the operation level up to
	/// 2, then the size row up to 3. For example, opLevel 0, level 1 and 3 stars give curOpLevel 2
	/// and curLevel 2.
	/// </summary>
	void UpgradeStarAdd(int starCount) {
		curLevel = level;
		curOpLevel = opLevel;

		// curOpLevel 0 .. 2
		while (starCount > 0 && curOpLevel < 2) {
			curOpLevel++;
			starCount--;
		}

		while (starCount > 0 && curLevel < 3) {
			curLevel++;
			starCount--;
		}
	}

	void UpgradeDiffcult(int diffcultAdd) {
		// The clamp uses questionTime from before this change, so a timer above the old limit is
		// cut back to it.
		if (curTimer > questionTime) {
			curTimer = questionTime;
		}

		diffcult += diffcultAdd;

		if (diffcult > 10) {
			diffcult = 10;
		}

		// Difficulty 0 gives 14 s per question, and the cap of 10 gives 9 s.
		questionTime = 14.0f - diffcult * 0.5f;
	}

	public void StartGame () {
		isStartGame = true;
		CreateQuestion();
		answerInput = 0;
		numberAnswer.Create(answerInput, leftOrRight);
	}
	public void StopGame() {
		isStartGame = false;
	}

	void Update() {
		if (StageUtils.IsStageStop (this)) {
			return;
		}

		curTimer -= Time.deltaTime;
		if (curTimer < 0.0f) {
			GameMain.inst.CameraLose (leftOrRight);
			isOver = true;
			// curTimer is held at 0 so the display never shows a negative time.
			curTimer = 0;
		}


		if (curTimer > 3.999f) {
			topText.text = string.Format ("{1}{0}", StageUtils.TimeToStr (curTimer), Lang.Get ("TimeLimit"));
		} else {
			topText.text = string.Format ("{1}<color=#" + StageUtils.GetStyleColorStr(StageUtils.StyleWarning) + ">{0}</color>", StageUtils.TimeToStr (curTimer), Lang.Get ("TimeLimit"));
		}
	}
	public void Respawn() {
		isOver = false;
		gameTimer.Resume ();

		CancelInvoke ();
		// Respawning restores a full question time, and CancelInvoke has already dropped any
		// pending NextQuestion or ResetWrong.
		curTimer = questionTime;
	}

}
