using UnityEngine;

public class OnPlaceClick : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Tapping an outline dismisses the help panel and the tutorial.
	/// </summary>
	private void OnClick(){
		TopLevelButtonClick.link.hidePanel();
		GameTutorial.link.StopTutorial();
	}
}
