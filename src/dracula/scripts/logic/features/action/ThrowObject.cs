/*
 * Throws a newly spawned object from the entity to a dot on the entity waiting in its work
 * center's queue. The object is created from "role", placed at the thrower with configured
 * offsets, and given a 21-point arc path through FollowToDotComponent. A tween grows it from a
 * small scale to the configured one, with an optional full spin. When the object arrives, the
 * tween is cut short, the place actions run on the object with the original callback, and the
 * target's actions run with an empty one. Without a queued request, or when the conditions fail,
 * it completes at once.
 */
using System;
using Gameplay;
using ni.collections;
using ni.entities;
using ni.events;
using ni.game.logic;
using ni.game.logic.actions;
using ni.game.logic.features;
using ni.game.logic.workqueue;
using ni.game.units;
using ni.serialization;
using ni.timing;
using ni.utils;
using ni.utils.math;
using ni.utils.str;
using Timing;
using UnityEngine;

namespace dracula.logic.features
{
	public class ThrowObject : ActionBase
	{
		//Скорость
		private float mySpeed = 0.04f;
		/// <summary>
		/// Final scale the object grows to, starting from the fixed 0.2 set in process.
		/// </summary>
		private float myScaleX = 0.6f;
		private float myScaleY = 0.6f;
		/// <summary>
		/// Offsets passed to placeEntityAtDot when the object is placed at the thrower.
		/// </summary>
		private float myXOffset;
		private float myYOffset;
		private float myZOffset;
		/// <summary>
		/// When true, the tween also rotates the object, using the angle formula in process.
		/// </summary>
		private bool isRotating = true;
		private Str targetDot;
		private Str myRole;
		//действия после достижения сущностью (на месте "кидателя")
		private ItemList<ActionBase> myActions = new ItemList<ActionBase>(8);
		/// <summary>
		/// Run on the target entity once the object lands; their completion is ignored.
		/// </summary>
		private ItemList<ActionBase> myActionsOnTarget = new ItemList<ActionBase>(8);

		public override void loadFromJson(JsonSerializer json)
		{
			base.loadFromJson(json);
			mySpeed = json.getFloat("speed", 0.04f);
			myXOffset = json.getFloat("xOffset", 0f);
			myYOffset = json.getFloat("yOffset", 0f);
			myZOffset = json.getFloat("zOffset", 0f);
			targetDot = json.getStr("targetDot");
			myScaleX = json.getFloat("scaleX", 0.6f);
			myScaleY = json.getFloat("scaleY", 0.6f);
			myRole = json.getStr("role");
			isRotating = json.getBool("isRotating", true);
			JsonSerializer.Array actionsAtPlace = json.getArray("actionsAtPlace");
			JsonSerializer.Array actionsAtPlaceOnTarget;
			if (actionsAtPlace != null)
			{
				for (int i = 0; i < actionsAtPlace.size(); i++)
				{
					JsonSerializer actionJson = actionsAtPlace.getItem(i);
					myActions.add(ActionFabric.loadFromJson(actionJson));
				}
			}
			actionsAtPlaceOnTarget = json.getArray("actionsAtPlaceOnTarget");
			if (actionsAtPlaceOnTarget != null)
			{
				for (int i = 0; i < actionsAtPlaceOnTarget.size(); i++)
				{
					JsonSerializer actionJson = actionsAtPlaceOnTarget.getItem(i);
					myActionsOnTarget.add(ActionFabric.loadFromJson(actionJson));
				}
			}
		}

		public override ActionBase createInstance()
		{
			return new ThrowObject();
		}

