/*
 * Sets up the game on top of BaseBootManager. At start it registers feature and action factories,
 * a click-condition hook and frame-rate settings, then queues loading jobs that set difficulties,
 * wire up game logic and the GUI, and finally call started(). initGameLogic subscribes listeners
 * that do two things: they turn ActionEvent strings into navigation, window opening and level
 * replays, and they turn TriggerCompletedEvent into crafting, achievement and level-completion
 * handling. Level completion writes star, time and completion records into the user profile and
 * schedules fireworks and the win popup. Several objects are created once and kept in fields for
 * later show and hide calls: the level UI, a rocket effect, the achievement tooltip, pause and win
 * windows, and screen border meshes that are resized on screen-size events.
 */
using System;
using dracula.ai;
using dracula.manuscript;
using dracula.ui;
using ni.animation;
using ni.animation.mesh;
using ni.camera;
using ni.collections;
using ni.core;
using ni.entities;
using ni.events;
using ni.game.achievements;
using ni.game.based;
using ni.game.gameresources.events;
using ni.game.logic;
using ni.game.logic.actions;
using ni.game.logic.features;
using ni.game.tutorial;
using ni.manuscript;
using ni.ui;
using ni.utils;
using ni.utils.calc;
using ni.utils.debug;
using ni.utils.mesh;
using ni.utils.str;
using UnityEngine;
using UnityEngine.SceneManagement;
using dracula.logic.actions;
using dracula.logic;
using dracula.logic.features;
using ni.audio;
using ni.game.logic.craft;
using ni.utils.material;
using ni.config;
using ni.game.logic.tools.selector;
using ni.game.logic.workqueue;
using Gameplay;
using Timing;

namespace dracula
{
	public class DraculaBootManager: BaseBootManager
	{
		/// <summary>
		/// Resource paths of window layouts; they are compared against
		/// UIWindowLoadedEvent.windowPath and passed to the window manager to open or register
		/// windows.
		/// </summary>
		private static readonly Str str_DataWindows_PauseGameBoxStandard = Str.create("Data/Windows/PauseGameBoxStandard");
		private static readonly Str str_DataWindows_achieves = Str.create("Data/Windows/achieves");
		private static readonly Str str_DataWindows_AchieveFound = Str.create("Data/Windows/AchieveFound");
		private static readonly Str str_DataWindows_LevelWinPopup = Str.create("Data/Windows/LevelWinPopup");
		private static readonly Str str_DataWindows_authors = Str.create("Data/Windows/authors");
		private static readonly Str str_DataWindows_changePlayerWindow = Str.create("Data/Windows/changePlayerWindow");
		private static readonly Str str_DataWindows_mainMenuStandard = Str.create("Data/Windows/mainMenuStandard");
		private static readonly Str str_DataWindows_mainMenuCollector = Str.create("Data/Windows/mainMenuCollector");
		private static readonly Str str_DataWindows_infoWindow = Str.create("Data/Windows/infoWindow");
		private static readonly Str str_DataWindows_MessageGodBox = Str.create("Data/Windows/MessageGodBox");

		/// <summary>
		/// Names of game variables: the first is incremented when every level holds three stars,
		/// the second while more than 15 seconds have passed since the last mouse click.
		/// </summary>
		private static readonly Str strMaxstarAllLevels = Str.create("maxstar.alllevels");
		private static readonly Str str_mouseclickDelay15 = Str.create("mouseclickDelay15");
		
		/// <summary>
		/// Per-index purchase flags for shop items. They are reloaded from the profile whenever the
		/// gameplay mode changes and set one index at a time by setShopItemPurchased.
		/// </summary>
		private static readonly ItemList<bool> myShopItemPurchased =
			new ItemList<bool>(8);
		
		/// <summary>
		/// Static, so it outlives this instance; toggleShowUI and showUI do nothing while it is
		/// null, that is, before initGameLogic creates it.
		/// </summary>
		public static LevelMainUIWindow myLevelMainUIWindow;
		/// <summary>
		/// Parent of all four border objects, so activating or deactivating it shows or hides the
		/// whole frame at once.
		/// </summary>
		private static BaseObject myScreenBordersHolder;
		public LevelWinPopup myLevelWinPopup;
		private PauseWindow myPauseWindow;
		private AchieveFoundWindow myAchieveFoundTooltip;

		private MeshAnimator myScreenBorderObjectLeft;
		private MeshAnimator myScreenBorderObjectRight;
		/// <summary>
		/// Width of the left side border at scale 1, measured once in createOuterBorders and used
		/// as the divisor when stretching both side borders.
		/// </summary>
		private float myScreenBorderObjectOriginalWidth;
		/// <summary>
		/// Kept static and built only while null, so a second run of initGameLogic reuses it;
		/// startFireworks and stopAndHideFireworks rely on both fields being set.
		/// </summary>
		private static PrefabObject myRocket;
		private static ParticleSystem myRocketParticleSystem;

		public override Str particleTexture => DraculaStrings.str_workCompletedParticleName;
		
		public override Str particleSequence => SystemStrings.str_idle0;

		protected override void onProcessDataModel(DataModel model) {}

		protected override DataModel createDataModel()
		{
			return new DraculaGameDataModel();
		}

		public override void toggleShowUI()
		{
			if (myLevelMainUIWindow != null)
			{
				myLevelMainUIWindow.toggleShowUI();
			}
		}

		public override void showUI(bool isShow)
		{
			if (myLevelMainUIWindow != null)
			{
				// The level UI stays hidden on the map even when isShow is true.
				myLevelMainUIWindow.showUI(!GameContext.isMap() && isShow);
			}
		}

