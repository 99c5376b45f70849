/*
 * Plays occasional idle animations between plays of a base animation, with the same configuration
 * and job scheme as IdleAnimationFeature but a different switching path. An animation's job acts
 * only while the base sequence plays and the worker_parked flag is set. It then hooks the end of
 * the current base sequence, where it starts the idle directly or, if that sequence has an out
 * sequence, waits on the animation controller's end hook. The number of plays is counted on the
 * entity's blackboard rather than on the Animation object.
 */
using ni.animation.mesh;
using ni.collections;
using ni.entities;
using ni.serialization;
using Gameplay;
using ni.timing;

namespace ni.game.logic.features
{
    public class IdleAnimationFeatureNew : FeatureBase
    {
        private utils.str.Str myBaseAnimation;
        private SequenceSwitchType mySkipBaseIn;
        private readonly ItemList<Animation> myAnimations = new ItemList<Animation>(8);
        private static readonly utils.str.Str cancelIdle = utils.str.Str.create("cancelIdle");

        public class Animation
        {
            /// <summary>
            /// The default of 1, which loadFromJson also uses, means an idle plays once before the
            /// base returns when idleTime is 0.
            /// </summary>
            public int idleCount = 1;
            public utils.str.Str name;
            public int idleTime = 0;
            public utils.str.Str animId;
            public int rMin;
            public int rMax;

            public Animation()
            {
            }

            public Animation(utils.str.Str name, int idleCount)
            {
                this.name = name;
                this.idleCount = idleCount;
            }
        }

        public override void loadFromJson(JsonSerializer json)
        {
            base.loadFromJson(json);

            myBaseAnimation = json.getStr("base");

            if (json.getBool("skipBaseIn", false))
            {
                mySkipBaseIn = SequenceSwitchType.Force;
            }

            var animations = json.getArray("animations");
            if (animations != null)
            {
                for (var i = 0; i < animations.size(); i++)
                {
                    var aJson = animations.getItem(i);

                    var a = new Animation();
                    a.animId = utils.str.Str.create("idleAnim." + i);
                    a.name = aJson.getStr("name");
                    a.idleTime = aJson.getInt("idleTime", 0);
                    a.idleCount = aJson.getInt("idleCount", 1);
                    a.rMin = aJson.getInt("randMin", 0);
                    a.rMax = aJson.getInt("randMax", 0);
                    myAnimations.add(a);
                }
            }
        }

        /// <summary>
        /// Schedules one check with the randMin and randMax bounds and re-queues after each run, so
        /// checks continue until unbind removes the stored handle. The previous handle under animId
        /// is removed, so only the newest job stays pending.
        /// </summary>
        private void queue(Entity entity, EntityView mac, Animation animation, BlackboardComponent blackboardComponent)
        {
            var job = GameContext.gameplayJobManager.addDelayed(animation.rMin, animation.rMax, () =>
            {
                if (mac.getAnimator().getCurrentSequenceName() == myBaseAnimation &&
                    blackboardComponent.blackboard.getParameter(SystemStrings.str_worker_parked) != null)
                {
                    // The animator's end hook defers all switching until the base sequence
                    // finishes its current play.
                    mac.getAnimator().setEndAnimationHook(() =>
                    {
                        var animationController = entity.getComponent<AnimationController>(AnimationController.typeId);
                        // If the ending sequence has an out sequence, the idle starts only when
                        // the animation controller reports the end, and that hook removes itself.
                        // Otherwise the idle starts at once.
                        if (mac.getAnimator().getCurrentSequence().outSequence != null)
                        {
                            animationController.setEndAnimationHook(() =>
                            {
                                mac.getAnimator().setSequence(animation.name);
                                animationController.removeEndAnimationHook();
                            });
                        }
                        else
                        {
                            mac.getAnimator().setSequence(animation.name);
                        }

                        // With idleTime set, a cancel job checks after that delay whether the idle
                        // is still current. If it is, the job returns to the base at the idle's
                        // end and clears both end hooks so no earlier hook fires again.
                        if (animation.idleTime > 0)
                        {
                            var cancelJob = GameContext.gameplayJobManager.addDelayed(animation.idleTime, () =>
                            {
                                if (mac.getAnimator().getCurrentSequenceName() == animation.name)
                                {
                                    animationController.setEndAnimationHook(() =>
                                    {
                                        mac.getAnimator().setSequence(myBaseAnimation, mySkipBaseIn);
                                        mac.getAnimator().setEndAnimationHook(null);
                                        animationController.removeEndAnimationHook();
                                    });
                                }

                            }, "cancelIdleAnimation");

                            blackboardComponent.blackboard.setParameter(cancelIdle, cancelJob);
                        }
                        else
                        {
                            // Without idleTime, the play count lives on the blackboard and is
                            // reset to 0 before counting starts.
                            blackboardComponent.blackboard.setParameter(SystemStrings.str_idleCount, 0);
                            // Each end of the idle adds one. When the count equals idleCount, the
                            // hook is cleared and the base returns; for example, idleCount 2
                            // returns after the second end. A value of 0 or less never matches,
                            // because the first count is already 1.
                            mac.getAnimator().setEndAnimationHook(() =>
                            {
                                var i = (int)blackboardComponent.blackboard.getParameter(SystemStrings.str_idleCount);
                                i++;
                                if (i == animation.idleCount)
                                {
                                    mac.getAnimator().setEndAnimationHook(null);
                                    mac.getAnimator().setSequence(myBaseAnimation, mySkipBaseIn);
                                    mac.getAnimator().setEndAnimationHook(null);
                                }

                                blackboardComponent.blackboard.setParameter(SystemStrings.str_idleCount, i);

                            });
                        }
                    });
                }

                queue(entity, mac, animation, blackboardComponent);

            }, animation.animId.String);

            JobHandle previousJob = blackboardComponent.blackboard.getParameter(animation.animId) as JobHandle;
            if (previousJob != null)
            {
                GameContext.gameplayJobManager.removeJob(previousJob);
            }

            blackboardComponent.blackboard.setParameter(animation.animId, job);
        }

        public override void bind(Entity entity)
        {
            base.bind(entity);

            var blackboardComponent = entity.getComponent<BlackboardComponent>(BlackboardComponent.typeId);
            // Sets the parked flag that every queued job checks, then schedules one job per
            // configured animation.
            blackboardComponent.blackboard.setParameter(SystemStrings.str_worker_parked, true);

            var mac = entity.getComponent<EntityView>(EntityView.typeId);

            for (int i = 0; i < myAnimations.size(); i++)
            {
                var animation = myAnimations.get(i);
                queue(entity, mac, animation, blackboardComponent);
            }
        }

        /// <summary>
        /// Removes each animation's pending job and the shared cancel job and deletes their keys,
        /// then runs the base unbind.
        /// </summary>
        public override void unbind(Entity entity)
        {
            var blackboardComponent = entity.getComponent<BlackboardComponent>(BlackboardComponent.typeId);
            for (int i = 0; i < myAnimations.size(); i++)
            {
                var animation = myAnimations.get(i);
                var job = blackboardComponent.blackboard.getParameter(animation.animId) as JobHandle;
                if (job != null)
                {
                    GameContext.gameplayJobManager.removeJob(job);
                    blackboardComponent.blackboard.deleteParameter(animation.animId);
                }
            }

            var cancelJob = blackboardComponent.blackboard.getParameter(cancelIdle) as JobHandle;
            if (cancelJob != null)
            {
                GameContext.gameplayJobManager.removeJob(cancelJob);
                blackboardComponent.blackboard.deleteParameter(cancelIdle);
            }

            base.unbind(entity);
        }
    }
}
