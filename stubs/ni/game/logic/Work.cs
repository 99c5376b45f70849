// Stand-in for the ni framework's work: an actorWork feature calls a worker from its base, the worker runs the work's actions and walks back; speeds from the characters' providers; level descriptors.
using System.Collections.Generic;
using Gameplay;
using ni.entities;
using ni.game.logic.actions;
using ni.game.logic.workqueue;
using ni.game.units;
using ni.serialization;
using ni.timing;
using ni.utils.calc;
using ni.utils.str;
using UnityEngine;

namespace ni.game.logic.features
{
	public partial class FeatureBase
	{
		/// <summary>After the cost is paid: the actions in order on the entity.</summary>
		protected virtual void runPaidActions(Entity entity, ActionCallback completed)
		{
			ActionBase.runActions(this, myActions, 0, entity, completed);
		}
	}

	public partial class ActorWorkFeature
	{
		private Str myActorRole;

		/// <summary>A building accepted for work takes no more until that work is done.</summary>
		public override void doActions(Entity building, ActionCallback completed = null)
		{
			if (building.getComponent<BlackboardComponent>(BlackboardComponent.typeId).blackboard.getParameter(SystemStrings.str_acceptedForWork) == null)
			{
				base.doActions(building, completed);
			}
		}

		/// <summary>The building is accepted for work and waits for a free worker of the feature's "actorRole" (default worker); the worker comes from its base (queued at the building),
		/// runs the work's actions, then the work completes (workCompleted), the worker walks back and returnedToBase runs.</summary>
		protected override void runPaidActions(Entity building, ActionCallback completed)
		{
			building.getComponent<BlackboardComponent>(BlackboardComponent.typeId).blackboard.setParameter(SystemStrings.str_acceptedForWork, this);
			UnitWorkQueue.callWorker(myActorRole, () =>
			{
				var bases = UnitWorkQueue.getWorkerBases(myActorRole);
				var home = bases.Count > 0 ? bases[0].myWorkerBaseEntity : building;
				var worker = GameContext.objectsManager.createAndBindEntity(myActorRole);
				GameContext.objectsManager.applyRoleTypeHandler(worker);
				var art = worker.getComponent<EntityView>(EntityView.typeId).getAnimator();
				UnitsManager.placeEntityAtDot(worker, null, home, false, 0f, 0f, 0f);
				GameContext.eventsManager.fireEvent(new AddEntityToQueueEvent(worker, building));
				ActionBase.runActions(this, myActions, 0, worker, () =>
				{
					UnitWorkQueue.tryCancelWorkOnItem(building);
					completed?.Invoke();
					partOf(building, myWorkCompletedFeature, SystemStrings.str_workCompleted)?.doActions(building);
					UnitsManager.sendCharacterToFollowTarget(worker, home, null);
					worker.getComponent<FollowToDotComponent>(FollowToDotComponent.typeId).onEndListener = () =>
					{
						partOf(building, myReturnedToBaseFeature, SystemStrings.str_returnedToBase)?.doActions(building);
						art.destroy();
						UnitWorkQueue.returnWorker(myActorRole);
					};
				});
			});
		}

		/// <summary>The work's own part, else the building's feature of that name.</summary>
		private static FeatureBase partOf(Entity building, FeatureBase own, Str name)
		{
			return own ?? building.getComponent<DescriptorComponent>(DescriptorComponent.typeId).descriptor.getFeature(name);
		}
	}

	public partial class ProductionFeature
	{
		/// <summary>The production speed coefficient the boosters set on the building (1 without one).</summary>
		private static float productionSpeed(Entity entity)
		{
			return entity.getComponent<BlackboardComponent>(BlackboardComponent.typeId).blackboard.getParameter(Str.create("productionSpeed")) as float? ?? 1f;
		}
	}
}

namespace ni.game.logic.workqueue
{
	public static partial class UnitWorkQueue
	{
		private static readonly Dictionary<Str, Queue<ActionCallback>> myWaitingWork = new Dictionary<Str, Queue<ActionCallback>>();

