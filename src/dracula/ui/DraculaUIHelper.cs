/*
 * Static helpers for the map game's UI. Some place logos, buttons and the bottom panel against the
 * camera edges. Another maps large icon names to small ones. The rest run a pooled "expanding
 * circles" highlight around entities. Circles are pooled per colour in myCirclesPool, and every
 * handed-out circle is tracked in myUsedCircles. A circle returns to the pool when its fade
 * finishes or when a level unloads, whichever comes first. A hidden holder object parents the idle
 * circles.
 */
using System;
using System.Collections.Generic;
using ni.collections;
using ni.entities;
using ni.timing;
using UnityEngine;
using Gameplay;
using ni.animation;
using ni.animation.mesh;
using ni.camera;
using ni.events;
using ni.game.based;
using ni.game.based.text;
using ni.game.based.ui;
using ni.ui;
using ni.utils;
using ni.utils.calc;
using ni.utils.math;
using ni.utils.str;
using ni.game.logic;
using Str = ni.utils.str.Str;

namespace dracula.ui
{
	public static class DraculaUIHelper
	{
		private static readonly Dictionary<Str, Str> customIconsDictionary = new Dictionary<Str, Str>();
		
		private static readonly Str str_otherCirclesRunnerJob = Str.create("otherCirclesRunnerJob");
		
		private static readonly Vector3 circlePosition = new Vector3(0, 0, 0.0003f);
		
		private static readonly Str str_resourceRed = Str.create("highlight2");
		private static readonly Str str_resourceGreen = Str.create("highlight1");
		private static readonly Str str_resourceBlue = Str.create("highlightblue");
		
		/// <summary>
		/// One stack of idle circles per colour. Stacks are created on first use by
		/// getCirclesStack.
		/// </summary>
		private static readonly LookupTable<Str, Stack<MeshAnimator>> myCirclesPool =
			new LookupTable<Str, Stack<MeshAnimator>>();
		
		/// <summary>
		/// Every circle handed out and not yet freed. freeCircle uses this list to ignore circles
		/// that were already returned.
		/// </summary>
		private static readonly List <MeshAnimator> myUsedCircles = new List<MeshAnimator>();
		
		private static readonly Vector3 defaultCircleScale = new Vector3(1f, 0.5f, 1f);
		
		private static BaseObject myCirclesHolder;
		
		private static IListenerHolder myLevelUnloadedListener;

		public const int maxCirclesCount = 100500;

		public static void setLogoPosition(MeshAnimatorObject logo)
		{
			if (logo != null)
			{
				Vector3 currentLogoPosition = logo.transform.localPosition;
				// Places the logo's centre half its bounds width in from the left camera edge,
				// rounded to two decimals.
				logo.transform.localPosition =
					new Vector3(NIMathUtils.roundXdigits(CameraUtils.getMinX() + logo.getBoundsSize().x / 2, 2),
						currentLogoPosition.y,
						currentLogoPosition.z);
			}
		}
		
		public static void setSmallLogoPosition(MeshAnimatorObject logo)
		{
			if (logo != null)
			{
				Vector3 currentLogoPosition = logo.transform.localPosition;
				logo.transform.localPosition =
					new Vector3(NIMathUtils.roundXdigits(CameraUtils.getMinX() + 2.38f, 2),
						currentLogoPosition.y,
						currentLogoPosition.z);
			}
		}

		public static void setBottomPanelPositionAndSize(Multiline backgroundMultiline,
			TextObjectTMP infoText,
			float minPartWidth = -1.0f)
		{
			if (backgroundMultiline != null && infoText != null)
			{
				if (minPartWidth < 0)
				{
					// A negative minPartWidth means no minimum was given, so one is derived from
					// the 16:9 camera width.
					minPartWidth = (CameraUtils.getMaxX16x9() - 8.32f)*2;
				}
				
				//Multiline update
				float bigPanelWindowSize = Math.Max(infoText.getTextWidth() - 2.8f*2, minPartWidth);
				backgroundMultiline.setPartWidth(2, bigPanelWindowSize);
				backgroundMultiline.applyModifications();
				backgroundMultiline.transform.position = PositionHelper.changePositionX(backgroundMultiline.transform.position, -backgroundMultiline.getWindowWidth() / 2);
				
				//Info text position update
				infoText.transform.localPosition = PositionHelper.changePositionX(infoText.transform.localPosition, backgroundMultiline.getWindowWidth()/2);
			}
		}

