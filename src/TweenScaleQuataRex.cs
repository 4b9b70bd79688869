using UnityEngine;

public class TweenScaleQuataRex : TweenQuataRex<Vector3> {
	public static TweenScaleQuataRex Begin(GameObject go, float duration, Vector3 from, Vector3 to){
		return begin<TweenScaleQuataRex>(go, duration, from, to);
	}

	protected override void apply(float factor){
		transform.localScale = Vector3.Lerp(from, to, factor);
	}
}
