/*
 * Runs the feature's actions on an entity when a TriggerCompletedEvent with a matching trigger
 * action arrives. bind registers a listener with the events manager and keeps its holder on the
 * entity's blackboard. A later bind or unbind can then find the holder and unlisten it.
 */
using ni.entities;
using ni.events;
using ni.serialization;
using Gameplay;

namespace ni.game.logic.features
{
    public class OnTriggerEventFeature : FeatureBase
    {
        private static readonly utils.str.Str str_OnTriggerEventFeatureData = utils.str.Str.create("AutoCheckCostFeatureData");
        private utils.str.Str myTriggerEvent;
        private bool myUnlistenAfterTrigger = true;

        public override void loadFromJson(JsonSerializer json)
        {
            base.loadFromJson(json);
            myTriggerEvent = json.getStr("event");
            // Defaults to true, so unless the JSON says otherwise the feature fires at most once
            // per bind.
            myUnlistenAfterTrigger = json.getBool("unlistenAfterTrigger", true);
        }

        public override void bind(Entity entity)
        {
            base.bind(entity);
            var blackboardComponent = entity.getComponent<BlackboardComponent>(BlackboardComponent.typeId);
            
            var listener = blackboardComponent.blackboard.getParameter(str_OnTriggerEventFeatureData) as IListenerHolder;
            // Unlistens a listener left from an earlier bind, so the entity does not end up with
            // two listeners.
            if (listener != null)
            {
                listener.unlisten();
            }
            
            blackboardComponent.blackboard.setParameter(str_OnTriggerEventFeatureData, 
                GameContext.eventsManager.registerListener<TriggerCompletedEvent>(evt =>
                {
                    // Compares the event's trigger action with the configured "event" string and
                    // ignores all other triggers.
                    if (evt.TRIGGER_ACTION.Equals(myTriggerEvent.String))
                    {
                        if (myUnlistenAfterTrigger)
                        {
                            // Reads the holder back from the blackboard, because the captured
                            // local still holds whatever was stored before this listener was
                            // registered.
                            listener = (IListenerHolder)blackboardComponent.blackboard.getParameter(str_OnTriggerEventFeatureData);
                            if (listener != null)
                            {
                                listener.unlisten();
                            }
                        }
                        
                        doActions(entity);
                    }
                }));
        }

        public override void unbind(Entity entity)
        {
            base.unbind(entity);
            var blackboardComponent = entity.getComponent<BlackboardComponent>(BlackboardComponent.typeId);
            var listener = blackboardComponent.blackboard.getParameter(str_OnTriggerEventFeatureData) as IListenerHolder;
            if (listener != null)
            {
                listener.unlisten();
                blackboardComponent.blackboard.deleteParameter(str_OnTriggerEventFeatureData);
            }
        }
    }
}
