// Stand-in for the ni framework's services the level's boosters and tasks use: work queue bases, production timers, entity queries, tutorial fog, click tweens, text rects, animation play/stop.
using System;
using System.Collections.Generic;
using Gameplay;
using ni.animation.mesh;
using ni.entities;
using ni.game.based;
using ni.game.based.text;
using ni.game.logic;
using ni.game.logic.actions;
using ni.game.logic.features;
using ni.timing;
using ni.ui;
using ni.utils.calc;
using ni.utils.str;
using UnityEngine;

namespace ni.game.logic.workqueue
{
	public static partial class UnitWorkQueue
	{
		/// <summary>Takes workers of the role away (from those waiting at their base).</summary>
		public static void unRegisterWorkersAmount(Str role, int amount)
		{
			myTotal[role] = Math.Max(0, count(myTotal, role) - amount);
			myAtBase[role] = Math.Max(0, count(myAtBase, role) - amount);
		}

		/// <summary>The item is no longer waiting for a worker.</summary>
		public static void tryCancelWorkOnItem(Entity entity)
		{
			entity.getComponent<BlackboardComponent>(BlackboardComponent.typeId).blackboard.deleteParameter(SystemStrings.str_acceptedForWork);
		}

		/// <summary>The bases of the workers of the role.</summary>
		public static List<WorkerBaseFeature> getWorkerBases(Str role)
		{
			return WorkerBaseFeature.myBases.FindAll(workerBase => workerBase.myWorkerBaseEntity != null);
		}
	}
}

namespace ni.game.logic.features
{
	public partial class FeatureBase
	{
		public List<CalcVarBase> getCost()
		{
			return myCost;
		}

		/// <summary>The first action of that type, or null.</summary>
		public ActionBase getActionByType(Str actionType)
		{
			var actions = getActionsByType(actionType);
			return actions.Count > 0 ? actions[0] : null;
		}

		/// <summary>The feature's running timer kept in the entity's blackboard under the id, or null.</summary>
		public static TimerTween getTimerTweenForFeature(BlackboardComponent blackboard, Str timerId)
		{
			return blackboard.blackboard.getParameter(timerId) as TimerTween;
		}
	}

	public partial class ActorWorkFeature
	{
		public FeatureBase getWorkCompletedFeature()
		{
			return myWorkCompletedFeature;
		}

		/// <summary>The work's own actions, at once (no worker comes, nothing is paid).</summary>
		public void doActionsBeforeWorkTarget(Entity entity, ActionCallback completed)
		{
			ActionBase.runActions(this, myActions, 0, entity, completed);
		}
	}

	/// <summary>A building making "amount" of "resource" every "time" seconds (gameplay time) while bound.</summary>
	public partial class ProductionFeature
	{
		public Str myItemProductionId = SystemStrings.str_itemProduction;
		private Str myResource;
		private int myAmount;
		private float myTime;

		public override void loadFromJson(ni.serialization.JsonSerializer json)
		{
			base.loadFromJson(json);
			myResource = json.getStr("resource");
			myAmount = json.getInt("amount", 1);
			myTime = json.getFloat("time", 10f);
		}

		public override void bind(Entity entity)
		{
			base.bind(entity);
			startTimer(entity);
		}

		public override void unbind(Entity entity)
		{
			TweenManager.killTween(entity.getComponent<BlackboardComponent>(BlackboardComponent.typeId).blackboard.getParameter(myItemProductionId) as Tween);
			base.unbind(entity);
		}

		private void startTimer(Entity entity)
		{
			var timer = new TimerTween(myTime / productionSpeed(entity));
			timer.setCompleteHandler(() => produceResource(entity));
			entity.getComponent<BlackboardComponent>(BlackboardComponent.typeId).blackboard.setParameter(myItemProductionId, timer);
			TweenManager.startTween(timer);
		}

