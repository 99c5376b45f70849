// Stand-in for the ni framework's GameContext logic services: the component types, the object registry and the prefix of the level keys in the profile.
using ni.entities;
using ni.game.logic;
using ni.utils.str;

namespace Gameplay
{
	public static partial class GameContext
	{
		public static ComponentsManager componentsManager = new ComponentsManager();

		public static ObjectsRegistry objectsManager = new ObjectsRegistry();

		/// <summary>The prefix used before the game has defined its gameplay modes.</summary>
		private static readonly Str str_defaultLevelsKeyPrefix = Str.create("newbie");

		/// <summary>Prefix of the current gameplay mode's level keys in the profile, e.g. "newbie" in "newbie_SHOP_POINTS".</summary>
		public static Str getLevelsKeyPrefix()
		{
			return getGameplayModeCount() == 0 ? str_defaultLevelsKeyPrefix : getGameplayMode();
		}

		/// <summary>The prefix of the gameplay mode at index.</summary>
		public static Str getLevelsKeyPrefix(int index)
		{
			return getGameplayModeAt(index);
		}
	}
}
