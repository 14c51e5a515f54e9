/*
 * Runs one cell of the memory board. The cell draws four thin border quads around itself and shows
 * either a numbered texture or, as a decoy, nothing at all. It reacts to taps by asking its
 * StageMemory which number is wanted next. StageMemory calls Init first, then SetNumber or
 * Unvisual, and later HideNumber and ShowAnswer. Update runs a two-phase animation on one shared
 * timer: the number fades out over fadeTime, then the blank cell fades in over appearTime.
 */
using UnityEngine;
using System;
using UnityEngine.EventSystems;

public class MemoryGrid : MonoBehaviour, IPointerDownHandler, IPointerUpHandler{

	public Texture[] numberTex;
	public Texture unknown;
	
	/// <summary>
	/// Init fills this in the order top, bottom, left, right, and every colour change walks all
	/// four, so Init must run before any other method here.
	/// </summary>
	Quad[] borders;
	
	/// <summary>
	/// -1 marks a decoy. Order and Reverse answer arrays hold only 0..numberCount-1, so a tap on a
	/// decoy there always counts as wrong.
	/// </summary>
	public int number {get; private set;}
	StageMemory stage;
	
	/// <summary>
	/// fadeTime matches the 1 s mark at which StageMemory.Update calls HideNumber, so the fade ends
	/// at about the time memory time runs out.
	/// </summary>
	public const float fadeTime = 1f;
	public const float appearTime = 0.5f;
	
	/// <summary>
	/// fade and appear run one after the other and share timer. Fade hands over to appear once
	/// timer drops below zero.
	/// </summary>
	bool fade = false;
	bool appear = false;
	float timer = 0f;
	
	/// <summary>
	/// Set once this cell is tapped correctly, so later taps cannot advance the answer position a
	/// second time.
	/// </summary>
	bool rightClick = false;
	public void Init( StageMemory s ){

		stage = s;
		GetComponent<Quad>().material.color = Color.white;
		
		number = -1;
		
		// Borders are 1 unit thick and centred half a unit inside the edge. For a 60-wide cell,
		// width is 59, so the top border sits at y = 29.5, spans 60 and covers y 29 to 30.
		float width = GetComponent<Quad>().width - 1f;
		float height = GetComponent<Quad>().height - 1f;

		borders = new Quad[4];


		GameObject topBorder = new GameObject();
		topBorder.layer = gameObject.layer;
		topBorder.transform.parent = transform;
		topBorder.transform.localPosition = new Vector3(0f, height / 2f, 0f);
		topBorder.transform.localScale = new Vector3(1f, 1f, 1f);
		topBorder.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
		Quad topBorderQuad = topBorder.AddComponent<Quad>();
		topBorderQuad.width = width + 1f;
		topBorderQuad.height = 1f;
		topBorderQuad.material.color = StageUtils.styleColors[StageUtils.StyleDisable];
		borders[0] = topBorderQuad;


		GameObject bottomBorder = new GameObject();
		bottomBorder.layer = gameObject.layer;
		bottomBorder.transform.parent = transform;
		bottomBorder.transform.localPosition = new Vector3(0f, -height / 2f, 0f);
		bottomBorder.transform.localScale = new Vector3(1f, 1f, 1f);
		bottomBorder.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
		Quad bottomBorderQuad = bottomBorder.AddComponent<Quad>();
		bottomBorderQuad.width = width + 1f;
		bottomBorderQuad.height = 1f;
		bottomBorderQuad.material.color = StageUtils.styleColors[StageUtils.StyleDisable];
		borders[1] = bottomBorderQuad;

		GameObject leftBorder = new GameObject();
		leftBorder.layer = gameObject.layer;
		leftBorder.transform.parent = transform;
		leftBorder.transform.localPosition = new Vector3(-width / 2f, 0f, 0f);
		leftBorder.transform.localScale = new Vector3(1f, 1f, 1f);
		leftBorder.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
		Quad leftBorderQuad = leftBorder.AddComponent<Quad>();
		leftBorderQuad.width = 1f;
		leftBorderQuad.height = height + 1f;
		leftBorderQuad.material.color = StageUtils.styleColors[StageUtils.StyleDisable];
		borders[2] = leftBorderQuad;


		GameObject rightBorder = new GameObject();
		rightBorder.layer = gameObject.layer;
		rightBorder.transform.parent = transform;
		rightBorder.transform.localPosition = new Vector3(width / 2f, 0f, 0f);
		rightBorder.transform.localScale = new Vector3(1f, 1f, 1f);
		rightBorder.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
		Quad rightBorderQuad = rightBorder.AddComponent<Quad>();
		rightBorderQuad.width = 1f;
		rightBorderQuad.height = height + 1f;
		rightBorderQuad.material.color = StageUtils.styleColors[StageUtils.StyleDisable];
		borders[3] = rightBorderQuad;
	}
	
	public void SetNumber( int number ){
		this.number = number;
		GetComponent<Quad>().material.mainTexture = numberTex[number];
		GetComponent<Quad>().material.color = StageUtils.styleColors[StageUtils.StyleNormal];
		Array.ForEach(borders, b => b.material.color = StageUtils.styleColors[StageUtils.StyleNormal]);
	}
	
