using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Table tennis against UncleBat, who guards the top and returns every ball. The player drags Bat
/// along the bottom; the bottom wall is the goal, and a ball in it loses. A ball is served slowly
/// towards Bat, in the slow colour until Bat returns it.
/// </summary>
public class StagePingPong : MonoBehaviour, IStage, ISetLose
{
	public float top { get { return stageBorder.top; } }
	public float left { get { return stageBorder.left; } }
	public float right { get { return stageBorder.right; } }
	public float bottom { get { return stageBorder.bottom; } }

	public GameObject batType;
	public GameObject uncleBatType;
	public GameObject ballType;

	bool leftOrRight;
	Camera stageCamera;

	GameObject bat;
	GameObject uncleBat;
	List<GameObject> balls = new List<GameObject>();

	bool isOver;
	bool isStartGame;
	int diffcult;
	int starCount;
	float speed;

	Text topText;
	Text bottomText;
	GameTimer gameTimer;
	GameStageBorder stageBorder = new GameStageBorder();

	const float batDis = 30;
	const float uncleSpeed = 400;
	const float serveSlowRate = 0.5f;
	const float serveSlowTime = 1.5f;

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
		return new InputCtrlMode { type = InputCtrlType.TouchMoveLR, onTouchMoveRL = _OnTouchMoveRL };
	}

	public void SetLose()
	{
		GameMain.inst.CameraLose(leftOrRight);
		gameTimer.Stop();
		GameMain.inst.CancalSlowDown();
		// isOver waits 1.25 s for the lose camera; Respawn's CancelInvoke drops it.
		Invoke("_SetLoseLater", 1.25f);
	}

	void _SetLoseLater()
	{
		isOver = true;
	}

	public void DeleteBall(GameObject ball)
	{
		balls.Remove(ball);
		Destroy(ball);
	}

	/// <summary>
	/// A new ball leaves UncleBat towards the player's half at a random slant.
	/// </summary>
	void _Serve()
	{
		var ballGO = Instantiate(ballType);
		ballGO.transform.parent = transform;
		ballGO.transform.position = uncleBat.transform.position - new Vector3(0, batDis, 0);
		StageUtils.SetLayer(leftOrRight, ballGO);

		var ball = ballGO.GetComponent<Ball>();
		ball.stage = this;
		ball.SetSpeed(speed);
		var dir = new Vector3(Random.Range(0.3f, 0.8f) * (Random.Range(0, 2) == 0 ? -1 : 1), -1, 0);
		ballGO.GetComponent<Rigidbody2D>().velocity = dir.normalized * speed;
		ballGO.GetComponent<Quad>().material.color = StageUtils.styleColors[StageUtils.StyleHighlight];
		ball.SlowDown(serveSlowRate, serveSlowTime);
		ballGO.GetComponent<Quad>().material.color = StageUtils.styleColors[StageUtils.StyleDisable];
		if (starCount > 0)
		{
			ball.StarAddMode();
		}

		balls.Add(ballGO);
	}

	void UpgradeDiffcult(int diffcultAdd)
	{
		diffcult += diffcultAdd;
		if (diffcult > 10)
		{
			diffcult = 10;
		}
		// Difficulty is capped at 10, so the ball runs from 120 up to 200.
		speed = 120 + diffcult * 8;

		foreach (var ball in balls)
		{
			ball.GetComponent<Ball>().SetSpeed(speed);
		}
	}

	/// <summary>
	/// Star 1 puts the balls into star mode; star 2 adds a second ball. After a revive the timer
	/// replays both, so a second ball is served only while there is one.
	/// </summary>
	void UpgradeStarAdd(int starCount)
	{
		if (starCount == 1)
		{
			this.starCount = 1;
			foreach (var ball in balls)
			{
				ball.GetComponent<Ball>().StarAddMode();
			}
		}
		else if (starCount == 2)
		{
			this.starCount = 2;
			if (balls.Count < 2)
			{
				_Serve();
			}
		}
	}

	public IStage Init(bool leftOrRight, Camera ca, Text topText, Text bottomText, int diffcult, GameTimer timer)
	{
		stageCamera = ca;
		this.leftOrRight = leftOrRight;
		this.topText = topText;
		this.bottomText = bottomText;

		bottomText.text = StageUtils.LoadCtrlDesc(this, leftOrRight);

		stageBorder.Init(transform, StageUtils.GetLayerUntouch(leftOrRight), ca.backgroundColor);
		stageBorder.bottomBorder.AddComponent<PingPongBottom>().stage = this;
		GameStageBorder.SetCameraSize(ca);

		UpgradeDiffcult(diffcult);
		gameTimer = timer;
		timer.onUpgrade = UpgradeDiffcult;
		timer.onStarAdd = UpgradeStarAdd;

		// The names are what Ball tells the two bats apart by.
		bat = Instantiate(batType);
		bat.name = "Bat";
		bat.transform.parent = transform;
		bat.transform.position = new Vector3(0, bottom + batDis, 0);
		StageUtils.SetLayer(leftOrRight, bat);
		bat.GetComponent<Quad>().material.color = StageUtils.leftRightStyleColor[leftOrRight ? 0 : 1];

		uncleBat = Instantiate(uncleBatType);
		uncleBat.name = "UncleBat";
		uncleBat.transform.parent = transform;
		uncleBat.transform.position = new Vector3(0, top - batDis, 0);
		StageUtils.SetLayer(leftOrRight, uncleBat);
		uncleBat.GetComponent<Quad>().material.color = StageUtils.styleColors[StageUtils.StyleNormal2nd];

		return this;
	}

	public void StartGame()
	{
		isStartGame = true;
		if (balls.Count == 0)
		{
			_Serve();
		}
	}

	public void StopGame()
	{
		isStartGame = false;
	}

	/// <summary>
	/// UncleBat follows the highest ball on its way up, or else the highest ball.
	/// </summary>
	void Update()
	{
		if (StageUtils.IsStageStop(this) || balls.Count == 0)
		{
			return;
		}

		GameObject target = null;
		foreach (var ball in balls)
		{
			bool up = ball.GetComponent<Rigidbody2D>().velocity.y > 0;
			bool targetUp = target != null && target.GetComponent<Rigidbody2D>().velocity.y > 0;
			if (target == null || (up && !targetUp) || (up == targetUp && ball.transform.position.y > target.transform.position.y))
			{
				target = ball;
			}
		}

		float halfW = uncleBat.GetComponent<Quad>().width / 2;
		Vector3 p = uncleBat.transform.position;
		p.x = Mathf.MoveTowards(p.x, target.transform.position.x, uncleSpeed * Time.deltaTime);
		p.x = Mathf.Clamp(p.x, left + halfW + 1f, right - halfW - 1f);
		uncleBat.transform.position = p;
	}

	void _OnTouchMoveRL(float deltaX)
	{
		if (StageUtils.IsStageStop(this))
		{
			return;
		}

		float halfW = bat.GetComponent<Quad>().width / 2;
		Vector3 p = bat.transform.position;
		p.x = Mathf.Clamp(p.x + deltaX * 1.25f, left + halfW + 1f, right - halfW - 1f);
		bat.transform.position = p;
	}

	/// <summary>
	/// Clears the balls, centres both bats and serves again.
	/// </summary>
	public void Respawn()
	{
		isOver = false;
		CancelInvoke();
		gameTimer.Resume();

		foreach (var ball in balls)
		{
			Destroy(ball);
		}
		balls.Clear();

		bat.transform.position = new Vector3(0, bottom + batDis, 0);
		uncleBat.transform.position = new Vector3(0, top - batDis, 0);
		_Serve();
	}
}
