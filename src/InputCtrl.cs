/*
 * Routes player input to two side-by-side stages, with index 0 for the left and 1 for the right. A
 * rebuild reads each stage's InputCtrlMode and does one of two things: it stores the mode's drag,
 * horizontal-drag or tap callback in per-side delegate arrays, or it instantiates two or three
 * on-screen buttons wired to the mode's press, down and up callbacks. It also sets each side's tip
 * text, colours and raycaster event mask. The layout value decides whether each screen side drives
 * its own stage, the other stage, or, when both stages use buttons, a random mix of both stages'
 * buttons. Init must run before OnUpdate, which each frame turns touches inside a stage into tap
 * calls and world-space drag deltas for the stored delegates.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine.EventSystems;

#pragma warning disable 618

public class InputCtrl
{
    /// <summary>
    /// Buttons created for the left stage, where element i is wired to that stage's button i
    /// callbacks; null when that stage uses no buttons. Which screen side they sit on depends on
    /// the layout, so GetButton and the colouring passes look them up by stage, not by side.
    /// </summary>
    private GameObject[] leftStageButton;
    private GameObject[] rightStageButton;
    /// <summary>
    /// Layout last passed to ApplyInputCtrlMode; the one-side RebuildCtrl reads it to pick which
    /// screen side to rebuild.
    /// </summary>
    private InputLayout layout;

    /// <summary>
    /// These three arrays hold per-screen-side callbacks, index 0 for the left side and 1 for the
    /// right; under Reverse, index 0 holds the right stage's callbacks. A null entry means that
    /// side takes no such input, and _TouchCtrl checks each entry before calling it.
    /// </summary>
    public TouchMoveDelegate[] onTouchMove = new TouchMoveDelegate[2];
    public TouchMoveRLDelegate[] onTouchMoveRL = new TouchMoveRLDelegate[2];
    public TapDelegate[] onTap = new TapDelegate[2];
    /// <summary>
    /// When set for a side, drag deltas are negated before they reach the delegates, and the button
    /// builders shuffle that side's button positions.
    /// </summary>
    public bool[] innerDisorder = new bool[2];
    /// <summary>
    /// Drag state per side. beginMove is true while a finger or the mouse is tracked, lastPosition
    /// is its previous world position, and fingerId is the tracked touch or -1 when there is none.
    /// </summary>
    private bool[] beginMove = new bool[2];
    /// <summary>
    /// Cameras that convert screen positions to world space for each side; filled by Init.
    /// </summary>
    private Camera[] stageCamera = new Camera[2];
    private Vector2[] lastPosition = new Vector2[2];
    private int[] fingerId = new int[2];


    /// <summary>
    /// Anchored positions of a row of two or three buttons under a side's button anchor, symmetric
    /// around x = 0 at height 100.
    /// </summary>
    private static Vector3 TwoButton0Pos = new Vector3(-170.0f, 100.0f, 0.0f);
    private static Vector3 TwoButton1Pos = new Vector3( 170.0f, 100.0f, 0.0f);
    private static Vector3 ThreeButton0Pos = new Vector3(-255.0f, 100.0f, 0.0f);
    private static Vector3 ThreeButton1Pos = new Vector3(0.0f, 100.0f, 0.0f);
    private static Vector3 ThreeButton2Pos = new Vector3(255.0f, 100.0f, 0.0f);

    /// <summary>
    /// Indexed by slot number in ButtonPosition.Apply; _GetTwoButtonPos and _GetThreeButtonPos pick
    /// the same values one by one, in shuffled order.
    /// </summary>
    private static Vector3[] TwoButtonsPos = new Vector3[] { TwoButton0Pos, TwoButton1Pos };
    private static Vector3[] ThreeButtonsPos = new Vector3[] { ThreeButton0Pos, ThreeButton1Pos, ThreeButton2Pos };


    /// <summary>
    /// Order strings for the Disorder layout, each a space-separated list of tokens such as L1 or
    /// R2: a side letter naming the stage array and a 1-based button number. Token i names the
    /// button placed into slot i of the slot list built in _ApplyInputCtrlMode_Disorder. These
    /// four-token tables serve when both stages have two buttons.
    /// </summary>
    private static string[] o2_o2 = new string[] { "L1 R1 L2 R2", "L1 R1 R2 L2", "R1 L1 L2 R2", "R1 L1 R2 L2" };
    private static string[] d2_o2 = new string[] { "L2 R1 L1 R2", "L2 R1 R2 L1", "R1 L2 L1 R2", "R1 L2 R2 L1" };
    private static string[] o2_d2 = new string[] { "L1 R2 L2 R1", "L1 R2 R1 L2", "R2 L1 L2 R1", "R2 L1 R1 L2" };
    private string[] d2_d2 = new string[] { "L2 R2 L1 R1", "L2 R2 R1 L1", "R2 L2 L1 R1", "R2 L2 R1 L1" };

    /// <summary>
    /// Six-token tables for any mix that includes a three-button stage; for a two-button stage the
    /// L3 or R3 token is removed before use, leaving five tokens.
    /// </summary>
    private static string[] o3_o3 = new string[] { "L1 R1 L2 L3 R2 R3", "L1 R1 L2 R2 L3 R3", "L1 R1 R2 L2 L3 R3", "L1 R1 R2 L2 R3 L3", "R1 L1 R2 L2 L3 R3", "R1 L1 L2 R2 R3 L3", "R1 R2 L1 L2 R3 L3", "R1 R2 L1 R3 L2 L3" };
    private static string[] d3_o3 = new string[] { "L3 R1 L2 L1 R2 R3", "L2 R1 L3 R2 L1 R3", "L2 R1 R2 L1 L3 R3", "L2 R1 R2 L3 R3 L1", "R1 L2 R2 L3 L1 R3", "R1 L3 L2 R2 R3 L1", "R1 R2 L3 L2 R3 L1", "R1 R2 L3 R3 L2 L1" };
    private static string[] o3_d3 = new string[] { "L1 R3 L2 L3 R2 R1", "L1 R2 L2 R3 L3 R1", "L1 R2 R3 L2 L3 R1", "L1 R3 R2 L2 R1 L3", "R2 L1 R3 L2 L3 R1", "R3 L1 L2 R2 R1 L3", "R3 R2 L1 L2 R1 L3", "R2 R3 L1 R1 L2 L3" };
    private static string[] d3_d3 = new string[] { "L3 R3 L1 L2 R2 R1", "L2 R2 L3 R3 L1 R1", "L2 R2 R3 L1 L3 R1", "L3 R3 R2 L2 R1 L1", "R2 L2 R3 L3 L1 R1", "R3 L3 L2 R2 R1 L1", "R3 R2 L3 L2 R1 L1", "R2 R3 L3 R1 L1 L2" };

    /// <summary>
    /// Button widths written into sizeDelta.x by _CreateButton; the prefab's height is kept.
    /// </summary>
    private const float TwoButtonSize = 280.0f;
    private const float ThreeButtonSize = 220.0f;


    private const float TwoButtonOffset = 30.0f;
    private const float ThreeButtonOffset = 15.0f;

    private const float TwoButtonWidth = 80;
    private const float TwoButtonHeight = 80;
    private const float ThreeButtonWidth = 80;
    private const float ThreeButtonHeight = 80;
    private const float ThreeButtonTexSliced = 0;

    /// <summary>
    /// One placement slot: which screen side's anchor the button goes under (true for left) and the
    /// slot's index within that side's row.
    /// </summary>
    struct ButtonPosition
    {
        public bool leftOrRight;
        public int idx;

        public ButtonPosition(bool l, int i)
        {
            this.leftOrRight = l;
            this.idx = i;
        }

        /// <summary>
        /// Reparents the button under the side's anchor and places it by slot index. It uses the
        /// two-button row when that side has two slots and the three-button row otherwise.
        /// localScale is reset after SetParent because reparenting keeps the world transform, which
        /// can leave a local scale other than one.
        /// </summary>
        public void Apply(GameObject button, int leftCount, int rightCount)
        {
            if (leftOrRight)
            {
                button.transform.SetParent(GameMain.inst.leftButtonPos);
                button.transform.localScale = Vector3.one;
                if(leftCount == 2)
                    button.GetComponent<RectTransform>().anchoredPosition = TwoButtonsPos[idx];
                else
                    button.GetComponent<RectTransform>().anchoredPosition = ThreeButtonsPos[idx];
            }
            else
            {
                button.transform.SetParent(GameMain.inst.rightButtonPos);
                button.transform.localScale = Vector3.one;

                // The right side reads the row backwards and negates x, which yields the same x as
                // the left side. With two slots, idx 0 reads TwoButtonsPos[1].x = 170 and lands at
                // -170, and idx 1 lands at 170. Three slots give -255, 0 and 255.
                if(rightCount == 2)
                    button.GetComponent<RectTransform>().anchoredPosition = new Vector3(-TwoButtonsPos[1-idx].x, TwoButtonsPos[1 - idx].y, TwoButtonsPos[1 - idx].z);
                else
                    button.GetComponent<RectTransform>().anchoredPosition = new Vector3(-ThreeButtonsPos[2 - idx].x, ThreeButtonsPos[2 - idx].y, ThreeButtonsPos[2 - idx].z);
            }
        }



    }



    public InputCtrl()
    {
    }
    /// <summary>
    /// Looks up by stage, not by screen side. The chosen stage must currently be in a button mode
    /// and buttonNo must be below its button count, otherwise the array access fails.
    /// </summary>
    public InputCtrlButton GetButton(bool leftOrRight, int buttonNo)
    {
        if (leftOrRight)
            return leftStageButton[buttonNo].GetComponent<InputCtrlButton>();
        return rightStageButton[buttonNo].GetComponent<InputCtrlButton>();

    }


    /// <summary>
    /// Must run before OnUpdate, because _TouchCtrl converts touch positions through these cameras.
    /// fingerId -1 marks that no touch is tracked on either side.
    /// </summary>
    public void Init()
    {
        stageCamera[0] = GameMain.inst.leftCamera;
        stageCamera[1] = GameMain.inst.rightCamera;

        fingerId[0]= fingerId[1] = -1;
    }

    /// <summary>
    /// Builds both sides for the given layout but removes nothing that already exists, so it
    /// expects empty button arrays, null delegates and empty tip texts, as RebuildCtrl leaves them.
    /// Normal passes the stages straight through, Reverse swaps them so each screen side drives the
    /// opposite stage, and Disorder mixes buttons or falls back to Reverse.
    /// </summary>
    public void ApplyInputCtrlMode(IStage leftStage, IStage rightStage, bool innerDisOrderLeft, bool inneDisorderRight, InputLayout layout)
    {
        InputCtrlMode leftMode = leftStage.GetInputCtrlMode();
        InputCtrlMode rightMode = rightStage.GetInputCtrlMode();

        // A layout value other than these three builds nothing but is still stored below.
        if (layout == InputLayout.Normal)
        {
            _ApplyInputCtrlMode_Normal(leftMode, rightMode, innerDisOrderLeft, inneDisorderRight, false);
        }
        else if (layout == InputLayout.Reverse)
        {
            // Swapping modes and flags puts the right stage's input on the left screen side. With
            // reverse = true the callee then swaps the button arrays back to stage order and picks
            // the matching colours.
            _ApplyInputCtrlMode_Normal(rightMode, leftMode, inneDisorderRight, innerDisOrderLeft, true);
        }
        else if (layout == InputLayout.Disorder)
        {
            _ApplyInputCtrlMode_Disorder( leftMode, rightMode, innerDisOrderLeft, inneDisorderRight);
        }

        this.layout = layout;
    }

    /// <summary>
    /// Full rebuild: destroys every button of both stages and clears all delegates and
    /// innerDisorder flags. It also resets both tip texts to empty white before building anew,
    /// because the touch branches of _ApplyInputCtrlMode_Normal only write a tip when the text is
    /// empty.
    /// </summary>
    public void RebuildCtrl(IStage leftStage, IStage rightStage, bool innerDisOrderLeft, bool inneDisorderRight, InputLayout layout)
    {
        if (leftStageButton != null)
        {
            foreach (GameObject button in leftStageButton)
            {
                // DestroyImmediate removes the buttons at once instead of at the end of the frame,
                // so the anchors hold only the new buttons once ApplyInputCtrlMode adds them.
                GameObject.DestroyImmediate(button);
            }
        }
        leftStageButton = null;
        if (rightStageButton != null)
        {
            foreach (GameObject button in rightStageButton)
            {
                GameObject.DestroyImmediate(button);
            }
        }
        rightStageButton = null;

        // Clearing both sides means a side switched to a button or NoManaged mode no longer
        // receives drag or tap calls.
        onTouchMove[0] = onTouchMove[1] = null;
        onTouchMoveRL[0] = onTouchMoveRL[1] = null;
        onTap[0] = onTap[1] = null;
        innerDisorder[0] = innerDisorder[1] = false;
        GameMain.inst.rightBottomText.text = string.Empty;
        GameMain.inst.rightBottomText.color = Color.white;

        GameMain.inst.leftBottomText.text = string.Empty;
        GameMain.inst.leftBottomText.color = Color.white;

        ApplyInputCtrlMode(leftStage, rightStage, innerDisOrderLeft, inneDisorderRight, layout);
    }

    /// <summary>
    /// 游戏端在改变游戏模式的时候，不需要重置另外一侧
    /// </summary>
    public void RebuildCtrl(bool leftOrRight, IStage stage, bool innerDisorder)
    {
        // Rebuilds the screen side that controls the given stage. Under Reverse the left stage is
        // driven from the right screen side, so leftOrRight true rebuilds the right side. The
        // Disorder layout matches neither branch, so nothing is rebuilt there.
        if (this.layout == InputLayout.Reverse)
        {
            if (leftOrRight) _RebuildRightCtrl(stage, innerDisorder, true);
            else _RebuildLeftCtrl(stage, innerDisorder, true);
        }
        else if (this.layout == InputLayout.Normal)
        {
            if (leftOrRight) _RebuildLeftCtrl(stage, innerDisorder, false);
            else _RebuildRightCtrl(stage, innerDisorder, false);
        }
    }

    /// <summary>
    /// Sets the event mask of the left camera's Physics2DRaycaster, which limits the layers its
    /// raycasts hit: one fixed mask for every managed type and another for NoManaged.
    /// </summary>
    public void _SetLeftEventMask(InputCtrlType type)
    {
        GameMain.inst.leftCamera.GetComponent<Physics2DRaycaster>().eventMask = 1056;
        if (type == InputCtrlType.NoManaged)
        {
            GameMain.inst.leftCamera.GetComponent<Physics2DRaycaster>().eventMask = 21792;
        }
    }

    /// <summary>
    /// Right-camera counterpart of _SetLeftEventMask, with its own pair of fixed masks.
    /// </summary>
    public void _SetRightEventMask(InputCtrlType type)
    {
        GameMain.inst.rightCamera.GetComponent<Physics2DRaycaster>().eventMask = 2048;
        if (type == InputCtrlType.NoManaged)
        {
            GameMain.inst.rightCamera.GetComponent<Physics2DRaycaster>().eventMask = 43552;
        }
    }

    /// <summary>
    /// Rebuilds the left screen side only. With reverse, the stage controlled there is the right
    /// stage. Its buttons then go into rightStageButton and take the right stage's colour, and its
    /// tap mask goes to the right camera, which shows it.
    /// </summary>
    public void _RebuildLeftCtrl(IStage stage, bool innerDisorder, bool reverse)
    {
        // Only this side's buttons are destroyed and only index 0 of the delegates is cleared, so
        // the other side keeps its buttons, callbacks and tip text.
        InputCtrlMode leftMode = stage.GetInputCtrlMode();

        if (reverse)
        {
            if (rightStageButton != null)
            {
                foreach (GameObject button in rightStageButton)
                {
                    GameObject.DestroyImmediate(button);
                }
            }
            rightStageButton = null;
        }
        else
        {
            if (leftStageButton != null)
            {
                foreach (GameObject button in leftStageButton)
                {
                    GameObject.DestroyImmediate(button);
                }
            }
            leftStageButton = null;
        }



        onTouchMove[0] = null;
        onTouchMoveRL[0] = null;
        onTap[0] = null;

        GameMain.inst.leftBottomText.text = string.Empty;
        GameMain.inst.leftBottomText.color = Color.white;

        // Stored at index 0 because this method always rebuilds the left screen side, and
        // _TouchCtrl(0) reads it.
        this.innerDisorder[0] = innerDisorder;

        if (reverse) _SetRightEventMask(leftMode.type); else _SetLeftEventMask(leftMode.type);

        // Each touch branch stores one callback and a tip. Each button branch builds new buttons
        // with a freshly drawn position set, so an innerDisorder shuffle is drawn again. NoManaged
        // matches no branch and leaves the side without callbacks or buttons.
        if (leftMode.type == InputCtrlType.TouchMoveLR)
        {
            GameMain.inst.leftBottomText.text = innerDisorder ? Lang.Get("TouchToMoveRLReverse") : Lang.Get("TouchToMoveRL");
            GameMain.inst.leftBottomText.color = StageUtils.leftRightUITipsColor[reverse ? 1 : 0];
            onTouchMoveRL[0] = leftMode.onTouchMoveRL;
        }
        else if (leftMode.type == InputCtrlType.TouchMove)
        {
            GameMain.inst.leftBottomText.text = innerDisorder ? Lang.Get("TouchToMoveReverse") : Lang.Get("TouchToMove");
            GameMain.inst.leftBottomText.color = StageUtils.leftRightUITipsColor[reverse ? 1 : 0];
            onTouchMove[0] = leftMode.onTouchMove;
        }
        else if (leftMode.type == InputCtrlType.Tap)
        {
            GameMain.inst.leftBottomText.text = Lang.Get("Tap");
            GameMain.inst.leftBottomText.color = StageUtils.leftRightUITipsColor[reverse ? 1 : 0];
            onTap[0] = leftMode.onTap;
        }
        else if (leftMode.type == InputCtrlType.TwoButton)
        {
            GameMain.inst.leftBottomText.text = String.Empty;
            Vector3[] ps = _GetTwoButtonPos(innerDisorder);
            GameObject[] btn = {
                _CreateButton(2, leftMode,true,0,true,ps),
                _CreateButton(2, leftMode,true,1,true,ps)
            };

            if (reverse)
            {
                rightStageButton = btn;
            }
            else
            {
                leftStageButton = btn;
            }
        }
        else if (leftMode.type == InputCtrlType.ThreeButton)
        {
            GameMain.inst.leftBottomText.text = String.Empty;
            Vector3[] ps = _GetThreeButtonPos(innerDisorder);
            GameObject[] btn = {
                _CreateButton(3, leftMode,true,0,true,ps),
                _CreateButton(3, leftMode,true,1,true,ps),
                _CreateButton(3, leftMode,true,2,true,ps)
            };

            if (reverse)
            {
                rightStageButton = btn;
            }
            else
            {
                leftStageButton = btn;
            }
        }


        // Colouring runs after the array assignment so it reaches the new buttons.
        if (reverse)
        {
            if (rightStageButton != null)
            {
                foreach (GameObject button in rightStageButton)
                {
                    button.GetComponent<InputCtrlButton>().color = StageUtils.leftRightUIColor[1];
                }
            }
        }
        else
        {
            if (leftStageButton != null)
            {
                foreach (GameObject button in leftStageButton)
                {
                    button.GetComponent<InputCtrlButton>().color = StageUtils.leftRightUIColor[0];
                }
            }
        }

    }

    /// <summary>
    /// Mirror of _RebuildLeftCtrl for the right screen side: it uses index 1 of the delegates and
    /// innerDisorder, rightBottomText, and _CreateButton with leftOrRight false. Under reverse it
    /// drives the left stage, so its buttons land in leftStageButton with colour 0 and its mask
    /// goes to the left camera.
    /// </summary>
    public void _RebuildRightCtrl(IStage stage, bool innerDisorder, bool reverse)
    {
        InputCtrlMode rightMode = stage.GetInputCtrlMode();

        if (reverse)
        {
            if (leftStageButton != null)
            {
                foreach (GameObject button in leftStageButton)
                {
                    GameObject.DestroyImmediate(button);
                }
            }
            leftStageButton = null;
        }
        else
        {
            if (rightStageButton != null)
            {
                foreach (GameObject button in rightStageButton)
                {
                    GameObject.DestroyImmediate(button);
                }
            }
            rightStageButton = null;
        }

        onTouchMove[1] = null;
        onTouchMoveRL[1] = null;
        onTap[1] = null;
        this.innerDisorder[1] = innerDisorder;
        GameMain.inst.rightBottomText.text = string.Empty;
        GameMain.inst.rightBottomText.color = Color.white;

        if (reverse) _SetLeftEventMask(rightMode.type); else _SetRightEventMask(rightMode.type);

        if (rightMode.type == InputCtrlType.TouchMoveLR)
        {
            GameMain.inst.rightBottomText.text = innerDisorder ? Lang.Get("TouchToMoveRLReverse") : Lang.Get("TouchToMoveRL");
            GameMain.inst.rightBottomText.color = StageUtils.leftRightUITipsColor[reverse ? 0 : 1];
            onTouchMoveRL[1] = rightMode.onTouchMoveRL;
        }
        else if (rightMode.type == InputCtrlType.TouchMove)
        {
            GameMain.inst.rightBottomText.text = innerDisorder ? Lang.Get("TouchToMoveReverse") : Lang.Get("TouchToMove");
            GameMain.inst.rightBottomText.color = StageUtils.leftRightUITipsColor[reverse ? 0 : 1];
            onTouchMove[1] = rightMode.onTouchMove;
        }
        else if (rightMode.type == InputCtrlType.Tap)
        {
            GameMain.inst.rightBottomText.text = Lang.Get("Tap");
            GameMain.inst.rightBottomText.color = StageUtils.leftRightUITipsColor[reverse ? 0 : 1];
            onTap[1] = rightMode.onTap;
        }
        else if (rightMode.type == InputCtrlType.TwoButton)
        {
            GameMain.inst.rightBottomText.text = String.Empty;
            Vector3[] ps = _GetTwoButtonPos(innerDisorder);
            GameObject[] btn = {
                _CreateButton(2, rightMode,false,0,true,ps),
                _CreateButton(2, rightMode,false,1,true,ps)
            };

            if (reverse)
            {
                leftStageButton = btn;
            }
            else
            {
                rightStageButton = btn;
            }
        }
        else if (rightMode.type == InputCtrlType.ThreeButton)
        {
            GameMain.inst.rightBottomText.text = String.Empty;
            Vector3[] ps = _GetThreeButtonPos(innerDisorder);
            GameObject[] btn = {
                _CreateButton(3, rightMode,false,0,true,ps),
                _CreateButton(3, rightMode,false,1,true,ps),
                _CreateButton(3, rightMode,false,2,true,ps)
            };

            if (reverse)
            {
                leftStageButton = btn;
            }
            else
            {
                rightStageButton = btn;
            }
        }

        if (reverse)
        {
            if (leftStageButton != null)
            {
                foreach (GameObject button in leftStageButton)
                {
                    button.GetComponent<InputCtrlButton>().color = StageUtils.leftRightUIColor[0];
                }
            }
        }
        else
        {
            if (rightStageButton != null)
            {
                foreach (GameObject button in rightStageButton)
                {
                    button.GetComponent<InputCtrlButton>().color = StageUtils.leftRightUIColor[1];
                }
            }
        }
    }

    /// <summary>
    /// Returns anchored positions indexed by button number. With innerDisorder the two buttons
    /// trade places, so button 0 sits at x = 170 and button 1 at -170.
    /// </summary>
    private Vector3[] _GetTwoButtonPos(bool innerDisorder)
    {
        if (!innerDisorder)
            return new Vector3[] { TwoButton0Pos, TwoButton1Pos };
        else
            return new Vector3[] { TwoButton1Pos, TwoButton0Pos };
    }

    /// <summary>
    /// With innerDisorder one of three orders is drawn, and Random.Range(0, 3) excludes 3, so rand
    /// is 0, 1 or 2. None of the three is the unshuffled order. In the rand 1 and rand 2 orders
    /// every button leaves its usual place, while rand 0 keeps button 1 in the centre.
    /// </summary>
    private Vector3[] _GetThreeButtonPos(bool innerDisorder)
    {
        if (!innerDisorder)
            return new Vector3[] { ThreeButton0Pos, ThreeButton1Pos, ThreeButton2Pos };
        int rand = UnityEngine.Random.Range(0, 3);
        if (rand == 0)
            return new Vector3[] { ThreeButton2Pos, ThreeButton1Pos, ThreeButton0Pos };
        else if (rand == 1)
            return new Vector3[] { ThreeButton2Pos, ThreeButton0Pos, ThreeButton1Pos };
        else
            return new Vector3[] { ThreeButton1Pos, ThreeButton2Pos, ThreeButton0Pos };
    }

    /// <summary>
    /// Instantiates the button prefab, wires the callbacks and sprite of the mode's button idx, and
    /// sets the width for buttonCount. With setPos it also parents the button under the side's
    /// anchor and places it from buttonPosOrign, which must then be non-null because buttonPos is
    /// indexed. Without setPos the button stays unparented until ButtonPosition.Apply places it.
    /// </summary>
    private GameObject _CreateButton(int buttonCount, InputCtrlMode mode, bool leftOrRight, int idx, bool setPos = false, Vector3[] buttonPosOrign = null)
    {
        Vector3[] buttonPos = null;

        GameObject button = GameObject.Instantiate(GameMain.inst.buttonType);

        if (setPos)
        {
            button.transform.SetParent(leftOrRight ? GameMain.inst.leftButtonPos : GameMain.inst.rightButtonPos);

            if (buttonPosOrign != null)
            {
                buttonPos = new Vector3[buttonPosOrign.Length];
                if (leftOrRight)
                {
                    for (var i = 0; i < buttonPos.Length; ++i)
                    {
                        buttonPos[i] = buttonPosOrign[i];
                    }
                }
                else
                {
                    // For the right side each position has x negated and is stored at the mirrored
                    // index, buttonPos[n-1-i]. Unshuffled rows map onto themselves, so {-170, 170}
                    // stays {-170, 170}. A shuffled three-button row changes: x values {255, -255,
                    // 0} become {0, 255, -255}.
                    for (var i = 0; i < buttonPos.Length; ++i)
                    {
                        buttonPos[buttonPos.Length - 1 - i] = new Vector3(
                            -buttonPosOrign[i].x,
                            buttonPosOrign[i].y,
                            buttonPosOrign[i].z);
                    }
                }
            }

            button.transform.localScale = Vector3.one;
        }

        // idx picks which set of the mode's callbacks and which sprite index this button takes; an
        // idx outside 0 to 2 leaves the button unwired.
        if (idx == 0)
        {
            button.GetComponent<InputCtrlButton>().onPressd = mode.onButton0Press;
            button.GetComponent<InputCtrlButton>().onClick = mode.onButton0Down;
            button.GetComponent<InputCtrlButton>().onUp = mode.onButton0Up;
            button.GetComponent<InputCtrlButton>().soundType = mode.soundType;
            button.GetComponent<InputCtrlButton>().sprite = GameMain.inst.ButtonImage[mode.button0ImageIdx];
            if (setPos)
                button.GetComponent<RectTransform>().anchoredPosition = buttonPos[0];
        }
        else if (idx == 1)
        {
            button.GetComponent<InputCtrlButton>().onPressd = mode.onButton1Press;
            button.GetComponent<InputCtrlButton>().onClick = mode.onButton1Down;
            button.GetComponent<InputCtrlButton>().onUp = mode.onButton1Up;
            button.GetComponent<InputCtrlButton>().sprite = GameMain.inst.ButtonImage[mode.button1ImageIdx];
            if (setPos)
                button.GetComponent<RectTransform>().anchoredPosition = buttonPos[1];
        }
        else if (idx == 2)
        {
            button.GetComponent<InputCtrlButton>().onPressd = mode.onButton2Press;
            button.GetComponent<InputCtrlButton>().onClick = mode.onButton2Down;
            button.GetComponent<InputCtrlButton>().onUp = mode.onButton2Up;
            button.GetComponent<InputCtrlButton>().sprite = GameMain.inst.ButtonImage[mode.button2ImageIdx];
            if (setPos)
                button.GetComponent<RectTransform>().anchoredPosition = buttonPos[2];
        }

        // Width depends only on buttonCount: 220 for three buttons, 280 for two or any other
        // count.
        if (buttonCount == 3)
        {
            button.GetComponent<RectTransform>().sizeDelta = new Vector2(ThreeButtonSize, button.GetComponent<RectTransform>().sizeDelta.y);
        }
        else
        {
            button.GetComponent<RectTransform>().sizeDelta = new Vector2(TwoButtonSize, button.GetComponent<RectTransform>().sizeDelta.y);
        }


        return button;
    }

    /// <summary>
    /// mode1 and innerDisorder1 drive the left screen side, mode2 and innerDisorder2 the right.
    /// reverse changes tip colours, which button array ends up holding which stage's buttons and
    /// which camera's tap mask each mode sets.
    /// </summary>
    private void _ApplyInputCtrlMode_Normal(InputCtrlMode mode1, InputCtrlMode mode2, bool innerDisorder1, bool innerDisorder2, bool reverse)
    {
        // Flags are stored by screen side, so under reverse index 0 receives the right stage's
        // flag through innerDisorder1.
        innerDisorder[0] = innerDisorder1;
        innerDisorder[1] = innerDisorder2;

        if (mode1.type == InputCtrlType.TouchMoveLR)
        {
            // An existing tip is kept here. Only the colour is always overwritten, taken from the
            // stage being driven (index 1 under reverse).
            if (GameMain.inst.leftBottomText.text == string.Empty)
            {
                GameMain.inst.leftBottomText.text = innerDisorder1 ? Lang.Get("TouchToMoveRLReverse") : Lang.Get("TouchToMoveRL");
            }
            GameMain.inst.leftBottomText.color = StageUtils.leftRightUITipsColor[reverse ? 1 : 0];
            onTouchMoveRL[0] = mode1.onTouchMoveRL;
        }
        else if (mode1.type == InputCtrlType.TouchMove)
        {
            if (GameMain.inst.leftBottomText.text == string.Empty)
            {
                GameMain.inst.leftBottomText.text = innerDisorder1 ? Lang.Get("TouchToMoveReverse") : Lang.Get("TouchToMove");
            }
            GameMain.inst.leftBottomText.color = StageUtils.leftRightUITipsColor[reverse ? 1 : 0];
            onTouchMove[0] = mode1.onTouchMove;
        }
        else if (mode1.type == InputCtrlType.Tap)
        {
            if (GameMain.inst.leftBottomText.text == string.Empty)
            {
                GameMain.inst.leftBottomText.text = Lang.Get("Tap");
            }
            GameMain.inst.leftBottomText.color = StageUtils.leftRightUITipsColor[reverse ? 1 : 0];
            onTap[0] = mode1.onTap;
        }
        else if (mode1.type == InputCtrlType.TwoButton)
        {
            // Button modes show no tip. The buttons go into leftStageButton for now; when reverse
            // is set, the swap below moves them to the right stage's array.
            GameMain.inst.leftBottomText.text = string.Empty;
            Vector3[] pos = _GetTwoButtonPos(innerDisorder1);
            leftStageButton = new GameObject[]{
                _CreateButton(2, mode1,true,0,true, pos),
                _CreateButton(2, mode1,true,1,true, pos)
            };
        }
        else if (mode1.type == InputCtrlType.ThreeButton)
        {
            GameMain.inst.leftBottomText.text = string.Empty;
            Vector3[] pos = _GetThreeButtonPos(innerDisorder1);
            leftStageButton = new GameObject[]
            {
                _CreateButton(3, mode1,true,0,true,pos),
                _CreateButton(3, mode1,true,1,true,pos),
                _CreateButton(3, mode1,true,2,true,pos)
            };
        }

        if (mode2.type == InputCtrlType.TouchMoveLR)
        {
            if (GameMain.inst.rightBottomText.text == string.Empty)
            {
                GameMain.inst.rightBottomText.text = innerDisorder2 ? Lang.Get("TouchToMoveRLReverse") : Lang.Get("TouchToMoveRL");
            }
            GameMain.inst.rightBottomText.color = StageUtils.leftRightUITipsColor[reverse ? 0 : 1];
            onTouchMoveRL[1] = mode2.onTouchMoveRL;
        }
        else if (mode2.type == InputCtrlType.TouchMove)
        {
            if (GameMain.inst.rightBottomText.text == string.Empty)
            {
                GameMain.inst.rightBottomText.text = innerDisorder2 ? Lang.Get("TouchToMoveReverse") : Lang.Get("TouchToMove");
            }
            GameMain.inst.rightBottomText.color = StageUtils.leftRightUITipsColor[reverse ? 0 : 1];
            onTouchMove[1] = mode2.onTouchMove;
        }
        else if (mode2.type == InputCtrlType.Tap)
        {
            if (GameMain.inst.rightBottomText.text == string.Empty)
            {
                GameMain.inst.rightBottomText.text = Lang.Get("Tap");
            }
            GameMain.inst.rightBottomText.color = StageUtils.leftRightUITipsColor[reverse ? 0 : 1];
            onTap[1] = mode2.onTap;
        }
        else if (mode2.type == InputCtrlType.TwoButton)
        {
            GameMain.inst.rightBottomText.text = string.Empty;
            Vector3[] pos = _GetTwoButtonPos(innerDisorder2);
            rightStageButton = new GameObject[]
            {
                _CreateButton(2, mode2,false,0,true,pos),
                _CreateButton(2, mode2,false,1,true,pos)
            };
        }
        else if (mode2.type == InputCtrlType.ThreeButton)
        {
            GameMain.inst.rightBottomText.text = string.Empty;
            Vector3[] pos = _GetThreeButtonPos(innerDisorder2);
            rightStageButton = new GameObject[]{
                _CreateButton(3, mode2,false,0,true,pos),
                _CreateButton(3, mode2,false,1,true,pos),
                _CreateButton(3, mode2,false,2,true,pos)
            };
        }

        // Each camera's mask follows the stage that camera shows: with reverse, the other mode.
        _SetLeftEventMask(reverse ? mode2.type : mode1.type);
        _SetRightEventMask(reverse ? mode1.type : mode2.type);

        // Buttons were built by screen side, and swapping makes both arrays index by stage again.
        // Under reverse, leftStageButton then holds the buttons on the right screen side, which
        // belong to the left stage.
        if (reverse)
        {
            GameObject[] temp = this.leftStageButton;
            this.leftStageButton = this.rightStageButton;
            this.rightStageButton = temp;
        }

        // Colour follows the stage, not the side: index 0 for every left-stage button and 1 for
        // every right-stage button.
        if (leftStageButton != null)
        {
            foreach (GameObject button in leftStageButton)
            {
                button.GetComponent<InputCtrlButton>().color =StageUtils.leftRightUIColor[0];
            }
        }

        if (rightStageButton != null)
        {
            foreach (GameObject button in rightStageButton)
            {
                button.GetComponent<InputCtrlButton>().color = StageUtils.leftRightUIColor[1];
            }
        }
    }

    /// <summary>
    /// Places each button named in orderStr into the slot at the same position of btnPos. Each
    /// token is three characters wide including the space, so token i starts at i * 3. Only
    /// btnPos.Count tokens are read, and any further tokens are ignored.
    /// </summary>
    private void _ApplyButtonsPosition(string orderStr, List<ButtonPosition> btnPos)
    {
        // The slot counts per screen side decide in Apply whether a side uses the two- or
        // three-button row, independent of how many buttons each stage owns.
        int leftCount = 0;
        int rightCount = 0;

        for (int i = 0; i < btnPos.Count; ++i)
        {
            if (btnPos[i].leftOrRight)
                ++leftCount;
            else
                ++rightCount;
        }

        for (int i = 0; i < btnPos.Count; ++i)
        {
            GameObject[] stage = orderStr[i * 3] == 'L' ? leftStageButton : rightStageButton;
            // Subtracting '1' from the digit character gives the 0-based button index, so '2'
            // becomes 1.
            int idx = orderStr[i * 3 + 1] - '1';
            // Example with order L1 R1 L2 R2 and slots left 0, left 1, right 0, right 1.
            // Left-stage button 0 goes to x = -170 on the left and right-stage button 0 to x = 170
            // on the left. Left-stage button 1 goes to x = -170 on the right and right-stage
            // button 1 to x = 170 on the right.
            btnPos[i].Apply(stage[idx], leftCount, rightCount);
        }

    }

    public void _ApplyInputCtrlMode_Disorder(InputCtrlMode leftMode, InputCtrlMode rightMode, bool innerDisorderLeft, bool innerDisorderRight)
    {
        // The check rejects the touch types and NoManaged rather than listing button types; the
        // empty body lets control continue to the button setup.
        if (leftMode.type != InputCtrlType.NoManaged &&
            leftMode.type != InputCtrlType.TouchMoveLR &&
            leftMode.type != InputCtrlType.TouchMove &&
            leftMode.type != InputCtrlType.Tap &&
            rightMode.type != InputCtrlType.NoManaged &&
            rightMode.type != InputCtrlType.TouchMoveLR &&
            rightMode.type != InputCtrlType.TouchMove &&
            rightMode.type != InputCtrlType.Tap)
        {

        }
        else
        {
            // Any touch or NoManaged stage makes Disorder behave as Reverse, with modes and flags
            // swapped exactly as ApplyInputCtrlMode does for that layout.
            _ApplyInputCtrlMode_Normal(rightMode, leftMode, innerDisorderRight, innerDisorderLeft, true);
            return;
        }


        // Each camera gets its own stage's mask with no swap, since no side mapping is reversed
        // here.
        _SetLeftEventMask(leftMode.type);
        _SetRightEventMask(rightMode.type);


        // Total button count of both stages, 4, 5 or 6 when each has a two- or three-button mode.
        // The buttons are created unplaced and unparented, and _ApplyButtonsPosition places them.
        int leftrightCount = 0;
        if (leftMode.type == InputCtrlType.TwoButton)
        {
            leftrightCount += 2;
            leftStageButton = new GameObject[]
            {
                _CreateButton(2, leftMode, true, 0,false,null),
                _CreateButton(2, leftMode, true, 1,false,null)
            };
        }
        else if (leftMode.type == InputCtrlType.ThreeButton)
        {
            leftrightCount += 3;
            leftStageButton = new GameObject[]
            {
                _CreateButton(3, leftMode,true,0,false,null),
                _CreateButton(3, leftMode,true,1,false,null),
                _CreateButton(3, leftMode,true,2,false,null)
            };
        }

        if (rightMode.type == InputCtrlType.TwoButton)
        {
            leftrightCount += 2;
            rightStageButton = new GameObject[]
            {
                _CreateButton(2, rightMode, false, 0,false,null),
                _CreateButton(2, rightMode, false, 1,false,null)
            };
        }
        else if(rightMode.type == InputCtrlType.ThreeButton)
        {
            leftrightCount += 3;
            rightStageButton = new GameObject[]
            {
                _CreateButton(3, rightMode, false, 0,false,null),
                _CreateButton(3, rightMode, false, 1,false,null),
                _CreateButton(3, rightMode, false, 2,false,null)
            };
        }

        List<ButtonPosition> btnPos = new List<ButtonPosition>();

        // The slot list gives each screen side a row of slots: two each for 4 buttons and three
        // each for 6.
        if (leftrightCount == 4)
        {
            //L L R R
            btnPos.Add(new ButtonPosition(true, 0));
            btnPos.Add(new ButtonPosition(true, 1));
            btnPos.Add(new ButtonPosition(false, 0));
            btnPos.Add(new ButtonPosition(false, 1));
        }
        else if (leftrightCount == 6)
        {
            //L L L R R R
            btnPos.Add(new ButtonPosition(true, 0));
            btnPos.Add(new ButtonPosition(true, 1));
            btnPos.Add(new ButtonPosition(true, 2));
            btnPos.Add(new ButtonPosition(false, 0));
            btnPos.Add(new ButtonPosition(false, 1));
            btnPos.Add(new ButtonPosition(false, 2));
        }
        else if (leftrightCount == 5)
        {
            //L L R R R  or   L L L R R
            if (UnityEngine.Random.Range(0,2) == 1)
            {
                // With 5 buttons, Random.Range(0, 2) yields 0 or 1, and a 1 gives the right side
                // the three-slot row. The choice is independent of which stage has three buttons.
                btnPos.Add(new ButtonPosition(true, 0));
                btnPos.Add(new ButtonPosition(true, 1));
                btnPos.Add(new ButtonPosition(false, 0));
                btnPos.Add(new ButtonPosition(false, 1));
                btnPos.Add(new ButtonPosition(false, 2));
            }
            else
            {
                btnPos.Add(new ButtonPosition(true, 0));
                btnPos.Add(new ButtonPosition(true, 1));
                btnPos.Add(new ButtonPosition(true, 2));
                btnPos.Add(new ButtonPosition(false, 0));
                btnPos.Add(new ButtonPosition(false, 1));
            }
        }

        string order_str = string.Empty;
        // The table follows the innerDisorder flags: both set picks d2_d2 or d3_d3, only the left
        // picks d2_o2 or d3_o3, only the right picks o2_d2 or o3_d3, and neither picks o2_o2 or
        // o3_o3. Any entry of the table can be drawn.
        if (leftMode.type == InputCtrlType.TwoButton && rightMode.type == InputCtrlType.TwoButton)
        {
            if (innerDisorderLeft && innerDisorderRight)
                order_str = d2_d2[UnityEngine.Random.Range(0, d2_d2.Length)];
            else if (innerDisorderLeft)
                order_str = d2_o2[UnityEngine.Random.Range(0, d2_o2.Length)];
            else if (innerDisorderRight)
                order_str = o2_d2[UnityEngine.Random.Range(0, o2_d2.Length)];
            else
                order_str = o2_o2[UnityEngine.Random.Range(0, o2_o2.Length)];
        }
        else
        {
            if (innerDisorderLeft && innerDisorderRight)
                order_str = d3_d3[UnityEngine.Random.Range(0, d3_d3.Length)];
            else if (innerDisorderLeft)
                order_str = d3_o3[UnityEngine.Random.Range(0, d3_o3.Length)];
            else if (innerDisorderRight)
                order_str = o3_d3[UnityEngine.Random.Range(0, o3_d3.Length)];
            else
                order_str = o3_o3[UnityEngine.Random.Range(0, o3_o3.Length)];

            // Removing "L3 " drops the left stage's third token. For a two-button left stage and a
            // three-button right stage, L1 R1 L2 L3 R2 R3 becomes L1 R1 L2 R2 R3. With slots L L R
            // R R, the right row then holds the left stage's second button and the right stage's
            // second and third. A final token has no trailing space and stays, but it lies past
            // the five tokens that are read.
            if (leftMode.type == InputCtrlType.TwoButton)
                order_str = order_str.Replace("L3 ", string.Empty);
            if (rightMode.type == InputCtrlType.TwoButton)
                order_str = order_str.Replace("R3 ", string.Empty);
        }

        _ApplyButtonsPosition(order_str, btnPos);

        // Colours are set by stage after placement, so each button shows the colour of the stage
        // it drives even when it sits on the other side.
        if (leftStageButton != null)
        {
            foreach (GameObject button in leftStageButton)
            {
                button.GetComponent<InputCtrlButton>().color = StageUtils.leftRightUIColor[0];
            }

        }

        if (rightStageButton != null)
        {
            foreach (GameObject button in rightStageButton)
            {
                button.GetComponent<InputCtrlButton>().color = StageUtils.leftRightUIColor[1];
            }
        }


    }

    /// <summary>
    /// Handles the left side, then the right; each side tracks at most one finger.
    /// </summary>
    public void OnUpdate()
    {
        _TouchCtrl(0);
        _TouchCtrl(1);
    }


    /// <summary>
    /// l is the side index: 0 uses the left camera, stage area and delegate slots, and 1 uses the
    /// right.
    /// </summary>
    private void _TouchCtrl(int l)
    {
        // Every touch that begins inside this side's stage while no UI object is under the pointer
        // fires onTap with its world position. Several such touches in one frame fire it several
        // times.
        for (int i = 0; i < Input.touchCount; i++)
        {
            if (!EventSystem.current.IsPointerOverGameObject())
            {
                if (Input.GetTouch(i).phase == TouchPhase.Began)
                {
                    if (StageUtils.IsInStage(l == 0, Input.GetTouch(i).position))
                    {
                        Vector3 v = stageCamera[l].ScreenToWorldPoint(Input.GetTouch(i).position);
                        if (onTap[l] != null) onTap[l](v.x, v.y);
                    }
                }
            }
        }

        // Only a touch that begins inside the stage can start a drag, so a finger already down
        // that slides in is never picked up. If several qualify in one frame, the last one in
        // touch order is kept, because the loop does not stop at the first.
        if (!beginMove[l])
        {
            for (int i = 0; i < Input.touchCount; i++)
            {

                if (!EventSystem.current.IsPointerOverGameObject())
                {
                    if (Input.GetTouch(i).phase == TouchPhase.Began)
                    {
                        if (StageUtils.IsInStage(l == 0, Input.GetTouch(i).position))
                        {

                            // The start position is recorded without a move callback, so the first
                            // delta arrives on a later Moved phase.
                            lastPosition[l] = stageCamera[l].ScreenToWorldPoint(Input.GetTouch(i).position);
                            fingerId[l] = Input.GetTouch(i).fingerId;
                            beginMove[l] = true;
                        }
                    }
                }
            }
        }
        else
        {
            // Tracking stops when the tracked finger ends or is cancelled, or when it no longer
            // appears among the touches.
            bool exists = false;
            for (int i = 0; i < Input.touchCount; i++)
            {
                if (Input.GetTouch(i).fingerId == fingerId[l])
                {
                    exists = true;
                    if (Input.GetTouch(i).phase == TouchPhase.Canceled || Input.GetTouch(i).phase == TouchPhase.Ended)
                    {
                        fingerId[l] = -1;
                        beginMove[l] = false;
                    }
                    else if (Input.GetTouch(i).phase == TouchPhase.Moved)
                    {
                        // The delta is the world-space step since the last handled position.
                        // Example: moving from (1, 2) to (1.5, 1) gives nx = 0.5 and ny = -1, or
                        // -0.5 and 1 with innerDisorder. Both delegates may receive the same step,
                        // and onTouchMoveRL gets only nx.
                        Vector3 v = stageCamera[l].ScreenToWorldPoint(Input.GetTouch(i).position);
                        float nx = v.x - lastPosition[l].x;
                        float ny = v.y - lastPosition[l].y;
                        if (innerDisorder[l])
                        {
                            nx *= -1.0f;
                            ny *= -1.0f;
                        }
                        if (onTouchMove[l] != null) onTouchMove[l](nx, ny);
                        if (onTouchMoveRL[l] != null) onTouchMoveRL[l](nx);
                        // Updated only on Moved phases, so Stationary frames leave the base point
                        // in place and the next delta still spans the full step.
                        lastPosition[l] = v;
                    }
                }
            }
            if (!exists)
            {
                fingerId[l] = -1;
                beginMove[l] = false;
            }
        }
    }

    /// <summary>
    /// Mouse counterpart of _TouchCtrl for one side. A press inside the stage with no UI object
    /// under the pointer fires onTap and starts a drag at once. While the button stays held, each
    /// frame reports the world step, negated with innerDisorder, and a release anywhere ends the
    /// drag. fingerId is not used here.
    /// </summary>
    private void _MouseCtrl(int l)
    {
        if (Input.GetMouseButtonDown(0) && StageUtils.IsInStage(l == 0, Input.mousePosition))
        {
            if (!EventSystem.current.IsPointerOverGameObject())
            {
                // lastPosition is set at the press point, so the first held frame measures from
                // there.
                lastPosition[l] = stageCamera[l].ScreenToWorldPoint(Input.mousePosition);
                beginMove[l] = true;
                Vector3 v = stageCamera[l].ScreenToWorldPoint(Input.mousePosition);
                if (onTap[l] != null) onTap[l](v.x, v.y);
            }
        }
        else if (Input.GetMouseButton(0) && beginMove[l])
        {
            // Unlike the touch path, a delta is sent on every held frame, including zero steps
            // when the mouse does not move.
            Vector3 v = stageCamera[l].ScreenToWorldPoint(Input.mousePosition);
            float nx = v.x - lastPosition[l].x;
            float ny = v.y - lastPosition[l].y;
            if (innerDisorder[l])
            {
                nx *= -1.0f;
                ny *= -1.0f;
            }
            if (onTouchMove[l] != null) onTouchMove[l](nx, ny);
            if (onTouchMoveRL[l] != null) onTouchMoveRL[l](nx);
            lastPosition[l] = v;
        }
        else if (Input.GetMouseButtonUp(0))
        {
            beginMove[l] = false;

        }
    }
}
