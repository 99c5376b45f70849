using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Dracula.Tests
{
	/// <summary>The game started as Unity starts it: the example host run as a child process with scripted input; the printed screens are read back.</summary>
	public class StartTests
	{
		/// <summary>
		/// A fresh folder for each instance, passed to the host only through its environment, so
		/// tests never share a profile.
		/// </summary>
		internal string myDataFolder = Path.Combine(Path.GetTempPath(), "dracula-start-" + Guid.NewGuid().ToString("N"));

		/// <summary>The screens the host printed for the input (split at "--- screen").</summary>
		internal string[] run(params string[] input)
		{
			var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "example.dll"))
			{
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				WorkingDirectory = AppContext.BaseDirectory
			};
			// Set on the child's start info only, so the test process's own environment is
			// unchanged.
			start.Environment["DRACULA_DATA_DIR"] = myDataFolder;
			using (var process = Process.Start(start))
			{
				// All commands are written at once and the input is then closed, so the host reads
				// to end of input. The trailing "\n" completes the last command's line; run() with
				// no input writes just "\n".
				process.StandardInput.Write(string.Join("\n", input) + "\n");
				process.StandardInput.Close();
				// The output is read to its end before waiting for exit, so the host can never
				// block on a full output pipe while the test waits for it.
				var output = process.StandardOutput.ReadToEnd();
				// Fails the test if the host has not exited within 60000 ms or exits with a
				// nonzero code.
				Assert.True(process.WaitForExit(60000));
				Assert.Equal(0, process.ExitCode);
				// Entries are the text between separators. RemoveEmptyEntries drops the empty
				// piece before a leading separator, while a message printed before the first
				// screen becomes an entry of its own, as in the camera-effect test. The host's
				// final screen at exit is always the last entry.
				return output.Split("--- screen\n", StringSplitOptions.RemoveEmptyEntries);
			}
		}

		private string profile()
		{
			return File.ReadAllText(Path.Combine(myDataFolder, "profiles.json"));
		}

		private static readonly string[] playLevel1 =
		{
			"click PlayButton", "click PlayLevelButton1", "wait 2000", "click DraculaDialogWindow", "wait 500", "click ClickToStartText"
		};

		[Fact]
		public void StartShowsTheMainMenuGreetingThePlayer()
		{
			var screen = run()[0];
			Assert.Contains("MainMenuWindow MainMenuWindow", screen);
			Assert.Contains("TextObjectTMP UserName \"Hello, <color=#FFFFFF>Player!\"", screen);
			Assert.Contains("TextObjectTMP GameplayModeText \"Newbie\"", screen);
			Assert.Contains("NIButtonMesh AchievesButton", screen);
		}

		[Fact]
		public void MenuStepsTheModeShowsModeTooltipsAndQuitsAfterConfirmation()
		{
			var screens = run("click ChangeGameplayModeButton1", "screen", "click ChangeGameplayModeButton0", "click ChangeGameplayModeButton0", "screen",
				"hover ExpertModeButton", "wait 500", "screen", "click ExitButton", "click ActionButton", "screen");
			Assert.Contains("GameplayModeText \"Expert\"", screens[0]);
			Assert.Contains("GameplayModeText \"Relax\"", screens[1]);
			Assert.Contains("TextObjectTMP Text \"Expert: tight time limits.\"", screens[2]);
			Assert.Equal(4, screens.Length); // the last "screen" is never read: the game quit, the host printed its final screen
			Assert.Contains("MainMenuWindow", screens[3]);
		}

		[Fact]
		public void MenuButtonsOpenTheirWindows()
		{
			var screens = run("click OptionsButton", "screen", "click CloseButton", "click AchievesButton", "screen", "click CloseButton",
				"click AuthorsButton", "screen", "click CloseButton", "click ChangePlayerButton", "screen");
			Assert.Contains("DraculaOptionsWindow DraculaOptionsWindow", screens[0]);
			Assert.Contains("AchievesWindow AchievesWindow", screens[1]);
			Assert.DoesNotContain("DraculaOptionsWindow", screens[1]);
			Assert.Contains("DraculaAuthorsWindow DraculaAuthorsWindow", screens[2]);
			Assert.Contains("DraculaChangePlayerWindow DraculaChangePlayerWindow", screens[3]);
		}

		[Fact]
		public void MapShowsPassedLevelsTheLevelToPlayLockedLevelsAndLevelInfoOnHover()
		{
			var screens = run("click PlayButton", "screen", "hover PlayLevelButton1", "wait 1000", "screen");
			Assert.Contains("TextObjectTMP InfoText \"Levels passed: 0 of 3\"", screens[0]);
			Assert.Contains("NIButtonMesh PlayLevelButton1 mesh=mapico2\n", screens[0]);
			Assert.Contains("NIButtonMesh PlayLevelButton2 mesh=mapico1 disabled", screens[0]);
			Assert.DoesNotContain("MapInfoPopup", screens[0]);
			Assert.Matches(new Regex("MapInfoPopup MapInfoPopup\n(.*\n)*.*\"Level 1\""), screens[1]);
			// The host writes its JSON with ": " after each key, unlike the compact profiles the
			// tests write, so the checks use the host's format.
			Assert.Contains("\"MAP_COMICS_PLAYED\": true", profile());
		}

		/// <summary>Wood cut at the sawmill (20 needed, 5 a cut), the worker sent again once it is done.</summary>
		private const string cut = "click sawmillshop\nclick Button\nwait 2000";

		/// <summary>The input to play level 1, then the rest.</summary>
		private string[] play(params string[] input)
		{
			// The commands are joined into one multi-line argument, and run joins again with "\n",
			// so a multi-line string such as cut counts as several commands.
			return run(string.Join("\n", playLevel1) + "\n" + string.Join("\n", input));
		}

		/// <summary>Each of the lines is a whole line of the screen (but for indentation).</summary>
		private static void shows(string screen, params string[] lines)
		{
			foreach (var expected in lines)
			{
				// Regex.Escape makes quotes and parentheses match literally. "^ *" allows
				// indentation only, and in Multiline mode "$" matches before each "\n".
				Assert.Matches(new Regex("^ *" + Regex.Escape(expected) + "$", RegexOptions.Multiline), screen);
			}
		}

		/// <summary>The line of the object of that name on the screen.</summary>
		private static string line(string screen, string name)
		{
			// Yields "" when no object has that name, which lets tests assert absence. "( .*)?$"
			// makes the name a whole token, so "worker" does not match the line of "workers".
			return Regex.Match(screen, "^ *\\S+ " + Regex.Escape(name) + "( .*)?$", RegexOptions.Multiline).Value.Trim();
		}

		[Fact]
		public void LevelStartsAfterItsDialogAndABuildingsMenuSendsAWorkerToWork()
		{
			// Screens: [0] dialog, [1] sawmill menu, [2] its tooltip, [3] 300 ms after sending,
			// [4] 2000 ms after, [5] 4000 ms after.
			var screens = run(playLevel1[0], playLevel1[1], "wait 2000", "screen", playLevel1[3], playLevel1[4], playLevel1[5], "click sawmillshop", "wait 500", "screen",
				"hover Button", "wait 800", "screen", "click Button", "wait 300", "screen", "wait 1700", "screen", "wait 2000", "screen");
			shows(screens[0], "TextObjectTMP DialogText \"Build the village before sunrise!\"", "TextObjectTMP LevelNumberText \"Level <color=#C1E056>1\"", "TextObjectTMP TaskText \"Quarry stone\"");
			Assert.Contains("LevelMenuPopup LevelMenuPopup\n        MenuButtonComponent MenuButtonComponent", screens[1]);
			Assert.Matches(new Regex("LevelInfoPopup LevelInfoPopup\n(.*\n)*.*\"Cut wood: 5 gold for 5 wood\""), screens[2]);
			// the worker leaves the castle for the sawmill's door, cuts, throws a log in, and comes back
			shows(screens[3], "TextObjectTMP gold \"15\"", "TextObjectTMP workers \"1\"");
			Assert.StartsWith("MeshAnimator worker mesh=worker seq=run0 at=-", line(screens[3], "worker"));
			shows(screens[4], "TextObjectTMP wood \"5\"", "MeshAnimator sawmillshop mesh=sawmill seq=saw at=-3,0", "MeshAnimator circle_green mesh=highlight1", "MeshAnimator log mesh=log seq= at=-2.5,0");
			// An empty line means the worker object is gone once it is back.
			Assert.Equal("", line(screens[5], "worker"));
			shows(screens[5], "TextObjectTMP workers \"2\"");
		}

		[Fact]
		public void BoostersStartFromTheirSlotsTakeEffectAndEndWithTheirTimers()
		{
			var screens = play("screen", "wait 61000", "screen", "click BonusButton3", "click BonusButton6", "click BonusButton7", "hover BonusButtonDark3", "wait 500", "screen",
				"click sawmillshop", "click Button", "wait 3000", "screen", "wait 18000", "click sawmillshop", "click Button", "wait 3000", "screen");
			// passive ones start themselves: a worker more, until their time is up; active ones wait for their slot's progress
			shows(screens[0], "TextObjectTMP workers \"2\"", "NIButtonMesh BonusButtonDark3 mesh=bonusbtndark");
			// Two digits starting with 1, so 10 to 19 are left.
			Assert.Matches("TimerText1 \"1[0-9]\"", screens[0]);
			shows(screens[1], "TextObjectTMP workers \"1\"", "TextObjectTMP TimerText1 \"0\"", "NIButtonMesh BonusButton3 mesh=dpbonusbtn1");
			// wood amulet: its timer runs, its neighbours wait, a cut gives 10 wood; level-up completes the smithy's work (+12 gold), gather the tree's (+2 wood)
			shows(screens[2], "TextObjectTMP TimerText3 \"20\"", "NIButtonMesh BonusButtonDark5 mesh=bonusbtndark", "TextObjectTMP Text \"More wood from each cut for a while.\"", "TextObjectTMP gold \"32\"", "TextObjectTMP wood \"2\"", "MeshAnimator tree mesh=tree seq=shake at=-1,2");
			// The amulet's cut adds 10 wood to the 2 from the tree: 12.
			shows(screens[3], "TextObjectTMP wood \"12\"");
			// the amulet's time is up: its slot is no longer active, a cut gives 5 wood
			shows(screens[4], "TextObjectTMP TimerText3 \"0\"", "TextObjectTMP wood \"17\"");
			Assert.Equal("", line(screens[4], "BonusActive3"));
		}

		[Fact]
		public void DoneTasksCompleteTheLevelWithStarsSavedRestartReplaysAndPauseOpensThePauseWindow()
		{
			var screens = play("click smithy", cut, cut, cut, cut, "wait 5000", "screen", "click RestartButton", "wait 2000", "screen",
				playLevel1[3], playLevel1[4], playLevel1[5], "click PauseButton", "wait 500", "screen",
				"click MapButton", "click ActionButton", "wait 2000", "screen");
			// the castle's onTriggerEvent and the smithy's waitEvent follow the levelCompleted trigger
			shows(screens[0], "LevelWinPopup LevelWinPopup", "MeshAnimatorObject Star2 mesh=star", "MeshAnimatorObject MovingCloud mesh=cloud", "MeshAnimator smithy mesh=smithy seq=celebrate at=2,2");
			var saved = profile();
			Assert.Contains("\"newbie_STARS_LEVEL_1\": 3", saved);
			Assert.Contains("\"newbie_COMPLETED_LEVEL_1\": true", saved);
			Assert.Contains("\"newbie_PLAY_TIMES_LEVEL_1\": 1", saved);
			// Any four-digit value from 1000 to 9999.
			Assert.Matches("\"newbie_BEST_TIME_LEVEL_1\": [1-9]\\d{3}\\b", saved);
			Assert.Contains("\"ACHIEVE_COMPLETED_9\": true", saved); // three sawmill works within a minute: the build3in1minute variable completes it
			// the replay: the castle in its idle animation's base sequence; the cloud went with the completed level
			shows(screens[1], "TextObjectTMP DialogText \"Build the village before sunrise!\"", "TextObjectTMP gold \"20\"", "MeshAnimator castle mesh=castle seq=idle0 at=0,0");
			Assert.DoesNotContain("MovingCloud", screens[1]);
			shows(screens[2], "PauseWindow PauseWindow");
			// its map button, confirmed: the level goes, and the pause window with it
			shows(screens[3], "DraculaMapWindow DraculaMapWindow");
			Assert.DoesNotContain("PauseWindow", screens[3]);
		}

		[Fact]
		public void NextAfterTheLastLevelOpensTheAuthorsAndEarlierLevelsGoToTheMap()
		{
			Directory.CreateDirectory(myDataFolder);
			File.WriteAllText(Path.Combine(myDataFolder, "profiles.json"), "{\"current\":\"Player\",\"profiles\":{\"Player\":{\"MAP_COMICS_PLAYED\":true," +
				"\"newbie_COMPLETED_LEVEL_1\":true,\"newbie_STARS_LEVEL_1\":3,\"newbie_COMPLETED_LEVEL_2\":true,\"newbie_STARS_LEVEL_2\":2}}}");
			// With one worker, each cut waits a further 1500 ms before the next is sent.
			var cutAlone = cut + "\nwait 1500"; // level 3: one worker
			shows(run(playLevel1[0], "click PlayLevelButton3", "wait 2000", playLevel1[3], playLevel1[4], playLevel1[5], cutAlone, cutAlone, cutAlone, "wait 6000", "click NextButton", "wait 1000", "screen")[0],
				"DraculaAuthorsWindow DraculaAuthorsWindow");
			Assert.Contains("\"newbie_COMPLETED_LEVEL_3\": true", profile());

			// Same data folder, so level 3 is already saved as completed; level 1's Next goes to
			// the map.
			shows(play(cut, cut, cut, cut, "wait 5000", "click NextButton", "wait 1000", "screen")[0], "TextObjectTMP InfoText \"Levels passed: 3 of 3\"");
		}

		[Fact]
		public void LevelDataFeaturesAndActionsTakeEffectInPlay()
		{
			var screens = play("click castle", "click Button@4", "wait 300", cut, "wait 500", "screen", "click castle", "click Button@3", "click tree", "wait 300", "screen",
				"click castle", "click Button@2", "wait 1000", "click smithy", "wait 4000", "screen", "click castle", "click Button@1", "wait 500", "screen", "click ActionButton", "wait 2000", "screen");
			// hire (addActorToBase, insertBrain, saveDotPositions) costs 10 gold and adds a worker at the castle; the cut (sendWorker, throwObject, workCompleted's circlesEffect)
			shows(screens[0], "TextObjectTMP gold \"5\"", "TextObjectTMP workers \"3\"", "TextObjectTMP wood \"5\"", "MeshAnimator circle_green mesh=highlight1");
			// bats (createBaseOfWorker): the tree's work (actorRole bat) gets a bat
			shows(screens[1], "TextObjectTMP gold \"0\"");
			Assert.StartsWith("MeshAnimator bat mesh=bat seq=run0", line(screens[1], "bat"));
			// sell (repeater: 3 times 2 gold for 5 wood); the tree's returnedToBase (+2 wood) and workCompleted (harvestEffect); the smithy's workCompleted (+12 gold)
			shows(screens[2], "TextObjectTMP gold \"13\"", "TextObjectTMP wood \"2\"", "MeshAnimator tree mesh=tree seq=shake at=-1,2");
			// give up (openFailedMenu): the failed window; its Restart replays the level
			shows(screens[3], "TextObjectTMP FirstText \"The level is lost. Play it again?\"");
			shows(screens[4], "TextObjectTMP DialogText \"Build the village before sunrise!\"", "TextObjectTMP wood \"0\"");
		}

		[Fact]
		public void EffectsPlacedOnTheCameraRenderTheirLoadedParameters()
		{
			var screens = run("effect SunRaysEffect {\"_X\":0.75,\"_RayColor1\":\"0.2,0.4,0.6,0.8\",\"_Speed1\":2.5}", "effect TintEffect {\"_Tint\":\"1,0,0,1\",\"_Intensity\":0.3}",
				"effect NoSuchEffect {}", "effect HsbaEffect {\"_HSLAAdjust\":\"0.1,0.2,0.3,0.5\"}", "screen");
			// The unknown effect is reported before the first screen, so it is entry 0.
			Assert.Equal("no camera effect NoSuchEffect\n", screens[0]);
			Assert.StartsWith("SunRaysEffect Camera shader=VellaLio/Sun/SunRays _X=0.75 _RayColor1=RGBA(0.2, 0.4, 0.6, 0.8) ", line(screens[1], "Camera"));
			Assert.Contains(" _Speed1=2.5 ", line(screens[1], "Camera"));
			shows(screens[1], "TintEffect Camera shader=VellaLio/Other/TintShader _Tint=RGBA(1, 0, 0, 1) _Intensity=0.3");
			Assert.Contains("HsbaEffect Camera shader=VellaLio/Other/HSBA _HSLRangeMin=0 _HSLRangeMax=0 _HSLAAdjust=(0.1, 0.2, 0.3, 0.5)", screens[1]);
		}
	}
}
