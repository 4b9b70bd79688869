using UnityEngine;

/// <summary>
/// Tweens the alpha of the object's widget or panel.
/// </summary>
public class TweenAlphaQuataRex : TweenQuataRex<float> {
	public static TweenAlphaQuataRex Begin(GameObject go, float duration, float from, float to){
		return begin<TweenAlphaQuataRex>(go, duration, from, to);
	}

	protected override void apply(float factor){
		GetComponent<UIRect>().alpha = from + (to - from) * factor;
	}
}
