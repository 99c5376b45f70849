// Stand-in for the ni framework's variable listener: holds the handlers that undo its subscriptions, run once on release.
using System.Collections.Generic;
using ni.events;

namespace ni.utils.calc
{
	public partial class VarListener
	{
		private readonly List<HookHandler> myHandlers = new List<HookHandler>();

		public VarListener(HookHandler handler)
		{
			if (handler != null)
			{
				myHandlers.Add(handler);
			}
		}

		public void addHandler(HookHandler handler)
		{
			myHandlers.Add(handler);
		}

		/// <summary>Runs and forgets the handlers.</summary>
		public void release()
		{
			var handlers = myHandlers.ToArray();
			myHandlers.Clear();
			foreach (var handler in handlers)
			{
				handler();
			}
		}
	}
}
