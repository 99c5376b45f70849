// Stand-in for the ni framework's level object, structure part: the level's structure prepared from data (empty without data), as the level editor does.
using System;
using ni.serialization;

namespace ni.game.based
{
	public partial class LevelObject
	{
		/// <summary>Rebuilds the level from the data: what it does not give is empty (level 0, no strings, no star times).</summary>
		public void prepareStructure(JsonSerializer structure)
		{
			myLevelNum = 0;
			Array.Clear(myStarsTimes, 0, myStarsTimes.Length);
			myLevelStrings.Clear();
			_unSerializeImpl(structure ?? new JsonSerializer(), false);
		}

		public virtual void prepareForEditor(int xSize, int ySize)
		{
			prepareStructure(null);
		}
	}
}
