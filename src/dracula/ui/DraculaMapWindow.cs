/*
 * A scrollable level map screen. onCreated finds the child panels, places them against the camera
 * edges and fills in the passed-levels text. It then sets up each "PlayLevelButton<N>" as current,
 * open or locked, and the bonus icons as unlocked or locked. It also wires the Play button and a
 * tutorial-flag listener. Two info popups are static, so every map window shares them. They are
 * hidden whenever the window is created, the tutorial starts, the layer scrolls or the window is
 * destroyed. Every play click goes through myIsPlayButtonPressed and lockAllButtons, so only the
 * first click takes effect.
 */
using System;
using UnityEngine;
using Gameplay;
using ni.camera;
using ni.events;
using ni.game.based;
using ni.game.based.text;
using ni.game.based.ui;
using ni.game.logic;
using ni.ui;
using ni.utils;
using ni.utils.calc;
using ni.utils.math;
using ni.utils.str;
using Str = ni.utils.str.Str;

namespace dracula.ui
{
	public class DraculaMapWindow : MapWindow
	{
		private static readonly Str PASSED_LEVELS = Str.create("%passed_levels%");
		private static readonly Str bonusButton0Icon = Str.create("anchord8icolarge");
		private static readonly Str bonusButton1Icon = Str.create("shroudd8icolarge");
		private static readonly Str bonusButton2Icon = Str.create("shipflagd8icolarge");
		private static readonly Str bonusButton3Icon = Str.create("helmd8icolarge");
		private static readonly Str bonusButton4Icon = Str.create("screwsd8icolarge");
		private static readonly Str bonusButton5Icon = Str.create("saild8icolarge");
		private static readonly Str bonusButton6Icon = Str.create("bowspritd8icolarge");
		
		private NIContainer myBonusBack7;
		private Multiline myButtonsBack0;
		private TextObjectTMP myInfoText;
		
		private float myAvailableBackOffsetX;
		private float myAvailableBackOffsetY;
		
		/// <summary>
		/// Created once and kept in GameContext, so the popup outlives any single map window. That
		/// is why onCreated hides it again and the destroy handler hides it too.
		/// </summary>
		private static MapInfoPopup myMapInfoPopup;
		public static BonusButtonInfoPopup myBonusButtonInfoPopup;
		/// <summary>
		/// Turned off by the tutorial-variable listener while the tutorial flag is above zero. It
		/// blocks only the bonus-button popup, not the level popup.
		/// </summary>
		private bool myIsBonusButtonInfoPopupShowEnabled = true;
		
