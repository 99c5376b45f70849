// Stand-in for the ni framework's entities: an entity holds its components by component type; one type id per component class.
using System;
using System.Collections.Generic;
using Gameplay;
using ni.entities;

namespace ni.entities
{
	/// <summary>Identifies one component class.</summary>
	public partial class ComponentType
	{
		internal ComponentType()
		{
		}
	}

	public partial class ComponentsManager
	{
		private readonly Dictionary<Type, ComponentType> myTypes = new Dictionary<Type, ComponentType>();

		/// <summary>The one type id of component class T.</summary>
		public ComponentType getType<T>()
		{
			ComponentType type;
			if (!myTypes.TryGetValue(typeof(T), out type))
			{
				type = new ComponentType();
				myTypes[typeof(T)] = type;
			}
			return type;
		}
	}

	public partial class Entity
	{
		private readonly Dictionary<ComponentType, object> myComponents = new Dictionary<ComponentType, object>();

		/// <summary>The component of that type, or null where the entity has none.</summary>
		public T getComponent<T>(ComponentType type) where T : class
		{
			object component;
			return myComponents.TryGetValue(type, out component) ? component as T : null;
		}

		internal void addComponent(ComponentType type, object component)
		{
			myComponents[type] = component;
		}
	}
}

namespace ni.game.logic
{
	/// <summary>The entity class the registry creates: Entity under its other name.</summary>
	public partial class EntityObject : Entity
	{
	}
}
