/*
 * Reads the shipped Data/LevelV1.xml and Lang/English.xml from Resources under the test's base
 * directory, and checks that LevelDefine and Lang return what those files say. The first test
 * registers an empty GameObject as the prefab for each stage name in the level file, so every
 * loaded LevelInfo can be matched by reference to the object for its name. Lang.Init runs before
 * LevelDefine.Load there, and the unlock texts checked later contain Lang strings. The second test
 * checks that the English text loads with every key the game uses and that markup comes back as
 * rich text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using UnityEngine;
using Xunit;

public class LevelDataTests
{
	static XmlDocument ReadResource(string path) {
		var doc = new XmlDocument();
		// AppContext.BaseDirectory is the test assembly's folder, so the data files must sit
		// beside it under Resources.
		doc.Load(Path.Combine(AppContext.BaseDirectory, "Resources", path));
		return doc;
	}

	static IEnumerable<XmlElement> Children(XmlDocument doc, string path) {
		// SelectSingleNode takes the first match, and only element children are kept, skipping
		// comments and text nodes.
		return doc.SelectSingleNode(path).ChildNodes.OfType<XmlElement>();
	}

	[Fact]
	public void LevelDataLoadsAndEachLoaderReturnsWhatTheFileSays() {
		Setup.Fresh();
		XmlDocument file = ReadResource("Data/LevelV1.xml");
		var prefabs = new Dictionary<string, GameObject>();
		// The XPath takes every element with a left, right or name attribute; GetAttribute gives
		// an empty string for an absent one, which is skipped, and a name seen again keeps its
		// first object.
		foreach (XmlElement e in file.SelectNodes("//*[@left or @right or @name]")) {
			foreach (string name in new[] { e.GetAttribute("left"), e.GetAttribute("right"), e.GetAttribute("name") }) {
				if (name != "" && !prefabs.ContainsKey(name)) {
					prefabs[name] = new GameObject(name);
					StandIn.RegisterPrefab("Stage/" + name, prefabs[name]);
				}
			}
		}
		Lang.Init();
		LevelDefine.Load();

		// Compares one file entry with its LevelInfo, with the defaults the loader must apply when
		// an attribute is absent: time 60, layout Normal and left difficulty 0.
		Action<XmlElement, LevelInfo> same = (e, info) => {
			Assert.Same(prefabs[e.GetAttribute("left")], info.leftType);
			Assert.Same(prefabs[e.GetAttribute("right")], info.rightType);
			Assert.Equal(e.HasAttribute("time") ? float.Parse(e.GetAttribute("time")) : 60, info.time);
			Assert.Equal(e.HasAttribute("layout") ? e.GetAttribute("layout") : "Normal", info.inputLayout.ToString());
			Assert.Equal(e.GetAttribute("leftDiffcult") == "" ? 0 : int.Parse(e.GetAttribute("leftDiffcult")), info.leftDiffcult);
		};
		Assert.Equal("StageHitGrid", LevelDefine.LoadLevelInfo_LevelMode(0).leftType.name);
		Assert.Equal("StageFindColor", LevelDefine.LoadLevelInfo_LevelMode(0).rightType.name);
		foreach (XmlElement e in Children(file, "/Root/LevelMode"))
			same(e, LevelDefine.LoadLevelInfo_LevelMode(int.Parse(e.Name.Substring(1))));
		foreach (XmlElement e in Children(file, "/Root/Achivement"))
			same(e, LevelDefine.LoadLevelInfo_Achivement(int.Parse(e.Name.Substring(1))));
		Assert.Equal(12, Children(file, "/Root/Achivement").Count());
		same((XmlElement)file.SelectSingleNode("/Root/NoAdTest"), LevelDefine.LoadLevelInfo_NoAdTest());

		var challenge = Children(file, "/Root/Challenge").Select(e => prefabs[e.GetAttribute("name")]).ToList();
		var hard = Children(file, "/Root/HardChallenge").Select(e => prefabs[e.GetAttribute("name")]).ToList();
		// Each of twenty draws must be one of the prefabs listed under its section.
		for (int i = 0; i < 20; i++) {
			Assert.Contains(LevelDefine.ChallengeRandom(), challenge);
			Assert.Contains(LevelDefine.HardChallengeRandom(), hard);
		}

		var free = Children(file, "/Root/FreeStage").ToList();
		// Free stages fall into five tiers; together the tier lists hold every FreeStage entry,
		// and each stage's tier is its element name minus the first character.
		Assert.Equal(5, LevelDefine.freeStageLevelCount);
		Assert.Equal(free.Count, LevelDefine.freeStageList.Sum(tier => tier.Count));
		Assert.Contains(free, e => e.GetAttribute("name") == "StagePingPong1");
		foreach (XmlElement e in free) {
			string name = e.GetAttribute("name");
			Assert.Equal(int.Parse(e.Name.Substring(1)), LevelDefine.GetLevelOfFreeStage(name));
			Assert.Equal(e.GetAttribute("enableLayout"), LevelDefine.GetEnableLayoutOfFreeStage(name));
			Assert.True(Lang.Has("Name_" + name), name);
			string ach = e.GetAttribute("unlockAchivement");
			// An unlockAchivement value must parse as an AchivementType, else Enum.Parse throws,
			// and its unlock text must contain the stage's display name followed by a newline.
			if (ach != "") {
				Enum.Parse(typeof(AchivementType), ach);
				Assert.Contains(Lang.Get("Name_" + name) + "\n", LevelDefine.GetUnlockStage(ach));
				Assert.Equal(e.GetAttribute("icon"), LevelDefine.GetUnlockStageIconName(ach));
			}
		}
	}

	[Fact]
	public void LangLoadsEnglishWithEveryKeyAndTurnsItsMarkupIntoRichText() {
		Setup.Fresh();
		Lang.Init();
		Assert.Equal(2, Lang.fontType);

		// Keys are split from one space-separated string; Ctrl_ keys are added per stage name, and
		// Ach_ and Acd_ keys for every AchivementType except None.
		var keys = new List<string>((
			"UI_AchComplete UI_AchNoAdUnlock Acd_NoAd UI_AchNoFreeStage TakeBuyNoAd BuyNoAdTestBought BuyNoAdTestPassed " +
			"StartBuyNoAdTest BuyNoAdTestNoPass Best FreeStageLevel UI_FreeStageLevelLock UI_FreeStageUnlockAch " +
			"UI_InGamePurchasing UI_PurchaseFinish UI_PurchaseFail TouchToMoveRL TouchToMoveRLReverse TouchToMove " +
			"TouchToMoveReverse Tap UI_ShopRespawnDesc UI_ShopSlowDownDesc UI_ShopTestFinish UI_ShopBuyTest " +
			"UI_ShopBuyFinish UI_ShopBuy UI_ShopTestNoPass UI_DailySignDone CompleteOne WrongCount TimeLimit " +
			"MemoryNumber FindNumber MemoryTime Name_StagePingPong1 Tips_DodgeBall Tips_JumpMan Tips_Space").Split(' '));
		foreach (string stage in "BirdShooter DodgeBall DodgeMan FindColor FingerGuess GoDown GoDown_temp GravityMan HitGrid JumpMan Space".Split(' '))
			keys.Add("Ctrl_" + stage);
		foreach (AchivementType t in Enum.GetValues(typeof(AchivementType))) {
			if (t == AchivementType.None) continue;
			keys.Add("Ach_" + t);
			keys.Add("Acd_" + t);
		}
		Assert.All(keys, k => Assert.True(Lang.Has(k), k));

		// Some texts keep a {0} placeholder or fixed counts; no value Get returns for any English
		// entry may still contain a [.
		Assert.Contains("{0}", Lang.Get("UI_FreeStageUnlockAch"));
		Assert.Contains("x3", Lang.Get("UI_ShopRespawnDesc"));
		Assert.Contains("x5", Lang.Get("UI_ShopSlowDownDesc"));
		Assert.Equal("Drag left and right\n<color=#FF6060FF>reversed</color>", Lang.Get("TouchToMoveRLReverse"));
		foreach (XmlElement e in ReadResource("Lang/English.xml").DocumentElement.ChildNodes.OfType<XmlElement>())
			Assert.DoesNotContain("[", Lang.Get(e.Name));
	}
}