	/// <summary>
	/// Only arms the animation, and Update does the colour work. Decoys are hidden too, and this is
	/// what first makes them visible, in the appear phase.
	/// </summary>
	public void HideNumber(){
		fade = true;
		timer = fadeTime;
	}
	
	/// <summary>
	/// A decoy starts fully transparent with the unknown texture, so during memory time only the
	/// numbered cells can be seen.
	/// </summary>
	public void Unvisual(){
		GetComponent<Quad>().material.mainTexture = unknown;
		GetComponent<Quad>().material.color = new Color(0f, 0f, 0f, 0f);
		Array.ForEach(borders, b => b.material.color = new Color(0f, 0f, 0f, 0f));
	}
	
	/// <summary>
	/// Called when question time runs out. Numbered cells show their texture again and decoys turn
	/// transparent.
	/// </summary>
	public void ShowAnswer(){
		
		if( number >= 0 ){
			GetComponent<Quad>().material.mainTexture = numberTex[number];
			GetComponent<Quad>().material.color = StageUtils.styleColors[StageUtils.StyleNormal];
			Array.ForEach(borders, b => b.material.color = StageUtils.styleColors[StageUtils.StyleNormal]);
		}
		else{
			GetComponent<Quad>().material.color = new Color(0f, 0f, 0f, 0f);
			Array.ForEach(borders, b => b.material.color = new Color(0f, 0f, 0f, 0f));
		}
	}

	/// <summary>
	/// Scheduled 0.3 s after a wrong tap. It returns the cell to the hidden look that the appear
	/// phase ends with.
	/// </summary>
	public void ResetColor(){
		GetComponent<Quad>().material.color = StageUtils.styleColors[StageUtils.StyleDisable];
		Array.ForEach(borders, b => b.material.color = StageUtils.styleColors[StageUtils.StyleNormal]);
	}

	public void Update(){
		if( fade ){
			timer -= Time.deltaTime;
			
			if( timer < 0f ){
				GetComponent<Quad>().material.mainTexture = unknown;
				GetComponent<Quad>().material.color = new Color(0f, 0f, 0f, 0f);
				Array.ForEach(borders, b => b.material.color = StageUtils.styleColors[StageUtils.StyleNormal]);
				fade = false;
				appear = true;
				timer = appearTime;
			}
			
			// Decoys skip this. Numbered cells fade from full colour when timer / fadeTime is 1
			// down to alpha 0 when it reaches 0.
			if( number >= 0 ){
				Color color = StageUtils.styleColors[StageUtils.StyleNormal];
				color.a = 0f;
				GetComponent<Quad>().material.color = Color.Lerp(color, StageUtils.styleColors[StageUtils.StyleNormal], timer / fadeTime);
				Array.ForEach(borders, b => b.material.color = StageUtils.styleColors[StageUtils.StyleNormal]);
			}
		}
		
		if( appear ){
			timer -= Time.deltaTime;
			if( timer < 0f ){
				GetComponent<Quad>().material.color = StageUtils.styleColors[StageUtils.StyleDisable];
				Array.ForEach(borders, b => b.material.color = StageUtils.styleColors[StageUtils.StyleNormal]);
				appear = false;
				timer = 0f;
			}
			Color color = new Color(0f, 0f, 0f, 0f);
			// timer / appearTime goes from 1 to 0, so the cell moves from transparent up to
			// styleColors[StageUtils.StyleDisable].
			GetComponent<Quad>().material.color = Color.Lerp(StageUtils.styleColors[StageUtils.StyleDisable], color, timer / appearTime);
			Array.ForEach(borders, b => b.material.color = StageUtils.styleColors[StageUtils.StyleNormal]);
		}
	}
	
	public void OnPointerDown( PointerEventData data){
		// Taps during the memory countdown are ignored so the order cannot be entered while
		// numbers are still shown; so are taps before the next board and after a loss.
		if( stage.inMemoryTime || stage.inRightWait || StageUtils.IsStageStop( stage ) )
			return;
		
		if( rightClick )
			return;

		if( stage.GetReqNumber() == number ){
			// Stops any fade, appear or pending ResetColor still running so the correct colour is
			// not overwritten later.
			fade = false;
			appear = false;
			CancelInvoke("ResetColor");
			// If this tap finishes the board, SetRight schedules the next board 0.3 s later, which
			// is how long this highlight stays visible.
			stage.SetRight();
			GetComponent<Quad>().material.color = StageUtils.styleColors[StageUtils.StyleHighlight];
			Array.ForEach(borders, b => b.material.color = StageUtils.styleColors[StageUtils.StyleHighlight]);
			
			SoundCtrl.instance.PlayRight();
			
			// The texture is restored because after HideNumber the cell shows the unknown texture.
			GetComponent<Quad>().material.mainTexture = numberTex[number];

			rightClick = true;
		}
		else{
			stage.SetWrong();
			
			GetComponent<Quad>().material.color = StageUtils.styleColors[StageUtils.StyleWarning];
			Array.ForEach(borders, b => b.material.color = StageUtils.styleColors[StageUtils.StyleWarning]);
			
			SoundCtrl.instance.PlayWrong();
			
			// Every wrong tap calls SetWrong and schedules its own reset, so each tap counts
			// toward the wrong limit.
			Invoke("ResetColor", 0.3f);
		}
	}

	public void OnPointerUp( PointerEventData data ){
	}
}
