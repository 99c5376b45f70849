using ni.ai;
using ni.game.logic;

namespace dracula.ai
{
	/// <summary>The brains of the game's units: the tasks a unit's brain can run.</summary>
	public static class DraculaAI
	{
		/// <summary>Makes the brain tasks the game asks BrainFactory for: a worker runs to its work.</summary>
		public static void initAI()
		{
			// The returned task is not kept; only the side effect of this lookup matters here.
			BrainFactory.getBrainTaskByTaskName(SystemStrings.str_runToWork);
		}
	}
}
