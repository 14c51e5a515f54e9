/*
 * Builds a key-to-text translation table from an XML text asset chosen by the device's system
 * language, and serves lookups by key. Init fills the table once. Each child element of the root
 * Lang element becomes one entry, keyed by its element name, and its text first goes through
 * TextTrans to turn bracket markup into Unity rich-text tags. Init also sets fontType from the
 * system language.
 */
using UnityEngine;
using System;
using System.Text.RegularExpressions;
using System.Xml;
using System.IO;
using System.Collections.Generic;

/// <summary>
/// 文字语言系统
/// </summary>
public class Lang
{
    /// <summary>
    /// Null until Init runs. Until then Has throws, and Get and GetSafe go to their catch paths.
    /// </summary>
    private static Dictionary<string, string> m_Dict = null;

    /// <summary>
    /// 0为默认字体，1为中文字体，2为英文字体
    /// </summary>
    public static int fontType = 0;

    /// <summary>
    /// 字符转义
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    public static string TextTrans(string str)
    {

        // Example: "[c=red]Hi[/c][n]" becomes "<color=red>Hi</color>\n". Only the exact forms [n]
        // and [N] become newlines.
        string temp = str;
        temp = temp.Replace("[n]", "\n");
        temp = temp.Replace("[N]", "\n");
        temp = temp.Replace("[/c]", "</color>");
        temp = temp.Replace("[/s]", "</size>");
        // The lazy ".+?" stops at the first ']', so "[c=red]a[s=20]b" gives
        // "<color=red>a<size=20>b" instead of one long match.
        temp = Regex.Replace(temp, @"\[c=(.+?)\]", "<color=$1>");
        temp = Regex.Replace(temp, @"\[s=(.+?)\]", "<size=$1>");

        return temp;
    }

    /// <summary>
    /// 原文是否存在该字符
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public static bool Has(string key)
    {
        if (m_Dict.ContainsKey(key))
            return true;

        return false;
    }

    /// <summary>
    /// 获取翻译的字符
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public static string Get(string key)
    {
        try
        {
            // A missing key or a null table both land in the catch, which returns the key between
            // percent signs, e.g. "Title" gives "%Title%".
            return m_Dict[key];
        }
        catch
        {
            Debug.LogWarning(string.Format("<{0}> lang dict no found", key));
            return string.Format("%{0}%", key);
        }
    }

    public static string GetSafe(string key)
    {
        try
        {
            return m_Dict[key];
        }
        catch
        {
            Debug.LogWarning(string.Format("<{0}> lang dict no found", key));
            // Same lookup as Get, but a miss returns an empty string instead of a visible
            // placeholder.
            return string.Empty;
        }
    }

    /// <summary>
    /// 初始化翻译字典
    /// </summary>
    public static void Init()
    {
        if (m_Dict != null)
            return;

        m_Dict = new Dictionary<string, string>();

        //----判断语言是什么
        if (Application.systemLanguage == SystemLanguage.Chinese || Application.systemLanguage == SystemLanguage.ChineseSimplified)
        {
            fontType = 1;
        }
        else if (Application.systemLanguage == SystemLanguage.English)
        {
            fontType = 2;
        }
        else
        {
            // ChineseTraditional is not tested above, so it gets 0.
            fontType = 0;
        }

        string langStr = Application.systemLanguage.ToString();

        string defaultLang = "English";

        TextAsset ta;
        try
        {
            // Resources.Load returns null for a missing asset, so the English fallback is chosen
            // by the null check here rather than by the catch.
            ta = Resources.Load<TextAsset>("Lang/" + langStr);
            if (ta == null)
            {
                ta = Resources.Load<TextAsset>("Lang/" + defaultLang);
            }
        }
        catch (Exception)
        {
            try
            {
                ta = Resources.Load<TextAsset>("Lang/" + defaultLang);
            }
            catch (Exception)
            {
                Debug.LogError("Load Lang file error");
                MenuMain.inst.debugMsg.text = "Load Lang file error";
                return;
            }           
        }

        // On this return m_Dict stays empty but non-null, so the guard at the top stops any later
        // Init from retrying.
        if (ta == null)
        {
            Debug.LogError("Load lang asset text fail");
            MenuMain.inst.debugMsg.text = "Load lang asset text fail";
            return;
        }

        try
        {
            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver, external resources that the XML refers to are not fetched while it
            // is loaded.
            xmlDoc.XmlResolver = null;
            MemoryStream ms = new MemoryStream(ta.bytes);
            xmlDoc.Load(ms);
            XmlElement element = (XmlElement)xmlDoc.SelectSingleNode("/Lang");
            // Only the element children are read; comments and text under /Lang are skipped.
            foreach (XmlElement node in element.SelectNodes("*"))
            {
                // A repeated element name makes Add throw and ends the loop in the catch. Entries
                // added before it are kept.
                m_Dict.Add(node.Name, TextTrans(node.InnerText));
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
            MenuMain.inst.debugMsg.text = e.Message;
        }
    }

}
