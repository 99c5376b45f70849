// Stand-in for the ni framework's units: brain tasks by name, workers counted per role, entities placed at and sent to other entities' dots, entity helpers.
using System.Collections.Generic;
using ni.ai;
using ni.entities;
using ni.events;
using ni.game.logic;
using ni.utils.str;
using UnityEngine;

namespace ni.ai
{
	/// <summary>A named task of a unit's brain.</summary>
	public partial class BrainTask
	{
		public readonly Str name;

		internal BrainTask(Str name)
		{
			this.name = name;
		}
	}

	public static partial class BrainFactory
	{
		private static readonly Dictionary<Str, BrainTask> myTasks = new Dictionary<Str, BrainTask>();

		public static BrainTask getBrainTaskByTaskName(Str taskName)
		{
			BrainTask task;
			if (!myTasks.TryGetValue(taskName, out task))
			{
				task = new BrainTask(taskName);
				myTasks[taskName] = task;
			}
			return task;
		}
	}
}

namespace ni.game.units
{
	public static partial class UnitsManager
	{
		/// <summary>Blackboard key of the task the unit's brain runs.</summary>
		public static readonly Str str_brainTask = Str.create("brainTask");

		public static void insertBrain(Entity entity, BrainTask task)
		{
			entity.getComponent<BlackboardComponent>(BlackboardComponent.typeId).blackboard.setParameter(str_brainTask, task);
		}

		/// <summary>Puts the entity at the target's dot (its position without a dot name), moved by the offsets.</summary>
		public static void placeEntityAtDot(Entity entity, Str dotName, Entity target, bool isLocal, float xOffset, float yOffset, float zOffset)
		{
			var position = DotComponent.getDotWorldPosition(target, dotName) + new Vector3(xOffset, yOffset, zOffset);
			entity.getComponent<BaseObjectComponent>(BaseObjectComponent.typeId).setPosition(position);
		}

		/// <summary>The character walks to the target's dot.</summary>
		public static void sendCharacterToFollowTarget(Entity entity, Entity target, Str dotName)
		{
			var follow = entity.getComponent<FollowToDotComponent>(FollowToDotComponent.typeId);
			follow.POINTS.Clear();
			follow.isFlying = false;
			follow.POINTS.Add(DotComponent.getDotWorldPosition(target, dotName));
		}
	}
}

namespace ni.game.logic.workqueue
{
	public static partial class UnitWorkQueue
	{
		private static readonly Dictionary<Str, int> myTotal = new Dictionary<Str, int>();
		private static readonly Dictionary<Str, int> myAtBase = new Dictionary<Str, int>();

		private static int count(Dictionary<Str, int> counts, Str role)
		{
			int result;
			return role != null && counts.TryGetValue(role, out result) ? result : 0;
		}

		/// <summary>Adds workers of the role, waiting at their base.</summary>
		public static void registerWorkersAmount(Str role, int amount)
		{
			myTotal[role] = count(myTotal, role) + amount;
			myAtBase[role] = count(myAtBase, role) + amount;
			callWorker(role, null);
		}

		public static int getTotalWorkersCount(Str role)
		{
			return count(myTotal, role);
		}

		public static int getWorkersAtBaseCount(Str role)
		{
			return count(myAtBase, role);
		}
	}
}

namespace ni.game.gameresources.events
{
	public partial class WorkersAmountAtBaseChangedEvent : AbstractEvent
	{
		public readonly Str myRole;
		public readonly int myAmount;

		public WorkersAmountAtBaseChangedEvent(Str role, int amount)
		{
			myRole = role;
			myAmount = amount;
		}
	}
}

namespace ni.game.logic
{
	public static partial class EntityUtils
	{
		/// <summary>Turns the entity's art to face the point (mirrored when the point is to its left).</summary>
		public static void rotateEntityToPoint(Entity entity, Vector3 point)
		{
			var place = entity.getComponent<BaseObjectComponent>(BaseObjectComponent.typeId);
			float scaleX = System.Math.Abs(place.getScaleX());
			place.setScale(point.x < place.getPosition().x ? -scaleX : scaleX, place.getScaleY());
		}

		public static GameObjectDescriptor getGameObjectDescriptor(Entity entity)
		{
			var component = entity.getComponent<DescriptorComponent>(DescriptorComponent.typeId);
			return component == null ? null : component.descriptor;
		}

		public static object getObjectFromBlackboard(Entity entity, Str key)
		{
			return entity.getComponent<BlackboardComponent>(BlackboardComponent.typeId).blackboard.getParameter(key);
		}

		public static Str getRole(Entity entity)
		{
			return entity.getComponent<NameComponent>(NameComponent.typeId).getRole();
		}
	}
}
