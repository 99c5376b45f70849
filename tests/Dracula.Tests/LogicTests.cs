/*
 * Exercises features and actions the way level data uses them. Each is built from JSON by its
 * fabric, bound to entities created from registered roles, and driven by firing events or stepping
 * the player loop. Results are read back from game variables, blackboards, animators and
 * positions. The static helpers here build that JSON and reach entity components, and
 * DraculaLogicHelperTests imports them too.
 */
using System;
using System.Collections.Generic;
using dracula.logic.actions;
using dracula.logic.features;
using Gameplay;
using ni.ai;
using ni.animation.mesh;
using ni.entities;
using ni.game.based;
using ni.game.gameresources.events;
using ni.game.logic;
using ni.game.logic.actions;
using ni.game.logic.features;
using ni.game.logic.workqueue;
using ni.game.units;
using ni.serialization;
using ni.utils.str;
using UnityEngine;
using Xunit;

namespace Dracula.Tests
{
	/// <summary>Features and actions loaded from level JSON, bound to entities, run by events and frames.</summary>
	public class LogicTests
	{
		/// <summary>
		/// A static constructor runs before any static member of the class is first used, so these
		/// registrations are in place even when another test class calls the helpers first. The
		/// fabric is used through static calls, so all tests share them.
		/// </summary>
		static LogicTests()
		{
			// as DraculaBootManager.onStartBeginProcess registers them
			ActionFabric.registerAction(Str.create("createBaseOfWorker"), new CreateBaseOfWorker());
			ActionFabric.registerAction(Str.create("insertBrain"), new InsertBrain());
			ActionFabric.registerAction(Str.create("repeater"), new RepeaterAction());
			ActionFabric.registerAction(Str.create("addActorToBase"), new AddActorToBase());
			ActionFabric.registerAction(Str.create("processActionsForObject"), new ProcessActionsForObjectAction());
			ActionFabric.registerAction(Str.create("saveDotPositions"), new SaveDotPositionsToBlackBoardAction());
			ActionFabric.registerAction(Str.create("changePart"), new ChangePartAction());
			ActionFabric.registerAction(Str.create("sendWorker"), new SendWorkerAction());
			ActionFabric.registerAction(Str.create("throwObject"), new ThrowObject());
			ActionFabric.registerAction(Str.create("waitEvent"), new WaitEventAction());
			ActionFabric.registerAction(Str.create("delayProgressbar"), new DelayProgressbarAction(0));
		}

		internal static Str S(string text) => Str.create(text);

		internal static FeatureBase feature(string json) => FeatureFabric.loadFromJson(JsonSerializer.parse(json));

		internal static ActionBase action(string json) => ActionFabric.loadFromJson(JsonSerializer.parse(json));

		/// <summary>
		/// Counters that no action has touched are expected to read 0.
		/// </summary>
		internal static int value(string variable) => GameContext.gameVariableRegistry.getVariableValueAsInt(S(variable));

		/// <summary>A changeVariables action adding amount to the variable, as JSON.</summary>
		internal static string add(string variable, int amount = 1) => "{\"type\":\"changeVariables\",\"variables\":[{\"name\":\"" + variable + "\",\"value\":" + amount + "}]}";

		/// <summary>A role's descriptor from JSON, then an entity of the role created and bound by the registry.</summary>
		internal static Entity entity(string role, string descriptorJson = null)
		{
			// Without JSON no descriptor is registered for the role, yet the tests with bare role
			// names still expect an entity to be created.
			if (descriptorJson != null)
			{
				var descriptor = new GameObjectDescriptor();
				descriptor.loadFromJson(JsonSerializer.parse(descriptorJson));
				GameContext.objectsManager.registerDescriptor(descriptor);
			}
			return GameContext.objectsManager.createAndBindEntity(S(role));
		}

		internal static MeshAnimator art(Entity entity) => entity.getComponent<EntityView>(EntityView.typeId).getAnimator();

		internal static Blackboard blackboard(Entity entity) => entity.getComponent<BlackboardComponent>(BlackboardComponent.typeId).blackboard;

		internal static BaseObjectComponent place(Entity entity) => entity.getComponent<BaseObjectComponent>(BaseObjectComponent.typeId);

