/*
 * A side-scrolling jump stage: StageJumpMan builds the stage borders, spawns one JumpMan at a
 * fixed x, and slides every child named "T" (a trap holder) horizontally past him, spawning new
 * ones at a spaced interval. Scroll speed comes from difficulty while the man runs, and from his
 * jump state while airborne. Taps reach JumpMan.Jump, which steps through first jump, spinning
 * second jump and downward slam; landing is detected by near-zero vertical velocity and returns
 * him to running. Touching anything tagged "Trap" kills him and calls SetLose, and Respawn clears
 * traps and knives and restarts the run.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

/// <summary>
/// Player character; state is 0 running, 1 after the first jump, 2 during the spinning second jump,
/// 3 while slamming down.
/// </summary>
public class JumpMan : MonoBehaviour
{
  public Sprite[] runAnim;
  public float runAnimDuration;
  AnimPlayer animPlayer = new AnimPlayer();

  public Sprite[] jumpAnim;
  public float jumpAnimDuration;

  public Sprite[] dieAnim;
  public float dieAnimDuration;

  public Sprite[] jump2Anim;
  public float jump2AnimDuration;

  public Sprite[] jump3Anim;
  public float jump3AnimDuration;

  public GameObject bloodEffect;
  StageJumpMan stage;
  public SpriteRenderer manSpriteRenderer;
  /// <summary>
  /// leftOrRight picks the side's color and layer, while toRightOrLeft is the direction traps
  /// scroll and flips the sprite.
  /// </summary>
  bool leftOrRight;
  public BoxCollider2D boxCollider;
  float cd = 0.3f;
  /// <summary>
  /// Counts how long vertical speed has stayed at or below 0.01; landing needs more than 0.05 s of
  /// this, so the brief zero velocity at a jump's peak is not taken as landing.
  /// </summary>
  float y0timer;
  float top;
  float bottom;
  float cdTimer;
  float scale = 1;
  public bool die { get; private set; }
  Color orignColor;

  int state = 0;
  bool toRightOrLeft;
  float height;

  const float jump1Time = 15.306122f;

  /// <summary>
  /// Called by the stage right after instantiating, so the fields Start reads (leftOrRight,
  /// toRightOrLeft) are already set when Start runs.
  /// </summary>
  public void Init(StageJumpMan s, bool leftOrRight, float t, float b, bool toRightOrLeft)
  {
    stage = s;
    top = t;
    bottom = b;
    this.leftOrRight = leftOrRight;
    this.toRightOrLeft = toRightOrLeft;
    scale = transform.localScale.x;
    height = boxCollider.bounds.size.y;
  }

  void Start()
  {
    animPlayer.Add("die", dieAnim, dieAnimDuration);
    animPlayer.Add("run", runAnim, runAnimDuration);
    animPlayer.Add("jump", jumpAnim, jumpAnimDuration);
    animPlayer.Add("jump2", jump2Anim, jump2AnimDuration);
    animPlayer.Add("jump3", jump3Anim, jump3AnimDuration);
    manSpriteRenderer.color = StageUtils.leftRightStyleColor[leftOrRight ? 0 : 1];
    animPlayer.Play("run");
    if (toRightOrLeft)
    {
      manSpriteRenderer.flipX = true;
    }
    // Read after the side color is applied, so it holds that color rather than the prefab's.
    orignColor = manSpriteRenderer.color;
  }

  /// <summary>
  /// Airborne states override the stage speed s with fixed values; in state 0 s passes through,
  /// e.g. difficulty 10 gives s = 90, the same as state 2.
  /// </summary>
  public float GetSpeed(float s)
  {
    switch (state)
    {
      case 1:
        return 75;
      case 2:
        return 90;
      case 3:

        return 45;
    }
    return s;
  }

  /// <summary>
  /// Each tap advances one state; a tap in state 3 does nothing until landing resets state to 0.
  /// </summary>
  public void Jump()
  {
    switch (state)
    {
      case 0:
        state = 1;
        animPlayer.Play("jump");
        GetComponent<Rigidbody2D>().velocity = new Vector3(0, 150, 0);
        break;
      case 1:
        animPlayer.Play("jump2");
        state = 2;
        GetComponent<Rigidbody2D>().velocity = new Vector2(0, 140);
        break;
      case 2:
        animPlayer.Play("jump3");
        state = 3;
        // The slam replaces any upward velocity with a fall of 140 and undoes the spin left by
        // state 2.
        GetComponent<Rigidbody2D>().velocity = new Vector2(0, -140);
        manSpriteRenderer.transform.localPosition = Vector3.zero;
        manSpriteRenderer.transform.eulerAngles = Vector3.zero;
        break;
    }
  }

  /// <summary>
  /// With the collider off and all position frozen, the man hangs in place while the stage is
  /// stopped.
  /// </summary>
  public void OnStopGame()
  {
    boxCollider.enabled = false;
    var body = GetComponent<Rigidbody2D>();
    body.constraints = RigidbodyConstraints2D.FreezeRotation | RigidbodyConstraints2D.FreezePosition;
  }

  public void OnStartGame()
  {
    boxCollider.enabled = true;
    var body = GetComponent<Rigidbody2D>();
    // Only X stays frozen, so gravity and jumps move him vertically while the world scrolls past.
    body.constraints = RigidbodyConstraints2D.FreezePositionX | RigidbodyConstraints2D.FreezeRotation;


  }

  void Update()
  {
    if (StageUtils.IsStageStop(stage))
    {
      return;
    }
    var body = GetComponent<Rigidbody2D>();
    // Animation advances before the die check, so the die animation keeps playing after death.
    animPlayer.OnUpdate(manSpriteRenderer);
    if (die)
    {
      return;
    }
    if (Mathf.Abs(body.velocity.y) > 0.01f)
    {
      y0timer = 0;
    }
    else
    {
      y0timer += Time.deltaTime;
      if (y0timer > 0.05f)
      {
        // Only a landing from the slam shakes the camera.
        if (state == 3)
        {
          stage.CameraShake();
        }
        animPlayer.Play("run");
        state = 0;

        manSpriteRenderer.transform.localPosition = Vector3.zero;
        manSpriteRenderer.transform.eulerAngles = Vector3.zero;
      }
    }
    if (state == 2)
    {
      // Spins the sprite at 720 degrees per second around a point 15 units above the man's pivot,
      // with the direction reversed by toRightOrLeft.
      manSpriteRenderer.transform.RotateAround(transform.position + new Vector3(0, 15, 0), new Vector3(0, 0, -1), Time.deltaTime * 360 * 2 * (toRightOrLeft ? -1 : 1));
    }
  }

  /// <summary>
  /// Hides the sprite and attaches a blood effect 10 units above him on the stage's layer; setting
  /// die stops the jump and landing logic in Update.
  /// </summary>
  public void Die()
  {
    SoundCtrl.instance.PlayDie();
    animPlayer.Play("die", 1, true);
    die = true;
    var effect = Object.Instantiate(bloodEffect);
    StageUtils.SetLayer(leftOrRight, effect);
    effect.transform.parent = transform;
    effect.transform.localPosition = new Vector3(0, 10, -0.1f);
    manSpriteRenderer.enabled = false;

    Achivement.AddManDieCount();
  }

  void OnCollisionEnter2D(Collision2D coll)
  {
    // The die check keeps further trap contacts from losing again; the stage also tags its left
    // and right borders "Trap", so touching them kills too.
    if (coll.gameObject.tag == "Trap" && !die)
    {
      Die();
      stage.SetLose();
    }
  }

  /// <summary>
  /// Puts the man back in state 2, so the next tap can only slam; clearing die re-enables Update's
  /// logic.
  /// </summary>
  public void Respawn(Vector3 pos)
  {
    manSpriteRenderer.enabled = true;
    animPlayer.Play("jump2");
    state = 2;
    manSpriteRenderer.transform.localPosition = Vector3.zero;
    manSpriteRenderer.transform.eulerAngles = Vector3.zero;

    die = false;
    transform.position = pos;
  }
}

/// <summary>
/// Obstacle inside a "T" holder; Static and StaticRandom only set a height, while Move cycles 0
/// wait, 1 descend, 2 hold, 3 return, then waits again.
/// </summary>
public class JumpManTrap : MonoBehaviour
{
  public float intervalOn = 0.2f;
  public float intervalOff = 0.8f;

  public float dis = 40;
  Vector3 orignPos;
  Vector3 dstPos;
  IStage stage;
  public Type type;
  public float delay;

  public enum Type
  {
    Static,
    StaticRandom,
    Move,
  }

  public void Init(IStage stage)
  {
    this.stage = stage;
    if (type == Type.Static)
    {
      transform.localPosition = new Vector3(0, -1, 0);
    }
    else if (type == Type.StaticRandom)
    {
      // Random.Range(-2, 1) with ints yields -2, -1 or 0, so y is -21, -11 or -1.
      transform.localPosition = new Vector3(0, -1 + Random.Range(-2, 1) * 10, 0);
    }
    else if (type == Type.Move)
    {
      transform.localPosition = new Vector3(0, -1, 0);
      if (type == Type.Move)
      {
        orignPos = transform.localPosition;
        // Target is dis units along the trap's down direction, e.g. dis 40 from (0,-1,0) with no
        // rotation gives (0,-41,0).
        dstPos = -transform.up * dis + orignPos;
        // The first descent begins delay seconds after Init.
        Invoke("_State1", delay);
      }
    }
  }

  void Start()
  {

  }

  int state;

  void _State3()
  {
    state = 3;
  }

  void _State1()
  {
    state = 1;
  }

  void Update()
  {

    // stage stays null until Init, and nothing moves before the stage has started.
    if (stage == null || !stage.IsStart())
    {
      return;
    }

    if (type == Type.Move)
    {
      if (state == 1)
      {

        // Descends at 100 units/s and returns at 300, so a 40-unit drop takes 0.4 s down and about
        // 0.13 s back; within 1 unit counts as arrived.
        transform.localPosition = Vector3.MoveTowards(transform.localPosition, dstPos, Time.deltaTime * 100);
        if ((transform.localPosition - dstPos).sqrMagnitude < 1)
        {
          // State 2 is a hold: Update neither moves nor re-invokes until _State3 fires after
          // intervalOn.
          state = 2;
          Invoke("_State3", intervalOn);
        }
      }
      else if (state == 3)
      {
        transform.localPosition = Vector3.MoveTowards(transform.localPosition, orignPos, Time.deltaTime * 300);
        if ((transform.localPosition - orignPos).sqrMagnitude < 1)
        {
          state = 0;
          Invoke("_State1", intervalOff);
        }
      }
    }
  }
}

/// <summary>
/// A knife that enters just outside the stage at a random height between bottom + 90 and top − 30
/// and flies at 250 units/s in the scroll direction.
/// </summary>
public class JumpWeapon : MonoBehaviour
{
  public Type type;


  public enum Type
  {
    Knife,
  }

  bool toRightOrLeft;
  public void Init(StageJumpMan stage, bool toRightOrLeft, float posX)
  {
    this.toRightOrLeft = toRightOrLeft;
    transform.position = new Vector3(posX, Random.Range(stage.bottom + 90, stage.top - 30), 0);

    if (type == Type.Knife && !toRightOrLeft)
    {
      // The sprite is flipped only when the knife travels toward negative x.
      GetComponent<SpriteRenderer>().flipX = true;
    }
  }

  void Start()
  {

  }

  void Update()
  {

    if (type == Type.Knife)
    {
      var speed = toRightOrLeft ? 250 : -250;
      transform.position += new Vector3(speed, 0, 0) * Time.deltaTime;
      // Like the traps, a knife past x ±250 is removed.
      if (toRightOrLeft ? transform.position.x > 250 : transform.position.x < -250)
      {
        Destroy(gameObject);
      }
    }
  }
}

/// <summary>
/// Stage controller implementing IStage: owns borders, difficulty, trap scrolling and spawning,
/// knife spawning and the lose/respawn flow.
/// </summary>
public class StageJumpMan : MonoBehaviour, IStage, ISetLose
{
  bool leftOrRight;

  Camera stageCamera;

  public bool inverseDir;
  bool toRightOrLeft;
  public GameObject manType;
  public GameObject[] trapStar0Type;
  public GameObject[] trapStar1Type;
  public GameObject[] trapStar2Type;
  public GameObject[] weaponType;
  JumpMan man;
  float genDis;
  /// <summary>
  /// Trap spacing in world units (300), measured by genDis.
  /// </summary>
  const float trapIntarval = 15 * 20;

  bool isOver = false;
  int diffcult = 0;
  Text topText;
  Text bottomText;
  float speed = 0;
  int starCount = 0;
  GameTimer gameTimer;
  [HideInInspector]
  public bool isStartGame;
  GameStageBorder stageBorder = new GameStageBorder();
  float manOffsetX;

  public float top
  {
    get { return stageBorder.top; }
  }
  public float left
  {
    get { return stageBorder.left; }
  }
  public float right
  {
    get { return stageBorder.right; }
  }
  public float bottom
  {
    get { return stageBorder.bottom; }
  }
  public bool IsOver()
  {
    return isOver;
  }

  /// <summary>
  /// The timer stops at once, but IsOver only turns true 1.25 s later.
  /// </summary>
  public void SetLose()
  {
    GameMain.inst.CameraLose(leftOrRight);
    gameTimer.Stop();
    GameMain.inst.CancalSlowDown();
    Invoke("_SetLoseLater", 1.25f);
  }

  void _SetLoseLater()
  {
    isOver = true;
  }

  public bool IsStart()
  {
    return isStartGame;
  }

  public GameTimer GetTimer()
  {
    return gameTimer;
  }

  public InputCtrlMode GetInputCtrlMode()
  {
    return new InputCtrlMode()
    {
      type = InputCtrlType.Tap,
      onTap = OnTap,
    };
  }

  /// <summary>
  /// Only counts of 1 or 2 change starCount; any other value leaves it as it was.
  /// </summary>
  void UpgradeStarAdd(int starCount)
  {
    if (starCount == 1)
    {
      this.starCount = 1;
    }
    else if (starCount == 2)
    {
      this.starCount = 2;
    }
  }

  /// <summary>
  /// Difficulty is capped at 10 and speed = 45 + 4.5 × difficulty, e.g. 0 gives 45, 4 gives 63, 10
  /// gives 90; children with MB_UpgradeDiffcult receive the new speed.
  /// </summary>
  void UpgradeDiffcult(int diffcultAdd)
  {
    diffcult += diffcultAdd;

    if (diffcult > 10)
    {
      diffcult = 10;
    }
    speed = 45 + 4.5f * diffcult;
    BroadcastMessage("MB_UpgradeDiffcult", speed, SendMessageOptions.DontRequireReceiver);
  }


  public IStage Init(bool leftOrRight, Camera ca, Text topText, Text bottomText, int diffcult, GameTimer timer)
  {
    this.stageCamera = ca;
    this.leftOrRight = leftOrRight;
    this.topText = topText;
    this.bottomText = bottomText;
    bottomText.text = StageUtils.LoadCtrlDesc(this, leftOrRight);

    // Borders must exist before genDis and the man's position, which read left, right and bottom
    // from stageBorder.
    stageBorder.InitPlatform(transform, StageUtils.GetLayerUntouch(leftOrRight), ca.backgroundColor);
    stageBorder.leftBorder.tag = "Trap";
    stageBorder.rightBorder.tag = "Trap";
    GameStageBorder.SetCameraSize(ca);

    stageBorder.leftBackground.GetComponent<BoxCollider2D>().enabled = true;
    stageBorder.rightBackground.GetComponent<BoxCollider2D>().enabled = true;
    stageBorder.topBackground.GetComponent<BoxCollider2D>().enabled = true;
    stageBorder.bottomBackground.GetComponent<BoxCollider2D>().enabled = true;

    stageBorder.leftBackground.tag = "Wall";
    stageBorder.rightBackground.tag = "Wall";
    stageBorder.topBackground.tag = "Wall";
    stageBorder.bottomBackground.tag = "Wall";

    gameTimer = timer;
    UpgradeDiffcult(diffcult);
    timer.onUpgrade = UpgradeDiffcult;
    timer.onStarAdd = UpgradeStarAdd;

    if (inverseDir)
    {
      toRightOrLeft = leftOrRight;
    }
    else
    {
      // By default traps scroll away from the stage's own side; inverseDir reverses this.
      toRightOrLeft = !leftOrRight;
    }

    // The first trap starts 100 units beyond the edge traps enter from.
    genDis = toRightOrLeft ? left - 100 : right + 100;
    _CreateTrap(genDis);
    // Clears the control description set a few steps earlier.
    this.bottomText.text = string.Empty;
    if (toRightOrLeft)
    {
      // The man stands 80 units from center on the side traps move toward.
      manOffsetX = 80;
    }
    else
    {
      manOffsetX = -80;
    }

    var man = Object.Instantiate(manType);
    StageSetter.SetLayer(man.transform, StageUtils.GetLayer(leftOrRight));
    man.transform.parent = transform;
    man.transform.position = new Vector3(manOffsetX, bottom, 0);
    this.man = man.GetComponent<JumpMan>();
    this.man.Init(this, leftOrRight, top, bottom, toRightOrLeft);


    this.StartCoroutine(_CreateWeapon());
    return this;
  }

  public void CameraShake()
  {
    // Shakes only when no tween is running on the camera, so repeated slams don't stack shakes.
    if (DOTween.TweensByTarget(stageCamera) == null)
    {
      stageCamera.DOShakePosition(0.25f, 3, 30, 90);
    }
  }

  /// <summary>
  /// Runs for the stage's lifetime, waiting 4–8 s each round, and spawns a knife 30 units outside
  /// the entry edge only once the game has started and two stars are reached.
  /// </summary>
  IEnumerator _CreateWeapon()
  {
    while (true)
    {
      yield return new WaitForSeconds(Random.Range(4f, 8f));
      if (isStartGame && starCount >= 2)
      {
        var weapon = Object.Instantiate(weaponType[Random.Range(0, weaponType.Length)]);
        weapon.transform.parent = transform;
        weapon.GetComponent<JumpWeapon>().Init(this, toRightOrLeft, !toRightOrLeft ? right + 30 : left - 30);
        weapon.name = "W";
        StageSetter.SetLayer(weapon.transform, StageUtils.GetLayer1(leftOrRight));
      }
    }
  }

  public void StartGame()
  {
    StageUtils.ShowTips(this, leftOrRight);

    isStartGame = true;
    man.OnStartGame();
  }

  public void StopGame()
  {

    isStartGame = false;
    man.OnStopGame();
  }

  void Update()
  {
    if (StageUtils.IsStageStop(this))
    {
      return;
    }

    var s = man.GetSpeed(speed);
    if (!toRightOrLeft)
    {
      for (int i = 0; i < transform.childCount; i++)
      {
        var child = transform.GetChild(i);
        if (child.name == "T")
        {
          // Destroy takes effect at frame end, so childCount and the indices stay valid during
          // this loop.
          child.position -= new Vector3(s * Time.deltaTime, 0, 0);
          if (child.position.x < -250)
          {
            Destroy(child.gameObject);
          }
        }
      }
      // genDis moves with the traps; once it has travelled trapIntarval past the spawn point a new
      // trap appears at right + 50 and genDis resets to right + 50…120 (Random.Range(5, 13) gives
      // 5–12), so gaps range from 300 to 370 units.
      genDis -= s * Time.deltaTime;
      if (genDis < right + 50 - trapIntarval)
      {
        _CreateTrap(right + 50);
        genDis = right + Random.Range(5, 13) * 10;
      }
    }
    else
    {
      for (int i = 0; i < transform.childCount; i++)
      {
        var child = transform.GetChild(i);
        if (child.name == "T")
        {
          child.position += new Vector3(s * Time.deltaTime, 0, 0);
          if (child.position.x > 250)
          {
            Destroy(child.gameObject);
          }
        }
      }
      genDis += s * Time.deltaTime;
      if (genDis > left - 50 + trapIntarval)
      {
        _CreateTrap(left - 50);
        genDis = left - Random.Range(5, 13) * 10;
      }
    }
  }

  void _CreateTrap(float pos)
  {
    // Each trap is wrapped in a holder named "T", which is how Update and Respawn find it; the
    // trap sets its own height within the holder.
    var trapParent = new GameObject("T");
    trapParent.transform.parent = transform;
    trapParent.transform.position = new Vector3(pos, bottom, 0);

    GameObject trap;
    // The star count picks the pool: 1 and 2 use their own arrays, anything else uses the
    // zero-star pool.
    if (starCount == 1)
    {
      trap = Object.Instantiate(trapStar1Type[Random.Range(0, trapStar1Type.Length)]);
    }
    else if (starCount == 2)
    {
      trap = Object.Instantiate(trapStar2Type[Random.Range(0, trapStar2Type.Length)]);
    }
    else
    {
      trap = Object.Instantiate(trapStar0Type[Random.Range(0, trapStar0Type.Length)]);
    }

    trap.transform.parent = trapParent.transform;
    trap.GetComponent<JumpManTrap>().Init(this);
    StageSetter.SetLayer(trap.transform, StageUtils.GetLayerUntouch(leftOrRight));
  }

  /// <summary>
  /// The tap position is ignored; every tap is a jump request.
  /// </summary>
  void OnTap(float x, float y)
  {
    if (StageUtils.IsStageStop(this))
    {
      return;
    }
    man.Jump();
  }

  public void Respawn()
  {
    man.Respawn(new Vector3(manOffsetX, bottom + 50, 0));

    isOver = false;
    // Cancels a pending _SetLoseLater, so a lose in progress cannot set isOver after the respawn.
    CancelInvoke();
    gameTimer.Resume();

    for (int i = 0; i < transform.childCount; i++)
    {
      if (transform.GetChild(i).name == "T" || transform.GetChild(i).name == "W")
      {
        Destroy(transform.GetChild(i).gameObject);
      }
    }

    // Restarts trap generation as in Init after every "T" and "W" child has been removed.
    genDis = toRightOrLeft ? left - 100 : right + 100;
    _CreateTrap(genDis);
  }

}
