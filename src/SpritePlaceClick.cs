/*
 * On click, stops the tutorial and closes the top level panel.
 */
using UnityEngine;

public class SpritePlaceClick : MonoBehaviour {
	
	private void OnClick(){
		GameTutorial.link.StopTutorial();
		TopLevelButtonClick.link.hidePanel();
	}
	
}
