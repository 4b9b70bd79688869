// Stand-in for the NGUI UI library, not NGUI: only the members that the game's scripts, the example
// and the tests call. UICamera also plays the touch screen for the host.
using System;
using UnityEngine;

public class UIRect : MonoBehaviour {
	public float alpha = 1;

	public override string ToString() { return GetType().Name + (enabled ? "" : " off") + (alpha == 1 ? "" : " alpha " + alpha.ToString("0.##")); }
}

public class UIWidget : UIRect {
	public int depth;
}

public class UISprite : UIWidget {
	public string spriteName;

	/// <summary>Nothing to do without a renderer.</summary>
	public void MakePixelPerfect() { }

	public override string ToString() { return base.ToString() + " '" + spriteName + "' depth " + depth; }
}

public class UILabel : UIWidget {
	public string text;

	public override string ToString() { return base.ToString() + " \"" + text + "\""; }
}

public class UIPanel : UIRect {
	public Vector4 clipRange;
}

/// <summary>A checkbox; added before the scripts that read it, as its own OnClick flips it first.</summary>
public class UIToggle : MonoBehaviour {
	public bool value;

	private void OnClick() { value = !value; }

	public override string ToString() { return value ? "checked" : "unchecked"; }
}

public static class NGUITools {
	public static float soundVolume = 1;

	public static void PlaySound(AudioClip clip) {
		if (clip != null && soundVolume > 0) Console.WriteLine("sound: " + clip.name);
	}

	public static void SetActive(GameObject go, bool state) { go.SetActive(state); }
}

/// <summary>The touch screen. A touch reaches only an active object with an enabled collider.</summary>
public static class UICamera {
	public class MouseOrTouch {
		public bool dragStarted;
	}

	public static MouseOrTouch currentTouch = new MouseOrTouch();

	public static bool Click(GameObject go) {
		if (!reaches(go)) return false;
		currentTouch.dragStarted = false;
		go.SendMessage("OnPress", true);
		go.SendMessage("OnPress", false);
		go.SendMessage("OnClick");
		return true;
	}

	/// <summary>Presses, moves the object to a local position in one step, and releases: no OnClick.</summary>
	public static bool Drag(GameObject go, Vector3 to) {
		if (!reaches(go)) return false;
		currentTouch.dragStarted = false;
		go.SendMessage("OnPress", true);
		EngineHost.Run(0.2f);
		currentTouch.dragStarted = true;
		go.transform.localPosition = to;
		EngineHost.Run(0.2f);
		go.SendMessage("OnPress", false);
		return true;
	}

	private static bool reaches(GameObject go) {
		Collider collider = go.GetComponent<Collider>();
		return go.activeInHierarchy && collider != null && collider.enabled;
	}
}
