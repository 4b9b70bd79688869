/*
 * Gives every child UISprite its own endless coroutine that randomly grows stars in, holds them,
 * then shrinks them away. The static link points at the most recently started instance, so other
 * code can halt every star through stopAnimation.
 */
using UnityEngine;
using System.Collections;

public class StarsBubblesAnimation : MonoBehaviour {
	
	/// <summary>
	/// When non-empty, each shown star takes a random sprite name from this list and grows to scale
	/// 1 instead of a random scale.
	/// </summary>
	public string[] sprite_list;
	
	public static StarsBubblesAnimation link;
	
	void Start(){
		link = this;
		
		UISprite[] sprites = gameObject.GetComponentsInChildren<UISprite>();
		for (int i=0; i<sprites.Length; i++){

            StartCoroutine(animateStar(sprites[i]));
        }
    }
    	
	public void stopAnimation(){
		StopAllCoroutines ();
	}
	
    IEnumerator animateStar(UISprite star)
    {
        // Each cycle has a 70% chance to show the star; otherwise it stays disabled for 0.5 to 1.5
        // seconds and then tries again.
        if (Random.Range(0f, 1f) < 0.7f){
        	star.enabled = false;
	        star.alpha = 0;
	        star.gameObject.transform.localRotation = new Quaternion(0, 0, Random.Range(0, 360f), Random.Range(0, 360f));
	        float newScale = Random.Range(0.3f, 1.3f);
	        if (sprite_list.Length!=0){
	        	star.spriteName = sprite_list[Random.Range(0, sprite_list.Length)];
	        	star.MakePixelPerfect();
	        	newScale = 1f;
	        }
	        yield return new WaitForSeconds(1.0f);
	        // Scale is zeroed before the sprite is enabled, so the grow tween starts from nothing.
	        star.gameObject.transform.localScale = new Vector3(0,0,0);
	        star.alpha = 1;
	        star.enabled = true;
	        TweenScaleQuataRex.Begin(star.gameObject, Random.Range(1.0f,2.0f), Vector3.zero, new Vector3(newScale, newScale, 1));
	        yield return new WaitForSeconds(Random.Range(2.0f, 6.0f));
	        float hide_time = Random.Range(1.0f,2.0f);
	        TweenScaleQuataRex.Begin(star.gameObject, hide_time, star.transform.localScale, Vector3.zero);
	        yield return new WaitForSeconds(hide_time);
	        // Each cycle starts itself again as a new coroutine, so the loop ends only through
	        // stopAnimation.
	        StartCoroutine(animateStar(star));
        }else{
        	star.enabled = false;
	        yield return new WaitForSeconds(Random.Range(0.5f, 1.5f));
	        StartCoroutine(animateStar(star));
        }

    }
}
