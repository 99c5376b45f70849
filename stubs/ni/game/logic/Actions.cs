// Stand-in for the ni framework's actions: an action loads its type, object name and variable conditions from JSON; the fabric builds registered types; changeVariables adds to variables.
using System;
using System.Collections.Generic;
using Gameplay;
using ni.collections;
using ni.entities;
using ni.game.logic.features;
using ni.serialization;
using ni.timing;
using ni.utils.calc;
using ni.utils.str;

namespace ni.game.logic.actions
{
	public partial class ActionBase
	{
		private Str myType;
		protected Str myObjName;
		private readonly ConditionBlock myConditions = new ConditionBlock();

		public Str getType()
		{
			return myType;
		}

		public virtual ActionBase createInstance()
		{
			return new ActionBase();
		}

		public virtual void loadFromJson(JsonSerializer json)
		{
			myType = json.getStr("type");
			myObjName = json.getStr("objName");
			loadConditions(json, myConditions);
		}

		/// <summary>Reads "conditions": [{"var", "op" (&lt; &lt;= == != &gt;= &gt;), "value"}] on the game variables into the block.</summary>
		internal static void loadConditions(JsonSerializer json, ConditionBlock block)
		{
			var conditions = json.getArray("conditions");
			for (int i = 0; conditions != null && i < conditions.size(); i++)
			{
				var item = conditions.getItem(i);
				var name = item.getStr("var");
				var op = item.getString("op", ">=");
				var value = item.getFloat("value");
				new Condition(block, () =>
				{
					int sign = GameContext.gameVariableRegistry.getVariable(name).getFloatValue().CompareTo(value);
					switch (op)
					{
						case "<": return sign < 0;
						case "<=": return sign <= 0;
						case "==": return sign == 0;
						case "!=": return sign != 0;
						case ">": return sign > 0;
						default: return sign >= 0;
					}
				});
			}
		}

		public bool checkAllConditions(Entity entity)
		{
			return myConditions.checkAllConditions();
		}

		/// <summary>Runs the action on the entity; complete is called when it is done (the subclasses call it).</summary>
		public virtual void process(FeatureBase feature, Entity entity, ActionCallback complete)
		{
		}

		/// <summary>Runs the actions one after another, each when the one before completed, then complete.</summary>
		protected void processAllActions(FeatureBase feature, ItemList<ActionBase> actions, Entity entity, ActionCallback complete)
		{
			runActions(feature, actions, 0, entity, complete);
		}

		internal static void runActions(FeatureBase feature, ItemList<ActionBase> actions, int index, Entity entity, ActionCallback complete)
		{
			if (index >= actions.size())
			{
				complete?.Invoke();
				return;
			}
			actions.get(index).process(feature, entity, () => runActions(feature, actions, index + 1, entity, complete));
		}
	}

	public static partial class ActionFabric
	{
		private static readonly LookupTable<Str, ActionBase> myActions = new LookupTable<Str, ActionBase>();

		static ActionFabric()
		{
			registerAction(SystemStrings.str_changeVariables, new ChangeVariablesAction());
			registerAction(Str.create("fireTrigger"), new FireTriggerAction());
		}

		public static void registerAction(Str name, ActionBase prototype)
		{
			myActions.set(name, prototype);
		}

		/// <summary>A new action of the JSON's "type", loaded from the JSON.</summary>
		public static ActionBase loadFromJson(JsonSerializer json)
		{
			var prototype = myActions.get(json.getStr("type"));
			if (prototype == null)
			{
				throw new InvalidOperationException("No action registered for type " + json.getString("type"));
			}
			var action = prototype.createInstance();
			action.loadFromJson(json);
			return action;
		}
	}

	/// <summary>"variables": [{"name", "value"}]: adds each value to the game variable of that name.</summary>
	public partial class ChangeVariablesAction : ActionBase
	{
		public readonly List<CalcVarBase> myVariables = new List<CalcVarBase>();

		public override ActionBase createInstance()
		{
			return new ChangeVariablesAction();
		}

		public override void loadFromJson(JsonSerializer json)
		{
			base.loadFromJson(json);
			var variables = json.getArray("variables");
			for (int i = 0; variables != null && i < variables.size(); i++)
			{
				addVariable(variables.getItem(i));
			}
		}

		public List<CalcVarBase> getVariables()
		{
			return myVariables;
		}

		public override void process(FeatureBase feature, Entity entity, ActionCallback complete)
		{
			base.process(feature, entity, complete);
			if (checkAllConditions(entity))
			{
				foreach (var change in myVariables)
				{
					GameContext.gameVariableRegistry.getVariable(change.getName()).inc(amount(change));
				}
			}
			complete();
		}
	}
}
