// Stand-in for the ni framework's level and map windows: level UI base (shown with the level), map window (scrollable layer, level buttons), pause window, level info popup, containers, prefabs.
using System.Collections.Generic;
using Gameplay;
using ni.entities;
using ni.events;
using ni.game.based;
using ni.game.based.ui;
using ni.utils.str;
using UnityEngine;

namespace ni.ui
{
	public partial class UIWindowBase
	{
		/// <summary>The screen size changed (never, in this host): windows place their parts again.</summary>
		protected virtual void onChangeScreenSize(ScreenSizeEvent evt)
		{
		}
	}

	/// <summary>The level's UI: the level shows it; it hides when the level goes.</summary>
	public partial class LevelUIBase : UIWindowBase
	{
		protected List<IListenerHolder> myGameplayListeners = new List<IListenerHolder>();
		private bool myIsUIShown = true;

		public virtual void initialize()
		{
		}

		protected void onLevelUnloaded(LevelUnLoadedEvent evt)
		{
			foreach (var listener in myGameplayListeners)
			{
				listener.unlisten();
			}
			myGameplayListeners.Clear();
			setActive(false);
		}

		/// <summary>The level's UI shows or hides as a whole.</summary>
		public virtual void showUI(bool isShow)
		{
			myIsUIShown = isShow;
			setActive(isShow);
		}

		public void toggleShowUI()
		{
			showUI(!myIsUIShown);
		}

		protected virtual Str getIconNameByActorRole(Str role)
		{
			return role;
		}

		/// <summary>The role's head icon shows how many actors of the role wait at their base.</summary>
		public void updateActorsAtBaseInfo(Str role, int count)
		{
			var text = getChildByName<ni.game.based.text.TextObjectTMP>(getIconNameByActorRole(role).String);
			text?.setTextAsIs(count.ToString());
		}
	}

	/// <summary>A map: its level buttons on a layer that scrolls.</summary>
	public partial class MapWindow : UIWindowBase
	{
		protected int myFirstNotPassedLevel;
		protected bool myIsPlayButtonPressed;
		private MeshAnimatorObject myScrollableLayer;
		private bool myIsScrollLocked;

		protected virtual void setStars(NIButtonBaseMesh button, int levelNum)
		{
		}

		protected virtual void lockAllButtons()
		{
		}

		protected virtual void onUpdateEvent()
		{
		}

		public override void Update()
		{
			base.Update();
			onUpdateEvent();
		}

		public void setLayerScrollable(MeshAnimatorObject layer, float width, float height)
		{
			myScrollableLayer = layer;
		}

		public void setScrollableLayerPosition(float x, float y)
		{
			if (myScrollableLayer != null && !myIsScrollLocked)
			{
				myScrollableLayer.transform.localPosition = new Vector3(x, y, myScrollableLayer.transform.localPosition.z);
			}
		}

		public void setScrollLocked(bool isLocked)
		{
			myIsScrollLocked = isLocked;
		}

		/// <summary>No dragging in this host: the layer moves only when the code places it.</summary>
		public bool isScrollableLayerWasMoved()
		{
			return false;
		}
	}

	/// <summary>Pause: the game stands still while it is shown (PauseWindowEvent); Continue hides it, and so does the level going (it shows over a level only).</summary>
	public partial class PauseWindow : UIWindowBase
	{
		protected override void onCreated()
		{
			base.onCreated();
			getChildByName<NIButtonMesh>("ContinueButton")?.addListener(btn => hideNow());
			listenEvents<LevelUnLoadedEvent>(evt =>
			{
				if (isActive())
				{
					hideNow();
				}
			});
		}

		/// <summary>Whether something else (e.g. the craft popup) held the pause when the window opened.</summary>
		private bool myWasPaused;

		protected override void onShow()
		{
			base.onShow();
			myWasPaused = Clock.IsPaused();
			Clock.setPaused(true);
			GameContext.eventsManager.fireEvent(new PauseWindowEvent(true));
		}

		protected override void onHide()
		{
			base.onHide();
			Clock.setPaused(myWasPaused);
			GameContext.eventsManager.fireEvent(new PauseWindowEvent(false));
		}
	}

	/// <summary>An entity's info (its localized name) shown near it while a menu button is hovered.</summary>
	public partial class LevelInfoPopup : InfoPopupBase
	{
		public enum LevelInfoPopupType
		{
			Normal,
			NotEnoughResourcesAndWorkers
		}

		public LevelInfoPopupType myType;
		private Entity myEntity;

		protected override void onCreated()
		{
			base.onCreated();
			initialize(GameRules.LevelInfoPopupShowTimeout(), GameRules.LevelInfoPopupHideTimeout(), 0.25f);
		}

		public void setPopupType()
		{
			myType = LevelInfoPopupType.Normal;
		}

		/// <summary>Shows the popup for the entity at position after the delay.</summary>
		public void showPopup(Entity entity, Vector3 position, int extraDelay)
		{
			myEntity = entity;
			requeueUpdate();
			showPopup(position, extraDelay);
		}

		/// <summary>The title follows the entity's descriptor: its localized name (a text key).</summary>
		public void requeueUpdate()
		{
			if (myEntity != null)
			{
				var descriptor = myEntity.getComponent<DescriptorComponent>(DescriptorComponent.typeId).descriptor;
				myTitleHolder.Text.setText(descriptor.getLocalizedName().String);
			}
		}
	}

	public partial class WorkerIconsTooltip : UIWindowBase
	{
	}

	public partial class NIContainer : BaseObject
	{
	}
}

namespace ni.game.based
{
	public partial class DisplayObject : BaseObject
	{
	}

	/// <summary>An object made from a prefab in Resources; without a renderer the prefab is a plain object with a particle system.</summary>
	public partial class PrefabObject : BaseObject
	{
		private GameObject myInstance;

		public void setFromResource(Str path)
		{
			myInstance = new GameObject(path.String);
			myInstance.transform.parent = transform;
			myInstance.AddComponent<ParticleSystem>();
		}

		public GameObject getPrefabInstance()
		{
			return myInstance;
		}
	}
}
