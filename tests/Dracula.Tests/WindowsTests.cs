/*
 * Tests the game's windows and popups against freshly reset global services. WindowsTestBase
 * points the data folder at a new temp path and replaces the profiles, events, jobs and window
 * manager in GameContext. It also registers the three gameplay modes. Each test opens a window
 * through the manager or creates it directly, then clicks its buttons and steps the player loop
 * with frames. It checks named child texts, meshes and sizes. Dispose destroys all windows left in
 * the scene so they don't leak into the next test; derived constructors run after the base one, so
 * they see the reset context.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using dracula;
using dracula.manuscript;
using dracula.ui;
using Gameplay;
using ni.config;
using ni.core;
using ni.events;
using ni.game.achievements;
using ni.game.based;
using ni.game.based.text;
using ni.game.based.ui;
using ni.game.briefings;
using ni.game.logic;
using ni.game.tutorial;
using ni.manuscript;
using ni.timing;
using ni.ui;
using ni.utils.str;
using UnityEngine;
using Xunit;

namespace Dracula.Tests
{
	/// <summary>Each test starts with a fresh data folder, profiles, events, jobs, windows and the three gameplay modes.</summary>
	public abstract class WindowsTestBase : IDisposable
	{
		/// <summary>
		/// Replaces every shared GameContext service rather than clearing it, so nothing registered
		/// by an earlier test survives.
		/// </summary>
		protected WindowsTestBase()
		{
			var folder = Path.Combine(Path.GetTempPath(), "dracula-windows-" + Guid.NewGuid().ToString("N"));
			Environment.SetEnvironmentVariable("DRACULA_DATA_DIR", folder);
			GameContext.userProfiles = new ProfileStorage();
			GameContext.eventsManager = new EventsManager();
			GameContext.jobManager = new JobManager(false);
			GameContext.windowManager = new WindowsManager();
			GameContext.setDifficulty(0, DraculaStrings.str_newbie, true, true);
			GameContext.setDifficulty(1, DraculaStrings.str_expert, true, true);
			GameContext.setDifficulty(2, DraculaStrings.str_relax, false, true);
		}

		/// <summary>
		/// xUnit creates a new instance per test and calls Dispose after each one, so every window
		/// found here belongs to the test just run.
		/// </summary>
		public void Dispose()
		{
			foreach (var window in UnityEngine.Object.FindObjectsOfType<UIWindowBaseObject>())
			{
				window.destroy();
			}
		}

		/// <summary>
		/// Turns seconds into step count: the loop runs while i &lt; seconds / FRAME_TIME, so a
		/// fractional quotient rounds up, e.g. a quotient of 12.5 runs 13 steps.
		/// </summary>
		protected static void frames(float seconds)
		{
			for (int i = 0; i < seconds / PlayerLoop.FRAME_TIME; i++)
			{
				PlayerLoop.step();
			}
		}

		/// <summary>
		/// Returns the last object FindObjectsOfType reports, or null when no window of that type
		/// exists.
		/// </summary>
		protected static T window<T>() where T : UIWindowBaseObject
		{
			return UnityEngine.Object.FindObjectsOfType<T>().LastOrDefault();
		}

		/// <summary>
		/// Reads the text of the TextObjectTMP child with the given name under parent.
		/// </summary>
		protected static string text(BaseObject parent, string childName)
		{
			return parent.getChildByName<TextObjectTMP>(childName).getText();
		}
	}

	public class AchievementWindowsTests : WindowsTestBase
	{
		/// <summary>
		/// Runs after the base constructor, so the config loads into the fresh profile storage and
		/// reset applies there.
		/// </summary>
		public AchievementWindowsTests()
		{
			AchieveManager.loadConfig("achieve");
			AchieveManager.reset("achieve");
		}

		[Fact]
		public void ListShowsEveryAchievementWithItsStateAndTheCount()
		{
			AchieveManager.setAchieveCompleted(2, false);
			var achieves = GameContext.windowManager.openWindowWithFog<AchievesWindow>(Str.create("Data/Windows/achieves"), WindowType.System, null);
			var items = achieves.getChildByName<GridTable>("Content").getChildren();

			// Ten items means one list entry per configured achievement, not only completed ones.
			Assert.Equal(10, items.Count);
			Assert.Equal("Castle keeper", text(items[0], "achieveName"));
			Assert.Equal("Complete the first level.", text(items[0], "achieveDesc"));
			Assert.False(items[0].getChildByName<NICheckboxMesh>("achieveCheckbox").isChecked());
			Assert.Equal("achievementsico0", items[0].getChildByName<MeshAnimatorObject>("achieveLogo").getResName().String);
			Assert.True(items[2].getChildByName<NICheckboxMesh>("achieveCheckbox").isChecked());
			Assert.Equal("achievementsico3", items[2].getChildByName<MeshAnimatorObject>("achieveLogo").getResName().String);
			// The count reflects the single achievement completed at the start of this test.
			Assert.Equal("Collected: 1/10", text(achieves, "CollectedText"));
		}

		[Fact]
		public void CompletedAchievementShowsInTheFoundWindowAndHidesOnOkOrAfterItsTimeout()
		{
			var found = GameContext.windowManager.openWindow<AchieveFoundWindow>(Str.create("Data/Windows/AchieveFound"), WindowType.Popup);
			// Hidden first so the later isActive check proves the completion brought it back.
			found.hideNow();
			AchieveManager.startListen(1);
			GameContext.eventsManager.fireEvent(new TriggerCompletedEvent("levelCompleted"));
			// The event is fired between startListen and stopListen so the manager reacts to it.
			AchieveManager.stopListen();

			// The popup appears after a delay, so 2.6 s pass before its contents are checked.
			frames(2.6f);
			Assert.True(found.isActive());
			Assert.Equal("Castle keeper", text(found, "AchieveName"));
			Assert.Equal("Collected: 1/10", text(found, "CollectedAchievesText"));
			Assert.Equal("achievementsico1", found.getChildByName<MeshAnimatorObject>("AchieveIcon").getResName().String);
			found.getChildByName<NIButtonMesh>("OkButton").click();
			Assert.False(found.isActive());

			// A direct completion, not only an event, also shows the popup once the previous one
			// was closed with OK.
			AchieveManager.setAchieveCompleted(3, true);
			frames(2.6f);
			Assert.Equal("Amulet bearer", text(found, "AchieveName"));
			Assert.Equal("Collected: 2/10", text(found, "CollectedAchievesText"));
			// The timeout is in milliseconds; the popup is still shown 0.5 s before it and hidden
			// 0.1 s after it.
			frames(GameConfig.TimeToShowAchieveFoundPopup / 1000f - 0.5f);
			Assert.True(found.isActive());
			frames(0.6f);
			Assert.False(found.isActive());
		}
	}

	public class TutorialAndDialogWindowsTests : WindowsTestBase
	{
		[Fact]
		public void FaceTutorialBoxCommandShowsItsTextInThePopup()
		{
			// The factory must be registered before execute can run the "faceTutorialBox" command;
			// the %...% argument is a string key resolved to its text.
			Manuscript.addFactoryClass(new OpenFaceTutorialBox());
			Manuscript.execute("faceTutorialBox", "%tutorial_first_building%");

			var popup = window<FaceTutorialPopup>();
			var text = popup.getChildByName<TextObjectTMP>("Text");
			Assert.Equal("Click the building to repair it.", text.getText());
			Assert.True(popup.getSize().x >= text.getTextWidth());
			// The popup hangs under the face mesh, which hangs under the FaceTutorialBox.
			var face = popup.getParent();
			Assert.Equal("gamemapava0", ((MeshAnimatorObject)face).getResName().String);
			Assert.IsType<FaceTutorialBox>(face.getParent());
			Assert.True(TutorialManager.isTutorialActive());
			// 0.6 s is enough for the popup to finish fading in to full alpha.
			frames(0.6f);
			Assert.Equal(1f, popup.getAlpha());
			face.getParent().destroy();
			// Destroying the box ends the tutorial state.
			Assert.False(TutorialManager.isTutorialActive());
		}

		[Fact]
		public void InfoTooltipShowsItsTextOnABackSizedToIt()
		{
			var owner = BaseObject.createObject<MeshAnimatorObject>();
			var tooltip = BaseObject.createObject<InfoTooltip>();
			tooltip.initialize("%tutorial_first_building%", owner);

			var text = tooltip.getChildByName<TextObjectTMP>("Text");
			Assert.Equal("Click the building to repair it.", text.getText());
			// The back's third width segment equals the text width minus 0.68, to 3 decimals.
			Assert.Equal(text.getTextWidth() - 0.68f, tooltip.getChildByName<Multiline>("Back").myWidths[2], 3);
			Assert.Same(owner, tooltip.getParent());
		}

		[Fact]
		public void TutorialWindowSizesItsBoxToItsText()
		{
			var box = BaseObject.createObject<DraculaTutorialWindow>();
			box.setTutorialText("%authors_text%");
			box.setup(null);

			var text = box.getChildByName<TextObjectTMP>("Text");
			Assert.Equal("Dracula\nA time-management game", text.getText());
			var back = box.getChildByName<Multiline>("Back");
			// Width is clamped to at least 3.5 and height to at least 0, e.g. a text width of 3.0
			// gives max(2.25, 3.5) = 3.5.
			Assert.Equal(Mathf.Max(text.getTextWidth() - 0.75f, 3.5f), back.myWidths[2], 3);
			Assert.Equal(text.getTextHeight() - 1f < 0 ? 0f : text.getTextHeight() - 1f, back.myHeights[2], 3);
			// The text is centred at half the back's width.
			Assert.Equal(back.getWindowWidth() / 2, text.transform.localPosition.x, 3);
			box.destroy();
		}

		[Fact]
		public void LobbyInfoPopupShowsItsTextAfterItsTimeout()
		{
			var popup = BaseObject.createObject<LobbyInfoPopup>();
			popup.initialize(200, 100, 0.25f);
			popup.setTexts("%relax_mode_desc%");
			popup.showPopup(new Vector3(1, 2, 0));
			// showPopup does not show it at once; 0.3 s later it is visible.
			Assert.False(popup.isActive());
			frames(0.3f);
			Assert.True(popup.isActive());
			Assert.Equal("Relax: no time limits.", text(popup, "Text"));
			Assert.True(popup.getWindowWidth() >= popup.getChildByName<TextObjectTMP>("Text").getTextWidth());
			// hidePopup(false) hides the popup within 0.2 s.
			popup.hidePopup(false);
			frames(0.2f);
			Assert.False(popup.isActive());
			popup.destroy();
		}

		[Fact]
		public void ChangePlayerWindowCreatesSelectsAndDeletesPlayers()
		{
			var players = GameContext.windowManager.openWindowWithFog<DraculaChangePlayerWindow>(Str.create("Data/Windows/changePlayerWindow"), WindowType.System, null);
			int changes = 0;
			// Registered after the window opens, so only changes made from here on are counted.
			GameContext.eventsManager.registerListener<UserChangedEvent>(evt => changes++);
			players.getChildByName<NIButtonMesh>("CreatePlayerButton").click();
			window<InfoWindow>().getChildByName<NIButtonMesh>("OkButton").click();
			var items = players.getChildByName<GridTable>("Content").getChildren();
			// The new profile is added after the existing one with a numbered name and becomes the
			// active button.
			Assert.Equal(new[] { "Player", "Player 2" }, items.Select(i => text(i, "PlayerName")));
			Assert.Equal("btnprofileactive", items[1].getChildByName<NIButtonMesh>("PlayerNameButton").getResName().String);

			items[0].getChildByName<NIButtonMesh>("PlayerNameButton").click();
			players.getChildByName<NIButtonMesh>("DeletePlayerButton").click();
			// Deleting needs confirmation; the selected first profile is removed.
			window<ConfirmationWindowMesh>().getChildByName<NIButtonMesh>("ActionButton").click();
			Assert.Equal(new[] { "Player 2" }, GameContext.userProfiles.getProfileNames());
			players.getChildByName<NIButtonMesh>("SelectPlayerButton").click();
			// Only the select button raised a UserChangedEvent; creating and deleting did not add
			// to the count.
			Assert.Equal(1, changes);
			Assert.Equal("Player 2", GameContext.userProfiles.getCurrentProfileName());
			// Selecting a player closes the window.
			Assert.False(players.isAlive());
		}

		[Fact]
		public void OptionsCheckboxesKeepTheirStateInTheProfile()
		{
			var path = Str.create("Data/Windows/options");
			var options = GameContext.windowManager.openWindowWithFog<DraculaOptionsWindow>(path, WindowType.System, null);
			options.getChildByName<NICheckboxMesh>("MUSIC_ON").click();
			// Clicking the checkbox writes its state into the profile right away.
			Assert.True(GameContext.userProfiles.getValue("MUSIC_ON", false));
			options.getChildByName<NIButtonMesh>("CloseButton").click();
			Assert.False(GameContext.windowManager.isFogShown());

			options = GameContext.windowManager.openWindowWithFog<DraculaOptionsWindow>(path, WindowType.System, null);
			// The reopened window reads its checkbox states back from the profile; SOUND_ON was
			// never clicked and stays unchecked.
			Assert.True(options.getChildByName<NICheckboxMesh>("MUSIC_ON").isChecked());
			Assert.False(options.getChildByName<NICheckboxMesh>("SOUND_ON").isChecked());
		}

		[Fact]
		public void DialogFramesShowTheSpeakerTextWithDraculasNameOnTheSpeakersSide()
		{
			var dialogWindow = GameContext.windowManager.openWindow<DraculaDialogWindow>(Str.create("Data/Windows/DialogScreen"), WindowType.Popup);
			var dialog = new Dialog(new System.Collections.Generic.List<DialogFrame>
			{
				new DialogFrame { myBackgroundRes = Str.create("castlehall"), myLeftRes = Str.create("dracula"), myLeftText = "%dialog_wake_up%" },
				new DialogFrame { myRightRes = Str.create("igor"), myRightText = "%dialog_reply%" }
			});
			dialogWindow.setDialog(dialog);

			// The dialog window keeps its own fog sprite hidden.
			Assert.False(dialogWindow.getChildByName<BaseObject>("FogSprite").isActive());
			Assert.Equal("castlehall", dialogWindow.getChildByName<MeshAnimatorObject>("BackScreen").getResName().String);
			Assert.StartsWith("Dracula has woken up!", text(dialogWindow, "DialogText"));
			var left = dialogWindow.getChildByName<MeshAnimatorObject>("Character0");
			Assert.True(left.isActive());
			// Only the left character is shown, at local x 2 - 9.6.
			Assert.Equal(2f - 9.6f, left.transform.localPosition.x, 3);
			Assert.False(dialogWindow.getChildByName<MeshAnimatorObject>("Character1").isActive());
			var textBox = dialogWindow.getChildByName<Multiline>("TextBox");
			// The text box sits at world x -6.13 while the left speaker talks.
			Assert.Equal(-6.13f, textBox.transform.position.x, 3);

			// A click advances to the next frame, switching to the right speaker and hiding the
			// left one.
			dialogWindow.click();
			Assert.Equal("Yes, master.", text(dialogWindow, "DialogText"));
			Assert.True(dialogWindow.getChildByName<MeshAnimatorObject>("Character1").isActive());
			Assert.False(left.isActive());
			frames(0.5f);
			// After 0.5 s the text box has moved to -4.25 for the right speaker.
			Assert.Equal(-4.25f, textBox.transform.position.x, 3);

			// Clicking on the last frame finishes the dialog and destroys the window.
			dialogWindow.click();
			Assert.True(dialog.myIsFinished);
			Assert.False(dialogWindow.isAlive());
		}
	}
}
