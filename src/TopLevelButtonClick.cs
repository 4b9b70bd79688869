/*
 * Runs the top menu: each toggle slides PanelTop between defaultPos and openedPos and fades
 * PanelLevelNumbers. That panel's UIPanel and child colliders stay enabled only while the menu is
 * open. On start it scrolls that panel toward the current level and moves the current level marker
 * onto that level's object.
 */
using UnityEngine;
using System.Collections;

public class TopLevelButtonClick : MonoBehaviour
{
	private bool isOpened;
	
	public Vector3 defaultPos, openedPos;
	
	public static TopLevelButtonClick link;
	
	void Start()
	{	
		link = this;
		
		float currLevelPos = 0f;
	
		// The index is the current level minus one; for example, level 5 gives case 4 and a scroll
		// of 230, and levels 8 to 11 share the furthest offset of 582.
		switch(Main.link.getCurrentLevelNumber()-1)
		{
			case 3: currLevelPos = 100f; break;
			case 4: currLevelPos = 230f; break;
			case 5: currLevelPos = 350f; break;
			case 6: currLevelPos = 480f; break;
			case 7:
			case 8:
			case 9:
			case 10: currLevelPos = 582f; break;
			
			default:
				currLevelPos = 0f;
				break;
		}
		Vector4 clipRange = GameObject.Find("PanelLevelNumbers").GetComponent<UIPanel>().clipRange;
		clipRange.x = currLevelPos;
		// Position and clip range x shift by the same amount in opposite directions, so the
		// clipping window stays over the same area while the content scrolls.
		GameObject.Find("PanelLevelNumbers").transform.localPosition = new Vector3(-currLevelPos, GameObject.Find("PanelLevelNumbers").transform.localPosition.y, -1f);
		GameObject.Find("PanelLevelNumbers").GetComponent<UIPanel>().clipRange = clipRange;
		GameObject.Find("SpriteCrntLevel").transform.parent = GameObject.Find("Level"+Main.link.getCurrentLevelNumber()).transform;
		GameObject.Find("SpriteCrntLevel").transform.localPosition = new Vector3(-5f, 5f, -1f);
		reenablePanel();
	}
		
	private void OnPress(bool isPress)
	{
		GameTutorial.link.StopTutorial();
		// A release that ends a drag is also handled as a toggle.
		if(!isPress && UICamera.currentTouch.dragStarted)
			OnClick();
	}
	
	private void OnClick()
	{
		GameTutorial.link.StopTutorial();
		isOpened = !isOpened;
		
		if(!isOpened)
			PackScript.link.showLabelLevelName();
		
		GameObject.Find("SpriteCloseTopMenu").GetComponent<BoxCollider>().enabled = isOpened;
		
		TweenPositionQuataRex.Begin(GameObject.Find("PanelTop"), 0.2f, GameObject.Find ("PanelTop").transform.localPosition, isOpened? openedPos : defaultPos); 
		TweenAlphaQuataRex.Begin(GameObject.Find("PanelLevelNumbers"), 0.2f, isOpened? 0f : 1f, isOpened? 1f : 0f);
		// The panel stays enabled through the 0.2 second fade, even when closing; after that time,
		// reenablePanel matches it to isOpened.
		GameObject.Find("PanelLevelNumbers").GetComponent<UIPanel>().enabled = true;
		StartCoroutine(enablePanelNumbers()); 
	}
	
	IEnumerator enablePanelNumbers(){
		yield return new WaitForSeconds(0.2f);
		reenablePanel();
	}
	
	public void reenablePanel(){
		GameObject.Find("PanelLevelNumbers").GetComponent<UIPanel>().enabled = isOpened;
		BoxCollider[] colliders = GameObject.Find("PanelLevelNumbers").GetComponentsInChildren<BoxCollider>();
		foreach (BoxCollider col in colliders){
			col.enabled = isOpened;
		}
	}
	
	public void hidePanel(){
		// Only closes the menu; a call while it is closed does nothing.
		if (isOpened)
			OnClick();
	}
}