		/// <summary>
		/// Gives null when the blackboard has no brain task, otherwise the task's name.
		/// </summary>
		internal static string brain(Entity entity) => ((BrainTask)blackboard(entity).getParameter(UnitsManager.str_brainTask))?.name.String;

		internal static void frames(int count, Func<bool> until = null)
		{
			// until is checked before each step, so at most count frames run, and none run if it
			// already holds.
			for (int i = 0; i < count && (until == null || !until()); i++)
			{
				PlayerLoop.step();
			}
		}

		internal static LevelObject level(string json)
		{
			// The level is only deserialized; unlike CraftTests, no LevelLoadedEvent is fired.
			var level = BaseObject.createObject<LevelObject>();
			level.unSerialize(JsonSerializer.parse(json));
			return level;
		}

		[Fact]
		public void FeatureFabricBuildsTheClassOfEachRegisteredName()
		{
			// Each registered name must build its own class and keep the name. An unknown name
			// falls back to FeatureBase, and a name registered later with its factory is built
			// from then on.
			var expected = new Dictionary<string, Type>
			{
				["actorWork"] = typeof(ActorWorkFeature), ["buyObject"] = typeof(BuyObjectFeature),
				["productionFeature"] = typeof(ProductionFeature), ["workerBase"] = typeof(WorkerBaseFeature),
				["idleAnimation"] = typeof(IdleAnimationFeature), ["idleAnimationNew"] = typeof(IdleAnimationFeatureNew),
				["autoCheckCost"] = typeof(AutoCheckCostFeature), ["onTriggerEvent"] = typeof(OnTriggerEventFeature),
				["checkDistance"] = typeof(CheckDistanceFeature), ["patrol"] = typeof(PatrolFeature),
				["featuresMenu"] = typeof(FeaturesMenuFeature), ["returnedToBase"] = typeof(ReturnToBaseFeature),
				["someOtherFeature"] = typeof(FeatureBase)
			};
			foreach (var pair in expected)
			{
				var built = feature("{\"name\":\"" + pair.Key + "\"}");
				Assert.Equal(pair.Value, built.GetType());
				Assert.Equal(pair.Key, built.getName().String);
			}
			FeatureFabric.registerFeatureFabric(S("later"), () => new PatrolFeature());
			Assert.IsType<PatrolFeature>(feature("{\"name\":\"later\"}"));
		}

		[Fact]
		public void OnTriggerEventRunsItsActionsOnItsTriggerAndUnlistensWhenAsked()
		{
			// The first feature stops listening after its first trigger, which is the default. The
			// second sets unlistenAfterTrigger to false and runs every time.
			var once = feature("{\"name\":\"onTriggerEvent\",\"event\":\"gate.open\",\"actions\":[" + add("trigOnce") + "]}");
			var always = feature("{\"name\":\"onTriggerEvent\",\"event\":\"gate.open\",\"unlistenAfterTrigger\":false,\"actions\":[" + add("trigAlways") + "]}");
			var hut = entity("trigHut");
			var tower = entity("trigTower");
			once.bind(hut);
			always.bind(tower);

			// gate.close matches neither feature, so nothing changes. The two gate.open events
			// give 1 and 2.
			GameContext.eventsManager.fireEvent(new TriggerCompletedEvent("gate.close"));
			Assert.Equal(0, value("trigOnce") + value("trigAlways"));
			GameContext.eventsManager.fireEvent(new TriggerCompletedEvent("gate.open"));
			GameContext.eventsManager.fireEvent(new TriggerCompletedEvent("gate.open"));
			Assert.Equal(1, value("trigOnce"));
			Assert.Equal(2, value("trigAlways"));

			// After unbind the second feature no longer listens, so its count stays 2.
			always.unbind(tower);
			GameContext.eventsManager.fireEvent(new TriggerCompletedEvent("gate.open"));
			Assert.Equal(2, value("trigAlways"));
		}

