/*
 * Reports a loss to its stage the first time a DodgeBall touches it. The hit flag blocks further
 * reports until Respawn clears it; other colliders are ignored.
 */
using UnityEngine;

/// <summary>
/// 玩家拖动的挡板：碰到球即失败，复活前不再触发
/// </summary>
public class DodgeBallBat : MonoBehaviour
{
	private StageDodgeBall stage;
	private bool hit;

	public void Init(StageDodgeBall s, bool leftOrRight)
	{
		this.stage = s;
	}

	public void Respawn()
	{
		hit = false;
	}

	private void OnCollisionEnter2D(Collision2D coll)
	{
		if(hit || coll.gameObject.GetComponent<DodgeBall>() == null)
		{
			return;
		}

		hit = true;
		stage.SetLose();
	}
}
