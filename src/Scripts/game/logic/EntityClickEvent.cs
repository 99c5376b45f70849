/*
 * Three event payloads for the events system. One carries a clicked entity, one carries a feature
 * and the action list to run on an entity, and one carries an entity object with the feature bound
 * to it. Each only stores its constructor arguments in public fields.
 */
using ni.collections;
using ni.entities;
using ni.events;
using ni.game.logic.actions;

namespace ni.game.logic.features
{
    public class EntityClickEvent : AbstractEvent
    {
        public readonly Entity myEntity;

        public EntityClickEvent(Entity entity)
        {
            myEntity = entity;
        }
    }

    public class DoActionsEvent : AbstractEvent
    {
        public FeatureBase feature;
        public ItemList<ActionBase> actions;
        public Entity entity;

        public DoActionsEvent(FeatureBase feature, ItemList<ActionBase> actions, Entity entity)
        {
            this.feature = feature;
            this.actions = actions;
            this.entity = entity;
        }
    }

    public class BindFeatureEvent : AbstractEvent
    {
        public readonly EntityObject myEntity;
        public readonly FeatureBase myFeature;

        public BindFeatureEvent(EntityObject entity, FeatureBase feature)
        {
            myEntity = entity;
            myFeature = feature;
        }
    }
}
