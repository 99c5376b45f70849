/*
 * Holds its callback until a TriggerCompletedEvent arrives whose trigger action equals the
 * configured "event". The listener removes itself on the match. If the entity's animator is
 * destroyed first, its destroy handler removes the listener, and the callback never runs.
 */
using Gameplay;
using ni.entities;
using ni.events;
using ni.game.logic;
using ni.game.logic.actions;
using ni.game.logic.features;
using ni.serialization;
using ni.timing;
using ni.utils.str;

namespace dracula.logic.features
{
    public class WaitEventAction : ActionBase
    {
	    private static readonly Str str_waitEvent = Str.create("waitEvent");
		private Str myEvent;


        public override void loadFromJson(JsonSerializer json)
		{
			base.loadFromJson(json);
			myEvent = json.getStr("event");
		}

		public override ActionBase createInstance()
		{
			return new WaitEventAction();
		}

		public override void process(FeatureBase feature, Entity entity, ActionCallback complete)
		{
			base.process(feature, entity, complete);
			BlackboardComponent blackboardComponent = entity.getComponent<BlackboardComponent>(BlackboardComponent.typeId);
			// A listener already stored under "waitEvent" in the blackboard is removed before a
			// new one is registered.
			IListenerHolder listener = blackboardComponent.blackboard.getParameter(str_waitEvent) as IListenerHolder;
			if (listener != null)
			{
				listener.unlisten();
			}
			listener = GameContext.eventsManager.registerListener<TriggerCompletedEvent>(evt =>
			{
				// Other trigger events are ignored, and the listener stays registered.
				if (evt.TRIGGER_ACTION.Equals(myEvent.String))
				{
					listener.unlisten();
					complete();
				}
			});
			entity.getComponent<EntityView>(EntityView.typeId).getAnimator().addDestroyHandler(new HookHandler(delegate
			{
				listener.unlisten();
				listener = null;
			}));
		}
	}
}
