/*
 * Inert IStage: it never starts or ends, Init only keeps the timer and returns itself, and the
 * game-control methods do nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class StageEmpty : MonoBehaviour,IStage {


	GameTimer gameTimer;

	public void Respawn(){

	}

	public bool IsStart(){
		return false;
	}
	public bool IsOver(){
		return false;
	}

	public GameTimer GetTimer(){
		return gameTimer;
	}

	public IStage Init(bool leftOrRight, Camera ca, Text topText, Text bottomText, int diffcult, GameTimer timer){
		gameTimer = timer;
		return this;
	}
	public InputCtrlMode GetInputCtrlMode(){
		return new InputCtrlMode ();
	}
	public void StartGame(){
	}

	public void StopGame(){
	}
	// Update is called once per frame
	void Update () {
	}
}
