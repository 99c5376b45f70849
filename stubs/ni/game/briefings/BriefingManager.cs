// Stand-in for the ni framework's briefings: named comics (none in this game's data, so they finish at once) and dialogs shown in the boot manager's dialog window.
using Gameplay;
using ni.game.based;
using ni.timing;

namespace ni.game.briefings
{
	public partial class BriefingManager
	{
		private JobCallback myBriefingCompletedDelegate;

		/// <summary>The game ships no comics: the briefing is over at once.</summary>
		public void runBriefing(string briefingName, ActionCallback onCompleted)
		{
			onCompleted?.Invoke();
		}

		public void processForeword(LevelObject level, ActionCallback onCompleted)
		{
			runBriefing(level.getForewordComics() as string, onCompleted);
		}

		/// <summary>Opens the boot manager's dialog window on the dialog; when it closes, the callback runs.</summary>
		public void processDialog(Dialog dialog, ActionCallback onCompleted)
		{
			var window = GameContext.getBootManager().createDialogWindow();
			window.setDialog(dialog);
			window.addDestroyHandler(() =>
			{
				dialog.finish();
				onCompleted?.Invoke();
			});
		}

		public JobCallback getBriefingCompletedDelegate()
		{
			return myBriefingCompletedDelegate;
		}

		public void setBriefingCompletedDelegate(JobCallback callback)
		{
			myBriefingCompletedDelegate = callback;
		}
	}
}