		/// <summary>The work (if any) waits; the works waiting for the role start, in the order asked, while a worker of the role is at its base (it leaves the base).</summary>
		public static void callWorker(Str role, ActionCallback work)
		{
			Queue<ActionCallback> waiting;
			if (!myWaitingWork.TryGetValue(role, out waiting))
			{
				waiting = new Queue<ActionCallback>();
				myWaitingWork[role] = waiting;
			}
			if (work != null)
			{
				waiting.Enqueue(work);
			}
			while (count(myAtBase, role) > 0 && waiting.Count > 0)
			{
				myAtBase[role]--;
				GameContext.eventsManager.fireEvent(new ni.game.gameresources.events.WorkersAmountAtBaseChangedEvent(role, myAtBase[role]));
				waiting.Dequeue()();
			}
		}

		/// <summary>A worker is back at its base (unless its kind was taken away meanwhile) and takes the next waiting work.</summary>
		public static void returnWorker(Str role)
		{
			myAtBase[role] = System.Math.Min(count(myAtBase, role) + 1, count(myTotal, role));
			GameContext.eventsManager.fireEvent(new ni.game.gameresources.events.WorkersAmountAtBaseChangedEvent(role, myAtBase[role]));
			callWorker(role, null);
		}

		/// <summary>A new level: no workers, no waiting work.</summary>
		internal static void reset()
		{
			myTotal.Clear();
			myAtBase.Clear();
			myWaitingWork.Clear();
		}
	}
}

namespace ni.game.logic.actions
{
	public partial class ChangeVariablesAction
	{
		private readonly Dictionary<CalcVarBase, Str> myAmountVars = new Dictionary<CalcVarBase, Str>();

		/// <summary>{"name", "value"} or {"name", "var"}: the amount is then that variable's value when the action runs.</summary>
		private void addVariable(JsonSerializer item)
		{
			var change = new CalcVarBase(item.getStr("name"), item.getInt("value"));
			myVariables.Add(change);
			if (item.has("var"))
			{
				myAmountVars[change] = item.getStr("var");
			}
		}

		private int amount(CalcVarBase change)
		{
			Str name;
			return myAmountVars.TryGetValue(change, out name) ? GameContext.gameVariableRegistry.getVariableValueAsInt(name) : (int)change.getFloatValue();
		}
	}
}

namespace ni.entities
{
	public partial class FollowToDotComponent
	{
		/// <summary>A walking character covers its run speed (units per second) each frame; others RUN_SPEED.</summary>
		private float runStep()
		{
			var run = myEntity.getComponent<CharacterRunSpeedFeature>(CharacterRunSpeedFeature.typeId);
			return run == null ? RUN_SPEED : run.runSpeedProvider() * PlayerLoop.FRAME_TIME;
		}
	}
}

namespace ni.game.logic
{
	public partial class ObjectsRegistry
	{
		/// <summary>An entity made during a level, with no place yet, is shown on the level's ground (and goes with it).</summary>
		private static void placeInLevel(Entity entity)
		{
			var level = ni.game.based.LevelObject.getLevelObject() as EELevelObject;
			var art = entity.getComponent<EntityView>(EntityView.typeId).getAnimator();
			if (level != null && level.isAlive() && art.transform.parent == null)
			{
				level.GridgroundLayer.addChild(art);
			}
		}
	}

	public partial class EELevelObject
	{
		/// <summary>Reads "descriptors": objects the level makes later (e.g. its workers); the work queue starts empty; the variable "workers" counts the workers at their base.</summary>
		private void readPlayData(JsonSerializer js)
		{
			UnitWorkQueue.reset();
			listenEvents<ni.game.gameresources.events.WorkersAmountAtBaseChangedEvent>(evt =>
			{
				if (evt.myRole == SystemStrings.str_worker)
				{
					GameContext.gameVariableRegistry.getVariable(Str.create("workers")).setValue(evt.myAmount);
				}
			});
			var descriptors = js.getArray("descriptors");
			for (int i = 0; descriptors != null && i < descriptors.size(); i++)
			{
				var descriptor = new GameObjectDescriptor();
				descriptor.loadFromJson(descriptors.getItem(i));
				GameContext.objectsManager.registerDescriptor(descriptor);
			}
		}
	}
}
