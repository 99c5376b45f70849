// Stand-in for the ni framework's GameContext: the services the game reaches statically. Each part of the framework adds its services in its own file.
using ni.audio;
using ni.config;
using ni.events;
using ni.timing;
using ni.utils.calc;
using ni.utils.str;

namespace Gameplay
{
	public static partial class GameContext
	{
		public static EventsManager eventsManager = new EventsManager();

		/// <summary>Jobs on real time (UI, transitions).</summary>
		public static JobManager jobManager = new JobManager(false);

		/// <summary>Jobs on gameplay time: they wait while the game is paused.</summary>
		public static JobManager gameplayJobManager = new JobManager(true);

		public static VariablesManager gameVariableRegistry = new VariablesManager();

		public static ProfileStorage userProfiles = new ProfileStorage();

		public static LocalizationManager TranslationManager = new LocalizationManager();

		public static SoundManager soundManager = new SoundManager();
	}
}
