using UnityEngine;

/// <summary>
/// The help button restarts the tutorial, clearing the shown flag, or stops it.
/// </summary>
public class PlayTutorial : MonoBehaviour {
	private void OnClick(){
		if (! GameTutorial.link.tutorial_enabled) {
			Main.link.tutorial_game_showed = false;
			GameTutorial.link.startTutorial ();
		} else {
			GameTutorial.link.StopTutorial();
		}
	}
}
