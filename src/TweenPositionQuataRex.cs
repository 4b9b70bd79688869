using UnityEngine;

public class TweenPositionQuataRex : TweenQuataRex<Vector3> {
	public static TweenPositionQuataRex Begin(GameObject go, float duration, Vector3 from, Vector3 to){
		return begin<TweenPositionQuataRex>(go, duration, from, to);
	}

	protected override void apply(float factor){
		transform.localPosition = Vector3.Lerp(from, to, factor);
	}
}
