/*
 * Level controller that wires up a level's gameplay once it loads: start-up flow, crafting demand,
 * boosters, achievement counters and event-driven sounds. onLoaded runs the foreword briefing and,
 * when the level has no foreword comics, a fogged start dialog, then showStartLevelText. That
 * method holds gameplay until the first GamePauseEvent arriving with no window paused, which sets
 * the static myStartGameplay flag read by isReadyToStart. For each entity whose queue-for-work
 * feature costs a craftable product, onLoaded records demand in two per-recipe tables and
 * schedules a recheck job that calls isTimeToUseCraftRecipe. BoosterEvent listeners route to
 * onStartBooster and onFinishBooster, which apply and undo effects and track one pending end job
 * per booster group.
 */
using System;
using System.Collections.Generic;
using Gameplay;
using ni.ai;
using ni.animation.mesh;
using ni.collections;
using ni.entities;
using ni.events;
using ni.game.achievements;
using ni.game.based;
using ni.game.based.text;
using ni.game.briefings;
using ni.game.gameresources.events;
using ni.game.logic;
using ni.game.logic.actions;
using ni.game.logic.craft;
using ni.game.logic.features;
using ni.game.logic.workqueue;
using ni.game.tutorial;
using ni.game.units;
using ni.manuscript;
using ni.manuscript.expressions;
using ni.timing;
using ni.ui;
using ni.utils.calc;
using ni.utils.math;
using ni.utils.str;
using UnityEngine;

namespace dracula
{
	public class DraculaLevel : EELevelObject
	{
		/// <summary>
		/// Booster names indexed by group number 1..BoostersCount; slot 0 is never filled, and a
		/// slot stays null until addBooster puts its first name there.
		/// </summary>
		private readonly List<Str>[] myBoosterNamesByGroup = new List<Str>[GameConfig.BoostersCount + 1];
		/// <summary>
		/// Pending end-of-booster job per group; a non-null slot is what isBoosterInProgress
		/// reports as an active booster.
		/// </summary>
		private readonly JobHandle[] myBoosterEndJobs      = new JobHandle[GameConfig.BoostersCount + 1];
		/// <summary>
		/// Static, so it is shared by every instance; false while the level waits for the start
		/// click, true once gameplay has begun.
		/// </summary>
		private static   bool   myStartGameplay            = false;

		private static IListenerHolder myGameplayPauseEventListenerHolder;
		private static TextObjectTMP   myStartLevelText;
		private static Tween           myStartLevelTextTween;
		private static ni.animation.mesh.MeshAnimator mySpecialSelector;
		private        Tween                          mySpecialSelectorTween;
		private        JobHandle                      myStartDialogJob;
		private        Dialog                         myStartDialog;
		private        IListenerHolder                myPauseWindowListener;
		private static ni.game.based.BaseObject       fogScreen = null;

		/// <summary>
		/// Maps a role name to an animator part name plus a suffix; onLoaded keeps only the text
		/// before the first capital letter as the part to move.
		/// </summary>
		private static LookupTable<Str, Str> myUpCorrectors = initUpCorrectors();

		/// <summary>
		/// Per recipe, the entities whose queue-for-work cost includes that recipe's product;
		/// isTimeToUseCraftRecipe walks this list.
		/// </summary>
		private LookupTable<CraftRecipe, List<EntityObject>> entityRequireCraft =
			new LookupTable<CraftRecipe, List<EntityObject>>();

		/// <summary>
		/// Per recipe, the total demand added by addEntityRequiredCraft and lowered one at a time
		/// by reduceRecipeRequirement; isRecipeNeeded tests it against zero.
		/// </summary>
		private LookupTable<CraftRecipe, int> requiredAmountOfCraft = new LookupTable<CraftRecipe, int>();
		private IListenerHolder              myAddLabelActionEventListenerHolder;
		private static readonly Str          bloodburgershop       = Str.create("bloodburgershop");
		private static readonly Str          sawmillshop           = Str.create("sawmillshop");
		private static readonly Str          quarryshop            = Str.create("quarryshop");
		private static readonly Str          mineralsmine          = Str.create("mineralsmine");
		private static readonly Str          mintshop              = Str.create("mintshop");
		private static readonly Str          laboratory            = Str.create("laboratory");
		private static readonly Str          houseoffire           = Str.create("houseoffire");
		private static readonly Str          biobase               = Str.create("biobase");
		private static readonly Str          frankebase            = Str.create("frankebase");
		private static readonly Str          masterbase            = Str.create("masterbase");
		private static readonly Str          sheepmanshouse        = Str.create("sheepmanshouse");
		private static readonly Str          str_grafinya          = Str.create("grafinya");
		private static readonly Str          str_dog          = Str.create("dog");
		private static readonly Str          str_queueForWork_unbinded = Str.create("queueForWork.unbinded");

		private static readonly Str kikimora        = Str.create("kikimora");
		private static readonly Str bigwitche       = Str.create("bigwitche");
		private static readonly Str darkspirit      = Str.create("darkspirit");
		private static readonly Str redmonster      = Str.create("redmonster");
		private static readonly Str electricstingray= Str.create("electricstingray");
		private static readonly Str followerofdeity = Str.create("followerofdeity");

		/// <summary>
		/// Counter variable per monster role; addSoundOnLvl stops that role's ambient sound once
		/// its counter reaches the number of such entities.
		/// </summary>
		private static readonly Str kikimoraVar        = Str.create("kikimoraKilled");
		private static readonly Str bigwitcheVar       = Str.create("bigwitcheKilled");
		private static readonly Str darkspiritVar      = Str.create("darkspiritKiled");
		private static readonly Str redmonsterVar      = Str.create("redmonsterKilled");
		private static readonly Str electricstingrayVar= Str.create("electricstingrayfix");
		private static readonly Str followerofdeityVar = Str.create("followerofdeitykill");
		private static readonly Str str_gatherItem = Str.create("gatherItem");

		/// <summary>
		/// Static task-completion counts; the TriggerEvent listener compares them to play a sound
		/// only when the completed count rises.
		/// </summary>
		private static       uint   previousCountCompletedTasks           = 0;
		private static       uint   currentCountCompletedTasks            = 0;
		/// <summary>
		/// Three variable names built from one prefix with the suffixes 0, 1 and 2; the wood amulet
		/// booster raises all three and resets them on finish.
		/// </summary>
		private static readonly Str[] str_boosterWoodAmuletVariables =
		{
			Str.create(GameConfig.BoosterWoodAmuletVariable + "0"),
			Str.create(GameConfig.BoosterWoodAmuletVariable + "1"),
			Str.create(GameConfig.BoosterWoodAmuletVariable + "2")
		};

		private static readonly Str[] str_boosterStoneAmuletVariables =
		{
			Str.create(GameConfig.BoosterStoneAmuletVariable + "0"),
			Str.create(GameConfig.BoosterStoneAmuletVariable + "1"),
			Str.create(GameConfig.BoosterStoneAmuletVariable + "2")
		};