		protected override void onCreated()
		{
			// Fetched ahead of the base setup, so myLogo is already set while base.onCreated runs.
			myLogo = getChildByName<MeshAnimatorObject>("Logo");
			
			base.onCreated();
			
			var backMap = getChildByName<MeshAnimatorObject>("BackMap");
			if (backMap != null)
			{
				setLayerScrollable(backMap, 25.6f, 14f);
			}
			
			myBonusBack7 = getChildByName<NIContainer>("BonusBack7");
			myButtonsBack0 = getChildByName<Multiline>("ButtonsBack0");
			myInfoText = getChildByName<TextObjectTMP>("InfoText");
			
			// Both layout passes run again from onChangeScreenSize when the screen size changes.
			setBonusPanelPosition();
			setBottomPanelPositionAndSize();

			if (myMapInfoPopup == null)
			{
				myMapInfoPopup = createObject<MapInfoPopup>();
				myMapInfoPopup.initialize(GameConfig.MapInfoPopupShowTimeout, GameConfig.MapInfoPopupHideTimeout,
					0.25f);
				GameContext.addObject(myMapInfoPopup);
			}
			myMapInfoPopup.hidePopup(true);
			
			if (myBonusButtonInfoPopup == null)
			{
				myBonusButtonInfoPopup = createObject<BonusButtonInfoPopup>();
				myBonusButtonInfoPopup.initialize(GameConfig.MapInfoPopupShowTimeout, GameConfig.MapInfoPopupHideTimeout,
					0.25f);
				GameContext.addObject(myBonusButtonInfoPopup);
			}
			myBonusButtonInfoPopup.hidePopup(true);
			
			myIsPlayButtonPressed = false;
			
			initBack();
			
			// The localized text is a format string: {0} receives the passed count and {1} the
			// total for the current mode.
			string passedLevelsText = GameContext.TranslationManager.getLocalizedString(PASSED_LEVELS);
			string passedLevelsCountStr;
			// When formatting is on, the count is grouped with the localized digit-grouping
			// symbol; otherwise plain ToString is used.
			if (!GameRules.isNumberFormattingEnabled())
			{
				passedLevelsCountStr = LogicHelper.getPassedLevelsCount().ToString();
			}
			else
			{
				passedLevelsCountStr = StringUtils.formatNumber(LogicHelper.getPassedLevelsCount(),
					GameContext.TranslationManager.getLocalizedString(DraculaStrings.str_digitGroupingSymbolKey));
			}
			int maxLevelsCount = LogicHelper.isExtraMode()
				? GameRules.getTotalExtraLevelsCount()
				: GameRules.getTotalLevelsCount();
			passedLevelsText = string.Format(passedLevelsText, passedLevelsCountStr, maxLevelsCount.ToString());
			myInfoText.setTextAsIs(passedLevelsText);
			
			myFirstNotPassedLevel = LogicHelper.getFirstNotPassedLevel();
			
			int levelToPlay = LogicHelper.getLevelToPlay();
			// Finds every mesh button under the window, so non-level buttons are filtered out by
			// the name prefix.
			NIButtonMesh[] levelButtons = GetComponentsInChildren<NIButtonMesh>();
			for (int i = 0; i < levelButtons.Length; i++)
			{
				NIButtonMesh levelButton = levelButtons[i];
				
				if (levelButton.name.StartsWith("PlayLevelButton"))
				{
					levelButton.setBlockRepeatedClick(true);

					// A name such as "PlayLevelButton12" yields the suffix "12" and level 12. Only
					// suffixes that parse to a positive number are set up.
					string levelNumStr = levelButton.name.Substring("PlayLevelButton".Length);
					int levelNum = 0;
					NIMathUtils.TryParse(levelNumStr, out levelNum);
					if (levelNum > 0)
					{
						// There are three states. The level to play gets the "mapico2" mesh, is
						// moved to z -0.3, shows its stars and hides its number. Levels up to the
						// first not-passed one only show stars, as do all levels once the game is
						// finished with all levels open. Every other level gets "mapico1", is
						// disabled and hides both stars and number.
						if (levelNum == levelToPlay)
						{
							levelButton.setMesh(Str.create("mapico2"));
							PositionHelper.setPosZ(levelButton.transform, -0.3f);
							
							setStars(levelButton, levelNum);
							hideLevelNumText(levelNum);
						}
						else if (levelNum <= myFirstNotPassedLevel || GameRules.isGameFinished() && GameRules.isAllLevelsOpen())
						{
							setStars(levelButton, levelNum);
						}
						else
						{
							levelButton.setMesh(Str.create("mapico1"));
							levelButton.setEnabled(false);
							
							hideStars(levelButton);
							hideLevelNumText(levelNum);
						}
						
						levelButton.addListener((NIButtonBaseMesh btn) =>
						{
							// A click after a play action has started blanks this button's
							// BUTTON_ACTION and returns. The first click sets the flag and
							// disables every button.
							if (myIsPlayButtonPressed)
							{
								levelButton.BUTTON_ACTION = "";
								return;
							}
							
							myIsPlayButtonPressed = true;
							lockAllButtons();
						});
						
						levelButton.addOnHoverEnterDelegate(() =>
						{
							if (!myIsPlayButtonPressed)
							{
								// The popup is hidden at once and refilled for this level before
								// being shown. It appears 0.5 nearer in z than the button, at the
								// button's world x and y.
								myMapInfoPopup.hidePopup(true);
								myMapInfoPopup.setTexts(levelNum);
								
								Vector3 buttonPos = levelButton.transform.position;
								myMapInfoPopup.showPopup(new Vector3(buttonPos.x, buttonPos.y, buttonPos.z - 0.5f));
							}
							else
							{
								myMapInfoPopup.hidePopup(true);
							}
						});
						
						levelButton.addOnHoverLeaveDelegate(() => {myMapInfoPopup.hidePopup();});
					}
				}
			}

			// The whole bonus panel is hidden once the first not-passed level is past 50.
			if (myFirstNotPassedLevel > 50)
			{
				myBonusBack7.setActive(false);
			}
			else
			{
				// The last argument is the level that must be passed to unlock the icon. For
				// example, 23 unlocks BonusButton0 once the first not-passed level is 24 or more.
				initBonusButton("BonusButton0", bonusButton0Icon, "%anchord8%", 23);
				initBonusButton("BonusButton1", bonusButton1Icon, "%shroudd8%", 30);
				initBonusButton("BonusButton2", bonusButton2Icon, "%shipflagd8%", 37);
				initBonusButton("BonusButton3", bonusButton3Icon, "%helmd8%", 39);
				initBonusButton("BonusButton4", bonusButton4Icon, "%screwsd8%", 41);
				initBonusButton("BonusButton5", bonusButton5Icon, "%saild8%", 43);
				initBonusButton("BonusButton6", bonusButton6Icon, "%bowspritd8%", 47);
			}
			
			var playButton = getChildByName<NIButtonMesh>("PlayButton");
			if (playButton != null)
			{
				playButton.addListener((NIButtonBaseMesh btn) =>
				{
					if (!myIsPlayButtonPressed)
					{
						myIsPlayButtonPressed = true;
						lockAllButtons();
						
						// Play starts the first not-passed standard level, capped at level "50".
						// For example, 12 plays "12" and 51 plays "50".
						int firstNotPassedStandardLevel = LogicHelper.getFirstNotPassedStandardLevel();
						if (firstNotPassedStandardLevel > 50)
						{
							GameContext.getBootManager().playLevel("50");
						}
						else
						{
							GameContext.getBootManager().playLevel(firstNotPassedStandardLevel.ToString());
						}
					}
				});
			}

			// Until the game is finished, buttons past the standard total are deactivated one by
			// one, stopping at the first missing name. For example, with a total of 50 it hides
			// 51, then 52, and so on. Once the game is finished, the loop body never runs.
			int disabledLevelNum = GameRules.getTotalLevelsCount() + 1;
			while (!GameRules.isGameFinished())
			{
				var levelButton = getChildByName<NIButtonMesh>("PlayLevelButton" + disabledLevelNum);
				if (levelButton == null)
				{
					break;
				}
				
				levelButton.setActive(false);
				disabledLevelNum++;
			}
			
			CalcVarBase tutorialVar = GameContext.gameVariableRegistry.getVariable(SystemStrings.str_IsTutorialActive);
			// The listener id is kept so the destroy handler can unregister it. Otherwise the
			// registry would keep calling into a destroyed window.
			ulong tutorialVarListenerId = tutorialVar.addValueListener((calcVar, oldValue, newValue) =>
			{
				if (TypeConvert.asFloat(newValue) > 0)
				{
					myMapInfoPopup.hidePopup(true);
					myBonusButtonInfoPopup.hidePopup(true);
					myIsBonusButtonInfoPopupShowEnabled = false;
				} else
				{
					myIsBonusButtonInfoPopupShowEnabled = true;
				}
			});
			
			// The static popups would otherwise stay visible after the window is gone.
			addDestroyHandler(() =>
			{
				myMapInfoPopup.hidePopup(true);
				myBonusButtonInfoPopup.hidePopup(true);
				tutorialVar.removeValueListener(tutorialVarListenerId);
			});
			
			// The map music fade is skipped only when the map was entered with the
			// "GOTO_MAP_FROM_LOBBY" action.
			if (GameContext.userProfiles.getStringValue("LAST_MAP_ENTER_ACTION") != "GOTO_MAP_FROM_LOBBY")
			{
				GameContext.soundManager.fadeToMusic("map_play", false);
			}
		}
		
