// Stand-in for the ni framework's GameContext logic services: the component types and the object registry.
using d;
using ni.game.logic;

namespace Gameplay
{
	public static partial class GameContext
	{
		public static ComponentsManager componentsManager = new ComponentsManager();

		public static ObjectsRegistry objectsManager = new ObjectsRegistry();
	}
}
