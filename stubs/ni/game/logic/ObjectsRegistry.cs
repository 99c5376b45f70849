// Stand-in for the ni framework's object registry: descriptors by role, role fabrics, entities created with their components and bound to their descriptor's features, entities by role.
using System.Collections.Generic;
using ni.animation;
using ni.animation.mesh;
using ni.entities;
using ni.game.logic.features;
using ni.game.spots;
using ni.serialization;
using ni.utils.str;
using UnityEngine;

namespace ni.game.logic
{
	public delegate Entity RoleFabric();

	/// <summary>What an object of a role is: its name, role, role type, art, dots and features.</summary>
	public partial class GameObjectDescriptor
	{
		private Str myName;
		private Str myRole;
		private Str myRoleType;
		private Str myMesh;
		private readonly List<FeatureBase> myFeatures = new List<FeatureBase>();
		internal readonly List<Dot> myDots = new List<Dot>();

		/// <summary>Reads "name", "role", "roleType", "mesh", "icon", "dots": [{"name", "x", "y"}] and "features" (through FeatureFabric).</summary>
		public void loadFromJson(JsonSerializer json)
		{
			myName = json.getStr("name");
			myRole = json.getStr("role", myName);
			myRoleType = json.getStr("roleType");
			myMesh = json.getStr("mesh", myRole);
			myIconName = json.getStr("icon");
			var dots = json.getArray("dots");
			for (int i = 0; dots != null && i < dots.size(); i++)
			{
				var dot = dots.getItem(i);
				myDots.Add(new Dot(dot.getStr("name"), new Vector3(dot.getFloat("x"), dot.getFloat("y"), 0)));
			}
			var features = json.getArray("features");
			for (int i = 0; features != null && i < features.size(); i++)
			{
				addFeature(FeatureFabric.loadFromJson(features.getItem(i)));
			}
		}

		public void addFeature(FeatureBase feature)
		{
			myFeatures.Add(feature);
		}

		public FeatureBase getFeature(Str featureName)
		{
			return myFeatures.Find(feature => feature.getName() == featureName);
		}

		internal List<FeatureBase> getFeatures()
		{
			return myFeatures;
		}

		public Str getName()
		{
			return myName;
		}

		public Str getRole()
		{
			return myRole;
		}

		public Str getRoleType()
		{
			return myRoleType;
		}

		internal Str getMesh()
		{
			return myMesh;
		}
	}

	public partial class ObjectsRegistry
	{
		private readonly Dictionary<Str, GameObjectDescriptor> myDescriptors = new Dictionary<Str, GameObjectDescriptor>();
		private readonly Dictionary<Str, RoleFabric> myRoleFabrics = new Dictionary<Str, RoleFabric>();
		private readonly Dictionary<Str, List<Entity>> myEntitiesByRole = new Dictionary<Str, List<Entity>>();
		private readonly HashSet<Entity> myBoundEntities = new HashSet<Entity>();

		public void registerDescriptor(GameObjectDescriptor descriptor)
		{
			myDescriptors[descriptor.getRole()] = descriptor;
		}

		/// <summary>From now on, entities of the role are made by the fabric.</summary>
		public void registerRoleFabric(Str role, RoleFabric fabric)
		{
			myRoleFabrics[role] = fabric;
		}

		/// <summary>The live entities of the role (an empty list where there are none).</summary>
		public List<Entity> getEntitiesWithRole(Str role)
		{
			List<Entity> entities;
			if (role == null || !myEntitiesByRole.TryGetValue(role, out entities))
			{
				return new List<Entity>();
			}
			entities.RemoveAll(entity => !entity.getComponent<EntityView>(EntityView.typeId).getAnimator().isAlive());
			return new List<Entity>(entities);
		}

		/// <summary>A new entity of the role with every component, its art showing the descriptor's mesh; not registered, not bound.</summary>
		public Entity createEntity(Str role)
		{
			GameObjectDescriptor descriptor;
			if (!myDescriptors.TryGetValue(role, out descriptor))
			{
				var json = new JsonSerializer();
				json.add("role", role);
				descriptor = new GameObjectDescriptor();
				descriptor.loadFromJson(json);
			}
			var entity = new EntityObject();
			var art = AnimatorRegistry.createFromResource<MeshAnimator>(descriptor.getMesh());
			var view = new EntityView();
			view.setAnimator(art);
			entity.addComponent(EntityView.typeId, view);
			var place = new BaseObjectComponent();
			place.setBaseObject(art);
			entity.addComponent(BaseObjectComponent.typeId, place);
			entity.addComponent(BlackboardComponent.typeId, new BlackboardComponent());
			entity.addComponent(DescriptorComponent.typeId, new DescriptorComponent { descriptor = descriptor });
			entity.addComponent(NameComponent.typeId, new NameComponent(role));
			var dots = new DotComponent();
			descriptor.myDots.ForEach(dots.addDot);
			entity.addComponent(DotComponent.typeId, dots);
			entity.addComponent(FlyComponent.typeId, new FlyComponent());
			entity.addComponent(FollowToDotComponent.typeId, new FollowToDotComponent(entity));
			entity.addComponent(AnimationController.typeId, new AnimationController(art));
			entity.addComponent(WorkCenterComponent.typeId, new WorkCenterComponent(entity));
			return entity;
		}

		/// <summary>A new entity of the role (from its fabric if one is registered), registered under the role and bound.</summary>
		public Entity createAndBindEntity(Str role)
		{
			RoleFabric fabric;
			var entity = myRoleFabrics.TryGetValue(role, out fabric) ? fabric() : createEntity(role);
			List<Entity> entities;
			if (!myEntitiesByRole.TryGetValue(role, out entities))
			{
				entities = new List<Entity>();
				myEntitiesByRole[role] = entities;
			}
			entities.Add(entity);
			bindEntity(entity);
			placeInLevel(entity);
			return entity;
		}

		/// <summary>Binds the descriptor to the entity (once), through the game's bind hook (the boot manager's handler by default).</summary>
		public void bindEntity(Entity entity)
		{
			if (!myBoundEntities.Add(entity))
			{
				return;
			}
			var descriptor = entity.getComponent<DescriptorComponent>(DescriptorComponent.typeId).descriptor;
			(GameObjectDescriptorManager.bindHook ?? ni.core.BaseBootManager.bindHandler)(entity, descriptor);
			var view = entity.getComponent<EntityView>(EntityView.typeId);
			if (view != null && view.getAnimator() != null)
			{
				view.getAnimator().addDestroyHandler(() => unbindEntity(entity, descriptor));
			}
		}

		/// <summary>The entity's art is gone (with its level): its features end and the registry forgets it.</summary>
		private void unbindEntity(Entity entity, GameObjectDescriptor descriptor)
		{
			if (!myBoundEntities.Remove(entity))
			{
				return;
			}
			(GameObjectDescriptorManager.unbindHook ?? ni.core.BaseBootManager.unbindHandler)(entity, descriptor);
			foreach (var entities in myEntitiesByRole.Values)
			{
				entities.Remove(entity);
			}
		}
	}
}
