using ni.game.based;
using ni.ui;

namespace dracula.ui
{
	/// <summary>The message window of the "god box": shown over fog.</summary>
	public class MessageGodBoxWindowFabric : BaseObjectFabric<UIWindowBase>
	{
		public MessageGodBoxWindowFabric() : base(true, true)
		{
		}
	}
}
