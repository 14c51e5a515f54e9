/*
 * Runs the memory-grid stage. Each board places numberCount numbered cells at random free spots on
 * a gridCount × gridCount layout and may add decoys. The numbers are shown for memoryTime, then
 * the player must tap them in the order held in answerArray within questionTime. MemoryGrid cells
 * report back through SetRight and SetWrong. Update drives both phases and ends the stage when
 * time runs out or wrongCounter reaches wrongCount. Init must run before StartGame. Star upgrades
 * store next* values that take effect when _CreateNumbers builds the next board.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class StageMemory : MonoBehaviour, IStage{
	public enum Mode{
		Order,//順番に見つける
		Reverse,//逆順に見つける
		Disorder,//正しい位置を見つける
	}
	
	public Mode mode = Mode.Order;
	
	public int gridCount;
	public int numberCount = 5;
	/// <summary>
	/// 0 adds no decoys, 1 adds a few random decoys, and any value above 1 puts a decoy in every
	/// free cell.
	/// </summary>
	public int interfere = 0;
	
	/// <summary>
	/// The orign* values keep the setup from Init, so each star upgrade is worked out from that
	/// setup and does not stack on the previous one.
	/// </summary>
	public int orignInterfere = 0;
	public Mode orignMode = Mode.Order;
	public int orignNumberCount;
	/// <summary>
	/// Copied into numberCount, gridCount and wrongCount at the start of each board, so upgrades
	/// never resize a board already in play.
	/// </summary>
	public int nextNumberCount;
	public int nextGridCount;
	
	bool leftOrRight;
	Camera stageCamera;

	public GameObject gridType;
	
	List<GameObject> grids = new List<GameObject>();
	
	/// <summary>
	/// Half extents of the 350 × 350 board. Init sizes the camera to 370 × 370 to leave a margin.
	/// </summary>
	const int halfWidth = 175;
	const int halfHeight = 175;
	
	int diffcult = 0;
	Text topText;
	Text bottomText;
	
	bool isOver = false;
	public bool inMemoryTime{get;private set;}
	
	float questionTime;
	float memoryTime;
	
	float curTimer;
	
	bool isStartGame = false;
	
	public bool IsStart(){
		return isStartGame;
	}

	public bool IsOver(){
		return isOver;
	}
	
	GameTimer gameTimer;
	public GameTimer GetTimer(){
		return gameTimer;
	}
	
	public InputCtrlMode GetInputCtrlMode(){
		return new InputCtrlMode();
	}
	
	public bool inRightWait{get;private set;}
	
	/// <summary>
	/// answerArray[k] is the cell number wanted at step k, and curAnswerPos is the step reached so
	/// far.
	/// </summary>
	int[] answerArray;
	int curAnswerPos;
	
	int wrongCounter = 0;
	
	int wrongCount = 3;
	int nextWrongCount;
	int orignWrongCount;
	
	const float waitTime = 0.3f;
	
	/// <summary>
	/// After the last step the board counts as complete and adds a score. inRightWait then blocks
	/// taps until _Next builds a new board waitTime later.
	/// </summary>
	public void SetRight(){
		curAnswerPos++;
		if( curAnswerPos >= numberCount ){
			inRightWait = true;
			topText.text = string.Format("{0}", Lang.Get("CompleteOne"));
			gameTimer.AddScore();
			Invoke("_Next", waitTime);
		}
		else{
			_ShowFindNumber();
		}
	}
	
	void _Next(){
		inRightWait = false;
		_CreateNumbers();
	}
	
	public void SetWrong(){
		wrongCounter++;
	}
	
	void _ClearNumbers(){
		foreach( GameObject grid in grids ){
			Destroy(grid);
		}
		grids.Clear();
	}
	
	/// <summary>
	/// Rebuilds the board and restarts the memory phase. This is the only place the next* values
	/// are applied.
	/// </summary>
	void _CreateNumbers(){
		_ClearNumbers();
		
		numberCount = nextNumberCount;
		gridCount = nextGridCount;
		wrongCount = nextWrongCount;
		wrongCounter = 0;

		float padding = 10f;
		// 350 / gridCount is integer division. gridCount 6 gives 58, so cells are 48 wide on a 58
		// step and the first centre is -175 + 24 = -151.
		float width = 350 / gridCount - padding;
		
		bool[] usedCells = new bool[gridCount * gridCount];
		
		for( int i=0; i<numberCount; ++i ){
			
			// usedCells is shared with the decoy code below, and the interfere > 1 branch places
			// decoys only in cells not marked in it.
			int cell = StageUtils.RandomPick(usedCells);
			
			// Cells are numbered row by row, with y growing downward from the top edge. With
			// gridCount 5, cell 12 is column 2, row 2.
			int x = cell % gridCount;
			int y = cell / gridCount;
			
			float posX = -halfWidth + (x) * (width + padding) + width / 2f;
			float posY = halfHeight - (y) * (width + padding) - width / 2f;
			
			GameObject grid = Instantiate(gridType);
			
			grid.transform.parent = transform;
			grid.transform.position = new Vector3(posX, posY, 0f);
			grid.GetComponent<Quad>().width = width;
			grid.GetComponent<Quad>().height = width;
			grid.GetComponent< BoxCollider2D >().size = new Vector2( width , width );
			
			StageUtils.SetLayer(leftOrRight, grid);

			grid.GetComponent<MemoryGrid>().Init(this);
			// Cell i shows number i. The order the player must follow is kept only in answerArray.
			grid.GetComponent<MemoryGrid>().SetNumber( i );

			grids.Add(grid);
		}

		if( interfere == 1 ){
			int restSpace = gridCount * gridCount - numberCount;
			if( restSpace > 0 ){
				// Unity's int Random.Range excludes the maximum and returns the minimum when both
				// are equal. 5 numbers give Range(2, 2) = 2 decoys, and 9 numbers give 4 or 5. The
				// count is then capped at half the free cells plus one.
				int decoyCount = Random.Range(numberCount / 3 + 1, numberCount / 3 * 2);
				decoyCount = Mathf.Min(restSpace / 2 + 1, decoyCount);
				
				while( decoyCount > 0 ){
					decoyCount--;
					
					int cell = StageUtils.RandomPick(usedCells);
					
					int x = cell % gridCount;
					int y = cell / gridCount;

					float posX = -halfWidth + (x) * (width + padding) + width / 2f;
					float posY = halfHeight - (y) * (width + padding) - width / 2f;
					
					GameObject grid = Instantiate(gridType);
					
					grid.transform.parent = transform;
					grid.transform.position = new Vector3(posX, posY, 0f);
					grid.GetComponent<Quad>().width = width;
					grid.GetComponent<Quad>().height = width;
					grid.GetComponent< BoxCollider2D >().size = new Vector2( width , width );
					
					StageUtils.SetLayer(leftOrRight, grid);

					grid.GetComponent<MemoryGrid>().Init(this);
					grid.GetComponent<MemoryGrid>().Unvisual();
					
					grids.Add(grid);
				}
			}
		}
		else if( interfere > 1 ){

			int numberRange = gridCount * gridCount;
			
			for( int i=0; i<numberRange; ++i ){
				if( usedCells[i] )
					continue;

				int x = i % gridCount;
				int y = i / gridCount;

				float posX = -halfWidth + (x) * (width + padding) + width / 2f;
				float posY = halfHeight - (y) * (width + padding) - width / 2f;
				
				GameObject grid = Instantiate(gridType);
				
				grid.transform.parent = transform;
				grid.transform.position = new Vector3(posX, posY, 0f);
				grid.GetComponent<Quad>().width = width;
				grid.GetComponent<Quad>().height = width;
				grid.GetComponent< BoxCollider2D >().size = new Vector2( width , width );
				
				StageUtils.SetLayer(leftOrRight, grid);

				grid.GetComponent<MemoryGrid>().Init(this);
				grid.GetComponent<MemoryGrid>().Unvisual();
				
				grids.Add(grid);
			}
		}
		
		curAnswerPos = 0;
		answerArray = new int[numberCount];
		if( mode == Mode.Order ){
			for( int i=0; i<numberCount; ++i ){
				answerArray[i] = i;
			}
		}
		else if( mode == Mode.Reverse ){
			// Reverse mode picks descending or ascending order at random, each with a one-in-two
			// chance.
			if( Random.Range(0, 2) == 0 ){
				for( int i=0; i<numberCount; ++i ){
					answerArray[i] = numberCount - i - 1;
				}
			}
			else{
				for( int i=0; i<numberCount; ++i ){
					answerArray[i] = i;
				}
			}
		}
		else if( mode == Mode.Disorder ){
			answerArray = StageUtils.CreateDisorderArray(numberCount);
		}
		
		// startHideNumber is cleared so Update starts the fade only once per board.
		inMemoryTime = true;
		curTimer = memoryTime;
		bottomText.text = Lang.Get("MemoryNumber");
		wrongCounter = 0;
		startHideNumber = false;

		GameMain.inst.HideDescSmall(leftOrRight);
	}
	
	/// <summary>
	/// Chooses the stronger setup for one or two stars from the starting mode and interfere level.
	/// The grid size applies from the next board.
	/// </summary>
	void UpgradeStarAdd(int starCount){
		// Each branch matches one starting pair. A starting setup not listed here, or a starCount
		// other than 1 or 2, leaves mode, interfere and the next sizes unchanged.
		if( orignInterfere == 0 && orignMode == Mode.Order ){
			if( starCount == 1 ){
				interfere = 1;
				mode = Mode.Order;
				nextGridCount = 5;
				wrongCount = 3;
			}
			else if( starCount == 2 ){
				interfere = 2;
				mode = Mode.Order;
				nextGridCount = 5;
				wrongCount = 3;
				nextNumberCount = orignNumberCount + 1;
			}
		}
		else if( orignInterfere == 1 && orignMode == Mode.Order ){
			if( starCount == 1 ){
				interfere = 2;
				mode = Mode.Order;
				nextGridCount = 5;
				wrongCount = 3;
			}
			else if( starCount == 2 ){
				interfere = 2;
				mode = Mode.Order;
				nextGridCount = 6;
				wrongCount = 3;
				nextNumberCount = orignNumberCount + 1;
			}
		}
		else if( orignInterfere == 2 && orignMode == Mode.Order ){
			if( starCount == 1 ){
				interfere = 2;
				mode = Mode.Disorder;
				nextGridCount = 5;
				wrongCount = 3;
			}
			else if( starCount == 2 ){
				interfere = 2;
				mode = Mode.Disorder;
				nextGridCount = 6;
				wrongCount = 3;
				nextNumberCount = orignNumberCount + 1;
			}
		}
		else if( orignInterfere == 0 && orignMode == Mode.Disorder ){
			if( starCount == 1 ){
				interfere = 1;
				mode = Mode.Disorder;
				nextGridCount = 5;
				wrongCount = 3;
			}
			else if( starCount == 2 ){
				interfere = 2;
				mode = Mode.Disorder;
				nextGridCount = 5;
				wrongCount = 3;
				nextNumberCount = orignNumberCount + 1;
			}
		}
		else if( orignInterfere == 1 && orignMode == Mode.Disorder ){
			if( starCount == 1 ){
				interfere = 2;
				mode = Mode.Disorder;
				nextGridCount = 5;
				wrongCount = 3;
			}
			else if( starCount == 2 ){
				interfere = 2;
				mode = Mode.Disorder;
				nextGridCount = 6;
				wrongCount = 3;
				nextNumberCount = orignNumberCount + 1;
			}
		}
		else if( orignInterfere == 2 && orignMode == Mode.Disorder ){
			if( starCount == 1 ){
				interfere = 2;
				mode = Mode.Disorder;
				nextGridCount = 6;
				wrongCount = 3;
			}
			else if( starCount == 2 ){
				interfere = 2;
				mode = Mode.Disorder;
				nextGridCount = 6;
				wrongCount = 3;
				nextNumberCount = orignNumberCount + 1;
			}
		}

		// The wrong allowance is rebuilt from the starting one. For example, 3, plus one for
		// interfere above 1, plus one for a mode other than Order, gives 5 from the next board on.
		nextWrongCount = orignWrongCount;
		if( interfere > 1 )
			nextWrongCount++;
		if( mode != Mode.Order )
			nextWrongCount++;
	}
	
	void UpgradeDiffcult( int diffcultAdd ){
		diffcult += diffcultAdd;
		if( diffcult > 10 ) diffcult = 10;
		
		// Difficulty is capped at 10. With 5 numbers, difficulty 0 gives 15 s to memorise and 12.5
		// s to answer, and difficulty 10 gives 10 s and 7.5 s. Both use numberCount as it stands
		// at the time of the call.
		float memoryTimePerNumber = 3f - diffcult * 0.1f;
		memoryTime = memoryTimePerNumber * numberCount;
		
		float questionTimePerNumber = 2.5f - diffcult * 0.1f;
		questionTime = questionTimePerNumber * numberCount;
	}
	
	public IStage Init( bool leftOrRight, Camera ca, Text topText, Text bottomText, int diffcult, GameTimer timer ){
		this.stageCamera = ca;
		this.leftOrRight = leftOrRight;
		this.topText = topText;
		this.bottomText = bottomText;

		GameStageBorder.SetCameraSizeFixSizeNoButton(ca, halfWidth * 2 + 20, halfHeight * 2 + 20, 140f, 125f);

		bottomText.text = Lang.Get("MemoryNumber");
		topText.text = string.Empty;
		
		gameTimer = timer;
		timer.onUpgrade = UpgradeDiffcult;
		timer.onStarAdd = UpgradeStarAdd;
		timer.timeAsScore = false;

		// Runs before the orign* values are stored, so the times use the numberCount set on the
		// component.
		UpgradeDiffcult( diffcult );
		
		orignInterfere = interfere;
		orignMode = mode;
		
		nextNumberCount = orignNumberCount = numberCount;
		nextGridCount = gridCount;
		// Starting allowance: 7 or more numbers allow 5 wrong taps, 6 numbers allow 4, and fewer
		// allow 3.
		if( numberCount >= 7 )
			orignWrongCount = 5;
		else if( numberCount >= 6 )
			orignWrongCount = 4;
		else
			orignWrongCount = 3;
		
		nextWrongCount = orignWrongCount;
		if( interfere > 1 )
			nextWrongCount++;
		if( mode != Mode.Order )
			nextWrongCount++;
		
		wrongCount = nextWrongCount;

		return this;
	}
	
	public void StartGame(){
		isStartGame = true;
		_CreateNumbers();
	}
	
	public void StopGame(){
		isStartGame = false;
	}
	
	void _ShowFindNumber(){

		// GetReqNumber() + 1 is shown, so cell 0 appears to the player as 1.
		bottomText.text = Lang.Get("FindNumber") + "  <color=#" + StageUtils.GetStyleColorStr(StageUtils.StyleHighlight) + ">" + ( GetReqNumber() + 1 ).ToString() + "</color>";

		string html = "<color=#" + StageUtils.GetStyleColorStr(StageUtils.StyleHighlight2) + ">" + Lang.Get("FindNumber") + "  <color=#" + StageUtils.GetStyleColorStr(StageUtils.StyleHighlight) + "><size=65>" + ( GetReqNumber() + 1 ).ToString() + "</size></color></color>";
		GameMain.inst.ShowDescSmall(leftOrRight, html);			
	}
	
	/// <summary>
	/// Reads answerArray[curAnswerPos], so it is valid only until the last step completes.
	/// MemoryGrid checks inRightWait first, which keeps it from calling this once curAnswerPos
	/// reaches numberCount.
	/// </summary>
	public int GetReqNumber(){
		return answerArray[curAnswerPos];
	}

	bool startHideNumber = false;
	void Update(){
		if( StageUtils.IsStageStop( this ) ) return;
		
		curTimer -= Time.deltaTime;
		
		if( inMemoryTime ){
			// At 1 s left every cell starts its 1 s fade, so the numbers vanish as memory time
			// ends and the decoys then appear.
			if( curTimer <= 1f && startHideNumber == false ){
				startHideNumber = true;
				foreach( GameObject grid in grids ){
					grid.GetComponent<MemoryGrid>().HideNumber();
				}
			}
			
			
			// From here the same curTimer counts down questionTime for the answering phase.
			if( curTimer < 0f ){
				inMemoryTime = false;
				curTimer = questionTime;
				_ShowFindNumber();
			}

			topText.text = string.Format("{1}{0}", StageUtils.TimeToStr(curTimer), Lang.Get("MemoryTime"));
		}
		else{
			// Running out of question time ends the stage and shows every number again.
			if( curTimer < 0f ){
				isOver = true;
				
				foreach( GameObject grid in grids )
					grid.GetComponent<MemoryGrid>().ShowAnswer();

				GameMain.inst.CameraLose(leftOrRight);
				gameTimer.Stop();
			}
			
			// During the short wait after a completed board, the top text keeps its completion
			// message.
			if( inRightWait ) return;
			
			string wrong = string.Format("{0}<color=#" + StageUtils.GetStyleColorStr(StageUtils.StyleHighlight) + ">{1}/{2}</color>", Lang.Get("WrongCount"), wrongCounter, wrongCount);
			string timeS;
			// Under 4 s the time is drawn in the highlight colour.
			if( curTimer > 3.999f )
				timeS = string.Format("{1}{0}", StageUtils.TimeToStr(curTimer), Lang.Get("TimeLimit"));
			else
				timeS = string.Format("{1}<color=#" + StageUtils.GetStyleColorStr(StageUtils.StyleHighlight) + ">{0}</color>", StageUtils.TimeToStr(curTimer), Lang.Get("TimeLimit"));

			topText.text = wrong + "  " + timeS;

			// Checked after the text update, so the text shows the final count, for example 3/3,
			// when the stage ends.
			if( wrongCounter >= wrongCount ){
				GameMain.inst.CameraLose(leftOrRight);
				isOver = true;
				gameTimer.Stop();
			}
		}
	}
	
	public void Respawn(){
		isOver = false;
		gameTimer.Resume();
		// CancelInvoke drops every pending Invoke on this component, including a scheduled _Next.
		CancelInvoke();
	}
}
