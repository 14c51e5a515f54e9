/*
 * Init places the ball at the top of its stage and launches it downward at a random slant. After
 * that, FixedUpdate runs each physics step: it freezes the ball while the stage is stopped, and
 * otherwise flips its direction at the stage edges and reapplies the speed.
 */
using UnityEngine;

/// <summary>
/// 躲避球：以恒定速度在舞台的上下左右边界内反弹
/// </summary>
public class DodgeBall : MonoBehaviour
{
	private StageDodgeBall stage;
	private float speed;
	private Vector2 dir;

	public void Init(StageDodgeBall s, float speed)
	{
		this.stage = s;
		this.speed = speed;

		StageUtils.SetLayerUntouch(s.leftOrRight, gameObject);

		//从顶部随机位置出现，斜向下方飞出
		float r = _Radius();
		// The radius offset keeps the whole ball inside the edges.
		transform.position = new Vector3(Random.Range(s.left + r, s.right - r), s.top - r, 0f);
		float angle = Random.Range(20f, 70f) * Mathf.Deg2Rad;
		// The angle lies 20 to 70 degrees below the horizontal; 30 degrees gives (±0.87, -0.5).
		// That is a unit vector, so the velocity's length equals speed.
		dir = new Vector2(Mathf.Cos(angle) * (Random.Range(0, 2) == 0 ? -1f : 1f), -Mathf.Sin(angle));
		GetComponent<Rigidbody2D>().velocity = dir * speed;
	}

	/// <summary>
	/// The new speed takes effect on the next FixedUpdate, which rebuilds velocity from dir.
	/// </summary>
	public void SetSpeed(float speed)
	{
		this.speed = speed;
	}

	private float _Radius()
	{
		// Only the x scale is used, so with a non-uniform scale the radius ignores y.
		return GetComponent<CircleCollider2D>().radius * transform.lossyScale.x;
	}

	private void FixedUpdate()
	{
		Rigidbody2D rb2 = GetComponent<Rigidbody2D>();

		//游戏停止时，球保持不动
		if(StageUtils.IsStageStop(stage))
		{
			rb2.velocity = Vector2.zero;
			return;
		}

		//碰到边界反弹（边界的碰撞把球推回到正好贴着边界）
		Vector3 p = transform.position;
		float r = _Radius();
		// The direction test keeps a ball that is still past an edge after a flip from flipping
		// back on the next step.
		if((p.x <= stage.left + r && dir.x < 0f) || (p.x >= stage.right - r && dir.x > 0f))
		{
			dir.x = -dir.x;
		}
		if((p.y <= stage.bottom + r && dir.y < 0f) || (p.y >= stage.top - r && dir.y > 0f))
		{
			dir.y = -dir.y;
		}

		rb2.velocity = dir * speed;
	}
}
