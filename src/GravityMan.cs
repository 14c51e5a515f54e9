/*
 * Drives one runner whose gravity flips on each accepted tap. StageGravityMan calls Init right
 * after instantiating it, then StartGame and StopGame switch the collider and the Rigidbody2D
 * constraints. SetGravity changes the sign of gravityScale, mirrors the sprite vertically and
 * pushes the body toward the new floor. Update ticks the flip cooldown and picks the jump or run
 * animation from the vertical speed. Touching an object tagged "Trap" calls Die and reports the
 * loss to the stage, and Respawn restores downward gravity at a given point.
 */
using UnityEngine;

public class GravityMan : MonoBehaviour
{
    public Sprite[] runAnim;
    public float runAnimDuration;
    public Sprite[] jumpAnim;
    public float jumpAnimDuration;
    public Sprite[] dieAnim;
    public float dieAnimDuration;

    public GameObject bloodEffect;

    InputCtrlButton leftButton;
    InputCtrlButton rightButton;

    public bool die { get; private set; }
    ISetLose stage;
    bool disableInput;
    /// <summary>
    /// Selects the colour index (0 or 1) in Start and the layer of the blood effect in Die.
    /// </summary>
    bool leftOrRight;

    /// <summary>
    /// True means gravity pulls down (positive gravityScale) and the sprite is upright; false means
    /// flipped.
    /// </summary>
    bool curGravityDir;

    /// <summary>
    /// Seconds the vertical speed has stayed near zero; run only resumes after 0.05 s, so a brief
    /// zero crossing mid-flip keeps the jump animation.
    /// </summary>
    float y0timer;
    
    float top;
    float bottom;

    float cd = 0.3f;
    float cdTimer;

    AnimPlayer animPlayer = new AnimPlayer();
    float scale = 1;

    Color orignColor;
    bool toRightOrLeft;
    float height;
    
    public void Init(ISetLose s, bool leftOrRight, float t, float b, bool toRightOrLeft)
    {
        // Init has to run before Start, which reads leftOrRight and toRightOrLeft; the stage calls
        // it in the same frame as Instantiate.
        stage = s;
        top = t;
        bottom = b;
        this.leftOrRight = leftOrRight;
        this.toRightOrLeft = toRightOrLeft;

        scale = transform.localScale.x;

        height = GetComponent<BoxCollider2D>().bounds.size.y;
    }

    // Use this for initialization
    void Start()
    {
        animPlayer.Add("die", dieAnim, dieAnimDuration, TransparentRamp.None);
        animPlayer.Add("run", runAnim, runAnimDuration, TransparentRamp.None);
        animPlayer.Add("jump", jumpAnim, jumpAnimDuration, TransparentRamp.None);

        var render = GetComponent<SpriteRenderer>();
        render.color = StageUtils.leftRightStyleColor[leftOrRight ? 0 : 1];

        animPlayer.Play("run");
        curGravityDir = true;

        if (toRightOrLeft)
        {
            GetComponent<SpriteRenderer>().flipX = true;
        }

        orignColor = render.color;
    }

    public void SetGravity(bool turn)
    {
        if (cdTimer > 0)
        {
            // During the 0.3 s cooldown the tap is dropped entirely, sound included.
            return;
        }
        cdTimer = cd;

        SoundCtrl.instance.PlayTap();

        if (turn)
        {
            curGravityDir = !curGravityDir;
        }

        var rigi = GetComponent<Rigidbody2D>();
        // Only the sign changes and the magnitude set on the body is kept, e.g. 3 becomes -3 when
        // flipping upward.
        rigi.gravityScale = (curGravityDir ? 1 : -1) * Mathf.Abs(rigi.gravityScale);

        transform.localScale = new Vector3(scale, curGravityDir ? scale : -scale, 1);

        // The body is moved a collider height plus 0.5 toward the new floor and given 80 units/s
        // that way; with height 20 that is a 20.5 unit hop.
        if (curGravityDir)
        {
            transform.position += new Vector3(0, -height - 0.5f, 0);
            rigi.velocity = new Vector3(0, -80, 0);
        }
        else
        {
            transform.position += new Vector3(0, height + 0.5f, 0);
            rigi.velocity = new Vector3(0, 80, 0);
        }
    }

    public void OnStopGame()
    {
        GetComponent<BoxCollider2D>().enabled = false;

        // Freezing both axes holds the body still while stopped, and with the collider off no trap
        // can hit it.
        RigidbodyConstraints2D constraints = RigidbodyConstraints2D.FreezePositionX | RigidbodyConstraints2D.FreezePositionY | RigidbodyConstraints2D.FreezeRotation;

        var body = GetComponent<Rigidbody2D>();
        body.constraints = constraints;
    }

    public void OnStartGame()
    {
        GetComponent<BoxCollider2D>().enabled = true;

        RigidbodyConstraints2D constraints = RigidbodyConstraints2D.FreezeRotation | RigidbodyConstraints2D.FreezePositionX;

        var body = GetComponent<Rigidbody2D>();
        body.constraints = constraints;
    }

    void Update()
    {
        if (StageUtils.IsStageStop((IStage)stage))
            return;

        Rigidbody2D rigi = GetComponent<Rigidbody2D>();
        SpriteRenderer render = GetComponent<SpriteRenderer>();

        if (cdTimer > 0)
        {
            cdTimer -= Time.deltaTime;
            if (cdTimer < 0)
            {
                cdTimer = 0;
            }
        }

        animPlayer.OnUpdate(render);

        // The animation is advanced before this check so the death animation keeps playing.
        if (die)
            return;

        if (Mathf.Abs(rigi.velocity.y) > 0.01f)
        {
            animPlayer.Play("jump");
            y0timer = 0;
        }
        else
        {
            y0timer += Time.deltaTime;
            if (y0timer > 0.05f)
            {
                animPlayer.Play("run");
            }
        }
    }

    public void Die()
    {
        SoundCtrl.instance.PlayDie();

        animPlayer.Play("die", 1, true, 0f);
        die = true;

        var effect = Object.Instantiate(bloodEffect);
        StageUtils.SetLayer(leftOrRight, effect);
        effect.transform.parent = transform;
        // Parented to the man, the effect sits 10 units up in local space at z -0.1 and follows
        // his mirroring.
        effect.transform.localPosition = new Vector3(0, 10, -0.1f);

        GetComponent<Renderer>().enabled = false;

        Achivement.AddManDieCount();
    }

    void OnCollisionEnter2D(Collision2D coll)
    {
        // The die check keeps a second trap contact from reporting the loss again.
        if (coll.gameObject.tag == "Trap" && !die)
        {
            Die();

            stage.SetLose();
        }
    }

    public void Respawn(Vector3 pos)
    {
        GetComponent<Renderer>().enabled = true;
        animPlayer.Play("run");
        curGravityDir = true;

        var rigi = GetComponent<Rigidbody2D>();
        rigi.gravityScale = (curGravityDir ? 1 : -1) * Mathf.Abs(rigi.gravityScale);

        transform.localScale = new Vector3(scale, curGravityDir ? scale : -scale, 1);

        die = false;

        transform.position = pos;
    }
}
