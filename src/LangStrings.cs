using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The game's texts in each language, by key.
/// </summary>
public class LangStrings : MonoBehaviour {
	public static LangStrings link;

	private static readonly Dictionary<string, Dictionary<string, string>> strings = new Dictionary<string, Dictionary<string, string>> {
		{ "en", new Dictionary<string, string> {
			{ "LevelNumText", "Level" },
			{ "LevelEndText", "Well done!" },
			{ "LevelsText", "Levels" },
		} },
	};

	private void Awake(){
		link = this;
	}

	public string getString(string key){
		return strings[Main.MyConfig.GetLang()][key];
	}
}