		[Fact]
		public void FeaturesMenuKeepsValidFeaturesAndOpensUnlessBusyOrDisabled()
		{
			level("{\"levelNum\":3}");
			// Level 3 is current for the minLevel checks: repair (2) is valid, upgrade (4) is not,
			// and hire is valid only once menuHireOn is nonzero.
			var menu = (FeaturesMenuFeature)feature("{\"name\":\"featuresMenu\",\"featuresInMenu\":[" +
				"{\"name\":\"repair\",\"minLevel\":2,\"actions\":[" + add("menuRepair") + "]}," +
				"{\"name\":\"upgrade\",\"minLevel\":4,\"actions\":[" + add("menuUpgrade") + "]}," +
				"{\"name\":\"hire\",\"switchVar\":\"menuHireOn\",\"actions\":[" + add("menuHire") + "]}]}");
			var names = new Func<List<string>>(() => menu.getValidFeatures().ConvertAll(f => f.getName().String));
			Assert.Equal(new[] { "repair" }, names());
			GameContext.gameVariableRegistry.getVariable(S("menuHireOn")).setValue(1);
			Assert.Equal(new[] { "repair", "hire" }, names());
			// The count includes the invalid upgrade entry, so all three changeVariables actions
			// are counted.
			Assert.Equal(3, menu.getActionsByType(SystemStrings.str_changeVariables).Count);

			var mill = entity("menuMill");
			menu.bind(mill);
			var shown = new List<FeaturesMenuEvent>();
			var holder = GameContext.eventsManager.registerListener<FeaturesMenuEvent>(evt => shown.Add(evt));
			// An idle entity gets exactly one menu event to show. One accepted for work, or with
			// click actions disabled, gets none.
			menu.doActions(mill);
			Assert.Single(shown);
			Assert.Same(menu, shown[0].myFeaturesMenuFeature);
			Assert.Same(mill, shown[0].myEntity);
			Assert.True(shown[0].myIsShow);

			blackboard(mill).setParameter(SystemStrings.str_acceptedForWork, true);
			menu.doActions(mill);
			blackboard(mill).deleteParameter(SystemStrings.str_acceptedForWork);
			blackboard(mill).setParameter(SystemStrings.str_clickActionsDisabled, true);
			menu.doActions(mill);
			holder.unlisten();
			Assert.Single(shown);
		}

		[Fact]
		public void FeaturesMenuUpgradeIndicatorShowsWhetherTheUpgradeCanBePaid()
		{
			level("{\"levelNum\":1}");
			// The upgrade costs indGold, with the amount taken from indPrice, set to 50 below;
			// binding adds the indicator part.
			var menu = feature("{\"name\":\"featuresMenu\",\"upgradeIndicator\":\"arrow\",\"featuresInMenu\":[" +
				"{\"name\":\"upgrade\",\"presentationName\":\"%action_upgrade%\",\"cost\":[{\"name\":\"indGold\",\"value\":1,\"var\":\"indPrice\"}]}]}");
			GameContext.gameVariableRegistry.getVariable(S("indPrice")).setValue(50);
			var house = entity("indHouse");
			menu.bind(house);
			var indicator = (MeshAnimator)art(house).getParts().Find(p => p.mySequenceName == SystemStrings.str_indicator).mySequencePart;
			Assert.Equal("arrow", indicator.getName().String);

			GameContext.gameVariableRegistry.getVariable(S("indGold")).setValue(49);
			// 12 frames are allowed before each check. With 49 gold the indicator plays idle0, and
			// with 50 it plays idle1.
			frames(12);
			Assert.Equal(SystemStrings.str_idle0, indicator.getCurrentSequenceName());
			GameContext.gameVariableRegistry.getVariable(S("indGold")).setValue(50);
			frames(12);
			Assert.Equal(SystemStrings.str_idle1, indicator.getCurrentSequenceName());

			// Unbind must remove the part and end the indicator within two frames.
			menu.unbind(house);
			frames(2);
			Assert.Empty(art(house).getParts());
			Assert.False(indicator.isAlive());
		}

		private static void idleUntil(MeshAnimator animator, string sequence, int maxFrames = 200)
		{
			// Runs frames until the sequence is playing, up to maxFrames, then asserts that it is.
			frames(maxFrames, () => animator.getCurrentSequenceName() == S(sequence));
			Assert.Equal(sequence, animator.getCurrentSequenceName().String);
		}