		/// <summary>
		/// Registers names that data and scripts use to build features and actions, installs the
		/// click hook, and applies frame-rate settings before the AI is initialized.
		/// </summary>
		protected override void onStartBeginProcess()
		{
			FeatureFabric.registerFeatureFabric(SystemStrings.str_workCompleted, () => new WorkCompletedFeature());
			FeatureFabric.registerFeatureFabric(Str.create("changeDisplayParameters"), () => new ChangeDisplayParametersFeature());
			
			/* Hook registered to display the path to work object. */
			FeatureBase.myClickConditionHook = (entity, feature, allConditionsCheckState) =>
			{
				// The hook receives the combined result of a feature's click conditions and can
				// only turn it into false. For every feature except boosterUpgradeProduction, a
				// failed check while at least one worker base exists does two things: it shows the
				// impassable path from a worker base to the entity and fires CantDoActionsEvent.
				// Entities whose click actions are disabled are then refused even when all
				// conditions passed.
				if (feature.getName() != DraculaStrings.str_boosterUpgradeProduction)
				{
					if (!allConditionsCheckState)
					{
						var workerBases = GameContext.objectsManager.getEntitiesWithRole(DraculaStrings.str_workerbase);
						if (workerBases != null && workerBases.Count > 0)
						{
							WorkerBaseFeature workerBaseFeature;
							var path = WorkerBaseFeature.findPathTo(entity, out workerBaseFeature, SystemStrings.str_worker, true, true);
							WorkerBaseFeature.showImpassablePath(path, workerBaseFeature);
							GameContext.eventsManager.fireEvent(new CantDoActionsEvent(null));
						}
					}

					if (EntityUtils.isClickActionsDisabled(entity))
					{
						return false;
					}
				}
				
				return allConditionsCheckState;
			};
			
			ActionFabric.registerAction(Str.create("setSelectorByName"), new SetSelectorByObjName());
			ActionFabric.registerAction(Str.create("fireResourceAddedEvent"), new FireResourceAddedEvent());
			ActionFabric.registerAction(Str.create("createBaseOfWorker"), new CreateBaseOfWorker());
			ActionFabric.registerAction(Str.create("insertBrain"), new InsertBrain());
			ActionFabric.registerAction(Str.create("delayProgressbar"), new DelayProgressbarAction(0));
			ActionFabric.registerAction(Str.create("harvestEffect"), new HarvestEffectAction());
			ActionFabric.registerAction(Str.create("createIconsCarousel"), new CreateIconsCarouselAction());
			ActionFabric.registerAction(Str.create("createMovingCloud"), new CreateMovingCloudAction());
			ActionFabric.registerAction(Str.create("repeater"), new RepeaterAction());
			ActionFabric.registerAction(Str.create("checkCraft"), new CheckCraftAction());
			ActionFabric.registerAction(Str.create("addActorToBase"), new AddActorToBase());
			ActionFabric.registerAction(Str.create("processActionsForObject"), new ProcessActionsForObjectAction());
			ActionFabric.registerAction(Str.create("saveDotPositions"), new SaveDotPositionsToBlackBoardAction());
			ActionFabric.registerAction(Str.create("changePart"), new ChangePartAction());
			ActionFabric.registerAction(Str.create("circlesEffect"), new CirclesEffectAction());
			ActionFabric.registerAction(Str.create("openFailedMenu"), new OpenFailedMenuAction());
			ActionFabric.registerAction(Str.create("sendWorker"), new SendWorkerAction());
			ActionFabric.registerAction(Str.create("throwObject"), new ThrowObject());
			ActionFabric.registerAction(Str.create("waitEvent"), new WaitEventAction());
			
			// With vsync on, the target frame rate is set to -1, the platform default, so vsync
			// paces frames; the configured target rate applies only when the vsync count is 0.
			QualitySettings.vSyncCount = GameRules.VSyncCount();
			if (GameRules.VSyncCount() == 0)
			{
				Application.targetFrameRate = GameRules.TargetFrameRate();
			} else
			{
				Application.targetFrameRate = -1;
			}

			DraculaAI.initAI();
		}

		protected override Type getLevelType()
		{
			return typeof(DraculaLevel);
		}

		/// <summary>
		/// Jobs are queued in this order: cursor textures, difficulties, game logic, GUI, then
		/// started(). The two listeners below are registered immediately rather than as jobs.
		/// </summary>
		protected override void onStartEndProcess()
		{
			addLoadingJob(() =>
				{
					GameContext.cursorsManager.readCursorTextures(CursorAnimations.GetCursorFrames());
				}
			);
			addLoadingJob(() =>
				{
					// Difficulty slots 0 to 2; the flag arguments are passed as given, and only
					// the relax slot uses false for the first one.
					GameContext.setDifficulty(0, DraculaStrings.str_newbie, true, true);
					GameContext.setDifficulty(1, DraculaStrings.str_expert, true, true);
					GameContext.setDifficulty(2, DraculaStrings.str_relax, false, true);
				}
			);
			addLoadingJob(() =>
				{
					initGameLogic();
				}
			);
			addLoadingJob(() =>
				{
					initGUI();
				}
			);
			addLoadingJob(() =>
				{
					started();
				}
			);

			// Every loaded window starts a 0.5 second unshading tween. Only the two main menu
			// variants also run onMainMenuLoaded and enable fading. In autoplay with LevelStartAt
			// set to, say, 4, they also fire PLAY_LEVEL_4, which the ActionEvent listener turns
			// into playLevel("4").
			GameContext.eventsManager.registerListener<UIWindowLoadedEvent>((evt) =>
			{
				GameContext.levelTransitionsController.createUnshadingTween(0.5f);
				if (evt.windowPath == str_DataWindows_mainMenuStandard || evt.windowPath == str_DataWindows_mainMenuCollector)
				{
					onMainMenuLoaded(evt.windowObject);
					GameContext.levelTransitionsController.fadingOn();
					if (GameRules.AutoPlay() && GameRules.LevelStartAt() >= 0)
					{
						GameContext.eventsManager.fireEvent(new ActionEvent("PLAY_LEVEL_" + GameRules.LevelStartAt(), null));
					}
				}
			});
			
			GameContext.eventsManager.registerListener<ScreenSizeEvent>((evt) =>
			{
				onChangeScreenSize();
			});
			
			// Matches getLevelType, so transitions create DraculaLevel objects.
			GameContext.levelTransitionsController.setLevelObjectType(typeof (DraculaLevel));
		}

		public void initGUI()
		{
			// Selects quality level 0; the true argument lets Unity apply expensive changes as
			// part of the switch.
			QualitySettings.SetQualityLevel(0, true);
		}
		
