/*
 * Checks achievements through the static Achivement, Stat and LevelVersionUpdate classes on fresh
 * data: an unlock keeps its first date across a StandIn.Reset, a date already in PlayerPrefs is
 * used in place of today's, and deaths and failures give "count/target" progress.
 */
using System;
using System.Globalization;
using UnityEngine;
using Xunit;

public class AchivementTests
{
	[Fact]
	public void UnlockKeepsTheFirstDateAcrossAReload() {
		string dir = Setup.Fresh();
		Assert.False(Achivement.IsUnlock("OldPlayer"));
		// Seventy characters, the first six '1'. LevelVersionUpdate.Check then unlocks OldPlayer,
		// as the asserts below show.
		PlayerPrefs.SetString("LevelPass", "1111110000".PadRight(70, '0'));
		LevelVersionUpdate.Check();

		bool achived;
		int month, day;
		string date;
		Achivement.GetInfo("OldPlayer", out achived, out month, out day, out date);
		DateTime now = DateTime.Now;
		Assert.True(achived);
		Assert.Equal(now.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture), date);
		Assert.Equal(now.Month, month);
		Assert.Equal(now.Day, day);

		// Only the folder from Setup.Fresh is restored after the reset, so the same date must come
		// back from what was kept under that path.
		StandIn.Reset();
		Application.persistentDataPath = dir;
		Achivement.GetInfo("OldPlayer", out achived, out month, out day, out string dateAfterReload);
		Assert.True(achived);
		Assert.Equal(date, dateAfterReload);

		PlayerPrefs.SetString("Achivement_BQ", "2020/05/06");
		Achivement.Unlock(AchivementType.BQ);
		Achivement.GetInfo("BQ", out achived, out month, out day, out date);
		Assert.Equal("2020/05/06", date);
		Assert.Equal(5, month);
		Assert.Equal(6, day);

		Achivement.GetInfo("Star3", out achived, out month, out day);
		Assert.False(achived);
	}

	[Fact]
	public void ProgressComesFromDeathsAndStatAndUnlocksAtTheTarget() {
		Setup.Fresh();
		for (int i = 0; i < 99; i++) Achivement.AddManDieCount();
		Assert.Equal("99/100", Achivement.GetProgress("ManDie"));
		Assert.False(Achivement.IsUnlock("ManDie"));
		Achivement.AddManDieCount();
		Assert.True(Achivement.IsUnlock("ManDie"));

		// Ten failures on L3 and one on L4 make 11 toward Fail's 50. SameFail counts the ten on
		// one level, and the passed L4 run adds to neither.
		for (int i = 0; i < 10; i++) Stat.LevelStat("L3", false, 5);
		Stat.LevelStat("L4", false, 5);
		Stat.LevelStat("L4", true, 5);
		Assert.Equal("11/50", Achivement.GetProgress("Fail"));
		Assert.Equal("10/10", Achivement.GetProgress("SameFail"));
		Assert.Equal(string.Empty, Achivement.GetProgress("BQ"));

		// GetAchivementFromStat turns met stat targets into unlocks: SameFail at 10/10 unlocks,
		// Fail at 11/50 does not.
		Achivement.GetAchivementFromStat();
		Assert.True(Achivement.IsUnlock("SameFail"));
		Assert.False(Achivement.IsUnlock("Fail"));
	}
}
