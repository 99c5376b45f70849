// Stand-in for the ni framework's boot manager, quit part: quitting asks the host to end the program.
using ni.game.based;

namespace ni.core
{
	public partial class BaseBootManager : BaseObject
	{
		public static bool isQuitRequested { get; private set; }

		public static void quit()
		{
			isQuitRequested = true;
		}
	}
}
