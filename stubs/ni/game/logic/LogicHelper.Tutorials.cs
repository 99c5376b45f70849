// Stand-in for the ni framework's logic helper, tutorials part: the level scripts of type tutorial run in the gameplay modes that have tutorials.
using Gameplay;
using ni.manuscript;

namespace ni.game.logic
{
	public static partial class LogicHelper
	{
		public static void setTutorialsPermissions()
		{
			ManuscriptEngine.enableScriptsForType(SystemStrings.str_tutorial, GameContext.hasTutorials());
		}
	}
}
