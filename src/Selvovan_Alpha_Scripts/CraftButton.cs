using ni.game.based.ui;
using ni.utils.str;
using ni.game.based;
using ni.serialization;
using ni.events;
using ni.game.logic.craft;
using ni.utils;
using Gameplay;
using Timing;
using Scheduling;

namespace dracula.ui
{
    public class CraftButton : NIButtonMesh
    {
        Str myCraftRecipeType = Str.Empty;
        private Tween myTweenChain;
        private bool myIsBlinkingInProgress;
        private JobHandle myStopCraftButtonsBlinkingJob;

        protected override void onCreated()
        {
            base.onCreated();

            addListener((btn) =>
            {
                GameContext.Events.fireEvent(new ShowCraftPopupEvent(myCraftRecipeType, transform.position.y));
                GameContext.Sounds.playSound("craft_show", false, 8, false);
                stopBlinking();
            });

            GameContext.Events.registerListener<ni.game.based.LevelUnLoadedEvent>((evn) =>
            {
                if (myStopCraftButtonsBlinkingJob != null)
                {
                    GameContext.Jobs.remove(myStopCraftButtonsBlinkingJob);
                    myStopCraftButtonsBlinkingJob = null;
                }

                stopBlinking();
            });

            GameContext.Events.registerListener<LevelLoadedEvent>((evn) =>
            {
                if (!GameContext.CraftRecipes.isAnyCraftRecipeAvailable(myCraftRecipeType, evn.levelObject.getLevelNum()))
                {
                    setActive(false);
                    return;
                }

                setActive(true);
            });

            GameContext.Events.registerListener<CraftRecipeOpenEvent>((evt) =>
            {
                if (GameContext.CraftRecipes.getCraftRecipeByName(Str.create(evt.myCraftRecipeName)).getType() == myCraftRecipeType)
                {
                    setActive(true);
                }
            });

            GameContext.Events.registerListener<HideCraftPopupEvent>((evn) =>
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

            resetLightness();
            myIsBlinkingInProgress = false;
        }

        public void startBlinking()
        {
            if (!myIsBlinkingInProgress && myTweenChain != null)
            {
                TweenManager.start(myTweenChain);
                myIsBlinkingInProgress = true;

                if (myStopCraftButtonsBlinkingJob != null)
                {
                    GameContext.Jobs.remove(myStopCraftButtonsBlinkingJob);
                }

                myStopCraftButtonsBlinkingJob = GameContext.Jobs.add(
                         GameConfig.TimeToBlinkCraftButton()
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
                TweenManager.stop(myTweenChain);
            }

            resetLightness();
            myIsBlinkingInProgress = false;
        }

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
            base._unSerializeImpl(serializer, false);

            if (callOnCreate)
            {
                onCreated();
            }

            setCraftRecipeType(serializer.getStr("craftRecipeType"));
        }
    }
}
