/*
 * Runs one side's shooter stage: Init builds the border, sets difficulty, hooks the timer's
 * upgrade and star callbacks, and spawns the player ship. Once StartGame sets the start flag,
 * Update spends a distance budget as enemies fall and spawns a new row of enemies and rocks each
 * time it runs out. Enemies, rocks, bullets and items are parented here under fixed names, which
 * both the collision handlers and Respawn match on. SetLose and Respawn end and restart a round,
 * and DOTween calls targeted at this object are cancelled on loss or disable.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class StageSpace : MonoBehaviour, IStage {

	GameStageBorder stageBorder = new GameStageBorder();
	[HideInInspector]
	public bool leftOrRight;

	Camera stageCamera;

	public GameObject[] stoneType;
	public GameObject playerType;
	public GameObject[] enemy0Type;
	public GameObject[] enemy1Type;
	public GameObject[] enemy2Type;
	public GameObject[] enemyBossType;
	public GameObject[] itemType;
	public GameObject explodeEffect;
	public GameObject hitEffect;
	public float top {
		get { return stageBorder.top; }
	}
	public float left {
		get { return stageBorder.left; }
	}
	public float right { 
		get { return stageBorder.right; }
	}
	public float bottom {
		get { return stageBorder.bottom; }
	}

	public void CreateExplode(Vector2 position){
		var effect = GameObject.Instantiate (explodeEffect);
		StageUtils.SetLayer (leftOrRight, effect);
		effect.transform.parent = this.transform;
		effect.transform.position = new Vector3 (position.x, position.y, -0.01f);
	}
	public void CreateHit(Vector2 position){
		var effect = GameObject.Instantiate (hitEffect);
		StageUtils.SetLayer (leftOrRight, effect);
		effect.transform.parent = this.transform;
		effect.transform.position = new Vector3 (position.x, position.y, -0.01f);
	}
	/// <summary>
	/// force always drops an item; otherwise the roll is 8 in 100 while the player holds an
	/// upgraded weapon and 15 in 100 with the basic one. The spawn waits 0.15 s and rechecks the
	/// player, since the ship may have been destroyed meanwhile.
	/// </summary>
	public void CreateItem(Vector2 position, bool force){
		if (playerShip == null) {
			return;
		}
		if (force || (playerShip.GetComponent<PlayerShip> ().curType > 0 && Random.Range (0, 100) < 8) || (playerShip.GetComponent<PlayerShip> ().curType == 0 && Random.Range(0, 100) < 15)) {
			DOVirtual.DelayedCall (0.15f, () => {
				if (playerShip == null) {
					return;
				}
				var res = GameObject.Instantiate (itemType [Random.Range (0, itemType.Length)]);
				res.transform.parent = this.transform;
				res.transform.name = "Item";
				res.transform.position = position;
				res.GetComponent<SpaceItem> ().Init (this);
			}).SetTarget (this);
		}
	}
	public void CreateExplodeBig(Vector2 position){
		// Four explosions scattered by −15 to 14 units on each axis, two now and two after 0.15 s
		// and 0.25 s.
		CreateExplode (position + new Vector2 (Random.Range(-15, 15), Random.Range(-15, 15)));
		CreateExplode (position + new Vector2 (Random.Range(-15, 15), Random.Range(-15, 15)));
		DOVirtual.DelayedCall (0.25f, () => {
			CreateExplode (position + new Vector2 (Random.Range(-15, 15), Random.Range(-15, 15)));
		}).SetTarget(this);
		DOVirtual.DelayedCall (0.15f, () => {
			CreateExplode (position + new Vector2 (Random.Range(-15, 15), Random.Range(-15, 15)));
		}).SetTarget(this);
	}

	void OnDisable(){
		DOTween.Kill (this);
	}


	/// <summary>
	/// EnemyShip passes true when one reaches the bottom and PlayerShip passes false when it is
	/// hit, leaving 1.25 s for the explosion before IsOver reports true; the timer stops either
	/// way, and killing this object's tweens drops pending items and explosions.
	/// </summary>
	public void SetLose(bool atOnce){
		GameMain.inst.CameraLose (leftOrRight);
		DOTween.Kill (this);
		if (atOnce) {
			isOver = true;
			gameTimer.Stop ();
		} else {
			Invoke ("_SetLoseDelay", 1.25f);
			gameTimer.Stop ();
		}
	}
	void _SetLoseDelay(){
		isOver = true;
	}
	public float GetBottom(){
		return bottom;
	}
	public bool useButton = true;
	public bool IsStart(){
		return isStartGame;
	}
	public bool IsOver(){
		return isOver;
	}
	public GameTimer GetTimer(){
		return gameTimer;
	}
	bool isOver = false;
	int diffcult = 0;

	Text topText;
	Text bottomText;
	GameTimer gameTimer;

	float enemySpeed = 0;

	bool tipsShown = false;
	bool tipsInShow = false;
	bool isStartGame = false;
	GameObject playerShip;

	/// <summary>
	/// Distance left before the next row; Update subtracts enemySpeed per second and adds GEN_DIS
	/// after each spawn, so rows stay 30.8 units apart whatever the speed, e.g. one row about every
	/// 1.7 s at enemySpeed 18.
	/// </summary>
	float genDis = 0;
	const float GEN_DIS = 30.8f;


	int starCount = 0;

	/// <summary>
	/// Columns a boss took in the previous row; they stay blocked for one more row, and while any
	/// is set no new boss can appear.
	/// </summary>
	bool[] __disablePos;
	private void _CreateEnemy(){

		int c = 12;
		if (__disablePos == null) {
			__disablePos = new bool[c];
		}

		// The stage is split into 12 columns: if right − left were 384, colWidth would be 32 and
		// column i would be centred at left + 16 + 32i.
		float colWidth = (right - left) / c;
		float start = left + colWidth / 2;

		bool[] ctmp = new bool[c];
		bool hadDisable = false;
		for(int i=0;i<c;i++){
			if (__disablePos [i]) {
				hadDisable = true;
				ctmp [i] = true;
			}
		}
		for (int i = 0; i < c; i++) {
			__disablePos [i] = false;
		}
		//tmp数组是本次生成需要设定为占用的空位列表

		int tmpEnemyCount = 0;
		// A boss needs starCount 2, no boss in the last row, and a roll under 12 + diffcult/2
		// percent (17% at difficulty 10); x is 4 to 8, and the boss sits between columns x and
		// x+1, 15.4 units higher, blocking both.
		if (starCount >= 2 && !hadDisable && Random.Range (0, 100) < (12 + diffcult * 0.5f)) {
			int x = Random.Range (4, c - 3);
			var perfab = enemyBossType [Random.Range (0, enemyBossType.Length)];
			var res = GameObject.Instantiate (perfab);
			res.transform.parent = this.transform;
			res.transform.name = "EnemyShip";
			res.transform.position = new Vector3 (start + colWidth * (x + 0.5f), top + 20 + 15.4f, 0);
			res.GetComponent<EnemyShip> ().Init (this, enemySpeed);
			res.transform.localScale *= 1.2f;
			ctmp [x] = true;
			ctmp [x+1] = true;
			__disablePos [x] = true;
			__disablePos [x+1] = true;

			if (AlralioProbabilityFloat.FastNewAndTest (5.0f + diffcult * 0.5f, 100.0f)) {
				tmpEnemyCount = Random.Range (2, 4);
			} else if (AlralioProbabilityFloat.FastTest (10 + diffcult * 0.5f)) {
				tmpEnemyCount = Random.Range (1, 3);
			} else {
				tmpEnemyCount = 0;
			}
		} else if (AlralioProbabilityFloat.FastNewAndTest (5.0f + diffcult * 0.5f, 100.0f)) {
			tmpEnemyCount = Random.Range (3, 5);
		} else if (AlralioProbabilityFloat.FastTest (20 + diffcult * 0.5f)) {
			tmpEnemyCount = Random.Range (2, 4);
		} else if (AlralioProbabilityFloat.FastTest (50)) {
			tmpEnemyCount = Random.Range (1, 3);
		} else {
			tmpEnemyCount = 0;
		}
		if (tmpEnemyCount > 0) {
			GameObject[] enemyTypes = enemy0Type;
			if (starCount == 1) {
				enemyTypes = enemy1Type;
			} else if (starCount == 2) {
				enemyTypes = enemy2Type;
			}
			for (int i = 0; i < tmpEnemyCount; i++) {
				// Up to three random columns are tried; if all are taken the enemy is skipped, so
				// a row may hold fewer than tmpEnemyCount.
				int col = Random.Range(0, c);
				if (ctmp [col]) {
					col = Random.Range(0, c);
				}
				if (ctmp [col]) {
					col = Random.Range(0, c);
				}
				if (ctmp [col]) {
					continue;
				}
				var perfab = enemyTypes [Random.Range (0, enemyTypes.Length)];
				var res = GameObject.Instantiate (perfab);
				res.transform.parent = this.transform;
				res.transform.name = "EnemyShip";
				res.transform.position = new Vector3 (start + colWidth * col, top + 20, 0);
				res.GetComponent<EnemyShip> ().Init (this, enemySpeed);
				res.transform.localScale *= 1.2f;
				ctmp [col] = true;
			}
		}

		int stoneCount = 0;
		// One roll chooses the tier, with every threshold raised by 1.5 per difficulty level: at
		// 0, rolls 0–9 give 3–4 rocks, 10–19 give 2–3, 20–69 give 1–2 and the rest none; at 10 the
		// cuts move to 25, 35 and 85.
		int rand = Random.Range (0, 100);
		if (rand < 10 + diffcult * 1.5f) {
			stoneCount = Random.Range (3, 5);
		} else if (rand < 20 + diffcult * 1.5f) {
			stoneCount = Random.Range (2, 4);
		} else if (rand < 70 + diffcult * 1.5f) {
			stoneCount = Random.Range (1, 3);
		} else {
			stoneCount = 0;
		}
		for (int i = 0; i < stoneCount; i++) {
			int col = Random.Range(0, c);
			if (ctmp [col]) {
				col = Random.Range(0, c);
			}
			if (ctmp [col]) {
				col = Random.Range(0, c);
			}
			if (ctmp [col]) {
				continue;
			}
			var perfab = stoneType [Random.Range (0, stoneType.Length)];
			var res = GameObject.Instantiate (perfab);
			res.transform.parent = this.transform;
			res.transform.name = "Stone";
			res.transform.localScale *= 1.2f;
			res.transform.position = new Vector3 (start + colWidth * col, top + 20, 0);
			res.GetComponent<Stone> ().Init (this, enemySpeed);
			ctmp [col] = true;
		}
	}

	/// <summary>
	/// Difficulty caps at 10, so enemySpeed runs from 18 to 35.5; the broadcast reaches every child
	/// with MB_UpgradeDiffcult, updating objects already on screen, and DontRequireReceiver skips
	/// the rest.
	/// </summary>
	void UpgradeDiffcult(int diffcultAdd){
		diffcult += diffcultAdd;
		if (diffcult > 10) {
			diffcult = 10;
		}
		enemySpeed = 18 + diffcult * 1.75f;
		BroadcastMessage ("MB_UpgradeDiffcult", enemySpeed, SendMessageOptions.DontRequireReceiver);
	}
	void UpgradeStarAdd(int starCount){
		if (starCount == 1) {
			this.starCount = 1;
		} else if (starCount == 2) {
			this.starCount = 2;
		}
	}





	public IStage Init(bool leftOrRight, Camera ca, Text topText, Text bottomText, int diffcult, GameTimer timer){
		stageCamera = ca;
		this.leftOrRight = leftOrRight;
		this.topText = topText;
		this.bottomText = bottomText;
		bottomText.text = StageUtils.LoadCtrlDesc (this, leftOrRight);
		// The border must exist before _CreatePlayer, which places the ship from bottom; its
		// colliders are switched off so objects pass the edges and are removed by their own
		// position checks.
		stageBorder.Init(transform, StageUtils.GetLayerUntouch(leftOrRight), ca.backgroundColor);
		GameStageBorder.SetCameraSize (ca);
		stageBorder.topBorder.GetComponent<BoxCollider2D> ().enabled = false;
		stageBorder.bottomBorder.GetComponent<BoxCollider2D> ().enabled = false;
		stageBorder.leftBorder.GetComponent<BoxCollider2D> ().enabled = false;
		stageBorder.rightBorder.GetComponent<BoxCollider2D> ().enabled = false;
		gameTimer = timer;
		UpgradeDiffcult (diffcult);
		timer.onUpgrade = UpgradeDiffcult;
		timer.onStarAdd = UpgradeStarAdd;
		_CreatePlayer ();
		return this;
	}

	void _CreatePlayer(){
		playerShip = GameObject.Instantiate (playerType);
		Vector3 pos;
		pos = new Vector3 ();
		pos.x = 0;
		// 16 above bottom, the same line at which an enemy ends the round.
		pos.y = bottom + 16;
		pos.z = 0;
		playerShip.transform.name = "PlayerShip";
		playerShip.transform.position = pos;
		playerShip.transform.parent = this.transform;
		playerShip.transform.localScale *= 1.2f;
		playerShip.GetComponent<PlayerShip> ().Init (this);

	}
	/// <summary>
	/// genDis 0 makes the next spawn step create a row at once; on the first start only, the tips
	/// hold spawning for 2.5 s, matching the ship's delay before firing.
	/// </summary>
	public void StartGame(){
		genDis = 0;
		if (playerShip != null) {
			playerShip.GetComponent<PlayerShip> ().GameStart ();
		}
		isStartGame = true;
		if (!tipsShown) {
			tipsInShow = true;
			StageUtils.ShowTips (this, leftOrRight);
			Invoke ("_TipsHide", 2.5f);
		}
		tipsShown = true;
	}
	void _TipsHide(){
		tipsInShow = false;
	}
	public void StopGame(){
		CancelInvoke ("_CreateEnemy");
		if (playerShip != null) {
			playerShip.GetComponent<PlayerShip> ().GameStop ();
		}
		isStartGame = false;
	}
	public InputCtrlMode GetInputCtrlMode(){
		var res = new InputCtrlMode ();
		if (useButton) {
			res.type = InputCtrlType.TwoButton;
		} else {
			res.type = InputCtrlType.TouchMoveLR;
		}
		res.onTouchMoveRL = _OnTouchMove;
		res.button0ImageIdx = 0;
		res.button1ImageIdx = 1;
		res.onButton0Press = _OnLeftButtonPressed;
		res.onButton1Press = _OnRightButtonPressed;
		return res;
	}

	// Update is called once per frame
	void Update () {
		if (StageUtils.IsStageStop (this)) {
			return;
		}
		if (!tipsInShow) {
			genDis -= enemySpeed * Time.deltaTime;
			if (genDis < 0) {
				_CreateEnemy ();
				genDis += GEN_DIS;
			}
		}
	}

	float myShipSpeed = 160;

	void _OnLeftButtonPressed(){
		if (StageUtils.IsStageStop (this)) {
			return;
		}
		if(playerShip == null){
			return;
		}
		// Buttons move the ship 160 units per second, and every movement path keeps it 16 units
		// inside the side edges.
		Vector3 pos = playerShip.transform.position + new Vector3 (-Time.deltaTime * myShipSpeed, 0, 0);
		pos.x = Mathf.Clamp (pos.x, left + 16, right - 16);
		playerShip.transform.position = pos;
	}
	void _OnRightButtonPressed(){
		if (StageUtils.IsStageStop (this)) {
			return;
		}
		if(playerShip == null){
			return;
		}
		Vector3 pos = playerShip.transform.position + new Vector3 (Time.deltaTime * myShipSpeed, 0, 0);
		pos.x = Mathf.Clamp (pos.x, left + 16, right - 16);
		playerShip.transform.position = pos;
	}

	void _OnTouchMove(float deltaX){
		if (StageUtils.IsStageStop (this)) {
			return;
		}
		if(playerShip == null){
			return;
		}

		float touchScale = 1;
		Vector3 pos = playerShip.transform.position + new Vector3 (deltaX * touchScale, 0, 0);
		pos.x = Mathf.Clamp (pos.x, left + 16, right - 16);
		playerShip.transform.position = pos;
	}

	public void Respawn(){
		for(int i=0;i<transform.childCount;i++){
			if (transform.GetChild (i).name == "EnemyShip" ||
				transform.GetChild (i).name == "Stone" ||
				transform.GetChild (i).name == "Bullet" || 
				transform.GetChild (i).name == "Item") {
				GameObject.DestroyObject (transform.GetChild (i).gameObject);
			}
		}
		if (playerShip != null) {
			GameObject.DestroyObject (playerShip);
		}
		isOver = false;
		// Drops a pending _SetLoseDelay, so a loss from the last round cannot mark the new one
		// over.
		CancelInvoke ();
		gameTimer.Resume ();
		_CreatePlayer ();
		// Gives the new ship a guaranteed item, dropped from just above the top.
		CreateItem (new Vector2(0, top + 20), true);
	}
}
