/*
 * Completes every user-opened craft recipe that can be finished now and announces each one with an
 * event. The event carries the recipe's cost and product as pairs of name and whole-number amount,
 * and the action completes after the loop.
 */
using Gameplay;
using ni.entities;
using ni.game.logic.actions;
using ni.game.logic.features;
using ni.timing;
using ni.utils.str;

namespace dracula.logic.actions
{
	using ni.utils;

	/// <summary>"checkCraft": each craft whose cost is there is done; what it cost and made goes out in a CheckCraftActionEvent.</summary>
	public class CheckCraftAction : ActionBase
	{
		public override ActionBase createInstance()
		{
			return new CheckCraftAction();
		}

		public override void process(FeatureBase feature, Entity entity, ActionCallback complete)
		{
			foreach (var recipe in GameContext.objectsManager.getCraftRecipes())
			{
				if (recipe.isOpenByUser() && recipe.canBeCompletedCraft())
				{
					// Amounts are truncated to int, so 2.9 becomes 2; both lists are built before
					// completeCraft runs.
					var cost = recipe.getCraftCost().ConvertAll(v => new Pair<Str, int>(v.getName(), (int)v.getFloatValue()));
					var result = recipe.getCraftProduct().ConvertAll(v => new Pair<Str, int>(v.getName(), (int)v.getFloatValue()));
					recipe.completeCraft();
					GameContext.eventsManager.fireEvent(new CheckCraftActionEvent(cost, result));
				}
			}
			complete();
		}
	}
}
