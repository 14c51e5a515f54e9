/// <summary>
/// Holds one input-control setup: a control type defaulting to NoManaged, touch and tap callbacks,
/// image indices plus down, press and up callbacks for three buttons, and a sound type.
/// </summary>
public class InputCtrlMode {
	public InputCtrlType type = InputCtrlType.NoManaged;
	public TouchMoveDelegate onTouchMove;
	public TapDelegate onTap;
	public TouchMoveRLDelegate onTouchMoveRL;

	public int button0ImageIdx, button1ImageIdx, button2ImageIdx;
	public ButtonEventDelegate onButton0Down;
	public ButtonEventDelegate onButton1Down;
	public ButtonEventDelegate onButton2Down;
	public ButtonEventDelegate onButton0Press;
	public ButtonEventDelegate onButton1Press;
	public ButtonEventDelegate onButton2Press;
	public ButtonEventDelegate onButton0Up;
	public ButtonEventDelegate onButton1Up;
	public ButtonEventDelegate onButton2Up;

	public int soundType;
}