		public static readonly Str str_tutorial_ = Str.create("tutorial_");

		/// <summary>
		/// Registers key and value as Str instances in the map.
		/// </summary>
		static void mapAdd(LookupTable<Str, Str> map, string key, string value) { map.set(Str.create(key), Str.create(value)); }

		/// <summary>
		/// Builds the role-to-part table once for the static field; bridges share one part name,
		/// and webs and the gate share another.
		/// </summary>
		static LookupTable<Str, Str> initUpCorrectors()
		{
			LookupTable<Str, Str> map = new LookupTable<Str, Str>();
			mapAdd(map, "bridge0", "idle1Up");
			mapAdd(map, "bridge1", "idle1Up");
			mapAdd(map, "bridge2", "idle1Up");
			mapAdd(map, "bridge3", "idle1Up");
			mapAdd(map, "bridge4", "idle1Up");
			mapAdd(map, "escalator", "work0Up");
			mapAdd(map, "web0", "work1Up");
			mapAdd(map, "web1", "work1Up");
			mapAdd(map, "web2", "work1Up");
			mapAdd(map, "gate", "work1Up");
			return map;
		}

		protected override bool isReadyToStart() { return myStartGameplay; }

		public override void setReadyToStart(bool value) { myStartGameplay = value; }
		protected override bool isPauseListenerAlive() { return myGameplayPauseEventListenerHolder != null; }

		/// <summary>
		/// Ignores both grid sizes and prepares the level structure with a null argument.
		/// </summary>
		public override       void prepareForEditor(int xSize, int ySize) { prepareStructure(null); }

