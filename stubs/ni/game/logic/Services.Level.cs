// Stand-in for the ni framework's level UI needs: an object's own entity, renderer component, descriptor names, feature icons, button state delegates, role type handlers, worker paths, windows opened over fog.
using System.Collections.Generic;
using Gameplay;
using ni.animation;
using ni.entities;
using ni.game.based;
using ni.game.based.ui;
using ni.game.logic;
using ni.game.logic.features;
using ni.ui;
using ni.utils.str;
using UnityEngine;

namespace ni.entities
{
	/// <summary>The renderer that draws an entity.</summary>
	public partial class RendererComponent
	{
		public static readonly ComponentType typeId = GameContext.componentsManager.getType<RendererComponent>();
		public RendererHolder rendererHolder;
	}
}

namespace ni.game.based
{
	public partial class BaseObject
	{
		private EntityObject myOwnEntity;

		/// <summary>The object's entity: the registry's for an entity's art, else its own (made on first use: view, renderer, descriptor, place, blackboard, click tweens, and the animation of art); the object is its place.</summary>
		public EntityObject getEntity()
		{
			if (myOwnEntity == null)
			{
				myOwnEntity = new EntityObject();
				myOwnEntity.addComponent(EntityView.typeId, new EntityView());
				myOwnEntity.addComponent(RendererComponent.typeId, new RendererComponent());
				myOwnEntity.addComponent(DescriptorComponent.typeId, new DescriptorComponent());
				var place = new BaseObjectComponent();
				place.setBaseObject(this);
				myOwnEntity.addComponent(BaseObjectComponent.typeId, place);
				myOwnEntity.addComponent(BlackboardComponent.typeId, new BlackboardComponent());
				myOwnEntity.addComponent(ClickableComponent.typeId, new ClickableComponent());
				if (this is ni.animation.mesh.MeshAnimator art)
				{
					myOwnEntity.addComponent(AnimationController.typeId, new AnimationController(art));
				}
			}
			return myOwnEntity;
		}

		/// <summary>The art of a registry entity belongs to that entity.</summary>
		internal void setEntity(EntityObject entity)
		{
			myOwnEntity = entity;
		}
	}
}

namespace ni.game.logic
{
	public delegate void RoleTypeHandler(Entity entity, Str role);

	public partial class GameObjectDescriptor
	{
		private Str myLocalizedName;

		public void setName(Str name)
		{
			myName = name;
		}

		/// <summary>The text key the entity is shown by (%name% where none was set).</summary>
		public void setLocalizedName(string name)
		{
			myLocalizedName = Str.create(name);
		}

		public Str getLocalizedName()
		{
			return myLocalizedName ?? Str.create("%" + myName + "%");
		}
	}

	public partial class ObjectsRegistry
	{
		private readonly Dictionary<Str, RoleTypeHandler> myRoleTypeHandlers = new Dictionary<Str, RoleTypeHandler>();

		/// <summary>Entities whose descriptor has that role type get the handler's setup when they are made.</summary>
		public void registerRoleTypeHandler(Str roleType, RoleTypeHandler handler)
		{
			myRoleTypeHandlers[roleType] = handler;
		}

		public void applyRoleTypeHandler(Entity entity)
		{
			var descriptor = entity.getComponent<DescriptorComponent>(DescriptorComponent.typeId).descriptor;
			RoleTypeHandler handler;
			if (descriptor.getRoleType() != null && myRoleTypeHandlers.TryGetValue(descriptor.getRoleType(), out handler))
			{
				handler(entity, descriptor.getRole());
			}
		}
	}

	public static partial class EntityUtils
	{
		/// <summary>Clicks do nothing on an entity whose blackboard says so.</summary>
		public static bool isClickActionsDisabled(Entity entity)
		{
			var blackboard = entity.getComponent<BlackboardComponent>(BlackboardComponent.typeId);
			return blackboard != null && blackboard.blackboard.getParameter(SystemStrings.str_clickActionsDisabled) != null;
		}
	}
}

namespace ni.game.logic.features
{
	public partial class FeatureBase
	{
		private Str myIconName;
		private bool myIsOnClick;

		/// <summary>A click on the entity's art runs this feature's actions.</summary>
		public bool isOnClick()
		{
			return myIsOnClick;
		}

		/// <summary>The feature's menu icon (its "icon", else its name).</summary>
		public Str getIconName()
		{
			return myIconName;
		}
	}

	public partial class WorkerBaseFeature
	{
		private static readonly Str str_workerbase = Str.create("workerbase");

