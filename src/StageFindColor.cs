/*
 * Runs a find-the-odd-colour stage: StageFindColor lays out a square grid of FindColorGrid tiles
 * that share one colour, with one tile shifted partway toward a matching contrast colour. A tap on
 * the odd tile calls SetRight, which scores, resets the countdown, hides the other tiles and
 * builds a new board 0.3 s later; other taps call SetWrong, which only counts. Update ends the
 * stage when the countdown passes zero or the allowed wrong taps are used up, and the odd tile
 * then pulses to reveal itself. Timer callbacks set the time per difficulty and set the grid size,
 * colour gap and allowed mistakes per star.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class FindColorGrid : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	public Texture wrong;
	public Texture right;

	StageFindColor stage;
	bool isDiff;

	Color color;

	bool showColor;
	float showColorTimer;

	public void Init(StageFindColor s, bool isDiff, Color color)
	{
		stage = s;
		this.isDiff = isDiff;
		this.color = color;

		GetComponent<Quad>().material.color = color;
	}

	public void ShowColor()
	{
		// Update blends toward white from the next frame on, so the highlight colour shows for at
		// most one frame.
		showColor = true;
		showColorTimer = 0;
		GetComponent<Quad>().material.color = StageUtils.styleColors[StageUtils.StyleHighlight];
	}

	public void ResetColor()
	{
		GetComponent<Quad>().material.color = color;
		GetComponent<Quad>().material.mainTexture = null;
		showColor = false;
		showColorTimer = 0;
	}

	public void Update()
	{
		if (showColor)
		{
			showColorTimer += Time.deltaTime;
			// PingPong over 0.5, doubled, gives a 0–1–0 triangle with a one-second period: at 0.25
			// s and at 0.75 s the tile is halfway to white, and at 0.5 s it is fully white.
			float rv = Mathf.PingPong(showColorTimer, 0.5f) * 2;
			Color v = Color.Lerp(color, Color.white, rv);
			GetComponent<Quad>().material.color = v;
		}
	}

	public void OnPointerDown(PointerEventData data)
	{
		// Taps are ignored while the stage is stopped and during the pause after a correct answer.
		if (StageUtils.IsStageStop(stage) || stage.inRightWait)
		{
			return;
		}

		if (isDiff)
		{
			stage.SetRight();
			GetComponent<Quad>().material.color = StageUtils.styleColors[StageUtils.StyleHighlight];
			GetComponent<Quad>().material.mainTexture = right;

			SoundCtrl.instance.PlayRight();
		}
		else
		{
			stage.SetWrong();
			GetComponent<Quad>().material.color = StageUtils.styleColors[StageUtils.StyleWarning];
			GetComponent<Quad>().material.mainTexture = wrong;

			SoundCtrl.instance.PlayWrong();

			// The delay matches the stage's waitTime; a correct tile needs no reset because _Next
			// destroys the board.
			Invoke("ResetColor", 0.3f);
		}
	}

	public void OnPointerUp(PointerEventData data)
	{
	}
}

public class StageFindColor : MonoBehaviour, IStage
{
	const float COLOR_DIFF = 0.55f;
	float maxColorDiff = 0.7f;
	/// <summary>
	/// Sets the Lerp weight from the contrast colour toward the base colour, indexed by stars
	/// earned; a higher value puts the odd tile closer to the others.
	/// </summary>
	float[] starColorDiff = new float[]{0.60f, 0.70f, 0.80f};

	LinkedList<GameObject> grids = new LinkedList<GameObject>();

	bool leftOrRight;
	Camera stageCamera;

	public int gridCount;
	/// <summary>
	/// colors and colorsMaxDiff are read with the same index, so colorsMaxDiff needs at least as
	/// many entries.
	/// </summary>
	public Color[] colors;
	public Color[] colorsMaxDiff;

	int curGridCount;

	float colorChangeStep;
	float curColorDiff;

	int lastColorIdx = -1;
	int wrongCount = 3;

	public GameObject gridType;

	FindColorGrid diffOne;

	const int halfWidth = 175;
	const int halfHeight = 180;

	int diffcult;

	Text topText;
	Text bottomText;

	bool isOver;

	float questionTime;
	float curTimer;

	bool isStartGame;

	public bool inRightWait { get; private set; }

	GameTimer gameTimer;

	const float waitTime = 0.3f;

	int wrongCounter;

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

	public void SetRight()
	{
		inRightWait = true;

		// StageUtils.CalcNextTime produces the new remaining time from the current remainder and a
		// full question plus the 0.3 s pause; the countdown keeps running during that pause.
		curTimer = StageUtils.CalcNextTime(curTimer,
			questionTime + waitTime);

		gameTimer.AddScore();
		topText.text = string.Format("{0}", Lang.Get("CompleteOne"));
		Invoke("_Next", waitTime);

		// Hides every tile except the correct one during the pause, leaving the answer on screen;
		// taps wait for the next board.
		foreach (var g in grids)
		{
			if (diffOne.gameObject != g)
			{
				g.SetActive(false);
			}
		}
	}

	void _Next()
	{
		inRightWait = false;
		_CreateGrids();
	}

	public void SetWrong()
	{
		wrongCounter++;
	}

	void _ClearGrids()
	{
		foreach (var g in grids)
		{
			GameObject.DestroyObject(g);
		}
		grids.Clear();
	}

	void _CreateGrids()
	{
		_ClearGrids();

		float MarginX = 2;
		// 350/curGridCount is integer division done before the float multiply. With 6 columns it
		// gives 58, so GridW is 56 and GridYCount is (int)(360/58) = 6, and the first tile sits at
		// x = −143, y = 152.
		float GridW = (halfWidth*2/curGridCount*1.0f - MarginX);
		int GridYCount = (int)(360/(GridW+MarginX));

		int diffX = UnityEngine.Random.Range(0, curGridCount);
		int diffY = UnityEngine.Random.Range(0, GridYCount);

		int colorIdx = UnityEngine.Random.Range(0, colors.Length);
		// One re-roll, then a step to the next index, so with two or more colours a board never
		// repeats the previous colour.
		if (colorIdx == lastColorIdx)
		{
			colorIdx = UnityEngine.Random.Range(0, colors.Length);
		}
		if (colorIdx == lastColorIdx)
		{
			colorIdx = (colorIdx+1)%colors.Length;
		}

		Color color = colors[colorIdx];
		// At curColorDiff 0.6 the odd colour lies 60% of the way from the contrast colour to the
		// base colour.
		var diffculColor = Color.Lerp(colorsMaxDiff[colorIdx], color, curColorDiff);

		lastColorIdx = colorIdx;

		for (int y = 0; y < GridYCount; ++y)
		{
			for (int x = 0; x < curGridCount; ++x)
			{
				var posx = -halfWidth + x*(GridW+MarginX) + 2.0f*MarginX + GridW/2;
				var posy = halfHeight - y*(GridW+MarginX) - GridW/2;

				var go = Instantiate(gridType);
				go.transform.parent = this.transform;
				go.transform.position = new Vector3(posx, posy, 0);

				go.GetComponent<Quad>().width = GridW;
				go.GetComponent<Quad>().height = GridW;
				go.GetComponent<BoxCollider2D>().size = new Vector2(GridW, GridW);
				if (y == diffY && x == diffX)
				{
					go.GetComponent<FindColorGrid>().Init(this, true, diffculColor);
					diffOne = go.GetComponent<FindColorGrid>();
				}
				else
				{
					go.GetComponent<FindColorGrid>().Init(this, false, color);
				}

				StageUtils.SetLayer(leftOrRight, go);

				grids.AddLast(go);
			}
		}

		// Mistakes count per board, and each new board starts again at zero.
		wrongCounter = 0;
	}

	void UpgradeDiffcult(int diffcultAdd)
	{
		diffcult += diffcultAdd;
		if (diffcult > 10)
		{
			diffcult = 10;
		}

		// Caps the remaining time at the old question length before that length changes; on the
		// call from Init both are still zero.
		if (curTimer > questionTime)
		{
			curTimer = questionTime;
		}

		// At difficulty 4 with 7 columns this gives 10 s; 8 columns add 2 s and 9 or more add 4 s.
		// It reads curGridCount, so Init must set that first.
		questionTime = 12.0f - diffcult * 0.5f;
		if (curGridCount >= 9)
		{
			questionTime += 4.0f;
		}
		else if (curGridCount >= 8)
		{
			questionTime += 2.0f;
		}
	}

	void UpgradeStarAdd(int starCount)
	{
		// Other star counts change nothing. The new grid size and colour gap take effect on the
		// next board.
		if (starCount == 1)
		{
			wrongCount = 2;
			curGridCount = gridCount-1;
			curColorDiff = starColorDiff[1];
		}
		else if (starCount == 2)
		{
			wrongCount = 1;
			curGridCount = gridCount;
			curColorDiff = starColorDiff[2];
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

		// Lowers the public gridCount itself, so every size derived from it later is one smaller.
		if (GameMain.easyVersion)
		{
			gridCount -= 1;
		}
		wrongCount = 3;

		topText.text = "";

		gameTimer = timer;
		timer.onUpgrade = UpgradeDiffcult;
		timer.onStarAdd = UpgradeStarAdd;
		timer.timeAsScore = false;

		curGridCount = gridCount - 2;
		UpgradeDiffcult(diffcult);
		curTimer = questionTime;

		curColorDiff = starColorDiff[0];
		colorChangeStep = maxColorDiff / (gridCount-curGridCount);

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
		if (StageUtils.IsStageStop(this))
		{
			return;
		}

		// The countdown runs before the inRightWait check, so time passes during the pause too.
		// The ending branches do not return, so the text still updates on that frame.
		curTimer -= Time.deltaTime;
		if (curTimer < 0)
		{
			isOver = true;
			diffOne.ShowColor();
			GameMain.inst.CameraLose(leftOrRight);
			gameTimer.Stop();
		}

		if (inRightWait)
		{
			return;
		}

		string strWrong = string.Format("{0}<color=#"+StageUtils.GetStyleColorStr(StageUtils.StyleHighlight)+">{1}/{2}</color>", Lang.Get("WrongCount"), wrongCounter, wrongCount);
		string strTime;
		if (curTimer > 3.999f)
		{
			strTime = string.Format("{1}{0}", StageUtils.TimeToStr(curTimer), Lang.Get("TimeLimit"));
		}
		else
		{
			strTime = string.Format("{1}<color=#"+StageUtils.GetStyleColorStr(StageUtils.StyleHighlight)+">{0}</color>", StageUtils.TimeToStr(curTimer), Lang.Get("TimeLimit"));
		}
		topText.text = strWrong + "  " + strTime;

		if (wrongCounter >= wrongCount)
		{
			isOver = true;
			diffOne.ShowColor();
			GameMain.inst.CameraLose(leftOrRight);
			gameTimer.Stop();
		}
	}

	public void Respawn()
	{
		isOver = false;
		gameTimer.Resume();
		curTimer = questionTime;
		// Drops a pending _Next or any other delayed call on this stage.
		CancelInvoke();
	}
}