		/// <summary>The resource is made now; the next one starts.</summary>
		public void produceResource(Entity entity)
		{
			GameContext.eventsManager.fireEvent(new ni.game.gameresources.events.ResourceProducedEvent(myResource, myAmount));
			startTimer(entity);
		}
	}

	public partial class WorkerBaseFeature
	{
		internal static readonly List<WorkerBaseFeature> myBases = new List<WorkerBaseFeature>();
		public Entity myWorkerBaseEntity;

		public override void bind(Entity entity)
		{
			base.bind(entity);
			myWorkerBaseEntity = entity;
			if (!myBases.Contains(this))
			{
				myBases.Add(this);
			}
		}
	}
}

namespace ni.game.logic
{
	public static partial class EntityQuery
	{
		/// <summary>The live entities of the role (an empty list where there are none).</summary>
		public static List<Entity> getEntitiesWithRole(Str role)
		{
			return GameContext.objectsManager.getEntitiesWithRole(role);
		}
	}

	public partial class ObjectsRegistry
	{
		public bool isEntityBindedToRole(Str role, Entity entity)
		{
			List<Entity> entities;
			return myBoundEntities.Contains(entity) && myEntitiesByRole.TryGetValue(role, out entities) && entities.Contains(entity);
		}
	}

	public partial class EELevelObject
	{
		/// <summary>A new entity of the role whose art plays the sequence, placed under the parent if given.</summary>
		public static Entity createEntityForAnimator(Str role, Str sequence, BaseObject parent, SequenceSwitchType switchType)
		{
			var entity = createEntityForAnimator(role, sequence);
			if (parent != null)
			{
				parent.addChild(entity.getComponent<EntityView>(EntityView.typeId).getAnimator());
			}
			return entity;
		}
	}
}

namespace Gameplay
{
	/// <summary>A timer: a tween that only counts its duration.</summary>
	public partial class TimerTween : FloatTween
	{
		public TimerTween(float duration) : base(duration, 0f, 1f, Ease.Linear, value => { }, true)
		{
		}
	}

	public static partial class Clock
	{
		/// <summary>Some window holds the game paused.</summary>
		public static bool isAnyWindowPaused()
		{
			return myPaused;
		}
	}

	public static partial class TweenFactory
	{
		/// <summary>A tap on the entity: its art dips to 90% and back.</summary>
		public static Tween createTapTween(Entity entity, bool useGameplayTime)
		{
			var transform = entity.getComponent<EntityView>(EntityView.typeId).getAnimator().transform;
			return new FloatTween(0.2f, 0.9f, 1f, Ease.BackOut, value => transform.localScale = new Vector3((float)value, (float)value, 1f), useGameplayTime);
		}

		/// <summary>Scales from `from` to `to` and back over the duration, looped.</summary>
		public static Tween createSimpleScaleTween(Transform transform, bool useGameplayTime, float from, float to, float duration)
		{
			return new TweenSequence(new Tween[]
			{
				new FloatTween(duration / 2, from, to, Ease.Linear, value => transform.localScale = new Vector3((float)value, (float)value, 1f), useGameplayTime),
				new FloatTween(duration / 2, to, from, Ease.Linear, value => transform.localScale = new Vector3((float)value, (float)value, 1f), useGameplayTime)
			}, useGameplayTime).setLooped(true);
		}
	}
}

namespace ni.game.tutorial
{
	public static partial class TutorialManager
	{
		private static BaseObject myFogScreen;

		public static void openFogScreen()
		{
			if (myFogScreen == null)
			{
				myFogScreen = GameContext.windowManager.createFogScreen(WindowType.System);
				myFogScreen.name = "fog: tutorial";
			}
		}

		public static void closeFogScreen()
		{
			myFogScreen?.destroy();
			myFogScreen = null;
		}

		public static bool isFogScreenOpened()
		{
			return myFogScreen != null;
		}
	}
}

