// Stand-in for the ni framework's entity components: blackboard, view, descriptor, name, dots, moving along points, animation hooks, work center, scene object.
using System.Collections.Generic;
using Gameplay;
using ni.animation.mesh;
using ni.collections;
using ni.entities;
using ni.events;
using ni.game.based;
using ni.game.logic;
using ni.game.logic.features;
using ni.game.logic.workqueue;
using ni.game.spots;
using ni.timing;
using ni.utils.str;
using UnityEngine;

namespace ni.entities
{
	/// <summary>One key/value store.</summary>
	public partial class Blackboard
	{
		private readonly Dictionary<Str, object> myValues = new Dictionary<Str, object>();

		public void setParameter(Str key, object value)
		{
			myValues[key] = value;
		}

		public object getParameter(Str key)
		{
			object value;
			return key != null && myValues.TryGetValue(key, out value) ? value : null;
		}

		public void deleteParameter(Str key)
		{
			if (key != null)
			{
				myValues.Remove(key);
			}
		}

		public bool containsKey(Str key)
		{
			return key != null && myValues.ContainsKey(key);
		}
	}

	public partial class BlackboardComponent
	{
		public static readonly ComponentType typeId = GameContext.componentsManager.getType<BlackboardComponent>();
		public readonly Blackboard blackboard = new Blackboard();
	}

	public partial class EntityView
	{
		public static readonly ComponentType typeId = GameContext.componentsManager.getType<EntityView>();
		private MeshAnimator myAnimator;

		public MeshAnimator getAnimator()
		{
			return myAnimator;
		}

		public void setAnimator(MeshAnimator animator)
		{
			myAnimator = animator;
		}
	}

	public partial class DescriptorComponent
	{
		public static readonly ComponentType typeId = GameContext.componentsManager.getType<DescriptorComponent>();
		public GameObjectDescriptor descriptor;
		private readonly List<KeyValuePair<FeatureBase, HookHandler>> myBehaviours = new List<KeyValuePair<FeatureBase, HookHandler>>();

		/// <summary>A feature's behaviour on this entity; the handler ends it when the feature is unbound.</summary>
		public void addBehaviour(FeatureBase feature, HookHandler onUnbind)
		{
			myBehaviours.Add(new KeyValuePair<FeatureBase, HookHandler>(feature, onUnbind));
		}

		internal void removeBehaviours(FeatureBase feature)
		{
			foreach (var behaviour in myBehaviours.FindAll(pair => pair.Key == feature))
			{
				myBehaviours.Remove(behaviour);
				behaviour.Value();
			}
		}
	}

	public partial class NameComponent
	{
		public static readonly ComponentType typeId = GameContext.componentsManager.getType<NameComponent>();
		private Str myName;
		private readonly Str myRole;

		public NameComponent(Str role)
		{
			myRole = role;
			myName = role;
		}

		public void setName(Str name)
		{
			myName = name;
		}

		public Str getName()
		{
			return myName;
		}

		public Str getRole()
		{
			return myRole;
		}
	}

	public partial class DotComponent
	{
		public static readonly ComponentType typeId = GameContext.componentsManager.getType<DotComponent>();
		private readonly List<Dot> myDots = new List<Dot>();

		public EntityCollection<Dot> getDots()
		{
			return new EntityCollection<Dot>(myDots);
		}

		internal void addDot(Dot dot)
		{
			myDots.Add(dot);
		}

		/// <summary>Where the entity's named dot is in the world; without a name (or an unknown one), where the entity is.</summary>
		public static Vector3 getDotWorldPosition(Entity entity, Str dotName = null)
		{
			var position = entity.getComponent<BaseObjectComponent>(BaseObjectComponent.typeId).getPosition();
			var dots = entity.getComponent<DotComponent>(typeId);
			var dot = dots == null ? null : dots.myDots.Find(item => item.myData == dotName);
			return dot == null ? position : position + dot.myOffset;
		}
	}

	public partial class FlyComponent
	{
		public static readonly ComponentType typeId = GameContext.componentsManager.getType<FlyComponent>();
		public FloatGetter flySpeedFunction = () => 0.05f;
	}

	/// <summary>Moves the entity through POINTS on gameplay time; at the last one calls onEndListener once.</summary>
	public partial class FollowToDotComponent
	{
		public static readonly ComponentType typeId = GameContext.componentsManager.getType<FollowToDotComponent>();
		/// <summary>Distance a walking entity covers per frame.</summary>
		public const float RUN_SPEED = 0.1f;
		public readonly List<Vector3> POINTS = new List<Vector3>();
		public bool isFlying;
		public ActionCallback onEndListener;
		private readonly Entity myEntity;

