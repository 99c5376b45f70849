// Stand-in for the ni framework's small helpers: descriptor bind hooks, guards, the in-level flag, window texts by child name, info window and options state, window and dialog tweens.
using System;
using ni.entities;
using ni.game.based;
using ni.game.based.text;
using ni.timing;
using ni.utils.str;

namespace ni.game.logic
{
	public delegate void DescriptorHook(Entity entity, GameObjectDescriptor descriptor);

	/// <summary>Hooks called when an entity is bound to or unbound from its descriptor.</summary>
	public static partial class GameObjectDescriptorManager
	{
		public static DescriptorHook bindHook;
		public static DescriptorHook unbindHook;
	}
}

namespace ni.utils.debug
{
	public static partial class Guard
	{
		/// <summary>Throws when a local variable that must be set is null.</summary>
		public static void NullLocalVariable(object value, string name)
		{
			if (value == null)
			{
				throw new ArgumentNullException(name);
			}
		}
	}
}

namespace Gameplay
{
	public static partial class LevelManager
	{
		/// <summary>True while the player is in a level (not in its pause window).</summary>
		public static bool InLevel;
	}
}

namespace ni.ui
{
	public partial class UIWindowBase
	{
		/// <summary>Sets the text of the child text of that name, as is.</summary>
		protected void setTextAsIs(string childName, string text)
		{
			getChildByName<TextObjectTMP>(childName)?.setTextAsIs(text);
		}
	}

	public partial class InfoWindow
	{
		public void setInfoText(string text)
		{
			setText(text);
		}

		/// <summary>The callback runs when the window closes.</summary>
		public void setClosedDelegate(ActionCallback callback)
		{
			addDestroyHandler(() => callback());
		}
	}

	public partial class OptionsWindow
	{
		/// <summary>Whether tutorial scripts ran before the pause window switched them off.</summary>
		public static bool lastTutorialScriptsState;
	}
}
