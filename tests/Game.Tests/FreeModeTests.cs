/*
 * Drives free-level mode through its menus the way a player would. OpenSetup loads the FreeLevel
 * scene, presses Start on the show menu and returns the setup panel. Pick confirms or cancels one
 * side's picker, depending on whether OK became active. The tests check what the panel writes
 * back: the round record appended to FreeLevel.xd, the tier a quest unlocks, the layout toggles a
 * stage pair allows, and slider values clamped into PlayerPrefs. Each test calls Setup.Menu first,
 * and OpenSetup needs FreeSelectMain.inst from the loaded scene.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class FreeModeTests
{
	static FreeLevelSelectMenu OpenSetup() {
		SceneManager.LoadScene("FreeLevel");
		// One frame is stepped after the load so the scene's objects start before
		// FreeSelectMain.inst is read.
		StandIn.Step(Setup.Frame);
		FreeSelectMain.inst.freeLevelMenu.GetComponent<FreeLevelShowMenu>().OnClickStart();
		StandIn.Step(Setup.Frame);
		return FreeSelectMain.inst.freeLevelSelectMenu.GetComponent<FreeLevelSelectMenu>();
	}

	/// Opens the picker for one side and clicks a stage; true when OK could be pressed and was.
	static bool Pick(FreeLevelSideSetting side, string stage) {
		side.OnClickSelect();
		FreeStageSelectFrame frame = side.stageSelectMenu.frame;
		frame.transform.Find(stage).GetComponent<FreeStageButton>().OnClick();
		// OK's active state is read after the stage click, so a stage this side may not take
		// leaves OK hidden and the picker is cancelled instead.
		bool ok = frame.okButton.activeSelf;
		if (ok) side.stageSelectMenu.OnClickOK();
		else side.stageSelectMenu.OnClickCancel();
		return ok;
	}

	[Fact]
	public void RoundFromTheSetupPanelIsSavedAndItsQuestUnlocksTheNextTier() {
		Setup.Menu();
		// The save is seeded before the scene opens with two records of the same stage pair, so
		// the record this round writes is found below as the last L element.
		File.WriteAllText(Path.Combine(Application.persistentDataPath, "FreeLevel.xd"),
			"<Root><Record><L left=\"StageHitGrid\" right=\"StageFindColor\" star=\"3\"/>" +
			"<L left=\"StageFindColor\" right=\"StageHitGrid\" layout=\"Reverse\"/></Record></Root>");
		var select = OpenSetup();
		// StageDodgeBall is refused here but accepted at the end of the test, after the round has
		// unlocked the next tier.
		Assert.False(Pick(select.leftSetting, "StageDodgeBall"));
		Assert.True(Pick(select.leftSetting, "StageHitGrid"));
		Assert.True(Pick(select.rightSetting, "StageFindColor"));
		select.leftSetting.diffcultSlider.value = 4;
		select.rightSetting.diffcultSlider.value = 5;
		// Toggle 4 is the layout that the record checked below stores as Reverse.
		select.layout.layoutToggles[4].isOn = true;
		select.OnClickStart();
		// Two frames let the round start, then half-second steps continue for as long as the round
		// takes to open its result window.
		Setup.Run(2 * Setup.Frame);
		while (!GameMain.inst.resultWindow.activeSelf) Setup.Run(0.5f);

		GameMain.inst.OnClickBack();
		StandIn.Step(Setup.Frame);
		XElement l = XElement.Load(Path.Combine(Application.persistentDataPath, "FreeLevel.xd")).Descendants("L").Last();
		// The attributes are read in a fixed order, so the expected string is the two stages, the
		// slider values 4 and 5, the layout and both inner-disorder flags.
		Assert.Equal("StageHitGrid StageFindColor 4 5 Reverse true true", string.Join(" ",
			new[] { "left", "right", "leftDiffcult", "rightDiffcult", "layout", "leftInnerDisorder", "rightInnerDisorder" }.Select(a => (string)l.Attribute(a))));
		Assert.True((int)l.Attribute("score") > 0);

		var show = FreeSelectMain.inst.freeLevelMenu.GetComponent<FreeLevelShowMenu>();
		// Back on the show menu, the second tier's panel is already active and a marker in the
		// first tier's panel is shown; choosing tier 0 then swaps the panels.
		Assert.True(show.Levels[1].gameObject.activeSelf);
		Assert.True(show.Levels[0].GetChild(1).GetChild(1).gameObject.activeSelf);
		show.levelSelectButtons[0].OnClick();
		Assert.True(show.Levels[0].gameObject.activeSelf && !show.Levels[1].gameObject.activeSelf);
		Assert.Equal(FreeSelectMain.inst.activeColor, show.levelSelectButtons[1].GetComponent<UnityEngine.UI.Image>().color);

		// Reopening the panel restores the last choices: left stage, right difficulty 5 and layout
		// toggle 4.
		select = OpenSetup();
		Assert.Equal("StageHitGrid", select.leftSetting.curStageName);
		Assert.Equal(5, select.rightSetting.curDiffcult);
		Assert.True(select.layout.layoutToggles[4].isOn);
		Assert.True(Pick(select.leftSetting, "StageDodgeBall"));
	}

	[Fact]
	public void OnlyTheLayoutsBothStagesAllowCanBeChosen() {
		Setup.Menu();
		// The stage pair and layout are preset through PlayerPrefs before the panel opens, so the
		// panel reads them when it starts.
		PlayerPrefs.SetString("FreeLevelLeftName", "StageNumber");
		PlayerPrefs.SetString("FreeLevelRightName", "StageSpace");
		PlayerPrefs.SetInt("FreeLevelLayoutDiffcult", 4);
		var select = OpenSetup();
		// Each toggle is written as 1 when interactable, so 110000 means only the first two
		// layouts suit this pair, and the saved layout 4 falls back to 0.
		Assert.Equal("110000", string.Concat(select.layout.layoutToggles.Select(t => t.interactable ? 1 : 0)));
		Assert.Equal(0, select.layout.layoutDiffcult);

		Assert.True(Pick(select.leftSetting, "StageHitGrid"));
		// With StageHitGrid on the left, the shared set widens to the first three layouts.
		Assert.Equal("111000", string.Concat(select.layout.layoutToggles.Select(t => t.interactable ? 1 : 0)));
	}

	[Fact]
	public void DifficultySlidersKeepWholeNumbersFrom0To10() {
		Setup.Menu();
		var select = OpenSetup();
		// 11 is clamped to 10; the right slider, set to 2.6 then -3, ends at 0. The -1 default
		// proves FreeLevelRightDiffcult was really written.
		select.leftSetting.diffcultSlider.value = 11;
		select.rightSetting.diffcultSlider.value = 2.6f;
		select.rightSetting.diffcultSlider.value = -3;
		Assert.Equal("10 0", select.leftSetting.diffcultText.text + " " + select.rightSetting.diffcultText.text);
		Assert.Equal(10, PlayerPrefs.GetInt("FreeLevelLeftDiffcult"));
		Assert.Equal(0, PlayerPrefs.GetInt("FreeLevelRightDiffcult", -1));
	}
}