		[Theory]
		[InlineData("idleAnimation", 1)]
		[InlineData("idleAnimationNew", 2)]
		public void IdleAnimationPlaysItsAnimationsFromTheBaseAndClearsItsJobsOnUnbind(string name, int loops)
		{
			var bat = entity("idle" + name);
			var animator = art(bat);
			animator.setSequence(S("hang"));
			// randMin and randMax of 100 fix the pause between flaps, and idleCount sets how many
			// times the flap plays before hang returns.
			var idle = feature("{\"name\":\"" + name + "\",\"base\":\"hang\",\"animations\":[{\"name\":\"flap\",\"randMin\":100,\"randMax\":100,\"idleCount\":" + loops + "}]}");
			idle.bind(bat);
			// Binding marks the entity as parked on its blackboard.
			Assert.Equal(true, blackboard(bat).getParameter(SystemStrings.str_worker_parked));

			idleUntil(animator, "flap");
			int start = PlayerLoop.frameCount;
			idleUntil(animator, "hang");
			// One loop is SEQUENCE_FRAMES played at 10 per second, counted in player-loop frames.
			// The flap must last that many loops, within one frame.
			int framesPerLoop = (int)Math.Round(MeshAnimator.SEQUENCE_FRAMES / 10f / PlayerLoop.FRAME_TIME);
			Assert.InRange(PlayerLoop.frameCount - start, loops * framesPerLoop - 1, loops * framesPerLoop + 1);
			idleUntil(animator, "flap");

			idleUntil(animator, "hang");
			idle.unbind(bat);
			// Unbind clears the feature's blackboard entry and stops further flaps, so hang holds
			// for 120 frames.
			Assert.False(blackboard(bat).containsKey(S("idleAnim.0")));
			frames(120);
			Assert.Equal("hang", animator.getCurrentSequenceName().String);
		}

		[Fact]
		public void InsertBrainGivesTheEntityItsStartTask()
		{
			var imp = entity("brainImp");
			int completed = 0;
			// insertBrain sets the start task and calls completion exactly once before returning.
			action("{\"type\":\"insertBrain\",\"startBrainTask\":\"dig\"}").process(null, imp, () => completed++);
			Assert.Equal("dig", brain(imp));
			Assert.Equal(1, completed);
		}

		[Fact]
		public void SaveDotPositionsWritesEachDotsWorldPositionToTheBlackboard()
		{
			var well = entity("dotWell", "{\"role\":\"dotWell\",\"dots\":[{\"name\":\"door\",\"x\":1,\"y\":-1},{\"name\":\"roof\",\"x\":0,\"y\":2}]}");
			place(well).setPosition(new Vector3(2, 3, 0));
			action("{\"type\":\"saveDotPositions\"}").process(null, well, () => { });
			// Dot offsets are added to the entity's position: (2,3)+(1,-1)=(3,2) for door and
			// (2,3)+(0,2)=(2,5) for roof. Each result is stored under the dot name plus
			// str_position.
			Assert.Equal(new Vector3(3, 2, 0), blackboard(well).getParameter(S("door" + SystemStrings.str_position)));
			Assert.Equal(new Vector3(2, 5, 0), blackboard(well).getParameter(S("roof" + SystemStrings.str_position)));
		}

		[Fact]
		public void DelayProgressbarWaitsItsDelayShortenedByTheCharactersJobSpeed()
		{
			var anvil = entity("dpAnvil");
			var smith = entity("dpSmith");
			// A job speed of 2 is given to the smith only, so its 1000 delay is halved.
			smith.addFeature(new CharacterMoveFeature { jobSpeedProvider = () => 2f });
			var work = action("{\"type\":\"delayProgressbar\",\"delay\":1000}");
			int slow = 0, fast = 0;
			work.process(null, anvil, () => slow++);
			work.process(null, smith, () => fast++);
			// 17 frames must finish the halved delay but not the full one, with the anvil's
			// progress still 0. 15 more frames must finish it with progress 1.
			frames(17);
			Assert.Equal(new[] { 0, 1 }, new[] { slow, fast });
			Assert.Equal(0f, blackboard(anvil).getParameter(S("progress")));
			frames(15);
			Assert.Equal(1, slow);
			Assert.Equal(1f, blackboard(anvil).getParameter(S("progress")));
		}

