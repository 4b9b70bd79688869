/*
 * Drives a level from start to finish. Awake shuffles piece positions, fades the scene in, and
 * runs an initial end check that hides the end panel. Start loads sounds, fills in labels, saves
 * progress and resizes the outline colliders. When PanelItems is empty, gameIsEnd starts one
 * ending sequence: a full-figure reveal, a final sound, or the scene sound alone, followed in each
 * case by balloons. spawnBallones schedules balloon_end, which sets balloon_ended and calls
 * checkGameEnd again; only then are the end panel and the next-level button enabled. timePass
 * measures play time until the balloons start and sets how many appear.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PackScript : MonoBehaviour {
	public static PackScript link;

	public static AudioClip[] end_sounds;
	public static AudioClip[] no_sounds;
	
	public bool balloon_ended;
	public bool balloon_spawned;
	private float timePass = 0;
	private int balloons_count;
	
	private int crnt_rand_label;
	private bool endsound_played;
	public int balloons_blowed;
	private bool figure_showed;

	private bool finalsound_played;
	private bool scene_endfile_played;
	
	private void Awake(){
		link = this;
		
		mixItemsPositions ();
		
		StartCoroutine(showLevel(true));
		
		checkGameEnd();
	}
	
	/// <summary>
	/// Only pieces with random_pos swap places, and they swap among themselves; the rest keep their
	/// positions. Every sprite under PanelItems needs a GameItem.
	/// </summary>
	public void mixItemsPositions(){
		List<Vector3> positions = new List<Vector3>();
		var items = GameObject.Find("PanelItems").GetComponentsInChildren<UISprite>();
		foreach(var item in items){
			if(item.gameObject.GetComponent<GameItem>().random_pos){
				positions.Add(item.transform.localPosition);
			}
		}
		
		Shuffle(positions);
		int i = 0;
		foreach(var item in items){
			if(item.gameObject.GetComponent<GameItem>().random_pos){
				item.transform.localPosition = positions[i];
				++i;
			}
		}
	}
	
	/// <summary>
	/// This is a Fisher–Yates shuffle. For three items, n becomes 2 and list[2] swaps with a random
	/// index from 0 to 2; then n becomes 1 and list[1] swaps with index 0 or 1. Lists with zero or
	/// one item are left unchanged.
	/// </summary>
	public void Shuffle<T>(IList<T> list){
		System.Random rng = new System.Random();
		int n = list.Count;
		while (n > 1){
			n--;
			int k = rng.Next(n + 1);
			T value = list[k];
			list[k] = list[n];
			list[n] = value;
		}
	}

	/// <summary>
	/// Being static, this flag blocks a second fade from any instance during the 1.1 s fade.
	/// </summary>
	private static bool isChanging = false;

	private IEnumerator showLevel(bool show){
		if (isChanging) {
			yield break;
		}

		if (! show) {
			Main.link.startLevel(Main.link.crnt_packname + "Level1");
			yield break;
		}

		isChanging = true;

		UIWidget[] logoSprites = GameObject.Find ("Anchor").GetComponentsInChildren<UIWidget> ();
		
		foreach (var sprite in logoSprites) {
			// The logos, the tutorial sprites and the help-on sprite keep their own visibility.
			if (sprite.gameObject.name.Equals ("SpriteLogoQuataRex") || 
			    sprite.gameObject.name.Equals ("SpriteLogoQuataRexBorder") || 
			    sprite.gameObject.transform.parent.name.Equals ("PanelTutorial") ||
					sprite.gameObject.transform.parent.name.Equals ("SpriteButtonHelpOn")) {
				continue;
			}

			// When showing, Checkmark is always skipped; when hiding, it is skipped only if it is
			// already invisible.
			if (sprite.gameObject.name.Equals("Checkmark") && (sprite.alpha == 0 && ! show || show)) {
				continue;
			}
			
			TweenAlphaQuataRex.Begin (sprite.gameObject, 1.0f, show ? 0 : 1, show ? 1 : 0);
		}
		
		yield return new WaitForSeconds(1.1f);
		isChanging = false;

		yield return new WaitForSeconds(5.0f);

		// This hide uses token 0, so it takes effect only if crnt_rand_label is still 0, that is,
		// before any showLabelLevelName.
		StartCoroutine(showLabelLevel(false, 0));
	}

	public void showLabelLevelName(){
		StartCoroutine (showLabelLevel (true, 0));
	}

	/// <summary>
	/// Each show picks a new token and schedules a hide 5 s later that carries it, and a stale hide
	/// is dropped. For example, a show at 0 s with token 42 and another at 3 s with token 7 mean
	/// the hide at 5 s is ignored and the one at 8 s runs.
	/// </summary>
	private IEnumerator showLabelLevel(bool show, int real_rand_label){
		if (! show && crnt_rand_label != real_rand_label) {
			yield break;
		}

		if (show) {
			GameObject.Find ("LabelLevelName").GetComponent<UILabel> ().enabled = true;

			crnt_rand_label = Random.Range (0, 10000);

			StartCoroutine(hideLabelLevel(crnt_rand_label));
		}
		TweenAlphaQuataRex.Begin (GameObject.Find ("LabelLevelName"), 1.0f, show ? 0 : 1, show ? 1 : 0);
		
		yield return new WaitForSeconds(1.1f);

		if (! show) {
			GameObject.Find ("LabelLevelName").GetComponent<UILabel> ().enabled = false;
		}
		
	}

	private IEnumerator hideLabelLevel(int real_rand_label){
		yield return new WaitForSeconds(5.0f);
		StartCoroutine(showLabelLevel(false, real_rand_label));
	}

	private void Start () {
		loadNoAndEndSounds ();

		// The checkboxes hold the inverse of each setting, so checked means off; SoundMusicClick
		// writes them back the same way.
		GameObject.Find("CheckboxMusic").GetComponent<UIToggle>().value = ! Main.MyConfig.IsMusicEnabled ();
		GameObject.Find("CheckboxSound").GetComponent<UIToggle>().value = ! Main.MyConfig.IsSoundEnabled ();

		GameObject.Find("LabelLevelName").GetComponent<UILabel>().text = LangStrings.link.getString("LevelNumText") + " " + Main.link.getCurrentLevelNumber();
		GameObject.Find("LabelEndGame").GetComponent<UILabel>().text = LangStrings.link.getString("LevelEndText");
		GameObject.Find("LabelLevels").GetComponent<UILabel>().text = LangStrings.link.getString("LevelsText");
		
		Main.link.last_level = Main.link.crnt_packname + "-" + Main.link.getCurrentLevelNumber();

		Main.MyConfig.setPackLastLevel (Main.link.getCurrentPackNumber(), Main.link.getCurrentLevelNumber());

		UISprite[] sprites = GameObject.Find("PanelPlaces").GetComponentsInChildren<UISprite>();

		// Each outline collider becomes a 50 by 50 box with zero depth.
		Vector3 newSize = new Vector3 (50, 50, 0);

		foreach(UISprite sprite in sprites){
			if(sprite.name.EndsWith ("SpritePlace")){
				BoxCollider box_collider = sprite.gameObject.GetComponent<BoxCollider>();

				if (box_collider != null) {
					box_collider.size = newSize;
				}
			}
		}
	}

	private void Update(){
		if (balloon_spawned || balloon_ended) {
			return;
		}
		
		// Play time stops counting once balloons have spawned or ended.
		timePass += Time.deltaTime;
	}

	public bool gameIsEnd(){
		UISprite[] items = GameObject.Find("PanelItems").GetComponentsInChildren<UISprite>();
		
		// balloon_spawned makes this branch run only once per level. The return value is true only
		// after the balloons have ended as well.
		if (items.Length == 0 && !balloon_spawned) {
			
			balloon_spawned = true;
			
			GameObject.Find("SpriteButtonHelp").GetComponent<BoxCollider>().enabled = false;
			GameObject.Find("SpriteButtonHelp").GetComponent<UISprite>().enabled = false;
			GameObject.Find("SpriteButtonHelpOn").GetComponent<UISprite>().enabled = false;

			// A "Sprite1_for_place" object selects the figure reveal; otherwise an "!finalsound"
			// object selects the final sound; otherwise balloons start at once.
			if (GameObject.Find("Sprite1_for_place") != null) {
				StartCoroutine(showFullFigure());
			} else if (GameObject.Find("!finalsound")) {
				StartCoroutine(playFinalSound());
			} else {
				playSceneSound();
				spawnBallones();
			}
		}

		return items.Length == 0 && balloon_ended;
	}

	private IEnumerator playFinalSound(){
		if (finalsound_played) {
			yield break;
		}

		finalsound_played = true;

		yield return new WaitForSeconds(1f);
		// Any exception from finding the object or playing its sound is discarded, and the
		// sequence goes on.
		try{
			GameObject.Find("!finalsound").GetComponent<GhAudio>().playSound();
		}catch{
		}
		
		yield return new WaitForSeconds(1f);
		
		playSceneSound();
		
		yield return new WaitForSeconds(0.2f);
		
		spawnBallones();
	}

	public void playSceneSound(){
		if (scene_endfile_played) { 
			return; 
		}

		scene_endfile_played = true;

		GameObject sound_on_scene_file;

		// The names are checked in this order and the first one found plays. If none exists,
		// nothing plays, but the flag stays set.
		if (GameObject.Find ("Sprite0_sound") != null) {
			sound_on_scene_file = GameObject.Find ("Sprite0_sound");
		} else if (GameObject.Find ("Sprite1_sound") != null) {
			sound_on_scene_file = GameObject.Find ("Sprite1_sound");
		} else if (GameObject.Find ("Sprite1_Sound") != null) {
			sound_on_scene_file = GameObject.Find ("Sprite1_Sound");
		} else if (GameObject.Find ("Sprite2_sound") != null) {
			sound_on_scene_file = GameObject.Find ("Sprite2_sound");
		} else {
			return;
		}
		
		sound_on_scene_file.GetComponent<GhPlaySound>().playSound();
	}

	private IEnumerator showFullFigure(){
		if (figure_showed) {
			yield break;
		}
		
		yield return new WaitForSeconds(0.3f);
		
		UISprite[] sprites = GameObject.Find("PanelPlaces").GetComponentsInChildren<UISprite>();

		// Placed pieces now sit under their outlines' parent, so they are hidden here together
		// with the outlines.
		foreach(UISprite sprite in sprites){
			if(sprite.gameObject.name.EndsWith ("_figure")){
				sprite.enabled = true;
				try{
					sprite.gameObject.GetComponent<GhAudio>().playSound();
				}catch{
				}

				// This is set only if at least one "_figure" sprite exists.
				figure_showed = true;
			}else if(sprite.name.EndsWith ("SpriteItem") || 
				sprite.name.EndsWith ("SpritePlace") ||
				sprite.name.EndsWith ("for_place")){
				sprite.enabled = false;
			}
		}

		yield return new WaitForSeconds(0.8f);
		
		playSceneSound();
		
		yield return new WaitForSeconds(0.5f);
		
		spawnBallones();
	}
	
	public void playWrongSound(){
		if (no_sounds == null || no_sounds.Length < 1) {
			return;
		}

		NGUITools.PlaySound(no_sounds[Random.Range(0, no_sounds.Length)]);
	}
	
	public void checkGameEnd(){
		bool isEnd = gameIsEnd();
		
		if(isEnd){
			// checkGameEnd runs from Awake, after each placement, and from balloon_end; it returns
			// true only on the call from balloon_end.
			Main.link.disableCollides("PanelTopLeftButtons",false);
			Main.link.disableCollides("PanelPlaces",false);
			Main.link.disableCollides("SpriteArrowLevels",false);

			playEndSound();
		}
		
		GameObject.Find("PanelEndGame").GetComponent<UIPanel>().enabled = isEnd;
		GameObject.Find("ButtonNextLevel").GetComponent<BoxCollider>().enabled = isEnd;
	}

	/// <summary>
	/// The clip arrays are static and load only while empty, so end sounds keep the language they
	/// were first loaded with.
	/// </summary>
	private void loadNoAndEndSounds(){
		if (no_sounds == null || no_sounds.Length < 1) {
			try {
				no_sounds = Resources.LoadAll<AudioClip> ("no_sounds");
			} catch (System.Exception e) {
				Debug.LogError(e);
			}
		}
		
		if (end_sounds == null || end_sounds.Length < 1) {
			try {
				end_sounds = Resources.LoadAll<AudioClip> ("final_sounds/" + Main.MyConfig.GetLang());
			} catch (System.Exception e) {
				Debug.LogError(e);
			}
		}
	}

	private void playEndSound(){
		if (endsound_played) { return; }

		if (end_sounds == null || end_sounds.Length < 1) {
			return;
		}

		NGUITools.PlaySound (end_sounds [Random.Range (0, end_sounds.Length)]);
		endsound_played = true;
	}
	
	public void spawnBallones(){
		if (GameObject.Find ("SpriteBalloon") == null) {
			return;
		}
		
		// balloons_blowed starts at 0 here and is reported in balloon_end.
		balloons_blowed = 0;

		// Finishing level 10 sets the pack's saved last level back to 1.
		if (Main.link.getCurrentLevelNumber () == 10) {
			Main.MyConfig.setPackLastLevel (Main.link.getCurrentPackNumber(), 1);
		}

		// The stats are keyed by a zero-based level index, the level number minus 1.
		Main.MyConfig.incrLevelVisitedTimes(Main.link.crnt_packname, Main.link.getCurrentLevelNumber() - 1);
		Main.MyConfig.incrLevelPlayedSeconds(Main.link.crnt_packname, Main.link.getCurrentLevelNumber() - 1, (int)timePass);

		// The faster the play, the more balloons: 3 s gives 10, 7 s gives 7, 15 s gives 5, and 25
		// s gives 3.
		if (timePass < 5) {
			balloons_count = 10;
		} else if (timePass < 10) {
			balloons_count = 7;
		} else if (timePass < 20){
			balloons_count = 5;
		} else {
			balloons_count = 3;
		}

		Main.MyConfig.incrBalloonsCreated(balloons_count);

		Main.link.disableCollides("PanelTopLeftButtons",true);
		Main.link.disableCollides("PanelPlaces",true);
		Main.link.disableCollides("SpriteArrowLevels",true);
		
		float posY = -500;
		
		string[] colors = new string[]{"balloon_green", "balloon_pink", "balloon_purple", "balloon_red", "balloon_yellow"};
		
		// The clones are named "balloon-i", so Find("SpriteBalloon") keeps returning the template
		// until the loop ends and it is destroyed.
		for(int i=0;i<balloons_count;++i){
			GameObject newBalloon = Instantiate(GameObject.Find ("SpriteBalloon"), new Vector3(1,1,1), Quaternion.identity) as GameObject;
			newBalloon.name = "balloon-" + i;
			newBalloon.GetComponent<UISprite>().spriteName = colors[Random.Range(0,colors.Length)];
			newBalloon.transform.parent = GameObject.Find ("SpriteBalloon").transform.parent;
			newBalloon.transform.localScale = GameObject.Find ("SpriteBalloon").transform.localScale;
			
			var posX = Random.Range(0f, 330f);
			
			if(Random.Range(0f, 100f) < 50){
				posX = -posX;
			}
			
			// Each balloon starts 210 to 450 units below the previous one; the first starts
			// between -710 and -950.
			posY-= 300 * Random.Range(0.7f, 1.5f);
			
			newBalloon.transform.localPosition = new Vector3(posX, posY, GameObject.Find ("SpriteBalloon").transform.localPosition.z - i);
			
			// Later balloons rise for longer and draw behind earlier ones. For example, the third
			// balloon (i = 2) takes 5 to 6 s to reach y = 1000, and it is destroyed 0.5 s after
			// that.
			float anim_time = 3.5f + i*0.5f + Random.Range (0.5f, 1.5f);
			
			newBalloon.GetComponent<UISprite>().depth = 0 - i;
			
			TweenPositionQuataRex.Begin(newBalloon, anim_time ,newBalloon.transform.localPosition, new Vector3(newBalloon.transform.localPosition.x, 1000, newBalloon.transform.localPosition.z));
			
			Destroy (newBalloon, anim_time + 0.5f);
			
			if(i == balloons_count-1){
				// balloon_end is timed to the last balloon's own travel time.
				Invoke("balloon_end", anim_time);
			}
		}
		
		Destroy (GameObject.Find ("SpriteBalloon"));
	}

	public void balloon_end(){
		balloon_ended = true;

		Main.MyConfig.incrBalloonsBlowed(balloons_blowed);

		checkGameEnd();
	}
}
