using UnityEngine;

/// <summary>
/// The game's start, on an object that lives across levels: settings, music and level loading.
/// </summary>
public class Main : MonoBehaviour {
	public static Main link;
	public static MyConfig MyConfig = new MyConfig();

	public string[] pack_names;
	public string crnt_packname;
	public string last_level;
	public bool tutorial_game_showed;

	private void Awake(){
		link = this;
		DontDestroyOnLoad(gameObject);
		NGUITools.soundVolume = MyConfig.IsSoundEnabled() ? 1 : 0;
	}

	private void Start(){
		if (MyConfig.IsMusicEnabled()) {
			GetComponent<AudioSource>().Play();
		}

		startLevel(crnt_packname + "Level1");
	}

	public void startLevel(string name){
		Application.LoadLevel(name);
	}

	public int getCurrentLevelNumber(){
		return int.Parse(Application.loadedLevelName.Substring((crnt_packname + "Level").Length));
	}

	public int getCurrentPackNumber(){
		return System.Array.IndexOf(pack_names, crnt_packname);
	}

	/// <summary>
	/// After level 10 the pack starts again at level 1.
	/// </summary>
	public void loadNextLevel(){
		startLevel(crnt_packname + "Level" + (getCurrentLevelNumber() % 10 + 1));
	}

	public void disableCollides(string name, bool disable){
		foreach (BoxCollider box_collider in GameObject.Find(name).GetComponentsInChildren<BoxCollider>()) {
			box_collider.enabled = ! disable;
		}
	}

	public static void SetMusicEnabled(bool enabled){
		MyConfig.SetMusicEnabled(enabled);

		AudioSource music = link.GetComponent<AudioSource>();
		if (enabled) {
			music.Play();
		} else {
			music.Stop();
		}
	}
}
