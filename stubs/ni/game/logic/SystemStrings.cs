// Stand-in for the ni framework's system strings: the Str constants of the game logic (keys, roles, sequence and feature names) that the game uses.
using ni.utils.str;

namespace ni.game.logic
{
	public static partial class SystemStrings
	{
		public static readonly Str str_EntityUnderConstruction = Str.create("EntityUnderConstruction");
		public static readonly Str str_IsTutorialActive = Str.create("IsTutorialActive");
		public static readonly Str str_acceptedForWork = Str.create("acceptedForWork");
		public static readonly Str str_actorWork = Str.create("actorWork");
		public static readonly Str str_blue = Str.create("blue");
		public static readonly Str str_buyObject = Str.create("buyObject");
		public static readonly Str str_changeVariables = Str.create("changeVariables");
		public static readonly Str str_character = Str.create("character");
		public static readonly Str str_click = Str.create("click");
		public static readonly Str str_clickActionsDisabled = Str.create("clickActionsDisabled");
		public static readonly Str str_featuresMenu = Str.create("featuresMenu");
		public static readonly Str str_green = Str.create("green");
		public static readonly Str str_idle0 = Str.create("idle0");
		public static readonly Str str_idle1 = Str.create("idle1");
		public static readonly Str str_idleCount = Str.create("idleCount");
		public static readonly Str str_indicator = Str.create("indicator");
		public static readonly Str str_itemProduction = Str.create("itemProduction");
		public static readonly Str str_lastLevelBestTime = Str.create("lastLevelBestTime");
		public static readonly Str str_lastLevelStars = Str.create("lastLevelStars");
		public static readonly Str str_lastLevelTime = Str.create("lastLevelTime");
		public static readonly Str str_position = Str.create("position");
		public static readonly Str str_productionFeature = Str.create("productionFeature");
		public static readonly Str str_queueForWork = Str.create("queueForWork");
		public static readonly Str str_red = Str.create("red");
		public static readonly Str str_returnedToBase = Str.create("returnedToBase");
		public static readonly Str str_run0 = Str.create("run0");
		public static readonly Str str_runToWork = Str.create("runToWork");
		public static readonly Str str_show = Str.create("show");
		public static readonly Str str_tutorial = Str.create("tutorial");
		public static readonly Str str_workCompleted = Str.create("workCompleted");
		public static readonly Str str_worker = Str.create("worker");
		public static readonly Str str_worker_parked = Str.create("worker_parked");
		/// <summary>The production feature under the name the level data misspells.</summary>
		public static readonly Str str_propductionFeature = str_productionFeature;
	}
}