		public void initGameLogic()
		{
			// Descriptor bind and unbind are routed through the base class handlers before
			// windows, manuscripts and listeners are set up.
			GameObjectDescriptorManager.bindHook = BaseBootManager.bindHandler;
			GameObjectDescriptorManager.unbindHook = BaseBootManager.unbindHandler;

			registerWindowFabrics();
			registerManuscriptFabrics();
			
			// Central dispatcher for UI and script commands, matched on the exact ACTION string.
			// Unknown strings are ignored unless they start with PLAY_LEVEL_; the rest of the
			// string goes unparsed to playLevel, so PLAY_LEVEL_12 gives "12".
			GameContext.eventsManager.registerListener<ActionEvent>(evt =>
			{
				switch (evt.ACTION)
				{
					case "REPLAY_LEVEL":
						replayLevel();
						break;
					case "PLAY_NEXT_LEVEL":
						playNextLevel();
						break;
					case "REPLAY_LEVEL_WITH_CONFIRMATION":
						var confirmationWindow = GameContext.windowManager.openWindowWithFog<ConfirmationWindowMesh>(GameRules.ConfirmationWindowPath(), WindowType.System, null);
						confirmationWindow.setFirstText("%RESTART_LEVEL?%");
						confirmationWindow.setActionButtonText("%YES_BTN%");
						confirmationWindow.setCancelButtonText("%NO_BTN%");
						// The restart runs only from the confirmation window's action delegate.
						confirmationWindow.setActionDelegate(() =>
						{
							replayLevel();
						});
						break;
					case "GOTO_MAP_WITH_CONFIRMATION":
						var confirmationToMapWindow = GameContext.windowManager.openWindowWithFog<ConfirmationWindowMesh>(GameRules.ConfirmationWindowPath(), WindowType.System, null);
						confirmationToMapWindow.setFirstText("%GOTO_MAP?%");
						confirmationToMapWindow.setActionButtonText("%YES_BTN%");
						confirmationToMapWindow.setCancelButtonText("%NO_BTN%");
						confirmationToMapWindow.setActionDelegate(() =>
						{
							GameContext.soundManager.stopAllSounds();
							// Returns to the map the player last entered, using the action stored
							// by the GOTO cases below. Any other stored value stops all sounds but
							// loads nothing.
							var lastMapStr = GameContext.userProfiles.getStringValue("LAST_MAP_ENTER_ACTION");
							switch (lastMapStr)
							{
								case "GOTO_DEBUG_MAP":
									GameContext.levelTransitionsController.loadLevelOrWindow(str_DataWindows_debugMap, 0);
									break;
								case "GOTO_MAP_FROM_LOBBY":
								case "GOTO_MAP":
									GameContext.levelTransitionsController.loadLevelOrWindow(str_DataWindows_map, 0);
									break;
								case "GOTO_EXTRA_MAP_FROM_LOBBY":
								case "GOTO_EXTRA_MAP":
									GameContext.levelTransitionsController.loadLevelOrWindow(str_DataWindows_mapExtra, 0);
									break;
							}
						});
						break;
					case "GOTO_EXTRA_MAP_FROM_LOBBY":
					case "GOTO_EXTRA_MAP":
						// Stores the entry action so GOTO_MAP_WITH_CONFIRMATION can return to the
						// same map. The extra map's briefing plays until its completion callback
						// sets EXTRA_MAP_COMICS_PLAYED; that callback also loads the map.
						GameContext.userProfiles.setValue("LAST_MAP_ENTER_ACTION", evt.ACTION);
						if (!GameContext.userProfiles.getValue("EXTRA_MAP_COMICS_PLAYED", false))
						{
							loadAndRunBriefing(false, "ExtraMap", ()=>
							{
								GameContext.userProfiles.setValue("EXTRA_MAP_COMICS_PLAYED", true);
								GameContext.levelTransitionsController.loadLevelOrWindow(str_DataWindows_mapExtra, 0);
							});
						} else
						{
							GameContext.levelTransitionsController.loadLevelOrWindow(str_DataWindows_mapExtra, 0);
						}
						break;
					case "GOTO_MAP_FROM_LOBBY":
					case "GOTO_MAP":
						// Same briefing-once logic as the extra map, tracked by its own
						// MAP_COMICS_PLAYED flag.
						GameContext.userProfiles.setValue("LAST_MAP_ENTER_ACTION", evt.ACTION);
						if (!GameContext.userProfiles.getValue("MAP_COMICS_PLAYED", false))
						{
							loadAndRunBriefing(false, "Map", ()=>
							{
								GameContext.userProfiles.setValue("MAP_COMICS_PLAYED", true);
								GameContext.levelTransitionsController.loadLevelOrWindow(str_DataWindows_map, 0);
							});
						} else
						{
							GameContext.levelTransitionsController.loadLevelOrWindow(str_DataWindows_map, 0);
						}
						break;
					
					case "GOTO_DEBUG_MAP":
						GameContext.userProfiles.setValue("LAST_MAP_ENTER_ACTION", evt.ACTION);
						GameContext.levelTransitionsController.loadLevelOrWindow(str_DataWindows_debugMap, 0);
						break;
					case "GOTO_MENU":
						// Collector and standard modes use different main menu layouts;
						// registerWindowFabrics binds both paths to the same fabric.
						if (GameRules.CollectorMode())
						{
							GameContext.levelTransitionsController.loadLevelOrWindow(str_DataWindows_mainMenuCollector, 0);
						} else
						{
							GameContext.levelTransitionsController.loadLevelOrWindow(str_DataWindows_mainMenuStandard, 0);
						}
						break;
					case "GOTO_OPTIONS":
						GameContext.windowManager.openWindowWithFog<DraculaOptionsWindow>(str_DataWindows_options, WindowType.System, TweenFactory.CreateWindowTween);
						break;
					case "GOTO_ACHIEVES":
						GameContext.windowManager.openWindowWithFog<AchievesWindow>(str_DataWindows_achieves, WindowType.System, TweenFactory.CreateWindowTween);
						break;
					case "GOTO_AUTHORS":
						openAuthorsWindow();
						break;
					case "CHANGE_PLAYER":
						openChangePlayerWindow();
						break;
					case "ADD_GLOBAL_RESOURCE":
						addGlobalResource();
						break;
					default:
						if (evt.ACTION.IndexOf("PLAY_LEVEL_") == 0)
						{
							playLevel(evt.ACTION.Substring("PLAY_LEVEL_".Length));
						}

						break;
				}
			});

			// Created inactive and parented to the boot manager's transform; showUI and
			// toggleShowUI control its visibility later.
			myLevelMainUIWindow = BaseObject.createObject<LevelMainUIWindow>(null, true);
			myLevelMainUIWindow.setActive(false);
			myLevelMainUIWindow.transform.parent = transform;

			// Built only once because the fields are static. The rocket is placed at (0, -5, 510),
			// deactivated, and its particle system stopped until startFireworks runs.
			if (myRocket == null)
			{
				myRocket = BaseObject.createObject<PrefabObject>(null, true);
				myRocket.setFromResource(Str.create("Prefabs/Rocket"));
				GameContext.addObject(myRocket);
				myRocket.transform.localPosition = new Vector3(0.0f, -5.0f, 510.0f);
				myRocket.setActive(false);
				myRocketParticleSystem = myRocket.getPrefabInstance().GetComponent<ParticleSystem>();
				myRocketParticleSystem.Stop();
			}

			// The tooltip, pause window and win popup are each opened once here and hidden at
			// once, then reused through show and hide calls instead of being opened again.
			myAchieveFoundTooltip = GameContext.windowManager.openWindow<AchieveFoundWindow>(str_DataWindows_AchieveFound, WindowType.SystemTopNoModal, null, false);
			myAchieveFoundTooltip.myPositionOffset = new Vector3(0.29f, GameConfig.AchieveTooltipOffsetY, -1);
			myAchieveFoundTooltip.hideNow();
			GameContext.addObject(myAchieveFoundTooltip);

			createOuterBorders();
			// On each pause change the borders are shown everywhere except on the map.
			GameContext.eventsManager.registerListener<PauseChangedEvent>((evt) =>
			{
				setOuterBordersVisible(!GameContext.isMap());
			});

			myLevelWinPopup = GameContext.windowManager.openWindow<LevelWinPopup>(str_DataWindows_LevelWinPopup, WindowType.System, null, false);
			myLevelWinPopup.hideNow();
			GameContext.addObject(myLevelWinPopup);

			myPauseWindow =
				GameContext.windowManager.openWindow<PauseWindow>(
					str_DataWindows_PauseGameBoxStandard, WindowType.System, null, false);
			myPauseWindow.hideNow();
			GameContext.addObject(myPauseWindow);

			// Captured by the levelCompleted case: the fog it creates is destroyed later by the
			// delayed LevelCompletedJob.
			BaseObject fogScreen = null;
			CalcVarBase mouseClickVar = GameContext.gameVariableRegistry.getVariable(Str.create("mouseclick"));
			// Each click increments the mouseclick variable and records the time that Update
			// compares against for the 15 second check.
			GameContext.eventsManager.registerListener<MouseClickEvent>(evt =>
			{
				mouseClickVar.inc(1);
				myLastMouseClickTime = Clock.GetTime(true);
			});
			GameContext.eventsManager.registerListener<TriggerCompletedEvent>(evt =>
			{
				switch (evt.TRIGGER_ACTION)
				{
					case "craft.open":
						// The parameter is the recipe name. The recipe is marked as opened by the
						// user before CraftRecipeOpenEvent fires and the sound plays.
						GameContext.objectsManager.getCraftRecipeByName(Str.create((string)evt.myParameter)).setIsOpenByUser(true);
						GameContext.eventsManager.fireEvent(new CraftRecipeOpenEvent((string)evt.myParameter));
						GameContext.soundManager.playSound("craft_add", false, 8, false);
						break;
					case "achieveCompleted":
						// Here the parameter is cast to the integer passed to setAchieveCompleted.
						AchieveManager.setAchieveCompleted((int) evt.myParameter, true);
						break;
					case "levelCompleted":
						// A fog screen of type SystemTop covers the level until LevelCompletedJob
						// destroys it.
						fogScreen = GameContext.windowManager.createFogScreen(WindowType.SystemTop);
						fogScreen.name = "fog: levelCompleted";
						var levelObject = LevelObject.getLevelObject();
						Guard.NullLocalVariable(levelObject, "levelObject");
						levelObject.setCompleted(true);
						int levelTime = 0;
						var levelNum = levelObject.getLevelNum();
						// Negative level numbers skip all star, time and record handling, and the
						// delayed job then also skips the fireworks.
						if (levelNum >= 0)
						{
							if (GameContext.isTimeLimitStarted())
							{
								levelTime = (int)GameContext.getTimeLimitTime();
							}

							// Walks levels from the highest number down and stops at the first one
							// with fewer than 3 stored stars. Without a running time limit
							// levelTime stays 0, and the level just completed counts as 3 stars
							// when levelTime is below getLevel3StarsTime. Example with 5 levels:
							// levels 1, 2, 4 and 5 already hold 3 stars and level 3 beats its
							// time, so the loop reaches 0 and maxstar.alllevels is incremented.
							var numLevelsTotal = GameRules.getTotalLevelsCount();
							var strLevelsPrefix = GameContext.getLevelsKeyPrefix();
							while (numLevelsTotal > 0)
							{
								int stars = GameContext.userProfiles.getValue(strLevelsPrefix.String + "_STARS_LEVEL_" + numLevelsTotal);
								if (numLevelsTotal == levelNum && levelTime < levelObject.getLevel3StarsTime())
								{
									stars = 3;
								}

								if (stars < 3)
								{
									break;
								}
								numLevelsTotal--;
							}

							if (numLevelsTotal == 0)
							{
								GameContext.gameVariableRegistry.getVariable(strMaxstarAllLevels).inc(1);
							}
						}
						// Fired right away; the record updates below are queued as a separate job
						// with zero delay.
						GameContext.eventsManager.fireEvent(new ActionEvent("levelCompleted", null));
						GameContext.jobManager.addDelayed(0, () =>
						{
							if (levelNum >= 0)
							{
								startFireworks(true);
								playFireworksSound(0);
								playFireworksSound(3000);

								if (GameContext.isTimeLimitStarted())
								{
									// The time is read again when the job runs rather than reusing
									// the earlier value.
									levelTime = (int)GameContext.getTimeLimitTime();
								}

								GameContext.gameVariableRegistry.setVariableValue(SystemStrings.str_lastLevelTime, levelTime);

								int starsAmount = DraculaLogicHelper.getLevelStarsAmount(levelTime, levelObject);

								GameContext.gameVariableRegistry.setVariableValue(SystemStrings.str_lastLevelStars, starsAmount);

								string strLevelsPrefix = GameContext.getLevelsKeyPrefix().String;
								int prevStarsAmount = GameContext.userProfiles.getValue(strLevelsPrefix + "_STARS_LEVEL_" + levelNum);
								// Stars are kept as a best result, so a replay with fewer stars
								// never lowers the stored count.
								if (starsAmount > prevStarsAmount)
								{
									GameContext.userProfiles.setValue(strLevelsPrefix + "_STARS_LEVEL_" + levelNum, starsAmount);
									GameContext.userProfiles.setValue(strLevelsPrefix + "_STARS_LEVEL_" + levelNum, starsAmount);
								}

								// Extra-mode and normal levels record completion under different
								// keys, so the same level number does not mix the two.
								if (LogicHelper.isExtraMode())
								{
									GameContext.userProfiles.setValue(strLevelsPrefix + "_WAS_LAST_PLAYED_EXTRA_LEVEL_COMPLETED", true);
									GameContext.userProfiles.setValue(strLevelsPrefix + "_COMPLETED_EXTRA_LEVEL_" + levelNum, true);
								} else
								{
									GameContext.userProfiles.setValue(strLevelsPrefix + "_WAS_LAST_PLAYED_LEVEL_COMPLETED", true);
									GameContext.userProfiles.setValue(strLevelsPrefix + "_COMPLETED_LEVEL_" + levelNum, true);
								}
								
								// Incremented only in this completion path, so it counts
								// completions rather than starts.
								int timesPlayed = GameContext.userProfiles.getValue(strLevelsPrefix + "_PLAY_TIMES_LEVEL_" + levelNum);
								GameContext.userProfiles.setValue(strLevelsPrefix + "_PLAY_TIMES_LEVEL_" + levelNum, timesPlayed + 1);
								
								int timeBest = GameContext.userProfiles.getValue(strLevelsPrefix + "_BEST_TIME_LEVEL_" + levelNum);
								// The best time is written when none is stored (0 or less) or when
								// a positive new time is smaller. Stored 95 and new 80 writes 80;
								// stored 95 and new 0 keeps 95; stored 0 and new 0 stores 0.
								if ((timeBest > 0 && levelTime > 0 && levelTime < timeBest) ||
									(timeBest <= 0))
								{
									GameContext.userProfiles.setValue(strLevelsPrefix + "_BEST_TIME_LEVEL_" + levelNum, levelTime);
									timeBest = levelTime;
								}
								GameContext.gameVariableRegistry.setVariableValue(SystemStrings.str_lastLevelBestTime, timeBest);
							}
						}, "levelCompleted", false, 0);
						
						showUI(true);
						
						// The job delay is LevelCompletedEventDelay minus the milliseconds
						// measured between the two realtime reads, clamped at 0.
						var waitTime = GameConfig.LevelCompletedEventDelay;
						var startTime = Time.realtimeSinceStartup;
						var allMilliseconds = (int)((Time.realtimeSinceStartup - startTime) * 1000);
						var remainingTime = waitTime - allMilliseconds;
						if (remainingTime < 0)
						{
							remainingTime = 0;
						}
						// When the delay ends, the clock resumes auto-updating and the fog and
						// fireworks go away. After processAfterword, achievement listening stops
						// and the win popup is initialized and shown, with music and sounds
						// replaced by the win sound.
						var jobLevelCompleted = GameContext.jobManager.addDelayed(remainingTime, () =>
						{
							Clock.AutoUpdate(true);
							if (fogScreen != null)
							{
								fogScreen.destroy();
							}

							stopAndHideFireworks();

							processAfterword(levelObject, () =>
							{
								AchieveManager.stopListen();

								myLevelWinPopup.initialize();
								myLevelWinPopup.show();

								GameContext.soundManager.stopMusic(false);
								GameContext.soundManager.stopAllSounds();
								GameContext.soundManager.playSound("win_window", false, 8, false);
							});
						}, "LevelCompletedJob", false, 0);
						// If the level object is destroyed before the delay ends, the pending job
						// is removed so it never runs against that level.
						levelObject.addDestroyHandler(() =>
						{
							GameContext.jobManager.removeJob(jobLevelCompleted);
						}, null);
						break;
				}
			});

			// Only resources that already exist as game variables are mirrored; unknown names are
			// ignored.
			GameContext.eventsManager.registerListener<ResourceSetEvent>((evt) =>
			{
				var variable = GameContext.gameVariableRegistry.tryGetVariable(evt.RESOURCE_NAME);
				if (variable != null)
				{
					variable.setValue(evt.AMOUNT);
				}
			});
			
			// Every character gets move and run-speed features, added only when missing, so
			// handling the same character again reuses them. Speeds are providers, so the static
			// level coefficients are read each time a speed is queried. Example: WorkerSpeed 2,
			// character run coefficient 1.5 and worker run coefficient 0.5 give a worker run speed
			// of 1.5.
			GameContext.objectsManager.registerRoleTypeHandler(SystemStrings.str_character, (character, role) =>
			{
				var characterMoveFeature = character.getComponent<CharacterMoveFeature>(CharacterMoveFeature.typeId);
				if (characterMoveFeature == null)
				{
					characterMoveFeature = character.addFeature(GameContext.componentsManager.create<CharacterMoveFeature>());
				}

				var characterRunSpeedFeature = character.getComponent<CharacterRunSpeedFeature>(CharacterRunSpeedFeature.typeId);
				if (characterRunSpeedFeature == null)
				{
					characterRunSpeedFeature = character.addFeature(GameContext.componentsManager.create<CharacterRunSpeedFeature>());
				}

				if (role == SystemStrings.str_worker)
				{
					characterRunSpeedFeature.runSpeedProvider = () =>
					{
						return GameConfig.WorkerSpeed*EELevelObject.myCharacterRunSpeedCoeff*EELevelObject.myWorkerRunSpeedCoeff;
					};

					characterMoveFeature.jobSpeedProvider = () =>
					{
						return EELevelObject.myCharacterJobSpeedCoeff*EELevelObject.myWorkerJobSpeedCoeff;
					};
					return;
				}
						
				// Other character roles multiply both run coefficients onto getRunSpeedByRole,
				// while their job speed uses only the character job coefficient.
				characterRunSpeedFeature.runSpeedProvider = () => getRunSpeedByRole(role)*EELevelObject.myCharacterRunSpeedCoeff*EELevelObject.myWorkerRunSpeedCoeff;
				
				characterMoveFeature.jobSpeedProvider = () =>
				{
					return EELevelObject.myCharacterJobSpeedCoeff;
				};
			});
			
			// The people role gets the same features, but its speeds ignore the worker
			// coefficients: CharacterSpeed times the character run coefficient, and the character
			// job coefficient alone.
			GameContext.objectsManager.registerRoleTypeHandler(Str.create("people"), (character, role) =>
			{
				var characterMoveFeature = character.getComponent<CharacterMoveFeature>(CharacterMoveFeature.typeId);
				if (characterMoveFeature == null)
				{
					characterMoveFeature = character.addFeature(GameContext.componentsManager.create<CharacterMoveFeature>());
				}

				var characterRunSpeedFeature = character.getComponent<CharacterRunSpeedFeature>(CharacterRunSpeedFeature.typeId);
				if (characterRunSpeedFeature == null)
				{
					characterRunSpeedFeature = character.addFeature(GameContext.componentsManager.create<CharacterRunSpeedFeature>());
				}
				
				characterRunSpeedFeature.runSpeedProvider = () =>
				{
					return GameConfig.CharacterSpeed*EELevelObject.myCharacterRunSpeedCoeff;
				};

				characterMoveFeature.jobSpeedProvider = () =>
				{
					return EELevelObject.myCharacterJobSpeedCoeff;
				};
			});
		}
		
