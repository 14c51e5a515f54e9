/*
 * A stage where the player drags a bat by touch while balls are spawned on a schedule. Init wires
 * up the texts, border and bat, and hooks the game timer's difficulty and star callbacks.
 * StartGame schedules ball creation through Invoke. SetLose stops the timer and ends the round
 * after a delay. Respawn cancels every pending invoke, destroys all balls and resets the bat.
 * Difficulty raises ball speed and the ball cap; stars add to the cap and spawn tiny or big balls.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class StageDodgeBall : MonoBehaviour, IStage
{
	public float top { get { return stageBorder.top; } }
	public float left { get { return stageBorder.left; } }
	public float right { get { return stageBorder.right; } }
	public float bottom { get { return stageBorder.bottom; } }

	[HideInInspector]
	public bool leftOrRight;
	private Camera stageCamera;
	public GameObject batType;
	public GameObject ballType;
	public GameObject ballTinyType;
	public GameObject ballBigType;

	/// <summary>
	/// Every spawned ball of any kind is tracked here, so speed updates, freezing and respawn
	/// cleanup all reach it.
	/// </summary>
	private List<GameObject> balls = new List<GameObject>();
	private GameObject bat;
	public int ballCountBase = 8;

	private bool isOver;
	private int diffcult = 0;

	private Text topText;
	private Text bottomText;

	private float speed;
	private bool isStartGame;

	private int ballCountWithDiffcult;
	private int ballCountStarAdd;
	
	private GameTimer gameTimer;
	private bool respawn;

	private bool tipsShown;

	private GameStageBorder stageBorder = new GameStageBorder();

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

	//子弹击中时
	public void SetLose()
	{
		if(!isStartGame)
		{
			return;
		}

		//摄像机转动，并停止游戏
		GameMain.inst.CameraLose(leftOrRight);
		gameTimer.Stop();

		// The end is deferred so the camera turn can play first; isOver is set and the balls are
		// frozen only after 1.25 s.
		Invoke("_SetLoseDelay", 1.25f);
	}
	private void _SetLoseDelay()
	{
		isOver = true;
		for(int i = 0; i < balls.Count; ++i)
		{
			balls[i].GetComponent<Rigidbody2D>().velocity = new Vector3(0f, 0f, 0f);
		}
	}

	/// <summary>
	/// Regular balls stop at ballCountWithDiffcult + ballCountStarAdd. Tiny and big balls share the
	/// list, so they count toward that cap. For example, base 8 at difficulty 4 with a star bonus
	/// of 2 gives a cap of 8 + 2 + 2 = 12.
	/// </summary>
	private void _CreateBall()
	{
		if(StageUtils.IsStageStop(this))
		{
			return;
		}

		//判断产生的子弹数量，创建子弹
		if(balls.Count >= ballCountWithDiffcult + ballCountStarAdd)
		{
			return;
		}

		GameObject ballObj = GameObject.Instantiate(ballType);
		ballObj.transform.parent = transform;

		DodgeBall db = ballObj.GetComponent<DodgeBall>();
		db.Init(this, speed);

		balls.Add(ballObj);
	}

	/// <summary>
	/// Big and tiny balls skip the cap check, so a star bonus always produces its extra balls.
	/// </summary>
	private void _CreateBallBig()
	{
		if(StageUtils.IsStageStop(this))
		{
			return;
		}

		GameObject ballObj = GameObject.Instantiate(ballBigType);
		ballObj.transform.parent = transform;

		DodgeBall db = ballObj.GetComponent<DodgeBall>();
		db.Init(this, speed);

		balls.Add(ballObj);
	}

	private void _CreateBallTiny()
	{
		if(StageUtils.IsStageStop(this))
		{
			return;
		}

		GameObject ballObj = GameObject.Instantiate(ballTinyType);
		ballObj.transform.parent = transform;

		DodgeBall db = ballObj.GetComponent<DodgeBall>();
		db.Init(this, speed);

		balls.Add(ballObj);
	}

	public void StartGame()
	{
		isStartGame = true;
		//创建子弹
		int ballCount = ballCountWithDiffcult;
		// With a cap of 10, balls are created at 0 through 9 seconds. The repeating call then
		// starts at 11 seconds and tops the list back up to the cap once per second.
		for(int i = 0; i < ballCount; ++i)
		{
			Invoke("_CreateBall", i * 1f);
		}

		//继续创建子弹
		InvokeRepeating("_CreateBall", ballCount + 1f, 1f);

		// Tips appear only on the first start of this stage, not after a respawn.
		if(!tipsShown)
		{
			StageUtils.ShowTips(this, leftOrRight);
		}

		tipsShown = true;
	}

	public void StopGame()
	{
		isStartGame = false;
		
		//自动停止所有子弹
		for(int i = 0; i < balls.Count; ++i)
		{
			balls[i].GetComponent<Rigidbody2D>().velocity = new Vector3(0f, 0f, 0f);
		}
	}

	public InputCtrlMode GetInputCtrlMode()
	{
		return new InputCtrlMode{type = InputCtrlType.TouchMove, onTouchMove = _OnTouchMove};
	}

	#region 关卡难度变化
	/// <summary>
	/// Difficulty is capped at 10, so speed runs from 55 to 55 + 10 × 4.5 = 100. The cap uses
	/// integer division: difficulty 5 gives 8 + 5 / 2 = 10 balls. Balls already in play are updated
	/// to the new speed at once.
	/// </summary>
	private void UpgradeDiffcult(int diffcultAdd)
	{
		diffcult += diffcultAdd;
		if(diffcult > 10)
			{diffcult = 10;}

		speed = 55f + diffcult * 4.5f;
		ballCountWithDiffcult = ballCountBase + (diffcult / 2);

		//更新子弹速度
		for(int i = 0; i < balls.Count; ++i)
		{
			DodgeBall db = balls[i].GetComponent<DodgeBall>();
			db.SetSpeed(speed);
		}
	}

	/// <summary>
	/// The star bonus replaces the previous value rather than adding to it. Star counts other than
	/// 1 or 2 change nothing.
	/// </summary>
	private void UpgradeStarAdd(int starCount)
	{
		//增加子弹的总数
		if(starCount == 1)
		{
			ballCountStarAdd = 2;

			//生成两个小球
			Invoke("_CreateBallTiny", 1f);
			Invoke("_CreateBallTiny", 2f);
		}
		else if(starCount == 2)
		{
			ballCountStarAdd = 3;

			//生成大球
			Invoke("_CreateBallBig", 1f);
		}
	}
	#endregion

	public IStage Init(bool leftOrRight, Camera ca, Text topText, Text bottomText, int diffcult, GameTimer timer)
	{
		this.stageCamera = ca;
		this.leftOrRight = leftOrRight;
		this.topText = topText;
		this.bottomText = bottomText;

		bottomText.text = StageUtils.LoadCtrlDesc(this, leftOrRight);

		// init border
		stageBorder.Init(transform, StageUtils.GetLayerUntouch(leftOrRight), ca.backgroundColor);

		// The base is set first, and UpgradeDiffcult then applies the starting difficulty, which
		// also sets speed before any ball's Init reads it.
		ballCountWithDiffcult = ballCountBase;
		UpgradeDiffcult(diffcult);

		//DIFFCULT定时器
		gameTimer = timer;
		timer.onUpgrade = UpgradeDiffcult;
		timer.onStarAdd = UpgradeStarAdd;

		GameStageBorder.SetCameraSize(ca);

		bat = GameObject.Instantiate(batType);
		bat.transform.position = Vector3.zero;
		bat.transform.parent = this.transform;

		StageUtils.SetLayerUntouch(leftOrRight, bat);

		DodgeBallBat dbb = bat.GetComponent<DodgeBallBat>();
		dbb.Init(this, leftOrRight);

		Quad quad = bat.GetComponent<Quad>();
		quad.material.color = StageUtils.leftRightStyleColor[leftOrRight ? 0 : 1];

		return this;
	}

	private void Update()
	{
	}

	/// <summary>
	/// Drag input is scaled by 1.25 and capped at 1500 units per second. At a deltaTime of 0.02 the
	/// cap is 30, so a 40-unit drag becomes 50 and is cut to 30 along the same direction. The bat
	/// is then clamped inside the border, less half its width plus 1. The width is used for both
	/// axes.
	/// </summary>
	private void _OnTouchMove(float deltaX, float deltaY)
	{
		if(StageUtils.IsStageStop(this))
		{
			return;
		}

		//最大速度
		float maxDelta = Time.deltaTime * 1500f;

		//放大倍速
		float scale = 1.25f;

		Vector3 p0 = bat.transform.position;
		Vector3 p1 = bat.transform.position + new Vector3(deltaX * scale, deltaY * scale, 0f);
		Vector3 delta = p1 - p0;
		delta.z = 0f;

		if(delta.sqrMagnitude > maxDelta * maxDelta)
		{
			p1 = p0 + delta.normalized * maxDelta;
		}

		//限制最大范围
		p1.x = Mathf.Clamp(p1.x, left + bat.GetComponent<Quad>().width / 2f + 1f, right - bat.GetComponent<Quad>().width / 2f - 1f);
		p1.y = Mathf.Clamp(p1.y, bottom + bat.GetComponent<Quad>().width / 2f + 1f, top - bat.GetComponent<Quad>().width / 2f - 1f);

		bat.transform.position = p1;
	}

	/// <summary>
	/// CancelInvoke also drops any pending _SetLoseDelay and all scheduled spawns. No balls appear
	/// again until something reschedules them, such as StartGame.
	/// </summary>
	public void Respawn()
	{
		isOver = false;
		CancelInvoke(); //取消所有的调用
		gameTimer.Resume();

		//重置玩家
		bat.transform.position = Vector3.zero;

		//删除所有生成的子弹
		for(int i = 0; i < balls.Count; ++i)
		{
			DestroyObject(balls[i].gameObject);
		}
		balls.Clear();

		bat.GetComponent<DodgeBallBat>().Respawn();

		respawn = true;
	}
}
