/*
 * Clears PackScript's balloon flags, then loads the next level.
 */
using UnityEngine;

public class NextLevelClick : MonoBehaviour {
	private void OnClick(){
		PackScript.link.balloon_spawned = false;
		PackScript.link.balloon_ended = false;

		Main.link.loadNextLevel();
	}
}
