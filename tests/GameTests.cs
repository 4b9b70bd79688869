/*
 * Drives the puzzle game through EngineHost, which advances frames or seconds, and UICamera, which
 * delivers touches, clicks and drags. Each test then checks scene objects, PlayerPrefs, and the
 * "music:" and "sound:" lines the game writes to the console. xUnit creates a new instance per
 * test, so the constructor rebuilds the whole game every time. Pieces and their outlines are
 * paired by number through the names "N_SpriteItem" and "N_SpritePlace".
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine's state is shared: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the game as the example does, from a fresh Main scene and cleared PlayerPrefs,
/// and plays it with EngineHost frames and UICamera touches.
/// </summary>
public class GameTests {
	/// <summary>
	/// Collects every console line written after the constructor redirects output, so tests can
	/// check both that a sound played and the order in which sounds played.
	/// </summary>
	private readonly StringWriter output = new StringWriter();

	/// <summary>
	/// The order matters: the old Main must be gone and PlayerPrefs cleared before Load, or the new
	/// game would start from the previous test's settings. Console is redirected before Load so
	/// that the start-up "music: play music" line is captured.
	/// </summary>
	public GameTests() {
		// Lets a level fade that is still running end before its scene goes.
		EngineHost.Run(1.2f);
		if (Main.link) {
			UnityEngine.Object.Destroy(Main.link.gameObject);
			// Unity's Destroy takes effect only at the end of a frame, so one step is needed
			// before a new Main is built.
			EngineHost.Step();
		}
		PlayerPrefs.DeleteAll();
		Console.SetOut(output);
		EngineHost.SceneBuilder = LevelScene.Build;
		EngineHost.Load(Program.BuildMain);
		EngineHost.Run(2);
	}

	/// <summary>
	/// Returns null when no active object has that name, which is how tests check that something
	/// was removed.
	/// </summary>
	private static GameObject find(string name) { return GameObject.Find(name); }

	/// <summary>
	/// Only drops the piece and asserts that the drag was accepted; callers advance time themselves
	/// to see the result.
	/// </summary>
	private static void place(int piece, int outline) {
		Assert.True(UICamera.Drag(find(piece + "_SpriteItem"), find(outline + "_SpritePlace").transform.localPosition));
	}

	/// <summary>
	/// Fourteen seconds is long enough for the whole finale; the end-of-level test sees the end
	/// panel only after 1 + 13 seconds.
	/// </summary>
	private static void solveAndWait() {
		place(1, 1);
		place(2, 2);
		place(3, 3);
		EngineHost.Run(14);
	}

	/// <summary>
	/// Waits the same two seconds as the constructor, so the new level is settled before the test
	/// continues.
	/// </summary>
	private static void load(int level) {
		Main.link.startLevel("AnimalsLevel" + level);
		EngineHost.Run(2);
	}

	private string said { get { return output.ToString(); } }

	[Fact]
	public void StartPlaysMusicAndSetsUpLevel1() {
		Assert.Contains("music: play music", said);
		Assert.Contains("scene: AnimalsLevel1", said);
		Assert.Equal("Level 1", find("LabelLevelName").GetComponent<UILabel>().text);
		Assert.Equal("Levels", find("LabelLevels").GetComponent<UILabel>().text);
		Assert.Equal("Well done!", find("LabelEndGame").GetComponent<UILabel>().text);
		Assert.False(find("CheckboxMusic").GetComponent<UIToggle>().value);
		Assert.Equal(1, PlayerPrefs.GetInt("pack_last_level_0"));
		Assert.Equal("Animals-1", Main.link.last_level);
		// The three pieces start in a row with x values of -200, 0 and 200.
		Assert.Equal(new[] { -200f, 0, 200 }, find("PanelItems").GetComponentsInChildren<GameItem>().Select(i => i.transform.localPosition.x).OrderBy(x => x));
		Assert.Equal(1, find("1_SpriteItem").GetComponent<UISprite>().alpha);
		Assert.Equal(50, find("2_SpritePlace").GetComponent<BoxCollider>().size.x);
		Assert.Equal("Level1", find("SpriteCrntLevel").transform.parent.name);
	}

	[Fact]
	public void PieceDroppedOnItsOutlineSnapsThere() {
		// Read before the drop because the outline object no longer exists afterwards, as the last
		// assertion shows.
		Vector3 outline = find("1_SpritePlace").transform.localPosition;
		place(1, 1);
		EngineHost.Run(1);

		GameObject piece = find("1_SpriteItem");
		Assert.Equal("PanelPlaces", piece.transform.parent.name);
		Assert.Equal(outline, piece.transform.localPosition);
		Assert.Equal(2, piece.GetComponent<UISprite>().depth);
		Assert.Equal("k1", piece.GetComponent<UISprite>().spriteName);
		Assert.Equal(1, piece.transform.localScale.x);
		Assert.Contains("sound: 1_SpriteItem", said);
		Assert.Null(find("1_SpritePlace"));
	}

	[Fact]
	public void PieceDroppedElsewhereGoesBackAndOnlyAWrongOutlineSoundsWrong() {
		GameObject piece = find("1_SpriteItem");
		Vector3 home = piece.transform.localPosition;
		// A drop 120 units above the piece's start lands on no outline. The piece returns home at
		// 0.9 scale, and no error sound plays.
		Assert.True(UICamera.Drag(piece, new Vector3(home.x, home.y + 120, 0)));
		EngineHost.Run(1);
		Assert.Equal(home, piece.transform.localPosition);
		Assert.Equal(0.9f, piece.transform.localScale.x, 3);
		Assert.DoesNotContain("sound: no_sound", said);

		// A drop on another piece's outline also sends the piece home, but this time the error
		// sound plays and that outline stays.
		place(1, 3);
		EngineHost.Run(1);
		Assert.Equal(home, piece.transform.localPosition);
		Assert.Contains("sound: no_sound", said);
		Assert.NotNull(find("3_SpritePlace"));
	}

	[Fact]
	public void TwinsFitEachOthersOutline() {
		// Piece 2 touches its twin's outline, then its own beside it too, then leaves its own.
		GameObject piece = find("2_SpriteItem");
		// With outline 2 at x=140, the piece's stops at x=200, 170 and 230 are 60, 30 and 90 units
		// away from it.
		find("2_SpritePlace").transform.localPosition = new Vector3(140, 100, 0);
		// Sending OnPress directly keeps the press open, so the piece can be moved between frames,
		// which a single UICamera.Drag cannot do.
		piece.SendMessage("OnPress", true);
		foreach (float x in new[] { 200f, 170, 230 }) {
			piece.transform.localPosition = new Vector3(x, 100, 0);
			EngineHost.Run(0.2f);
		}
		piece.SendMessage("OnPress", false);
		EngineHost.Run(1);
		// The piece is released at x=230 yet ends up at x=200, the first place it touched.
		Assert.Equal(new Vector3(200, 100, 0), piece.transform.localPosition);
		// Piece 3 is accepted on outline 2, so pieces 2 and 3 fit each other's outlines.
		place(3, 2);
		EngineHost.Run(1);
		Assert.Equal("PanelPlaces", find("2_SpriteItem").transform.parent.name);
		Assert.Equal("PanelPlaces", find("3_SpriteItem").transform.parent.name);
		Assert.DoesNotContain("sound: no_sound", said);
	}

	[Fact]
	public void LastPieceEndsLevelWithBalloonsStatisticsAndNextButton() {
		place(1, 1);
		place(2, 2);
		place(3, 3);
		EngineHost.Run(1);
		Assert.False(find("SpriteButtonHelp").GetComponent<UISprite>().enabled);
		Assert.Contains("sound: Sprite0_sound", said);
		// One second after the last piece, ten balloons are up, while the end panel and the levels
		// arrow are still off.
		Assert.Equal(10, find("Anchor").GetComponentsInChildren<UISprite>().Count(s => s.name.StartsWith("balloon-")));
		Assert.False(find("SpriteArrowLevels").GetComponent<BoxCollider>().enabled);
		Assert.False(find("PanelEndGame").GetComponent<UIPanel>().enabled);

		EngineHost.Run(13);
		Assert.DoesNotContain(find("Anchor").GetComponentsInChildren<UISprite>(), s => s.name.StartsWith("balloon-"));
		Assert.True(find("PanelEndGame").GetComponent<UIPanel>().enabled);
		Assert.True(find("ButtonNextLevel").GetComponent<BoxCollider>().enabled);
		Assert.True(find("SpriteArrowLevels").GetComponent<BoxCollider>().enabled);
		Assert.Contains("sound: final_sound_", said);
		// The statistics are written by the time the end panel shows: the level is marked visited,
		// it took 3 seconds, and 10 balloons were created.
		Assert.Equal(1, PlayerPrefs.GetInt("level_visited_Animals_0"));
		Assert.Equal(3, PlayerPrefs.GetInt("level_seconds_Animals_0"));
		Assert.Equal(10, PlayerPrefs.GetInt("balloons_created"));
	}

	/// <summary>
	/// Each pair of rows brackets a boundary. A 9-second solve gives 7 balloons and 10 seconds
	/// gives 5; 19 seconds gives 5 and 20 gives 3. The waits end in .2 so that each pause falls
	/// clear of a whole-second edge.
	/// </summary>
	[Theory]
	[InlineData(0, 3, 10)]
	[InlineData(1.2f, 5, 7)]
	[InlineData(5.2f, 9, 7)]
	[InlineData(6.2f, 10, 5)]
	[InlineData(15.2f, 19, 5)]
	[InlineData(16.2f, 20, 3)]
	public void BalloonsFollowSolvingTime(float wait, int seconds, int balloons) {
		place(1, 1);
		place(2, 2);
		EngineHost.Run(wait);
		place(3, 3);
		EngineHost.Run(1);
		Assert.Equal(seconds, PlayerPrefs.GetInt("level_seconds_Animals_0"));
		Assert.Equal(balloons, PlayerPrefs.GetInt("balloons_created"));
	}

	[Theory]
	[InlineData(2, "sound: 1_figure")]
	[InlineData(3, "sound: !finalsound")]
	public void FinaleComesBeforeSceneSoundAndBalloons(int level, string first) {
		load(level);
		place(1, 1);
		place(2, 2);
		place(3, 3);
		// At 0.8 seconds no balloon exists yet; by 3 seconds one does, after this level's own
		// finale sound.
		EngineHost.Run(0.8f);
		Assert.Null(find("balloon-0"));
		EngineHost.Run(2.2f);
		Assert.True(said.IndexOf(first) < said.IndexOf("sound: Sprite0_sound"));
		Assert.NotNull(find("balloon-0"));
		if (level == 2) {
			Assert.True(find("1_figure").GetComponent<UISprite>().enabled);
			Assert.False(find("Sprite1_for_place").GetComponent<UISprite>().enabled);
		}
	}

	[Fact]
	public void NextButtonLoadsNextLevelAndLevel10WrapsToLevel1() {
		solveAndWait();
		Assert.True(UICamera.Click(find("ButtonNextLevel")));
		EngineHost.Run(2);
		Assert.Equal("AnimalsLevel2", Application.loadedLevelName);

		// Loading a level stores its number in pack_last_level_0. Solving level 10 stores 1, so
		// the next level wraps around.
		load(10);
		Assert.Equal(582, find("PanelLevelNumbers").GetComponent<UIPanel>().clipRange.x);
		Assert.Equal("Level10", find("SpriteCrntLevel").transform.parent.name);
		Assert.Equal(10, PlayerPrefs.GetInt("pack_last_level_0"));
		solveAndWait();
		Assert.Equal(1, PlayerPrefs.GetInt("pack_last_level_0"));
		Assert.True(UICamera.Click(find("ButtonNextLevel")));
		EngineHost.Run(2);
		Assert.Equal("AnimalsLevel1", Application.loadedLevelName);
	}

	[Fact]
	public void TutorialRunsUntilATouchAndHelpTogglesIt() {
		EngineHost.Run(3);
		Assert.Contains("sound: PanelTutorial", said);
		Assert.Contains("sound: click", said);
		Assert.Equal("PanelTutorial", find("tutorial_item").transform.parent.name);

		// Any touch stops the tutorial, even a click on an outline, and the tutorial is gone after
		// a single frame.
		Assert.True(UICamera.Click(find("2_SpritePlace")));
		EngineHost.Step();
		Assert.Null(find("PanelTutorial"));
		Assert.Null(find("tutorial_item"));
		load(2);
		Assert.Null(find("PanelTutorial"));

		// The help button brings the tutorial back after 3 seconds; a second click removes it at
		// once.
		Assert.True(UICamera.Click(find("SpriteButtonHelp")));
		EngineHost.Run(3);
		Assert.NotNull(find("tutorial_item"));
		Assert.True(find("SpriteButtonHelpOn").GetComponent<UISprite>().enabled);
		Assert.True(UICamera.Click(find("SpriteButtonHelp")));
		Assert.Null(find("PanelTutorial"));
	}

	[Fact]
	public void CheckedBoxesTurnMusicAndSoundOff() {
		// A checked box means off. The last music line is "stop", and a wrong drop makes no sound.
		Assert.True(UICamera.Click(find("CheckboxMusic")));
		Assert.True(UICamera.Click(find("CheckboxSound")));
		Assert.EndsWith("music: stop" + Environment.NewLine, said);
		Assert.Equal(0, PlayerPrefs.GetInt("music_enabled"));
		place(1, 3);
		Assert.DoesNotContain("sound: no_sound", said);

		// Both boxes stay checked after loading another level, because the settings are kept in
		// PlayerPrefs.
		load(2);
		Assert.True(find("CheckboxMusic").GetComponent<UIToggle>().value);
		Assert.True(find("CheckboxSound").GetComponent<UIToggle>().value);

		Assert.True(UICamera.Click(find("CheckboxMusic")));
		Assert.True(UICamera.Click(find("CheckboxSound")));
		Assert.EndsWith("music: play music" + Environment.NewLine, said);
		Assert.Equal(1, PlayerPrefs.GetInt("sound_enabled"));
		place(1, 3);
		Assert.Contains("sound: no_sound", said);
	}

	[Fact]
	public void LevelsPanelOpensOnArrowAndClosesOnTouchOutsideOrPiece() {
		GameObject arrow = find("SpriteArrowLevels");
		// The level buttons refuse clicks while the panel is closed.
		Assert.False(UICamera.Click(find("Level3")));
		Assert.True(UICamera.Click(arrow));
		EngineHost.Run(0.1f);
		Assert.True(find("PanelLevelNumbers").GetComponent<UIPanel>().enabled);
		EngineHost.Run(0.2f);
		Assert.Equal(200, find("PanelTop").transform.localPosition.y);
		Assert.Equal(1, find("PanelLevelNumbers").GetComponent<UIPanel>().alpha);
		Assert.True(UICamera.Click(find("Level3")));

		// After 6 seconds the level name is hidden; closing the panel shows it again.
		EngineHost.Run(6);
		Assert.False(find("LabelLevelName").GetComponent<UILabel>().enabled);
		Assert.True(UICamera.Click(find("SpriteCloseTopMenu")));
		EngineHost.Run(0.3f);
		Assert.Equal(330, find("PanelTop").transform.localPosition.y);
		Assert.False(UICamera.Click(find("Level3")));
		Assert.True(find("LabelLevelName").GetComponent<UILabel>().enabled);

		// A drag that ends where it began still opens the panel. Clicking a piece closes it, which
		// switches the level colliders off again.
		Assert.True(UICamera.Drag(arrow, arrow.transform.localPosition));
		EngineHost.Run(0.3f);
		Assert.True(find("Level3").GetComponent<BoxCollider>().enabled);
		Assert.True(UICamera.Click(find("1_SpriteItem")));
		EngineHost.Run(0.3f);
		Assert.False(find("Level3").GetComponent<BoxCollider>().enabled);
	}

	[Fact]
	public void LevelNameHidesAboutSixSecondsAfterItsLatestShowing() {
		UILabel label = find("LabelLevelName").GetComponent<UILabel>();
		EngineHost.Run(4);
		Assert.True(label.enabled);
		EngineHost.Run(1.5f);
		Assert.False(label.enabled);

		// The last close comes 3 seconds into the loop. At 4.5 seconds after it the name still
		// shows; at 6.5 seconds it is hidden.
		for (int i = 0; i < 2; i++) {
			Assert.True(UICamera.Click(find("SpriteArrowLevels")));
			Assert.True(UICamera.Click(find("SpriteCloseTopMenu")));
			EngineHost.Run(3);
		}
		EngineHost.Run(1.5f);
		Assert.True(label.enabled);
		Assert.Equal(1, label.alpha);
		EngineHost.Run(2);
		Assert.False(label.enabled);
	}

	[Fact]
	public void StarsShowGrowShrinkAndHide() {
		UISprite[] stars = find("PanelStars").GetComponentsInChildren<UISprite>();
		var grown = new bool[stars.Length];
		var hidden = new bool[stars.Length];
		for (int frame = 0; frame < 30 * 30; frame++) {
			EngineHost.Step();
			for (int i = 0; i < stars.Length; i++) {
				// A star counts as hidden only after it has been seen grown: disabled and at
				// exactly zero scale. A star that never grew cannot pass.
				if (stars[i].enabled && stars[i].transform.localScale.x > 0.25f) grown[i] = true;
				else if (grown[i] && !stars[i].enabled && stars[i].transform.localScale.x == 0) hidden[i] = true;
			}
		}
		Assert.All(hidden, Assert.True);
	}
}
