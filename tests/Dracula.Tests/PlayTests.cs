/*
 * Plays level 2 and the map end to end through StartTests: a profile is written into that
 * instance's data folder, then the example host runs with scripted input. Each "screen" in the
 * input adds one printed screen, and the host also prints a final screen when the input ends, so
 * the last index in each test is that final screen. Shared input arrays are joined with Concat to
 * build longer sessions from a common start.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Dracula.Tests
{
	/// <summary>Level 2 played through the start (the example host as a child process), for a player who completed level 1.</summary>
	public class PlayTests
	{
		/// <summary>
		/// xUnit makes a new instance for each test, so each test gets its own StartTests and its
		/// own fresh data folder.
		/// </summary>
		private readonly StartTests myStart = new StartTests();

		/// <summary>From the main menu to level 2: the map, the level's start dialog and tutorial boxes stay open.</summary>
		private static readonly string[] toLevel2 = { "click PlayButton", "click PlayLevelButton2", "wait 2000" };

		/// <summary>Level 2 started: dialog read, the first click, tutorial boxes closed.</summary>
		private static readonly string[] started = toLevel2.Concat(new[]
		{
			"click DraculaDialogWindow", "wait 500", "click DraculaDialogWindow", "wait 500", "click ClickToStartText", "click DraculaTutorialWindow", "click FaceTutorialBox"
		}).ToArray();

		/// <summary>Wood cut at the sawmill (which opens the potion recipe), then the laboratory's brew (its craft check).</summary>
		private static readonly string[] cutWood = { "click sawmillshop", "wait 500", "click Button", "wait 500" };
		/// <summary>
		/// Used after cutWood in both tests that use it, so the sawmill's Button has already opened
		/// the recipe before the laboratory is clicked.
		/// </summary>
		private static readonly string[] brew = { "click laboratory", "wait 500", "click Button" };

		/// <summary>
		/// Every test here except the bonus-button one starts as a player who has only level 1
		/// completed.
		/// </summary>
		private string[] play(params string[] input)
		{
			return playAfter(1, input);
		}

		/// <summary>The input run for a player who completed the levels up to lastCompleted.</summary>
		private string[] playAfter(int lastCompleted, params string[] input)
		{
			// The folder must exist before the profile is written into it.
			Directory.CreateDirectory(myStart.myDataFolder);
			// For example, lastCompleted 2 gives
			// ,"newbie_COMPLETED_LEVEL_1":true,"newbie_COMPLETED_LEVEL_2":true. The leading commas
			// let each entry follow MAP_COMICS_PLAYED, and lastCompleted 0 adds nothing.
			var levels = string.Concat(Enumerable.Range(1, lastCompleted).Select(n => ",\"newbie_COMPLETED_LEVEL_" + n + "\":true"));
			// Written before run, so the host finds the profile when it starts. Any profile from
			// an earlier call is overwritten.
			File.WriteAllText(Path.Combine(myStart.myDataFolder, "profiles.json"),
				"{\"current\":\"Player\",\"profiles\":{\"Player\":{\"MAP_COMICS_PLAYED\":true" + levels + "}}}");
			return myStart.run(input);
		}

		[Fact]
		public void MapUnlocksBonusButtonsByProgressWithTheirTooltips()
		{
			// With 24 levels completed, both bonus buttons are expected to be unlocked.
			var screens = playAfter(24, "click PlayButton", "hover BonusButton0", "wait 1000", "screen", "leave BonusButton0", "hover BonusButton1", "wait 1000", "screen");
			// The trailing newline ends the line right after the mesh name, so a line ending in "
			// disabled" would not match.
			Assert.Contains("NIButtonMesh BonusButton0 mesh=anchord8icolarge\n", screens[0]);
			Assert.Contains("NIButtonMesh BonusButton1 mesh=defiicons\n", screens[0]);
			Assert.Contains("TextObjectTMP Text \"The ghost ship's anchor: yours after level 23.\"", screens[0]);
			Assert.DoesNotContain("BonusButtonInfoPopup", screens[1]);
		}

		[Fact]
		public void StartDialogShowsEachFrameWithItsBackgroundSpeakerAndTranslatedText()
		{
			// Two "screen" commands give screens[0] and [1]. screens[2] is the final screen,
			// printed after the second dialog click.
			var screens = play(toLevel2.Concat(new[] { "screen", "click DraculaDialogWindow", "wait 500", "screen", "click DraculaDialogWindow", "wait 500" }).ToArray());
			// The escaped \n inside the quoted DialogText is a real newline, so the text is
			// expected to span two lines.
			Assert.Matches(new Regex("DraculaDialogWindow DraculaDialogWindow\n  MeshAnimatorObject BackScreen mesh=castlehall\n  MeshAnimatorObject Character0 mesh=dracula\n" +
				"  Multiline TextBox mesh=dialogtextbox\n    TextObjectTMP DialogText \"Dracula has woken up!\nThe castle needs repairs.\""), screens[0]);
			Assert.Matches(new Regex("BackScreen mesh=castlehall\n  MeshAnimatorObject Character1 mesh=igor\n  Multiline TextBox mesh=dialogtextbox\n    TextObjectTMP DialogText \"Yes, master.\""), screens[1]);
			Assert.DoesNotContain("Character0", screens[1]);
			Assert.DoesNotContain("DraculaDialogWindow", screens[2]);
			Assert.Contains("ClickToStartText \"Click to continue\"", screens[2]);
		}

		[Fact]
		public void LevelScriptOpensTheTutorialWindowAndTheFaceTutorialBoxUntilClicked()
		{
			var screens = play(toLevel2.Concat(new[] { "screen", "click FaceTutorialBox", "screen", "click DraculaTutorialWindow" }).ToArray());
			// Because . does not match a newline, each .*\n skips exactly one line, here the line
			// between the popup and its text.
			Assert.Matches(new Regex("FaceTutorialBox FaceTutorialBox\n  MeshAnimatorObject Face mesh=gamemapava0\n    FaceTutorialPopup FaceTutorialPopup\n.*\n" +
				"      TextObjectTMP Text \"Cut wood, then brew a potion in the laboratory.\""), screens[0]);
			Assert.Matches(new Regex("DraculaTutorialWindow DraculaTutorialWindow\n.*\n    Multiline Back mesh=tutorialbg\n    TextObjectTMP Text \"Click the building to repair it.\""), screens[0]);
			// Clicking the face box closes only that box; the tutorial window stays open until its
			// own click.
			Assert.DoesNotContain("FaceTutorialBox", screens[1]);
			Assert.Contains("DraculaTutorialWindow", screens[1]);
			Assert.DoesNotContain("DraculaTutorialWindow", screens[2]);
		}

		[Fact]
		public void OpenedRecipeCraftsInTheLaboratoryIntoTheCraftCompleteWindowAndTheSpecialResource()
		{
			// The screens come in this order: before cutting, after cutting, the craft popup,
			// after brewing, and then the final screen after OkButton.
			var screens = play(started.Concat(new[] { "screen" }).Concat(cutWood).Concat(new[] { "screen", "click CraftButton0", "wait 500", "screen" })
				.Concat(brew).Concat(new[] { "wait 500", "screen", "click OkButton", "wait 500" }).ToArray());
			// The craft button should only appear once the sawmill has opened the recipe.
			Assert.DoesNotContain("CraftButton0", screens[0]);
			Assert.Contains("CraftButton CraftButton0 mesh=craftbtnpotions", screens[1]);
			Assert.Matches(new Regex("LevelCraftPopup LevelCraftPopup\n.*\n  MeshAnimatorObject CraftBlock0 mesh=craftblock\n    TextObjectTMP TextLabel0 \"Brew a flying potion\"\n" +
				"    MeshAnimatorObject CraftItemIcon0 mesh=sourcesico10\n    MeshAnimatorObject CostItemIcon00 mesh=sourcesico0\n    TextObjectTMP CostValue00 \"5\"\n" +
				"    MeshAnimatorObject CostItemIcon01 mesh=sourcesico2\n    TextObjectTMP CostValue01 \"5\"\n    CompleteCraftButton CompleteCraftButton0"), screens[2]);
			// Icon2 is expected with no mesh.
			Assert.Matches(new Regex("CraftCompleteWindow CraftCompleteWindow\n.*\n        TextObjectTMP TitleText \"Flying potion brewed!\"\n        MeshAnimatorObject Icon0 mesh=sourcesico0\n" +
				"        MeshAnimatorObject Icon1 mesh=sourcesico2\n        MeshAnimatorObject Icon2\n        MeshAnimatorObject Icon3 mesh=sourcesico10\n" +
				"        TextObjectTMP DescriptionText \"Workers who drink it fly to their work.\""), screens[3]);
			Assert.Contains("TextObjectTMP SpecialResourceCount \"x1\"", screens[3]);
			Assert.Contains("TextObjectTMP gold \"30\"", screens[3]);
			Assert.Contains("TextObjectTMP wood \"0\"", screens[3]);
			Assert.DoesNotContain("CraftCompleteWindow", screens[4]);
			Assert.Contains("SpecialResourceCount \"x1\"", screens[4]);
		}

		[Fact]
		public void AchievementCompletedInPlayShowsInTheFoundWindowUntilItsTimeThenInTheList()
		{
			// After the brew, wait 3000 catches the found window and a further 5000 expects it
			// gone. The rest of the input goes pause, map (confirmed with ActionButton), main
			// menu, achievements, so the final screen shows the list.
			var screens = play(started.Concat(cutWood).Concat(brew).Concat(new[] { "wait 3000", "screen", "wait 5000", "screen", "click OkButton", "click PauseButton", "click MapButton",
				"click ActionButton", "wait 2000", "click MenuButton", "wait 1000", "click AchievesButton", "wait 1000" }).ToArray());
			// Here (.*\n)* may skip any number of lines, unlike the single-line .*\n above.
			Assert.Matches(new Regex("AchieveFoundWindow AchieveFoundWindow\n(.*\n)*  TextObjectTMP AchieveName \"Alchemist\"\n(.*\n)*  TextObjectTMP CollectedAchievesText \"Collected: 1/10\""), screens[0]);
			Assert.Contains("MeshAnimatorObject AchieveIcon mesh=achievementsico3", screens[0]);
			Assert.DoesNotContain("AchieveFoundWindow", screens[1]);
			Assert.Matches(new Regex("Item2\n        MeshAnimatorObject achieveLogo mesh=achievementsico3\n        TextObjectTMP achieveName \"Alchemist\"\n        TextObjectTMP achieveDesc \"Craft your first item.\""), screens[2]);
			Assert.Matches(new Regex("Item3\n        MeshAnimatorObject achieveLogo mesh=achievementsico0\n        TextObjectTMP achieveName \"Amulet bearer\""), screens[2]);
			Assert.Contains("TextObjectTMP CollectedText \"Collected: 1/10\"", screens[2]);
		}
	}
}
