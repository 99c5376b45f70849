// Stand-in for the ni framework's GameContext: the running game instance.
using ni.game.logic;

namespace Gameplay
{
	public static partial class GameContext
	{
		private static GameInstance myCurrent = new GameInstance(new DataModel(null));

		public static GameInstance getCurrent()
		{
			return myCurrent;
		}

		public static void setCurrent(GameInstance game)
		{
			myCurrent = game;
		}
	}
}
