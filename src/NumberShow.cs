/*
 * Draws an integer, or an equation of the form "a op b =", as a row of sprite glyphs running left
 * to right from this object's position. Each Create call first clears the old glyphs, then makes
 * one child GameObject with a SpriteRenderer per character and moves an x cursor past each one.
 * Clear uses the shared list to destroy them. StageUtils supplies the layer, chosen by
 * leftOrRight, and the colours.
 */
using UnityEngine;
using System.Collections.Generic;

public class NumberShow : MonoBehaviour {

	/// <summary>
	/// These are indexes into numberSprite, placed right after the ten digit sprites at 0 to 9.
	/// </summary>
	public const int ADD = 10;
	public const int SUB = 11;
	public const int MUL = 12;
	public const int DIV = 13;
	public const int EQUAL = 14;

	/// <summary>
	/// Digits must sit at 0 to 9 and operator and equals sprites at 10 to 14.
	/// </summary>
	public Sprite[] numberSprite;

	/// <summary>
	/// Holds every glyph object made by Create, so that Clear can destroy them.
	/// </summary>
	private List<GameObject> numberList = new List<GameObject> ();

	/// <summary>
	/// Both gaps are in world units: interval1 pads every glyph and interval2 adds space between
	/// the groups of an equation.
	/// </summary>
	const float interval1 = 4f;
	const float interval2 = 4f;

	/// <summary>
	/// Draws one number in the highlight colour, with no operator or equals sign; number1 must not
	/// be negative, since '-' minus '0' gives a negative index.
	/// </summary>
	public void Create(int number1, bool leftOrRight) {
		Clear ();
		Vector3 stPoint = this.transform.position;

		var number1_str = number1.ToString ();

		for (int i = 0; i < number1_str.Length; i++) {
			GameObject sp = new GameObject();
			sp.transform.parent = this.transform;
			StageUtils.SetLayer (leftOrRight, sp);
			sp.AddComponent<SpriteRenderer>();
			// Subtracting '0' turns a digit character into its index, so '7' picks sprite 7.
			sp.GetComponent<SpriteRenderer>().sprite = numberSprite[number1_str[i] - '0'];
			sp.GetComponent<SpriteRenderer> ().color = StageUtils.styleColors [StageUtils.StyleHighlight2];
			sp.transform.position = stPoint;
			sp.transform.eulerAngles = Vector3.zero;
			// A glyph 64 pixels wide at 16 pixels per unit is 4 units wide, so the cursor moves 4
			// + 4 = 8 units.
			float width = sp.GetComponent<SpriteRenderer>().sprite.rect.width/sp.GetComponent<SpriteRenderer>().sprite.pixelsPerUnit + interval1;
			stPoint.x += width;
			this.numberList.Add (sp);
		}
	}

	/// <summary>
	/// Draws number1, the op sprite, number2 and then the equals sign in the normal colour, adding
	/// interval2 between each group.
	/// </summary>
	public void Create(int number1, int number2, int op, bool leftOrRight) {
		Clear ();
		Vector3 stPoint = this.transform.position;

		var number1_str = number1.ToString ();
		var number2_str = number2.ToString ();

		for (int i = 0; i < number1_str.Length; i++) {
			GameObject sp = new GameObject();
			sp.transform.parent = this.transform;
			StageUtils.SetLayer (leftOrRight, sp);
			sp.AddComponent<SpriteRenderer>();
			sp.GetComponent<SpriteRenderer>().sprite = numberSprite[number1_str[i] - '0'];
			sp.GetComponent<SpriteRenderer> ().color = StageUtils.styleColors [StageUtils.StyleNormal];
			sp.transform.position = stPoint;
			sp.transform.eulerAngles = Vector3.zero;
			float width = sp.GetComponent<SpriteRenderer>().sprite.rect.width/sp.GetComponent<SpriteRenderer>().sprite.pixelsPerUnit + interval1;
			stPoint.x += width;
			this.numberList.Add (sp);
		}

		stPoint.x += interval2;

		// オペレータの表示
		GameObject op_sp = new GameObject();
		op_sp.transform.parent = this.transform;
		StageUtils.SetLayer (leftOrRight, op_sp);
		op_sp.AddComponent<SpriteRenderer>();
		op_sp.GetComponent<SpriteRenderer>().sprite = numberSprite[op];
		op_sp.GetComponent<SpriteRenderer> ().color = StageUtils.styleColors [StageUtils.StyleNormal];
		op_sp.transform.position = stPoint;
		op_sp.transform.eulerAngles = Vector3.zero;
		float op_width = op_sp.GetComponent<SpriteRenderer>().sprite.rect.width/op_sp.GetComponent<SpriteRenderer>().sprite.pixelsPerUnit + interval1;
		stPoint.x += op_width;
		this.numberList.Add (op_sp);

		stPoint.x += interval2;

		for (int i = 0; i < number2_str.Length; i++) {
			GameObject sp = new GameObject();
			sp.transform.parent = this.transform;
			StageUtils.SetLayer (leftOrRight, sp);
			sp.AddComponent<SpriteRenderer>();
			sp.GetComponent<SpriteRenderer>().sprite = numberSprite[number2_str[i] - '0'];
			sp.GetComponent<SpriteRenderer> ().color = StageUtils.styleColors [StageUtils.StyleNormal];
			sp.transform.position = stPoint;
			sp.transform.eulerAngles = Vector3.zero;
			float width = sp.GetComponent<SpriteRenderer>().sprite.rect.width/sp.GetComponent<SpriteRenderer>().sprite.pixelsPerUnit + interval1;
			stPoint.x += width;
			this.numberList.Add (sp);
		}

		stPoint.x += interval2;

		// イコールの表示
		GameObject equal_sp = new GameObject();
		equal_sp.transform.parent = this.transform;
		StageUtils.SetLayer (leftOrRight, equal_sp);
		equal_sp.AddComponent<SpriteRenderer>();
		equal_sp.GetComponent<SpriteRenderer>().sprite = numberSprite[EQUAL];
		equal_sp.GetComponent<SpriteRenderer> ().color = StageUtils.styleColors [StageUtils.StyleNormal];
		equal_sp.transform.position = stPoint;
		equal_sp.transform.eulerAngles = Vector3.zero;
		float equal_width = equal_sp.GetComponent<SpriteRenderer>().sprite.rect.width/equal_sp.GetComponent<SpriteRenderer>().sprite.pixelsPerUnit + interval1;
		stPoint.x += equal_width;
		this.numberList.Add (equal_sp);
	}

	/// <summary>
	/// Create calls this first, so glyphs from an earlier call do not pile up.
	/// </summary>
	public void Clear () {
		for (int i = 0; i < this.numberList.Count; i++) {
			Object.DestroyObject (this.numberList [i]);
		}

		this.numberList.Clear ();
	}

	// Use this for initialization
	void Awake () {
	}

	// Update is called once per frame
	void Update () {
	}
}