namespace ni.entities
{
	/// <summary>An entity that reacts to clicks keeps its tweens (click, show ...) by name.</summary>
	public partial class ClickableComponent
	{
		public static readonly ComponentType typeId = GameContext.componentsManager.getType<ClickableComponent>();
		private readonly Dictionary<Str, Tween> myTweens = new Dictionary<Str, Tween>();

		public Tween getTween(Str name)
		{
			Tween tween;
			return myTweens.TryGetValue(name, out tween) ? tween : null;
		}

		public void setTween(Str name, Tween tween)
		{
			myTweens[name] = tween;
		}
	}

	/// <summary>An entity's settings from its data, e.g. "conditions" "a;b".</summary>
	public partial class ConfigComponent
	{
		public static readonly ComponentType typeId = GameContext.componentsManager.getType<ConfigComponent>();
		public string conditions = "";
	}

	public partial class AnimationController
	{
		private float myStoppedFps = -1f;

		public void playAnimation()
		{
			if (myStoppedFps >= 0f)
			{
				myAnimator.setCurrentSequenceFPS(myStoppedFps);
				myStoppedFps = -1f;
			}
		}

		/// <summary>The art stands still (on its first frame when asked).</summary>
		public void stopAnimation(bool isResetFrame)
		{
			if (myStoppedFps < 0f)
			{
				myStoppedFps = myAnimator.getFps();
				myAnimator.setCurrentSequenceFPS(0f);
			}
			if (isResetFrame)
			{
				myAnimator.setFrame(0);
			}
		}
	}
}

namespace ni.animation.mesh
{
	public partial class MeshAnimator
	{
		internal float getFps()
		{
			return myFps;
		}

		/// <summary>The art's part of that name (a child), or null.</summary>
		public BaseObject getPart(Str partName)
		{
			return getChildByName<BaseObject>(partName.String);
		}
	}
}

namespace ni.game.based
{
	public static partial class PositionHelper
	{
		/// <summary>Input reaches the game unless a modal fog covers it.</summary>
		public static bool isInputEnabled()
		{
			return !GameContext.windowManager.isFogShown();
		}

		public static void setNormalizedSize(RectTransform rect, float size)
		{
			rect.sizeDelta = new Vector2(size, size);
		}

		public static void setSizeByWidth(RectTransform rect, int width)
		{
			rect.sizeDelta = new Vector2(width, rect.sizeDelta.y);
		}
	}

	public partial class MeshAnimatorObject
	{
		/// <summary>Shows sequence idle&lt;index&gt;.</summary>
		public void setSequence(int index)
		{
			myMeshAnimator.setSequence(Str.create("idle" + index));
		}
	}
}

namespace ni.game.based.text
{
	public partial class TextObjectTMP
	{
		private readonly RectTransform myRect = new RectTransform();

		public RectTransform getRectTransform()
		{
			return myRect;
		}

		/// <summary>The alignment by its name ("Center", "Left").</summary>
		public void setAlignment(string alignment)
		{
			setAlignment((NITextAlignmentOptions)Enum.Parse(typeof(NITextAlignmentOptions), alignment));
		}
	}
}

namespace ni.ui
{
	public partial class InfoPopupBase
	{
		/// <summary>Shows the popup at position, moved inside minX..maxX.</summary>
		public void showPopup(Vector3 position, float minX, float maxX)
		{
			showPopup(new Vector3(Mathf.Clamp(position.x, minX, maxX), position.y, position.z));
		}
	}

	public partial class Multiline
	{
		public float getPartWidth(int part)
		{
			return myWidths[part];
		}
	}
}

namespace ni.utils.str
{
	public static partial class StringUtils
	{
		public static string formatAsInt(IComparable value)
		{
			return ((int)Convert.ToSingle(value)).ToString();
		}

		/// <summary>Index of the first capital letter from start; the length where there is none.</summary>
		public static int indexOfCapitalLetter(string text, int start)
		{
			for (int i = start; i < text.Length; i++)
			{
				if (char.IsUpper(text[i]))
				{
					return i;
				}
			}
			return text.Length;
		}
	}
}
