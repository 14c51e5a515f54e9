/*
 * Reads level configuration from an XML asset whose name includes the version number returned by
 * LevelVersionUpdate.Setup. It caches that data in static fields. Load parses the document only
 * once and fills the challenge name lists, the free-stage lists grouped by level, and a
 * name-to-stage dictionary. The LoadLevelInfo methods call Load themselves. ChallengeRandom,
 * HardChallengeRandom, GetUnlockStage, GetUnlockStageIconName and the free-stage lookups read only
 * the cached collections, so Load must have run before them. Stage names are resolved to prefabs
 * under the Resources folder "Stage/".
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// One entry of the FreeStage section. Its level is the number after 'L' in the element name.
/// </summary>
public class FreeStage
{
    public string stageName;
    public string icon;
    public string enableLayout;
    public int level;
	public string unlockAchivement;
}

public class LevelDefine
{
    /// <summary>
    /// Assigned before any section is read, so a later Load skips all parsing even if an earlier
    /// one stopped partway.
    /// </summary>
    static XmlDocument doc = null;

    static List<string> challengeLevels;
    static List<string> hardChallengeLevels;
    
    static Dictionary<string, FreeStage> freeStageDict;

    /// <summary>
    /// The outer index is the level, from 0 to freeStageLevelCount - 1. Each inner list keeps the
    /// stages in document order.
    /// </summary>
    public static List<List<FreeStage>> freeStageList
    {
        get;
        private set;
    }

	public static int levelModeLevelCount
	{
		get;
		private set;
	}

    public static int freeStageLevelCount
    {
        get;
        private set;
    }

    public static void Load()
    {
        if (doc == null)
        {
            // With the version list in LevelVersionUpdate, Setup returns 1, so this loads
            // "Data/LevelV1".
            doc = AlralioUtils.LoadFromAsset("Data/LevelV" + LevelVersionUpdate.Setup());

            challengeLevels = new List<string>();
			hardChallengeLevels = new List<string>();

			string path = "/Root/LevelMode";
			XmlElement element = (XmlElement)doc.SelectSingleNode(path);
			levelModeLevelCount = AlralioUtils.ReadAttrInt(element, "levelCount", 70);

			path = "/Root/Challenge";
			element = (XmlElement)doc.SelectSingleNode(path);

			// Only child elements named exactly "L" are collected. Their order is kept, so a name
			// listed twice is twice as likely to be drawn.
			foreach(XmlNode node in element.ChildNodes)
			{
				if(node.NodeType == XmlNodeType.Element && node.Name=="L")
				{
					string fileName = AlralioUtils.ReadAttrStr((XmlElement)node, "name", "StageEmpty");
					challengeLevels.Add(fileName);
				}
			}

			path = "/Root/HardChallenge";
			element = (XmlElement)doc.SelectSingleNode(path);

			foreach(XmlNode node in element.ChildNodes)
			{
				if(node.NodeType == XmlNodeType.Element && node.Name=="L")
				{
					string fileName = AlralioUtils.ReadAttrStr((XmlElement)node, "name", "StageEmpty");
					hardChallengeLevels.Add(fileName);
				}
			}

            path = "/Root/FreeStage";
            element = (XmlElement)doc.SelectSingleNode(path);
            freeStageLevelCount = AlralioUtils.ReadAttrInt(element, "levelCount", 5);

            freeStageList = new List<List<FreeStage>>();
            freeStageDict = new Dictionary<string, FreeStage>();

            // All inner lists exist before the loop below, because that loop adds stages by level
            // index rather than in sequence.
            for(int i=0; i<freeStageLevelCount; ++i)
            {
                freeStageList.Add(new List<FreeStage>());
            }

            foreach (XmlNode node in element.ChildNodes)
            {
                // For an element "L2", level is 2 and the stage goes into freeStageList[2]. A
                // level outside 0 to freeStageLevelCount - 1 makes the index throw, a bare "L"
                // makes int.Parse throw, and a repeated stage name makes the dictionary Add throw.
                if (node.NodeType == XmlNodeType.Element && node.Name[0]=='L')
                {
                    int level = int.Parse(node.Name.Substring(1));
                    FreeStage stage = new FreeStage();
                    stage.stageName = AlralioUtils.ReadAttrStr((XmlElement)node, "name", "StageEmpty");
                    stage.icon = AlralioUtils.ReadAttrStr((XmlElement)node, "icon", "StageLock");
                    stage.enableLayout = AlralioUtils.ReadAttrStr((XmlElement)node, "enableLayout", string.Empty);
					stage.unlockAchivement = AlralioUtils.ReadAttrStr((XmlElement)node, "unlockAchivement", string.Empty);
                    stage.level = level;
                    freeStageDict.Add(stage.stageName, stage);
                    freeStageList[level].Add(stage);
                }
            }
        }
    }

    /// <summary>
    /// 随机获取一个挑战关卡，给挑战关卡的按钮使用
    /// </summary>
    public static GameObject ChallengeRandom()
    {
		// The integer overload of Random.Range excludes its upper bound, so the index runs from 0
		// to Count - 1. An empty list makes the index access throw.
		string fileName = challengeLevels[UnityEngine.Random.Range(0, challengeLevels.Count)];
        return Resources.Load("Stage/" + fileName) as GameObject;
    }


	/// <summary>
	/// 随机获取一个困难挑战关卡，给困难挑战关卡的按钮使用
	/// </summary>
	public static GameObject HardChallengeRandom()
	{
		string fileName = hardChallengeLevels[UnityEngine.Random.Range(0, hardChallengeLevels.Count)];
		return Resources.Load("Stage/" + fileName) as GameObject;
	}

    public static LevelInfo LoadLevelInfo_LevelMode(int idx)
    {
        Load();
        // For example, idx 3 reads the element at "/Root/LevelMode/L3".
        string path = "/Root/LevelMode/L" + idx;
        XmlElement element = (XmlElement)doc.SelectSingleNode(path);
        var ret = new LevelInfo();

        string fileName = AlralioUtils.ReadAttrStr(element, "left", "StageEmpty");
        ret.leftType = Resources.Load("Stage/" + fileName) as GameObject;

        fileName = AlralioUtils.ReadAttrStr(element, "right", "StageEmpty");
        ret.rightType = Resources.Load("Stage/" + fileName) as GameObject;

        ret.time = AlralioUtils.ReadAttrFloat(element, "time", 60);
        ret.leftDiffcult = AlralioUtils.ReadAttrInt(element, "leftDiffcult", 0);
        ret.rightDiffcult = AlralioUtils.ReadAttrInt(element, "rightDiffcult", 0);
		ret.inputLayout = AlralioUtils.ReadAttrEnum<InputLayout>(element, "layout", InputLayout.Normal);
		ret.leftInnerDisorder = AlralioUtils.ReadAttrBool(element, "leftInnerDisorder", false);
		ret.rightInnerDisorder = AlralioUtils.ReadAttrBool(element, "rightInnerDisorder", false);
		ret.showGameHowToTips = AlralioUtils.ReadAttrBool(element, "showGameHowToTips", false);
		ret.star1Mode = AlralioUtils.ReadAttrStr(element, "star1Mode", "000");
		ret.star2Mode = AlralioUtils.ReadAttrStr(element, "star2Mode", "000");
		ret.starUpgrade = AlralioUtils.ReadAttrStr(element, "starUpgrade", "1111");
        return ret;
    }

    /// <summary>
    /// Reads the same attributes as LoadLevelInfo_LevelMode except showGameHowToTips, which keeps
    /// whatever initial value LevelInfo gives it.
    /// </summary>
    public static LevelInfo LoadLevelInfo_NoAdTest()
    {
        Load();
        string path = "/Root/NoAdTest";
        XmlElement element = (XmlElement)doc.SelectSingleNode(path);
        var ret = new LevelInfo();

        string fileName = AlralioUtils.ReadAttrStr(element, "left", "StageEmpty");
        ret.leftType = Resources.Load("Stage/" + fileName) as GameObject;

        fileName = AlralioUtils.ReadAttrStr(element, "right", "StageEmpty");
        ret.rightType = Resources.Load("Stage/" + fileName) as GameObject;

        ret.time = AlralioUtils.ReadAttrFloat(element, "time", 60);
        ret.leftDiffcult = AlralioUtils.ReadAttrInt(element, "leftDiffcult", 0);
        ret.rightDiffcult = AlralioUtils.ReadAttrInt(element, "rightDiffcult", 0);
        ret.inputLayout = AlralioUtils.ReadAttrEnum<InputLayout>(element, "layout", InputLayout.Normal);
        ret.leftInnerDisorder = AlralioUtils.ReadAttrBool(element, "leftInnerDisorder", false);
        ret.rightInnerDisorder = AlralioUtils.ReadAttrBool(element, "rightInnerDisorder", false);
		ret.star1Mode = AlralioUtils.ReadAttrStr(element, "star1Mode", "000");
		ret.star2Mode = AlralioUtils.ReadAttrStr(element, "star2Mode", "000");
		ret.starUpgrade = AlralioUtils.ReadAttrStr(element, "starUpgrade", "1111");
		return ret;
    }

	public static LevelInfo LoadLevelInfo_Achivement(int idx)
	{
		Load();
		// For example, idx 2 reads "/Root/Achivement/A2". As in LoadLevelInfo_NoAdTest,
		// showGameHowToTips is not read.
		string path = "/Root/Achivement/A" + idx;
		XmlElement element = (XmlElement)doc.SelectSingleNode(path);
		var ret = new LevelInfo();

		string fileName = AlralioUtils.ReadAttrStr(element, "left", "StageEmpty");
		ret.leftType = Resources.Load("Stage/" + fileName) as GameObject;

		fileName = AlralioUtils.ReadAttrStr(element, "right", "StageEmpty");
		ret.rightType = Resources.Load("Stage/" + fileName) as GameObject;

		ret.time = AlralioUtils.ReadAttrFloat(element, "time", 60);
		ret.leftDiffcult = AlralioUtils.ReadAttrInt(element, "leftDiffcult", 0);
		ret.rightDiffcult = AlralioUtils.ReadAttrInt(element, "rightDiffcult", 0);
		ret.inputLayout = AlralioUtils.ReadAttrEnum<InputLayout>(element, "layout", InputLayout.Normal);
		ret.leftInnerDisorder = AlralioUtils.ReadAttrBool(element, "leftInnerDisorder", false);
		ret.rightInnerDisorder = AlralioUtils.ReadAttrBool(element, "rightInnerDisorder", false);
        ret.star1Mode = AlralioUtils.ReadAttrStr(element, "star1Mode", "000");
        ret.star2Mode = AlralioUtils.ReadAttrStr(element, "star2Mode", "000");
        ret.starUpgrade = AlralioUtils.ReadAttrStr(element, "starUpgrade", "1111");
        return ret;
	}

    public static int GetLevelOfFreeStage(string name)
    {
        try
        {
            // An unknown or null name, or a dictionary not yet built by Load, is caught and
            // returns 0. That is also the level of any stage under "L0".
            return freeStageDict[name].level;
        }
        catch(Exception)
        {
            return 0;
        }
    }


    public static string GetEnableLayoutOfFreeStage(string name)
    {
        try
        {
            // Takes the same catch path as GetLevelOfFreeStage and returns an empty string on any
            // failure.
            return freeStageDict[name].enableLayout;
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }

	public static string GetUnlockStage(string AchName)
	{
		string str = string.Empty;
		// Stages are visited level by level and, within a level, in document order. Each match
		// appends its translated "Name_" + stageName and a newline. For two matches A and B the
		// result is "<A text>\n<B text>\n", and with no match it is empty.
		for(int idx = 0; idx < freeStageLevelCount; idx++)
		{
			foreach(FreeStage fs in freeStageList[idx])
			{
				// A stage without an unlockAchivement attribute stores string.Empty, so an empty
				// AchName matches every such stage.
				if(fs.unlockAchivement == AchName)
				{
					str = str + Lang.Get("Name_" + fs.stageName) + "\n";
				}
			}
		}
		return str;
	}



	 public static string GetUnlockStageIconName(string AchName)
	{
		for(int idx = 0; idx < freeStageLevelCount; idx++)
		{
			foreach(FreeStage fs in freeStageList[idx])
			{
				if(fs.unlockAchivement == AchName)
				{
					// Only the first match in level order is used. Null means no stage names this
					// achievement.
					return fs.icon;
				}
			}
		}
		return null;
	}
}