		/// <summary>
		/// Unlocked buttons, which need a first not-passed level above showAfterLevel or a finished
		/// game, get their icon and a hover popup 1.8 below them. Locked ones show "defiicons" and
		/// have no popup. Hovering either kind locks map scrolling until the pointer leaves.
		/// </summary>
		private void initBonusButton(string buttonName, Str iconName, string buttonText, int showAfterLevel)
		{
			if (myBonusBack7 != null)
			{
				NIButtonMesh bonusButton = myBonusBack7.getChildByName<NIButtonMesh>(buttonName);
				
				if (myFirstNotPassedLevel > showAfterLevel || GameRules.isGameFinished())
				{
					bonusButton.setMesh(iconName);
					
					bonusButton.addOnHoverEnterDelegate(() =>
					{
						if (myIsBonusButtonInfoPopupShowEnabled)
						{
							myBonusButtonInfoPopup.hidePopup(true);
							myBonusButtonInfoPopup.setTexts(buttonText);
							
							Vector3 buttonPos = bonusButton.transform.position;
							myBonusButtonInfoPopup.showPopup(new Vector3(buttonPos.x, buttonPos.y - 1.8f, buttonPos.z));
						}
					});
					bonusButton.addOnHoverLeaveDelegate(() => {myBonusButtonInfoPopup.hidePopup();});
				}
				else
				{
					bonusButton.setMesh(Str.create("defiicons"));
				}
				
				bonusButton.addOnHoverEnterDelegate(() => {setScrollLocked(true);});
				bonusButton.addOnHoverLeaveDelegate(() => {setScrollLocked(false);});
			}
		}
		