		/// <summary>
		/// Returns false without side effects when isCanOpenPauseMenu fails. Otherwise it saves
		/// whether tutorial scripts were enabled into OptionsWindow.lastTutorialScriptsState and
		/// disables them only if they were on, then shows the pause window.
		/// </summary>
		public override bool openPauseMenu()
		{
			if (isCanOpenPauseMenu())
			{
				OptionsWindow.lastTutorialScriptsState = ManuscriptEngine.isEnabledScriptsForType(SystemStrings.str_tutorial);
				if (OptionsWindow.lastTutorialScriptsState)
				{
					ManuscriptEngine.enableScriptsForType(SystemStrings.str_tutorial, false);
				}

				myPauseWindow.showNow();
				return true;
			}

			return false;
		}

		/// <summary>
		/// Pausing is refused while the clock is already paused, a tutorial is active, the level
		/// has a foreword comic, or the achievement tooltip is active.
		/// </summary>
		private bool isCanOpenPauseMenu()
		{
			return
				myPauseWindow != null &&
				!Clock.IsPaused() &&
				!TutorialManager.isTutorialActive() &&
				LevelObject.getLevelObject().getForewordComics() == null &&
				(myAchieveFoundTooltip == null || !myAchieveFoundTooltip.isActive());
		}
		
