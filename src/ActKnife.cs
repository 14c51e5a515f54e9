/*
 * Moves one knife along a fixed direction. Its speed ramps linearly from startSpeed to topSpeed
 * over prepareTime, and the knife is destroyed once it passes x ±150 (horizontal) or y -10
 * (falling). Init must supply the values before the first Update.
 */
using UnityEngine;

public class ActKnife : MonoBehaviour {
	Vector3 dir;
	float startSpeed;
	float topSpeed;
	float prepareTime;
	float timer;
	IStage stage;

	public void Init(IStage stage, Vector3 dir, float startSpeed, float topSpeed, float prepareTime)
	{
		this.stage = stage;
		this.dir = dir;
		this.topSpeed = topSpeed;
		this.startSpeed = startSpeed;
		this.prepareTime = prepareTime;
	}

	// Use this for initialization
	void Start () 
	{
		timer = 0;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(StageUtils.IsStageStop(stage))
			return;

		// Lerp clamps its fraction to 0–1, so speed holds at topSpeed after prepareTime. With
		// prepareTime 0.5 and startSpeed 0, the knife is at half speed after 0.25 s.
		float speed = Mathf.Lerp(startSpeed, topSpeed, timer / prepareTime);
		timer += Time.deltaTime;
		transform.localPosition +=  dir * speed * Time.deltaTime;

		if(dir.x > 0)
		{	
			if(transform.localPosition.x > 150)
			{
				DestroyImmediate(gameObject);
			}
		}
		else if(dir.x < 0)
		{
			if(transform.localPosition.x < -150)
			{
				DestroyImmediate(gameObject);
			}
		}
		else if(dir.y < 0)
		{
			if(transform.localPosition.y < -10)
			{
				DestroyImmediate(gameObject);
			}
		}
	}
}
