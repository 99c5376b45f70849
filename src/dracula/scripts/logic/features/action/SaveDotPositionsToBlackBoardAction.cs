/*
 * Records the world position of every dot on an entity in its blackboard, one parameter per dot,
 * so later actions can look the positions up by name. When the conditions pass, the entity needs
 * both a DotComponent and a BlackboardComponent.
 */
using ni.collections;
using ni.entities;
using ni.game.logic;
using ni.game.logic.actions;
using ni.game.logic.features;
using ni.game.spots;
using ni.serialization;
using ni.timing;
using ni.utils;
using ni.utils.str;
using UnityEngine;

namespace dracula.logic.features
{
    public class SaveDotPositionsToBlackBoardAction : ActionBase
    {
        public override ActionBase createInstance()
        {
            return new SaveDotPositionsToBlackBoardAction();
        }

        public override void process(FeatureBase feature, Entity entity, ActionCallback complete)
        {
            base.process(feature, entity, complete);
            if (checkAllConditions(entity))
            {
                DotComponent component = entity.getComponent<DotComponent>(DotComponent.typeId);
                BlackboardComponent blackboardComponent = entity.getComponent<BlackboardComponent>(BlackboardComponent.typeId);

                EntityCollection<Dot> dotsInside = component.getDots();
                for (int i = 0; i < dotsInside.getCount(); i++)
                {
                    Vector3 pos = DotComponent.getDotWorldPosition(entity, dotsInside.get(i).myData);

                    // The key is the dot's name followed by the text of
                    // SystemStrings.str_position; a later dot with the same name overwrites the
                    // earlier entry.
                    blackboardComponent.blackboard.setParameter(Str.create(dotsInside.get(i).myData.String + SystemStrings.str_position.String), pos);
                }

            }

            complete();
        }
    }
}
