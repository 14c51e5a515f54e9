/*
 * Spawns knife objects that cross a cage on a repeating timer, with their speed and spawn interval
 * derived from a difficulty level. Init stores the stage, side and colour, tints and layers the
 * cage, computes the timings through UpgradeDiffcult and fills a weighted pool of spawn slots.
 * Update counts genTimer down and calls _CreateKnife. That method checks the stage state and a
 * three-step bitmask, picks a slot and passes it to _CreateKnifeGO; it may also queue extra knives
 * through DOTween according to the star count. Respawn restarts the timer and removes children
 * named "Knife".
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class ActCage : MonoBehaviour {
	public GameObject[] knifeType;
	public GameObject bg;
	public GameObject floor;
	/// <summary>
	/// Pool of slot codes that _CreateKnife draws from uniformly, so duplicates raise a slot's
	/// odds. With both fall and grab enabled, 2 and -2 appear twice each, and dodge adds 0 four
	/// times.
	/// </summary>
	List<int> genPos = new List<int> ();
	StageActMan stage;
	[HideInInspector]
	public float genDuration;
	float genTimer;
	bool leftOrRight;
	int curTimeOrder;
	[HideInInspector]
	public int timeOrder;

	float xKnifeHalfDis = 130; 
	float yKnifeHeight = 100;
	float startSpeed;
	float topSpeed;
	float prepareTime;
	float yKnifeSpeedFactor;
	int diffcult;
	Color color;

	/// <summary>
	/// Only the upper bound is clamped, at 10. For example, diffcult 4 gives topSpeed 55 and
	/// genDuration = 1 + 260/55 - 0.25 + 0.4 ≈ 5.88 seconds.
	/// </summary>
	public void UpgradeDiffcult(int diffcultAdd)
	{
		diffcult += diffcultAdd;
		if(diffcult > 10)
			diffcult = 10;
		topSpeed = 35 + diffcult * 5;
		// Scales the vertical knife's speed to the shorter drop: 100/130*0.8 ≈ 0.62, or 80/130*0.8
		// ≈ 0.49 when yKnifeHeight has been lowered.
		yKnifeSpeedFactor = yKnifeHeight / xKnifeHalfDis * 0.8f;
		prepareTime = 0.5f;
		startSpeed = 0;

		genDuration = 1 + xKnifeHalfDis * 2 / topSpeed - prepareTime / 2 + diffcult * 0.1f;
	}

	public void Init(StageActMan stage, bool leftOrRight, int diffcult, Color color, bool enableFall, bool enableGrab, bool enableDodge, int timeOrder)
	{
		this.leftOrRight = leftOrRight;
		this.stage = stage;
		this.color = color;
		// Must run before UpgradeDiffcult, because yKnifeSpeedFactor is computed from
		// yKnifeHeight.
		if(stage.manCount >= 3)
			yKnifeHeight = 80;

		UpgradeDiffcult (diffcult);
		// The first knife comes after a quarter of the interval rather than a full one.
		genTimer = genDuration / 4;

		GetComponent<SpriteRenderer>().color = color * 0.8f;
		
		StageUtils.SetLayer1(leftOrRight, floor);
		floor.GetComponent<Quad>().material.color = color * 0.8f;
		
		StageUtils.SetLayer1(leftOrRight, bg);
		bg.GetComponent<Quad>().material.color = stage.stageCamera.backgroundColor;
		
		StageUtils.SetLayer(leftOrRight, gameObject);

		curTimeOrder = 0;
		this.timeOrder = timeOrder;

		if(enableFall)
		{
			genPos.Add (1);
			genPos.Add (-1);
			genPos.Add (2);
			genPos.Add (-2);
		}
		if(enableGrab)
		{
			genPos.Add (2);
			genPos.Add (-2);
			genPos.Add (3);
			genPos.Add (-3);
		}
		if(enableDodge)
		{
			genPos.Add (0);
			genPos.Add (0);
			genPos.Add (0);
			genPos.Add (0);
		}
	}

	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(StageUtils.IsStageStop(stage))
			return;

		genTimer -= Time.deltaTime;
		if(genTimer < 0)
		{
			genTimer = genDuration;
			_CreateKnife();
		}
	}

	void _CreateKnifeGO(int posIdx)
	{
		GameObject knife = Instantiate(knifeType[Random.Range(0, knifeType.Length)]);
		knife.transform.parent = transform;
		knife.name = "Knife";
		knife.GetComponent<SpriteRenderer>().color = color;
		StageUtils.SetLayer2(leftOrRight, knife);
		// Code 0 drops from above, rotated to point down. Positive codes start at the left edge
		// and move right, at heights 15, 10 and 5 for 1, 2 and 3. Negative codes mirror these from
		// the right edge with the sprite flipped.
		switch(posIdx)
		{
		case 0:
			knife.transform.localPosition = new Vector3(0, yKnifeHeight, 0);
			knife.GetComponent<ActKnife>().Init(stage, new Vector3(0, -1, 0), startSpeed, topSpeed * yKnifeSpeedFactor, prepareTime);
			knife.transform.localEulerAngles = new Vector3(0, 0, -90);
			break;
		case 1:
			knife.transform.localPosition = new Vector3(-xKnifeHalfDis, 15, 0);
			knife.GetComponent<ActKnife>().Init(stage, new Vector3(1, 0, 0), startSpeed, topSpeed, prepareTime);
			break;
		case 2:
			knife.transform.localPosition = new Vector3(-xKnifeHalfDis, 10, 0);
			knife.GetComponent<ActKnife>().Init(stage, new Vector3(1, 0, 0), startSpeed, topSpeed, prepareTime);
			break;
		case 3:
			knife.transform.localPosition = new Vector3(-xKnifeHalfDis, 5, 0);
			knife.GetComponent<ActKnife>().Init(stage, new Vector3(1, 0, 0), startSpeed, topSpeed, prepareTime);
			break;
		case -1:
			knife.transform.localPosition = new Vector3(xKnifeHalfDis, 15, 0);
			knife.GetComponent<SpriteRenderer>().flipX = true;
			knife.GetComponent<ActKnife>().Init(stage, new Vector3(-1, 0, 0), startSpeed, topSpeed, prepareTime);
			break;
		case -2:
			knife.transform.localPosition = new Vector3(xKnifeHalfDis, 10, 0);
			knife.GetComponent<SpriteRenderer>().flipX = true;
			knife.GetComponent<ActKnife>().Init(stage, new Vector3(-1, 0, 0), startSpeed, topSpeed, prepareTime);
			break;
		case -3:
			knife.transform.localPosition = new Vector3(xKnifeHalfDis, 5, 0);
			knife.GetComponent<SpriteRenderer>().flipX = true;
			knife.GetComponent<ActKnife>().Init(stage, new Vector3(-1, 0, 0), startSpeed, topSpeed, prepareTime);
			break;
		}
	}

	void _CreateKnife()
	{
		// This return also skips the curTimeOrder advance, so the three-step cycle moves only
		// while the stage is running.
		if(stage.IsOver() || !stage.IsStart())
			return;
		// timeOrder is a mask over steps 0–2. For example, 5 (binary 101) spawns on steps 0 and 2
		// and skips step 1.
		if(((1 << curTimeOrder) & timeOrder) > 0)
		{
			int posIdx = 0;
			// Random.Range with ints excludes the upper bound, so every entry can be picked. An
			// empty genPos would throw here.
			int index = Random.Range(0, genPos.Count);
			posIdx = genPos[index];
			_CreateKnifeGO(posIdx);

			// With one star, a second knife follows in the same slot after 1/4 or 1/8 of the
			// interval. The true argument makes DOTween ignore time scale, and the delayed
			// callback calls _CreateKnifeGO directly without checking the stage state.
			if(stage.starCount == 1)
			{
				DOVirtual.DelayedCall(Random.Range(0, 100) < 50 ? genDuration / 4 : genDuration / 8, () =>
				                      {
					_CreateKnifeGO(posIdx);
				}, true);
			}
			else if(stage.starCount == 2)
			{
				if(Random.Range(0, 100) < 50)
				{
					DOVirtual.DelayedCall(genDuration / 10, () =>
					                      {
						_CreateKnifeGO(posIdx);
					}, true);

					DOVirtual.DelayedCall(genDuration / 5, () =>
					                      {
						_CreateKnifeGO(posIdx);
					}, true);
				}
				else
				{
					// posIdx is reassigned before the lambda is created, so the single delayed
					// knife uses this newly drawn slot.
					index = Random.Range(0, genPos.Count);
					posIdx = genPos[index];
					DOVirtual.DelayedCall(genDuration / 3, () =>
					                      {
						_CreateKnifeGO(posIdx);
					}, true);
				}
			}
		}

		curTimeOrder ++;
		curTimeOrder %= 3;
	}

	public void Respawn()
	{
		genTimer = genDuration / 4;
		// Finds knives by the name set in _CreateKnifeGO.
		for(int i = 0 ; i < transform.childCount ; i ++)
		{
			if(transform.GetChild(i).name == "Knife")
			{
				DestroyObject(transform.GetChild(i).gameObject);
			}
		}
	}
}