		public static void setLeftBottomButtonPosition(NIButtonMesh button)
		{
			if (button != null)
			{
				Vector3 buttonPos = button.transform.localPosition;
				button.transform.localPosition = new Vector3(NIMathUtils.roundXdigits(CameraUtils.getMinX() + 1.6f, 2), buttonPos.y, buttonPos.z);
			}
		}

		public static void setRightBottomButtonPosition(NIButtonMesh button)
		{
			if (button != null)
			{
				Vector3 buttonPos = button.transform.localPosition;
				button.transform.localPosition = new Vector3(NIMathUtils.roundXdigits(CameraUtils.getMaxX() - 1.6f, 2), buttonPos.y, buttonPos.z);
			}
		}
		
		public static Str getCustomSmallIconName(Str iconName)
		{
			// Explicit dictionary entries win. Otherwise "sourcesicolarge3", for example, becomes
			// "sourcesico3", and any other name is returned unchanged.
			if (customIconsDictionary.ContainsKey(iconName))
			{
				return customIconsDictionary[iconName];
			}
			
			if (iconName.String.StartsWith("sourcesicolarge"))
			{
				return Str.create(iconName.String.Replace("sourcesicolarge", "sourcesico"));
			}

			return iconName;
		}
		
		public static void removeCirclesEffect(EntityObject entity)
		{
			// Only the repeating job is stored on the entity's blackboard. The first circle and
			// any circles already animating are not affected and still fade and free themselves.
			JobHandle otherCirclesRunnerJob =
				(JobHandle)EntityUtils.getObjectFromBlackboard(entity, str_otherCirclesRunnerJob);
			if (otherCirclesRunnerJob != null)
			{
				GameContext.jobManager.removeJob(otherCirclesRunnerJob);
			}
		}

		public static void addCirclesEffect(EntityObject entity,
			Str circlesColor = null,
			int circlesCount = maxCirclesCount,
			bool stopOnClick = false)
		{
			if (circlesColor == null)
			{
				circlesColor = SystemStrings.str_green;
			}
			
			// Any previous repeating job on the entity is removed first, so effects on one entity
			// never stack.
			removeCirclesEffect(entity);
			
			var entityView = entity.getComponent<EntityView>(EntityView.typeId);
			
			// One circle starts right away. When circlesCount is above 1, a repeating job
			// scheduled with delay 800 and count circlesCount - 1 runs the rest.
			GameContext.jobManager.addDelayed(0, () => {_runCircle(entityView.getWorldLevel(), circlesColor);}, 
				"FirstCircleRunnerJob", false);
			
			if (circlesCount > 1)
			{
				JobHandle otherCirclesRunnerJob =
					GameContext.jobManager.addDelayed(800,
						() => {_runCircle(entityView.getWorldLevel(), circlesColor);},
						"OtherCirclesRunnerJob", true, circlesCount - 1);
				EntityUtils.setBlackboardValue(entity, str_otherCirclesRunnerJob, otherCirclesRunnerJob);
			}

			if (stopOnClick)
			{
				IListenerHolder mouseClickListener = null;
				// The holder is declared before assignment so the handler can unregister itself on
				// the first click.
				mouseClickListener =
					GameContext.eventsManager.registerListener<MouseClickEvent>((evt) =>
					{
						mouseClickListener.unlisten();
						
						removeCirclesEffect(entity);
					});
			}
			
			// Registered only once for the whole program. On level unload, every tracked circle is
			// pushed back to its pool without touching the list, and the list is then cleared in
			// one step.
			if (myLevelUnloadedListener == null)
			{
				myLevelUnloadedListener = GameContext.eventsManager.registerListener<LevelUnLoadedEvent>(evt =>
				{
					for (int i = 0; i < myUsedCircles.Count; i++)
					{
						freeCircle(myUsedCircles[i], false);
					}
					
					myUsedCircles.Clear();
				});
			}
		}
		
