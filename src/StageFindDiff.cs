using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Players find the one tile whose shape differs from the others: all tiles show shapes[i] but one,
/// which shows its twin shapesDiff[i]. Losing comes from running out of question time or making
/// wrongCount mistakes on one board.
/// </summary>
public class StageFindDiff : MonoBehaviour, IStage, ISetLose
{
	public int gridCount;
	public Sprite[] shapes;
	public Sprite[] shapesDiff;
	public GameObject gridType;

	LinkedList<GameObject> grids = new LinkedList<GameObject>();

	bool leftOrRight;
	Camera stageCamera;

	int curGridCount;
	int lastShapeIdx = -1;
	int wrongCount = 3;
	int wrongCounter;

	FindDiffGrid diffOne;

	const float halfWidth = 175;
	const float halfHeight = 180;
	const float waitTime = 0.3f;

	int diffcult;

	Text topText;
	Text bottomText;

	bool isOver;
	bool setLose;
	bool isStartGame;
	bool inRightWait;

	float questionTime;
	float curTimer;

	GameTimer gameTimer;

	public bool IsStart()
	{
		return isStartGame;
	}

	public bool IsOver()
	{
		return isOver;
	}

	public GameTimer GetTimer()
	{
		return gameTimer;
	}

	public InputCtrlMode GetInputCtrlMode()
	{
		return new InputCtrlMode();
	}

	/// <summary>
	/// Taps count only while the board is in play: not during the pause after a right answer, and
	/// not after a loss.
	/// </summary>
	public void SetRight()
	{
		if (inRightWait || setLose || StageUtils.IsStageStop(this))
		{
			return;
		}
		inRightWait = true;

		curTimer = StageUtils.CalcNextTime(curTimer, questionTime + waitTime);

		gameTimer.AddScore();
		topText.text = Lang.Get("CompleteOne");
		Invoke("_Next", waitTime);
	}

	void _Next()
	{
		inRightWait = false;
		_CreateGrids();
	}

	public void SetWrong()
	{
		if (inRightWait || setLose || StageUtils.IsStageStop(this))
		{
			return;
		}
		wrongCounter++;
	}

	void _CreateGrids()
	{
		foreach (var g in grids)
		{
			Destroy(g);
		}
		grids.Clear();

		float margin = 2;
		float gridW = halfWidth * 2 / curGridCount - margin;
		int rowCount = (int)(halfHeight * 2 / (gridW + margin));

		int diffX = Random.Range(0, curGridCount);
		int diffY = Random.Range(0, rowCount);

		// The shape never repeats the previous board's.
		int shapeIdx = Random.Range(0, shapes.Length);
		if (shapeIdx == lastShapeIdx)
		{
			shapeIdx = (shapeIdx + 1) % shapes.Length;
		}
		lastShapeIdx = shapeIdx;

		for (int y = 0; y < rowCount; ++y)
		{
			for (int x = 0; x < curGridCount; ++x)
			{
				var go = Instantiate(gridType);
				go.transform.parent = transform;
				go.transform.position = new Vector3(
					-halfWidth + x * (gridW + margin) + margin / 2 + gridW / 2,
					halfHeight - y * (gridW + margin) - margin / 2 - gridW / 2, 0);

				// FindDiffGrid.Init builds the borders from the size and on the layer of the tile,
				// so both are set first.
				go.GetComponent<Quad>().width = gridW;
				go.GetComponent<Quad>().height = gridW;
				go.GetComponent<BoxCollider2D>().size = new Vector2(gridW, gridW);
				StageUtils.SetLayer(leftOrRight, go);

				bool isDiff = y == diffY && x == diffX;
				go.GetComponent<FindDiffGrid>().Init(this, isDiff);
				_CreateShape(go, isDiff ? shapesDiff[shapeIdx] : shapes[shapeIdx], gridW);
				if (isDiff)
				{
					diffOne = go.GetComponent<FindDiffGrid>();
				}

				grids.AddLast(go);
			}
		}

		wrongCounter = 0;
	}

