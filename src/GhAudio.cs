using UnityEngine;

public class GhAudio : MonoBehaviour {
	public AudioClip clip;

	public void playSound(){
		NGUITools.PlaySound(clip);
	}
}