		private float getRunSpeedByRole(Str role)
		{
			return GameConfig.CharacterSpeed;
		}

		public static void startFireworks(bool loop = false)
		{
			// Looping is set on the main module before Play; levelCompleted passes true so the
			// effect keeps running until stopAndHideFireworks.
			var main = myRocketParticleSystem.main;
			main.loop = loop;
			myRocketParticleSystem.Play();
			myRocket.setActive(true);
		}

		public static void stopAndHideFireworks()
		{
			myRocketParticleSystem.Stop();
			myRocket.setActive(false);
		}

		/// <summary>
		/// Schedules one launch at delay, bursts at delay+1500 and delay+2250, and a tail at
		/// delay+2500. levelCompleted calls it with 0 and 3000, so the second volley starts 500
		/// after the first one's tail.
		/// </summary>
		public void playFireworksSound(int delay)
		{
			GameContext.jobManager.addDelayed(delay, () => { GameContext.soundManager.playSound("Fireworks 1", false, 8, false); }, "FireLaunch", false, 0);
			GameContext.jobManager.addDelayed(delay + 1500, () => { GameContext.soundManager.playSound("Fireworks 2", false, 8, false); }, "FireBoom1", false, 0);
			GameContext.jobManager.addDelayed(delay + 2250, () => { GameContext.soundManager.playSound("Fireworks 2", false, 8, false); }, "FireBoom2", false, 0);
			GameContext.jobManager.addDelayed(delay + 2500, () => { GameContext.soundManager.playSound("Fireworks 3", false, 8, false); }, "FireAfter", false, 0);
		}

