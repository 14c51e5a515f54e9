/*
 * Keeps play statistics in a lazily loaded XML document saved as Stat.xd, with one element per key
 * under Root plus a "Total" element. Each element holds playCount, winCount, failCount and
 * playTime attributes. Public methods load the document on first use. Recording calls update the
 * level's element, and Total too for LevelStat, then save at once; reads never save.
 */
using UnityEngine;
using System.Xml;

public class Stat
{
    /// <summary>
    /// Shared by every method, and null until Load runs.
    /// </summary>
    private static XmlDocument doc = null;

    public static void Load()
    {
        doc = AlralioUtils.LoadXML("Stat");
    }

    public static void Save()
    {
        AlralioUtils.SaveXML(doc, "Stat");
    }

    public static void GetTotal(out int playCount, out int winCount, out int failCount)
    {
        GetOneRecord("Total", out playCount, out winCount, out failCount);
    }

    /// <summary>
    /// A key seen for the first time gets an empty element created in memory and is reported as all
    /// zeros. That element is written to disk only by the next save.
    /// </summary>
    public static void GetOneRecord(string key, out int playCount, out int winCount, out int failCount)
    {
        if (doc == null)
            Load();

        XmlElement root = AlralioUtils.SelectNodeL1(doc, key, "Root");

        playCount = AlralioUtils.ReadAttrInt(root, "playCount");
        winCount = AlralioUtils.ReadAttrInt(root, "winCount");
        failCount = AlralioUtils.ReadAttrInt(root, "failCount");
    }

    #region Stat code
    /// <summary>
    /// Assumes doc is loaded, which its callers ensure first. playCount always grows by one, and a
    /// win raises winCount while anything else raises failCount. Records kept only through here
    /// therefore have wins plus fails equal to plays.
    /// </summary>
    private static void _OneRecord(string key, bool win, float time)
    {
        XmlElement root = AlralioUtils.SelectNodeL1(doc, key, "Root");

        int playCount = AlralioUtils.ReadAttrInt(root, "playCount");
        root.SetAttribute("playCount", (playCount + 1).ToString());
        if (win)
        {
            int winCount = AlralioUtils.ReadAttrInt(root, "winCount");
            root.SetAttribute("winCount", (winCount + 1).ToString());
        }
        else
        {
            int failCount = AlralioUtils.ReadAttrInt(root, "failCount");
            root.SetAttribute("failCount", (failCount + 1).ToString());
        }
        float playTime = AlralioUtils.ReadAttrFloat(root, "playTime");
        root.SetAttribute("playTime", (playTime + time).ToString());
    }

    /// <summary>
    /// Only elements whose names start with 'L' or 'A' count, so Total is skipped. Returns 0 when
    /// no such element has any failures.
    /// </summary>
    public static int GetLevelMostFail()
    {
        if (doc == null)
            Load();

        int retFail = 0;
        XmlElement root = (XmlElement)doc.SelectSingleNode("/Root");
        foreach (XmlNode node in root.ChildNodes)
        {
            if (node.NodeType != XmlNodeType.Element)
                continue;

            XmlElement e = (XmlElement)node;
            if (e.Name[0] == 'L' || e.Name[0] == 'A') {
                int failCount = AlralioUtils.ReadAttrInt(e, "failCount");
                if (failCount > retFail)
                    retFail = failCount;
            }
        }
        return retFail;
    }

    public static void LevelStat(string levelName, bool win, float gameTime)
    {
        if (doc == null)
            Load();

        _OneRecord("Total", win, gameTime);
        _OneRecord(levelName, win, gameTime);

        Save();
    }

    public static void LevelStatAddTimeOnly(string levelName, float addTime, bool changeFailToSucc)
    {
        if (doc == null)
            Load();

        XmlElement root = AlralioUtils.SelectNodeL1(doc, levelName, "Root");

        float playTime = AlralioUtils.ReadAttrFloat(root, "playTime");
        root.SetAttribute("playTime", (playTime + addTime).ToString());

        // Turns one earlier fail into a win on the level record only; Total keeps its counts and
        // playCount is unchanged.
        if (changeFailToSucc)
        {
            int winCount = AlralioUtils.ReadAttrInt(root, "winCount");
            root.SetAttribute("winCount", (winCount + 1).ToString());
            int failCount = AlralioUtils.ReadAttrInt(root, "failCount");
            root.SetAttribute("failCount", (failCount - 1).ToString());
        }

        Save();
    }
    #endregion
}
