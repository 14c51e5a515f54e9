/*
 * Counts down per-star time and turns elapsed time into stars, firing callbacks as each star is
 * earned. OnUpdate, called each frame, advances the countdown and raises upgradeCount whenever it
 * runs out; in manual mode the caller drives stars through Upgrade instead. OnUpdate_LevelTimeMode
 * is a separate loop that only fires onUpgrade each lap. Score is either whole elapsed seconds or
 * a counter set by the caller.
 */
using UnityEngine;
using DG.Tweening;

// GameTimer
public class GameTimer {
	public float duration { get; private set; } // 每颗星所需时间
	public float totalTime { get; private set; }
	public int upgradeCount { get; private set; }
	public bool manualMode { get; private set; }
	float timer;
	float timer3star;
	bool stop;
	int score;
	public DiffcultUpgradeDelegate onUpgrade;
	public StarUpgradeDelegate onStarAdd;
	public System.Action onStar0SpeedUp;
	public System.Action<int> onStarAddInGameMain;
	bool _speedUpInStar0 = false;
	public bool timeAsScore = true;
	public bool useStar1Upgrade = true;
	public bool useStar2Upgrade = true;

	public GameTimer (float time) {
		upgradeCount = 0;
		duration = time;
		timer3star = time * 2;
		timer = time;
		stop = false;
	}

	/// <summary>
	/// With timeAsScore the score is elapsed seconds rounded down, e.g. 47.9 gives 47.
	/// </summary>
	public int GetScore () {
		if (timeAsScore) {
			return Mathf.FloorToInt (totalTime);
		}
		else {
			return score;
		}
	}

	public void SetScore (int score) {
		this.score = score;
	}

	public void AddScore () {
		this.score++;
	}

	public string timerStr {
		get { 
			return Mathf.CeilToInt (timer).ToString ();
		}
	}

	public int totalTimeInt {
		get {
			return Mathf.FloorToInt (totalTime);
		}
	}

	public string totalTimeStr {
		get {
			return Mathf.FloorToInt (totalTime).ToString ();
		}
	}

	public bool IsWin () {
		return upgradeCount > 0;
	}

	/// <summary>
	/// Stars cap at 3 though upgradeCount keeps growing.
	/// </summary>
	public int GetStar () {
		return upgradeCount > 3 ? 3 : upgradeCount;
	}

	public void Stop () {
		stop = true;
	}

	public void Resume () {
		stop = false;
	}

	/// <summary>
	/// Clears onUpgrade but keeps the other callbacks and totalTime, so onUpgrade must be assigned
	/// again after a reset.
	/// </summary>
	public void Reset (float time) {
		upgradeCount = 0;
		duration = time;
		timer3star = time * 2;
		timer = time;
		stop = false;
		onUpgrade = null;
		_speedUpInStar0 = false;
	}

	/// <summary>
	/// Marks the halfway speed-up as done so OnUpdate won't fire it again, and puts the first star
	/// 2.5 seconds away.
	/// </summary>
	public void SkipStar0 () {
		_speedUpInStar0 = true;
		if (onUpgrade != null) {
			onUpgrade (2);
		}
		timer = 2.5f;
	}

	public void OnUpdate_LevelTimeMode () {
		if (stop)
			return;

		if (manualMode)
			return;
		
		// Unscaled time keeps the clock running regardless of Time.timeScale.
		totalTime += Time.unscaledDeltaTime;
		timer -= Time.unscaledDeltaTime;
		if (timer < 0) {
			timer = duration;
			if (onUpgrade != null) {
				onUpgrade (2);
			}
		}
	}

	public void OnUpdate () {
		if (stop)
			return;

		if (manualMode)
			return;

		timer -= Time.unscaledDeltaTime;
		timer3star -= Time.unscaledDeltaTime;
		totalTime += Time.unscaledDeltaTime;

		// Fires once, when the first star's countdown passes its halfway point.
		if (upgradeCount == 0 && timer < duration / 2 && _speedUpInStar0 == false) {
			_speedUpInStar0 = true;
			if (onUpgrade != null) {
				onUpgrade (2);
			}
			if (onStar0SpeedUp != null) {
				onStar0SpeedUp ();
			}
		}

		if (timer < 0) {
			// After the first star each later star takes two-thirds as long, e.g. duration 30
			// gives stars at 30, 50 and 70 seconds.
			timer = duration * 0.666667f; // = duration/1.5f
			if (upgradeCount < 3) {

				// Stars one and two raise onUpgrade(2), star three only reports to
				// onStarAddInGameMain, and any later expiry raises onUpgrade(1).
				if (upgradeCount < 2 && onUpgrade != null) {
					onUpgrade(2);
				}

				if (upgradeCount <= 2 && onStarAddInGameMain != null) {
					onStarAddInGameMain (upgradeCount + 1);
				}

				if (upgradeCount == 0) {
					if (useStar1Upgrade && onStarAdd != null) {
						onStarAdd (1);
					}
				}
				else if (upgradeCount == 1) {
					if (useStar2Upgrade && onStarAdd != null) {
						// When star one's upgrade is disabled, star two's upgrade is reported as
						// the first.
						onStarAdd (useStar1Upgrade ? 2 : 1);
					}
				}
			}
			else {
				if (onUpgrade != null) {
					onUpgrade(1);
				}
			}
			upgradeCount++;
		}
	}

	public void SetManualMode () {
		this.manualMode = true;
	}

	/// <summary>
	/// Manual-mode counterpart of the expiry branch in OnUpdate, with the same callback sequence.
	/// </summary>
	public void Upgrade () {
		if (manualMode == false)
			return;
		
		if (upgradeCount < 3) {
			if (upgradeCount < 2 && onUpgrade != null) {
				onUpgrade(2);
			}

			if (upgradeCount <= 2 && onStarAddInGameMain != null) {
				onStarAddInGameMain (upgradeCount + 1);
			}

			if (upgradeCount == 0) {
				if (useStar1Upgrade && onStarAdd != null) {
					onStarAdd (1);
				}
			}
			else if (upgradeCount == 1) {
				if (useStar2Upgrade && onStarAdd != null) {
					onStarAdd (useStar1Upgrade ? 2 : 1);
				}
			}
		}
		else {
			if (onUpgrade != null) {
				onUpgrade(1);
			}
		}
		upgradeCount++;
	}

	/// <summary>
	/// Replays earned star upgrades after 1.5 and 3 seconds; upgradeCount is checked when each
	/// delay ends, not when this is called.
	/// </summary>
	public void OnRespawn () {
		DOVirtual.DelayedCall (1.5f, delegate () {
			if (upgradeCount >= 1) {
				if (useStar1Upgrade && onStarAdd != null) {
					onStarAdd (1);
				}
			}
		});
		DOVirtual.DelayedCall (3f, delegate () {
			if (upgradeCount >= 2) {
				if (useStar2Upgrade && onStarAdd != null) {
					onStarAdd (2);
				}
			}
		});
	}

	public void OnStart_LevelTimeMode () {
		DOVirtual.DelayedCall (1.5f, delegate () {
			if (useStar1Upgrade && onStarAdd != null) {
				onStarAdd (1);
			}
		});
		DOVirtual.DelayedCall (3f, delegate () {
			if (useStar2Upgrade && onStarAdd != null) {
				onStarAdd (2);
			}
		});
	}

	public int GetCompletionPercent () {
		if (IsWin ()) {
			return 100;
		}
		// Before any star, progress is elapsed time over one star's duration, e.g. 45 of 60
		// seconds gives 75.
		return (int)(totalTime / duration * 100);
	}
}
