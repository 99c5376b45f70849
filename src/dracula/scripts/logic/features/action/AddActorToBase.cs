/*
 * Adds workers of a configured role to the base once the conditions pass. When no worker of that
 * role exists yet and a first-spawn variable is configured, it only increments that variable.
 * Otherwise it registers GameConfig.BoosterWorkerAdd more workers and announces the new count. The
 * completion callback runs in every case, including when the conditions fail.
 */
using Gameplay;
using ni.entities;
using ni.game.gameresources.events;
using ni.game.logic.actions;
using ni.game.logic.features;
using ni.game.logic.workqueue;
using ni.serialization;
using ni.timing;
using ni.utils;
using ni.utils.str;

namespace dracula.logic.actions
{
    public class AddActorToBase : ActionBase
    {
	    private Str myActorRole;
        private Str myFirstSpawnVar;

        public override ActionBase createInstance()
		{
			return new AddActorToBase();
		}

		public override void loadFromJson(JsonSerializer json)
		{
			base.loadFromJson(json);
            myActorRole = json.getStr("actorRole");
            myFirstSpawnVar = json.getStr("firstSpawnVar");
		}

		public override void process(FeatureBase feature, Entity entity, ActionCallback complete)
		{
			base.process(feature, entity, complete);
            if (checkAllConditions(entity))
            {
                if (UnitWorkQueue.getTotalWorkersCount(myActorRole) == 0 && myFirstSpawnVar != Str.Empty)
                {
                    GameContext.gameVariableRegistry.getVariable(myFirstSpawnVar).inc(1);
                }
                else
                {
                    UnitWorkQueue.registerWorkersAmount(myActorRole, GameConfig.BoosterWorkerAdd);
                    // The event carries the count read after registration, so listeners see the
                    // updated number of workers at the base.
                    GameContext.eventsManager.fireEvent(new WorkersAmountAtBaseChangedEvent(myActorRole, UnitWorkQueue.getWorkersAtBaseCount(myActorRole)));
                    GameContext.eventsManager.fireEvent(new ActionEvent("registerWorkerRole"));
                }
            }
            complete();
		}
	}
}
