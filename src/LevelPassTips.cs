/*
 * Slides a tips panel down from 400 units above its resting anchored position, pulses its scale,
 * then after a pause slides it back up and deactivates this object. Show picks the child matching
 * a star count with the panel Image on, while ShowSpeedUp picks child 3 with it off. All tweens
 * ignore time scale.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class LevelPassTips : MonoBehaviour
{
    public Transform tips;

    /// <summary>
    /// Resting position, captured in Awake before any tween moves it; each show snaps back to it.
    /// </summary>
    private Vector2 startPos;

    /// <summary>
    /// 400 units above startPos; the iTween target in _Call.
    /// </summary>
    private Vector2 hidePos;

    private Vector2 leave;

    private void Awake()
    {
        startPos = tips.GetComponent<RectTransform>().anchoredPosition;
        hidePos = startPos + new Vector2(0f, 400f);
        for (int i = 0; i < tips.childCount; i++)
        {
            tips.GetChild(i).gameObject.SetActive(false);
        }
    }

    private void Start()
    {
    }

    public void ShowSpeedUp()
    {
        tips.GetComponent<Image>().enabled = false;
        base.gameObject.SetActive(true);
        // Kills earlier tweens targeted at this object, including the endless pulse and a pending
        // exit, so a repeated call restarts instead of stacking.
        DOTween.Kill(base.gameObject);
        for (int i = 0; i < tips.childCount; i++)
        {
            tips.GetChild(i).gameObject.SetActive(i==3);
        }
        tips.GetComponent<RectTransform>().anchoredPosition = startPos;
        // From with SetRelative starts the panel 400 units higher and slides it down to startPos
        // over 0.5 s.
        tips.GetComponent<RectTransform>().DOAnchorPosY(400f, 0.5f).From().SetRelative().SetTarget(gameObject).SetUpdate(true);
        tips.GetComponent<RectTransform>().DOScale(new Vector3(1.02f, 1.02f, 1f), 0.25f)
        .SetLoops(-1, LoopType.Yoyo).SetTarget(gameObject).SetUpdate(true);
        // After 3 s, moves 400 units up and deactivates this object.
        tips.GetComponent<RectTransform>().DOAnchorPosY(400f, 0.5f).SetDelay(3f)
        .SetRelative().SetTarget(base.gameObject)
        .OnComplete(delegate
        {
            base.gameObject.SetActive(false);
        }).SetUpdate(true);
    }

    public void Show(int starCount)
    {
        tips.GetComponent<Image>().enabled = true;
        base.gameObject.SetActive(true);
        DOTween.Kill(base.gameObject);
        for (int i = 0; i < tips.childCount; i++)
        {
            // Child i shows when i+1 equals starCount, so 1 shows child 0; 0 or a count past
            // childCount shows none.
            tips.GetChild(i).gameObject.SetActive(i+1==starCount);
        }
        tips.GetComponent<RectTransform>().anchoredPosition = startPos;
        tips.GetComponent<RectTransform>().DOAnchorPosY(400f, 0.5f).From().SetRelative().SetTarget(gameObject).SetUpdate(true);
        tips.GetComponent<RectTransform>().DOScale(new Vector3(1.02f, 1.02f, 1f), 0.25f)
        .SetLoops(-1, LoopType.Yoyo).SetTarget(gameObject).SetUpdate(true);
        tips.GetComponent<RectTransform>().DOAnchorPosY(400f, 0.5f).SetDelay(2.5f)
        .SetRelative().SetTarget(base.gameObject)
        .OnComplete(delegate
        {
            base.gameObject.SetActive(false);
        }).SetUpdate(true);
    }

    private void _Call()
    {
        iTween.Stop(base.gameObject);
        // Spring-eased local move over 0.5 s; iTween calls _OnComplete by name when done.
        iTween.MoveTo(base.gameObject, new Hashtable
        {
            {
                "position",
                hidePos
            },
            {
                "time",
                0.5f
            },
            {
                "isLocal",
                true
            },
            {
                "ignoretimescale",
                true
            },
            {
                "easetype",
                iTween.EaseType.spring
            },
            {
                "oncomplete",
                nameof(_OnComplete)
            }
        });
    }

    void _OnComplete()
    {
        base.gameObject.SetActive(false);
    }

    private void OnDisable()
    {
        iTween.Stop(base.gameObject);
    }
}
