// Stand-in for the game's clock, UI part: whether a full-screen (fogged) window covers the game, and the end of a transition a trigger started.
namespace Gameplay
{
	public static partial class Clock
	{
		public static bool isFullscreenUIShown()
		{
			return GameContext.windowManager.isFogShown();
		}

		/// <summary>A window shown on a trigger has gone: the clock is locked or unlocked again as asked.</summary>
		public static void finishTriggeredTransition(bool locked)
		{
			setLocked(locked);
		}
	}
}
