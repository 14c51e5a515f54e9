/*
 * A player figure that runs left or right while its stage's two input buttons are held, plays run,
 * stand and die sprite clips, and dies on touching an object tagged Trap. Init must run before
 * Start, because Start uses leftOrRight to fetch the buttons and pick the tint. FixedUpdate does
 * nothing while the stage is stopped. Die freezes the body with heavy drag, disables its collider
 * and reports to the achievement counter. Respawn moves the figure and undoes the drag and
 * collider changes.
 */
using UnityEngine;

public class DodgeMan : MonoBehaviour 
{
	private InputCtrlButton leftButton;
	private InputCtrlButton rightButton;

	private AnimPlayer animPlayer = new AnimPlayer();
	public Sprite[] runAnim;
	public float runAnimDuration;
	public Sprite[] standAnim;
	public float standAnimDuration;
	public Sprite[] dieAnim;
	public float dieAnimDuration; 

	public GameObject bloodEffect;

	public bool die { get; private set; } 
	
	private StageDodgeMan stage;

	//速度
	private float speed = 120f;
	private bool disableInput;

	private bool leftOrRight;

	/// <summary>
	/// leftOrRight picks this side's buttons (index 0 moves left, 1 moves right) and the colour
	/// slot (0 when true, 1 when false).
	/// </summary>
	public void Init(StageDodgeMan s, bool leftOrRight)
	{
		this.stage = s;
		this.leftOrRight = leftOrRight;
	}

	private void Start()
	{
		animPlayer.Add("die", dieAnim, dieAnimDuration, TransparentRamp.None);
		animPlayer.Add("run", runAnim, runAnimDuration, TransparentRamp.None);
		animPlayer.Add("stand", standAnim, standAnimDuration, TransparentRamp.None);

		leftButton = GameMain.inst.inputCtrl.GetButton(leftOrRight, 0);
		rightButton = GameMain.inst.inputCtrl.GetButton(leftOrRight, 1);

		SpriteRenderer sr = this.GetComponent<SpriteRenderer>();
		sr.color = StageUtils.leftRightStyleColor[leftOrRight ? 0 : 1];
	}
	
	private void FixedUpdate() 
	{
		try
		{
			if(StageUtils.IsStageStop(stage))
			{
				return;
			}

			Rigidbody2D rb2 = GetComponent<Rigidbody2D>();
			SpriteRenderer sr = GetComponent<SpriteRenderer>();

			//Run anim update
			animPlayer.OnUpdate(sr);

			// The animation is advanced before this check, so the die clip keeps playing after
			// death while movement input is ignored.
			if(die)
			{
				return;
			}

			//Update direction
			if(rightButton.pressed)
			{
				rb2.velocity = new Vector2(speed, rb2.velocity.y);
				sr.flipX = false;

				animPlayer.Play("run", -1, false, 0f);
			}
			else if(leftButton.pressed)
			{
				rb2.velocity = new Vector2(-speed, rb2.velocity.y);
				sr.flipX = true;

				animPlayer.Play("run", -1, false, 0f);
			}
			else
			{
				rb2.velocity = new Vector2(0, rb2.velocity.y);

				animPlayer.Play("stand", -1, false, 0f);
			}
		}
		catch(System.Exception)
		{
		}
	}

	/// <summary>
	/// A drag of 10000 stops the body almost at once, and disabling the collider prevents further
	/// trap contacts. The blood effect is parented 10 units above the figure and 0.1 in front, so
	/// it moves with the body.
	/// </summary>
	public void Die()
	{
		SoundCtrl.instance.PlayDie();

		animPlayer.Play("die", 1, true, 0f);

		die = true;
		Rigidbody2D rb2 = GetComponent<Rigidbody2D>();
		rb2.drag = 10000f;

		BoxCollider2D bc2 = GetComponent<BoxCollider2D>();
		bc2.enabled = false;

		GameObject g = GameObject.Instantiate(bloodEffect);
		StageUtils.SetLayer(leftOrRight, g);

		g.transform.parent = transform;
		g.transform.localPosition = new Vector3(0f, 10f, -0.1f);

		Achivement.AddManDieCount();
	}

	private void OnCollisionEnter2D(Collision2D coll) 
	{
		if(coll.gameObject.tag == "Trap")
		{
			// Without this guard, a second trap touching the already dead figure would call Die
			// and SetLose again.
			if(die)
			{
				return;
			}

			Die();
			stage.SetLose();
		}
	}

	private void OnCollisionStay2D(Collision2D coll) 
	{
		if(coll.gameObject.tag == "Wall")
		{
			disableInput = true;
		}
	}

	private void OnCollisionExit2D(Collision2D coll) 
	{
		disableInput = false;
	}

	public void Respawn(Vector3 pos)
	{
		die = false;
		transform.position = pos;

		animPlayer.Play("stand", -1, false, 0f);

		Rigidbody2D rb2 = GetComponent<Rigidbody2D>();
		rb2.drag = 0f;

		BoxCollider2D bc2 = GetComponent<BoxCollider2D>();
		bc2.enabled = true;
	}
}