		/// <summary>
		/// Builds the frame around the play area. Top and bottom planes of 25.6 by 7.4 sit at y
		/// 12.8 and -12.8 with HSBA set to (0, 0, -100, 1). Left and right side meshes come from
		/// the same earleft resource, the right one mirrored with scale X -1. The original width is
		/// measured here before updateOuterBordersSizeAndPosition runs at the end.
		/// </summary>
		private void createOuterBorders()
		{
			myScreenBordersHolder = BaseObject.createObject<BaseObject>(null, true);
			myScreenBordersHolder.name = "ScreenBordersHolder";
			GameContext.addObject(myScreenBordersHolder);

			BaseObject screenBorderObjectTop = BaseObject.createObject<BaseObject>(null, true);
			screenBorderObjectTop.name = "screenBorderObjectTop";
			MeshUtils.createPlaneMesh(screenBorderObjectTop, 25.6f, 7.4f);
			screenBorderObjectTop.initializeRendererHolder();
			myScreenBordersHolder.addChild(screenBorderObjectTop, new Vector3(0.0f, 12.8f, 0.0f), false);
			screenBorderObjectTop.rendererHolder.allocMaterial("top", MaterialUtils.shaderHSBA);
			screenBorderObjectTop.rendererHolder.setHSBA(new Vector4(0.0f, 0.0f, -100.0f, 1.0f));
			screenBorderObjectTop.rendererHolder.updateShader();

			BaseObject screenBorderObjectBottom = BaseObject.createObject<BaseObject>(null, true);
			screenBorderObjectBottom.name = "screenBorderObjectBottom";
			MeshUtils.createPlaneMesh(screenBorderObjectBottom, 25.6f, 7.4f);
			myScreenBordersHolder.addChild(screenBorderObjectBottom, new Vector3(0.0f, -12.8f, 0.0f), false);
			screenBorderObjectBottom.initializeRendererHolder();
			screenBorderObjectBottom.rendererHolder.allocMaterial("bottom", MaterialUtils.shaderHSBA);
			screenBorderObjectBottom.rendererHolder.setHSBA(new Vector4(0.0f, 0.0f, -100.0f, 1.0f));
			screenBorderObjectBottom.rendererHolder.updateShader();

			myScreenBorderObjectLeft =
				AnimatorRegistry.createFromResource<MeshAnimator>(Str.create("earleft"), false, false, null, false);
			myScreenBorderObjectLeft.setSequence(SystemStrings.str_idle0, SequenceSwitchType.Normal);
			myScreenBorderObjectLeft.setFrame(0);
			myScreenBorderObjectLeft.registerForUpdates();
			myScreenBorderObjectLeft.name = "screenBorderObjectLeft";

			var animatorFeature = myScreenBorderObjectLeft.getEntity().getComponent<BaseObjectComponent>(BaseObjectComponent.typeId);

			// Taken at scale 1, before any stretching, so it stays the reference width for later
			// rescaling.
			myScreenBorderObjectOriginalWidth = myScreenBorderObjectLeft.getBoundsMaxX(animatorFeature) -
			                                    myScreenBorderObjectLeft.getBoundsMinX(animatorFeature);

			myScreenBordersHolder.addChild(myScreenBorderObjectLeft,
				new Vector3(CameraUtils.getMinX() + myScreenBorderObjectLeft.getBoundsMinX(animatorFeature), 0.0f, 0.0f), false);

			myScreenBorderObjectRight =
				AnimatorRegistry.createFromResource<MeshAnimator>(Str.create("earleft"), false, false, null, false);
			myScreenBorderObjectRight.setSequence(SystemStrings.str_idle0, SequenceSwitchType.Normal);
			myScreenBorderObjectRight.setFrame(0);
			myScreenBorderObjectRight.registerForUpdates();
			myScreenBorderObjectRight.name = "screenBorderObjectRight";

			animatorFeature = myScreenBorderObjectRight.getEntity().getComponent<BaseObjectComponent>(BaseObjectComponent.typeId);
			animatorFeature.setScaleX(-1);
			animatorFeature.updateTransformMatrix();

			myScreenBordersHolder.addChild(myScreenBorderObjectRight,
				new Vector3(CameraUtils.getMaxX() + myScreenBorderObjectRight.getBoundsMaxX(animatorFeature), 0.0f, 0.0f), false);

			updateOuterBordersSizeAndPosition();
		}