		[Fact]
		public void WaitEventCompletesOnItsTriggerOnly()
		{
			var crypt = entity("waitCrypt");
			int completed = 0;
			// Other triggers are ignored, and the action completes only once even when its trigger
			// fires twice.
			action("{\"type\":\"waitEvent\",\"event\":\"bell\"}").process(null, crypt, () => completed++);
			GameContext.eventsManager.fireEvent(new TriggerCompletedEvent("gong"));
			Assert.Equal(0, completed);
			GameContext.eventsManager.fireEvent(new TriggerCompletedEvent("bell"));
			GameContext.eventsManager.fireEvent(new TriggerCompletedEvent("bell"));
			Assert.Equal(1, completed);
		}

		[Fact]
		public void RepeaterRunsItsActionsAsOftenAsTheLevelStringSaysForItsVariable()
		{
			// The level string lists role+count pairs; for var bat it gives 3 runs, spaced by
			// delayBetween.
			level("{\"levelNum\":5,\"levelStrings\":{\"waves\":\"imp+2;bat+3\"}}");
			var repeater = action("{\"type\":\"repeater\",\"levelString\":\"waves\",\"var\":\"bat\",\"delayBetween\":300,\"actions\":[" + add("repBats") + "]}");
			repeater.process(null, entity("repCastle"), () => { });
			// No run happens at once: there is 1 within 10 frames and 3 after 60 more.
			Assert.Equal(0, value("repBats"));
			frames(10);
			Assert.Equal(1, value("repBats"));
			frames(60);
			Assert.Equal(3, value("repBats"));
		}

		[Fact]
		public void CreateBaseOfWorkerRegistersWorkersAndTheirFabric()
		{
			var events = new List<string>();
			var holder = GameContext.eventsManager.registerListener<ActionEvent>(evt => events.Add(evt.ACTION));
			// With actorCount the base gets 4 workers. Without it the count comes from the
			// variable named after the role, here 7. Each call fires one registerWorkerRole event.
			action("{\"type\":\"createBaseOfWorker\",\"actorRole\":\"cbwGhoul\",\"actorCount\":4}").process(null, entity("cbwBase"), () => { });
			GameContext.gameVariableRegistry.getVariable(S("cbwBat")).setValue(7);
			action("{\"type\":\"createBaseOfWorker\",\"actorRole\":\"cbwBat\"}").process(null, entity("cbwBase"), () => { });
			holder.unlisten();

			Assert.Equal(4, UnitWorkQueue.getWorkersAtBaseCount(S("cbwGhoul")));
			Assert.Equal(7, UnitWorkQueue.getTotalWorkersCount(S("cbwBat")));
			Assert.Equal(new[] { "registerWorkerRole", "registerWorkerRole" }, events);
			// An entity of a registered worker role starts in run0 with the runToWork brain task.
			var ghoul = GameContext.objectsManager.createAndBindEntity(S("cbwGhoul"));
			Assert.Equal(SystemStrings.str_run0, art(ghoul).getCurrentSequenceName());
			Assert.Equal(SystemStrings.str_runToWork.String, brain(ghoul));
		}

		[Fact]
		public void AddActorToBaseCountsTheFirstSpawnThenAddsWorkers()
		{
			var adder = action("{\"type\":\"addActorToBase\",\"actorRole\":\"aabBat\",\"firstSpawnVar\":\"aabFirst\"}");
			var changes = new List<int>();
			var holder = GameContext.eventsManager.registerListener<WorkersAmountAtBaseChangedEvent>(evt => changes.Add(evt.myAmount));
			// The first call only counts the first spawn in aabFirst and adds no worker.
			adder.process(null, entity("aabCave"), () => { });
			Assert.Equal(1, value("aabFirst"));
			Assert.Equal(0, UnitWorkQueue.getTotalWorkersCount(S("aabBat")));

			// Once workers exist, a later call adds BoosterWorkerAdd to the 2, leaves aabFirst at
			// 1, and reports the new total once.
			UnitWorkQueue.registerWorkersAmount(S("aabBat"), 2);
			adder.process(null, entity("aabCave"), () => { });
			holder.unlisten();
			Assert.Equal(1, value("aabFirst"));
			Assert.Equal(2 + GameConfig.BoosterWorkerAdd, UnitWorkQueue.getWorkersAtBaseCount(S("aabBat")));
			Assert.Equal(new[] { 2 + GameConfig.BoosterWorkerAdd }, changes);
		}

