/*
 * Runs one side of a falling-floors stage. Its border positions come from child colliders named
 * Left, Right, Top and Bottom, and its man is already placed in the scene. Init styles the
 * children through broadcast messages and sets the camera colour. Update spawns floors every
 * genDuration seconds while the man is alive, and picks each floor type with cumulative thresholds
 * on a 0–99 roll. SetLose stops the timer and sets IsOver after 0.5 s unless Respawn cancels it
 * first.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class StageGoDown_temp : MonoBehaviour, IStage
{
	private bool leftOrRight;

	private Camera stageCamera;

	public Color[] styleColor = new Color[]
	{
		new Color(1f, 0.8f, 0f),
		new Color(1f, 0.52156866f, 0.21960784f)
	};

	public Color[] bgColor = new Color[]
	{
		new Color(1f, 0.8f, 0f),
		new Color(1f, 0.52156866f, 0.21960784f)
	};

	public bool hasSpecialFloor;

	public GameObject manType;

	public GameObject man;

	public GameObject floorType;

	public GameObject moveLeftType;

	public GameObject moveRightType;

	public GameObject JumpUpType;

	public Texture topTrapTexture;

	public PhysicsMaterial2D phyMat;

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

	private StageBorder2 stageBorder = new StageBorder2();

	private bool isStartGame;

	private GameTimer gameTimer;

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

	public void SetLose()
	{
		this.gameTimer.Stop();
		GameMain.inst.CancalSlowDown();
		base.Invoke("_SetLoseLater", 0.5f);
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

	private void UpgradeDiffcult(int diffcultAdd)
	{
		this.diffcult += diffcultAdd;
		if (this.diffcult > 10)
		{
			this.diffcult = 10;
		}
		// Speed is 25 + 3.5 per level, capped at level 10, so genDuration runs from 85 / 25 = 3.4
		// s down to 85 / 60 ≈ 1.42 s.
		this.speed = 25f + this.diffcult * 3.5f;
		float floorSpacing = 85f;
		this.genDuration = floorSpacing / this.speed;
		base.BroadcastMessage("MB_UpgradeDiffcult", this.speed, SendMessageOptions.DontRequireReceiver);
	}

	public IStage Init(bool leftOrRight, Camera ca, Text topText, Text bottomText, int diffcult, GameTimer timer)
	{
		this.stageCamera = ca;
		this.leftOrRight = leftOrRight;
		this.topText = topText;
		this.bottomText = bottomText;
		bottomText.text = StageUtils.LoadCtrlDesc(this, leftOrRight);
		this.gameTimer = timer;
		this.UpgradeDiffcult(diffcult);
		timer.onUpgrade = new DiffcultUpgradeDelegate(this.UpgradeDiffcult);
		StageSetter.SetLayer(base.transform, StageUtils.GetLayerUntouch(leftOrRight));
		// These are the inner edges of the four colliders, so the play area lies between them.
		this.stageBorder.left = base.transform.Find("Left").GetComponent<BoxCollider2D>().bounds.max.x;
		this.stageBorder.right = base.transform.Find("Right").GetComponent<BoxCollider2D>().bounds.min.x;
		this.stageBorder.top = base.transform.Find("Top").GetComponent<BoxCollider2D>().bounds.min.y;
		this.stageBorder.bottom = base.transform.Find("Bottom").GetComponent<BoxCollider2D>().bounds.max.y;
		// Style index 0 is used when leftOrRight is true and 1 otherwise; it selects the sprites,
		// colours and camera background.
		int styleIndex = (!leftOrRight) ? 1 : 0;
		base.BroadcastMessage("MC_SetSprite", styleIndex, SendMessageOptions.DontRequireReceiver);
		base.BroadcastMessage("MC_SetColor", this.styleColor[styleIndex], SendMessageOptions.DontRequireReceiver);
		base.BroadcastMessage("MC_SetSpriteFlip", leftOrRight, SendMessageOptions.DontRequireReceiver);
		base.BroadcastMessage("MC_SetBgColor", this.bgColor[styleIndex], SendMessageOptions.DontRequireReceiver);
		ca.backgroundColor = this.bgColor[styleIndex];
		StageUtils.SetLayer(leftOrRight, this.man);
		GameObject floor = UnityEngine.Object.Instantiate<GameObject>(this.floorType);
		floor.transform.parent = base.transform;
		// The first floor is placed 20 below the man's scene position, not at the spawn height
		// used for later floors.
		floor.transform.position = new Vector3(0f, this.man.transform.position.y - 20f, 0f);
		StageUtils.SetLayer(leftOrRight, floor);
		this.lastFloorGO = floor;
		this.genTimer = this.genDuration;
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

	private GameObject _CreateOneFloor(float x, float y)
	{
		GameObject floor;
		int roll = UnityEngine.Random.Range(0, 100);
		// These are cumulative thresholds, used only when hasSpecialFloor is set. At difficulty 4
		// they are 7, 19 and 31, so rolls 0–6 give JumpUp, 7–18 move-left, 19–30 move-right and
		// the rest a plain floor. At difficulty 10 they reach 10, 25 and 40.
		if (roll < 5f + this.diffcult / 2f && this.hasSpecialFloor)
		{
			floor = UnityEngine.Object.Instantiate<GameObject>(this.JumpUpType);
		}
		else if (roll < 15f + 2f * (this.diffcult / 2f) && this.hasSpecialFloor)
		{
			floor = UnityEngine.Object.Instantiate<GameObject>(this.moveLeftType);
		}
		else if (roll < 25f + 3 * this.diffcult / 2f && this.hasSpecialFloor)
		{
			floor = UnityEngine.Object.Instantiate<GameObject>(this.moveRightType);
		}
		else
		{
			floor = UnityEngine.Object.Instantiate<GameObject>(this.floorType);
		}
		floor.transform.parent = base.transform;
		floor.transform.position = new Vector3(x, y, 0f);
		StageUtils.SetLayer(this.leftOrRight, floor);
		this.lastFloorGO = floor;
		return floor;
	}

	private void _GenFloor()
	{
		float margin = 70f;
		int roll = UnityEngine.Random.Range(0, 100);
		// Rolls 0–19 place a pair 35 inside each border, 20–39 place a pair at random spots in
		// each half, and any other roll places a single floor. Both kinds of pair need the
		// previous call to have made a single floor.
		if (roll < 20 && !this.lastGen2Floor)
		{
			float edgeLeftX = this.stageBorder.left + margin / 2f;
			float edgeRightX = this.stageBorder.right - margin / 2f;
			this._CreateOneFloor(edgeLeftX, this.stageBorder.bottom + 15f);
			this._CreateOneFloor(edgeRightX, this.stageBorder.bottom + 15f);
			this.lastGen2Floor = true;
			this.lastFloorPosX1 = edgeLeftX;
			this.lastFloorPosX2 = edgeRightX;
		}
		else if (roll < 40 && !this.lastGen2Floor)
		{
			float centerX = (this.stageBorder.right + this.stageBorder.left) / 2f;
			float leftX = UnityEngine.Random.Range(this.stageBorder.left + margin, centerX - margin);
			float rightX = UnityEngine.Random.Range(centerX + margin, this.stageBorder.right - margin);
			this._CreateOneFloor(leftX, this.stageBorder.bottom + 15f);
			this._CreateOneFloor(rightX, this.stageBorder.bottom + 15f);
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
					// After a pair, the single floor goes between them with 70 clearance on each
					// side, or anywhere if they are closer than 140.
					x = UnityEngine.Random.Range(this.lastFloorPosX1 + margin, this.lastFloorPosX2 - margin);
				}
			}
			else
			{
				x = UnityEngine.Random.Range(this.stageBorder.left + margin, this.stageBorder.right - margin);
				this.lastFloorPosX = x;
			}
			this._CreateOneFloor(x, this.stageBorder.bottom + 15f);
			this.lastGen2Floor = false;
		}
	}

	private void Update()
	{
		if (StageUtils.IsStageStop(this))
		{
			return;
		}
		// Adding genDuration instead of resetting keeps the leftover time. The timer keeps cycling
		// while the man is dead but spawns nothing.
		this.genTimer -= Time.deltaTime;
		if (this.genTimer < 0f)
		{
			this.genTimer += this.genDuration;
			if (!this.goDownMan.die)
			{
				this._GenFloor();
			}
		}
	}

	public void Respawn()
	{
		// Puts the man 20 above the newest floor, clears IsOver, cancels the pending _SetLoseLater
		// and resumes the timer.
		this.goDownMan.Respawn(this.lastFloorGO.transform.position + new Vector3(0f, 20f, 0f));
		this.isOver = false;
		base.CancelInvoke("_SetLoseLater");
		this.gameTimer.Resume();
	}
}
