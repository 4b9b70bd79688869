using UnityEngine;

/// <summary>
/// Saves the inverse of the checkbox as the music or sound setting; any non-music object counts as
/// sound.
/// </summary>
public class SoundMusicClick : MonoBehaviour {
	private void OnClick(){
		if (gameObject.name.Equals ("CheckboxMusic")) {
			Main.SetMusicEnabled(! gameObject.GetComponent<UIToggle>().value);
		} else {
			Main.MyConfig.SetSoundEnabled(! gameObject.GetComponent<UIToggle>().value);
		}
	}
}
