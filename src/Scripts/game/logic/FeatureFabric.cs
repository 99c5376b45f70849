/*
 * Builds features from JSON by name. A static table maps each name string to a factory delegate.
 * The static constructor fills it with the built-in features before first use, and
 * registerFeatureFabric can add more at run time. loadFromJson picks the factory by the JSON
 * "name" value, creates the instance and then lets that instance read its own settings.
 */
using ni.collections;
using ni.serialization;
using ni.game.logic.workqueue;

namespace ni.game.logic.features
{
    public static class FeatureFabric
    {
        private static readonly LookupTable<utils.str.Str, FeatureFabricDelegate> myFeaturesMap;

        static FeatureFabric()
        {
            myFeaturesMap = new LookupTable<utils.str.Str, FeatureFabricDelegate>();
            myFeaturesMap.set(SystemStrings.str_actorWork, () => { return new ActorWorkFeature(); });
            myFeaturesMap.set(SystemStrings.str_buyObject, () => { return new BuyObjectFeature(); });
            myFeaturesMap.set(SystemStrings.str_productionFeature, () => { return new ProductionFeature(); });
            myFeaturesMap.set(utils.str.Str.create("workerBase"), () => { return new WorkerBaseFeature(); });
            myFeaturesMap.set(utils.str.Str.create("idleAnimation"), () => { return new IdleAnimationFeature(); });
            myFeaturesMap.set(utils.str.Str.create("idleAnimationNew"), () => { return new IdleAnimationFeatureNew(); });
            myFeaturesMap.set(utils.str.Str.create("autoCheckCost"), () => { return new AutoCheckCostFeature(); });
            myFeaturesMap.set(utils.str.Str.create("onTriggerEvent"), () => { return new OnTriggerEventFeature(); });
            myFeaturesMap.set(utils.str.Str.create("checkDistance"), () => { return new CheckDistanceFeature(); });
            myFeaturesMap.set(utils.str.Str.create("patrol"), () => { return new PatrolFeature(); });
            myFeaturesMap.set(SystemStrings.str_featuresMenu, () => { return new FeaturesMenuFeature(); });
            myFeaturesMap.set(SystemStrings.str_returnedToBase, () => { return new ReturnToBaseFeature(); });
        }

        /// <summary>
        /// Stores the factory with the same set call the static constructor uses, so a registered
        /// name decides which type loadFromJson builds for it.
        /// </summary>
        public static void registerFeatureFabric(utils.str.Str name, FeatureFabricDelegate fabricMethod)
        {
            myFeaturesMap.set(name, fabricMethod);
        }

        public static FeatureBase loadFromJson(JsonSerializer featureJson)
        {
            FeatureBase feature;
            var name = featureJson.getStr("name");
            var value = myFeaturesMap.get(name);
            // A name with no factory falls back to a plain FeatureBase rather than failing. For
            // example, "patrol" yields a PatrolFeature and an unlisted name yields a FeatureBase.
            if (value != null)
            {
                feature = value();
            }
            else
            {
                feature = new FeatureBase();
            }
            // Settings are read only after the concrete type exists, so overrides such as
            // FeaturesMenuFeature.loadFromJson are the ones that run.
            feature.loadFromJson(featureJson);
            return feature;
        }

        public delegate FeatureBase FeatureFabricDelegate();
    }
}
