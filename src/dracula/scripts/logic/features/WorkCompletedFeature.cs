/*
 * Once this feature's actions finish, it counts toward a timed building achievement. It keeps the
 * last three completion times of repair or upgrade buildings and increments the "build3in1minute"
 * game variable when three of them fall within 60 clock units. The times are static, so all
 * instances share one window, and resetAchieveTime clears it.
 */
using Gameplay;
using ni.entities;
using ni.game.achievements;
using ni.game.logic;
using ni.game.logic.features;
using ni.timing;
using ni.utils;
using ni.utils.calc;
using ni.utils.str;

namespace dracula.logic.features
{
    public class WorkCompletedFeature : FeatureBase
    {
		/// <summary>
		/// Oldest to newest of the last three qualifying completions; float.MinValue keeps the
		/// first two completions from passing the 60 check.
		/// </summary>
		private static float myTime0 = float.MinValue, myTime1 = float.MinValue, myTime2 = float.MinValue;
		private static readonly Str strBuild3in1minute = Str.create("build3in1minute");

		public override void doActions(Entity entity, ActionCallback completed = null)
		{
			if (completed == null)
			{
				completed = delegate
				{
				};
			}
			// Wraps the caller's callback so that it runs first and the timing check follows each
			// completion.
			ActionCallback actionCompleteHandler = delegate
			{
				completed();
                if (AchieveManager.getAchieve(9) != null && !AchieveManager.getAchieve(9).getCompleted())
				{
					DescriptorComponent descriptorComponent = entity.getComponent<DescriptorComponent>(DescriptorComponent.typeId);
					if (descriptorComponent != null && DraculaLevel.isBuildingForRepairOrUpgrade(descriptorComponent.descriptor.getName()))
					{
						myTime0 = myTime1;
						myTime1 = myTime2;
						myTime2 = Clock.GetTime(true);
						// Example: completions at 10, 30 and 65 give 65 − 10 = 55, so the variable
						// is incremented; a fourth at 95 gives 95 − 30 = 65, so it is not.
						if (myTime2 - myTime0 <= 60f)
						{
							GameContext.gameVariableRegistry.getVariable(strBuild3in1minute).inc(1);
						}
					}
				}
			};
			base.doActions(entity, actionCompleteHandler);
		}

		public static void resetAchieveTime()
		{
			myTime0 = float.MinValue;
			myTime1 = float.MinValue;
			myTime2 = float.MinValue;
		}
	}
}
