// Stand-in for the framework's hover feedback: the hover sound a menu button plays.
using Gameplay;

namespace ni.ui
{
	public static partial class HoverFeedback
	{
		public static void play()
		{
			GameContext.soundManager.playSound("button_hover", false, 8, false);
		}
	}
}
