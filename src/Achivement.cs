using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Achievement flags, kept in PlayerPrefs as "Achivement_<name>" holding the unlock date
/// (yyyy/MM/dd); an empty value means locked. ManDie counts deaths in "ManDieCount", Fail and
/// SameFail come from Stat.
/// </summary>
public class Achivement {
	const string dateFormat = "yyyy/MM/dd";

	const int manDieTarget = 100;
	const int failTarget = 50;
	const int sameFailTarget = 10;

	static string Key(string name) {
		return "Achivement_" + name;
	}

	/// <summary>
	/// Keeps the date of the first unlock.
	/// </summary>
	public static void Unlock(AchivementType type) {
		string key = Key(type.ToString());
		if (PlayerPrefs.GetString(key, string.Empty) == string.Empty) {
			PlayerPrefs.SetString(key, DateTime.Now.ToString(dateFormat, CultureInfo.InvariantCulture));
		}
	}

	public static bool IsUnlock(string name) {
		return PlayerPrefs.GetString(Key(name), string.Empty) != string.Empty;
	}

	public static void GetInfo(string name, out bool achived, out int month, out int day) {
		string date;
		GetInfo(name, out achived, out month, out day, out date);
	}

	/// <summary>
	/// A locked achievement gives month 0, day 0 and an empty date.
	/// </summary>
	public static void GetInfo(string name, out bool achived, out int month, out int day, out string date) {
		date = PlayerPrefs.GetString(Key(name), string.Empty);
		achived = date != string.Empty;
		if (achived) {
			DateTime d = DateTime.ParseExact(date, dateFormat, CultureInfo.InvariantCulture);
			month = d.Month;
			day = d.Day;
		}
		else {
			month = 0;
			day = 0;
		}
	}

	/// <summary>
	/// "count/target" for the achievements that count towards a target, e.g. "37/100"; empty for the
	/// others.
	/// </summary>
	public static string GetProgress(string name) {
		int count;
		int target;
		if (name == AchivementType.ManDie.ToString()) {
			count = PlayerPrefs.GetInt("ManDieCount", 0);
			target = manDieTarget;
		}
		else if (name == AchivementType.Fail.ToString()) {
			int playCount, winCount;
			Stat.GetTotal(out playCount, out winCount, out count);
			target = failTarget;
		}
		else if (name == AchivementType.SameFail.ToString()) {
			count = Stat.GetLevelMostFail();
			target = sameFailTarget;
		}
		else {
			return string.Empty;
		}
		return Mathf.Min(count, target) + "/" + target;
	}

	/// <summary>
	/// Unlocks Fail and SameFail once Stat's fail counts reach their targets.
	/// </summary>
	public static void GetAchivementFromStat() {
		int playCount, winCount, failCount;
		Stat.GetTotal(out playCount, out winCount, out failCount);
		if (failCount >= failTarget) {
			Unlock(AchivementType.Fail);
		}
		if (Stat.GetLevelMostFail() >= sameFailTarget) {
			Unlock(AchivementType.SameFail);
		}
	}

	public static void AddManDieCount() {
		int count = PlayerPrefs.GetInt("ManDieCount", 0) + 1;
		PlayerPrefs.SetInt("ManDieCount", count);
		if (count >= manDieTarget) {
			Unlock(AchivementType.ManDie);
		}
	}
}
