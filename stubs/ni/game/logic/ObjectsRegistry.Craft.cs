// Stand-in for the ni framework's object registry, craft and descriptor part: the craft recipes (loaded from data, found by name and type) and descriptors by name with their icons.
using System.Collections.Generic;
using ni.game.logic.craft;
using ni.serialization;
using ni.utils.str;

namespace ni.game.logic
{
	public partial class GameObjectDescriptor
	{
		private Str myIconName;

		/// <summary>The object's icon ("icon" in its data; its mesh without one).</summary>
		public Str getIconName()
		{
			return myIconName ?? myMesh;
		}
	}

	public partial class ObjectsRegistry
	{
		private readonly List<CraftRecipe> myCraftRecipes = new List<CraftRecipe>();

		/// <summary>Adds the recipes of the data (see CraftRecipe.loadFromJson); a recipe of the same name is replaced.</summary>
		public void loadCraftRecipes(JsonSerializer.Array recipes)
		{
			for (int i = 0; recipes != null && i < recipes.size(); i++)
			{
				var recipe = CraftRecipe.loadFromJson(recipes.getItem(i));
				myCraftRecipes.RemoveAll(old => old.getName() == recipe.getName());
				myCraftRecipes.Add(recipe);
			}
		}

		public List<CraftRecipe> getCraftRecipes()
		{
			return myCraftRecipes;
		}

		/// <summary>The recipe of that name, or null.</summary>
		public CraftRecipe getCraftRecipeByName(Str name)
		{
			return myCraftRecipes.Find(recipe => recipe.getName() == name);
		}

		public List<CraftRecipe> getCraftRecipesByType(Str type)
		{
			return myCraftRecipes.FindAll(recipe => recipe.getType() == type);
		}

		/// <summary>Some recipe of the type is open and allowed on the level.</summary>
		public bool isAnyCraftRecipeAvailable(Str type, int levelNum)
		{
			return myCraftRecipes.Exists(recipe => recipe.getType() == type && recipe.isAvailable(levelNum));
		}

		/// <summary>The descriptor of that name, or null.</summary>
		public GameObjectDescriptor getDescriptor(Str name)
		{
			foreach (var descriptor in myDescriptors.Values)
			{
				if (descriptor.getName() == name)
				{
					return descriptor;
				}
			}
			return null;
		}
	}
}
