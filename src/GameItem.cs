/*
 * Runs a puzzle piece that has to be dropped onto its matching outline. Awake pairs the piece with
 * the outline whose name swaps "_SpriteItem" for "_SpritePlace". Start records the piece's home
 * position, shrinks it, and borrows the outlines of up to two linked items as extra valid targets.
 * Trigger callbacks track which valid outline the piece is over. OnPress enlarges the piece on
 * touch; on release it either tweens the piece home or runs placeItem, which snaps it in and asks
 * PackScript.link to check for the level's end.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class GameItem : MonoBehaviour {

	public GameObject itemPlace;
	private GameObject itemPlace2;
	private GameObject itemPlace3;
	private Vector3 default_pos;
	private Vector3 decreased_scale;
	public Vector3 default_scale;
	public float decreased_scale_rate = 0.90f;

	public GameObject sameGameObject1;
	public GameObject sameGameObject2;

	public int default_depth;
	
	/// <summary>
	/// These hold up to two overlapped valid outlines. The second slot is used only while the first
	/// is taken.
	/// </summary>
	private GameObject collided_object;
	private GameObject collided_object2;
	private GameObject wrong_place;

	public bool delete_shadow = true;
	public bool random_pos = true;

	private Vector3 defaultColliderSize;
	private BoxCollider box_collider;
	
	private void Awake(){
		itemPlace = GameObject.Find(gameObject.name.Replace("_SpriteItem","_SpritePlace"));
	}
	
	private void Start () {
		// An object whose name does not end in "_SpriteItem" keeps its defaults, including a null
		// box_collider and a default_depth of zero.
		if (! gameObject.name.EndsWith("_SpriteItem")) {
			return;
		}

		box_collider = GetComponent<BoxCollider>();

		if (box_collider != null) {
			defaultColliderSize = GetComponent<BoxCollider>().size;
		}

		// The name without its suffix must parse as an integer. For example, "3_SpriteItem" gives
		// depth 4, while "9_SpriteItem" gives 10, which is capped to 8; depth 9 is left for the
		// piece being dragged.
		default_depth = int.Parse(gameObject.name.Replace("_SpriteItem",string.Empty)) + 1;
		if (default_depth > 8) {
			default_depth = 8;
		}
		
		gameObject.GetComponent<UISprite>().depth = default_depth;
		
		default_pos = gameObject.transform.localPosition;		
		default_scale = gameObject.transform.localScale;
		
		// With a default scale of (100, 100, 1) and a rate of 0.90, the resting scale is (90, 90,
		// 1); z is always 1.
		decreased_scale = new Vector3(default_scale.x * decreased_scale_rate,default_scale.y * decreased_scale_rate, 1);
		
		gameObject.transform.localScale = decreased_scale;

		// The linked items set their itemPlace in Awake, which Unity runs before any Start for
		// objects active at scene load.
		if (sameGameObject1 != null) {
			itemPlace2 = sameGameObject1.GetComponent<GameItem>().itemPlace;
		}

		if (sameGameObject2 != null) {
			itemPlace3 = sameGameObject2.GetComponent<GameItem>().itemPlace;
		}

	}
	
	private void Update () {
	}


	/// <summary>
	/// A valid outline goes into the first free slot. Any other object named "...SpritePlace" is
	/// stored as wrong_place, which only decides whether the error sound plays on release.
	/// </summary>
	private void OnTriggerEnter(Collider col){
		if (col.gameObject == itemPlace || 
			(itemPlace2 != null && col.gameObject == itemPlace2) ||
			(itemPlace3 != null && col.gameObject == itemPlace3)) {
			if (collided_object != null) {
				collided_object2 = col.gameObject;
			} else {
				collided_object = col.gameObject;
			}
		} else if (col.gameObject.name.EndsWith("SpritePlace")) {
			wrong_place = col.gameObject;
		}
	}

	private void OnTriggerExit(Collider col){
		if (col.gameObject == itemPlace || 
			(itemPlace2 != null && col.gameObject == itemPlace2) ||
			(itemPlace3 != null && col.gameObject == itemPlace3)) {
			// Leaving the second outline clears only the second slot; leaving the first clears it
			// and the second moves up.
			if (col.gameObject == collided_object2) {
				collided_object2 = null;
				return;
			}
			collided_object = null;
			if (collided_object2 != null) {
				collided_object = collided_object2;
				collided_object2 = null;
			}
		}
	}

	
	private void OnPress(bool pressed){
		GameTutorial.link.StopTutorial();
		TopLevelButtonClick.link.hidePanel();

		if(!pressed){
			if (box_collider != null) {
				box_collider.size = defaultColliderSize;
			}

			// If the piece is released over no valid outline, it tweens back home in 0.25 s and
			// shrinks to its resting scale.
			if(collided_object == null){
				TweenPositionQuataRex.Begin(gameObject, 0.25f, gameObject.transform.localPosition, default_pos);
				TweenScaleQuataRex.Begin(gameObject, 0.1f,gameObject.transform.localScale,decreased_scale);
				collider.enabled = true;

				if (wrong_place != null) {
					PackScript.link.playWrongSound();
				}
			} else {
				// The collider stays off, so a placed piece can't be picked up again; only the
				// outline in the first slot is used.
				collider.enabled = false;
				StartCoroutine(placeItem(collided_object.transform.collider));
			}
		} else {
			if (box_collider != null) {
				// While dragging, a 50-unit box makes overlaps easier to hit; release restores the
				// size saved in Start.
				box_collider.size = new Vector3(50,50,50);
			}

			collided_object = null;
			wrong_place = null;

			UISprite[] sprites = GameObject.Find("PanelItems").GetComponentsInChildren<UISprite>();
			
			foreach(UISprite sprite in sprites){
				// Sprites are matched by name, and every sprite under PanelItems is expected to
				// carry a GameItem so its default_depth can be read.
				sprite.depth = sprite.gameObject.name.Equals(gameObject.name) ? 9 : sprite.gameObject.GetComponent<GameItem>().default_depth;
			}
			TweenScaleQuataRex.Begin(gameObject, 0.1f,gameObject.transform.localScale,new Vector3(default_scale.x * 1.15f, default_scale.y* 1.15f, 1));
		}
	}

	private IEnumerator placeItem(Collider last_collider){
		// Reparenting under the outline's parent puts both local positions in one space. It also
		// removes the piece from PanelItems, which is how PackScript.gameIsEnd and GameTutorial
		// treat it as placed.
		gameObject.transform.parent = last_collider.gameObject.transform.parent;

		TweenPositionQuataRex.Begin(gameObject, 0.2f, gameObject.transform.localPosition, last_collider.gameObject.transform.localPosition);
		yield return new WaitForSeconds(0.2f);
		// After the 0.2 s move, the piece draws just above the outline, whose depth drops to 0.
		gameObject.GetComponent<UISprite>().depth = last_collider.gameObject.GetComponent<UISprite>().depth + 1;
		last_collider.gameObject.GetComponent<UISprite>().depth = 0;
		
		// The pulse runs 1, 1.11, 1, 1.06, 1 times default_scale at 0.1 s per step, so the whole
		// placement takes about 0.7 s.
		var first_anim_time = 0.1f;
		var first_scale = 1f;
		var second_scale = 1.11f;
		var second_anim_time = 0.1f;
		var third_scale = 1f;
		var third_anim_time = 0.1f;
		var forth_scale = 1.06f;
		var forth_anim_time = 0.1f;
		var fifth_scale = 1f;
		var fifth_anim_time = 0.1f;
		
		TweenScaleQuataRex.Begin(gameObject, first_anim_time,gameObject.transform.localScale,new Vector3(default_scale.x * first_scale, default_scale.y * first_scale,1));
		yield return new WaitForSeconds(first_anim_time);
		
		if(delete_shadow){
			// Removing "_shadow" from the sprite name switches to the plain artwork, and
			// MakePixelPerfect resizes the widget to that sprite.
			gameObject.GetComponent<UISprite>().spriteName = gameObject.GetComponent<UISprite>().spriteName.Replace("_shadow",string.Empty);
			gameObject.GetComponent<UISprite>().MakePixelPerfect();
		}
		
		GetComponent<GhAudio>().playSound();

		Destroy(last_collider.gameObject);
		
		TweenScaleQuataRex.Begin(gameObject,second_anim_time,gameObject.transform.localScale,new Vector3(default_scale.x * second_scale, default_scale.y * second_scale,1));
		yield return new WaitForSeconds(second_anim_time);
		
		TweenScaleQuataRex.Begin(gameObject, third_anim_time,gameObject.transform.localScale,new Vector3(default_scale.x * third_scale, default_scale.y * third_scale,1));
		yield return new WaitForSeconds(third_anim_time);
		
		TweenScaleQuataRex.Begin(gameObject, forth_anim_time,gameObject.transform.localScale,new Vector3(default_scale.x * forth_scale, default_scale.y * forth_scale,1));
		
		yield return new WaitForSeconds(forth_anim_time);
		
		TweenScaleQuataRex.Begin(gameObject, fifth_anim_time,gameObject.transform.localScale,new Vector3(default_scale.x * fifth_scale, default_scale.y * fifth_scale,1));
		
		yield return new WaitForSeconds(fifth_anim_time);
		
		// This runs after the animation, so the end check already sees the piece outside
		// PanelItems.
		PackScript.link.checkGameEnd();
	}
}
