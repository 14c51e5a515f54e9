/*
 * Runs a dodge stage: a figure starts at the bottom centre while waves of fifteen traps start
 * along the top edge, one per column, each after its own random delay. The GameTimer wired in Init
 * shortens the interval between waves on each difficulty upgrade and raises the scale passed to
 * traps. Update counts down and spawns a wave whenever the interval runs out. SetLose marks the
 * stage over only after 1.25 s, and Respawn cancels that, clears the traps and forces a new wave.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class StageDodgeMan : MonoBehaviour, IStage
{
	GameStageBorder stageBorder = new GameStageBorder();
	bool leftOrRight;
	Camera stageCamera;

	public GameObject manType;
	public GameObject trapType;

	GameObject man;

	float genDuration;
	float genTimer;

	bool isOver;
	int diffcult;
	Text topText;
	Text bottomText;

	float gScale;

	GameTimer gameTimer;

	[HideInInspector]
	public bool isStartGame;

	public float top
	{ get { return stageBorder.top; } }

	public float left
	{ get { return stageBorder.left; } }

	public float right
	{ get { return stageBorder.right; } }

	public float bottom
	{ get { return stageBorder.bottom; } }

	public bool IsOver()
	{
		return isOver;
	}

	public void SetLose()
	{
		gameTimer.Stop();
		GameMain.inst.CancalSlowDown();
		Invoke("_SetLoseLater", 1.25f);
	}

	void _SetLoseLater()
	{
		isOver = true;
	}

	public bool IsStart()
	{
		return isStartGame;
	}

	public GameTimer GetTimer()
	{
		return gameTimer;
	}

	public InputCtrlMode GetInputCtrlMode()
	{
		var result = new InputCtrlMode();
		result.type = InputCtrlType.TwoButton;
		result.button0ImageIdx = 0;
		result.button1ImageIdx = 1;
		return result;
	}

	/// <summary>
	/// Difficulty is capped at 10 and has no lower bound. At 4, genDuration is 11 − 0.9 = 10.1 s
	/// and gScale is 3.5; at 10 they are 8.75 s and 5.0. The new scale is broadcast to this object
	/// and its children, so traps already spawned can pick it up.
	/// </summary>
	void UpgradeDiffcult(int diffcultAdd)
	{
		diffcult += diffcultAdd;
		if (diffcult > 10)
		{
			diffcult = 10;
		}
		genDuration = 11.0f - diffcult * 0.225f;

		gScale = 2.5f + diffcult * 0.25f;

		BroadcastMessage("MB_UpgradeDiffcult", gScale, SendMessageOptions.DontRequireReceiver);
	}

	public IStage Init(bool leftOrRight, Camera ca, Text topText, Text bottomText, int diffcult, GameTimer timer)
	{
		stageCamera = ca;
		this.leftOrRight = leftOrRight;
		this.topText = topText;
		this.bottomText = bottomText;

		bottomText.text = StageUtils.LoadCtrlDesc(this, leftOrRight);

		StageSetter.SetLayer(transform, StageUtils.GetLayerUntouch(leftOrRight));
		stageBorder.Init(transform, StageUtils.GetLayer1(leftOrRight), ca.backgroundColor);

		GameStageBorder.SetCameraSize(ca);

		this.gameTimer = timer;
		UpgradeDiffcult(diffcult);
		timer.onUpgrade = UpgradeDiffcult;

		// _CreateTrap below produces the first wave, so the countdown starts at a full interval.
		genTimer = genDuration;

		bottomText.text = "";

		man = Instantiate(manType);
		StageUtils.SetLayer(leftOrRight, man);

		man.transform.parent = this.transform;
		man.transform.position = new Vector3(0, bottom, 0);

		_CreateTrap();

		man.GetComponent<DodgeMan>().Init(this, leftOrRight);
		return this;
	}

	public void StartGame()
	{
		isStartGame = true;
	}

	public void StopGame()
	{
		isStartGame = false;
	}

	void _CreateTrap()
	{
		// The width is split into 15 columns, and trap i is centred at left + stepH·(i + 0.5).
		// counter is set to 1 and then decremented on every pass, so each trap draws its own delay
		// of 0–3 sixths of genDuration; at 10.1 s that is 0, 1.68, 3.37 or 5.05 s.
		float stepH = (stageBorder.right - stageBorder.left) / 15;

		int counter = 0;
		float delay = 0;
		for (int i = 0; i < 15; ++i)
		{
			if (counter == 0)
			{
				counter = 1;
				delay = genDuration/6 * UnityEngine.Random.Range(0,4);
			}

			var trap = Instantiate(trapType);
			// Respawn finds traps by this name.
			trap.name = "Trap";
			trap.transform.parent = this.transform;
			trap.transform.position = new Vector3(
				stepH * i + stageBorder.left + stepH/2, top, 0);
			trap.GetComponent<DodgeTrap>().Init(this, bottom, gScale, delay);
			StageUtils.SetLayer2(leftOrRight, trap);

			--counter;
		}
	}

	void Update()
	{
		try
		{
		if (StageUtils.IsStageStop(this))
		{
			return;
		}

		genTimer -= Time.deltaTime;
		if (genTimer < 0)
		{
			genTimer = genDuration;
			_CreateTrap();
		}
	}
	catch (System.Exception)
	{}
	}

	public void Respawn()
	{
		man.GetComponent<DodgeMan>().Respawn(new Vector3(0, bottom, 0));
		isOver = false;
		gameTimer.Resume();

		CancelInvoke();

		// Zero makes the next unpaused Update spawn a wave at once.
		genTimer = 0;

		// Destroy is deferred to the end of the frame, so child indices do not shift while this
		// loop runs.
		for (int i = 0; i < transform.childCount; ++i)
		{
			if (transform.GetChild(i).name == "Trap")
			{
				GameObject.DestroyObject(transform.GetChild(i).gameObject);
			}
		}
	}
}
