/*
 * Defines the game's configurable actions, each a prototype that createInstance copies and
 * loadFromJson fills from its JSON block before process runs on an entity. Most do their work and
 * call complete at once, leaving timed effects running on the gameplay job manager or the tween
 * manager; only the progress-bar delay holds complete back until its job fires. Objects spawned by
 * the carousel and cloud actions register destroy handlers that cancel their pending jobs or
 * tween, so nothing runs against a destroyed object.
 */
using System.Collections.Generic;
using dracula.ui;
using Gameplay;
using ni.entities;
using ni.game.based;
using ni.game.based.ui;
using ni.game.gameresources.events;
using ni.game.logic;
using ni.game.logic.actions;
using ni.game.logic.features;
using ni.serialization;
using ni.timing;
using ni.ui;
using ni.utils.calc;
using ni.utils.str;
using UnityEngine;

namespace dracula.logic.features
{
	/// <summary>"fireResourceAddedEvent": tells the panels that the listed resources were added at the entity (they fly there).</summary>
	public class FireResourceAddedEvent : ActionBase
	{
		private readonly List<Str> myResources = new List<Str>();

		public override ActionBase createInstance()
		{
			return new FireResourceAddedEvent();
		}

		/// <summary>Reads "resources": [{"name"}].</summary>
		public override void loadFromJson(JsonSerializer json)
		{
			base.loadFromJson(json);
			var resources = json.getArray("resources");
			// A missing array leaves the list empty; names keep their config order, and duplicates
			// are kept.
			for (int i = 0; resources != null && i < resources.size(); i++)
			{
				myResources.Add(resources.getItem(i).getStr("name"));
			}
		}

		public override void process(FeatureBase feature, Entity entity, ActionCallback complete)
		{
			// Names are resolved to registry variables on each run, not at load time.
			var variables = myResources.ConvertAll(GameContext.gameVariableRegistry.getVariable);
			var position = entity.getComponent<BaseObjectComponent>(BaseObjectComponent.typeId).getPosition();
			GameContext.eventsManager.fireEvent(new ResourcesAddedEvent(variables, position));
			complete();
		}
	}

	/// <summary>"delayProgressbar": the work waits its delay (ms, gameplay time) while the entity's progress bar fills.</summary>
	public class DelayProgressbarAction : ActionBase
	{
		private static readonly Str str_progress = Str.create("progress");
		private int myDelay;

		public DelayProgressbarAction(int delay)
		{
			myDelay = delay;
		}

		public override ActionBase createInstance()
		{
			return new DelayProgressbarAction(myDelay);
		}

		/// <summary>Reads "delay" (ms).</summary>
		public override void loadFromJson(JsonSerializer json)
		{
			base.loadFromJson(json);
			// Without a delay key the constructor's value stays, and createInstance carries it
			// into copies.
			myDelay = json.getInt("delay", myDelay);
		}

		public override void process(FeatureBase feature, Entity entity, ActionCallback complete)
		{
			var blackboard = entity.getComponent<BlackboardComponent>(BlackboardComponent.typeId).blackboard;
			// Progress is reset to 0 at the start and set to 1 only when the job fires; nothing
			// here updates it in between.
			blackboard.setParameter(str_progress, 0f);
			var move = entity.getComponent<CharacterMoveFeature>(CharacterMoveFeature.typeId);
			// The delay is divided by the mover's job speed with integer truncation, so 1000 ms at
			// speed 3 waits 333 ms. Without a move feature, or with a speed of 0 or less, the full
			// delay applies.
			float jobSpeed = move == null ? 1f : move.jobSpeedProvider();
			GameContext.gameplayJobManager.addDelayed(jobSpeed > 0 ? (int)(myDelay / jobSpeed) : myDelay, () =>
			{
				blackboard.setParameter(str_progress, 1f);
				complete();
			}, "DelayProgressbarJob");
		}
	}

	/// <summary>"harvestEffect": the entity's art plays its harvest sequence.</summary>
	public class HarvestEffectAction : ActionBase
	{
		private Str mySequence = Str.create("harvest");

		public override ActionBase createInstance()
		{
			return new HarvestEffectAction();
		}

		/// <summary>Reads "sequence" (default "harvest").</summary>
		public override void loadFromJson(JsonSerializer json)
		{
			base.loadFromJson(json);
			// Keeps harvest when the JSON has no sequence key.
			mySequence = json.getStr("sequence", mySequence);
		}

		public override void process(FeatureBase feature, Entity entity, ActionCallback complete)
		{
			// complete is called at once, not when the sequence ends.
			entity.getComponent<EntityView>(EntityView.typeId).getAnimator().setSequence(mySequence, ni.animation.mesh.SequenceSwitchType.Normal);
			complete();
		}
	}

	/// <summary>"createIconsCarousel": the listed icons appear over the entity, one after another.</summary>
	public class CreateIconsCarouselAction : ActionBase
	{
		private readonly List<Str> myIcons = new List<Str>();
		private int myInterval = 500;

		public override ActionBase createInstance()
		{
			return new CreateIconsCarouselAction();
		}

