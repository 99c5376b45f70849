// Stand-in for the ni framework's event hub: listeners registered by event type, dispatched synchronously; a holder unlistens and listens again.
using System;
using System.Collections.Generic;

namespace ni.events
{
	public delegate void HookHandler();

	public delegate void EventCallback<T>(T evt);

	public partial class AbstractEvent
	{
	}

	public interface IListenerHolder
	{
		void listen();
		void unlisten();
	}

	public partial class EventsManager
	{
		private class ListenerHolder : IListenerHolder
		{
			private readonly EventsManager myManager;
			internal readonly Type myType;
			internal readonly Action<AbstractEvent> myCallback;

			public ListenerHolder(EventsManager manager, Type type, Action<AbstractEvent> callback)
			{
				myManager = manager;
				myType = type;
				myCallback = callback;
			}

			public void listen()
			{
				if (!myManager.myListeners.Contains(this))
				{
					myManager.myListeners.Add(this);
				}
			}

			public void unlisten()
			{
				myManager.myListeners.Remove(this);
			}
		}

		private readonly List<ListenerHolder> myListeners = new List<ListenerHolder>();

		/// <summary>The callback gets every event of type T (and of its subclasses) fired from now on.</summary>
		public IListenerHolder registerListener<T>(EventCallback<T> callback) where T : AbstractEvent
		{
			var holder = new ListenerHolder(this, typeof(T), evt => callback((T)evt));
			holder.listen();
			return holder;
		}

		public void fireEvent<T>(T evt) where T : AbstractEvent
		{
			if (evt == null)
			{
				return;
			}
			var type = evt.GetType();
			foreach (var holder in myListeners.ToArray())
			{
				if (holder.myType.IsAssignableFrom(type) && myListeners.Contains(holder))
				{
					holder.myCallback(evt);
				}
			}
		}

	}
}

namespace ni.game.gameresources.events
{
	using ni.events;

	/// <summary>A button or trigger action, e.g. "GOTO_MAP" or "PLAY_LEVEL_1".</summary>
	public partial class ActionEvent : AbstractEvent
	{
		public readonly string ACTION;
		public readonly object myParameter;

		public ActionEvent(string action, object parameter = null)
		{
			ACTION = action;
			myParameter = parameter;
		}
	}
}

namespace ni.game.logic
{
	using ni.events;

	/// <summary>A named trigger of the game logic has fired, with its parameter.</summary>
	public partial class TriggerCompletedEvent : AbstractEvent
	{
		public readonly string TRIGGER_ACTION;
		public readonly object myParameter;

		public TriggerCompletedEvent(string triggerAction, object parameter = null)
		{
			TRIGGER_ACTION = triggerAction;
			myParameter = parameter;
		}
	}
}
