using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// The man of one lane, standing at the centre of his cage with his feet at its origin. Fall lays
/// him flat under the blades at heights 10 and 15, Grab lifts him to the bar over those at 5 and 10,
/// Dodge steps him aside from a blade falling from above. A pose lasts actTime, a dodge dodgeTime,
/// as a falling blade is slower to pass him (0.74 s at difficulty 0); standing again, he can act
/// after recoverTime.
/// </summary>
public class ActMan : MonoBehaviour
{
	public Sprite standSprite;
	public Sprite fallSprite;
	public Sprite grabSprite;
	public Sprite dieSprite;

	StageActMan stage;
	bool leftOrRight;
	public bool die { get; private set; }

	/// <summary>
	/// 0 standing, 1 fallen, 2 hanging, 3 stepped aside.
	/// </summary>
	int state;
	float stateTimer;
	Vector3 orignScale;

	const float actTime = 0.6f;
	const float dodgeTime = 1f;
	const float recoverTime = 0.25f;
	const float fallScale = 0.3f;
	const float grabHeight = 13;
	const float dodgeDis = 30;

	public void Init(StageActMan s, bool leftOrRight)
	{
		stage = s;
		this.leftOrRight = leftOrRight;
		orignScale = transform.localScale;
		GetComponent<SpriteRenderer>().color = StageUtils.leftRightStyleColor[leftOrRight ? 0 : 1];
		_Stand();
		stateTimer = 0;
	}

	bool _CanAct()
	{
		return !die && state == 0 && stateTimer <= 0;
	}

	public void Fall()
	{
		if (!_CanAct())
		{
			return;
		}
		state = 1;
		stateTimer = actTime;
		transform.localScale = new Vector3(orignScale.x, orignScale.y * fallScale, orignScale.z);
		GetComponent<SpriteRenderer>().sprite = fallSprite;
	}

	public void Grab()
	{
		if (!_CanAct())
		{
			return;
		}
		state = 2;
		stateTimer = actTime;
		transform.localPosition = new Vector3(0, grabHeight, 0);
		GetComponent<SpriteRenderer>().sprite = grabSprite;
	}

	public void Dodge()
	{
		if (!_CanAct())
		{
			return;
		}
		state = 3;
		stateTimer = dodgeTime;
		bool toRight = Random.Range(0, 2) == 0;
		transform.localPosition = new Vector3(toRight ? dodgeDis : -dodgeDis, 0, 0);
		GetComponent<SpriteRenderer>().flipX = !toRight;
	}

	void _Stand()
	{
		state = 0;
		stateTimer = recoverTime;
		transform.localPosition = Vector3.zero;
		transform.localScale = orignScale;
		GetComponent<SpriteRenderer>().sprite = standSprite;
		GetComponent<SpriteRenderer>().flipX = false;
	}

	void Update()
	{
		if (StageUtils.IsStageStop(stage) || die)
		{
			return;
		}

		stateTimer -= Time.deltaTime;
		if (state != 0 && stateTimer < 0)
		{
			_Stand();
		}
	}

	public void Die()
	{
		SoundCtrl.instance.PlayDie();
		die = true;
		GetComponent<SpriteRenderer>().sprite = dieSprite;

		Achivement.AddManDieCount();
	}

	void OnCollisionEnter2D(Collision2D coll)
	{
		if (coll.gameObject.name == "Knife" && !die)
		{
			Die();
			stage.SetLose();
		}
	}

	public void Respawn()
	{
		die = false;
		_Stand();
		stateTimer = 0;
	}
}

/// <summary>
/// manCount lanes stacked from the top of the stage, one man in each, with blades from the
/// directions the enable flags allow. The player's controls act on every man at once: one control
/// for each enabled move, a tap when there is only one.
/// </summary>
public class StageActMan : MonoBehaviour, IStage, ISetLose
{
	public GameObject cageType;
	public GameObject manType;
	public int manCount = 1;
	public bool enableFall = true;
	public bool enableGrab;
	public bool enableDodge;

	[HideInInspector]
	public Camera stageCamera;
	[HideInInspector]
	public int starCount;

	bool leftOrRight;
	ActCage[] cages;
	ActMan[] men;

	bool isOver;
	bool isStartGame;
	Text topText;
	Text bottomText;
	GameTimer gameTimer;
	GameStageBorder stageBorder = new GameStageBorder();

	/// <summary>
	/// Height of a lane's floor above the bottom of the lane.
	/// </summary>
	const float laneFloor = 20;

