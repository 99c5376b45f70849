/*
 * A feature that groups child features into a menu on an entity. loadFromJson builds the children
 * through FeatureFabric from the "featuresInMenu" array. bind refreshes each child's cost. When an
 * "upgradeIndicator" resource is configured and a valid upgrade child exists, bind also attaches
 * an indicator part that tracks whether that upgrade can be done. A click through doActions runs
 * no child actions; it fires a FeaturesMenuEvent carrying this feature and the entity, and
 * getValidFeatures lists the children open at the current level.
 */
using System.Collections.Generic;
using ni.animation;
using ni.animation.mesh;
using ni.collections;
using ni.entities;
using ni.game.based;
using ni.game.logic.actions;
using ni.serialization;
using ni.timing;
using UnityEngine;
using Gameplay;

namespace ni.game.logic.features
{
    public class FeaturesMenuFeature : FeatureBase
    {
        /// <summary>
        /// Child features in JSON order. Only loadFromJson fills this list, and getFeaturesInMenu
        /// returns it by reference.
        /// </summary>
        private readonly ItemList<FeatureBase> myFeaturesInMenu = new ItemList<FeatureBase>(8);

        private utils.str.Str upgradeIndicator;
        
        public ItemList<FeatureBase> getFeaturesInMenu()
        {
            return myFeaturesInMenu;
        }
        
        /// <summary>
        /// Presentation name that marks the upgrade entry among the children.
        /// </summary>
        private static readonly string str_upgrade = "%action_upgrade%";

        /// <summary>
        /// Collects the matching actions of every child, in child order. The menu adds none of its
        /// own here, because this override does not call the base.
        /// </summary>
        public override List<ActionBase> getActionsByType(utils.str.Str actionType)
        {
            var result = new List<ActionBase>();
            for (int i = 0; i < myFeaturesInMenu.size(); i++)
            {
                result.AddRange(myFeaturesInMenu.get(i).getActionsByType(actionType));
            }
            return result;
        }

        /// <summary>
        /// A child is valid when its minimum level is at or below the current level number and its
        /// switch variable check passes. For example, a child with minimum level 3 is left out on
        /// level 2.
        /// </summary>
        public List<FeatureBase> getValidFeatures()
        {
            var result = new List<FeatureBase>();
            for (int i = 0; i < myFeaturesInMenu.size(); i++)
            {
                var feature = myFeaturesInMenu.get(i);
                if (feature.getMinLevel() <= LevelObject.getLevelObject().getLevelNum() && feature.checkSwitchVar())
                {
                    result.Add(feature);
                }
            }
            return result;
        }

        /// <summary>
        /// Uses the same validity test as getValidFeatures. Since the loop does not stop at a
        /// match, it returns the last valid child with the upgrade presentation name, or null if
        /// there is none.
        /// </summary>
        public FeatureBase getUpgradeFeature()
        {
            FeatureBase upgradeFeature = null;
            for (int i = 0; i < myFeaturesInMenu.size(); i++)
            {
                var feature = myFeaturesInMenu.get(i);
                if (feature.getMinLevel() <= LevelObject.getLevelObject().getLevelNum() && feature.checkSwitchVar())
                {
                    if (feature.getPresentationName() == str_upgrade)
                    {
                        upgradeFeature = feature;
                    }
                }
            }
            return upgradeFeature;
        }
        
        public override void loadFromJson(JsonSerializer json)
        {
            base.loadFromJson(json);
            upgradeIndicator = json.getStr("upgradeIndicator");
            
            var featuresInMenu = json.getArray("featuresInMenu");
            if (featuresInMenu != null)
            {
                for (var i = 0; i < featuresInMenu.size(); i++)
                {
                    var featureJson = featuresInMenu.getItem(i);
                    myFeaturesInMenu.add(FeatureFabric.loadFromJson(featureJson));
                }
            }
        }

        public override void bind(Entity entity)
        {
            base.bind(entity);

            for (int i = 0; i < myFeaturesInMenu.size(); i++)
            {
                var feature = myFeaturesInMenu.get(i);
                feature.updateCostFromVar();
            }

            // The indicator is set up only when a resource name is configured and a valid upgrade
            // child exists at bind time. Otherwise nothing is attached or polled.
            if (!utils.str.Str.isNullOrEmpty(upgradeIndicator))
            {
                var feature = getUpgradeFeature();
                if (feature != null)
                {
                    var component = entity.getComponent<DescriptorComponent>(DescriptorComponent.typeId);
                    setupUpgradeIndicator(entity, component, () =>
                    {
                        return feature.canDoActions(null);
                    });
                }
            }
        }

        public override void doActions(Entity entity, ActionCallback completed = null)
        {
            // The menu event fires only while the blackboard has no acceptedForWork parameter and
            // no clickActionsDisabled key.
            var blackboardComponent = entity.getComponent<BlackboardComponent>(BlackboardComponent.typeId);
            
            var work = blackboardComponent.blackboard.getParameter(SystemStrings.str_acceptedForWork);
            if (work == null && !blackboardComponent.blackboard.containsKey(SystemStrings.str_clickActionsDisabled))
            {
                GameContext.eventsManager.fireEvent<FeaturesMenuEvent>(new FeaturesMenuEvent(this, entity, true));
            }
        }

        /// <summary>
        /// Creates the indicator animator, starts it in idle0 and attaches it as an indicator part
        /// at zero offset. A job named updateBuildingIndicator, added with a 350 delay, shows idle1
        /// when the condition holds and idle0 when it does not. The teardown registered on the
        /// descriptor removes the job and the part, then destroys the indicator on a zero-delay
        /// job, skipping the destroy if the indicator is no longer alive.
        /// </summary>
        private void setupUpgradeIndicator(Entity entity, DescriptorComponent gameObjectDescriptorComponent, ConditionDelegate condition)
        {
            MeshAnimator indicator = (MeshAnimator)AnimatorRegistry.createFromResource(upgradeIndicator, true);
            indicator.setSequence(SystemStrings.str_idle0, SequenceSwitchType.Normal);
            
            var baseObjectComponent = entity.getComponent<BaseObjectComponent>(BaseObjectComponent.typeId);
            var baseObject = baseObjectComponent.getBaseObject();
            baseObject.addPart(SystemStrings.str_indicator, indicator, Vector3.zero, PartTypeEnum.indicator, true);
            
            var job = GameContext.gameplayJobManager.addDelayed(350, () =>
            {
                if (condition())
                {
                    indicator.setSequence(SystemStrings.str_idle1);
                }
                else
                {
                    indicator.setSequence(SystemStrings.str_idle0);
                }
            }, "updateBuildingIndicator", true);

            gameObjectDescriptorComponent.addBehaviour(this, () =>
            {
                GameContext.gameplayJobManager.removeJob(job);
                baseObject.removePart(indicator);
                GameContext.gameplayJobManager.addDelayed(0, () => { if (indicator.isAlive()) { indicator.destroy(); }}, "destroy indicator");
            });
        }
    }
    
    public class FeaturesMenuEvent : ni.events.AbstractEvent
    {
        public FeaturesMenuFeature myFeaturesMenuFeature;
        public Entity myEntity;
        public bool myIsShow;

        public FeaturesMenuEvent(FeaturesMenuFeature featuresMenuFeature, Entity entity, bool isShow)
        {
            myFeaturesMenuFeature = featuresMenuFeature;
            myEntity = entity;
            myIsShow = isShow;
        }
    }
}