		public override void process(FeatureBase feature, Entity entity, ActionCallback complete)
		{
			base.process(feature, entity, complete);
            if (checkAllConditions(entity))
            {
                WorkCenterComponent workCenter = entity.getComponent<WorkCenterComponent>(WorkCenterComponent.typeId);

                AddEntityToQueueEvent workRequest = workCenter.queueEvent;
                if (workRequest != null)
                {
                    Entity newEntity = GameContext.objectsManager.createAndBindEntity(myRole);
                    newEntity.getComponent<NameComponent>(NameComponent.typeId).setName(myObjName);
                    GameContext.objectsManager.bindEntity(newEntity);

                    BaseObjectComponent baseObjectComponent = newEntity.getComponent<BaseObjectComponent>(BaseObjectComponent.typeId);
                    EntityView view = newEntity.getComponent<EntityView>(EntityView.typeId);

                    // The object is forced to 0.2 first, so the old scale read back is 0.2, and
                    // with the defaults the growth delta is 0.4 on each axis.
                    baseObjectComponent.setScale(0.2f, 0.2f);
                    float oldScaleX = baseObjectComponent.getScaleX();
                    float oldScaleY = baseObjectComponent.getScaleY();

                    float deltaScaleX = myScaleX - oldScaleX;
                    float deltaScaleY = myScaleY - oldScaleY;

                    float oldAngle = baseObjectComponent.getAngle();
                    // With a start angle of 0 the delta is 360, so the spin covers one full turn.
                    float deltaAngle = 360 - oldAngle;


                    UnitsManager.placeEntityAtDot(newEntity, Str.Empty, entity, false, myXOffset, myYOffset, myZOffset);

                    // The target point is the queued entity's targetDot in world space; the path
                    // below starts from the object's position after placement.
                    Vector3 target = DotComponent.getDotWorldPosition(workRequest.myEntity, targetDot);
                    
                    //летим
                    flyToTarget(newEntity, baseObjectComponent.getPosition(), target);
                    
                    // At t = 1 the scale equals the start value and the angle is 2·old − 360; at t
                    // = 0 the scale reaches myScaleX/Y and the angle is back to old. Example: an
                    // old scale of 0.2 and a target of 0.6 give 0.4 at t = 0.5, and an old angle
                    // of 0 gives −360 at t = 1 and −180 at t = 0.5.
                    Tween tween = new FloatTween(1.5f, 1, 0, EaseIn.ease, delegate(object value)
                    {
                        float t = (float)value;
                        
                        float scaleX = oldScaleX + deltaScaleX * (1 - t);
                        float scaleY = oldScaleY + deltaScaleY * (1 - t);
                        
                        baseObjectComponent.setScale(scaleX, scaleY);

                        if(isRotating)
                        {
                            float angle = oldAngle - deltaAngle * t;
                            baseObjectComponent.setAngle(angle);
                        }
                    }, true);
                    // Stops the tween if the object's view is destroyed first, so the tween
                    // callback no longer updates a removed object.
                    view.getAnimator().addDestroyHandler(new HookHandler(delegate { if (!tween.isFinished()) { tween.complete(false); tween.destroy(); } }));
                    
                    TweenManager.startTween(tween);
                    
                    newEntity.getComponent<FollowToDotComponent>(FollowToDotComponent.typeId).onEndListener = delegate
                    {
                        // Cuts the tween short if the object lands before the tween has finished.
                        if (!tween.isFinished())
                        {
                            tween.complete(false);
                            tween.destroy();
                        }
                        // complete is passed here, so the throw counts as finished only when the
                        // object arrives.
                        processAllActions(feature, myActions, newEntity, complete);
                        processAllActions(feature, myActionsOnTarget, workRequest.myEntity, delegate { });
                    };
                }
                else
                {
                    complete();
                }
            }
            else
            {
                complete();
            }
        }

        /// <summary>
        /// Fills the follow component's POINTS with an arc from start to finish and marks it as
        /// flying at a constant mySpeed. The points are appended, so anything already in the list
        /// stays ahead of them.
        /// </summary>
        private void flyToTarget(Entity entity, Vector3 startPosition, Vector3 finishPosition)
        {
            FlyComponent flyComponent = entity.getComponent<FlyComponent>(GameContext.componentsManager.getType<FlyComponent>());
            flyComponent.flySpeedFunction = () => mySpeed;
            FollowToDotComponent followComponent = entity.getComponent<FollowToDotComponent>(GameContext.componentsManager.getType<FollowToDotComponent>());
            followComponent.isFlying = true;

		    // Arc height: throws shorter than 0.4 horizontally fly flat, and longer ones bulge by
		    // their horizontal distance minus 0.01. For example, start x 0 and finish x 2 give
		    // 1.99.
		    float shakeY = Math.Abs(finishPosition.x - startPosition.x) < 0.4 ? 0 : -(0.01f) + Math.Abs(finishPosition.x - startPosition.x);
			Vector3 deltaPos = new Vector3(finishPosition.x - startPosition.x, finishPosition.y - startPosition.y, startPosition.z);
            // 20 evenly spaced steps; each x and y step is a twentieth of the distance.
            int dotsCount = 20;
            float deltaX = deltaPos.x / dotsCount;
            float deltaY = deltaPos.y / dotsCount;

            Vector3 addPosition;
            float yBounce;

            //первая половина пути
			for (int i = 1; i <= dotsCount/2; ++i)
            {
                // The bulge term shakeY·i/20/2 grows to shakeY/4 at i = 10. Example: for start
                // (0,0,0) and finish (2,1,0) the step is (0.1, 0.05), so at i = 10 the point is x
                // 1, y 0.5 + 1.99·10/40 ≈ 0.9975.
                yBounce =  startPosition.y + deltaY*i + shakeY*i/dotsCount/2;
                addPosition = new Vector3(startPosition.x + deltaX* i, yBounce , startPosition.z);
                followComponent.POINTS.Add(addPosition);
            }

			//вторая половина пути
            for (int i = dotsCount / 2 + 1; i <= dotsCount; i++)
            {
                // The bulge shrinks back to zero at i = 20, so the last computed point lies on the
                // straight line at the finish x and y.
                yBounce = startPosition.y + deltaY * i + shakeY*(dotsCount - i)/dotsCount/2;
				// Second-half points take the finish depth minus 0.001, while first-half points
				// keep the start depth.
				addPosition = new Vector3(startPosition.x + deltaX * i, yBounce, finishPosition.z - 0.001f);
                followComponent.POINTS.Add(addPosition);
			}
			// The exact finish position closes the path, so the follow component ends on the
			// target dot.
			followComponent.POINTS.Add(finishPosition);
        }
    }
}
