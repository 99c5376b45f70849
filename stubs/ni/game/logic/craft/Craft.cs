// Stand-in for the ni framework's crafting: a recipe turns its cost variables into its product variables, for levels from its minimum on, once opened.
using System.Collections.Generic;
using Gameplay;
using ni.events;
using ni.serialization;
using ni.utils.calc;
using ni.utils.str;

namespace ni.game.logic.craft
{
	public partial class CraftRecipe
	{
		private Str myName;
		private Str myType;
		private int myMinLevel;
		private bool myIsOpenByUser;
		private readonly List<CalcVarBase> myCost = new List<CalcVarBase>();
		private readonly List<CalcVarBase> myProduct = new List<CalcVarBase>();

		/// <summary>{ "name", "type", "minLevel", "opened", "cost": [{ "name", "value" }], "product": [...] }</summary>
		public static CraftRecipe loadFromJson(JsonSerializer json)
		{
			var recipe = new CraftRecipe
			{
				myName = json.getStr("name"),
				myType = json.getStr("type"),
				myMinLevel = json.getInt("minLevel", 0),
				myIsOpenByUser = json.getBool("opened", false)
			};
			readAmounts(json.getArray("cost"), recipe.myCost);
			readAmounts(json.getArray("product"), recipe.myProduct);
			return recipe;
		}

		private static void readAmounts(JsonSerializer.Array array, List<CalcVarBase> into)
		{
			for (int i = 0; array != null && i < array.size(); i++)
			{
				var item = array.getItem(i);
				into.Add(new CalcVarBase(item.getStr("name"), item.getInt("value", 1)));
			}
		}

		public Str getName()
		{
			return myName;
		}

		public Str getType()
		{
			return myType;
		}

		/// <summary>Each cost as a variable holding the amount needed.</summary>
		public List<CalcVarBase> getCraftCost()
		{
			return myCost;
		}

		/// <summary>Each product as a variable holding the amount made.</summary>
		public List<CalcVarBase> getCraftProduct()
		{
			return myProduct;
		}

		public void setIsOpenByUser(bool isOpen)
		{
			myIsOpenByUser = isOpen;
		}

		public bool isOpenByUser()
		{
			return myIsOpenByUser;
		}

		/// <summary>Open and allowed on this level.</summary>
		public bool isAvailable(int levelNum)
		{
			return myIsOpenByUser && levelNum >= myMinLevel;
		}

		/// <summary>The game's resources cover every cost.</summary>
		public bool canBeCompletedCraft()
		{
			foreach (var cost in myCost)
			{
				if (GameContext.gameVariableRegistry.getVariable(cost.getName()).getFloatValue() < cost.getFloatValue())
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>Pays the cost, adds the product and tells the game.</summary>
		public void completeCraft()
		{
			foreach (var cost in myCost)
			{
				GameContext.gameVariableRegistry.getVariable(cost.getName()).inc(-cost.getFloatValue());
			}
			foreach (var product in myProduct)
			{
				GameContext.gameVariableRegistry.getVariable(product.getName()).inc(product.getFloatValue());
			}
			GameContext.eventsManager.fireEvent(new CraftCompleteEvent(this));
		}
	}

	public partial class CraftCompleteEvent : AbstractEvent
	{
		public readonly CraftRecipe myCraftRecipe;

		public CraftCompleteEvent(CraftRecipe recipe)
		{
			myCraftRecipe = recipe;
		}
	}

	public partial class CraftRecipeOpenEvent : AbstractEvent
	{
		public readonly string myCraftRecipeName;

		public CraftRecipeOpenEvent(string craftRecipeName)
		{
			myCraftRecipeName = craftRecipeName;
		}
	}

	public partial class CraftRecipeTimeToUseEvent : AbstractEvent
	{
		public readonly CraftRecipe myCraftRecipe;

		public CraftRecipeTimeToUseEvent(CraftRecipe recipe)
		{
			myCraftRecipe = recipe;
		}
	}
}
