// Stand-in for the ni framework's boot manager: Unity's Start runs the game's start hooks and its loading jobs (one a frame), then the game goes to its main menu; levels and windows change through the transitions controller.
using System;
using System.Collections.Generic;
using Gameplay;
using ni.entities;
using ni.events;
using ni.game.based;
using ni.game.briefings;
using ni.game.gameresources.events;
using ni.game.logic;
using ni.game.logic.features;
using ni.timing;
using ni.ui;
using ni.utils.str;

namespace ni.core
{
	public partial class BaseBootManager : BaseObject
	{
		protected static readonly Str str_DataWindows_map = Str.create("Data/Windows/map");
		protected static readonly Str str_DataWindows_mapExtra = Str.create("Data/Windows/mapExtra");
		protected static readonly Str str_DataWindows_debugMap = Str.create("Data/Windows/debugMap");
		protected static readonly Str str_DataWindows_options = Str.create("Data/Windows/options");
		protected static readonly Str str_DataWindows_DialogScreen = Str.create("Data/Windows/DialogScreen");
		private static readonly Str str_DataWindows_LevelInfoPopup = Str.create("Data/Windows/LevelInfoPopup");

		private readonly Queue<ActionCallback> myLoadingJobs = new Queue<ActionCallback>();
		private int myCurrentLevelNum = -1;

		public virtual Str particleTexture => Str.Empty;
		public virtual Str particleSequence => Str.Empty;

		/// <summary>Unity's Start: the game's start hooks, its data model, the framework's listeners.</summary>
		protected virtual void Start()
		{
			GameContext.setBootManager(this);
			onSetupEnumerations();
			onStartBeginProcess();
			var model = createDataModel();
			GameContext.setCurrent(new GameInstance(model));
			onProcessDataModel(model);
			GameContext.eventsManager.registerListener<LevelLoadedEvent>(onLevelLoadedHandler);
			GameContext.eventsManager.registerListener<LevelUnLoadedEvent>(onLevelUnLoadedHandler);
			GameContext.eventsManager.registerListener<UserChangedEvent>(onChangePlayerHandler);
			GameContext.eventsManager.registerListener<SetGameplayModeEvent>(onSetGameplayModeHandler);
			onStartEndProcess();
		}

		/// <summary>Runs the next loading job, one a frame.</summary>
		public override void Update()
		{
			base.Update();
			if (myLoadingJobs.Count > 0)
			{
				myLoadingJobs.Dequeue()();
			}
		}

		protected void addLoadingJob(ActionCallback job)
		{
			myLoadingJobs.Enqueue(job);
		}

		/// <summary>The last loading job: the game is ready and goes to its main menu.</summary>
		protected void started()
		{
			GameContext.eventsManager.fireEvent(new ActionEvent("GOTO_MENU"));
		}

		/// <summary>Binds the descriptor's features to the entity and tells the game about each one.</summary>
		public static void bindHandler(Entity entity, GameObjectDescriptor descriptor)
		{
			foreach (var feature in descriptor.getFeatures())
			{
				feature.bind(entity);
				GameContext.eventsManager.fireEvent(new BindFeatureEvent(entity as EntityObject, feature));
			}
		}

		/// <summary>Ends the descriptor's features on the entity.</summary>
		public static void unbindHandler(Entity entity, GameObjectDescriptor descriptor)
		{
			foreach (var feature in descriptor.getFeatures())
			{
				feature.unbind(entity);
			}
		}

		public virtual void onSetupEnumerations() { }
		protected virtual void onStartBeginProcess() { }
		protected virtual void onStartEndProcess() { }
		protected virtual DataModel createDataModel() { return new DataModel(null); }
		protected virtual void onProcessDataModel(DataModel model) { }
		protected virtual Type getLevelType() { return typeof(LevelObject); }
		public virtual Type getTutorialWindowClass() { return null; }
		public virtual float getWorkTimeCoeff(Entity targetEntity) { return 1f; }
		public virtual void showUI(bool isShow) { }
		public virtual void toggleShowUI() { }
		public virtual void addGlobalResource() { }
		public virtual bool openPauseMenu() { return false; }
		public virtual int getIntSourceConstant(string key) { return 0; }
		public virtual float getFloatSourceConstant(string key) { return 0f; }
		public virtual bool getBoolSourceConstant(string key) { return false; }
		public virtual Str getStrSourceConstant(string key) { return null; }
		public virtual BaseDialogWindow createDialogWindow() { return null; }
		protected virtual void onLevelLoadedHandler(LevelLoadedEvent evt) { }
		protected virtual void onLevelUnLoadedHandler(LevelUnLoadedEvent evt) { }
		protected virtual void onSetGameplayModeHandler(SetGameplayModeEvent evt) { }
		protected virtual void onChangePlayerHandler(UserChangedEvent evt) { }

		/// <summary>Makes the profile current and tells the game (UserChangedEvent), then calls back.</summary>
		public void tryToChangePlayer(object profileId, ActionCallback onChanged)
		{
			var name = profileId as string;
			if (!string.IsNullOrEmpty(name) && name != GameContext.userProfiles.getCurrentProfileName())
			{
				GameContext.userProfiles.setCurrentProfile(name);
			}
			GameContext.eventsManager.fireEvent(new UserChangedEvent());
			onChanged?.Invoke();
		}

		public LevelInfoPopup createLevelInfoPopup()
		{
			var popup = GameContext.windowManager.openWindow<LevelInfoPopup>(str_DataWindows_LevelInfoPopup, WindowType.Popup);
			popup.hideNow();
			return popup;
		}

		public void playLevel(string levelNum)
		{
			int num;
			if (int.TryParse(levelNum, out num))
			{
				myCurrentLevelNum = num;
				GameContext.levelTransitionsController.loadLevelOrWindow(LevelTransitionsController.getLevelPath(num), num);
			}
		}

		public void replayLevel()
		{
			playLevel(myCurrentLevelNum.ToString());
		}

		public void playNextLevel()
		{
			playLevel((myCurrentLevelNum + 1).ToString());
		}

		/// <summary>Shows the named briefing if the game has one, then calls back.</summary>
		public void loadAndRunBriefing(bool isLevel, string briefingName, ActionCallback onCompleted)
		{
			GameContext.getBriefingManager().runBriefing(briefingName, onCompleted);
		}

		/// <summary>The level's afterword briefing, if any, then the callback.</summary>
		public void processAfterword(LevelObject level, ActionCallback onCompleted)
		{
			GameContext.getBriefingManager().runBriefing(level.getAfterwordComics(), onCompleted);
		}

		/// <summary>No camera filters are configured for this game.</summary>
		protected void loadCameraFilterIfNecessary()
		{
		}
	}
}