		[Fact]
		public void ProcessActionsForObjectRunsItsActionsOnEveryEntityOfTheRole()
		{
			var huts = new[] { entity("pafHut"), entity("pafHut") };
			int completed = 0;
			// The inner actions run on each pafHut entity, and completion is counted 2 for the two
			// huts.
			action("{\"type\":\"processActionsForObject\",\"role\":\"pafHut\",\"actions\":[{\"type\":\"insertBrain\",\"startBrainTask\":\"sleep\"}]}")
				.process(null, entity("pafMayor"), () => completed++);
			Assert.All(huts, hut => Assert.Equal("sleep", brain(hut)));
			Assert.Equal(2, completed);

			// A role with no entities and a failed condition (pafAllowed is 0) run no inner
			// actions. The two calls still complete, adding 2 for a total of 4.
			action("{\"type\":\"processActionsForObject\",\"role\":\"pafNobody\",\"actions\":[" + add("pafNone") + "]}").process(null, huts[0], () => completed++);
			action("{\"type\":\"processActionsForObject\",\"role\":\"pafHut\",\"conditions\":[{\"var\":\"pafAllowed\",\"op\":\">\",\"value\":0}],\"actions\":[" + add("pafNone") + "]}")
				.process(null, huts[0], () => completed++);
			Assert.Equal(4, completed);
			Assert.Equal(0, value("pafNone"));
		}

		[Fact]
		public void ChangePartChangesThePartsByFullOrPartialName()
		{
			var mill = entity("cpMill");
			var parts = new Dictionary<string, MeshAnimator>();
			foreach (var name in new[] { "flag_left", "flag_right", "smoke" })
			{
				parts[name] = BaseObject.createObject<MeshAnimator>();
				art(mill).addPart(S(name), parts[name], Vector3.zero, PartTypeEnum.indicator, true);
			}
			// A full name changes only the part with exactly that name.
			action("{\"type\":\"changePart\",\"partName\":\"flag_left\",\"sequence\":\"wave\"}").process(null, mill, () => { });
			Assert.Equal("wave", parts["flag_left"].getCurrentSequenceName().String);
			Assert.NotEqual("wave", parts["flag_right"].getCurrentSequenceName().String);

			// With searchFoolName false, flag matches both flag parts by partial name. Each gets
			// droop at a random fps from 10 to 20 and is hidden, while smoke is untouched.
			action("{\"type\":\"changePart\",\"partName\":\"flag\",\"searchFoolName\":false,\"sequence\":\"droop\",\"randomFPS\":true,\"show\":false}").process(null, mill, () => { });
			foreach (var flag in new[] { parts["flag_left"], parts["flag_right"] })
			{
				Assert.Equal("droop", flag.getCurrentSequenceName().String);
				Assert.InRange(flag.getCurrentSequence().fps, 10, 20);
				Assert.False(flag.isActive());
			}
			Assert.True(parts["smoke"].isActive());
			Assert.NotEqual("droop", parts["smoke"].getCurrentSequenceName().String);
		}

		private static Entity queuedAt(Entity workCenter, Entity entity)
		{
			// Queues the entity at the work center by event; the tests expect sendWorker and
			// throwObject to use it as their target.
			GameContext.eventsManager.fireEvent(new AddEntityToQueueEvent(workCenter, entity));
			return entity;
		}

