/*
 * Keeps the player's free-level results in an XML document and derives quest completion and level
 * unlocks from them. Each stored result element is parsed into a Record. The Record's stage names
 * are turned into level numbers, and the Record is then tested against fifteen quest predicates,
 * three per level. CalcLevelState rebuilds the static levelQuestComplete and levelUnlock arrays
 * from scratch, while GetRecord and SaveRecord look up or write one result by its seven setup
 * values. The results document is loaded lazily once and shared by these methods. LoadFreeLevel
 * reads a separate level-setup file into a fresh LevelInfo.
 */
using System.Xml;
using UnityEngine;
using DG.Tweening;

public class FreeLevelRecord {
	/// <summary>
	/// One stored result read from an element's attributes; missing attributes fall back to empty
	/// stage names, zero difficulty, star and score, Normal layout and no inner disorder.
	/// </summary>
	public class Record {
		public string left;
		public string right;
		public int leftDiffcult;
		public int rightDiffcult;
		public InputLayout inputLayout;
		public bool leftInnerDisorder;
		public bool rightInnerDisorder;

		public int star;
		public int score;

		public int leftLevel;
		public int rightLevel;

		public Record (XmlElement e) {
			this.left	= AlralioUtils.ReadAttrStr (e, "left", "");
			this.right 	= AlralioUtils.ReadAttrStr (e, "right", "");
			this.leftDiffcult 	= AlralioUtils.ReadAttrInt (e, "leftDiffcult", 0);
			this.rightDiffcult 	= AlralioUtils.ReadAttrInt (e, "rightDiffcult", 0);
			this.inputLayout 	= AlralioUtils.ReadAttrEnum<InputLayout>(e, "layout", InputLayout.Normal);
			this.leftInnerDisorder 	= AlralioUtils.ReadAttrBool (e, "leftInnerDisorder", false);
			this.rightInnerDisorder = AlralioUtils.ReadAttrBool (e, "rightInnerDisorder", false);
			this.star = AlralioUtils.ReadAttrInt (e, "star", 0);
			this.score = AlralioUtils.ReadAttrInt (e, "score", 0);

			// Every quest test keys on these level numbers, which come from the stage names rather
			// than from any stored attribute.
			leftLevel = LevelDefine.GetLevelOfFreeStage (left);
			rightLevel = LevelDefine.GetLevelOfFreeStage (right);
		}
	}

	/// <summary>
	/// Predicate for one quest; a quest counts as done as soon as any single stored result
	/// satisfies it.
	/// </summary>
	public delegate bool QuestTest (Record record);


	/// <summary>
	/// Indexed as level*3+quest, so LevelQuest2_1 sits at 2*3+1=7; this order must match the
	/// triplets CalcLevelState checks when unlocking levels.
	/// </summary>
	static QuestTest[] questTest = new QuestTest[] {
		LevelQuest0_0,		LevelQuest0_1,		LevelQuest0_2,
		LevelQuest1_0,		LevelQuest1_1,		LevelQuest1_2,
		LevelQuest2_0,		LevelQuest2_1,		LevelQuest2_2,
		LevelQuest3_0,		LevelQuest3_1,		LevelQuest3_2,
		LevelQuest4_0,		LevelQuest4_1,		LevelQuest4_2
	};

	/// <summary>
	/// Needs both stages at level 0 and a three-star result, at any difficulty or layout.
	/// </summary>
	static bool LevelQuest0_0 (Record record) {
		if (record.leftLevel == 0 && record.rightLevel == 0 && record.star >= 3) {
			return true;
		}
		return false;
	}

