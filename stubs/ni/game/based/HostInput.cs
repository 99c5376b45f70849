// Stand-in for the ni framework's input: the host's clicks and hovers reach the object under the pointer; every click is also a mouse click on the game (MouseClickEvent).
using Gameplay;
using ni.events;

namespace ni.game.based
{
	public static partial class HostInput
	{
		public static void click(BaseObject target)
		{
			GameContext.eventsManager.fireEvent(new MouseClickEvent());
			target.click();
		}

		public static void hover(BaseObject target)
		{
			target.hoverEnter();
		}

		public static void leave(BaseObject target)
		{
			target.hoverLeave();
		}
	}
}