		/// <summary>The way from the nearest base of the role to the entity: the base and the target (no obstacles in this stand-in, so a base means a path).</summary>
		public static List<Entity> findPathTo(Entity target, out WorkerBaseFeature workerBase, Str role, bool isIgnoreBusy, bool isShowPath)
		{
			workerBase = null;
			var bases = GameContext.objectsManager.getEntitiesWithRole(str_workerbase);
			if (bases == null || bases.Count == 0)
			{
				return null;
			}
			workerBase = (WorkerBaseFeature)bases[0].getComponent<DescriptorComponent>(DescriptorComponent.typeId).descriptor.getFeatures().Find(feature => feature is WorkerBaseFeature);
			return new List<Entity> { bases[0], target };
		}

		/// <summary>No path: a path that cannot be walked is marked on its entities.</summary>
		public static void showImpassablePath(object path, WorkerBaseFeature workerBase)
		{
			if (path == null)
			{
				GameContext.eventsManager.fireEvent(new CantDoActionsEvent(null));
			}
		}
	}
}

namespace ni.game.based.ui
{
	public delegate void OnSetStateDelegate(NIButtonStates previousState, NIButtonStates currentState);

	public partial class NIButtonBaseMesh
	{
		private readonly List<OnSetStateDelegate> myStateDelegates = new List<OnSetStateDelegate>();
		private bool myIsBlockRepeatedClick;

		public void addOnSetStateDelegate(OnSetStateDelegate handler)
		{
			myStateDelegates.Add(handler);
		}

		private bool myWasClicked;

		/// <summary>A button that blocks repeated clicks takes only its first one.</summary>
		public void setBlockRepeatedClick(bool isBlock)
		{
			myIsBlockRepeatedClick = isBlock;
		}

		private bool isRepeatedClickBlocked()
		{
			var isBlocked = myIsBlockRepeatedClick && myWasClicked;
			myWasClicked = true;
			return isBlocked;
		}
	}
}

namespace ni.ui
{
	public partial class InfoPopupBase
	{
		/// <summary>Hides at once, or after the given timeout.</summary>
		public void hidePopup(bool immediately, int hideTimeout)
		{
			int usualTimeout = myHideTimeout;
			myHideTimeout = hideTimeout;
			hidePopup(immediately);
			myHideTimeout = usualTimeout;
		}
	}

	public partial class UIWindowBaseObject
	{
		private BaseObject myFog;

		internal void showOverFog(BaseObject fog)
		{
			myFog = fog;
			setActive(true);
			onShow();
		}

		private void removeFog()
		{
			myFog?.destroy();
			myFog = null;
		}
	}

	public partial class WindowsManager
	{
		/// <summary>Shows a window made before over a fog (gone when it hides); opened tells the caller.</summary>
		public void openWithFog(UIWindowBaseObject window, WindowTweenDelegate opened, WindowTweenDelegate tween)
		{
			window.showOverFog(createFogScreen(window.windowType));
			opened?.Invoke(window);
			tween?.Invoke(window);
		}

		/// <summary>An open window takes its type (its layer among the windows).</summary>
		public void addWindow(UIWindowBaseObject window, WindowType type)
		{
			window.windowType = type;
		}
	}

	public partial class AuthorsWindow
	{
		/// <summary>The back button fires that action.</summary>
		public void setBackButtonAction(string action)
		{
			getChildByName<ni.game.based.ui.NIButtonMesh>("CloseButton").BUTTON_ACTION = action;
		}
	}
}

namespace ni.entities
{
	/// <summary>How fast a character does its jobs (a factor from its provider).</summary>
	public partial class CharacterMoveFeature
	{
		public static readonly ComponentType typeId = GameContext.componentsManager.getType<CharacterMoveFeature>();
		public FloatGetter jobSpeedProvider = () => 1f;
	}

	/// <summary>How fast a character runs (units per second from its provider).</summary>
	public partial class CharacterRunSpeedFeature
	{
		public static readonly ComponentType typeId = GameContext.componentsManager.getType<CharacterRunSpeedFeature>();
		public FloatGetter runSpeedProvider = () => 1f;
	}

	public partial class ComponentsManager
	{
		public T create<T>() where T : new()
		{
			return new T();
		}
	}

	public partial class Entity
	{
		/// <summary>Adds the component under its class's type id and returns it.</summary>
		public T addFeature<T>(T component)
		{
			addComponent(Gameplay.GameContext.componentsManager.getType<T>(), component);
			return component;
		}
	}
}