	static bool LevelQuest0_1 (Record record) {
		if (record.leftLevel == 0 && record.rightLevel == 0 && record.leftDiffcult >= 4 && record.rightDiffcult >= 4) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Needs Reverse layout with both inner disorder flags off; difficulty and stars are ignored.
	/// </summary>
	static bool LevelQuest0_2 (Record record) {
		if (record.leftLevel == 0 && record.rightLevel == 0 && record.inputLayout == InputLayout.Reverse 
			&& record.leftInnerDisorder == false && record.rightInnerDisorder == false) {
			return true;
		}
		return false;
	}

	static bool LevelQuest1_0 (Record record) {
		if (record.leftLevel == 1 && record.rightLevel == 1 && record.leftDiffcult >= 2 && record.rightDiffcult >= 2 && record.star >= 3) {
			return true;
		}
		return false;
	}

	static bool LevelQuest1_1 (Record record) {
		if (record.leftLevel == 1 && record.rightLevel == 1 && record.inputLayout == InputLayout.Reverse
			&& record.leftInnerDisorder == false && record.rightInnerDisorder == false) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Unlike the first two quests of a level, this passes when either stage is level 1, e.g. a
	/// level 1 left stage with a level 3 right stage, Normal layout and both inner disorders on.
	/// </summary>
	static bool LevelQuest1_2 (Record record) {
		if (record.leftLevel == 1 || record.rightLevel == 1) {
			if (record.inputLayout == InputLayout.Normal  
				&& record.leftInnerDisorder && record.rightInnerDisorder) {
				return true;
			}
		}
		return false;
	}

	static bool LevelQuest2_0 (Record record) {
		if (record.leftLevel == 2 && record.rightLevel == 2 && record.leftDiffcult >= 3 && record.rightDiffcult >= 3 && record.star >= 3) {
			return true;
		}
		return false;
	}

	static bool LevelQuest2_1 (Record record) {
		if (record.leftLevel == 2 && record.rightLevel == 2 && record.inputLayout == InputLayout.Reverse
			&& record.leftInnerDisorder == false && record.rightInnerDisorder == false) {
			return true;
		}
		return false;
	}

	static bool LevelQuest2_2 (Record record) {
		if (record.leftLevel == 2 || record.rightLevel == 2) {
			if (record.inputLayout == InputLayout.Reverse  
				&& record.leftInnerDisorder && record.rightInnerDisorder) {
				return true;
			}
		}
		return false;
	}

	static bool LevelQuest3_0 (Record record) {
		if (record.leftLevel == 3 && record.rightLevel == 3 && record.leftDiffcult >= 4 && record.rightDiffcult >= 4 && record.star >= 3) {
			return true;
		}
		return false;
	}

	static bool LevelQuest3_1 (Record record) {
		if (record.leftLevel == 3 && record.rightLevel == 3 && record.leftDiffcult >= 2 && record.rightDiffcult >= 2
			&& record.inputLayout == InputLayout.Reverse
			&& record.leftInnerDisorder == false && record.rightInnerDisorder == false) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Either side at level 3 with Disorder layout and neither inner disorder; the level 4
	/// counterpart instead needs both inner disorders on.
	/// </summary>
	static bool LevelQuest3_2 (Record record) {
		if (record.leftLevel == 3 || record.rightLevel == 3) {
			if (record.inputLayout == InputLayout.Disorder  
					&& record.leftInnerDisorder == false && record.rightInnerDisorder == false) {
				return true;
			}
		}
		return false;
	}

	static bool LevelQuest4_0 (Record record) {
		if (record.leftLevel == 4 && record.rightLevel == 4 && record.leftDiffcult >= 5 && record.rightDiffcult >= 5 && record.star >= 3) {
			return true;
		}
		return false;
	}

	static bool LevelQuest4_1 (Record record) {
		if (record.leftLevel == 4 && record.rightLevel == 4 && record.leftDiffcult >= 3 && record.rightDiffcult >= 3
			&& record.inputLayout == InputLayout.Reverse
			&& record.leftInnerDisorder == false && record.rightInnerDisorder == false) {
			return true;
		}
		return false;
	}

	static bool LevelQuest4_2 (Record record) {
		if (record.leftLevel == 4 || record.rightLevel == 4) {
			if (record.inputLayout == InputLayout.Disorder 
				&& record.leftInnerDisorder && record.rightInnerDisorder) {
				return true;
			}
		}
		return false;
	}


	/// <summary>
	/// One flag per quest, indexed like questTest; only meaningful after CalcLevelState has run.
	/// </summary>
	public static bool[] levelQuestComplete = new bool[15];
	/// <summary>
	/// One flag per level; level 0 is always set by CalcLevelState.
	/// </summary>
	public static bool[] levelUnlock = new bool[5];

	/// <summary>
	/// Shared results document: Load fills it on first use and later calls reuse it, so edits from
	/// SaveRecord are seen by CalcLevelState and GetRecord without reloading.
	/// </summary>
	static XmlDocument doc = null;
	public static void Load () {
		if (doc == null) {
			doc = AlralioUtils.LoadXML ("FreeLevel", "Root");
		}
	}

	/// <summary>
	/// Recomputes every quest and unlock flag from the stored results; callers read the public
	/// arrays afterwards.
	/// </summary>
	public static void CalcLevelState () {
		Load ();
		XmlElement nodeRoot = AlralioUtils.SelectNodeL1 (doc, "Record", "Root");
		// Cleared first so the flags reflect only the current document; level 0 is set unlocked
		// right after.
		for (int i = 0; i < 15; i++) {
			levelQuestComplete [i] = false;
		}
		for (int i = 1; i < 5; i++) {
			levelUnlock [i] = false;
		}
		levelUnlock [0] = true;

		// Only element children are parsed; text and comment nodes are skipped.
		foreach (XmlNode node in nodeRoot.ChildNodes) {
			if (node.NodeType != XmlNodeType.Element)
				continue;

			Record record = new Record ((XmlElement)node);

			// Quests already satisfied by an earlier result are skipped; the scan direction has no
			// effect because each test is independent.
			for (int i = 14; i >= 0 ; i--) {
				if (levelQuestComplete [i] == true)
					continue;

				if (questTest [i].Invoke (record)) {
					levelQuestComplete [i] = true;
				}
			}
		}

		// Level i+1 unlocks when all three quests of level i are done, e.g. i=1 checks indices 3,
		// 4 and 5 to unlock level 2; the i<4 test keeps level 4 from writing past levelUnlock.
		for (int i = 0; i < 5; i++) {
			if (levelQuestComplete [i * 3] && levelQuestComplete [i * 3 + 1] && levelQuestComplete [i * 3 + 2] && i < 4) {
				levelUnlock [i+1] = true;
			}
		}
		// Runs after unlocking, so a locked level's quests are cleared here but were already
		// counted above; a level's unlock depends only on the previous level's three quest flags.
		for (int i = 0; i < 5; i++) {
			if (levelUnlock [i] == false) {
				levelQuestComplete [i * 3] = false;
				levelQuestComplete [i * 3 + 1] = false;
				levelQuestComplete [i * 3 + 2] = false;
			}
		}
	}

	/// <summary>
	/// Writes the shared document under the same name Load reads it from.
	/// </summary>
	public static void Save () {
		AlralioUtils.SaveXML (doc, "FreeLevel");
	}

	/// <summary>
	/// Builds a LevelInfo from the FreeLevel element of TempLevel.xml in the persistent data
	/// folder; the file is read fresh on each call, apart from the shared results document.
	/// </summary>
	public static LevelInfo LoadFreeLevel () {
		XmlDocument doc = new XmlDocument();
		// A null resolver stops the parser from fetching external resources such as DTDs.
		doc.XmlResolver = null;
		doc.Load (Application.persistentDataPath + "/TempLevel.xml");

		XmlElement nodeRoot = ((XmlElement)doc.SelectSingleNode ("/Root/FreeLevel"));
		LevelInfo levelInfo = new LevelInfo ();

		// stage
		string strLeftStage = AlralioUtils.ReadAttrStr (nodeRoot, "left", "StageEmpty");
		// Stage prefabs come from Resources/Stage; an absent attribute loads StageEmpty, and a
		// failed load or non-GameObject asset leaves the field null.
		levelInfo.leftType = Resources.Load ("Stage/" + strLeftStage) as GameObject;

		string strRightStage = AlralioUtils.ReadAttrStr (nodeRoot, "right", "StageEmpty");
		levelInfo.rightType = Resources.Load ("Stage/" + strRightStage) as GameObject;

		// time
		levelInfo.time = AlralioUtils.ReadAttrFloat (nodeRoot, "time", 60);


		levelInfo.leftDiffcult = AlralioUtils.ReadAttrInt (nodeRoot, "leftDiffcult", 0);
		levelInfo.rightDiffcult = AlralioUtils.ReadAttrInt (nodeRoot, "rightDiffcult", 0);
		levelInfo.inputLayout = AlralioUtils.ReadAttrEnum<InputLayout> (nodeRoot, "layout", InputLayout.Normal);
		levelInfo.leftInnerDisorder = AlralioUtils.ReadAttrBool (nodeRoot, "leftInnerDisorder", false);
		levelInfo.rightInnerDisorder = AlralioUtils.ReadAttrBool (nodeRoot, "rightInnerDisorder", false);
		// Star mode and upgrade strings are passed through unparsed, with these defaults when
		// absent.
		levelInfo.star1Mode = AlralioUtils.ReadAttrStr (nodeRoot, "star1Mode", "000");
		levelInfo.star2Mode = AlralioUtils.ReadAttrStr (nodeRoot, "star2Mode", "000");
		levelInfo.starUpgrade = AlralioUtils.ReadAttrStr (nodeRoot, "starUpgrade", "1111");

		return levelInfo;
	}

	/// <summary>
	/// Returns the star and score of the first stored result whose seven setup values all equal
	/// levelInfo's; with no match both stay 0.
	/// </summary>
	public static void GetRecord (LevelInfo levelInfo, out int star, out int score) {
		star = 0;
		score = 0;

		if (doc == null) {
			Load ();
		}

		XmlElement nodeRoot = AlralioUtils.SelectNodeL1 (doc, "Record", "Root");

		foreach (XmlNode node in nodeRoot.ChildNodes) {
			if (node.NodeType != XmlNodeType.Element)
				continue;
			
			XmlElement nodeL = (XmlElement)node;
			string left = AlralioUtils.ReadAttrStr (nodeL, "left", string.Empty);
			string right = AlralioUtils.ReadAttrStr (nodeL, "right", string.Empty);
			int leftDiffcult = AlralioUtils.ReadAttrInt (nodeL, "leftDiffcult", 0);
			int rightDiffcult = AlralioUtils.ReadAttrInt (nodeL, "rightDiffcult", 0);
			InputLayout layout = AlralioUtils.ReadAttrEnum<InputLayout> (nodeL, "layout", InputLayout.Normal);
			bool leftInnerDisorder = AlralioUtils.ReadAttrBool (nodeL, "leftInnerDisorder", false);
			bool rightInnerDisorder = AlralioUtils.ReadAttrBool (nodeL, "rightInnerDisorder", false);

			// Stages are matched by object name, the same name SaveRecord writes, so a lookup
			// after a save finds that entry.
			if (levelInfo.leftType.name == left && levelInfo.rightType.name == right && 
				levelInfo.leftDiffcult == leftDiffcult && levelInfo.rightDiffcult == rightDiffcult &&
				levelInfo.inputLayout == layout && 
				levelInfo.leftInnerDisorder == leftInnerDisorder && levelInfo.rightInnerDisorder == rightInnerDisorder) {

				star = AlralioUtils.ReadAttrInt (nodeL, "star", 0);
				score = AlralioUtils.ReadAttrInt (nodeL, "score", 0);
				return;
			}
		} 
	}

	/// <summary>
	/// Overwrites star and score of the matching result even when they are lower, or else appends a
	/// new L element; either way the document is written out at once.
	/// </summary>
	public static void SaveRecord (LevelInfo levelInfo, int star, int score) {
		if (doc == null) {
			Load ();
		}

		XmlElement nodeRoot = AlralioUtils.SelectNodeL1 (doc, "Record", "Root");

		foreach (XmlNode node in nodeRoot.ChildNodes) {
			if (node.NodeType != XmlNodeType.Element)
				continue;
			
			XmlElement nodeL = (XmlElement)node;
			string left = AlralioUtils.ReadAttrStr (nodeL, "left", string.Empty);
			string right = AlralioUtils.ReadAttrStr (nodeL, "right", string.Empty);
			int leftDiffcult = AlralioUtils.ReadAttrInt (nodeL, "leftDiffcult", 0);
			int rightDiffcult = AlralioUtils.ReadAttrInt (nodeL, "rightDiffcult", 0);
			InputLayout layout = AlralioUtils.ReadAttrEnum<InputLayout>(nodeL, "layout", InputLayout.Normal);
			bool leftInnerDisorder = AlralioUtils.ReadAttrBool(nodeL, "leftInnerDisorder", false);
			bool rightInnerDisorder = AlralioUtils.ReadAttrBool(nodeL, "rightInnerDisorder", false);

			if (levelInfo.leftType.name == left && levelInfo.rightType.name == right &&
			    levelInfo.leftDiffcult == leftDiffcult && levelInfo.rightDiffcult == rightDiffcult &&
			    levelInfo.inputLayout == layout &&
			    levelInfo.leftInnerDisorder == leftInnerDisorder && levelInfo.rightInnerDisorder == rightInnerDisorder) {
				nodeL.SetAttribute ("star", star.ToString());
				nodeL.SetAttribute ("score", score.ToString());
				Save ();
				return;
			}
		}

		// 没有则新建
		XmlElement e = doc.CreateElement ("L");
		nodeRoot.AppendChild (e);
		e.SetAttribute ("left", levelInfo.leftType.name);
		e.SetAttribute ("right", levelInfo.rightType.name);
		e.SetAttribute ("leftDiffcult", levelInfo.leftDiffcult.ToString());
		e.SetAttribute ("rightDiffcult", levelInfo.rightDiffcult.ToString());
		// The layout is stored by its enum name and the flags as the text true or false.
		e.SetAttribute ("layout", levelInfo.inputLayout.ToString());
		e.SetAttribute ("leftInnerDisorder", levelInfo.leftInnerDisorder ? "true" : "false");
		e.SetAttribute ("rightInnerDisorder", levelInfo.rightInnerDisorder ? "true" : "false");
		e.SetAttribute ("star", star.ToString());
		e.SetAttribute ("score", score.ToString());

		Save ();
	}
}
