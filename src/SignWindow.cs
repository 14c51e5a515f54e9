/*
 * Runs the daily sign-in window. Sign-ins are kept in the "DailySign" XML document as child
 * elements of the root, each named "D" followed by the yyyy-MM-dd date. The prefix is needed
 * because XML element names cannot start with a digit. Awake loads the document, marks whether
 * today is already signed, and on the first Awake of a new day in this process prunes old entries
 * and saves. Signing grants one respawn and one slow-down, appends today's element and saves right
 * away, so a second sign-in the same day is refused after a restart too. OnEnable slides the
 * window in from below and shows the signed state.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Xml;
using System;

public class SignWindow : MonoBehaviour
{
    public BuyNoAdText uiBuyNoAdText;
    public GameObject imageSigned;
    Vector3 startPos;
    /// <summary>
    /// Static, so it is shared by all instances for the life of the process. Pruning runs only when
    /// the date string differs from the last one seen.
    /// </summary>
    static string today = string.Empty;
    XmlDocument doc;
    bool isSigned = false;

    void Load()
    {
        doc = AlralioUtils.LoadXML("DailySign", "Root");
    }

    void Save()
    {
        AlralioUtils.SaveXML(doc, "DailySign");
    }

    void Awake()
    {
        Load();

        // Builds the same "D"-prefixed name used for the element, so SelectSingleNode can look
        // today up by name.
        string now = "D" + System.DateTime.Now.ToString("yyyy-MM-dd");
        if (today != now)
        {
            //记录今天的日期
            today = now;
            if (doc.FirstChild.SelectSingleNode(today) != null)
            {
                //已签到过
                isSigned = true;
            }

            //删除所有1个月前的记录
            var items = new List<XmlElement>();
            // Entries more than 31 whole days from now, in either direction, are collected. For
            // example, an entry 40 days old gives Days = -40, whose absolute value 40 exceeds 31,
            // so it is removed. Each name has its "D" stripped before parsing, so every child of
            // the root must follow that naming.
            foreach (var node in doc.FirstChild)
            {
                var item = (XmlElement)node;
                if (Mathf.Abs(DateTime.Parse(item.Name.Substring(1)).Subtract(System.DateTime.Now).Days) > 31)
                {
                    items.Add(item);
                }
            }
            // Removal happens in a second loop because removing children while enumerating them
            // would change the collection being walked.
            foreach (var item in items)
            {
                doc.FirstChild.RemoveChild(item);
            }
            Save();
        }
        else if (doc.FirstChild.SelectSingleNode(today) != null)
        {
            //已签到过
            isSigned = true;
        }
    }

    public void OnClickClose()
    {
        gameObject.SetActive(false);
        uiBuyNoAdText.gameObject.SetActive(true);
    }

    void OnEnable()
    {
        var doTween = true;
        // doTween is always true, so the window always uses easeInOutBack.
        var easeType = doTween ? iTween.EaseType.easeInOutBack : iTween.EaseType.spring;

        // The resting position is captured before the anchored position is moved 1000 units down.
        // The tween then carries the window back up to it over 0.5 seconds. Any running tween is
        // stopped first so two moves do not compete.
        startPos = transform.localPosition;
        GetComponent<RectTransform>().anchoredPosition -= new Vector2(0f, 1000f);
        iTween.Stop(gameObject);
        iTween.MoveTo(gameObject, iTween.Hash("position", startPos, "time", 0.5f, "isLocal", true, "easetype", easeType, "delay", 0.0f));

        imageSigned.SetActive(isSigned);
        if (isSigned)
        {
            // Requires an active object named LangText_DailySign with a Text component. Find
            // returns null when no such object exists.
            var langText = GameObject.Find("LangText_DailySign").GetComponent<Text>();
            langText.text = Lang.Get("UI_DailySignDone");
            langText.color = Color.green;
        }
    }

    /// <summary>
    /// Resets the position in case the window is hidden mid-tween. This way the next OnEnable
    /// captures the true resting position rather than a point partway up.
    /// </summary>
    void OnDisable()
    {
        transform.localPosition = startPos;
    }

    /// <summary>
    /// Starts the gift pack purchase and switches from this window to the shop menu, where the
    /// pack's grant is applied on consume success.
    /// </summary>
    public void OnClickGiftPack()
    {
        SoundCtrl.instance.PlayButtonClick();

        AlralioAppTool.IAPPurchase("com.ixsarel.brainsplit.giftpack");
        gameObject.SetActive(false);
        MenuMain.inst.shopMenu.SetActive(true);
    }

    /// <summary>
    /// The isSigned guard limits the grant to once per day. Each sign-in adds 1 to Respawn and 1 to
    /// SlowDown, and SlowDown is read with a default of 0.
    /// </summary>
    public void OnClickDailySign()
    {
        if (isSigned)
        {
            return;
        }

        int slowDown = PlayerPrefs.GetInt("Respawn", 0);
        slowDown++;
        PlayerPrefs.SetInt("Respawn", slowDown);

        slowDown = PlayerPrefs.GetInt("SlowDown", 0);
        slowDown++;
        PlayerPrefs.SetInt("SlowDown", slowDown);

        isSigned = true;

        //记录已签到
        var daily = doc.CreateElement(today);
        // The element is named with the date string set in Awake. It is saved straight away so the
        // next Awake finds it and marks the day as signed.
        doc.FirstChild.AppendChild(daily);
        Save();

        isSigned = true;
        imageSigned.SetActive(isSigned);
        if (isSigned)
        {
            var langText = GameObject.Find("LangText_DailySign").GetComponent<Text>();
            langText.text = Lang.Get("UI_DailySignDone");
            langText.color = Color.green;
        }
    }
}
