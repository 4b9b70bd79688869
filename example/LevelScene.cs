// Builds a level scene as the engine would load it from the game's scene file: the objects that the
// scripts look up, with their components and inspector values.
using System;
using UnityEngine;

public static class LevelScene {
	/// <summary>Any "PACKLevelN"; level 2 ends with the full figure, level 3 with the final sound.</summary>
	public static void Build(string name) {
		int level = int.Parse(name.Substring(name.LastIndexOf("Level") + 5));
		var anchor = make("Anchor", make("UI Root", null, 0, 0), 0, 0, typeof(PackScript));
		make("SpriteLogoQuataRex", anchor, -350, 250, typeof(UISprite));

		// Pieces rest apart below their outlines; 2 and 3 are twins and fit each other's outline.
		var items = make("PanelItems", anchor, 0, 0);
		var places = make("PanelPlaces", anchor, 0, 0);
		var pieces = new GameItem[3];
		for (int i = 1; i <= 3; i++) {
			var piece = make(i + "_SpriteItem", items, 200 * i - 400, -150, typeof(UISprite), typeof(BoxCollider), typeof(GameItem), typeof(GhAudio));
			piece.GetComponent<UISprite>().spriteName = "k" + i + "_shadow";
			pieces[i - 1] = piece.GetComponent<GameItem>();
			make(i + "_SpritePlace", places, 200 * i - 400, 100, typeof(UISprite), typeof(BoxCollider), typeof(OnPlaceClick)).GetComponent<UISprite>().depth = 1;
		}
		pieces[1].sameGameObject1 = pieces[2].gameObject;
		pieces[2].sameGameObject1 = pieces[1].gameObject;
		make("Sprite0_sound", places, 0, 0, typeof(GhPlaySound));
		if (level == 2) {
			make("Sprite1_for_place", places, 0, 100, typeof(UISprite));
			make("1_figure", places, 0, 100, typeof(UISprite), typeof(GhAudio)).GetComponent<UISprite>().enabled = false;
		} else if (level == 3) {
			make("!finalsound", anchor, 0, 0, typeof(GhAudio));
		}

		// The whole panel moves with the hand, so the ghost copy rides with it.
		var tutorial = make("PanelTutorial", anchor, 0, 0, typeof(GameTutorial), typeof(GhAudio));
		tutorial.GetComponent<GameTutorial>().clickSound = new AudioClip { name = "click" };
		make("SpriteHand", tutorial, 10, -30, typeof(UISprite));
		make("SpriteHandClick", tutorial, 0, 0, typeof(UISprite));

		var help = make("SpriteButtonHelp", make("PanelTopLeftButtons", anchor, -350, 180), 0, 0, typeof(UISprite), typeof(BoxCollider), typeof(PlayTutorial));
		make("SpriteButtonHelpOn", help, 0, 0, typeof(UISprite));

		var arrow = make("SpriteArrowLevels", anchor, 0, 250, typeof(UISprite), typeof(BoxCollider), typeof(TopLevelButtonClick)).GetComponent<TopLevelButtonClick>();
		arrow.defaultPos = new Vector3(0, 330, 0);
		arrow.openedPos = new Vector3(0, 200, 0);
		var top = make("PanelTop", anchor, 0, 330);
		foreach (string checkbox in new[] { "CheckboxMusic", "CheckboxSound" }) {
			make("Checkmark", make(checkbox, top, checkbox == "CheckboxMusic" ? -350 : -280, 0, typeof(UIToggle), typeof(SoundMusicClick), typeof(BoxCollider)), 0, 0, typeof(UISprite));
		}
		make("LabelLevels", top, -180, 0, typeof(UILabel));
		var numbers = make("PanelLevelNumbers", top, 0, 0, typeof(UIPanel));
		for (int i = 1; i <= 10; i++) {
			make("Level" + i, numbers, 60 * i, 0, typeof(UISprite), typeof(BoxCollider));
		}
		make("SpriteCrntLevel", numbers, 0, 0, typeof(UISprite));

		var close = make("SpriteCloseTopMenu", anchor, 0, 0, typeof(BoxCollider), typeof(SpritePlaceClick)).GetComponent<BoxCollider>();
		close.size = new Vector3(2000, 2000, 0);
		close.enabled = false;
		make("LabelLevelName", anchor, 0, 180, typeof(UILabel));

		var end = make("PanelEndGame", anchor, 0, 0, typeof(UIPanel));
		make("LabelEndGame", end, 0, 50, typeof(UILabel));
		make("ButtonNextLevel", end, 0, -50, typeof(UISprite), typeof(BoxCollider), typeof(NextLevelClick));

		make("SpriteBalloon", anchor, 0, -600, typeof(UISprite)).GetComponent<UISprite>().spriteName = "balloon_red";

		var stars = make("PanelStars", anchor, 0, 0, typeof(StarsBubblesAnimation));
		stars.GetComponent<StarsBubblesAnimation>().sprite_list = new string[0];
		for (int i = 1; i <= 3; i++) {
			make("SpriteStar" + i, stars, 150 * i - 300, 200, typeof(UISprite)).GetComponent<UISprite>().spriteName = "star";
		}
	}

	/// <summary>An object under parent; colliders are 40x40 and each GhAudio's clip is named after its object.</summary>
	private static GameObject make(string name, GameObject parent, float x, float y, params Type[] components) {
		var go = new GameObject(name);
		go.transform.parent = parent?.transform;
		go.transform.localPosition = new Vector3(x, y, 0);
		foreach (Type type in components) {
			Component component = go.AddComponent(type);
			if (component is BoxCollider box) box.size = new Vector3(40, 40, 0);
			if (component is GhAudio audio) audio.clip = new AudioClip { name = name };
		}
		return go;
	}
}
