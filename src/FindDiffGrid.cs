/*
 * Builds one tappable tile for a spot-the-difference board: Init colours the tile's own Quad and
 * adds four thin child Quads as a frame, and later calls recolour the body and frame together. A
 * press reports to the StageFindDiff as right or wrong, depending on the flag given to Init, and
 * plays the matching sound. A wrong tap restores the normal colours 0.3 s later through
 * ResetColor. Init must run before the other methods, since borders stays null until then.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class FindDiffGrid : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	StageFindDiff stage;
	bool isDiff;

	/// <summary>
	/// Holds the top, bottom, left and right bars in that order; the three recolouring methods walk
	/// all of them.
	/// </summary>
	Quad[] borders;

	public void Init(StageFindDiff s, bool isDiff)
	{
		stage = s;
		this.isDiff = isDiff;

		GetComponent<Quad>().material.color = StageUtils.styleColors[StageUtils.StyleNormal2nd];

		// The full size minus 2, so each bar sits at half of that offset from the centre.
		float innerWidth  = GetComponent<Quad>().width - 2;
		float innerHeight = GetComponent<Quad>().height - 2;

		borders = new Quad[4];

		// With a 50×30 tile, innerWidth is 48 and innerHeight is 28, so this bar sits at y = 14
		// and is 49 wide and 1 high. Each bar copies the tile's layer so that the same camera
		// draws it.
		var topbar = new GameObject();
		topbar.layer = gameObject.layer;
		topbar.transform.parent = transform;
		topbar.transform.localPosition = new Vector3(0, innerHeight/2, 0);
		topbar.transform.localScale = new Vector3(1, 1, 1);
		topbar.transform.localEulerAngles = new Vector3(0, 0, 0);

		var topbarComp = topbar.AddComponent<Quad>();
		topbarComp.width = innerWidth + 1;
		topbarComp.height = 1;
		topbarComp.material.color = StageUtils.styleColors[StageUtils.StyleDisable];

		borders[0] = topbarComp;

		var bottombar = new GameObject();
		bottombar.layer = gameObject.layer;
		bottombar.transform.parent = transform;
		bottombar.transform.localPosition = new Vector3(0, -innerHeight/2, 0);
		bottombar.transform.localScale = new Vector3(1, 1, 1);
		bottombar.transform.localEulerAngles = new Vector3(0, 0, 0);

		var bottombarComp = bottombar.AddComponent<Quad>();
		bottombarComp.width = innerWidth + 1;
		bottombarComp.height = 1;
		bottombarComp.material.color = StageUtils.styleColors[StageUtils.StyleDisable];

		borders[1] = bottombarComp;

		var leftbar = new GameObject();
		leftbar.layer = gameObject.layer;
		leftbar.transform.parent = transform;
		leftbar.transform.localPosition = new Vector3(-innerWidth/2, 0, 0);
		leftbar.transform.localScale = new Vector3(1, 1, 1);
		leftbar.transform.localEulerAngles = new Vector3(0, 0, 0);

		var leftbarComp = leftbar.AddComponent<Quad>();
		leftbarComp.width = 1;
		leftbarComp.height = innerHeight + 1;
		leftbarComp.material.color = StageUtils.styleColors[StageUtils.StyleDisable];

		borders[2] = leftbarComp;

		var rightbar = new GameObject();
		rightbar.layer = gameObject.layer;
		rightbar.transform.parent = transform;
		rightbar.transform.localPosition = new Vector3(innerWidth/2, 0, 0);
		rightbar.transform.localScale = new Vector3(1, 1, 1);
		rightbar.transform.localEulerAngles = new Vector3(0, 0, 0);

		var rightbarComp = rightbar.AddComponent<Quad>();
		rightbarComp.width = 1;
		rightbarComp.height = innerHeight + 1;
		rightbarComp.material.color = StageUtils.styleColors[StageUtils.StyleDisable];

		borders[3] = rightbarComp;
	}

	/// <summary>
	/// Paints the body and frame in the warning colour without scheduling a reset; the colours stay
	/// until ResetColor runs.
	/// </summary>
	public void ShowColor()
	{
		GetComponent<Quad>().material.color = StageUtils.styleColors[StageUtils.StyleWarning];
		System.Array.ForEach(borders, b =>
			{
				b.material.color = StageUtils.styleColors[StageUtils.StyleWarning];
			});
	}

	/// <summary>
	/// Puts back the colours Init set: the normal colour on the body and the disabled colour on the
	/// frame. Invoke calls it by name, so renaming it breaks the delayed reset.
	/// </summary>
	public void ResetColor()
	{
		GetComponent<Quad>().material.color = StageUtils.styleColors[StageUtils.StyleNormal2nd];
		System.Array.ForEach(borders, b =>
			{
				b.material.color = StageUtils.styleColors[StageUtils.StyleDisable];
			});
	}

	public void OnPointerDown(PointerEventData data)
	{
		if (isDiff)
		{
			// A correct tap keeps its highlight; nothing here resets it.
			stage.SetRight();
			GetComponent<Quad>().material.color = StageUtils.styleColors[StageUtils.StyleHighlight];
			System.Array.ForEach(borders, b =>
				{
					b.material.color = StageUtils.styleColors[StageUtils.StyleHighlight];
				});

			SoundCtrl.instance.PlayRight();
		}
		else
		{
			stage.SetWrong();
			GetComponent<Quad>().material.color = StageUtils.styleColors[StageUtils.StyleWarning];
			System.Array.ForEach(borders, b =>
				{
					b.material.color = StageUtils.styleColors[StageUtils.StyleWarning];
				});

			SoundCtrl.instance.PlayWrong();

			Invoke("ResetColor", 0.3f);
		}
	}

	/// <summary>
	/// The empty body still satisfies IPointerUpHandler.
	/// </summary>
	public void OnPointerUp(PointerEventData data)
	{
	}
}
