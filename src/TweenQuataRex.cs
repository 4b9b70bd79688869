using UnityEngine;

/// <summary>
/// Moves a value from `from` to `to` by elapsed time over duration, then disables itself at `to`.
/// </summary>
public abstract class TweenQuataRex<T> : MonoBehaviour {
	public T from;
	public T to;
	public float duration;
	private float elapsed;

	/// <summary>
	/// Gets or adds the tween on go, restarts it from `from` and enables it.
	/// </summary>
	protected static TTween begin<TTween>(GameObject go, float duration, T from, T to) where TTween : TweenQuataRex<T> {
		TTween tween = go.GetComponent<TTween>();
		if (tween == null) {
			tween = go.AddComponent<TTween>();
		}

		tween.from = from;
		tween.to = to;
		tween.duration = duration;
		tween.elapsed = 0;
		tween.enabled = true;
		return tween;
	}

	private void Update(){
		elapsed += Time.deltaTime;
		float factor = duration > 0 ? System.Math.Min(elapsed / duration, 1f) : 1f;

		apply(factor);

		if (factor >= 1f) {
			enabled = false;
		}
	}

	protected abstract void apply(float factor);
}