		public FollowToDotComponent(Entity entity)
		{
			myEntity = entity;
			var job = GameContext.gameplayJobManager.addDelayed(0, move, "followToDot", true);
			entity.getComponent<EntityView>(EntityView.typeId).getAnimator().addDestroyHandler(() => GameContext.gameplayJobManager.removeJob(job));
		}

		private void move()
		{
			if (POINTS.Count == 0)
			{
				return;
			}
			var place = myEntity.getComponent<BaseObjectComponent>(BaseObjectComponent.typeId);
			float step = isFlying ? myEntity.getComponent<FlyComponent>(FlyComponent.typeId).flySpeedFunction() : runStep();
			while (step > 0 && POINTS.Count > 0)
			{
				var delta = POINTS[0] - place.getPosition();
				if (delta.magnitude <= step)
				{
					place.setPosition(POINTS[0]);
					POINTS.RemoveAt(0);
					step -= delta.magnitude;
				} else
				{
					place.setPosition(place.getPosition() + delta * (step / delta.magnitude));
					step = 0;
				}
			}
			if (POINTS.Count == 0)
			{
				isFlying = false;
				var listener = onEndListener;
				onEndListener = null;
				listener?.Invoke();
			}
		}
	}

	/// <summary>Plays the entity's animator; its end hook runs each time the current sequence ends.</summary>
	public partial class AnimationController
	{
		public static readonly ComponentType typeId = GameContext.componentsManager.getType<AnimationController>();
		private readonly MeshAnimator myAnimator;

		public AnimationController(MeshAnimator animator)
		{
			myAnimator = animator;
		}

		public void setEndAnimationHook(HookHandler hook)
		{
			myAnimator.myControllerEndHook = hook;
		}

		public void removeEndAnimationHook()
		{
			myAnimator.myControllerEndHook = null;
		}
	}

	/// <summary>The entity's object in the scene: position, scale and angle.</summary>
	public partial class BaseObjectComponent
	{
		public static readonly ComponentType typeId = GameContext.componentsManager.getType<BaseObjectComponent>();
		private BaseObject myBaseObject;

		public BaseObject getBaseObject()
		{
			return myBaseObject;
		}

		public void setBaseObject(BaseObject baseObject)
		{
			myBaseObject = baseObject;
		}

		public Vector3 getPosition()
		{
			return myBaseObject.transform.position;
		}

		public void setPosition(Vector3 position)
		{
			myBaseObject.transform.position = position;
		}

		public float getScaleX()
		{
			return myBaseObject.transform.localScale.x;
		}

		public float getScaleY()
		{
			return myBaseObject.transform.localScale.y;
		}

		public void setScale(float x, float y)
		{
			myBaseObject.transform.localScale = new Vector3(x, y, myBaseObject.transform.localScale.z);
		}

		public float getAngle()
		{
			return myBaseObject.transform.localRotation.eulerAngles.z;
		}

		public void setAngle(float angle)
		{
			myBaseObject.transform.localRotation = Quaternion.Euler(0, 0, angle);
		}
	}

	/// <summary>A building that takes work: it keeps the last request of an entity queued for work at it.</summary>
	public partial class WorkCenterComponent
	{
		public static readonly ComponentType typeId = GameContext.componentsManager.getType<WorkCenterComponent>();
		public AddEntityToQueueEvent queueEvent;

		public WorkCenterComponent(Entity entity)
		{
			var holder = GameContext.eventsManager.registerListener<AddEntityToQueueEvent>(evt =>
			{
				if (evt.myWorkCenter == entity)
				{
					queueEvent = evt;
				}
			});
			entity.getComponent<EntityView>(EntityView.typeId).getAnimator().addDestroyHandler(() => holder.unlisten());
		}
	}
}

namespace ni.game.logic.workqueue
{
	/// <summary>An entity is queued for work at a work center.</summary>
	public partial class AddEntityToQueueEvent : AbstractEvent
	{
		public readonly Entity myWorkCenter;
		public readonly Entity myEntity;

		public AddEntityToQueueEvent(Entity workCenter, Entity entity)
		{
			myWorkCenter = workCenter;
			myEntity = entity;
		}
	}
}

namespace ni.game.spots
{
	/// <summary>A named point of an entity, offset from its position.</summary>
	public partial class Dot
	{
		public readonly Str myData;
		public readonly Vector3 myOffset;

		public Dot(Str name, Vector3 offset)
		{
			myData = name;
			myOffset = offset;
		}
	}
}

namespace ni.entities
{
	public partial class EntityView
	{
		/// <summary>The object the entity is shown by in the world: its art.</summary>
		public ni.game.based.BaseObject getWorldLevel()
		{
			return getAnimator();
		}
	}
}
