/*
 * Runs a tap-the-grid stage. Init lays out a square grid sized from count and wires the timer's
 * difficulty and star callbacks. Update decides when _SelectGrid shows a new batch. SetLose and
 * Respawn pause and restore play. Higher difficulty shortens genDuration, and star upgrades
 * enlarge each batch.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class StageHitGrid : MonoBehaviour, IStage, ISetLose {

	public int mode;
	bool leftOrRight;
	List<HitGrid> grids = new List<HitGrid>();
	Camera stageCamera;
	public int count;
	public GameObject gridType;
	bool isOver;
	int diffcult;
	Text topText;
	Text bottomText;
	bool isStartGame;
	GameTimer gameTimer;
	int genCounter;
	float genTimer;
	float genDuration;
	bool _setLose;
	int starAddCount;

	public void SetLose() {
		_setLose = true;
		gameTimer.Stop();
		GameMain.inst.CancalSlowDown();
		GameMain.inst.CameraLose(leftOrRight);
		// isOver is set only after 1.25 s so the lose camera can play first; Respawn's
		// CancelInvoke drops this call if play resumes sooner.
		this.Invoke("_SetLoseLater", 1.25f);
	}
	void _SetLoseLater() {
		isOver = true;
	}

	public bool IsStart() {
		return isStartGame;
	}
	public GameTimer GetTimer() {
		return gameTimer;
	}
	public bool IsOver() {
		return isOver;
	}
	public void StartGame() {
		isStartGame = true;
	}
	public void StopGame() {
		isStartGame = false;
	}
	public IStage Init(bool leftOrRight, Camera ca, Text topText, Text bottomText, int diffcult, GameTimer timer) {
		this.stageCamera = ca;
		this.leftOrRight = leftOrRight;
		this.topText = topText;
		this.bottomText = bottomText;
		bottomText.text = StageUtils.LoadCtrlDesc(this, leftOrRight);
		GameStageBorder.SetCameraSizeFixSizeNoButton(ca, 320, 350, 140, 80);

		float margin = 5;
		var totalWidth = 300;
		int col = count;

		// 300 / col is integer division, done before the margin is subtracted: count 5 gives 60 -
		// 5 = 55, and count 7 gives 42 - 5 = 37.
		float width = totalWidth / col - margin;

		// Rows fill 340 units of height: count 5 gives (int)(340 / 60) = 5 rows.
		int row = (int)((350 - 10) / (width + margin));

		for (int r = 0; r < row; r++) {
			for (int c = 0; c < col; c++) {
				// Cells are centred by their half-width; with width 55 the first column sits at
				// -150 + 27.5 = -122.5, and rows step down from y = 170.
				float x = -totalWidth / 2 + c * (width + margin) + width / 2;
				float y = 170 - r * (width + margin) - width / 2;

				var grid = GameObject.Instantiate<GameObject>(this.gridType);
				grid.transform.parent = this.transform;
				grid.transform.position = new Vector3(x, y, 0);
				grid.GetComponent<Quad>().width = width;
				grid.GetComponent<Quad>().height = width;
				grid.GetComponent<CircleCollider2D>().radius = width * 0.75f;

				grids.Add(grid.GetComponent<HitGrid>());
				grid.GetComponent<HitGrid>().stage = this;
				StageSetter.SetLayer(grid.transform, StageUtils.GetLayer(leftOrRight));
			}
		}

		this.gameTimer = timer;
		// Applied once before the callbacks are registered, so the starting difficulty already
		// sets genDuration.
		UpgradeDiffcult(diffcult);
		timer.onUpgrade = UpgradeDiffcult;
		timer.onStarAdd = UpgradeStarAdd;
		return this;
	}
	void UpgradeStarAdd(int starCount) {
		if (starCount == 1) {
			starAddCount = 1;
		} else if (starCount == 2) {
			starAddCount = 2;
		}
	}
	void UpgradeDiffcult(int diffcultAdd) {
		diffcult += diffcultAdd;
		if (diffcult > 10) {
			diffcult = 10;
		}
		// Difficulty is capped at 10, so genDuration runs from 4 s down to 3 s.
		genDuration = 4f - diffcult * 0.1f;
	}

	public InputCtrlMode GetInputCtrlMode() {
		return new InputCtrlMode() { type = InputCtrlType.NoManaged };
	}

	void _SelectGrid() {
		int count;

		if (mode == 0) {
			if (genCounter != 0 && genCounter % 6 == 0) {
				// Random.Range with ints excludes the upper bound, so each band gives two sizes:
				// every sixth batch shows 3 or 4 grids plus starAddCount.
				count = Random.Range(3+ starAddCount, 5 + starAddCount);
			} else if (genCounter != 0 && genCounter % 3 == 0) {
				count = Random.Range(2 + starAddCount, 4 + starAddCount);
			} else {
				count = Random.Range(1 + starAddCount, 3 + starAddCount);
			}

		} else {
			if (genCounter != 0 && genCounter % 4 == 0) {
				count = Random.Range(4 + starAddCount, 6 + starAddCount);
			} else {
				count = Random.Range(2 + starAddCount, 4 + starAddCount);
			}
		}

		genCounter++;

		for (int i = 0; i < count; i++) {
			int index = Random.Range(0, grids.Count);
			// Up to four random picks look for a hidden grid; if every pick lands on a visible
			// one, the slot is skipped, so a batch can show fewer grids than count.
			if (grids[index].IsAppear()) { index = Random.Range(0, grids.Count); }
			if (grids[index].IsAppear()) { index = Random.Range(0, grids.Count); }
			if (grids[index].IsAppear()) { index = Random.Range(0, grids.Count); }
			if (grids[index].IsAppear()) { continue; }
			grids[index].Appear(mode, genDuration);
		}
	}

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		if (StageUtils.IsStageStop(this)) { return; }
		if (_setLose) { return; }

		if (mode != 0) {
			bool allHidden = true;
			for (int i = 0; i < grids.Count; i++) {
				if (grids[i].IsAppear()) {
					allHidden = false;
				}
			}
			if (allHidden) {
				_SelectGrid();
			}
		}

		if (mode == 0) {
			bool allHidden = true;
			for (int i = 0; i < grids.Count; i++) {
				if (grids[i].IsAppear()) {
					allHidden = false;
				}
			}
			genTimer -= Time.deltaTime;
			// Mode 0 spawns on a timer or whenever the board is empty; the timer restarts at half
			// of genDuration, so batches overlap.
			if (genTimer < 0 || allHidden) {
				_SelectGrid();
				genTimer = genDuration * 0.5f;
			}
		}
	}

	public void Respawn() {
		isOver = false;
		_setLose = false;
		gameTimer.Resume();
		genTimer = genDuration;
		this.CancelInvoke();
		for (int i = 0; i < grids.Count; i++) {
			grids[i].Reset();
		}
	}
}
