/*
 * Runs the main menu. Its buttons stay disabled until a user profile is authorized; a
 * UserChangedEvent then turns them on, shows the greeting and sets tutorial permissions. Each time
 * the window is created, the gameplay mode is reset to the first mode, and two arrow buttons cycle
 * through the modes with wraparound while updating a localized label. Three play-mode buttons each
 * set one fixed mode and show a shared tooltip on hover. A click on any of them disables all three
 * and removes their hover handlers. The tooltip lives in a static field, so it is created once and
 * reused by later menu instances.
 */
using Gameplay;
using System.Collections.Generic;
using ni.core;
using ni.events;
using ni.game.based;
using ni.game.based.text;
using ni.game.based.ui;
using ni.game.gameresources.events;
using ni.game.logic;
using ni.timing;
using ni.ui;
using ni.utils.str;
using Timing;
using UnityEngine;

namespace dracula.ui
{
	public class MainMenuWindowFabric : BaseObjectFabric<MainMenuWindow>
	{
		public MainMenuWindowFabric()
			: base(false, true)
		{
		}
	}

	public class MainMenuWindow : UIWindowBase
	{
		/// <summary>
		/// The localized text is used as a format string in setUserName, so its translation must
		/// contain a {0} placeholder for the name.
		/// </summary>
		public static readonly Str str_helloPlayerKey = Str.create("%hello_player%");

		private NIButtonMesh myExitButton;
		private NIButtonMesh myDebugMapButton;
		private TextObjectTMP myUserName;
		private TextObjectTMP myGameplayModeText;
		private NIButtonMesh myChangeGameplayModeButton0;
		private NIButtonMesh myChangeGameplayModeButton1;
		/// <summary>
		/// This list and myPlayModeButtonList are parallel: initPlayModeButton appends to both
		/// together, and lockAllPlayModeButtons pairs them by index.
		/// </summary>
		private readonly List<ActionCallback> myHoverEnterDelegateList = new List<ActionCallback>();
		private readonly List<NIButtonMesh> myPlayModeButtonList = new List<NIButtonMesh>();

		/// <summary>
		/// Static, so it outlives this window; it is hidden on creation and on destroy for that
		/// reason.
		/// </summary>
		private static BonusButtonInfoPopup myGameplayModesTooltip;
		bool isShowingLockAnimation = false;
		Tween myExtraUnlockingTween1;
		Tween myExtraUnlockingTween2;

		protected override void onCreated()
		{
			base.onCreated();

			// This runs before the buttons are looked up. setAllButtonsEnabled walks the children,
			// so it does not need those fields.
			if (!GameContext.userProfiles.isAuthorized())
			{
				setAllButtonsEnabled(false);
			}
			GameContext.eventsManager.fireEvent(new ActionEvent("mainMenuWindowCreated"));
			// When the profile changes, the greeting is rebuilt for the new user and the buttons
			// are turned on.
			this.listenEvents(delegate(UserChangedEvent evt) {
				setUserName(GameContext.userProfiles.getCurrentProfileName());
				myUserName.setActive(true);
				setAllButtonsEnabled(true);
				LogicHelper.setTutorialsPermissions();
			});

			myExitButton = getChildByName<NIButtonMesh>("ExitButton");
			if (myExitButton != null) {
				myExitButton.addListener(delegate(NIButtonBaseMesh btn) {
					var alert = GameContext.windowManager.openWindowWithFog<ConfirmationWindowMesh>(GameRules.ConfirmationWindowPath(), WindowType.System, null);
					alert.setFirstText("%exit_game?%");
					alert.setActionButtonText("%yes_btn%");
					alert.setCancelButtonText("%no_btn%");
					// Only the confirm action quits; cancelling just closes the alert.
					alert.setActionDelegate(delegate {
						BaseBootManager.quit();
					});
				});
			}

			myDebugMapButton = getChildByName<NIButtonMesh>("DebugMapButton");
			if (myDebugMapButton != null) {
				myDebugMapButton.setActive(false);
			}

			NIButtonMesh achieveButton = getChildByName<NIButtonMesh>("AchievesButton");

			if (!GameRules.AchievesActive() && (achieveButton != null)) {
				achieveButton.setActive(false);
			}

			myUserName = getChildByName<TextObjectTMP>("UserName");
			// An unauthorized or empty profile name hides the label instead of greeting an empty
			// name.
			var userName = GameContext.userProfiles.isAuthorized()
				? GameContext.userProfiles.getCurrentProfileName() : string.Empty;
			if (!string.IsNullOrEmpty(userName)) {
				setUserName(userName);
			} else {
				myUserName.setActive(false);
			}

			// Resetting the mode to index 0 here keeps the label below in agreement with the mode
			// actually selected.
			GameContext.setGameplayMode(GameContext.getGameplayModeAt(0));

			myGameplayModeText = getChildByName<TextObjectTMP>("GameplayModeText");
			if (myGameplayModeText != null) {
				myGameplayModeText.setText("%" + GameContext.getGameplayMode() + "_mode%");
			}

			myChangeGameplayModeButton0 = getChildByName<NIButtonMesh>("ChangeGameplayModeButton0");
			if (myChangeGameplayModeButton0 != null) {
				myChangeGameplayModeButton0.addListener(delegate(NIButtonBaseMesh b) {
					var currentMode = GameContext.getGameplayModeIndex();
					// Steps back with wraparound: with 3 modes, index 0 goes to 2 and index 2 goes
					// to 1.
					var modeIndex = currentMode <= 0 ? GameContext.getGameplayModeCount() - 1 : currentMode - 1;
					var str = GameContext.getGameplayModeAt(modeIndex);

					GameContext.setGameplayMode(str);
					if (myGameplayModeText != null) {
						myGameplayModeText.setText("%" + str.String + "_mode%");
					}
				});
			}

			myChangeGameplayModeButton1 = getChildByName<NIButtonMesh>("ChangeGameplayModeButton1");
			if (myChangeGameplayModeButton1 != null) {
				myChangeGameplayModeButton1.addListener(delegate(NIButtonBaseMesh b) {
					var currentMode = GameContext.getGameplayModeIndex();
					// Steps forward with wraparound: with 3 modes, index 2 goes to 0.
					var modeIndex = currentMode >= GameContext.getGameplayModeCount() - 1 ? 0 : currentMode + 1;
					var str = GameContext.getGameplayModeAt(modeIndex);

					GameContext.setGameplayMode(str);
					if (myGameplayModeText != null) {
						myGameplayModeText.setText("%" + str.String + "_mode%");
					}
				});
			}

			if (GameContext.userProfiles.isAuthorized()) {
				LogicHelper.setTutorialsPermissions();
			}

			initPlayModeButton("NewbieModeButton", "%newbie_mode_desc%", DraculaStrings.str_newbie);
			initPlayModeButton("ExpertModeButton", "%expert_mode_desc%", DraculaStrings.str_expert);
			initPlayModeButton("RelaxModeButton", "%relax_mode_desc%", DraculaStrings.str_relax);

			// Created only on the first menu creation and then added to the game context, which
			// keeps it alive between menus.
			if(myGameplayModesTooltip == null) {
				myGameplayModesTooltip = createObject<BonusButtonInfoPopup>();
				myGameplayModesTooltip.initialize(GameConfig.MapInfoPopupShowTimeout, GameConfig.MapInfoPopupHideTimeout, 0.25f);
				GameContext.addObject(myGameplayModesTooltip);
			}

			myGameplayModesTooltip.hidePopup(true);

			addDestroyHandler(delegate
			{
				myGameplayModesTooltip.hidePopup(true);
			});
		}

