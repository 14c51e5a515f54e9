/*
 * Runs one side's bird-shooting stage: the player turns a shooter by dragging, while Update spawns
 * birds at the right edge and fires bullets on a fixed cadence. Init must run first, since it
 * wires the camera, borders and the GameTimer callbacks that set speed and spawn interval. SetLose
 * stops the timer and marks the stage over after a delay. Respawn clears birds, bullets and
 * pending delayed work, then resumes the timer.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class StageBirdShooter : MonoBehaviour, IStage, ISetLose {
	private GameStageBorder stageBorder = new GameStageBorder();

	public float top {
		get {
			return stageBorder.top;
		}
	}

	public float left {
		get {
			return stageBorder.left;
		}
	}

	public float right {
		get {
			return stageBorder.right;
		}
	}

	public float bottom {
		get {
			return stageBorder.bottom;
		}
	}

	bool leftOrRight;
	Camera stageCamera;
	public Transform bulletsNode;
	public GameObject shooter;
	public GameObject[] birdType;
	public GameObject bulletType;

	public GameObject tower;
	float loseTimer;

	float genTimer;
	float shootCDTimer;
	[HideInInspector]
	public bool isStartGame;
	bool isOver;

	int diffcult;

	Text topText;
	Text bottomText;

	float speed;
	float genDuration;
	int starCount;

	GameTimer gameTimer;

	public bool IsOver() {
		return isOver;
	}

	public void SetLose() {
		gameTimer.Stop();
		GameMain.inst.CameraLose(leftOrRight);
		// Respawn's CancelInvoke drops this call if it runs within the 1.25 s.
		Invoke("_SetLoseLater", 1.25f);
	}

	void _SetLoseLater() {
		isOver = true;
	}

	public bool IsStart() {
		return isStartGame;
	}

	public GameTimer GetTimer() {
		return gameTimer;
	}

	public InputCtrlMode GetInputCtrlMode() {
		return new InputCtrlMode {
			type = InputCtrlType.TouchMove,
			onTouchMove = _OnTouchMove
		};
	}

	void _OnTouchMove(float deltaX, float deltaY) {
		if (StageUtils.IsStageStop(this)) {
			return;
		}
		// Adding 90 and wrapping to 0..360 makes the 25..155 clamp work on one continuous range;
		// e.g. a stored 350 becomes 80, deltaY 5 adds 4 to give 84, and the stored angle is -6.
		float z = shooter.transform.eulerAngles.z;
		z += 90;
		z = Mathf.Repeat(z, 360);
		float toAdd = deltaY / 1.25f - deltaX / 1.25f;
		z += toAdd;
		z = Mathf.Clamp(z, 25, 155);
		z -= 90;
		shooter.transform.eulerAngles = new Vector3(0, 0, z);
	}

	void UpgradeDiffcult(int diffcultAdd) {
		// Capped at 10, so speed tops out at 21. At difficulty 4, speed is 18 and genDuration is
		// 80/18, about 4.44 s.
		diffcult += diffcultAdd;
		if (diffcult > 10) {
			diffcult = 10;
		}
		speed = 16f + diffcult * 0.5f;
		genDuration = 80 / speed;
		// Passes the new speed to any child with an MB_UpgradeDiffcult handler.
		BroadcastMessage("MB_UpgradeDiffcult", speed, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Counts other than 1 or 2 leave the current starCount unchanged.
	/// </summary>
	void UpgradeStarAdd(int starCount) {
		if (starCount == 1) {
			this.starCount = 1;
		} else if (starCount == 2) {
			this.starCount = 2;
		}
	}

	public IStage Init(bool leftOrRight, Camera ca, Text topText, Text bottomText, int diffcult, GameTimer timer) {
		stageCamera = ca;
		this.leftOrRight = leftOrRight;
		this.topText = topText;
		this.bottomText = bottomText;
		bottomText.text = StageUtils.LoadCtrlDesc(this, leftOrRight);
		stageBorder.Init(transform, StageUtils.GetLayerUntouch(leftOrRight), ca.backgroundColor);
		GameStageBorder.SetCameraSize(ca);
		gameTimer = timer;
		UpgradeDiffcult(diffcult);
		// From here on the timer drives difficulty and bird variety.
		timer.onUpgrade = UpgradeDiffcult;
		timer.onStarAdd = UpgradeStarAdd;

		genTimer = 0;

		stageBorder.leftBorder.GetComponent<BoxCollider2D>().enabled = true;
		stageBorder.rightBorder.GetComponent<BoxCollider2D>().enabled = true;
		stageBorder.topBorder.GetComponent<BoxCollider2D>().enabled = true;
		// Only the bottom edge has no active collider.
		stageBorder.bottomBorder.GetComponent<BoxCollider2D>().enabled = false;

		StageUtils.SetLayer2All(leftOrRight, tower);

		shootCDTimer = .5f;

		return this;
	}

	public void StartGame() {
		isStartGame = true;
	}

	public void StopGame() {
		isStartGame = false;
	}

	void Start() {
	}

	void Update() {
		if (StageUtils.IsStageStop(this)) {
			return;
		}

		genTimer -= Time.deltaTime;
		if (genTimer < 0) {
			_CreateEnemy();

			// About one time in three, a second enemy follows between a third and a half of
			// genDuration later. Targeting the tween at this lets Respawn kill it.
			if (Random.Range(0, 100) < 33) {
				var tween = DOVirtual.DelayedCall(Random.Range(genDuration / 3, genDuration / 2), () => {
					_CreateEnemy();
				});
				tween.SetTarget(this);
			}

			genTimer = genDuration;
		}

		shootCDTimer -= Time.deltaTime;
		if (shootCDTimer < 0) {
			// Adding, not resetting, keeps the overshoot so the 0.75 s rhythm doesn't drift. The
			// first shot comes 0.5 s after Init or Respawn.
			shootCDTimer += 0.75f;
			_CreateBullet();
		}
	}

	void _CreateBullet() {
		var bullet = Instantiate(bulletType);
		bullet.transform.parent = bulletsNode;
		bullet.transform.name = "Bullet";
		bullet.transform.position = shooter.transform.GetChild(0).transform.position;
		StageUtils.SetLayer(leftOrRight, bullet);

		bullet.GetComponent<BirdShooterBullet>().Init(this, leftOrRight, shooter.transform.up);

		SoundCtrl.instance.PlayBirdShoot();
	}

	GameObject _CreateBird() {
		// With one star the index comes from Choose with two arguments, with two stars from three.
		// Any other count always uses birdType[0].
		if (this.starCount == 1) {
			return Instantiate(birdType[AlralioRandom.Choose(50, 40)]);
		} else if (this.starCount == 2) {
			return Instantiate(birdType[AlralioRandom.Choose(50, 25, 25)]);
		} else {
			return Instantiate(birdType[0]);
		}
	}

	void _CreateEnemy() {
		// Spawns stay 100 units inside the top and bottom edges, 20 units past the right edge.
		float t = top - 100;
		float b = bottom + 100;
		if (AlralioRandom.ChooseInTwo(50, 50)) {
			float y = Random.Range(b, t);
			GameObject bird = _CreateBird();
			bird.transform.parent = transform;
			bird.transform.name = "Bird";
			bird.transform.position = new Vector3(right + 20, y, 0);
			StageUtils.SetLayer2(leftOrRight, bird);
			bird.GetComponent<Bird>().Init(this, speed, leftOrRight);

			// The pair's second bird is 75 higher, clamped to the same upper limit.
			float y2 = y + 75;
			if (y2 > t) {
				y2 = t;
			}
			GameObject bird2 = _CreateBird();
			bird2.transform.parent = transform;
			bird2.transform.name = "Bird";
			bird2.transform.position = new Vector3(right + 20, y2, 0);
			StageUtils.SetLayer2(leftOrRight, bird2);
			bird2.GetComponent<Bird>().Init(this, speed, leftOrRight);
		} else {
			GameObject bird = _CreateBird();
			bird.transform.parent = transform;
			bird.transform.name = "Bird";
			float y = Random.Range(b, t);
			bird.transform.position = new Vector3(right + 20, y, 0);
			StageUtils.SetLayer2(leftOrRight, bird);
			bird.GetComponent<Bird>().Init(this, speed, leftOrRight);
		}
	}

	public void Respawn() {
		shootCDTimer = .5f;

		for (int i = 0; i < transform.childCount; i++) {
			// Only children named "Bird" are removed, which matches the name given at spawn.
			if (transform.GetChild(i).name == "Bird") {
				DestroyObject(transform.GetChild(i).gameObject);
			}
		}

		for (int i = 0; i < bulletsNode.childCount; i++) {
			DestroyObject(bulletsNode.GetChild(i).gameObject);
		}

		isOver = false;

		CancelInvoke();

		gameTimer.Resume();

		// Also cancels the delayed extra enemy spawns scheduled in Update.
		DOTween.Kill(this);
	}
}
