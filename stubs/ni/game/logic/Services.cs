// Stand-in for the ni framework's services the boot manager and level use at start: entity filter by components, cursors, error reports, the selector action.
using System;
using System.Collections.Generic;
using ni.collections;
using ni.entities;
using ni.game.logic;
using ni.game.logic.actions;

namespace ni.entities
{
	/// <summary>Finds the live entities that have all the filter's component types.</summary>
	public partial class EntityManager
	{
		public EntityFilter createFilter(Type[] componentTypes)
		{
			return new EntityFilter(componentTypes);
		}

		public EntityCollection<EntityObject> filterEntities(EntityFilter filter)
		{
			var result = new List<EntityObject>();
			foreach (var entity in Gameplay.GameContext.objectsManager.getAllEntities())
			{
				if (filter.matches(entity))
				{
					result.Add((EntityObject)entity);
				}
			}
			return new EntityCollection<EntityObject>(result);
		}
	}

	public partial class EntityFilter
	{
		private readonly Type[] myTypes;

		public EntityFilter(Type[] types)
		{
			myTypes = types;
		}

		public EntityFilter build()
		{
			return this;
		}

		public bool matches(Entity entity)
		{
			return Array.TrueForAll(myTypes, entity.hasComponentOfType);
		}
	}

	public partial class Entity
	{
		internal bool hasComponentOfType(Type type)
		{
			foreach (var component in myComponents.Values)
			{
				if (type.IsInstanceOfType(component))
				{
					return true;
				}
			}
			return false;
		}
	}
}

namespace ni.game.logic
{
	public partial class ObjectsRegistry
	{
		/// <summary>Every entity registered under a role.</summary>
		public List<Entity> getAllEntities()
		{
			var result = new List<Entity>();
			foreach (var role in myEntitiesByRole.Keys)
			{
				result.AddRange(getEntitiesWithRole(role));
			}
			return result;
		}
	}
}

namespace ni.game.based
{
	/// <summary>Cursor frames are kept by name; the host draws no cursor.</summary>
	public partial class CursorsManager
	{
		private readonly List<string> myFrames = new List<string>();

		public void readCursorTextures(List<string> frames)
		{
			myFrames.AddRange(frames);
		}
	}
}

namespace ni.utils.debug
{
	public partial class ErrorReporter
	{
		public void registerException(Exception exception, string message)
		{
			Console.Error.WriteLine(message + exception);
		}
	}
}

namespace ni.game.logic.tools.selector
{
	/// <summary>Action "setSelectorByName": the object of that name gets the selection mark (its blackboard's "selected").</summary>
	public partial class SetSelectorByObjName : ActionBase
	{
	}
}