		private void setAllButtonsEnabled(bool isEnabled)
		{
			forEachChildren<NIButtonMesh>(
				delegate(BaseObject child)
				{
					((NIButtonMesh)child).setEnabled(isEnabled);
					return true;
				});
		}

		private void initPlayModeButton(string buttonName, string buttonText, Str gameplayMode)
		{
			NIButtonMesh button = getChildByName<NIButtonMesh>(buttonName);
			if (button != null) {
				// A click fixes the mode and then disables every play-mode button, so only one
				// choice is taken.
				button.addListener(delegate(NIButtonBaseMesh btn) {
					GameContext.setGameplayMode(gameplayMode);

					lockAllPlayModeButtons();
				});
			
				// The delegate is kept in a variable so lockAllPlayModeButtons can remove this
				// exact instance later. The leave handler is never removed, so the tooltip can
				// still hide after the lock.
				ActionCallback hoverEnterDelegate = delegate
				{
					var bp = button.transform.position;
					// The tooltip is placed 4 units right of and 0.6 units below the button's
					// world position.
					showGameplayModesTooltip(buttonText, new Vector3(bp.x + 4, bp.y - 0.6f, bp.z));
				};
				button.addOnHoverEnterDelegate(hoverEnterDelegate);
				myHoverEnterDelegateList.Add(hoverEnterDelegate);
				button.addOnHoverLeaveDelegate(delegate {
					myGameplayModesTooltip.hidePopup(false);
				});

				myPlayModeButtonList.Add(button);
			}
		}

		private void showGameplayModesTooltip(string text, Vector3 position)
		{
			if (isShowingLockAnimation) return;

			// Hiding first resets the popup, so moving between buttons shows the new text at the
			// new position.
			myGameplayModesTooltip.hidePopup(true);
			myGameplayModesTooltip.setTexts(text);
			myGameplayModesTooltip.showPopup(position, 100);
		}

		private void lockAllPlayModeButtons()
		{
			for (var i = 0; i < myPlayModeButtonList.Count; ++i)
			{
				// Relies on the parallel lists, so index i must hold this button's own hover
				// delegate.
				myPlayModeButtonList[i].removeOnHoverEnterDelegate(myHoverEnterDelegateList[i]);
				myPlayModeButtonList[i].setEnabled(false);
			}
		}

		public void setUserName(string name) {
			// The name is wrapped in a white color tag inside the localized greeting.
			myUserName.setTextAsIs(string.Format(GameContext.TranslationManager.getLocalizedString(str_helloPlayerKey), "<color=#FFFFFF>" + name));
		}

		protected override void setLogoPosition() {
			DraculaUIHelper.setLogoPosition(getLogo());
		}
	}
}