	void _CreateShape(GameObject grid, Sprite sprite, float gridW)
	{
		var shape = new GameObject("Shape");
		shape.layer = grid.layer;
		shape.transform.parent = grid.transform;
		shape.transform.localPosition = new Vector3(0, 0, -0.1f);
		// The shape fills 70% of the tile whatever the size of its sprite.
		float size = sprite.rect.width / sprite.pixelsPerUnit;
		shape.transform.localScale = Vector3.one * (gridW * 0.7f / size);

		var sr = shape.AddComponent<SpriteRenderer>();
		sr.sprite = sprite;
		sr.color = StageUtils.leftRightStyleColor[leftOrRight ? 0 : 1];
	}

	/// <summary>
	/// At difficulty 10 a question lasts 12 - 5 = 7 s. The question already running keeps its time.
	/// </summary>
	void UpgradeDiffcult(int diffcultAdd)
	{
		diffcult += diffcultAdd;
		if (diffcult > 10)
		{
			diffcult = 10;
		}
		questionTime = 12.0f - diffcult * 0.5f;
	}

	/// <summary>
	/// Each star allows one mistake fewer and adds a column from the next board on.
	/// </summary>
	void UpgradeStarAdd(int starCount)
	{
		if (starCount == 1)
		{
			wrongCount = 2;
			curGridCount = gridCount - 1;
		}
		else if (starCount == 2)
		{
			wrongCount = 1;
			curGridCount = gridCount;
		}
	}

	public IStage Init(bool leftOrRight, Camera ca, Text topText, Text bottomText, int diffcult, GameTimer timer)
	{
		stageCamera = ca;
		this.leftOrRight = leftOrRight;
		this.topText = topText;
		this.bottomText = bottomText;

		bottomText.text = StageUtils.LoadCtrlDesc(this, leftOrRight);

		GameStageBorder.SetCameraSizeFixSizeNoButton(ca, 370.0f, 380.0f, 140.0f, 80.0f);

		topText.text = "";

		gameTimer = timer;
		timer.onUpgrade = UpgradeDiffcult;
		timer.onStarAdd = UpgradeStarAdd;
		timer.timeAsScore = false;

		// Play starts two columns below gridCount, and the stars raise it back up.
		curGridCount = gridCount - 2;
		UpgradeDiffcult(diffcult);
		curTimer = questionTime;

		return this;
	}

	public void StartGame()
	{
		isStartGame = true;
		_CreateGrids();
	}

	public void StopGame()
	{
		isStartGame = false;
	}

	void Update()
	{
		if (StageUtils.IsStageStop(this) || setLose)
		{
			return;
		}

		curTimer -= Time.deltaTime;

		if (!inRightWait)
		{
			string strWrong = string.Format("{0}<color=#" + StageUtils.GetStyleColorStr(StageUtils.StyleHighlight) + ">{1}/{2}</color>", Lang.Get("WrongCount"), wrongCounter, wrongCount);
			string strTime;
			if (curTimer > 3.999f)
			{
				strTime = string.Format("{1}{0}", StageUtils.TimeToStr(curTimer), Lang.Get("TimeLimit"));
			}
			else
			{
				strTime = string.Format("{1}<color=#" + StageUtils.GetStyleColorStr(StageUtils.StyleHighlight) + ">{0}</color>", StageUtils.TimeToStr(curTimer), Lang.Get("TimeLimit"));
			}
			topText.text = strWrong + "  " + strTime;
		}

		if (curTimer < 0 || wrongCounter >= wrongCount)
		{
			SetLose();
		}
	}

	/// <summary>
	/// Shows the answer and turns the camera at once; IsOver follows 1.25 s later.
	/// </summary>
	public void SetLose()
	{
		setLose = true;
		diffOne.ShowColor();
		gameTimer.Stop();
		GameMain.inst.CancalSlowDown();
		GameMain.inst.CameraLose(leftOrRight);
		Invoke("_SetLoseLater", 1.25f);
	}

	void _SetLoseLater()
	{
		isOver = true;
	}

	/// <summary>
	/// The board stays, with its answer hidden again, a full question time and no mistakes.
	/// </summary>
	public void Respawn()
	{
		isOver = false;
		setLose = false;
		CancelInvoke();
		gameTimer.Resume();

		diffOne.ResetColor();
		curTimer = questionTime;
		wrongCounter = 0;
	}
}
