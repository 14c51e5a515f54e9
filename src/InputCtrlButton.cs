/*
 * A UI button that reports presses three ways: callbacks on pointer down and up, a callback every
 * frame while held, and a one-shot click flag read through GetClickEvent. Pointer down darkens the
 * image and plays a sound picked by soundType; pointer up restores the colour last set through
 * color.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class InputCtrlButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {

    public ButtonEventDelegate onClick;
    public ButtonEventDelegate onUp;
    public ButtonEventDelegate onPressd;

    public int soundType;

    

    bool click = false;

    public Color color
    {
        set
        {
            _color = value;
            image.color = value;
            panel.color = value;
        }
    }

    public Sprite sprite
    {
        set
        {
            image.sprite = value;
        }
    }

    [SerializeField] Image image;
    [SerializeField] Image panel;

    public bool pressed { get; private set; }

    void Awake()
    {
    }


    Color _color;


    /// <summary>
    /// Returns true once per press, because reading the flag clears it; a second call before the
    /// next pointer down returns false.
    /// </summary>
    public bool GetClickEvent()
    {
        if (click)
        {
            click = false;
            return true;
        }
        else
        {
            return false;
        }
    }

    void Start()
    {
        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 0);

    }

    public void ClearClickEvent()
    {
        click = false;
    }

    private void Update()
    {
        // Runs every frame between pointer down and pointer up, not once per press.
        if (pressed && onPressd != null)
        {
            onPressd();
        }
    }

    public void OnPointerDown(PointerEventData data)
    {
        if (onClick != null)
        {
            onClick();
        }

        click = true;
        pressed = true;

        var color = image.color;
        // Halving each channel darkens the tint, and alpha is reset to 1 to keep it opaque, e.g.
        // (1, 0.8, 0.6, 1) becomes (0.5, 0.4, 0.3, 1).
        var tap = color * 0.5f;
        tap.a = 1;
        image.color = tap;

        if (soundType == 0)
            SoundCtrl.instance.PlayButtonClick();
        else if (soundType == 1)
            SoundCtrl.instance.PlayTap();
    }

    public void OnPointerUp(PointerEventData data)
    {
        if (onUp != null)
        {
            onUp();
        }

        pressed = false;

        image.color = _color;
    }
}
