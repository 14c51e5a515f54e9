using UnityEngine;

/// <summary>
/// One hand: 0, 1 and 2 in a circle where each shape beats the next one (2 beats 0). StartRandom
/// cycles the shapes, then settles on a random one.
/// </summary>
public class FingerGuess : MonoBehaviour {
	public Sprite[] fingerSprites;
	public float changeDuration = 0.08f;

	int finger;
	bool rolling = false;
	float rollTimer;
	float changeTimer;

	/// <summary>
	/// A long time such as 1000 s keeps the hand cycling until SetFinger or OnGameStop.
	/// </summary>
	public void StartRandom(float secs) {
		rolling = true;
		rollTimer = secs;
		changeTimer = changeDuration;
		GetComponent<SpriteRenderer>().color = StageUtils.styleColors[StageUtils.StyleNormal];
		_Show(Random.Range(0, 3));
	}

	public void SetFinger(int type) {
		rolling = false;
		_Show(type);
	}

	/// <summary>
	/// True when the player's hand beats this one; a draw is not a win.
	/// </summary>
	public bool IsOppWin(FingerGuess player) {
		return (player.finger + 1) % 3 == finger;
	}

	public void SetColor(bool won) {
		GetComponent<SpriteRenderer>().color = StageUtils.styleColors[won ? StageUtils.StyleHighlight : StageUtils.StyleWarning];
	}

	public void OnGameStop() {
		rolling = false;
	}

	void _Show(int type) {
		finger = type;
		GetComponent<SpriteRenderer>().sprite = fingerSprites[type];
	}

	void Update() {
		if (!rolling) {
			return;
		}
		rollTimer -= Time.deltaTime;
		if (rollTimer < 0) {
			rolling = false;
			_Show(Random.Range(0, 3));
			return;
		}
		changeTimer -= Time.deltaTime;
		if (changeTimer < 0) {
			changeTimer += changeDuration;
			_Show((finger + 1) % 3);
		}
	}
}
