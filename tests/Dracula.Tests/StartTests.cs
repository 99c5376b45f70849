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
			start.Environment["DRACULA_DATA_DIR"] = myDataFolder;
			using (var process = Process.Start(start))
			{
				process.StandardInput.Write(string.Join("\n", input) + "\n");
				process.StandardInput.Close();
				var output = process.StandardOutput.ReadToEnd();
				Assert.True(process.WaitForExit(60000));
				Assert.Equal(0, process.ExitCode);
				return output.Split("--- screen\n", StringSplitOptions.RemoveEmptyEntries);
			}
		}

		private string profile()
		{
			return File.ReadAllText(Path.Combine(myDataFolder, "profiles.json"));
		}

		private static readonly string[] playLevel1 =
		{
			"click PlayButton", "click PlayLevelButton1", "wait 2000", "click DraculaDialogWindow", "wait 500", "click ClickToStartText", "click sawmill", "wait 500"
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
		public void MapShowsPassedLevelsTheLevelToPlayLockedLevelsAndLevelInfoOnHover()
		{
			var screens = run("click PlayButton", "screen", "hover PlayLevelButton1", "wait 1000", "screen");
			Assert.Contains("TextObjectTMP InfoText \"Levels passed: 0 of 3\"", screens[0]);
			Assert.Contains("NIButtonMesh PlayLevelButton1 mesh=mapico2\n", screens[0]);
			Assert.Contains("NIButtonMesh PlayLevelButton2 mesh=mapico1 disabled", screens[0]);
			Assert.DoesNotContain("MapInfoPopup", screens[0]);
			Assert.Matches(new Regex("MapInfoPopup MapInfoPopup\n(.*\n)*.*\"Level 1\""), screens[1]);
			Assert.Contains("\"MAP_COMICS_PLAYED\": true", profile());
		}

		[Fact]
		public void LevelStartsAfterItsDialogAndABuildingsMenuButtonRunsItsFeature()
		{
			var screens = run(playLevel1[0], playLevel1[1], "wait 2000", "screen", playLevel1[3], playLevel1[4], playLevel1[5], playLevel1[6], playLevel1[7], "screen", "hover Button", "wait 800", "screen", "click Button", "screen");
			Assert.Contains("TextObjectTMP DialogText \"Build the village before sunrise!\"", screens[0]);
			Assert.Contains("TextObjectTMP LevelNumberText \"Level <color=#C1E056>1\"", screens[0]);
			Assert.Contains("TextObjectTMP TaskText \"Gather wood\"", screens[0]);
			Assert.Contains("LevelMenuPopup LevelMenuPopup\n        MenuButtonComponent MenuButtonComponent", screens[1]);
			Assert.Matches(new Regex("LevelInfoPopup LevelInfoPopup\n(.*\n)*.*\"Cut wood: 5 gold for 5 wood\""), screens[2]);
			Assert.Contains("TextObjectTMP gold \"15\"", screens[3]);
			Assert.Contains("TextObjectTMP wood \"5\"", screens[3]);
		}

		[Fact]
		public void DoneTasksCompleteTheLevelWithStarsSavedAndNextGoesToTheMap()
		{
			var input = new System.Collections.Generic.List<string>(playLevel1);
			input.AddRange(new[] { "click Button", "wait 500", "click sawmill", "wait 500", "click Button", "wait 4000", "screen", "click NextButton" });
			var screens = run(input.ToArray());
			Assert.Contains("LevelWinPopup LevelWinPopup", screens[0]);
			Assert.Contains("\"newbie_STARS_LEVEL_1\": 3", profile());
			Assert.Contains("\"newbie_COMPLETED_LEVEL_1\": true", profile());
			Assert.Contains("TextObjectTMP InfoText \"Levels passed: 1 of 3\"", screens[1]);
			Assert.Contains("NIButtonMesh PlayLevelButton2 mesh=mapico2\n", screens[1]);
		}
	}
}