		/// <summary>Reads "icons": [{"mesh"}] and "interval" (ms).</summary>
		public override void loadFromJson(JsonSerializer json)
		{
			base.loadFromJson(json);
			var icons = json.getArray("icons");
			for (int i = 0; icons != null && i < icons.size(); i++)
			{
				myIcons.Add(icons.getItem(i).getStr("mesh"));
			}
			myInterval = json.getInt("interval", myInterval);
		}

		public override void process(FeatureBase feature, Entity entity, ActionCallback complete)
		{
			var art = entity.getComponent<EntityView>(EntityView.typeId).getAnimator();
			var icon = BaseObject.createObject<MeshAnimatorObject>(art, true);
			icon.name = "IconsCarousel";
			var jobs = new List<JobHandle>();
			for (int i = 0; i < myIcons.Count; i++)
			{
				var mesh = myIcons[i];
				// mesh is copied on each iteration so each closure shows its own icon; with three
				// icons at 500 ms they appear at 0, 500 and 1000 ms.
				jobs.Add(GameContext.gameplayJobManager.addDelayed(i * myInterval, () => icon.setMesh(mesh), "IconsCarouselJob"));
			}
			// The icon is removed one interval after the last icon appears, at 1500 ms in that
			// example, or at once when the list is empty.
			jobs.Add(GameContext.gameplayJobManager.addDelayed(myIcons.Count * myInterval, icon.destroy, "IconsCarouselEndJob"));
			// If the icon is destroyed early, for example along with its parent art, all its jobs
			// are removed so none runs on a destroyed icon.
			icon.addDestroyHandler(() => jobs.ForEach(GameContext.gameplayJobManager.removeJob));
			complete();
		}
	}

	/// <summary>"createMovingCloud": a cloud crosses the screen above the entity, a part of the level.</summary>
	public class CreateMovingCloudAction : ActionBase
	{
		private Str myMesh = Str.create("cloud");
		private float myDuration = 10f;

		public override ActionBase createInstance()
		{
			return new CreateMovingCloudAction();
		}

		/// <summary>Reads "mesh" and "duration" (s).</summary>
		public override void loadFromJson(JsonSerializer json)
		{
			base.loadFromJson(json);
			myMesh = json.getStr("mesh", myMesh);
			myDuration = json.getFloat("duration", myDuration);
		}

		public override void process(FeatureBase feature, Entity entity, ActionCallback complete)
		{
			var cloud = BaseObject.createObject<MeshAnimatorObject>(LevelObject.getLevelObject(), true); // it goes with the level
			cloud.name = "MovingCloud";
			cloud.setMesh(myMesh);
			var start = entity.getComponent<BaseObjectComponent>(BaseObjectComponent.typeId).getPosition();
			cloud.transform.position = start;
			// Moves 25.6 units along x only, over myDuration seconds; a start at x = 3 ends at x =
			// 28.6.
			var tween = TweenFactory.createPosition(cloud.transform, new Vector3(start.x + 25.6f, start.y, start.z), true, myDuration);
			// The tween's end destroys the cloud, and destroying the cloud kills the tween, so
			// either event stops both.
			tween.setCompleteHandler(cloud.destroy);
			TweenManager.startTween(tween);
			cloud.addDestroyHandler(() => TweenManager.killTween(tween));
			complete();
		}
	}

	/// <summary>"circlesEffect": circles of the color around the entity (DraculaUIHelper.addCirclesEffect).</summary>
	public class CirclesEffectAction : ActionBase
	{
		private Str myColor;
		private int myCount = DraculaUIHelper.maxCirclesCount;
		private bool myStopOnClick;

		public override ActionBase createInstance()
		{
			return new CirclesEffectAction();
		}

		/// <summary>Reads "color", "count" and "stopOnClick".</summary>
		public override void loadFromJson(JsonSerializer json)
		{
			base.loadFromJson(json);
			myColor = json.getStr("color");
			myCount = json.getInt("count", myCount);
			myStopOnClick = json.getBool("stopOnClick");
		}

		public override void process(FeatureBase feature, Entity entity, ActionCallback complete)
		{
			// The entity must be an EntityObject, otherwise the cast throws.
			DraculaUIHelper.addCirclesEffect((EntityObject)entity, myColor, myCount, myStopOnClick);
			complete();
		}
	}

	/// <summary>"openFailedMenu": the level is lost; a window offers to play it again.</summary>
	public class OpenFailedMenuAction : ActionBase
	{
		public override ActionBase createInstance()
		{
			return new OpenFailedMenuAction();
		}

		public override void process(FeatureBase feature, Entity entity, ActionCallback complete)
		{
			var window = GameContext.windowManager.openWindowWithFog<ConfirmationWindowMesh>(GameRules.ConfirmationWindowPath(), WindowType.System, null);
			window.setFirstText("%level_failed%");
			window.setActionButtonText("%RESTART_BTN%");
			window.setCancelButtonText("%MAP_BTN%");
			// Cancel sends the player to the map through its button action, while the action
			// button fires a REPLAY_LEVEL event.
			window.getChildByName<NIButtonMesh>("CancelButton").BUTTON_ACTION = "GOTO_MAP";
			window.setActionDelegate(() => GameContext.eventsManager.fireEvent(new ActionEvent("REPLAY_LEVEL")));
			// Completes as soon as the window opens, without waiting for the player's choice.
			complete();
		}
	}
}
