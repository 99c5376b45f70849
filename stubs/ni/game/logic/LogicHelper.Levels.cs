// Stand-in for the ni framework's logic helper: the player's progress through the levels (from the profile) and the resources' icons (from the game's data model).
using Gameplay;
using ni.entities;
using ni.utils.str;

namespace ni.game.logic
{
	public static partial class LogicHelper
	{
		/// <summary>The last map entered was an extra map.</summary>
		public static bool isExtraMode()
		{
			var action = GameContext.userProfiles.getStringValue("LAST_MAP_ENTER_ACTION");
			return action != null && action.Contains("EXTRA");
		}

		private static bool isLevelCompleted(int levelNum, bool isExtra)
		{
			var key = GameContext.getLevelsKeyPrefix() + (isExtra ? "_COMPLETED_EXTRA_LEVEL_" : "_COMPLETED_LEVEL_") + levelNum;
			return GameContext.userProfiles.getValue(key, false);
		}

		private static int firstNotPassed(bool isExtra)
		{
			int levelNum = 1;
			while (isLevelCompleted(levelNum, isExtra))
			{
				levelNum++;
			}
			return levelNum;
		}

		public static int getFirstNotPassedLevel()
		{
			return firstNotPassed(isExtraMode());
		}

		public static int getFirstNotPassedStandardLevel()
		{
			return firstNotPassed(false);
		}

		/// <summary>The first level not passed, or the last level once all are passed.</summary>
		public static int getLevelToPlay()
		{
			int total = isExtraMode() ? GameRules.getTotalExtraLevelsCount() : GameRules.getTotalLevelsCount();
			return System.Math.Min(getFirstNotPassedLevel(), total);
		}

		public static int getPassedLevelsCount()
		{
			bool isExtra = isExtraMode();
			int total = isExtra ? GameRules.getTotalExtraLevelsCount() : GameRules.getTotalLevelsCount();
			int count = 0;
			for (int levelNum = 1; levelNum <= total; levelNum++)
			{
				if (isLevelCompleted(levelNum, isExtra))
				{
					count++;
				}
			}
			return count;
		}

		public static Str getIconName(Str resourceName)
		{
			return GameContext.getCurrent().getGameDataModel().getResource(resourceName).getIcon();
		}

		public static Str getIcon2Name(Str resourceName)
		{
			return GameContext.getCurrent().getGameDataModel().getResource(resourceName).getIcon2();
		}
	}

	public static partial class EntityUtils
	{
		public static void setBlackboardValue(Entity entity, Str key, object value)
		{
			entity.getComponent<BlackboardComponent>(BlackboardComponent.typeId).blackboard.setParameter(key, value);
		}
	}
}
