// Stand-in for the ni framework's game events: plain messages the game fires and listens to.
using System.Collections.Generic;
using ni.entities;
using ni.events;
using ni.game.based;
using ni.utils.calc;
using ni.utils.str;
using UnityEngine;

namespace ni.events
{
	public partial class MouseClickEvent : AbstractEvent
	{
		public readonly bool isLeftButtonClick;

		public MouseClickEvent(bool isLeftButtonClick = true)
		{
			this.isLeftButtonClick = isLeftButtonClick;
		}
	}

	/// <summary>The game was paused or resumed.</summary>
	public partial class GamePauseEvent : AbstractEvent
	{
		public readonly bool isPaused;

		public GamePauseEvent(bool isPaused)
		{
			this.isPaused = isPaused;
		}
	}

	public partial class PauseChangedEvent : AbstractEvent
	{
	}

	/// <summary>The screen behind a window was darkened or lit again.</summary>
	public partial class DarkenEvent : AbstractEvent
	{
		public readonly bool isDarken;

		public DarkenEvent(bool isDarken)
		{
			this.isDarken = isDarken;
		}
	}
}

namespace ni.core
{
	public partial class SetGameplayModeEvent : AbstractEvent
	{
		public readonly Str gameplayMode;

		public SetGameplayModeEvent(Str gameplayMode)
		{
			this.gameplayMode = gameplayMode;
		}
	}
}

namespace ni.game.based
{
	public partial class LevelLoadedEvent : AbstractEvent
	{
		public readonly LevelObject levelObject;

		public LevelLoadedEvent(LevelObject levelObject)
		{
			this.levelObject = levelObject;
		}
	}

	public partial class LevelUnLoadedEvent : AbstractEvent
	{
	}
}

namespace ni.game.gameresources.events
{
	/// <summary>A booster of the level, in its group.</summary>
	public partial class BoosterAddEvent : AbstractEvent
	{
		public readonly Str boosterName;
		public readonly int group;

		public BoosterAddEvent(Str boosterName, int group)
		{
			this.boosterName = boosterName;
			this.group = group;
		}
	}

	/// <summary>A booster starts or finishes.</summary>
	public partial class BoosterEvent : AbstractEvent
	{
		public readonly Str boosterName;
		public readonly bool isStarted;
		public readonly bool isByTimer;

		public BoosterEvent(Str boosterName, bool isStarted, bool isByTimer)
		{
			this.boosterName = boosterName;
			this.isStarted = isStarted;
			this.isByTimer = isByTimer;
		}
	}

	public partial class ResourceProducedEvent : AbstractEvent
	{
		public readonly Str RESOURCE_NAME;
		public readonly float AMOUNT;

		public ResourceProducedEvent(Str resourceName, float amount)
		{
			RESOURCE_NAME = resourceName;
			AMOUNT = amount;
		}
	}

	public partial class ResourceSetEvent : AbstractEvent
	{
		public readonly Str RESOURCE_NAME;
		public readonly object AMOUNT;

		public ResourceSetEvent(Str resourceName, object amount)
		{
			RESOURCE_NAME = resourceName;
			AMOUNT = amount;
		}
	}

	/// <summary>Resources were added at a place of the world (for the fly-to-panel effect).</summary>
	public partial class ResourcesAddedEvent : AbstractEvent
	{
		public readonly List<CalcVarBase> resources;
		public readonly Vector3 position;

		public ResourcesAddedEvent(List<CalcVarBase> resources, Vector3 position)
		{
			this.resources = resources;
			this.position = position;
		}
	}
}

namespace ni.game.logic.actions
{
	/// <summary>An action put a label on an entity.</summary>
	public partial class AddLabelActionEvent : AbstractEvent
	{
		public readonly Str label;
		public readonly Entity entity;

		public AddLabelActionEvent(Str label, Entity entity)
		{
			this.label = label;
			this.entity = entity;
		}
	}

	public partial class ChangeVariablesActionEvent : AbstractEvent
	{
		public readonly ChangeVariablesAction action;

		public ChangeVariablesActionEvent(ChangeVariablesAction action)
		{
			this.action = action;
		}
	}
}

namespace ni.game.logic.features
{
	/// <summary>A feature's actions could not be done for the entity (e.g. no path).</summary>
	public partial class CantDoActionsEvent : AbstractEvent
	{
		public readonly Entity entity;

		public CantDoActionsEvent(Entity entity)
		{
			this.entity = entity;
		}
	}
}

namespace ni.game.logic.workqueue
{
	/// <summary>A work order was added to or cancelled from an object's queue.</summary>
	public partial class CheckMarkEvent : AbstractEvent
	{
		public readonly bool isAdded;
		public readonly bool isCanceled;

		public CheckMarkEvent(bool isAdded, bool isCanceled)
		{
			this.isAdded = isAdded;
			this.isCanceled = isCanceled;
		}
	}
}

namespace ni.game.units
{
	/// <summary>A character of the role speaks.</summary>
	public partial class RoleSpeechEvent : AbstractEvent
	{
		public readonly Str roleName;

		public RoleSpeechEvent(Str roleName)
		{
			this.roleName = roleName;
		}
	}
}

namespace ni.ui
{
	public partial class PauseWindowEvent : AbstractEvent
	{
		public readonly bool isOpen;

		public PauseWindowEvent(bool isOpen)
		{
			this.isOpen = isOpen;
		}
	}

	/// <summary>A window or screen loaded through the transitions (main menu, map ...).</summary>
	public partial class UIWindowLoadedEvent : AbstractEvent
	{
		public readonly Str windowPath;
		public readonly UIWindowBaseObject windowObject;

		public UIWindowLoadedEvent(Str windowPath, UIWindowBaseObject windowObject)
		{
			this.windowPath = windowPath;
			this.windowObject = windowObject;
		}
	}
}

namespace ni.events
{
	/// <summary>The screen's size or aspect changed.</summary>
	public partial class ScreenSizeEvent : AbstractEvent
	{
	}
}
