/*
 * Sets up a worker pool for a role. It registers a factory with the objects manager that builds a
 * running worker with the runToWork brain. It then registers with the work queue how many workers
 * of that role exist. It does not check its conditions and always completes at once.
 */
using Gameplay;
using ni.ai;
using ni.animation.mesh;
using ni.entities;
using ni.events;
using ni.game.based;
using ni.game.gameresources.events;
using ni.game.logic;
using ni.game.logic.actions;
using ni.game.logic.features;
using ni.game.logic.workqueue;
using ni.game.units;
using ni.serialization;
using ni.timing;
using ni.utils;
using ni.utils.str;

namespace dracula.logic.features
{
	public class CreateBaseOfWorker : ActionBase
	{
		Str myActorRole = Str.Empty;
		private int myActorCount;

		public override void loadFromJson(JsonSerializer json)
		{
			base.loadFromJson(json);
			myActorRole = json.getStr("actorRole");
			myActorCount = json.getInt("actorCount", 20);
		}

		public override ActionBase createInstance()
		{
			return new CreateBaseOfWorker();
		}

		public override void process(FeatureBase feature, Entity entity, ActionCallback complete)
		{
			base.process(feature, entity, complete);
			// The delegate runs later, whenever the objects manager spawns this role, not during
			// process.
			GameContext.objectsManager.registerRoleFabric(myActorRole, delegate
			{
				Entity entityForAnimator = EELevelObject.createEntityForAnimator(myActorRole, SystemStrings.str_run0);
				UnitsManager.insertBrain(entityForAnimator, BrainFactory.getBrainTaskByTaskName(SystemStrings.str_runToWork));
				entityForAnimator.getComponent<EntityView>(EntityView.typeId).getAnimator().setSequence(SystemStrings.str_run0, SequenceSwitchType.Normal);
				return entityForAnimator;
			});
			// A game variable named after the role overrides the JSON "actorCount", which defaults
			// to 20. Its value is truncated to int, so 3.7 registers 3 workers.
			ni.utils.calc.CalcVarBase calcVarBase = GameContext.gameVariableRegistry.tryGetVariable(myActorRole);
			if (calcVarBase != null)
			{
				UnitWorkQueue.registerWorkersAmount(myActorRole, (int)calcVarBase.getValue());
			}
			else
			{
				UnitWorkQueue.registerWorkersAmount(myActorRole, myActorCount);
			}
			GameContext.eventsManager.fireEvent(new ActionEvent("registerWorkerRole"));
			complete();
		}
	}
}
