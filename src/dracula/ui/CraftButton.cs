/*
 * Drives a craft-panel button tied to one recipe type: clicking it fires a show-popup event with
 * the type and the button's height, plays a sound and stops any blinking. Level loads show or hide
 * it depending on whether that type has an available recipe, and opening a matching recipe shows
 * it. Blinking is a looped brightness tween that startBlinking runs until a delayed job calls
 * stopBlinking. The recipe type and tween are set during unserialization, after onCreated, so a
 * button with an empty type never blinks.
 */
using ni.game.based.ui;
using ni.timing;
using ni.utils.str;
using ni.game.based;
using ni.serialization;
using ni.events;
using ni.game.logic.craft;
using ni.utils;
using Gameplay;
using Timing;

namespace dracula.ui
{
    public class CraftButton : NIButtonMesh
    {
        /// <summary>
        /// Recipe type this button represents; filled from the "craftRecipeType" serialized field
        /// and sent with the popup event.
        /// </summary>
        Str myCraftRecipeType = Str.Empty;
        private Tween myTweenChain;
        /// <summary>
        /// Guards startBlinking so a second call while the tween runs does not start it again or
        /// reschedule the stop job.
        /// </summary>
        private bool myIsBlinkingInProgress;
        /// <summary>
        /// Handle of the pending delayed stop job; kept so it can be removed on level unload or
        /// replaced by a later startBlinking.
        /// </summary>
        private JobHandle myStopCraftButtonsBlinkingJob;

        protected override void onCreated()
        {
            base.onCreated();

            addListener((btn) =>
            {
                GameContext.eventsManager.fireEvent(new ShowCraftPopupEvent(myCraftRecipeType, transform.position.y));
                GameContext.soundManager.playSound("craft_show", false, 8, false);
                stopBlinking();
            });

            GameContext.eventsManager.registerListener<ni.game.based.LevelUnLoadedEvent>((evn) =>
            {
                // Removing the pending stop job here keeps it from firing stopBlinking into the
                // next level.
                if (myStopCraftButtonsBlinkingJob != null)
                {
                    GameContext.jobManager.removeJob(myStopCraftButtonsBlinkingJob);
                    myStopCraftButtonsBlinkingJob = null;
                }

                stopBlinking();
            });

            GameContext.eventsManager.registerListener<LevelLoadedEvent>((evn) =>
            {
                // Visibility is decided per level: the button is shown only when the objects
                // manager reports an available recipe of this type for the loaded level number.
                if (!GameContext.objectsManager.isAnyCraftRecipeAvailable(myCraftRecipeType, evn.levelObject.getLevelNum()))
                {
                    setActive(false);
                    return;
                }

                setActive(true);
            });

            GameContext.eventsManager.registerListener<CraftRecipeOpenEvent>((evt) =>
            {
                // Looks the opened recipe up by name and compares its type; this path only ever
                // shows the button, never hides it.
                if (GameContext.objectsManager.getCraftRecipeByName(Str.create(evt.myCraftRecipeName)).getType() == myCraftRecipeType)
                {
                    setActive(true);
                }
            });

            GameContext.eventsManager.registerListener<HideCraftPopupEvent>((evn) =>
            {
                setState(NIButtonStates.up);
            });
        }

        public Str getCraftRecipeType()
        {
            return myCraftRecipeType;
        }

        private void setCraftRecipeType(Str craftRecipeType)
        {
            myCraftRecipeType = craftRecipeType;
            if (!Str.isNullOrEmpty(craftRecipeType))
            {
                Tween tween1 = TweenFactory.createFloat(myMeshAnimator.rendererHolder, true, 0, 0.8f, 1.25f, Ease.Linear);
                Tween tween2 = TweenFactory.createFloat(myMeshAnimator.rendererHolder, true, 0.8f, 0, 1.25f, null);
                myTweenChain = new TweenSequence(new Tween[] { tween1, tween2 }, true).setLooped(true);
            }

            // Brightness is forced to 0 and the blinking flag cleared, so the button starts unlit
            // and idle whatever the previous type was.
            resetLightness();
            myIsBlinkingInProgress = false;
        }

        public void startBlinking()
        {
            // Does nothing when already blinking or when no tween was built because the type was
            // empty.
            if (!myIsBlinkingInProgress && myTweenChain != null)
            {
                TweenManager.startTween(myTweenChain);
                myIsBlinkingInProgress = true;

                // Any earlier stop job is dropped before a new one is scheduled, so only one is
                // pending at a time.
                if (myStopCraftButtonsBlinkingJob != null)
                {
                    GameContext.jobManager.removeJob(myStopCraftButtonsBlinkingJob);
                }

                myStopCraftButtonsBlinkingJob = GameContext.jobManager.addDelayed(
                         GameConfig.TimeToBlinkCraftButton
                        , () => { stopBlinking(); }
                        , "StopCraftButtonsBlinkingJob",
                        true,
                        0
                    );
            }
        }

        public void stopBlinking()
        {
            if (myTweenChain != null)
            {
                TweenManager.killTween(myTweenChain);
            }

            resetLightness();
            myIsBlinkingInProgress = false;
        }

        /// <summary>
        /// Keeps hue, saturation and alpha and sets only the brightness (z) component to 0, undoing
        /// whatever the pulse tween left behind.
        /// </summary>
        public void resetLightness()
        {
            var hsba = myMeshAnimator.rendererHolder.getHSBA();
            myMeshAnimator.rendererHolder.setHSBA(new UnityEngine.Vector4(hsba.x, hsba.y, 0, hsba.w));
        }

        public override void serialize(JsonSerializer serializer)
        {
            base.serialize(serializer);
            serializer.add("craftRecipeType", myCraftRecipeType);
        }

        protected override void _unSerializeImpl(JsonSerializer serializer, bool callOnCreate)
        {
            // The base is told not to call onCreated so it runs here instead, after the base
            // fields are read and before the recipe type is applied.
            base._unSerializeImpl(serializer, false);

            if (callOnCreate)
            {
                onCreated();
            }

            setCraftRecipeType(serializer.getStr("craftRecipeType"));
        }
    }
}
