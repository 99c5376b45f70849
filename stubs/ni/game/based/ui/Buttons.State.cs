// Stand-in for the ni framework's mesh buttons, state part: the state set from outside and the listeners removed.
namespace ni.game.based.ui
{
	public partial class NIButtonBaseMesh
	{
		public void setState(NIButtonStates state)
		{
			myState = state;
		}

		public void removeAllListeners()
		{
			myListeners.Clear();
		}
	}
}
