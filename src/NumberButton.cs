/*
 * Acts as a keypad button for StageNumber. The first character of the GameObject's name picks the
 * action: a digit goes to Input, 'C' to InputClear and 'E' to InputEnter. The sprite takes the
 * highlight colour while pressed and gets its normal colour back on release.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class NumberItem{
	public List< GameObject > numberList = new List< GameObject >();
}

public class NumberButton :MonoBehaviour, IPointerDownHandler, IPointerUpHandler{
	
	public StageNumber stage;
	
	void Awake () {
		GetComponent<SpriteRenderer>().color = StageUtils.styleColors[StageUtils.StyleNormal2nd];
	}
	
	public void OnPointerDown( PointerEventData data ){
		SoundCtrl.instance.PlayButtonClick();
		
		if( name[0] >= '0' && name[0] <='9' ){
			// Subtracting '0' turns the character into its digit, so '7' gives 7.
			stage.Input( name[0] - '0' );
		}
		else if( name[0] == 'C' ){
			stage.InputClear();
		}
		else if( name[0] == 'E' ){
			stage.InputEnter();
		}
		
		SpriteRenderer sprite = GetComponent<SpriteRenderer>();
		Color c = StageUtils.styleColors[StageUtils.StyleHighlight2];
		GetComponent<SpriteRenderer>().color = c;
		sprite.color = c;
	}
	
	public void OnPointerUp( PointerEventData data ){
		GetComponent<SpriteRenderer>().color = StageUtils.styleColors[StageUtils.StyleNormal2nd];
	}
}