		private void updateOuterBordersSizeAndPosition()
		{
			// deltaX is the gap between the visible right edge and the camera's max X. When it
			// exceeds the original width, both sides stretch to fill it; for example, gap 3 with
			// width 2 gives scale 1.5 on the left and -1.5 on the right. Otherwise they stay at
			// natural size, and the right side keeps its negative scale to remain mirrored.
			var deltaX = CameraUtils.getRightTopPoint().x - CameraUtils.getMaxX();

			if (myScreenBorderObjectLeft != null)
			{
				var animatorFeature = myScreenBorderObjectLeft.getEntity().getComponent<BaseObjectComponent>(BaseObjectComponent.typeId);
				if (deltaX > myScreenBorderObjectOriginalWidth)
				{
					animatorFeature.setScaleX(deltaX / myScreenBorderObjectOriginalWidth);
				} else
				{
					animatorFeature.setScaleX(1);
				}

				animatorFeature.positionX = CameraUtils.getMinX() + myScreenBorderObjectLeft.getBoundsMinX(animatorFeature);
				animatorFeature.updateTransformMatrix();
			}

			if (myScreenBorderObjectRight != null)
			{
				var animatorFeature = myScreenBorderObjectRight.getEntity().getComponent<BaseObjectComponent>(BaseObjectComponent.typeId);
				if (deltaX > myScreenBorderObjectOriginalWidth)
				{
					animatorFeature.setScaleX(-deltaX / myScreenBorderObjectOriginalWidth);
				} else
				{
					animatorFeature.setScaleX(-1);
				}

				// Position is recomputed after scaling because the bounds used for the offset
				// depend on the new scale.
				animatorFeature.positionX = CameraUtils.getMaxX() + myScreenBorderObjectRight.getBoundsMaxX(animatorFeature);
				animatorFeature.updateTransformMatrix();
			}
		}

		public void setOuterBordersVisible(bool isVisible)
		{
			if (myScreenBordersHolder != null)
			{
				myScreenBordersHolder.setActive(isVisible);

			}
		}
		
		public static AuthorsWindow openAuthorsWindow()
		{
			return GameContext.windowManager.openWindowWithFog<DraculaAuthorsWindow>(str_DataWindows_authors, WindowType.System, TweenFactory.CreateWindowTween);
		}

		public static void openChangePlayerWindow()
		{
			GameContext.windowManager.openWindowWithFog<DraculaChangePlayerWindow>(str_DataWindows_changePlayerWindow, WindowType.System, null);
		}

		/// <summary>
		/// Sets, rather than adds, 500 shop points for every gameplay mode whose levels key prefix
		/// is non-empty.
		/// </summary>
		public override void addGlobalResource()
		{
			for (var i = 0; i < GameContext.getGameplayModeCount(); i++)
			{
				var levelKeyPrefix = GameContext.getLevelsKeyPrefix(i);
				if (!Str.isNullOrEmpty(levelKeyPrefix))
				{
					GameContext.userProfiles.setValue(levelKeyPrefix + "_SHOP_POINTS", 500);
				}
			}
		}

		public override Type getTutorialWindowClass()
		{
			return typeof(DraculaTutorialWindow);
		}
		
		private void registerWindowFabrics()
		{
			// All map variants share one fabric type and both main menus another, so only the path
			// decides which layout loads.
			GameContext.windowManager.registerWindowFabric(str_DataWindows_mainMenuStandard, new MainMenuWindowFabric());
			GameContext.windowManager.registerWindowFabric(str_DataWindows_mainMenuCollector, new MainMenuWindowFabric());

			GameContext.windowManager.registerWindowFabric(str_DataWindows_map, new DraculaMapWindowFabric());
			GameContext.windowManager.registerWindowFabric(str_DataWindows_mapExtra, new DraculaMapWindowFabric());
			GameContext.windowManager.registerWindowFabric(str_DataWindows_debugMap, new DraculaMapWindowFabric());

			GameContext.windowManager.registerWindowFabric(str_DataWindows_MessageGodBox, new MessageGodBoxWindowFabric());
		}
		
