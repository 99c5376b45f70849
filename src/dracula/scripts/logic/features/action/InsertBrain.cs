/*
 * Gives the entity a brain that starts at the task named in "startBrainTask", skipping the insert
 * when that name is null or empty, and then completes immediately; conditions are not checked.
 */
using ni.ai;
using ni.entities;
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
	public class InsertBrain : ActionBase
	{
		ni.utils.str.Str myStartBrainTask;

		public override void loadFromJson(JsonSerializer json)
		{
			base.loadFromJson(json);
			myStartBrainTask = json.getStr("startBrainTask");
		}

		public override ActionBase createInstance()
		{
			return new InsertBrain();
		}

		public override void process(FeatureBase feature, Entity entity, ActionCallback complete)
		{
			base.process(feature, entity, complete);
			if (!Str.isNullOrEmpty(myStartBrainTask))
			{
				UnitsManager.insertBrain(entity, BrainFactory.getBrainTaskByTaskName(myStartBrainTask));
			}
			complete();
		}
	}
}
