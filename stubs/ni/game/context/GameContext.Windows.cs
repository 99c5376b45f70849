// Stand-in for the ni framework's GameContext, windows part: the window manager, the gameplay modes (difficulties) and the objects kept in the scene.
using System.Collections.Generic;
using ni.game.based;
using ni.ui;
using ni.utils.str;

namespace Gameplay
{
	public static partial class GameContext
	{
		private class GameplayMode
		{
			public Str name;
			public bool isSurvival;
			public bool hasTutorials;
		}

		public static WindowsManager windowManager = new WindowsManager();

		private static readonly List<GameplayMode> myGameplayModes = new List<GameplayMode>();
		private static int myGameplayModeIndex;
		private static readonly List<BaseObject> mySceneObjects = new List<BaseObject>();

		/// <summary>Defines gameplay mode number index: survival modes count the time; tutorials play in modes that have them.</summary>
		public static void setDifficulty(int index, Str name, bool isSurvival, bool hasTutorials)
		{
			while (myGameplayModes.Count <= index)
			{
				myGameplayModes.Add(new GameplayMode());
			}
			myGameplayModes[index] = new GameplayMode { name = name, isSurvival = isSurvival, hasTutorials = hasTutorials };
		}

		public static int getGameplayModeCount()
		{
			return myGameplayModes.Count;
		}

		public static Str getGameplayModeAt(int index)
		{
			return myGameplayModes[index].name;
		}

		public static int getGameplayModeIndex()
		{
			return myGameplayModeIndex;
		}

		public static Str getGameplayMode()
		{
			return myGameplayModes[myGameplayModeIndex].name;
		}

		public static void setGameplayMode(Str mode)
		{
			myGameplayModeIndex = myGameplayModes.FindIndex(m => m.name == mode);
		}

		public static bool isSurvivalMode()
		{
			return myGameplayModes[myGameplayModeIndex].isSurvival;
		}

		internal static bool hasTutorials()
		{
			return myGameplayModes[myGameplayModeIndex].hasTutorials;
		}

		/// <summary>Keeps an object in the scene (outside any window) until it is destroyed.</summary>
		public static void addObject(BaseObject obj)
		{
			mySceneObjects.Add(obj);
			obj.addDestroyHandler(() => mySceneObjects.Remove(obj));
		}
	}
}
