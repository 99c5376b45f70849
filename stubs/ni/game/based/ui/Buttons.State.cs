// Stand-in for the ni framework's mesh buttons, state part: the state set from outside and the listeners removed.
namespace ni.game.based.ui
{
	public partial class NIButtonBaseMesh
	{
		/// <summary>Sets the state; the state delegates hear of a change.</summary>
		public void setState(NIButtonStates state)
		{
			var previous = myState;
			myState = state;
			if (previous != state)
			{
				foreach (var handler in myStateDelegates.ToArray())
				{
					handler(previous, state);
				}
			}
		}

		public void removeAllListeners()
		{
			myListeners.Clear();
		}
	}
}
