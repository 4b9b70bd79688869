/*
 * Shows a hand demonstrating one move, then repeats it until stopped. findRandomObjectAndSetPos
 * picks a random unplaced outline and its matching item. playTutorial moves this object from the
 * item to the outline, flashes the hand sprite, fades a faint copy of the item, and then starts
 * itself again. Other scripts reach it through the static link, set in Start. StopTutorial ends
 * the loop and marks Main.link.tutorial_game_showed, so a later playTutorial stops at once unless
 * that flag is cleared first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameTutorial : MonoBehaviour {
	private GameObject handclick;
	public static GameTutorial link;

	public AudioClip clickSound;
	private GameObject gameItem;
	private GameObject tutorialItem;
	
	private Vector3 default_pos;
	private Vector3 new_pos;
	
	private int pass_count;

	public bool tutorial_enabled = true;
	public bool tutorial_runned;
	/// <summary>
	/// This is set when no outline qualifies as a target; after that, startTutorial returns
	/// immediately.
	/// </summary>
	private bool cant_start;

	private GameObject spriteOn;

	void Start () {
		link = this;
		handclick	= GameObject.Find("SpriteHandClick");

		spriteOn = GameObject.Find("SpriteButtonHelpOn");
		
		spriteOn.GetComponent<UISprite>().enabled = false;

		findRandomObjectAndSetPos ();
		startTutorial ();
	}
	
	public void startTutorial(){
		if (tutorial_runned || cant_start) {
			return;
		}

		// A chosen item that has already been placed no longer sits under PanelItems, so a new
		// target is picked.
		if (gameItem.transform.parent.name != "PanelItems") {
			findRandomObjectAndSetPos();
		}

		tutorial_enabled = true;
		NGUITools.SetActive(gameObject, true);

		pass_count = 0;
		handclick.GetComponent<UISprite>().alpha = 0;

		gameObject.transform.localPosition = default_pos;

		if (tutorialItem != null) {
			tutorialItem.GetComponent<UISprite>().alpha = 0;
		}

		StartCoroutine ("playTutorial");
	}

	private void findRandomObjectAndSetPos(){
		UISprite[] sprites = GameObject.Find("PanelPlaces").GetComponentsInChildren<UISprite>();
		
		List<UISprite> spritesWithoutAll = new List<UISprite>();
		
		foreach(UISprite sprite in sprites){
			// Only direct children of PanelPlaces qualify, and their names must end in
			// "SpritePlace" without starting with "Sprite".
			if(sprite.gameObject.transform.parent.name == "PanelPlaces" && 
				!sprite.gameObject.name.StartsWith("Sprite") &&
				sprite.gameObject.name.EndsWith("SpritePlace")){
				spritesWithoutAll.Add(sprite);
			}
		}

		if (spritesWithoutAll.Count <= 0) {
			Debug.Log("cant start tutorial");
			cant_start = true;
			return;
		}

		// The upper bound is exclusive, so with three candidates rand is 0, 1 or 2.
		var rand = Random.Range(0,spritesWithoutAll.Count);
		
		Vector3 newpos = spritesWithoutAll[rand].gameObject.transform.localPosition;
		
		gameItem = GameObject.Find(spritesWithoutAll[rand].gameObject.name.Replace("_SpritePlace","_SpriteItem"));
		var gameItemPos = gameItem.transform.localPosition;
		// Both ends of the hand's path use z = -10, whatever the item's own depth.
		default_pos = new Vector3(gameItemPos.x, gameItemPos.y, -10);
		new_pos = new Vector3(newpos.x, newpos.y, -10);
	}

	IEnumerator playTutorial(){
		if (! tutorial_enabled) {
			yield break;
		}

		if (Main.link.tutorial_game_showed) {
			StopTutorial();
			yield break;
		}

		spriteOn.GetComponent<UISprite>().enabled = true;

		tutorial_runned = true;
		yield return new WaitForSeconds(1.0f);
		// pass_count is tested before it is incremented, so the voice plays on the 1st, 6th and
		// 11th passes only.
		if(pass_count == 0 || pass_count == 5 || pass_count == 10){
			GetComponent<GhAudio>().playSound();
		}
		pass_count++;
		yield return new WaitForSeconds(1f);

		// Each pass waits 1 + 1 + 0.3 + 0.1 + 0.6 + 0.3 + 1.5 s, about 4.8 s in total, before it
		// starts the next one.
		StartCoroutine(makeClick());

		yield return new WaitForSeconds(0.3f);

		TweenPositionQuataRex.Begin(gameObject,0.7f, default_pos, new_pos);
		
		yield return new WaitForSeconds(0.1f);

		if(tutorialItem == null){
			// The copy is built once and reused. Every MonoBehaviour on it except UISprite is
			// disabled, so it shows the item but doesn't act on touches.
			tutorialItem = Instantiate(gameItem, new Vector3(1,1,1), Quaternion.identity) as GameObject;
			tutorialItem.transform.parent = GameObject.Find("PanelTutorial").transform;
			tutorialItem.transform.localRotation = gameItem.transform.localRotation;
			
			var components = tutorialItem.GetComponentsInChildren<MonoBehaviour>();
			foreach(var comp in components){
				if(comp.GetType() != typeof(UISprite)){
					comp.enabled = false;
				}
			}

			tutorialItem.name = "tutorial_item";

			tutorialItem.transform.localPosition = new Vector3(3, -5, 0);
			tutorialItem.transform.localScale = gameItem.GetComponent<GameItem>().default_scale;
		}

		tutorialItem.GetComponent<UISprite>().alpha = 0.3f;

		yield return new WaitForSeconds(0.6f);

		StartCoroutine(makeClick());

		yield return new WaitForSeconds(0.3f);

		TweenAlphaQuataRex.Begin(tutorialItem, 0.3f, 0.3f, 0f);

		yield return new WaitForSeconds(1.5f);

		TweenPositionQuataRex.Begin(gameObject,0.7f, new_pos, default_pos);

		// Each pass starts a new coroutine for the next one. StopTutorial's StopAllCoroutines is
		// what ends the chain.
		StartCoroutine(playTutorial());
	}

	private IEnumerator makeClick(){
		TweenAlphaQuataRex.Begin(handclick, 0.2f, 0f, 1f);
		NGUITools.PlaySound(clickSound);
		
		yield return new WaitForSeconds(0.2f);
		
		TweenAlphaQuataRex.Begin(handclick, 0.2f, 1f, 0f);

		yield return new WaitForSeconds(0.2f);
	}
	
	public void StopTutorial(){
		// Repeated calls, such as one from every piece press, do nothing once the tutorial is off.
		if (tutorial_enabled) {
			spriteOn.GetComponent<UISprite>().enabled = false;
			Main.link.tutorial_game_showed = true;
			tutorial_runned = false;
			NGUITools.SetActive(gameObject, false);
			tutorial_enabled = false;
			Destroy(tutorialItem);
			tutorialItem = null;
			StopAllCoroutines();
		}
	}
}
