// Stand-in for the ni framework's features: a feature loads its actions, cost, conditions, min level and switch variable from JSON, binds to entities and runs its actions when they can be paid.
using System.Collections.Generic;
using Gameplay;
using ni.collections;
using ni.entities;
using ni.game.logic.actions;
using ni.serialization;
using ni.timing;
using ni.utils.calc;
using ni.utils.str;

namespace ni.game.logic.features
{
	public delegate bool ClickConditionHook(Entity entity, FeatureBase feature, bool allConditionsCheckState);

	public partial class FeatureBase
	{
		/// <summary>The game's last word on whether a click may run a feature's actions.</summary>
		public static ClickConditionHook myClickConditionHook;

		private Str myName;
		private string myPresentationName;
		private int myMinLevel;
		private Str mySwitchVar;
		protected readonly ItemList<ActionBase> myActions = new ItemList<ActionBase>(8);
		private readonly List<CalcVarBase> myCost = new List<CalcVarBase>();
		private readonly Dictionary<CalcVarBase, Str> myCostVars = new Dictionary<CalcVarBase, Str>();
		private readonly ConditionBlock myConditions = new ConditionBlock();

		/// <summary>Reads "name", "icon", "onClick", "presentationName", "minLevel", "switchVar", "actions", "cost": [{"name", "value", "var"}] and "conditions".</summary>
		public virtual void loadFromJson(JsonSerializer json)
		{
			myName = json.getStr("name");
			myIconName = json.getStr("icon", myName);
			myIsOnClick = json.getBool("onClick");
			myPresentationName = json.getString("presentationName");
			myMinLevel = json.getInt("minLevel", 0);
			mySwitchVar = json.getStr("switchVar");
			var actions = json.getArray("actions");
			for (int i = 0; actions != null && i < actions.size(); i++)
			{
				myActions.add(ActionFabric.loadFromJson(actions.getItem(i)));
			}
			var cost = json.getArray("cost");
			for (int i = 0; cost != null && i < cost.size(); i++)
			{
				var item = cost.getItem(i);
				var price = new CalcVarBase(item.getStr("name"), item.getInt("value"));
				myCost.Add(price);
				if (item.has("var"))
				{
					myCostVars[price] = item.getStr("var");
				}
			}
			ActionBase.loadConditions(json, myConditions);
		}

		public Str getName()
		{
			return myName;
		}

		public string getPresentationName()
		{
			return myPresentationName;
		}

		public int getMinLevel()
		{
			return myMinLevel;
		}

		/// <summary>True without a switch variable, else while that variable is not 0.</summary>
		public bool checkSwitchVar()
		{
			return Str.isNullOrEmpty(mySwitchVar) || GameContext.gameVariableRegistry.getVariable(mySwitchVar).getFloatValue() != 0;
		}

		/// <summary>Cost items that name a variable take their amount from it.</summary>
		public void updateCostFromVar()
		{
			foreach (var pair in myCostVars)
			{
				pair.Key.setValue(GameContext.gameVariableRegistry.getVariable(pair.Value).getValue());
			}
		}

		public virtual List<ActionBase> getActionsByType(Str actionType)
		{
			var result = new List<ActionBase>();
			foreach (var action in myActions)
			{
				if (action.getType() == actionType)
				{
					result.Add(action);
				}
			}
			return result;
		}

		/// <summary>The cost can be paid from the game variables and the conditions hold.</summary>
		public bool canDoActions(Entity entity = null)
		{
			foreach (var price in myCost)
			{
				if (GameContext.gameVariableRegistry.getVariable(price.getName()).getFloatValue() < price.getFloatValue())
				{
					return false;
				}
			}
			return myConditions.checkAllConditions();
		}

		public virtual void bind(Entity entity)
		{
		}

		/// <summary>Ends the behaviours the feature started on the entity.</summary>
		public virtual void unbind(Entity entity)
		{
			entity.getComponent<DescriptorComponent>(DescriptorComponent.typeId)?.removeBehaviours(this);
		}

		/// <summary>When the actions can be done (and the click hook agrees), pays the cost and runs them in order, then completed.</summary>
		public virtual void doActions(Entity entity, ActionCallback completed = null)
		{
			bool canDo = canDoActions(entity);
			if (myClickConditionHook != null)
			{
				canDo = myClickConditionHook(entity, this, canDo);
			}
			if (!canDo)
			{
				return;
			}
			foreach (var price in myCost)
			{
				GameContext.gameVariableRegistry.getVariable(price.getName()).inc(-(int)price.getFloatValue());
			}
			runPaidActions(entity, completed);
		}
	}

	/// <summary>A worker's job; its "returnedToBase" feature runs when the worker is back.</summary>
	public partial class ActorWorkFeature : FeatureBase
	{
		private FeatureBase myReturnedToBaseFeature;
		private FeatureBase myWorkCompletedFeature;

		public override void loadFromJson(JsonSerializer json)
		{
			base.loadFromJson(json);
			var returned = json.getObject("returnedToBase");
			myReturnedToBaseFeature = returned == null ? null : FeatureFabric.loadFromJson(returned);
			myActorRole = json.getStr("actorRole", SystemStrings.str_worker);
			var completed = json.getObject("workCompleted");
			myWorkCompletedFeature = completed == null ? null : FeatureFabric.loadFromJson(completed);
		}

		public FeatureBase getReturnedToBaseFeature()
		{
			return myReturnedToBaseFeature;
		}
	}

	public partial class BuyObjectFeature : FeatureBase
	{
	}

	public partial class ProductionFeature : FeatureBase
	{
	}

	public partial class WorkerBaseFeature : FeatureBase
	{
	}

	public partial class AutoCheckCostFeature : FeatureBase
	{
	}

	public partial class CheckDistanceFeature : FeatureBase
	{
	}

	public partial class PatrolFeature : FeatureBase
	{
	}

	public partial class ReturnToBaseFeature : FeatureBase
	{
	}
}
