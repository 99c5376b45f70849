using ni.game.logic;
using ni.game.logic.actions;
using ni.game.logic.features;
using ni.game.spots;
using ni.serialization;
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

        public override void process(FeatureBase feature, d.Entity entity, b.ActionCallback complete)
        {
            base.process(feature, entity, complete);
            if (checkAllConditions(entity))
            {
                e.DotComponent component = entity.getComponent<e.DotComponent>(e.DotComponent.typeId);
                e.BlackboardComponent blackboardComponent = entity.getComponent<e.BlackboardComponent>(e.BlackboardComponent.typeId);

                C.EntityCollection<Dot> dotsInside = component.getDots();
                for (int i = 0; i < dotsInside.getCount(); i++)
                {
                    Vector3 pos = e.DotComponent.getDotWorldPosition(entity, dotsInside.get(i).myData);

                    blackboardComponent.blackboard.setParameter(Str.create(dotsInside.get(i).myData.String + SystemStrings.str_position.String), pos);
                }

            }

            complete();
        }
    }
}
