/*
 * Slides a block sideways across one stage side while that stage runs, and destroys it once it
 * passes x = ±800. Init puts every child and grandchild on the side's layer and gives the stage to
 * any GravityTrap among them. MB_UpgradeDiffcult lets a stage-wide broadcast replace the speed.
 */
using UnityEngine;

public class GravityBlock : MonoBehaviour
{
	public float length;

	[HideInInspector]
	public float speed;

	private IStage stage;

	private bool toRightOrLeft;

	private void MB_UpgradeDiffcult(float newSpeed)
	{
		this.speed = newSpeed;
	}

	public void Init(IStage stage, float speed, bool leftOrRight, bool toRightOrLeft)
	{
		this.stage = stage;
		this.speed = speed;
		this.toRightOrLeft = toRightOrLeft;
		for (int i = 0; i < base.transform.childCount; i++)
		{
			StageUtils.SetLayer(leftOrRight, base.transform.GetChild(i).gameObject);
			if (base.transform.GetChild(i).GetComponent<GravityTrap>() != null)
			{
				base.transform.GetChild(i).GetComponent<GravityTrap>().stage = stage;
			}
			for (int j = 0; j < base.transform.GetChild(i).transform.childCount; j++)
			{
				StageUtils.SetLayer(leftOrRight, base.transform.GetChild(i).GetChild(j).gameObject);
				if (base.transform.GetChild(i).GetChild(j).GetComponent<GravityTrap>() != null)
				{
					base.transform.GetChild(i).GetChild(j).GetComponent<GravityTrap>().stage = stage;
				}
			}
		}
	}

	private void Start()
	{
	}

	private void Update()
	{
		if (!this.stage.IsStart())
		{
			return;
		}
		if (this.toRightOrLeft)
		{
			base.transform.position += new Vector3(Time.deltaTime * this.speed, 0f, 0f);
		}
		else
		{
			base.transform.position -= new Vector3(Time.deltaTime * this.speed, 0f, 0f);
		}
		// Only the bound in the direction of travel applies: -800 for leftward blocks, 800 for
		// rightward ones.
		if ((!this.toRightOrLeft && base.transform.position.x < -800f) || (this.toRightOrLeft && base.transform.position.x > 800f))
		{
			UnityEngine.Object.DestroyObject(base.gameObject);
		}
	}
}