		private void registerManuscriptFabrics()
		{
			Manuscript.addFactoryClass(new OpenFaceTutorialBox());
		}

		public override void onSetupEnumerations()
		{
		}

		/// <summary>
		/// Stays -1 until the first click, which keeps the idle check in Update off.
		/// </summary>
		float myLastMouseClickTime = -1;

		public override void Update()
		{
			base.Update();

			// On Steam builds outside the map, the camera is adjusted every frame to fit between
			// 21:9 and 4:3, with 5.4 passed as the size.
			if (GameRules.IsSteam() && !GameContext.isMap())
			{
				CameraUtils.adjustBetween_21x9_And_4x3(GameContext.getCamera(), 5.4f);
			}

			// Once 15 seconds pass without a click, the variable is incremented on every frame
			// until the next click refreshes the stored time.
			if (myLastMouseClickTime > 0 && Clock.GetTime(true) - myLastMouseClickTime > 15)
			{
				GameContext.gameVariableRegistry.getVariable(str_mouseclickDelay15).inc(1);
			}
		}

		protected override void onChangePlayerHandler(UserChangedEvent evt)
		{
			base.onChangePlayerHandler(evt);

			// A failure to load the achievement config is reported, and the reset below still runs
			// for the new player.
			try
			{
				AchieveManager.loadConfig("achieve");
			} catch (Exception exc)
			{
				GameContext.errorReporter.registerException(exc, "");
			}

			AchieveManager.reset("achieve");
		}

		private void onChangeScreenSize()
		{
			updateOuterBordersSizeAndPosition();
		}
		
		private void onMainMenuLoaded(UIWindowBaseObject windowObject)
		{
			// On first use the profile registry is initialized. If that throws, the profiles file
			// is deleted and an info window explains the error. The player switch and name display
			// then wait for a job queued when that window closes, and the early return skips the
			// camera filter on that path.
			if (!GameContext.userProfiles.isInitialized())
			{
				try
				{
					GameContext.userProfiles.initializeRegistry();
				} catch (Exception)
				{
					GameContext.userProfiles.deleteRegisteredProfilesFile();

					var windowInfo = GameContext.windowManager.openWindowWithFog<InfoWindow>(str_DataWindows_infoWindow, WindowType.System, null);
					windowInfo.setInfoText("%USER_PROFILES_INFO_FILE_ERROR%");
					windowInfo.setClosedDelegate(() =>
					{
						GameContext.jobManager.addDelayed(0, () =>
						{
							tryToChangePlayer(GameContext.userProfiles.getCurrentProfileId(), null);
							((MainMenuWindow)windowObject).setUserName(GameContext.userProfiles.getCurrentProfileName());
						}, "SetOrCreatePlayerJob", false, 0);
					});

					return;
				}
			}

			tryToChangePlayer(GameContext.userProfiles.getCurrentProfileId(), null);
			((MainMenuWindow)windowObject).setUserName(GameContext.userProfiles.getCurrentProfileName());

			loadCameraFilterIfNecessary();
		}

		protected override void onLevelLoadedHandler(LevelLoadedEvent anEvent)
		{
			base.onLevelLoadedHandler(anEvent);

			if (!GameContext.isMap())
			{
				// On each non-map level load, the last played level is recorded and its completed
				// flag cleared; only the levelCompleted job sets that flag back to true.
				int levelNum = anEvent.levelObject.getLevelNum();
				if (LogicHelper.isExtraMode())
				{
					GameContext.userProfiles.setValue(GameContext.getLevelsKeyPrefix() + "_LAST_PLAYED_EXTRA_LEVEL", levelNum);
					GameContext.userProfiles.setValue(GameContext.getLevelsKeyPrefix() + "_WAS_LAST_PLAYED_EXTRA_LEVEL_COMPLETED", false);
				} else
				{
					GameContext.userProfiles.setValue(GameContext.getLevelsKeyPrefix() + "_LAST_PLAYED_LEVEL", levelNum);
					GameContext.userProfiles.setValue(GameContext.getLevelsKeyPrefix() + "_WAS_LAST_PLAYED_LEVEL_COMPLETED", false);
				}
				
				GameContext.levelTransitionsController.createUnshadingTween(0.5f);
			}
		}

		protected override void onLevelUnLoadedHandler(LevelUnLoadedEvent anEvent)
		{
			base.onLevelUnLoadedHandler(anEvent);

			// The level UI is hidden as soon as a level unloads.
			showUI(false);
		}

		/// <summary>
		/// Source constants of every type are read from GameConfig by key.
		/// </summary>
		public override int getIntSourceConstant(string key)
		{
			return GameConfig.GetInt(key);
		}

		public override float getFloatSourceConstant(string key)
		{
			return GameConfig.GetFloat(key);
		}

		public override bool getBoolSourceConstant(string key)
		{
			return GameConfig.GetBool(key);
		}

		public override Str getStrSourceConstant(string key)
		{
			return GameConfig.GetString(key);
		}

		public override BaseDialogWindow createDialogWindow()
		{
			return GameContext.windowManager.openWindow<DraculaDialogWindow>(str_DataWindows_DialogScreen, WindowType.Popup, TweenFactory.CreateDialogTween, false);
		}
		
		/// <summary>
		/// Work time is never scaled here: every entity gets 1.
		/// </summary>
		public override float getWorkTimeCoeff(Entity targetEntity)
		{
			return 1f;
		}
		
		public static void setShopItemPurchased(int index)
		{
			myShopItemPurchased.setItem(index, true);
		}

		protected override void onSetGameplayModeHandler(SetGameplayModeEvent evt)
		{
			// Reloads purchase flags for indexes 0 to 9 from the new mode's profile, replacing any
			// flags set through setShopItemPurchased.
			for (int i = 0; i < 10; i++)
			{
				myShopItemPurchased.setItem(i, DraculaLogicHelper.isShopItemPurchased(i));
			}
		}
	}
}
