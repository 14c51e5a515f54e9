/*
 * Controls one side's player character in a falling-floors stage. Each physics step it advances
 * the animation, sets horizontal velocity from the side's two buttons and, while floorOn holds a
 * floor, moves up with that floor and applies its conveyor or jump effect. The collision callbacks
 * keep floorOn current, and touching a Trap-tagged object calls Die and then the stage's SetLose.
 * Init must run first, because it stores the stage and the collider height and offset that Die
 * shrinks and Respawn restores.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class GoDownMan : MonoBehaviour
{
	public Sprite[] runAnim;

	public float runAnimDuration;

	public Sprite[] standAnim;

	public float standAnimDuration;

	public Sprite[] jumpAnim;

	public float jumpAnimDuration;

	public Sprite[] dieAnim;

	public float dieAnimDuration;

	public GameObject bloodEffect;

	private InputCtrlButton leftButton;

	private InputCtrlButton rightButton;

	private StageGoDown stage;

	private bool disableInput;

	private GoDownFloor floorOn;

	private float orignColliderSizeY;

	private float orignColliderOffsetY;

	/// <summary>
	/// Set by Die and cleared by Respawn; while it is true, FixedUpdate ignores input and only
	/// carries the body with its floor.
	/// </summary>
	public bool die { get; private set; }

	private AnimPlayer animPlayer = new AnimPlayer();

	private float speed = 110f;

	private bool inAir = true;

	private bool leftOrRight;

	public void Init(StageGoDown s, bool leftOrRight)
	{
		this.stage = s;
		this.leftOrRight = leftOrRight;
		// Saved once so Respawn can undo the height-1 collider that Die applies.
		orignColliderSizeY = base.GetComponent<BoxCollider2D>().size.y;
		orignColliderOffsetY = base.GetComponent<BoxCollider2D>().offset.y;
	}

	private void Start()
	{
		animPlayer.Add("die", dieAnim, dieAnimDuration, TransparentRamp.None);
		animPlayer.Add("run", runAnim, runAnimDuration, TransparentRamp.None);
		animPlayer.Add("stand", standAnim, standAnimDuration, TransparentRamp.None);
		animPlayer.Add("jump", jumpAnim, jumpAnimDuration, TransparentRamp.None);
		this.leftButton = GameMain.inst.inputCtrl.GetButton(this.leftOrRight, 0);
		this.rightButton = GameMain.inst.inputCtrl.GetButton(this.leftOrRight, 1);
		SpriteRenderer spriteRenderer = base.GetComponent<SpriteRenderer>();
		spriteRenderer.color = StageUtils.leftRightStyleColor[(!this.leftOrRight) ? 1 : 0];
	}

	private void MC_RebuildInput()
	{
		this.leftButton = GameMain.inst.inputCtrl.GetButton(this.leftOrRight, 0);
		this.rightButton = GameMain.inst.inputCtrl.GetButton(this.leftOrRight, 1);
	}

	private void FixedUpdate()
	{
		Rigidbody2D body = base.GetComponent<Rigidbody2D>();
		SpriteRenderer spriteRenderer = base.GetComponent<SpriteRenderer>();
		// Runs before the death check so the die animation keeps advancing after death.
		this.animPlayer.OnUpdate(spriteRenderer);
		if (this.die)
		{
			if (this.stage.IsStart() && this.floorOn)
			{
				base.transform.position += new Vector3(0f, this.floorOn.speed * Time.fixedDeltaTime, 0f);
			}
			return;
		}
		if (this.floorOn == null)
		{
			this.animPlayer.Play("jump", -1, false, 0f);
			if (this.stage.IsStart() && this.rightButton.pressed)
			{
				body.velocity = new Vector3(this.speed, body.velocity.y, 0f);
				spriteRenderer.flipX = false;
			}
			else if (this.stage.IsStart() && this.leftButton.pressed)
			{
				body.velocity = new Vector3(-this.speed, body.velocity.y, 0f);
				spriteRenderer.flipX = true;
			}
			else if (this.stage.IsStart())
			{
				// With no button held, only the sign of the current horizontal velocity is kept:
				// 110 becomes 22, and 0 or any negative value becomes -22.
				body.velocity = new Vector2((body.velocity.x > 0f) ? (this.speed * 0.2f) : (-this.speed * 0.2f), body.velocity.y);
			}
		}
		else
		{
			if (this.stage.IsStart())
			{
				// Moves the character by the floor's per-second speed times the physics step so it
				// rides along with the floor.
				base.transform.position += new Vector3(0f, this.floorOn.speed * Time.fixedDeltaTime, 0f);
			}
			if (this.stage.IsStart() && this.rightButton.pressed)
			{
				body.velocity = new Vector2(this.speed, body.velocity.y);
				spriteRenderer.flipX = false;
				this.animPlayer.Play("run", -1, false, 0f);
			}
			else if (this.stage.IsStart() && this.leftButton.pressed)
			{
				body.velocity = new Vector2(-this.speed, body.velocity.y);
				spriteRenderer.flipX = true;
				this.animPlayer.Play("run", -1, false, 0f);
			}
			else
			{
				// On a floor, releasing both buttons stops horizontal motion at once, even before
				// the stage starts.
				body.velocity = new Vector2(0f, body.velocity.y);
				this.animPlayer.Play("stand", -1, false, 0f);
			}
			// Conveyor floors add to the velocity the buttons just set: holding right on a
			// MoveLeft floor gives 110 - 20 = 90, and standing still gives -20. The Fast types add
			// 50 instead.
			if (this.stage.IsStart() && this.floorOn.type == GoDownFloor.Type.MoveLeft)
			{
				body.velocity += new Vector2(-20f, 0f);
			}
			else if (this.stage.IsStart() && this.floorOn.type == GoDownFloor.Type.MoveRight)
			{
				body.velocity += new Vector2(20f, 0f);
			}
			if (this.stage.IsStart() && this.floorOn.type == GoDownFloor.Type.MoveLeftFast)
			{
				body.velocity += new Vector2(-50f, 0f);
			}
			else if (this.stage.IsStart() && this.floorOn.type == GoDownFloor.Type.MoveRightFast)
			{
				body.velocity += new Vector2(50f, 0f);
			}
			else if (this.stage.IsStart() && this.floorOn.type == GoDownFloor.Type.JumpUp && Mathf.Abs(body.velocity.y) < 1f)
			{
				body.velocity += new Vector2(0f, 180f);
				body.velocity = new Vector2(body.velocity.x * 1.5f, body.velocity.y);
			}
		}
		// Facing follows the actual horizontal velocity once it exceeds 1, so a conveyor push also
		// turns the sprite.
		if (Mathf.Abs(body.velocity.x) > 1f)
		{
			if (body.velocity.x > 0f && spriteRenderer.flipX)
			{
				spriteRenderer.flipX = false;
			}
			if (body.velocity.x < 0f && !spriteRenderer.flipX)
			{
				spriteRenderer.flipX = true;
			}
		}
	}

	public void Respawn(Vector3 pos)
	{
		this.die = false;
		base.transform.position = pos;
		this.floorOn = null;
		this.animPlayer.Play("jump", -1, false, 0f);
		base.GetComponent<BoxCollider2D>().size = new Vector2(base.GetComponent<BoxCollider2D>().size.x, this.orignColliderSizeY);
		base.GetComponent<BoxCollider2D>().offset = new Vector2(base.GetComponent<BoxCollider2D>().offset.x, this.orignColliderOffsetY);
	}

	/// <summary>
	/// Attaches a blood effect on the side's layer just above the body and flattens the collider,
	/// but leaves ending the round to the caller.
	/// </summary>
	public void Die()
	{
		SoundCtrl.instance.PlayDie();
		this.animPlayer.Play("die", 1, true, 0f);
		this.die = true;
		GameObject blood = UnityEngine.Object.Instantiate<GameObject>(this.bloodEffect);
		StageUtils.SetLayer(this.leftOrRight, blood);
		blood.transform.parent = base.transform;
		blood.transform.localPosition = new Vector3(0f, 10f, -0.1f);
		base.GetComponent<BoxCollider2D>().size = new Vector2(base.GetComponent<BoxCollider2D>().size.x, 1f);
		base.GetComponent<BoxCollider2D>().offset = new Vector2(base.GetComponent<BoxCollider2D>().offset.x, 0.5f);
		Achivement.AddManDieCount();
	}

	private void OnCollisionEnter2D(Collision2D coll)
	{
		if (coll.gameObject.tag == "Trap" && !this.die)
		{
			this.Die();
			this.stage.SetLose();
		}
	}

	private void OnCollisionStay2D(Collision2D coll)
	{
		if (coll.gameObject.tag == "Floor")
		{
			// The character counts as standing only when its y is above the floor's y minus 1;
			// touching a floor from below clears floorOn instead.
			if (base.transform.position.y > coll.collider.transform.position.y - 1f)
			{
				this.inAir = false;
				this.floorOn = coll.gameObject.GetComponent<GoDownFloor>();
			}
			else
			{
				this.disableInput = true;
				this.floorOn = null;
			}
		}
		else if (coll.gameObject.tag == "Wall")
		{
			this.disableInput = true;
			this.floorOn = null;
		}
	}

	private void OnCollisionExit2D(Collision2D coll)
	{
		if (coll.gameObject.tag == "Floor")
		{
			this.inAir = true;
		}
		// Any ending contact clears floorOn, even a wall's. A floor that is still touched is
		// recorded again at its next OnCollisionStay2D.
		this.disableInput = false;
		this.floorOn = null;
	}
}
