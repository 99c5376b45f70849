// Stand-in for the ni framework's level transitions: one screen at a time, a window made by its registered fabric or a level read from its data; the screen before is destroyed.
using System;
using Gameplay;
using ni.game.logic;
using ni.serialization;
using ni.ui;
using ni.utils.str;

namespace ni.game.based
{
	public partial class LevelTransitionsController
	{
		private Type myLevelObjectType = typeof(LevelObject);
		private BaseObject myScreen;
		private EELevelObject myLevel;

		public static Str getLevelPath(int levelNum)
		{
			return Str.create("Data/Levels/level" + levelNum);
		}

		public void setLevelObjectType(Type type)
		{
			myLevelObjectType = type;
		}

		/// <summary>The level being played; null on a window screen.</summary>
		public EELevelObject getLevel()
		{
			return myLevel;
		}

		/// <summary>Replaces the screen: a path with a window fabric opens that window (UIWindowLoadedEvent), another path loads the level from its data (LevelLoadedEvent, onLoaded).</summary>
		public void loadLevelOrWindow(Str path, int levelNum)
		{
			unloadScreen();
			var window = GameContext.windowManager.openWindow(path);
			if (window != null)
			{
				myScreen = window;
				GameContext.eventsManager.fireEvent(new UIWindowLoadedEvent(path, (UIWindowBaseObject)window));
				return;
			}
			var data = JsonSerializer.createFromTextFile(path, true);
			if (data == null)
			{
				throw new ArgumentException("No level data " + path);
			}
			var level = (EELevelObject)BaseObject.createObject(myLevelObjectType, null, true, false);
			level.name = "Level" + levelNum;
			level.unSerialize(data);
			myScreen = level;
			myLevel = level;
			GameContext.eventsManager.fireEvent(new LevelLoadedEvent(level));
			level.onLoaded();
		}

		private void unloadScreen()
		{
			if (myScreen == null)
			{
				return;
			}
			var wasLevel = myLevel != null;
			myScreen.destroy();
			myScreen = null;
			myLevel = null;
			if (wasLevel)
			{
				GameContext.eventsManager.fireEvent(new LevelUnLoadedEvent());
			}
		}

		/// <summary>The screen lights up from black: no renderer, nothing to fade.</summary>
		public void createUnshadingTween(float duration)
		{
		}

		public void fadingOn()
		{
		}
	}
}
