// Stand-in for the ni framework's logic helper, menu part: tutorials are allowed in the gameplay modes that have them.
using Gameplay;
using ni.game.tutorial;

namespace ni.game.logic
{
	public static partial class LogicHelper
	{
		public static void setTutorialsPermissions()
		{
			TutorialManager.setTutorialsAllowed(GameContext.hasTutorials());
		}
	}
}
