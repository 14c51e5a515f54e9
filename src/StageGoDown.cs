/*
 * Runs one side of a falling-floors stage. Init builds the borders (top and bottom tagged Trap,
 * sides tagged Wall), spawns the man above a first floor, and hooks the timer callbacks that raise
 * difficulty and star count. Update spawns floors at the bottom whenever the newest floor has
 * risen far enough, choosing each prefab by weights set from hasSpecialFloor and starCount.
 * IsStart gates motion in the man and the blocks, and a loss becomes IsOver only after a delay
 * that Respawn can cancel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class StageGoDown : MonoBehaviour, IStage
{
	private bool leftOrRight;

	private Camera stageCamera;

	public Color[] styleColor = new Color[2];

	public bool hasSpecialFloor;

	public GameObject manType;

	public GameObject floorType;

	public GameObject moveLeftType;

	public GameObject moveRightType;

	public GameObject JumpUpType;

	public GameObject moveLeftTypeFast;

	public GameObject moveRightTypeFast;

	public GameObject scaleType;

	public GameObject crashType;

	public PhysicsMaterial2D phyMat;

	private GameObject man;

	private float genDuration;

	private float genTimer;

	private bool isOver;

	private int diffcult;

	private Text topText;

	private Text bottomText;

	private float lastFloorPosX;

	private float lastFloorPosX1;

	private float lastFloorPosX2;

	private bool lastGen2Floor;

	private GameObject lastFloorGO;

	private GameStageBorder stageBorder = new GameStageBorder();

	private bool isStartGame;

	private GameTimer gameTimer;

	private int starCount;

	public float top
	{
		get
		{
			return this.stageBorder.top;
		}
	}

	public float left
	{
		get
		{
			return this.stageBorder.left;
		}
	}

	public float right
	{
		get
		{
			return this.stageBorder.right;
		}
	}

	public float bottom
	{
		get
		{
			return this.stageBorder.bottom;
		}
	}

	public float speed { get; private set; }

	public GoDownMan goDownMan
	{
		get
		{
			return this.man.GetComponent<GoDownMan>();
		}
	}

	/// <summary>
	/// Stops the timer and starts the camera lose effect at once, but IsOver turns true only 1.25
	/// seconds later.
	/// </summary>
	public void SetLose()
	{
		this.gameTimer.Stop();
		GameMain.inst.CameraLose(this.leftOrRight);
		GameMain.inst.CancalSlowDown();
		base.Invoke("_SetLoseLater", 1.25f);
	}

	private void _SetLoseLater()
	{
		this.isOver = true;
	}

	public bool IsStart()
	{
		return this.isStartGame;
	}

	public GameTimer GetTimer()
	{
		return this.gameTimer;
	}

	public bool IsOver()
	{
		return this.isOver;
	}

	/// <summary>
	/// Difficulty is capped at 10, and speed is 17.5 + 4.5 per level: 17.5 at level 0 and 62.5 at
	/// level 10.
	/// </summary>
	private void UpgradeDiffcult(int diffcultAdd)
	{
		this.diffcult += diffcultAdd;
		if (this.diffcult > 10)
		{
			this.diffcult = 10;
		}
		this.speed = 17.5f + (this.diffcult * 4.5f);
		float floorSpacing = 85f;
		// This is the time a floor takes to rise the 85-unit spacing, for example 85 / 17.5 ≈ 4.86
		// s at level 0.
		this.genDuration = floorSpacing / this.speed;
		// Sends the new speed to every child that has MB_UpgradeDiffcult, such as GravityBlock;
		// children without that method are skipped.
		base.BroadcastMessage("MB_UpgradeDiffcult", this.speed, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Only the values 1 and 2 change starCount; any other value leaves it as it was.
	/// </summary>
	private void UpgradeStarAdd(int starCount)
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
		this.stageCamera = ca;
		this.leftOrRight = leftOrRight;
		this.topText = topText;
		this.bottomText = bottomText;
		bottomText.text = StageUtils.LoadCtrlDesc(this, leftOrRight);
		this.gameTimer = timer;
		// Difficulty is set before the first floor exists so that floor is initialised with the
		// current speed.
		this.UpgradeDiffcult(diffcult);
		timer.onUpgrade = new DiffcultUpgradeDelegate(this.UpgradeDiffcult);
		timer.onStarAdd = new StarUpgradeDelegate(this.UpgradeStarAdd);
		StageSetter.SetLayer(base.transform, StageUtils.GetLayerUntouch(leftOrRight));
		this.stageBorder.Init(base.transform, StageUtils.GetLayerUntouch(leftOrRight), ca.backgroundColor);
		// The man dies on touching the top or bottom border; the side borders act as walls and use
		// phyMat.
		this.stageBorder.bottomBorder.tag = "Trap";
		this.stageBorder.topBorder.tag = "Trap";
		this.stageBorder.leftBorder.tag = "Wall";
		this.stageBorder.rightBorder.tag = "Wall";
		this.stageBorder.leftBorder.GetComponent<BoxCollider2D>().sharedMaterial = this.phyMat;
		this.stageBorder.rightBorder.GetComponent<BoxCollider2D>().sharedMaterial = this.phyMat;
		GameStageBorder.SetCameraSize(ca);
		this.starCount = 0;
		this.man = UnityEngine.Object.Instantiate<GameObject>(this.manType);
		StageUtils.SetLayer(leftOrRight, this.man);
		this.man.transform.parent = base.transform;
		// The man starts 15 units above the first floor, which sits at the spawn height bottom +
		// 25.
		this.man.transform.position = new Vector3(0f, this.stageBorder.bottom + 40f, 0f);
		GameObject floor = UnityEngine.Object.Instantiate<GameObject>(this.floorType);
		floor.transform.parent = base.transform;
		floor.transform.position = new Vector3(0f, this.stageBorder.bottom + 25f, 0f);
		StageUtils.SetLayer(leftOrRight, floor);
		floor.GetComponent<GoDownFloor>().Init(this, this.speed);
		this.lastFloorGO = floor;
		this.genTimer = this.genDuration;
		this.man.GetComponent<GoDownMan>().Init(this, leftOrRight);
		return this;
	}

	public void StartGame()
	{
		this.isStartGame = true;
	}

	public void StopGame()
	{
		this.isStartGame = false;
	}

	public InputCtrlMode GetInputCtrlMode()
	{
		return new InputCtrlMode
		{
			type = InputCtrlType.TwoButton,
			button0ImageIdx = 0,
			button1ImageIdx = 1
		};
	}

	/// <summary>
	/// Each prefab is added with a weight, and the one returned by Get is instantiated. Because
	/// diffcult / 2 is integer division, at difficulty 5 each special weight is 10 + 2 = 12,
	/// against 50 for a plain floor. Without special floors, starCount 0 gives only plain floors.
	/// </summary>
	private GameObject _CreateOneFloor(float x, float y)
	{
		GameObject floor = null;
		AlralioWeightEvent<GameObject> alralioWeightEvent = new AlralioWeightEvent<GameObject>();
		if (this.hasSpecialFloor)
		{
			if (this.starCount == 0)
			{
				alralioWeightEvent.AddEvent(this.floorType, 50f);
				alralioWeightEvent.AddEvent(this.moveLeftType, 10f + this.diffcult / 2);
				alralioWeightEvent.AddEvent(this.moveRightType, 10f + this.diffcult / 2);
				alralioWeightEvent.AddEvent(this.JumpUpType, 10f + this.diffcult / 2);
			}
			else if (this.starCount == 1)
			{
				alralioWeightEvent.AddEvent(this.floorType, 40f);
				alralioWeightEvent.AddEvent(this.moveLeftTypeFast, 10f + this.diffcult / 2);
				alralioWeightEvent.AddEvent(this.moveRightTypeFast, 10f + this.diffcult / 2);
				alralioWeightEvent.AddEvent(this.JumpUpType, 10f + this.diffcult / 2);
			}
			else if (this.starCount == 2)
			{
				alralioWeightEvent.AddEvent(this.floorType, 40f);
				alralioWeightEvent.AddEvent(this.moveLeftTypeFast, 10f + this.diffcult / 2);
				alralioWeightEvent.AddEvent(this.moveRightTypeFast, 10f + this.diffcult / 2);
				alralioWeightEvent.AddEvent(this.JumpUpType, 10f + this.diffcult / 2);
				alralioWeightEvent.AddEvent(this.crashType, 10f + this.diffcult / 2);
				alralioWeightEvent.AddEvent(this.scaleType, 10f + this.diffcult / 2);
			}
		}
		else if (this.starCount == 0)
		{
			alralioWeightEvent.AddEvent(this.floorType, 10f);
		}
		else if (this.starCount == 1)
		{
			alralioWeightEvent.AddEvent(this.floorType, 80f);
			alralioWeightEvent.AddEvent(this.moveLeftType, 10f);
			alralioWeightEvent.AddEvent(this.moveRightType, 10f);
		}
		else if (this.starCount == 2)
		{
			alralioWeightEvent.AddEvent(this.floorType, 70f);
			alralioWeightEvent.AddEvent(this.moveLeftType, 10f);
			alralioWeightEvent.AddEvent(this.moveRightType, 10f);
			alralioWeightEvent.AddEvent(this.JumpUpType, 10f);
		}
		floor = UnityEngine.Object.Instantiate<GameObject>(alralioWeightEvent.Get());
		floor.transform.parent = base.transform;
		floor.transform.position = new Vector3(x, y, 0f);
		StageSetter.SetLayer(floor.transform, StageUtils.GetLayerUntouch(this.leftOrRight));
		floor.GetComponent<GoDownFloor>().Init(this, this.speed);
		// This floor becomes the one Update watches for spawning and the one Respawn lands on.
		this.lastFloorGO = floor;
		return floor;
	}

	private void _GenFloor()
	{
		float margin = 70f;
		int roll = UnityEngine.Random.Range(0, 100);
		// A roll of 0–39 makes a pair, but only when the previous call made a single floor, so two
		// pairs never come in a row.
		if (roll < 40 && !this.lastGen2Floor)
		{
			float centerX = (this.stageBorder.right + this.stageBorder.left) / 2f;
			// Each pair floor goes in its own half, at least 70 from both the border and the
			// centre line.
			float leftX = UnityEngine.Random.Range(this.stageBorder.left + margin, centerX - margin);
			float rightX = UnityEngine.Random.Range(centerX + margin, this.stageBorder.right - margin);
			this._CreateOneFloor(leftX, this.stageBorder.bottom + 25f);
			this._CreateOneFloor(rightX, this.stageBorder.bottom + 25f);
			this.lastGen2Floor = true;
			this.lastFloorPosX1 = leftX;
			this.lastFloorPosX2 = rightX;
		}
		else
		{
			float x;
			if (this.lastGen2Floor)
			{
				if (this.lastFloorPosX1 + margin > this.lastFloorPosX2 - margin)
				{
					x = UnityEngine.Random.Range(this.stageBorder.left + margin, this.stageBorder.right - margin);
				}
				else
				{
					// After a pair, the single floor lands between them with 70 clearance on each
					// side; for example, a pair at -100 and 120 gives x in [-30, 50]. If they are
					// under 140 apart, x may be anywhere.
					x = UnityEngine.Random.Range(this.lastFloorPosX1 + margin, this.lastFloorPosX2 - margin);
				}
			}
			else
			{
				x = UnityEngine.Random.Range(this.stageBorder.left + margin, this.stageBorder.right - margin);
				this.lastFloorPosX = x;
			}
			this._CreateOneFloor(x, this.stageBorder.bottom + 25f);
			this.lastGen2Floor = false;
		}
	}

	private void Update()
	{
		if (StageUtils.IsStageStop(this))
		{
			return;
		}
		// A new floor spawns once the newest floor has risen 85 above bottom + 25. Since the new
		// floor replaces lastFloorGO, each rise triggers one spawn, and spawning stops if that
		// object is destroyed.
		if (this.lastFloorGO != null && this.lastFloorGO.transform.position.y > this.stageBorder.bottom + 25f + 85f)
		{
			this._GenFloor();
		}
	}

	public void Respawn()
	{
		// Puts the man 20 above the newest floor, cancels the pending IsOver and resumes the
		// timer.
		this.goDownMan.Respawn(this.lastFloorGO.transform.position + new Vector3(0f, 20f, 0f));
		this.isOver = false;
		base.CancelInvoke("_SetLoseLater");
		this.gameTimer.Resume();
	}
}