	public float top
	{ get { return stageBorder.top; } }

	public float bottom
	{ get { return stageBorder.bottom; } }

	public bool IsOver()
	{
		return isOver;
	}

	public bool IsStart()
	{
		return isStartGame;
	}

	public GameTimer GetTimer()
	{
		return gameTimer;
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

	/// <summary>
	/// Buttons in the order fall, grab, dodge, keeping only the enabled moves.
	/// </summary>
	public InputCtrlMode GetInputCtrlMode()
	{
		var actions = new List<ButtonEventDelegate>();
		var images = new List<int>();
		if (enableFall)
		{
			actions.Add(OnFall);
			images.Add(2);
		}
		if (enableGrab)
		{
			actions.Add(OnGrab);
			images.Add(3);
		}
		if (enableDodge)
		{
			actions.Add(OnDodge);
			images.Add(4);
		}

		var result = new InputCtrlMode();
		if (actions.Count == 1)
		{
			result.type = InputCtrlType.Tap;
			result.onTap = (x, y) => actions[0]();
			return result;
		}

		result.type = actions.Count == 2 ? InputCtrlType.TwoButton : InputCtrlType.ThreeButton;
		result.onButton0Down = actions[0];
		result.button0ImageIdx = images[0];
		result.onButton1Down = actions[1];
		result.button1ImageIdx = images[1];
		if (actions.Count == 3)
		{
			result.onButton2Down = actions[2];
			result.button2ImageIdx = images[2];
		}
		return result;
	}

	void OnFall()
	{
		if (StageUtils.IsStageStop(this))
		{
			return;
		}
		foreach (var man in men)
		{
			man.Fall();
		}
	}

	void OnGrab()
	{
		if (StageUtils.IsStageStop(this))
		{
			return;
		}
		foreach (var man in men)
		{
			man.Grab();
		}
	}

	void OnDodge()
	{
		if (StageUtils.IsStageStop(this))
		{
			return;
		}
		foreach (var man in men)
		{
			man.Dodge();
		}
	}

	void UpgradeDiffcult(int diffcultAdd)
	{
		foreach (var cage in cages)
		{
			cage.UpgradeDiffcult(diffcultAdd);
		}
	}

	/// <summary>
	/// From star 1 each blade brings a second one, from star 2 a pair or another blade (ActCage).
	/// </summary>
	void UpgradeStarAdd(int starCount)
	{
		if (starCount == 1)
		{
			this.starCount = 1;
		}
		else if (starCount == 2)
		{
			this.starCount = 2;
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
		GameStageBorder.SetCameraSize(ca);

		gameTimer = timer;
		timer.onUpgrade = UpgradeDiffcult;
		timer.onStarAdd = UpgradeStarAdd;

		Color color = StageUtils.styleColors[StageUtils.StyleNormal];
		float laneHeight = (top - bottom) / manCount;
		cages = new ActCage[manCount];
		men = new ActMan[manCount];
		for (int i = 0; i < manCount; i++)
		{
			// The three beats of a cycle are dealt out among the lanes, so they take turns: with two
			// lanes the first fires on beats 0 and 2 (mask 5) and the second on beat 1 (mask 2).
			int timeOrder = 0;
			for (int beat = i; beat < 3; beat += manCount)
			{
				timeOrder |= 1 << beat;
			}

			var cageGO = Instantiate(cageType);
			cageGO.transform.parent = transform;
			cageGO.transform.position = new Vector3(0, top - laneHeight * (i + 1) + laneFloor, 0);
			cages[i] = cageGO.GetComponent<ActCage>();
			cages[i].Init(this, leftOrRight, diffcult, color, enableFall, enableGrab, enableDodge, timeOrder);

			var manGO = Instantiate(manType);
			StageUtils.SetLayer(leftOrRight, manGO);
			manGO.transform.parent = cageGO.transform;
			manGO.transform.localPosition = Vector3.zero;
			men[i] = manGO.GetComponent<ActMan>();
			men[i].Init(this, leftOrRight);
		}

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

	/// <summary>
	/// Clears the blades of every lane and stands every man up again.
	/// </summary>
	public void Respawn()
	{
		isOver = false;
		CancelInvoke();
		gameTimer.Resume();

		foreach (var cage in cages)
		{
			cage.Respawn();
		}
		foreach (var man in men)
		{
			man.Respawn();
		}
	}
}
