/*
 * A tile that flips into view, counts down, and reports a loss unless tapped before time runs out.
 * Appear starts a 180-to-0 y rotation and the countdown; OnPointerDown during the countdown starts
 * the flip back and stops the particles. Expiry hides the tile, spawns a times-up effect and calls
 * stage.SetLose. Flips run even when the stage has not started, but the countdown only advances
 * while it has, and Reset returns the tile to its hidden state.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class HitGrid : MonoBehaviour, IPointerDownHandler 
{
    public ISetLose stage;

    /// <summary>
    /// appear means the countdown is live; inAppear and inDisppear mean a flip is in progress.
    /// </summary>
    bool appear;
    bool inAppear;
    bool inDisppear;
    float upDuration = 10;
    float timer;
    /// <summary>
    /// 0 uses a fixed 8 s, color1 and timesUpEffect; any other value uses the given time, color2
    /// and timesUpYellowEffect.
    /// </summary>
    int mode;

    public GameObject timesUpEffect;
    public GameObject timesUpYellowEffect;
    GameObject effectGO;

    public ParticleSystem ps;
    public Color color1;
    public Color color2;

    void Awake()
    {
        ps.Stop();
        ps.gameObject.SetActive(false);
    }

    void Start()
    {
        transform.eulerAngles = new Vector3(0, 180, 0);
    }

    void Update()
    {
        if (inAppear)
        {
            var curEu = transform.eulerAngles.y;

            // At 720 degrees/s a half turn takes 0.25 s.
            curEu = Mathf.MoveTowards(curEu, 0, Time.deltaTime * 720);

            transform.eulerAngles = new Vector3(0, curEu, 0);

            if (curEu <= 0.001f)
            {
                inAppear = false;
            }
        }
        else if (inDisppear)
        {
            var curEu = transform.eulerAngles.y;

            curEu = Mathf.MoveTowards(curEu, 180, Time.deltaTime * 720);

            transform.eulerAngles = new Vector3(0, curEu, 0);

            if (curEu > 179.99f)
            {
                inDisppear = false;
            }
        }
        else if (!(stage == null || !((IStage)stage).IsStart()))
        {
            // Because the flip branches come first, the 0.25 s flip-in is not deducted from the
            // countdown.
            if (appear)
            {
                timer -= Time.deltaTime;

                if (mode == 0)
                {
                    // The colour fades from the base style colour toward the warning colour as
                    // time runs out. The divisor is 0.25 s short of the full duration, so the
                    // ratio starts slightly above 1.
                    GetComponent<Quad>().material.color = Color.Lerp(color1, StageUtils.styleColors[StageUtils.StyleNormal], timer / (upDuration - 0.25f));
                }
                else
                {
                    GetComponent<Quad>().material.color = Color.Lerp(color2, StageUtils.styleColors[StageUtils.StyleNormal], timer / (upDuration - 0.25f));
                }


                if (timer < 0)
                {
                    appear = false;

                    if (effectGO != null)
                    {
                        // DestroyImmediate removes any earlier effect within this frame before the
                        // new one is made.
                        Object.DestroyImmediate(effectGO);
                    }

                    effectGO = Object.Instantiate(mode == 0 ? timesUpEffect : timesUpYellowEffect);
                    effectGO.transform.parent = transform;
                    effectGO.transform.localPosition = new Vector3(0, 0, -0.1f);
                    effectGO.layer = base.gameObject.layer;
                    GetComponent<Renderer>().enabled = false;

                    SoundCtrl.instance.PlaySquish();
                    ps.Stop();
                    ps.gameObject.SetActive(false);
                    stage.SetLose();
                }
            }
        }
    }

    public bool IsAppear()
    {
        // Stays true until the flip back finishes, so callers treat the tile as busy during it.
        return appear || inDisppear;
    }

    public void Reset()
    {
        transform.eulerAngles = new Vector3(0, 180, 0);
        appear = false;
        inDisppear = false;
        inAppear = false;

        if(effectGO != null)
        {
            Object.DestroyImmediate(effectGO);
        }

        timer = upDuration + 0.25f;
        GetComponent<Renderer>().enabled = true;
        ps.gameObject.SetActive(true);
        ps.Stop();
    }

    public void Appear(int appearMode, float time)
    {
        // A call during the countdown is ignored; one during the flip back cancels that flip and
        // restarts the tile.
        if (appear)
            return;

        ps.gameObject.SetActive(true);
        ps.Play();

        GetComponent<Quad>().material.color = Color.white;
        inDisppear = false;

        appear = true;
        inAppear = true;
        mode = appearMode;

        if (mode == 0)
        {
            upDuration = 8;
        }
        else
        {
            upDuration = time;
        }

        timer = upDuration;
    }

    public void OnPointerDown(PointerEventData data)
    {
        // Taps only count during the countdown; taps while flipping away do nothing.
        if (appear)
        {
            appear = false;
            inDisppear = true;
            ps.Stop();
            ps.gameObject.SetActive(false);
            SoundCtrl.instance.PlayTap();
        }
    }
}
