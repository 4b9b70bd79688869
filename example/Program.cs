// Plays the host's part: loads the Main scene as the engine would at start, hands EngineHost the
// level scenes, and takes the player's touches as typed lines until the input ends.
using System;
using System.Globalization;
using UnityEngine;

EngineHost.SceneBuilder = LevelScene.Build;
EngineHost.Load(Program.BuildMain);
EngineHost.Run(1);

string line;
while ((line = Console.ReadLine()) != null) {
	string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
	if (words.Length == 0) continue;
	try {
		if (words[0] == "wait" && words.Length == 2) {
			EngineHost.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
		} else if (words[0] == "show" && words.Length == 1) {
			Console.Write(EngineHost.Dump());
		} else if ((words[0] == "click" && words.Length == 2) || (words[0] == "drag" && words.Length == 4)) {
			GameObject go = GameObject.Find(words[1]);
			if (go == null) {
				Console.WriteLine("no object " + words[1]);
			} else if (!(words[0] == "click" ? UICamera.Click(go) : UICamera.Drag(go, new Vector3(float.Parse(words[2], CultureInfo.InvariantCulture), float.Parse(words[3], CultureInfo.InvariantCulture), go.transform.localPosition.z)))) {
				Console.WriteLine(words[1] + " takes no touch");
			}
		} else {
			Console.WriteLine("unknown command: " + line);
		}
	} catch (FormatException) {
		Console.WriteLine("unknown command: " + line);
	}
}

public partial class Program {
	/// <summary>The Main scene: the object that lives across levels, with the music.</summary>
	public static void BuildMain() {
		var go = new GameObject("Main");
		var main = go.AddComponent<Main>();
		main.pack_names = new[] { "Animals", "Vehicles" };
		main.crnt_packname = "Animals";
		go.AddComponent<LangStrings>();
		go.AddComponent<AudioSource>().clip = new AudioClip { name = "music" };
	}
}