		[Fact]
		public void SendWorkerWalksToTheTargetsDotThenRunsItsActions()
		{
			var igor = entity("swIgor");
			// The grave is at x 2 and its head dot at -0.5, so Igor must stop at 1.5.
			var grave = queuedAt(igor, entity("swGrave", "{\"role\":\"swGrave\",\"dots\":[{\"name\":\"head\",\"x\":-0.5,\"y\":0}]}"));
			place(grave).setPosition(new Vector3(2, 0, 0));
			var send = action("{\"type\":\"sendWorker\",\"dot\":\"head\",\"sequence\":\"walk\",\"actionsAtPlace\":[" + add("swArrived") + "]," +
				"\"actionsAtPlaceOnTarget\":[{\"type\":\"insertBrain\",\"startBrainTask\":\"rest\"}]}");
			int completed = 0;
			send.process(null, igor, () => completed++);
			Assert.Equal("walk", art(igor).getCurrentSequenceName().String);
			// Walking takes time: 5 frames do not complete it, but at most 100 must.
			frames(5);
			Assert.Equal(0, completed);
			frames(100, () => completed > 0);
			Assert.Equal(new Vector3(1.5f, 0, 0), place(igor).getPosition());
			// On arrival, actionsAtPlace change swArrived and actionsAtPlaceOnTarget give the
			// grave its rest task.
			Assert.Equal(1, value("swArrived"));
			Assert.Equal("rest", brain(grave));

			var coffin = entity("swCoffin", "{\"role\":\"swCoffin\",\"dots\":[{\"name\":\"head\",\"x\":0.5,\"y\":0}]}");
			place(coffin).setPosition(new Vector3(-1, 0, 0));
			blackboard(igor).setParameter(S("swVictim"), coffin);
			// Here the target comes from the blackboard entry swVictim. The coffin at -1 with its
			// dot at 0.5 puts Igor at -0.5. The default sequence is run0, scaleX is negative as he
			// moves left, and the entry is removed.
			action("{\"type\":\"sendWorker\",\"dot\":\"head\",\"blackboardEntity\":\"swVictim\"}").process(null, igor, () => completed++);
			Assert.Equal(SystemStrings.str_run0, art(igor).getCurrentSequenceName());
			frames(100, () => completed > 1);
			Assert.Equal(new Vector3(-0.5f, 0, 0), place(igor).getPosition());
			Assert.True(place(igor).getScaleX() < 0);
			Assert.False(blackboard(igor).containsKey(S("swVictim")));

			// a work center with no queued request: the action completes at once
			action("{\"type\":\"sendWorker\"}").process(null, entity("swIdle"), () => completed++);
			Assert.Equal(3, completed);
		}

		[Fact]
		public void ThrowObjectFliesANewEntityOfTheRoleToTheTargetsDot()
		{
			var witch = entity("toWitch");
			var cauldron = queuedAt(witch, entity("toCauldron", "{\"role\":\"toCauldron\",\"dots\":[{\"name\":\"rim\",\"x\":0,\"y\":1}]}"));
			place(cauldron).setPosition(new Vector3(3, 0, 0));
			// The frog starts at the yOffset height 0.5 and lands on the rim dot at
			// (3,0)+(0,1)=(3,1), scaled 0.8 by 0.4.
			var toss = action("{\"type\":\"throwObject\",\"role\":\"toFrog\",\"objName\":\"frog1\",\"targetDot\":\"rim\",\"speed\":0.1,\"yOffset\":0.5,\"scaleX\":0.8,\"scaleY\":0.4," +
				"\"actionsAtPlace\":[" + add("toLanded") + "],\"actionsAtPlaceOnTarget\":[{\"type\":\"insertBrain\",\"startBrainTask\":\"boil\"}]}");
			int completed = 0;
			toss.process(null, witch, () => completed++);
			// The first entity of role toFrog is the thrown one, named by objName.
			var frog = GameContext.objectsManager.getEntitiesWithRole(S("toFrog"))[0];
			Assert.Equal("frog1", frog.getComponent<NameComponent>(NameComponent.typeId).getName().String);
			Assert.Equal(0.5f, place(frog).getPosition().y, 3);

			// After 10 frames the frog is moving but has not landed; completion must come within
			// 200 frames.
			frames(10);
			Assert.Equal(0, completed);
			Assert.True(place(frog).getPosition().x > 0.5f);
			frames(200, () => completed > 0);
			Assert.Equal(1, completed);
			Assert.Equal(new Vector3(3, 1, 0), place(frog).getPosition());
			Assert.Equal(0.8f, place(frog).getScaleX(), 3);
			Assert.Equal(0.4f, place(frog).getScaleY(), 3);
			Assert.Equal(1, value("toLanded"));
			Assert.Equal("boil", brain(cauldron));
		}
	}
}