		/// <summary>
		/// True for exactly the eleven building animator names listed below; any other name,
		/// including an unlisted shop, gives false.
		/// </summary>
		public static bool isBuildingForRepairOrUpgrade(Str animatorName)
		{
			if (animatorName == bloodburgershop || animatorName == sawmillshop || animatorName == quarryshop ||
				animatorName == mineralsmine || animatorName == mintshop || animatorName == laboratory ||
				animatorName == houseoffire || animatorName == biobase || animatorName == frankebase ||
				animatorName == masterbase || animatorName == sheepmanshouse)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Returns null when the blackboard marks the entity as unbound from the work queue, or
		/// when it has no descriptor; otherwise the descriptor's queue-for-work feature, which may
		/// itself be null.
		/// </summary>
		private FeatureBase getQueueForWorkFeature(EntityObject entity)
		{
			BlackboardComponent blackboardComponent = entity.getComponent<BlackboardComponent>(BlackboardComponent.typeId);
			if (blackboardComponent != null && blackboardComponent.blackboard.containsKey(str_queueForWork_unbinded))
			{
				return null;
			}

			DescriptorComponent descriptor = entity.getComponent<DescriptorComponent>(DescriptorComponent.typeId);
			if (descriptor != null)
			{
				return descriptor.descriptor.getFeature(SystemStrings.str_queueForWork);
			}

			return null;
		}

		/// <summary>
		/// Lowers the recorded demand by one without a lower bound, so repeated calls can push it
		/// to zero or below, and isRecipeNeeded then returns false.
		/// </summary>
		public void reduceRecipeRequirement(CraftRecipe recipe) { requiredAmountOfCraft.set(recipe, requiredAmountOfCraft.get(recipe) - 1); }

		/// <summary>
		/// Creates the recipe's entity list on first use, then adds amount to the recipe's demand
		/// and appends the entity; a second call for the same entity appends it again and adds to
		/// the demand again.
		/// </summary>
		private void addEntityRequiredCraft(CraftRecipe recipe, EntityObject entity, int amount)
		{
			List<EntityObject> entitiesForRecipe = entityRequireCraft.get(recipe);
			if (entitiesForRecipe == null)
			{
				entitiesForRecipe = new List<EntityObject>();
				entityRequireCraft.set(recipe, entitiesForRecipe);
			}

			requiredAmountOfCraft.set(recipe, requiredAmountOfCraft.get(recipe) + amount);
			entitiesForRecipe.Add(entity);
		}

		/// <summary>
		/// Removes one occurrence of the entity from the recipe's list; the recorded demand in
		/// requiredAmountOfCraft is left as it is.
		/// </summary>
		private void removeEntityRequiredCraft(CraftRecipe recipe, EntityObject entity)
		{
			List<EntityObject> entitiesForRecipe = entityRequireCraft.get(recipe);
			if (entitiesForRecipe == null)
			{
				entitiesForRecipe = new List<EntityObject>();
				entityRequireCraft.set(recipe, entitiesForRecipe);
			}

			entitiesForRecipe.Remove(entity);
		}

		public bool isRecipeNeeded(CraftRecipe recipe) { return requiredAmountOfCraft.get(recipe) > 0; }

		/// <summary>
		/// In newbie gameplay mode the three-star time limit is the base value plus
		/// NewbieMode3StarsExtraTime.
		/// </summary>
		public override float getLevel3StarsTime()
		{
			if (GameContext.getGameplayMode() == DraculaStrings.str_newbie)
			{
				return base.getLevel3StarsTime() + GameConfig.NewbieMode3StarsExtraTime;
			}

			return base.getLevel3StarsTime();
		}

		/// <summary>
		/// Walks the recipe's entities from the end and, for the first one that can use a craft
		/// now, fires CraftRecipeTimeToUseEvent and returns true; without a recorded list, or with
		/// no match, it returns false.
		/// </summary>
		public bool isTimeToUseCraftRecipe(CraftRecipe recipe)
		{
			List<EntityObject> entities = entityRequireCraft.get(recipe);
			if (entities == null)
			{
				return false;
			}

			// Iterating backwards lets removeEntityRequiredCraft drop the current entry without
			// shifting entries not yet visited.
			for (int i = entities.Count - 1; i >= 0; i--)
			{
				EntityObject entity = entities[i];
				FeatureBase queue = getQueueForWorkFeature(entity);
				if (queue == null)
				{
					// A dropped entity still runs the checks below, but its null queue fails the
					// queue test, so it cannot trigger the event.
					removeEntityRequiredCraft(recipe, entity);
				}

				// Craft is possible only when the recipe's first product variable is exactly 0,
				// the recipe is available at this level, it can be completed, the entity still has
				// a work queue, and nobody has accepted it for work.
				CalcVarBase calcVarBase = GameContext.gameVariableRegistry.getVariable(recipe.getCraftProduct()[0].getName());
				var isCanCraft = TypeConvert.asFloat(calcVarBase.getValue()) == 0f;
				isCanCraft = isCanCraft && recipe.isAvailable(getLevelNum());
				isCanCraft = isCanCraft && recipe.canBeCompletedCraft();
				isCanCraft = isCanCraft && (getQueueForWorkFeature(entity) != null);
				BlackboardComponent blackboardComponent = entity.getComponent<BlackboardComponent>(BlackboardComponent.typeId);
				isCanCraft = isCanCraft && (blackboardComponent.blackboard.getParameter(SystemStrings.str_acceptedForWork) == null);
				if (isCanCraft)
				{
					GameContext.eventsManager.fireEvent(new CraftRecipeTimeToUseEvent(recipe));
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Creates the system fog screen once and keeps it in the static field until removeFog
		/// destroys it.
		/// </summary>
		private static void addFog() 
		{ 
			if (fogScreen == null) 
			{ 
				fogScreen = GameContext.windowManager.createFogScreen(ni.ui.WindowType.System); fogScreen.name = "fog: levelLoaded"; 
			} 
		}

		private static void removeFog() 
		{ 
			if (fogScreen != null) 
			{ 
				fogScreen.destroy(); fogScreen = null; 
			} 
		}

		public override void onLoaded()
		{
			// Every load starts from unboosted speeds; boosters later change these four
			// coefficients and onFinishBooster sets them back to 1.
			myWorkerRunSpeedCoeff      = 1f;
			myWorkerJobSpeedCoeff      = 1f;
			myCharacterRunSpeedCoeff   = 1f;
			myCharacterJobSpeedCoeff   = 1f;

			base.onLoaded();

			// A level that counts as directly completed skips all setup below: no briefing,
			// listeners, boosters or sounds.
			if (GameContext.isLevelCompletedDirectly())
			{
				return;
			}

			GameContext.gameVariableRegistry.getVariable(SystemStrings.str_IsTutorialActive).setValue(0);

			// After the foreword, a pending briefing-completed delegate is cleared before it runs,
			// so it runs only once; otherwise gameplay windows are enabled and, 100 ms later,
			// achievements, the first-click wait and task listening start.
			GameContext.getBriefingManager().processForeword(this, () =>
			{
				JobCallback briefingCompletedDelegate = GameContext.getBriefingManager().getBriefingCompletedDelegate();
				if (briefingCompletedDelegate != null)
				{
					GameContext.getBriefingManager().setBriefingCompletedDelegate(null);
					briefingCompletedDelegate();
				}
				else
				{
					Clock.enableGameplayWindows(true);
					GameContext.jobManager.addDelayed(100, () =>
					{
						AchieveManager.startListen(getLevelNum());
						myWaitForFirstClick = true;
						startTasksListening();
					}, "gameplay:started");
				}
			});


			// On destroy, achievement tracking stops and its timer resets; progress is saved only
			// when the level is left uncompleted.
			addDestroyHandler(new HookHandler(() => { 
				AchieveManager.stopListen();
                dracula.logic.features.WorkCompletedFeature.resetAchieveTime();
				if (!isCompleted())
				{
					AchieveManager.save("achieve");
                    GameContext.userProfiles.save(false);
				}
			}));

			// Recipes keyed by the name of their first product; if two recipes share that product,
			// the later one in the list replaces the earlier.
			LookupTable<Str, CraftRecipe> recipesMap      = new LookupTable<Str, CraftRecipe>();
			List<CraftRecipe>            craftRecipeList = GameContext.objectsManager.getCraftRecipes();
			for (int i = 0; i < craftRecipeList.Count; i++)
			{
				CraftRecipe recipe = craftRecipeList[i];
				recipesMap.set(recipe.getCraftProduct()[0].getName(), recipe);
			}

			// Visits every entity that has both a view and a name, for the part correction and to
			// collect crafting demand.
			EntityCollection<EntityObject> units = GameContext.entityManager.filterEntities(
				GameContext.entityManager.createFilter(new Type[] { typeof(EntityView), typeof(NameComponent) }).build());
			for (int i = 0; i < units.getCount(); i++)
			{
				EntityObject unit = units.get(i);
				NameComponent nameComponent = unit.getComponent<NameComponent>(NameComponent.typeId);
				EntityView view = unit.getComponent<EntityView>(EntityView.typeId);
				if (view != null)
				{
					Str upCorrectorPart = myUpCorrectors.get(nameComponent.getRole());
					if (!Str.isNullOrEmpty(upCorrectorPart))
					{
						// The part name is the prefix before the first capital letter, so
						// "idle1Up" gives part "idle1" and "work1Up" gives "work1".
						int partEndIndex = StringUtils.indexOfCapitalLetter(upCorrectorPart.String, 0);
						BaseObject part = view.getAnimator().getPart(Str.create(upCorrectorPart.String.Substring(0, partEndIndex)));
						if (part != null)
						{
							// The z move runs from a zero-delay job, keeping x and y and placing
							// the part at a fixed offset from GridgroundLayer's z.
							GameContext.jobManager.addDelayed(0, () =>
							{
								Vector3 pos = part.transform.position;
								part.transform.position = new Vector3(pos.x, pos.y, GridgroundLayer.transform.position.z - 69);
							}, "up correction");
						}
					}

					getCraftRequirementsFromFeature(getQueueForWorkFeature(unit), recipesMap, unit, view);
				}
			}
			
			// Without foreword comics the level opens fogged and plays the start dialog itself.
			if (getForewordComics() == null)
			{
				addFog();
				TutorialManager.openFogScreen();
				bool wasTutorialFogScreen = true;
				// While the pause window is open, the pending dialog job is removed and the
				// tutorial fog closed, and whether that fog was open is remembered; on close, the
				// job is returned and the fog reopened only if it had been open.
				myPauseWindowListener = GameContext.eventsManager.registerListener<PauseWindowEvent>((PauseWindowEvent evt) =>
				{
					if (evt.isOpen)
					{
						if (myStartDialogJob != null && !myStartDialogJob.isFinished)
						{
							GameContext.jobManager.removeJob(myStartDialogJob);
						}

						wasTutorialFogScreen = TutorialManager.isFogScreenOpened();
						if (wasTutorialFogScreen)
						{
							TutorialManager.closeFogScreen();
						}
					}
					else
					{
						if (myStartDialogJob != null && myStartDialogJob.isFinished)
						{
							GameContext.jobManager.returnJob(myStartDialogJob);
						}

						if (wasTutorialFogScreen && !TutorialManager.isFogScreenOpened())
						{
							TutorialManager.openFogScreen();
						}
					}
					
				});

				myStartDialog = getDialog("startDialog");
				// Waits 1200 ms; with a "startDialog" the briefing manager plays it and calls
				// onStartDialogCompleted, otherwise the pause listener is dropped and the
				// click-to-continue text shows at once.
				myStartDialogJob = GameContext.jobManager.addDelayed(1200, () =>
				{
					GameContext.jobManager.removeJob(myStartDialogJob);
					myStartDialogJob = null;
					if (myStartDialog != null)
					{
						GameContext.getBriefingManager().processDialog(myStartDialog, onStartDialogCompleted);
					}
					else
					{
						if (myPauseWindowListener != null)
						{
							myPauseWindowListener.unlisten();
						}

						TutorialManager.closeFogScreen();
						showStartLevelText();
					}
				}, "DialogStarterJob");
			}

			// Uses tryGetVariable, so resources that have no registered variable are skipped
			// instead of counted.
			listenEvents<ResourceProducedEvent>((evt) =>
				{
					CalcVarBase variable =
						GameContext.gameVariableRegistry.tryGetVariable(evt.RESOURCE_NAME);
					if (variable != null)
					{
						variable.inc(evt.AMOUNT);
					}
				});

			// The hint-toggle handler is attached only to scripts of tutorial type.
			for (int i = 0; i < myScripts.Count; i++)
			{
				Manuscript script = myScripts[i];
				if (script.getType() == SystemStrings.str_tutorial)
				{
					script.addAfterCommandExecuteDelegate(afterTutorialCommandExecuteHandler);
				}
			}

			// Second destroy handler: hides the shared start text, stops its tween, drops the
			// gather and pause listeners, and finishes a start dialog still in progress.
			addDestroyHandler(new HookHandler(() =>
			{
				if (myStartLevelText != null)
				{
					myStartLevelText.setActive(false);
				}

				TweenManager.killTween(myStartLevelTextTween);

				if (myAddLabelActionEventListenerHolder != null)
				{
					myAddLabelActionEventListenerHolder.unlisten();
					myAddLabelActionEventListenerHolder = null;
				}

				GameContext.jobManager.removeJob(myStartDialogJob);
				myStartDialogJob = null;
				if (myStartDialog != null && myStartDialog.myIsFinished == false)
				{
					myStartDialog.finish();
				}

				if (myGameplayPauseEventListenerHolder != null)
				{
					myGameplayPauseEventListenerHolder.unlisten();
					myGameplayPauseEventListenerHolder = null;
				}
			}));

			// Each new worker is created running, with the run-to-work brain already inserted.
			GameContext.objectsManager.registerRoleFabric(SystemStrings.str_worker, (() =>
			{
				Entity workerEntity =
					createEntityForAnimator(GameConfig.WorkerMAName, SystemStrings.str_run0, null, SequenceSwitchType.Normal);
				UnitsManager.insertBrain(workerEntity, BrainFactory.getBrainTaskByTaskName(SystemStrings.str_runToWork));
				workerEntity.getComponent<EntityView>(EntityView.typeId).getAnimator()
				      .setSequence(SystemStrings.str_run0, SequenceSwitchType.Normal);
				return workerEntity;
			}));

			// The worker count comes from the worker variable's value at load time; the two other
			// roles register zero workers.
			CalcVarBase worker = GameContext.gameVariableRegistry.getVariable(SystemStrings.str_worker);
			UnitWorkQueue.registerWorkersAmount(SystemStrings.str_worker,(int)worker.getValue());
			UnitWorkQueue.registerWorkersAmount(str_grafinya,0);
			UnitWorkQueue.registerWorkersAmount(str_dog,0);

			listenEvents<BoosterEvent>(evt =>
			{
				if (evt.isStarted)
				{
					onStartBooster(evt.boosterName);
				}
				else
				{
					onFinishBooster(evt.boosterName);
				}
			});

			listenEvents<BoosterAddEvent>(evt => { addBooster(evt.boosterName, evt.group); });

			// The tap tween runs on a zero-delay gameplay job; it is created once per clickable
			// and stored under the click key, and a stored one is disabled and restarted rather
			// than rebuilt.
			listenEvents<EntityClickEvent>(evt =>
			{
				GameContext.gameplayJobManager.addDelayed(0, () =>
				{
					ClickableComponent trigger = evt.myEntity.getComponent<ClickableComponent>(ClickableComponent.typeId);
					if (trigger != null)
					{
						Tween clickTween = trigger.getTween(SystemStrings.str_click);
						if (clickTween == null)
						{
							clickTween = TweenFactory.createTapTween(evt.myEntity, true);
							trigger.setTween(SystemStrings.str_click, clickTween);
						}
						else
						{
							clickTween.setEnable(false);
						}

						clickTween.restart();
						TweenManager.startTween(clickTween);
					}
				}, "EntityClickEvent");
				
			});

			// Any level property whose name contains "booster." and has a value becomes a booster,
			// with that value cast to long as its group; addBooster ignores groups outside
			// 1..BoostersCount.
			List<Variable> properties = getProperties();
			for (int i = 0; i < properties.Count; i++)
			{
				Str propertyName = properties[i].getName();
				object value = getPropertyValue(propertyName);

				if (propertyName.String.Contains("booster.") && value != null)
				{
					addBooster(propertyName, (long)value);
				}
			}

			// The counter goes up once, on the first crafted potionfly, and the listener then
			// removes itself; the holder is declared null first so the lambda can capture it
			// before assignment.
			if (getLevelNum() == 33
					&& AchieveManager.getAchieve(19) != null
					&& !AchieveManager.getAchieve(19).getCompleted())
			{
				IListenerHolder listenerHolder = null;
				listenerHolder = listenEvents<CraftCompleteEvent>((evt) =>
				{
					List<CalcVarBase> craftProduct = evt.myCraftRecipe.getCraftProduct();
					for (int i = 0; i < craftProduct.Count; i++)
					{
						if (craftProduct[i].getName() == DraculaStrings.str_potionfly)
						{
							GameContext.gameVariableRegistry
							         .getVariable(
								         Str.create("global.craftPotionFlyAtLevel33.incremented.counter"))
							         .inc(1);
							listenerHolder.unlisten();
							return;
						}
					}
				});
			}

			// Counts the first change-variables action whose first variable is chestOpened, then
			// stops listening.
			if (getLevelNum() == 37
				&& AchieveManager.getAchieve(22) != null
				&& !AchieveManager.getAchieve(22).getCompleted())
			{
				IListenerHolder listenerHolder = null;
				listenerHolder = listenEvents<ChangeVariablesActionEvent>((evt) => 				
				{
					List<CalcVarBase> variables = evt.action.getVariables();  
					if (variables != null && variables.Count > 0 && variables[0].getName() == DraculaStrings.str_chestOpened)
					{
						GameContext.gameVariableRegistry.getVariable(Str.create("global.chestOpenedAtLevel37.incremented.counter")).inc(1);
						listenerHolder.unlisten();
					}
				});
			}

			// The local counter is captured by the lambda: the third mirror-destroyed action (1,
			// 2, 3) raises the global counter once and ends the listener.
			if (getLevelNum() == 27
				&& AchieveManager.getAchieve(24) != null
				&& !AchieveManager.getAchieve(24).getCompleted())
			{
				int mirrorsDestroyedAtLevel27 = 0;
				IListenerHolder listenerHolder = null;
				listenerHolder = listenEvents<ChangeVariablesActionEvent>((evt) => 				
				{
					List<CalcVarBase> variables = evt.action.getVariables();  
					if (variables != null && variables.Count > 0 && variables[0].getName() == DraculaStrings.str_mirrorDestroyed)
					{
						if (++mirrorsDestroyedAtLevel27 >= 3)
						{
							GameContext.gameVariableRegistry.getVariable(Str.create("global.allMagicMirrorsDestroyedAtLevel27.incremented.counter")).inc(1);
							listenerHolder.unlisten();
						}
					}
				});
			}

			// Counts the first search of the magic tower, then stops listening.
			if (getLevelNum() == 28
				&& AchieveManager.getAchieve(28) != null
				&& !AchieveManager.getAchieve(28).getCompleted())
			{
				IListenerHolder listenerHolder = null;
				listenerHolder = listenEvents<ChangeVariablesActionEvent>((evt) => 				
				{
					List<CalcVarBase> variables = evt.action.getVariables();  
					if (variables != null && variables.Count > 0 && variables[0].getName() == DraculaStrings.str_searched_magictower)
					{
						GameContext.gameVariableRegistry.getVariable(Str.create("global.magictowerSearchedAtLevel28.incremented.counter")).inc(1);
						listenerHolder.unlisten();
					}
				});
			}

			// Recounts completed tasks on every trigger event; for example, going from 2 to 3
			// completed plays the sound, while staying at 3 does not.
			listenEvents<TriggerEvent>((evt) =>
			{
				currentCountCompletedTasks = 0;

				for (int i = 0; i < getTasksCount(); i++)
				{
					if (getTask(i).isComplete())
						currentCountCompletedTasks++;
				}

				if (currentCountCompletedTasks > previousCountCompletedTasks)
				{
					GameContext.soundManager.playSound("task_completed", false, 8, false);
				}

				previousCountCompletedTasks = currentCountCompletedTasks;
			});

			// The activation sound plays only for boosters registered in a group, because
			// getBoosterGroup returns 0 for unknown names.
			listenEvents<BoosterEvent>((evt) =>
			{
				if (evt.isStarted && getBoosterGroup(evt.boosterName) > 0)
				{
					GameContext.soundManager.playSound("booster_activated", false, 8, false);
				}
			});

			// Role speech maps to a voice sound; roles not listed here play nothing.
			listenEvents<RoleSpeechEvent>((evt) =>
			{
				string roleName = evt.roleName.String;
				
				switch (roleName)
				{
					case "dog": { GameContext.soundManager.playSound("dog_happily_barking", false, 3); } break;
	
					case "worker": {  GameContext.soundManager.playSound("worker", false, 3); } break;

					case "master": {  GameContext.soundManager.playSound("master", false, 3); } break;
					
					case "botanist": {  GameContext.soundManager.playSound("botanist", false, 3); } break;

					case "franky": {  GameContext.soundManager.playSound("frenky", false, 3); } break;
		
					case "dracula2": {  GameContext.soundManager.playSound("dracula", false, 3); } break;
				}
			});

			listenEvents<CheckMarkEvent>((evt) =>
			{
				if (evt.isAdded)
				{
					GameContext.soundManager.playSound("queue_add", false, 8, false);
				}

				if (evt.isCanceled)
				{
					GameContext.soundManager.playSound("queue_remove", false, 8, false);
				}
			});

			listenEvents<CantDoActionsEvent>((evt) => { GameContext.soundManager.playSound("path_blocked", false, 8, false); });

			// Each call sets a repeating ambient sound for a monster role present on the level,
			// with its own interval in milliseconds.
			addSoundOnLvl(kikimora,   kikimoraVar,   kikimora.ToString(),   25000, 0);
			addSoundOnLvl(bigwitche,  bigwitcheVar,  bigwitche.ToString(),  27000, 0);
			addSoundOnLvl(darkspirit, darkspiritVar, darkspirit.ToString(), 29000, 0);
			addSoundOnLvl(redmonster, redmonsterVar, redmonster.ToString(), 31000, 0);
			addSoundOnLvl(electricstingray, electricstingrayVar, "electric_Stingray_sound", 25000, 0);
			addSoundOnLvl(followerofdeity, followerofdeityVar, "Voice_Amfibii", 26500, 0);

			// The main level UI is initialised and shown from a zero-delay job, and only when the
			// window exists.
			GameContext.jobManager.addDelayed(0, () => {
				if (DraculaBootManager.myLevelMainUIWindow != null)
				{
					DraculaBootManager.myLevelMainUIWindow.initialize();
					DraculaBootManager.myLevelMainUIWindow.showUI(true);
				}
			}, "ShowLevelUIJob");
		}

		/// <summary>
		/// Does nothing when no entity has the role; otherwise it plays soundName every repeatTime
		/// ms until calcVarName reaches the role's entity count, or specialCount when that is
		/// positive. Example: three entities and specialCount 0 stop the sound when the counter
		/// becomes 3.
		/// </summary>
		private void addSoundOnLvl(Str role, Str calcVarName, string soundName, int repeatTime, int specialCount = 0)
		{
			List<Entity> roleList = GameContext.objectsManager.getEntitiesWithRole(role);
			if (roleList.Count > 0)
			{
				JobHandle soundJob = GameContext.gameplayJobManager.addDelayed(repeatTime, () => 
				{
					GameContext.soundManager.playSound(soundName, false, 0);
				}, "soundOnLvl", true);
				CalcVarBase calcVarBase = GameContext.gameVariableRegistry.getVariable(calcVarName);
				int objectsCount = (specialCount > 0) ? specialCount : roleList.Count;
				ulong calcVarBaseListenerId = calcVarBase.addValueListener((calcVar, oldValue, newValue) =>
				{
					if (TypeConvert.asInt(newValue) >= objectsCount)
					{
						GameContext.gameplayJobManager.removeJob(soundJob);
					}
				});
				
				// The value listener is removed when the level is destroyed.
				addDestroyHandler(new HookHandler(() => { calcVarBase.removeValueListener(calcVarBaseListenerId); }));
			}
		}

		/// <summary>
		/// Groups below 1 or above BoostersCount are ignored; a name already in the group is not
		/// added twice.
		/// </summary>
		private void addBooster(Str name, long group)
		{
			if (group >= 1 && group <= GameConfig.BoostersCount)
			{
				if (myBoosterNamesByGroup[group] == null)
				{
					myBoosterNamesByGroup[group] = new List<Str>();
				}

				if (!myBoosterNamesByGroup[group].Contains(name))
				{
					myBoosterNamesByGroup[group].Add(name);
				}
			}
		}

		/// <summary>
		/// For each cost entry whose name matches a recipe product, records demand as the larger of
		/// the configured craft limit and the cost value, then schedules a recheck job.
		/// </summary>
		private void getCraftRequirementsFromFeature(FeatureBase featureBase, LookupTable<Str, CraftRecipe> recipesMap
			, EntityObject entity, EntityView mac) 
		{
			if (featureBase != null)
			{
				List<CalcVarBase> cost = featureBase.getCost();
				for (int j = 0; j < cost.Count; j++)
				{
					CalcVarBase costVar = cost[j];
					CraftRecipe recipe = recipesMap.get(costVar.getName());
					if (recipe != null)
					{
						addEntityRequiredCraft(recipe, entity, Math.Max(getRequiredCraftRecipesAmount(entity, recipe.getName()), TypeConvert.asInt(costVar.getValue())));
						JobHandle job = null;
						// Delay is 2500 ms plus Random.Range(250, 750), whose integer form
						// excludes 750, so 2750 to 3249 ms; once the entity loses its work queue,
						// the job removes its demand entry and its own job.
						job = GameContext.gameplayJobManager.addDelayed(2500 + UnityEngine.Random.Range(250, 750), () =>
						{
							if (getQueueForWorkFeature(entity) == null)
							{ 
								removeEntityRequiredCraft(recipe, entity); 
								GameContext.gameplayJobManager.removeJob(job); 
								return;
							}

							isTimeToUseCraftRecipe(recipe);
						}, "check craft access", true);

						// Destroying the entity's animator also removes the demand entry and
						// cancels the recheck job.
						mac.getAnimator().addDestroyHandler(new HookHandler(() => 
						{
							removeEntityRequiredCraft(recipe, entity);
							GameContext.gameplayJobManager.removeJob(job);
						}));
					}
				}
			}
		}

		/// <summary>
		/// Trader roles always need 3; otherwise the config conditions are split on ';' and each
		/// part on '_'. Example: "craftLimit_potion_2" gives 2 for recipe "potion". With no match,
		/// or no config component, the result is 0.
		/// </summary>
		private int getRequiredCraftRecipesAmount(EntityObject entity, Str recipeName) 
		{

			DescriptorComponent descriptor = entity.getComponent<DescriptorComponent>(DescriptorComponent.typeId);
			if (descriptor != null && descriptor.descriptor.getRole().String.StartsWith("trader"))
			{
				return 3;
			}

			ConfigComponent configComponent = entity.getComponent<ConfigComponent>(ConfigComponent.typeId);
			if (configComponent != null)
			{
				string[] parts = configComponent.conditions.Split(';');
				foreach (var part in parts)
				{
					var pcs = part.Split('_');
					int res = 0;
					if (pcs[0] == "craftLimit" && pcs[1] == recipeName.String && NIMathUtils.TryParse(pcs[2], out res))
					{
						return res;
					}
				}
			}

			return 0;
		}

		/// <summary>
		/// Drops the pause listener and the dialog job, lifts the tutorial fog, and shows the start
		/// text 250 ms later, but only if the dialog reports it has finished.
		/// </summary>
		private void onStartDialogCompleted()
		{
			if (myPauseWindowListener != null)
			{
				myPauseWindowListener.unlisten();
			}

			GameContext.jobManager.removeJob(myStartDialogJob);
			myStartDialogJob = null;

			TutorialManager.closeFogScreen();

			if (myStartDialog != null && myStartDialog.myIsFinished)
			{
				GameContext.jobManager.addDelayed(250, () =>
				{
					showStartLevelText();
				}, "createStartLevelText");
			}
		}

		/// <summary>
		/// The text and its tween are static and created only once, so later calls reuse them.
		/// </summary>
		private void showStartLevelText()
		{

			removeFog();
			if (myStartLevelText == null)
			{
				myStartLevelText = createObject<TextObjectTMP>(null, true);
				GameObject go = myStartLevelText.gameObject;
				go.name = "ClickToStartText";
				PositionHelper.setNormalizedSize(myStartLevelText.getRectTransform(), 1f);
				myStartLevelText.setAlignment("Center");
				myStartLevelText.setFontStyle(Str.create("BrushtypeSemiboldNormalWhite38_OutlineBlack"));

				myStartLevelText.setText("%click_to_continue%", "");

				GameContext.addObject(myStartLevelText);
				myStartLevelText.transform.localPosition = new Vector3(0, -3.14f, 310f);
				myStartLevelText.addDestroyHandler(new HookHandler(() => 
				{ if (myStartLevelTextTween != null) { myStartLevelTextTween.destroy(false); } }));
			}

			if (myStartLevelTextTween == null)
			{
				myStartLevelTextTween = TweenFactory.createSimpleScaleTween(myStartLevelText.transform, 
					false, 1.0f ,1.2f, 1.0f);
			}

			// When the level is waiting for the first click, the pulsing text is shown and
			// gameplay held back by clearing myStartGameplay.
			if (myWaitForFirstClick)
			{
				myStartLevelText.setActive(true);
				TweenManager.startTween(myStartLevelTextTween);
				myStartGameplay = false;
			}

			// The first GamePauseEvent that arrives with no window paused starts gameplay: it
			// hides the text, sets the flag, fires "gameplay:started" and unregisters itself.
			if (myGameplayPauseEventListenerHolder == null)
			{
				myGameplayPauseEventListenerHolder = GameContext.eventsManager.registerListener<GamePauseEvent>((evt) =>
				{
					if (!Clock.isAnyWindowPaused() && !myStartGameplay)
					{
						myStartLevelText.setActive(false);

						TweenManager.killTween(myStartLevelTextTween);
						myStartGameplay = true;

						GameContext.eventsManager.fireEvent(new ActionEvent("gameplay:started", null));

						myGameplayPauseEventListenerHolder.unlisten();
						myGameplayPauseEventListenerHolder = null;
					}				
				});
			}


		}

		/// <summary>
		/// Runs only when the hint checkbox is off; the script is retyped so that disabling
		/// tutorial-type scripts does not cover it, and it then jumps so the next command is the
		/// end-of-tutorial one, or ends if there is none ahead.
		/// </summary>
		private void afterTutorialCommandExecuteHandler(Manuscript manuscript,
			IManuscriptExpression manuscriptExpression)
		{
			if (!GameContext.userProfiles.getValue("CURRENT_HINT_CHECKBOX_STATE", true))
			{
				manuscript.setType(str_tutorial_);
				ManuscriptEngine.enableScriptsForType(SystemStrings.str_tutorial, false);

				int tutorialEndIndex = manuscript.getLibraryEndTutorialCommandFirstIndex();
				if (tutorialEndIndex >= 0 && manuscript.getCurrentCommand() < tutorialEndIndex)
				{
					manuscript.setCurrentCommand(tutorialEndIndex - 1);
				}
				else
				{
					manuscript.endOfScript();
				}

				// When the script completes, its tutorial type is restored and the tutorial-active
				// flag cleared.
				manuscript.addCompletedListener(() => {
					manuscript.setType(SystemStrings.str_tutorial);
					GameContext.gameVariableRegistry.getVariable(SystemStrings.str_IsTutorialActive).setValue(0);
					});
			}
		}

		/// <summary>
		/// Applies the booster's effect, then, for boosters in a group, replaces that group's
		/// pending end job with a new one lasting the booster's time.
		/// </summary>
		private void onStartBooster(Str boosterName)
		{
			switch (boosterName.String)
			{
				case "booster.wood.amulet":
				{
					for (int i = 0; i < str_boosterWoodAmuletVariables.Length; i++)
					{
						CalcVarBase var = GameContext.gameVariableRegistry.getVariable(str_boosterWoodAmuletVariables[i]);
						if (var != null)
						{
							var.inc(GameConfig.BoosterWoodAmuletIncValue);
						}
					}
				}
					break;
				case "booster.stone.amulet":
				{
					for (int i = 0; i < str_boosterStoneAmuletVariables.Length; i++)
					{
						CalcVarBase var = GameContext.gameVariableRegistry.getVariable(str_boosterStoneAmuletVariables[i]);
						if (var != null)
						{
							var.inc(GameConfig.BoosterStoneAmuletIncValue);
						}
					}
				}
					break;
				case "booster.runspeed.amulet":
				{
					myCharacterRunSpeedCoeff = GameConfig.BoosterRunspeedAmulet;
				}
					break;
				case "booster.jobspeed.amulet":
				{
					myCharacterJobSpeedCoeff = GameConfig.BoosterJobspeedAmulet;
				}
					break;
				case "booster.levelup.amulet":
				{
					levelUpBuildings();
				}
					break;
				case "booster.gather.amulet":
				{
					// A gather booster already listening is not set up again.
					if (myAddLabelActionEventListenerHolder != null)
					{
						break;
					}
					gatherItems();
					// While active, the gather booster also collects each newly labelled gather
					// item on a zero-delay job.
					myAddLabelActionEventListenerHolder = GameContext.eventsManager.registerListener<AddLabelActionEvent>(
						(evn) =>
						{
							if (evn.label == str_gatherItem)
							{
								GameContext.jobManager.addDelayed(0, () => { gatherItem(evn.entity); }, "GatherItemJob");
							}
						});
				}
					break;
				case "booster.produce.amulet":
				{
					itemProductionBuildings();
				}
					break;
				case "booster.productionspeed.amulet":
				{
					applyProductionSpeedBooster(GameConfig.BoosterProductionspeedAmulet, SystemStrings.str_itemProduction);
				}
					break;
				case "booster.worker.runspeed.amulet":
				{
					myWorkerRunSpeedCoeff = GameConfig.BoosterWorkerRunspeedAmulet;
				}
					break;
				case "booster.worker.jobspeed.amulet":
				{
					myWorkerJobSpeedCoeff =  GameConfig.BoosterWorkerJobspeedAmulet;
				}
					break;
				case "booster.worker.add.amulet":
				{
					// Adds extra workers to the queue and broadcasts the new at-base count;
					// onFinishBooster takes the same amount off again.
					UnitWorkQueue.registerWorkersAmount(SystemStrings.str_worker, GameConfig.BoosterWorkerAddAmulet);
					GameContext.eventsManager.fireEvent(
						new WorkersAmountAtBaseChangedEvent(SystemStrings.str_worker,
							UnitWorkQueue.getWorkersAtBaseCount(SystemStrings.str_worker)));
				}
					break;
			}

			int boosterGroup = getBoosterGroup(boosterName);
			if (boosterGroup >= 1)
			{
				if (myBoosterEndJobs[boosterGroup] != null)
				{
					GameContext.gameplayJobManager.removeJob(myBoosterEndJobs[boosterGroup]);
					myBoosterEndJobs[boosterGroup] = null;
				}

				// A time of 0, the default for unknown names, schedules no end job, so the group
				// never shows as in progress.
				int boosterTimer = getBoosterTimeInMilliseconds(boosterName);
				if (boosterTimer > 0)
				{
					// When the timer ends, the job clears its slot and fires a finish
					// BoosterEvent, which the onLoaded listener sends to onFinishBooster.
					myBoosterEndJobs[boosterGroup] = GameContext.gameplayJobManager.addDelayed(boosterTimer, () =>
					{
						if (myBoosterEndJobs[boosterGroup] != null)
						{
							GameContext.gameplayJobManager.removeJob(myBoosterEndJobs[boosterGroup]);
							myBoosterEndJobs[boosterGroup] = null;
						}

						GameContext.eventsManager.fireEvent(new BoosterEvent(boosterName, false, true));
					}, "WaitForBoosterEndJob");
				}
			}
		}

		/// <summary>
		/// Undoes the effect of each timed booster; levelup and produce have no case here because
		/// their effect happens once at start.
		/// </summary>
		private void onFinishBooster(Str boosterName)
		{
			switch (boosterName.String)
			{
				case "booster.wood.amulet":
				{
					for (int i = 0; i < str_boosterWoodAmuletVariables.Length; i++)
					{
						CalcVarBase var = GameContext.gameVariableRegistry.getVariable(str_boosterWoodAmuletVariables[i]);
						if (var != null)
						{
							var.setDefaultValue();
						}
					}
				}
					break;
				case "booster.stone.amulet":
				{
					for (int i = 0; i < str_boosterStoneAmuletVariables.Length; i++)
					{
						CalcVarBase var = GameContext.gameVariableRegistry.getVariable(str_boosterStoneAmuletVariables[i]);
						if (var != null)
						{
							var.setDefaultValue();
						}
					}
				}
					break;
				case "booster.runspeed.amulet":
				{
					myCharacterRunSpeedCoeff = 1;
				}
					break;
				case "booster.jobspeed.amulet":
				{
					myCharacterJobSpeedCoeff = 1;
				}
					break;
				case "booster.gather.amulet":
				{
					if (myAddLabelActionEventListenerHolder != null)
					{
						myAddLabelActionEventListenerHolder.unlisten();
						myAddLabelActionEventListenerHolder = null;
					}
				}
					break;
				case "booster.productionspeed.amulet":
				{
					applyProductionSpeedBooster(1.0f, SystemStrings.str_itemProduction);
				}
					break;
				case "booster.worker.runspeed.amulet":
				{
					myWorkerRunSpeedCoeff = 1;
				}
					break;
				case "booster.worker.jobspeed.amulet":
				{
					myWorkerJobSpeedCoeff = 1;
				}
					break;
				case "booster.worker.add.amulet":
				{
					UnitWorkQueue.unRegisterWorkersAmount(SystemStrings.str_worker, GameConfig.BoosterWorkerAddAmulet);
					GameContext.eventsManager.fireEvent(
						new WorkersAmountAtBaseChangedEvent(SystemStrings.str_worker,
							UnitWorkQueue.getWorkersAtBaseCount(SystemStrings.str_worker)));
				}
					break;
			}
		}

		/// <summary>
		/// For every levelUpBoost entity with an actor-work feature that has a work-completed
		/// feature, queued work is cancelled and the completion actions run at once.
		/// </summary>
		private void levelUpBuildings()
		{
			var res = EntityQuery.getEntitiesWithRole(Str.create("levelUpBoost"));
			for (var i = res.Count - 1; i >= 0; i--)
			{
				var entity = res[i];
				var descriptor = entity.getComponent<DescriptorComponent>(DescriptorComponent.typeId);
				if (descriptor != null && descriptor.descriptor.getFeature(SystemStrings.str_actorWork) is ActorWorkFeature feature)
				{
					FeatureBase workCompletedFeature = feature.getWorkCompletedFeature();
					if (workCompletedFeature != null)
					{
						UnitWorkQueue.tryCancelWorkOnItem(entity);
						workCompletedFeature.doActions(entity, null);
					}
				}
			}
		}
		/// <summary>
		/// Production buildings with a running production timer have it stopped and produce
		/// immediately; those without a timer tween are skipped.
		/// </summary>
		private void itemProductionBuildings()
		{
			List<Entity> res = EntityQuery.getEntitiesWithRole(SystemStrings.str_itemProduction);
			for (int i = res.Count - 1; i >= 0; i--)
			{
				Entity entity = res[i];
				BlackboardComponent blackboardComponent = entity.getComponent<BlackboardComponent>(BlackboardComponent.typeId);
				DescriptorComponent descriptor = entity.getComponent<DescriptorComponent>(DescriptorComponent.typeId);
				if (descriptor != null && descriptor.descriptor.getFeature(SystemStrings.str_propductionFeature) is ProductionFeature productionFeature)
				{
					TimerTween tween = FeatureBase.getTimerTweenForFeature(blackboardComponent, productionFeature.myItemProductionId);
					if (tween!= null)
					{
						tween.stop();
						productionFeature.produceResource(entity);
					}
				}
			}
		}
		
		/// <summary>
		/// Collects every entity currently holding the gather role.
		/// </summary>
		private void gatherItems()
		{
			List<Entity> res = EntityQuery.getEntitiesWithRole(str_gatherItem);
			for (int i = res.Count - 1; i >= 0; i--)
			{
				gatherItem(res[i]);
			}
		}

		/// <summary>
		/// An entity is a target only when it is bound to its descriptor's role and its blackboard
		/// shows no under-construction marker.
		/// </summary>
		private bool checkTarget(Entity entity)
		{
			DescriptorComponent descriptor = entity.getComponent<DescriptorComponent>(DescriptorComponent.typeId);
			if (descriptor != null && descriptor.descriptor != null && GameContext.objectsManager.isEntityBindedToRole(descriptor.descriptor.getRole(), entity))
			{
				BlackboardComponent blackboardComponent = entity.getComponent<BlackboardComponent>(BlackboardComponent.typeId);
				if (blackboardComponent != null && blackboardComponent.blackboard.getParameter(SystemStrings.str_EntityUnderConstruction) == null)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Runs the target's actor-work, work-completed and returned-to-base actions in that order,
		/// as if a worker had fetched it and come back.
		/// </summary>
		private void gatherItem(Entity entity)
		{
			if (checkTarget(entity))
			{
				DescriptorComponent descriptor = entity.getComponent<DescriptorComponent>(DescriptorComponent.typeId);
				if (descriptor != null)
				{
					FeatureBase feature = descriptor.descriptor.getFeature(SystemStrings.str_actorWork);
					if (feature != null)
					{
						UnitWorkQueue.tryCancelWorkOnItem(entity);
						((ActorWorkFeature)feature).doActionsBeforeWorkTarget(entity, null);
					}
					
					feature = descriptor.descriptor.getFeature(SystemStrings.str_workCompleted);
					if (feature != null)
					{
						feature.doActions(entity, null);
					}
					
					feature = descriptor.descriptor.getFeature(SystemStrings.str_returnedToBase);
					if (feature != null)
					{
						feature.doActions(entity, null);
						// When returning to base changes variables, ResourcesAddedEvent is fired
						// at the position of the first worker base, and only if a base exists.
						ActionBase action =
							feature.getActionByType(SystemStrings.str_changeVariables);
						if (action != null)
						{
							ChangeVariablesAction changeVariablesAction = (ChangeVariablesAction)action;
							List<CalcVarBase> vars = changeVariablesAction.myVariables;
							if (vars.Count > 0)
							{
								List<WorkerBaseFeature> bases =
									UnitWorkQueue.getWorkerBases(SystemStrings.str_worker);
								if (bases != null && bases.Count > 0)
								{
									Vector3 pos =
										bases[0].myWorkerBaseEntity.getComponent<BaseObjectComponent>(BaseObjectComponent.typeId).getBaseObject().transform
											.position;
									GameContext.eventsManager.fireEvent(new ResourcesAddedEvent(vars, pos));
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Index is a group number; true while that group's end job is pending.
		/// </summary>
		public bool isBoosterInProgress(int index)
		{
			return myBoosterEndJobs[index] != null;
		}

		/// <summary>
		/// Returns null for a group that has never received a booster.
		/// </summary>
		public List<Str> getBoosterNamesByGroup(int groupIndex)
		{
			return myBoosterNamesByGroup[groupIndex];
		}

		public int getBoostersAmountInGroup(int groupIndex)
		{
			List<Str> boosterNames = getBoosterNamesByGroup(groupIndex);
			if (boosterNames != null)
			{
				return boosterNames.Count;
			}

			return 0;
		}

		/// <summary>
		/// Removes the name from the first group that contains it and leaves any later groups
		/// unchanged.
		/// </summary>
		public void removeBooster(Str boosterName)
		{
			for (int i = 1; i <= GameConfig.BoostersCount; i++)
			{
				if (myBoosterNamesByGroup[i] != null && myBoosterNamesByGroup[i].Contains(boosterName))
				{
					myBoosterNamesByGroup[i].Remove(boosterName);
					break;
				}
			}
		}

		/// <summary>
		/// Returns the lowest group number that holds the name, or 0 when none does.
		/// </summary>
		public int getBoosterGroup(Str boosterName)
		{
			for (int i = 1; i <= GameConfig.BoostersCount; i++)
			{
				if (myBoosterNamesByGroup[i] != null && myBoosterNamesByGroup[i].Contains(boosterName))
				{
					return i;
				}
			}

			return 0;
		}

		/// <summary>
		/// Booster duration in milliseconds by name; unknown names give 0.
		/// </summary>
		public int getBoosterTimeInMilliseconds(Str boosterName)
		{
			switch (boosterName.String)
			{
				case "booster.wood.amulet":
				{
					return GameConfig.BoosterWoodAmuletTime;
				}
				case "booster.stone.amulet":
				{
					return GameConfig.BoosterStoneAmuletTime;
				}
				case "booster.runspeed.amulet":
				{
					return GameConfig.BoosterRunspeedAmuletTime;
				}
				case "booster.jobspeed.amulet":
				{
					return GameConfig.BoosterJobspeedAmuletTime;
				}
				case "booster.worker.runspeed.amulet":
				{
					return GameConfig.BoosterWorkerRunspeedAmuletTime;
				}
				case "booster.worker.jobspeed.amulet":
				{
					return GameConfig.BoosterWorkerJobspeedAmuletTime;
				}
				case "booster.worker.add.amulet":
				{
					return GameConfig.BoosterWorkerAddAmuletTime;
				}
				case "booster.levelup.amulet":
				{
					return GameConfig.BoosterLevelupAmuletTime;
				}
				case "booster.gather.amulet":
				{
					return GameConfig.BoosterGatherAmuletTime;
				}
				case "booster.produce.amulet":
				{
					return GameConfig.BoosterProduceAmuletTime;
				}
				case "booster.productionspeed.amulet":
				{
					return GameConfig.BoosterProductionspeedAmuletTime;
				}
				default:
				{
					return 0;
				}
			}
		}
	}
}