		private static void _runCircle(BaseObject parent, Str circlesColor)
		{
			MeshAnimator circle = getCircleFromPool(circlesColor);
			// The circle's scale is reset because a pooled circle keeps the scale its last tween
			// left it with.
			parent.addChild(circle, circlePosition);
			circle.transform.localScale = defaultCircleScale;
			
			circle.rendererHolder.setAlpha(1);
			circle.rendererHolder.updateShader();
			
			// The scale tween starts at once, while the 0.7 fade from alpha 1 to 0 starts after a
			// 2300 delay. When the fade completes, the circle returns to the pool.
			Tween scaleTween = TweenFactory.scaleTween(circle.transform, 0.3f, 2.4f, true, 3);
			TweenManager.startTween(scaleTween);
			
			Tween alphaTween = TweenFactory.alphaTween(circle.rendererHolder, true, 1, 0, 0.7f, null);
			alphaTween.setCompleteHandler(() => {freeCircle(circle);});
			
			GameContext.jobManager.addDelayed(2300, () =>
			{
				TweenManager.startTween(alphaTween);
				
			}, "AlphaTweenRunnerJob", false);
		}
		
		private static MeshAnimator getCircleFromPool(Str circlesColor)
		{
			Stack<MeshAnimator> circlePool = getCirclesStack(circlesColor);
			if (circlePool.Count == 0)
			{
				MeshAnimator newCircle = (MeshAnimator)AnimatorRegistry.createFromResource(getCirclesResourceName(circlesColor), true, false, false);
				newCircle.setSequence(SystemStrings.str_idle0, SequenceSwitchType.Normal);
				// The colour is stored in the name so that freeCircle can find the right stack
				// through getColorByCircleName.
				newCircle.name = "circle_" + circlesColor;
				newCircle.transform.localScale = defaultCircleScale;
				myUsedCircles.Add(newCircle);
				
				return newCircle;
			}

			MeshAnimator poolCircle = circlePool.Pop();
			myUsedCircles.Add(poolCircle);
			return poolCircle;
		}
		
		private static void freeCircle(MeshAnimator circle, bool removeFromUsedCirclesList = true)
		{
			// A default call on a circle that is no longer tracked returns early. This happens
			// when a fade completes after a level unload has already freed that circle, and the
			// early return stops it being pushed twice.
			if (removeFromUsedCirclesList && !myUsedCircles.Contains(circle))
			{
				return;
			}

			if (myCirclesHolder == null)
			{
				// The holder is created lazily and left inactive, so parked circles are not shown.
				myCirclesHolder = BaseObject.createObject<BaseObject>();
				myCirclesHolder.name = "CirclesHolder";
				GameContext.addObject(myCirclesHolder);
				myCirclesHolder.setActive(false);
			}

			myCirclesHolder.addChild(circle, default(Vector3));
			
			getCirclesStack(getColorByCircleName(circle.name)).Push(circle);
			
			if (removeFromUsedCirclesList)
			{
				myUsedCircles.Remove(circle);
			}
		}
		
		private static Stack<MeshAnimator> getCirclesStack(Str color)
		{
			Stack<MeshAnimator> circlesStack = myCirclesPool.get(color);
			if (circlesStack == null)
			{
				circlesStack = new Stack<MeshAnimator>();
				myCirclesPool.set(color, circlesStack);
			}

			return circlesStack;
		}
		
		private static Str getCirclesResourceName(Str color)
		{
			// Red and blue have their own resources. Every other colour uses the green highlight.
			if (color == SystemStrings.str_red)
			{
				return str_resourceRed;
				
			}
			else if (color == SystemStrings.str_blue)
			{
				return str_resourceBlue;
			}
			else
			{
				return str_resourceGreen;
			}
		}
		
		private static Str getColorByCircleName(string name)
		{
			switch (name)
			{
				case "circle_red":
					return SystemStrings.str_red;

				case "circle_blue":
					return SystemStrings.str_blue;

				case "circle_green":
					return SystemStrings.str_green;

				default:
					// Names other than the three listed colours fall back to Str.Empty.
					return Str.Empty;
			}
		}
	}
}