		protected override void setStars(NIButtonBaseMesh button, int levelNum)
		{
			// The stored star count is used directly as the animation frame; for example, 2 stars
			// shows frame 2.
			int stars = GameContext.userProfiles.getValue(GameContext.getLevelsKeyPrefix() + "_STARS_LEVEL_" + levelNum);
			var starsIcon = button.getChildByName<MeshAnimatorObject>("starsIcon");
			starsIcon.setFrame(stars);
		}
		
		private void hideStars(NIButtonBaseMesh button)
		{
			var starsIcon = button.getChildByName<MeshAnimatorObject>("starsIcon");
			starsIcon.setActive(false);
		}
		
		private void hideLevelNumText(int levelNum)
		{
			var levelNumText = getChildByName<TextObjectTMP>("PlayLevelText" + levelNum);
			levelNumText.setActive(false);
		}
		
		/// <summary>
		/// Clearing hover-enter delegates stops the info popups from reopening after a play click.
		/// Hover-leave delegates stay, so popups can still close.
		/// </summary>
		protected override void lockAllButtons()
		{
			NIButtonMesh[] buttons = GetComponentsInChildren<NIButtonMesh>();
			foreach (NIButtonMesh button in buttons)
			{
				button.setEnabled(false);
				button.clearOnHoverEnterDelegate();
			}
		}
		
		private void setBonusPanelPosition()
		{
			if (myBonusBack7 != null)
			{
				// The panel's distance from the right camera edge is interpolated by aspect ratio
				// and clamped. It is 1.07 at 4:3, 1.98 at 16:9, and stays 1.98 for anything wider.
				float x = CameraUtils.getMaxX() - Mathf.Clamp(1.07f + 0.91f * (CameraUtils.getAspect() - CameraUtils.ASPECT_4_BY_3) / (CameraUtils.ASPECT_16_BY_9 - CameraUtils.ASPECT_4_BY_3), 1.07f, 1.98f);
				myBonusBack7.transform.position = PositionHelper.changePositionX(myBonusBack7.transform.position, x);
			}
		}
		
		protected override void setLogoPosition()
		{
			if (myLogo != null)
			{
				// The same scheme is measured from the left camera edge: 2.58 at 4:3 rising to
				// 3.88 at 16:9, clamped between them.
				float x = CameraUtils.getMinX() + Mathf.Clamp(2.58f + 1.3f * (CameraUtils.getAspect() - CameraUtils.ASPECT_4_BY_3) / (CameraUtils.ASPECT_16_BY_9 - CameraUtils.ASPECT_4_BY_3), 2.58f, 3.88f);
				myLogo.transform.position = PositionHelper.changePositionX(myLogo.transform.position, x);
			}
		}
		
		private void setBottomPanelPositionAndSize()
		{
			if (myButtonsBack0 != null)
			{
				//big panel
				float multilineX = (CameraUtils.getMaxX16x9() - 1.68f - 3.92f)*2 + 1.92f;
				// The stretchable middle part is sized from the 16:9 camera extent. For example,
				// if getMaxX16x9 returns 8, the width is (8 - 5.6) * 2 + 1.92 = 6.72. The panel is
				// then shifted left by half its total width.
				myButtonsBack0.setPartWidth(2, multilineX);
				myButtonsBack0.applyModifications();
				myButtonsBack0.transform.position = PositionHelper.changePositionX(myButtonsBack0.transform.position, -myButtonsBack0.getWindowWidth() / 2);
			}

			if (myInfoText != null)
			{
				//Info text position update
				myInfoText.transform.localPosition = PositionHelper.changePositionX(myInfoText.transform.localPosition, myButtonsBack0.getWindowWidth() / 2);
			}
		}

		protected override void onChangeScreenSize(ScreenSizeEvent evt)
		{
			base.onChangeScreenSize(evt);
			
			setBonusPanelPosition();
			setBottomPanelPositionAndSize();
			// The scroll layer is re-centred on the current level after a resize.
			initBack();
		}
		
		protected override void onUpdateEvent()
		{
			base.onUpdateEvent();
			
			// The level popup is placed at a button's world position, so it is hidden once the
			// layer moves away from it.
			if (isScrollableLayerWasMoved() && myMapInfoPopup.isActive())
			{
				myMapInfoPopup.hidePopup(true);
			}
		}

		private void initBack()
		{
			int levelToPlay = LogicHelper.getLevelToPlay();
			NIButtonMesh levelButton = getChildByName<NIButtonMesh>("PlayLevelButton" + levelToPlay);
			if (levelButton != null)
			{
				// The layer is offset by the negated local position of the current level's button.
				// It falls back to (0, 0) when no button has that number.
				setScrollableLayerPosition(-levelButton.transform.localPosition.x, -levelButton.transform.localPosition.y);
			}
			else
			{
				setScrollableLayerPosition(0, 0);
			}
		}
	}
}
