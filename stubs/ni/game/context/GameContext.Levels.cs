// Stand-in for the ni framework's GameContext, levels part: the boot manager, level transitions, briefings, the level's time limit and the entity filter.
using System;
using ni.core;
using ni.entities;
using ni.game.based;
using ni.game.briefings;
using ni.utils.debug;
using UnityEngine;

namespace Gameplay
{
	public static partial class GameContext
	{
		private static BaseBootManager myBootManager;
		private static readonly BriefingManager myBriefingManager = new BriefingManager();
		public static LevelTransitionsController levelTransitionsController = new LevelTransitionsController();
		public static EntityManager entityManager = new EntityManager();
		public static CursorsManager cursorsManager = new CursorsManager();
		public static ErrorReporter errorReporter = new ErrorReporter();

		public static void setBootManager(BaseBootManager bootManager)
		{
			myBootManager = bootManager;
		}

		public static BaseBootManager getBootManager()
		{
			return myBootManager;
		}

		public static BriefingManager getBriefingManager()
		{
			return myBriefingManager;
		}

		/// <summary>True while a map or menu window is the screen (no level loaded).</summary>
		public static bool isMap()
		{
			return levelTransitionsController.getLevel() == null;
		}

		public static object getCamera()
		{
			return null;
		}


		/// <summary>The level's clock counts only in survival modes, once the gameplay started.</summary>
		public static bool isTimeLimitStarted()
		{
			var level = levelTransitionsController.getLevel();
			return level != null && isSurvivalMode() && level.isStarted();
		}

		/// <summary>Milliseconds of gameplay since the level's gameplay started.</summary>
		public static float getTimeLimitTime()
		{
			var level = levelTransitionsController.getLevel();
			return level == null ? 0f : level.getPlayTime() * 1000f;
		}

		/// <summary>A level is completed directly (debug jump) only when the rules ask for it.</summary>
		public static bool isLevelCompletedDirectly()
		{
			return false;
		}
	}
}
