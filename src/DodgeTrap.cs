/*
 * A trap that holds still until its stage starts, then waits out its delay before its gravity
 * scale is switched on. It destroys itself once it falls more than 32 units below the bottom
 * passed to Init. Start zeroes gravity, so nothing falls before Init's delay has been counted
 * down.
 */
using UnityEngine;

public class DodgeTrap : MonoBehaviour 
{
	private float bottom;
	private float delayTimer; //延迟定时器
	private float gScale; //重力比例
	private StageDodgeMan stage; //相关的舞台

	public void Init(StageDodgeMan s, float bottom, float gScale, float delay)
	{
		this.stage = s;
		this.gScale = gScale;
		this.bottom = bottom;
		this.delayTimer = delay;
	}

	/// <summary>
	/// If the delay is still running, the new scale is only stored and is applied when the timer
	/// reaches zero.
	/// </summary>
	private void MB_UpgradeDiffcult(float newGScale)
	{
		gScale = newGScale;
		if(delayTimer <= 0f)
		{
			GetComponent<Rigidbody2D>().gravityScale = gScale;
		}
	}

	private void Start() 
	{
		GetComponent<Rigidbody2D>().gravityScale = 0f;
	}

	private void FixedUpdate() 
	{
		try
		{
			//游戏未开始前，保持不动
			if(!stage.IsStart())
			{
				GetComponent<Rigidbody2D>().gravityScale = 0f;
				GetComponent<Rigidbody2D>().velocity = Vector3.zero;
				return;
			}

			//释放定时器解除冻结状态
			if(delayTimer >= 0f)
			{
				delayTimer -= Time.deltaTime;
				if(delayTimer <= 0f)
				{
					GetComponent<Rigidbody2D>().gravityScale = gScale;
					delayTimer = 0f;
				}
			}

			//自动销毁
			if(transform.position.y < bottom - 32f)
			{
				Destroy(this.gameObject);
			}
		}
		catch(System.Exception)
		{
		}
	}
}
