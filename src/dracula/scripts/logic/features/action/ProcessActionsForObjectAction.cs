/*
 * Runs a nested list of actions, loaded from the "actions" array, on every entity that carries the
 * target role. The conditions gate the run. When they fail, or when no entity has the role, the
 * callback fires straight away.
 */
using System.Collections.Generic;
using Gameplay;
using ni.collections;
using ni.entities;
using ni.game.based;
using ni.game.logic.actions;
using ni.game.logic.features;
using ni.serialization;
using ni.timing;
using ni.utils;
using ni.utils.str;

namespace dracula.logic.features
{
    public class ProcessActionsForObjectAction : ActionBase
    {
        private Str myTargetRole;
		/// <summary>
		/// Filled once by loadFromJson through ActionFabric; the same action instances run for each
		/// matching entity.
		/// </summary>
		private ItemList<ActionBase> myActions = new ItemList<ActionBase>(8);

		public override void loadFromJson(JsonSerializer json)
		{
			base.loadFromJson(json);
			myTargetRole = json.getStr("role", Str.Empty);
			JsonSerializer.Array actions = json.getArray("actions");
			if (actions != null)
			{
				for (int i = 0; i < actions.size(); i++)
				{
					JsonSerializer actionJson = actions.getItem(i);
					myActions.add(ActionFabric.loadFromJson(actionJson));
				}
			}
		}


		public override ActionBase createInstance()
		{
			return new ProcessActionsForObjectAction();
		}

		public override void process(FeatureBase feature, Entity entity, ActionCallback complete)
		{
			base.process(feature, entity, complete);
            if (checkAllConditions(entity))
            {
                List<Entity> entities = GameContext.objectsManager.getEntitiesWithRole(myTargetRole);

                if (entities == null || entities.Count == 0)
                {
                    complete();
                    return;
                }

                for (int i = 0; i < entities.Count; i++)
                {
                    // The same completion callback goes to each entity's run, so with three
                    // matching entities it is handed on three times.
                    processAllActions(feature, myActions, entities[i], complete);
                }
            }
            else
            {
                complete();
            }
        }
    }
}
