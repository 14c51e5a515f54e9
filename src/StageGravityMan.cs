/*
 * Runs one half of a split-screen stage: builds the border, spawns a GravityMan, scrolls pairs of
 * trap blocks past it and fires weapons once stars are earned. Init must run first; it wires the
 * timer callbacks, creates the man and starts the weapon coroutine, and StartGame and StopGame
 * then toggle isStartGame and the man's physics. Update spends speed times frame time from genDis
 * and spawns the next block pair when it drops below zero. SetLose stops the timer and flags the
 * stage over 1.25 s later, and Respawn resets the man and timer and destroys spawned blocks and
 * weapons by name.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;

public class StageGravityMan : MonoBehaviour, IStage, ISetLose
{
    GameStageBorder stageBorder = new GameStageBorder();

    /// <summary>
    /// Switches to the small border and to easy block sets that alternate floor and ceiling instead
    /// of choosing at random.
    /// </summary>
    public bool easyMode;

    bool leftOrRight;

    Camera stageCamera;

    public bool inverseDir;
    /// <summary>
    /// True means blocks enter at the left edge and weapons start left of it, both moving right
    /// toward the man at x 80; false mirrors all of it.
    /// </summary>
    bool toRightOrLeft;

    public GameObject manType;
    public GameObject[] blocksSetUp;
    public GameObject[] blocksSetDown;

    public GameObject[] easyBlocksSetUp;
    public GameObject[] easyBlocksSetDown;

    public GameObject[] weaponType;

    GravityMan man;

    /// <summary>
    /// Scroll distance left before the next block pair; block lengths are added to it so pairs
    /// arrive back to back.
    /// </summary>
    float genDis;

    bool isOver;

    int diffcult;
    Text topText;
    Text bottomText;
    float speed;

    GameTimer gameTimer;

    int curType;

    /// <summary>
    /// 0, 1 or 2, set from the timer's star callback; 1 enables one weapon per cycle and 2 adds a
    /// delayed second one.
    /// </summary>
    int starCount;

    [HideInInspector]
    public bool isStartGame;

    float manOffsetX;

    public float top
    {
        get
        {
            return stageBorder.top;
        }
    }

    public float left
    {
        get
        {
            return stageBorder.left;
        }
    }

    public float right
    {
        get
        {
            return stageBorder.right;
        }
    }

    public float bottom
    {
        get
        {
            return stageBorder.bottom;
        }
    }

    public bool IsOver()
    {
        return isOver;
    }

    public void SetLose()
    {
        gameTimer.Stop();
        GameMain.inst.CancalSlowDown();
        GameMain.inst.CameraLose(leftOrRight);

        // isOver is raised only after 1.25 s; the CancelInvoke in Respawn drops this pending call.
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
    /// Loops every 2 to 4 s for as long as the coroutine lives, but only spawns while the stage has
    /// started.
    /// </summary>
    IEnumerator _CreateWeapon()
    {
        while (true)
        {
            yield return new WaitForSeconds(Random.Range(2.0f, 4.0f));

            if (isStartGame)
            {
                if(starCount >=1)
                {
                    // Weapons start 30 units beyond the edge they enter from and are named W so
                    // Respawn can find them.
                    var go = Instantiate(weaponType[Random.Range(0, weaponType.Length)]);
                    go.transform.parent = transform;
                    var weapon = go.GetComponent<GravityWeapon>();
                    weapon.Init(this, toRightOrLeft, toRightOrLeft ? left - 30 : right + 30);
                    go.name = "W";
                    StageSetter.SetLayer(go.transform, StageUtils.GetLayerUntouch(leftOrRight));
                }

                if (starCount == 2)
                {
                    // The second weapon follows after 0.4 to 1.4 s; the true argument makes
                    // DOTween time the delay unscaled.
                    DOVirtual.DelayedCall(Random.Range(0.4f, 1.4f), () =>
                    {
                        var go = Instantiate(weaponType[Random.Range(0, weaponType.Length)]);
                        go.transform.parent = transform;
                        var weapon = go.GetComponent<GravityWeapon>();
                        weapon.Init(this, toRightOrLeft, toRightOrLeft ? left - 30 : right + 30);
                        go.name = "W";
                        StageSetter.SetLayer(go.transform, StageUtils.GetLayerUntouch(leftOrRight));
                    }, true);
                }
            }
        }
    }

    void UpgradeDiffcult(int diffcultAdd)
    {
        diffcult += diffcultAdd;
        if (diffcult > 10)
            diffcult = 10;

        // Speed rises 4 per level from 40, capped at 80; level 3 gives 52. The broadcast reaches
        // every child, so blocks already scrolling take the new speed too.
        speed = 40 + diffcult * 4;

        BroadcastMessage("MB_UpgradeDiffcult", speed, SendMessageOptions.DontRequireReceiver);
    }

    void UpgradeStarAdd(int starCount)
    {
        // Values other than 1 and 2 leave the count unchanged.
        if (starCount == 1)
        {
            this.starCount = 1;
        }
        else if (starCount == 2)
        {
            this.starCount = 2;
        }
    }

    public IStage Init(bool leftOrRight, Camera ca, Text topText, Text bottomText, int diffcult, GameTimer timer)
    {
        stageCamera = ca;

        this.leftOrRight = leftOrRight;
        this.topText = topText;
        this.bottomText = bottomText;

        bottomText.text = StageUtils.LoadCtrlDesc(this, leftOrRight);

        if (easyMode)
        {
            stageBorder.InitSmall(transform, StageUtils.GetLayerUntouch(leftOrRight), ca.backgroundColor);
        }
        else
        {
            stageBorder.Init(transform, StageUtils.GetLayerUntouch(leftOrRight), ca.backgroundColor);
        }

        // GravityMan dies on contact with anything tagged Trap, so touching either side border
        // kills him.
        stageBorder.leftBorder.tag = "Trap";
        stageBorder.rightBorder.tag = "Trap";

        GameStageBorder.SetCameraSize(ca);

        stageBorder.leftBackground.GetComponent<BoxCollider2D>().enabled = true;
        stageBorder.rightBackground.GetComponent<BoxCollider2D>().enabled = true;
        stageBorder.topBackground.GetComponent<BoxCollider2D>().enabled = true;
        stageBorder.bottomBackground.GetComponent<BoxCollider2D>().enabled = true;
        // The edge backgrounds get colliders tagged Wall, which GravityMan does not treat as
        // deadly.
        stageBorder.leftBackground.tag = "Wall";
        stageBorder.rightBackground.tag = "Wall";
        stageBorder.topBackground.tag = "Wall";
        stageBorder.bottomBackground.tag = "Wall";

        gameTimer = timer;
        // The starting difficulty is applied once here; later level-ups arrive through onUpgrade.
        UpgradeDiffcult(diffcult);
        timer.onUpgrade = UpgradeDiffcult;
        timer.onStarAdd = UpgradeStarAdd;

        // With genDis at 0 the first running frame spawns a block pair at once.
        genDis = 0;
        curType = 0;

        // Example: left side (true) with inverseDir off gives toRightOrLeft false, so blocks come
        // in from the right.
        if (inverseDir)
        {
            toRightOrLeft = leftOrRight;
        }
        else
        {
            toRightOrLeft = !leftOrRight;
        }

        bottomText.text = string.Empty;

        if (toRightOrLeft)
        {
            manOffsetX = 80;
        }
        else
        {
            manOffsetX = -80;
        }

        var manGO = Instantiate(manType);
        StageUtils.SetLayerUntouch(leftOrRight, manGO);
        manGO.transform.parent = transform;
        // The man starts on the floor 80 units from the centre, on the side the blocks move
        // toward.
        manGO.transform.position = new Vector3(manOffsetX, bottom, 0);

        man = manGO.GetComponent<GravityMan>();
        // Called in the same frame as Instantiate, so the man has its side and facing before its
        // Start runs.
        man.Init(this, leftOrRight, top, bottom, toRightOrLeft);

        StartCoroutine(_CreateWeapon());

        return this;
    }

    public void StartGame()
    {
        isStartGame = true;
        man.OnStartGame();
    }

    public void StopGame()
    {
        isStartGame = false;
        man.OnStopGame();
    }

    float _CreateBlock()
    {
        // The same index picks from both arrays, so the up and down sets must be paired and
        // equally long.
        int type = Random.Range(0, blocksSetDown.Length);

        var goDown = Instantiate(blocksSetDown[type]);
        var goUp = Instantiate(blocksSetUp[type]);

        // Respawn clears children by this name.
        goDown.name = goUp.name = "TrapBlock";

        goDown.transform.parent = transform;
        goUp.transform.parent = transform;

        goDown.GetComponent<GravityBlock>().Init(this, speed, leftOrRight, toRightOrLeft);
        goUp.GetComponent<GravityBlock>().Init(this, speed, leftOrRight, toRightOrLeft);

        var scaleMulti = 1f;

        // Moving left, the pair spawns at the right edge; moving right, at the left edge with x
        // mirrored. A coin flip puts the down block on the floor or, with y mirrored, hanging from
        // the ceiling, and the up block opposite.
        if (!toRightOrLeft)
        {
            if (Random.Range(0, 2) == 0)
            {
                goDown.transform.position = new Vector3(right, bottom, 0);
                goUp.transform.position = new Vector3(right, top, 0);

                goDown.transform.localScale = new Vector3(scaleMulti, scaleMulti, 1);
                goUp.transform.localScale = new Vector3(scaleMulti, scaleMulti, 1);
            }
            else
            {
                goDown.transform.position = new Vector3(right, top, 0);
                goUp.transform.position = new Vector3(right, bottom, 0);

                goDown.transform.localScale = new Vector3(scaleMulti, -scaleMulti, 1);
                goUp.transform.localScale = new Vector3(scaleMulti, -scaleMulti, 1);
            }
        }
        else
        {
            if (Random.Range(0, 2) == 0)
            {
                goDown.transform.position = new Vector3(left, bottom, 0);
                goUp.transform.position = new Vector3(left, top, 0);

                goDown.transform.localScale = new Vector3(-scaleMulti, scaleMulti, 1);
                goUp.transform.localScale = new Vector3(-scaleMulti, scaleMulti, 1);
            }
            else
            {
                goDown.transform.position = new Vector3(left, top, 0);
                goUp.transform.position = new Vector3(left, bottom, 0);

                goDown.transform.localScale = new Vector3(-scaleMulti, -scaleMulti, 1);
                goUp.transform.localScale = new Vector3(-scaleMulti, -scaleMulti, 1);
            }
        }

        StageUtils.SetLayer(leftOrRight, goDown);
        StageUtils.SetLayer(leftOrRight, goUp);

        // The returned length becomes the gap before the next pair, so blocks follow end to end.
        return goDown.GetComponent<GravityBlock>().length * scaleMulti;
    }

    float _CreateBlockEasy()
    {
        int type = Random.Range(0, easyBlocksSetDown.Length);

        var goDown = Instantiate(easyBlocksSetDown[type]);
        var goUp = Instantiate(easyBlocksSetUp[type]);

        goDown.name = goUp.name = "TrapBlock";

        goDown.transform.parent = transform;
        goUp.transform.parent = transform;

        StageSetter.SetLayer(goDown.transform, StageUtils.GetLayer(leftOrRight));
        StageSetter.SetLayer(goUp.transform, StageUtils.GetLayer(leftOrRight));

        goDown.GetComponent<GravityBlock>().Init(this, speed, leftOrRight, toRightOrLeft);
        goUp.GetComponent<GravityBlock>().Init(this, speed, leftOrRight, toRightOrLeft);

        var scaleMulti = 1f;

        if (!toRightOrLeft)
        {
            if (curType == 0)
            {
                goDown.transform.position = new Vector3(right, bottom, 0);
                goUp.transform.position = new Vector3(right, top, 0);

                goDown.transform.localScale = new Vector3(scaleMulti, scaleMulti, 1);
                goUp.transform.localScale = new Vector3(scaleMulti, scaleMulti, 1);
            }
            else
            {
                goDown.transform.position = new Vector3(right, top, 0);
                goUp.transform.position = new Vector3(right, bottom, 0);

                goDown.transform.localScale = new Vector3(scaleMulti, -scaleMulti, 1);
                goUp.transform.localScale = new Vector3(scaleMulti, -scaleMulti, 1);
            }
            // Toggles between 0 and 1 so the next easy pair swaps floor and ceiling.
            curType = 1 - curType;
        }
        else
        {
            if (curType == 0)
            {
                goDown.transform.position = new Vector3(left, bottom, 0);
                goUp.transform.position = new Vector3(left, top, 0);

                goDown.transform.localScale = new Vector3(-scaleMulti, scaleMulti, 1);
                goUp.transform.localScale = new Vector3(-scaleMulti, scaleMulti, 1);
            }
            else
            {
                goDown.transform.position = new Vector3(left, top, 0);
                goUp.transform.position = new Vector3(left, bottom, 0);

                goDown.transform.localScale = new Vector3(-scaleMulti, -scaleMulti, 1);
                goUp.transform.localScale = new Vector3(-scaleMulti, -scaleMulti, 1);
            }
            curType = 1 - curType;
        }

        return goDown.GetComponent<GravityBlock>().length * scaleMulti;
    }

    void Update()
    {
        if (StageUtils.IsStageStop(this))
            return;

        // At speed 52 and 0.02 s per frame genDis drops 1.04 each frame.
        genDis -= speed * Time.deltaTime;

        // At most one pair per frame; the overshoot below zero carries over through the addition.
        if (genDis < 0)
        {
            if (easyMode)
            {
                genDis += _CreateBlockEasy();
            }
            else
            {
                genDis += _CreateBlock();
            }
        }
    }

    void OnTap(float x, float y)
    {
        if (StageUtils.IsStageStop(this))
            return;

        // Each tap asks for a flip; the cooldown in GravityMan may drop it.
        man.SetGravity(true);
    }

    public void Respawn()
    {
        man.Respawn(new Vector3(manOffsetX, bottom, 0));

        isOver = false;
        // Cancels the pending _SetLoseLater so the stage is not flagged over after respawning.
        CancelInvoke();
        gameTimer.Resume();

        genDis = 0;

        for (int i = 0; i < transform.childCount; i++)
        {
            // Destroy takes effect at frame end, so indices and childCount stay stable within the
            // loop.
            if (transform.GetChild(i).name == "TrapBlock" || transform.GetChild(i).name == "W")
            {
                Destroy(transform.GetChild(i).gameObject);
            }
        }
    }
}
