/*
 * Shows a one-at-a-time craft result window when a CheckCraftActionEvent arrives and nothing else
 * holds the game: no window already shown, clock unlocked, no tutorial. Showing locks the clock
 * and stops manuscript execution, and cancelShow, reached from the OK button or a "levelCompleted"
 * action, undoes both. A static flag shared by every instance tracks whether one is up. onShow
 * plays a scale-up bounce, a slide-up and a looping fade on the continue text, and onHide stops
 * them. The destroy handler releases the tweens and both event subscriptions.
 */
using ni.ui;
using ni.game.based;
using ni.game.based.text;
using ni.game.based.ui;
using ni.game.gameresources.events;
using ni.utils;
using ni.manuscript;
using ni.events;
using ni.game.tutorial;
using ni.game.logic;
using ni.utils.str;
using dracula.logic.actions;
using ni.game.logic.craft;
using UnityEngine;
using Gameplay;
using Timing;

namespace dracula.ui
{
    public class CraftCompleteWindow : UIWindowBaseObject
    {
        /// <summary>
        /// Static, so it is shared by all instances; it blocks a second window while one is visible
        /// and lets cancelShow skip the unlock when nothing is shown.
        /// </summary>
        private static bool isWindowShown;

        private MeshAnimatorObject myIcon0;
        private MeshAnimatorObject myIcon1;
        private MeshAnimatorObject myIcon2;
        private MeshAnimatorObject myIcon3;
        private TextObjectTMP myTitleText;
        private TextObjectTMP myDescriptionText;
        private TextObjectTMP myClickToContinueText;

        private Tween myTween1;
        private Tween myTween2;

        /// <summary>
        /// Base local position the slide tween animates towards; the tween adds its value to the y
        /// component.
        /// </summary>
        public Vector3 myPositionOffset = Vector3.zero;
        private NIButtonMesh myOkButton;

        /// <summary>
        /// Held so the destroy handler can unsubscribe; without it the lambdas would keep firing on
        /// a destroyed window.
        /// </summary>
        private IListenerHolder myActionEventListenerHolder;
        private IListenerHolder myCheckCraftActionEventListenerHolder;
        private Tween myClickToContinueTextTween;

        protected override void onCreated()
        {
            base.onCreated();

            myTitleText = getChildByName<TextObjectTMP>("TitleText");
            myDescriptionText = getChildByName<TextObjectTMP>("DescriptionText");

            myIcon0 = getChildByName<MeshAnimatorObject>("Icon0");
            myIcon1 = getChildByName<MeshAnimatorObject>("Icon1");
            myIcon2 = getChildByName<MeshAnimatorObject>("Icon2");
            myIcon3 = getChildByName<MeshAnimatorObject>("Icon3");
            myClickToContinueText = getChildByName<TextObjectTMP>("ClickToContinueText");
            myOkButton = getChildByName<NIButtonMesh>("OkButton");

            if (myOkButton != null)
            {
                myOkButton.addListener((btn) =>
                {
                    cancelShow();
                });
            }

            myActionEventListenerHolder = GameContext.eventsManager.registerListener<ActionEvent>((evt) =>
            {
                if (evt.ACTION == "levelCompleted")
                {
                    // The cancel is scheduled through the job manager with zero delay instead of
                    // being called directly, so the hide runs from the job queue rather than
                    // inside this event handler.
                    GameContext.jobManager.addDelayed(0, () => { cancelShow(); }, "CancelShowCraftCompleteWindowJob", false, 0);
                }
            });

            myCheckCraftActionEventListenerHolder = GameContext.eventsManager.registerListener<CheckCraftActionEvent>((evt) =>
            {
                if (
                    !isWindowShown &&
                    !Clock.isLocked() &&
                    !TutorialManager.isTutorialActive()
                )
                {
                    // Execution and the clock are stopped before the window shows; cancelShow is
                    // the only place here that restarts them.
                    ManuscriptEngine.allowExecution(false);
                    Clock.setLocked(true);

                    // Icons 0 to 2 show the first three cost entries and icon 3 the first result;
                    // each is set only when the entry exists, so a shorter list leaves the
                    // remaining icons with their previous meshes.
                    if (myIcon0 != null && evt.cost.Count > 0)
                    {
                        var data = LogicHelper.getIcon2Name(evt.cost[0].getFirst());
                        myIcon0.setMesh(data);
                    }

                    if (myIcon1 != null && evt.cost.Count > 1)
                    {
                        var data = LogicHelper.getIcon2Name(evt.cost[1].getFirst());
                        myIcon1.setMesh(data);
                    }

                    if (myIcon2 != null && evt.cost.Count > 2)
                    {
                        var data = LogicHelper.getIcon2Name(evt.cost[2].getFirst());
                        myIcon2.setMesh(data);
                    }

                    if (myIcon3 != null && evt.result.Count > 0)
                    {
                        var data = LogicHelper.getIcon2Name(evt.result[0].getFirst());
                        myIcon3.setMesh(data);

                        // Text keys are built from the result's first value wrapped in percent
                        // signs, e.g. a result "sword" gives "%sword_crafted_label%" and
                        // "%sword_crafted_desc%".
                        myTitleText.setText("%" + evt.result[0].getFirst() + "_crafted_label%", "");
                        myDescriptionText.setText("%" + evt.result[0].getFirst() + "_crafted_desc%", "");
                    }

                    showNow();
                    isWindowShown = true;
                }
            });

            addDestroyHandler(() =>
            {
                if (myTween1 != null)
                {
                    myTween1.destroy(false);
                }
                if (myTween2 != null)
                {
                    myTween2.destroy(false);
                }
                myActionEventListenerHolder.unlisten();
                myCheckCraftActionEventListenerHolder.unlisten();
            }, null);
        }

        protected override void onShow()
        {
            // The starting pose, scale 0.6 and 0.3 lower, must match the tweens' start values or
            // the window would jump on the first frame.
            transform.localScale = new Vector3(0.6f, 0.6f, transform.localScale.z);
            PositionHelper.offsetLocalY(transform, -0.3f);

            if (myTween1 == null)
            {
                // Scale goes from 0.6 up to 1.06 and then eases back to 1, giving a small
                // overshoot.
                Tween[] scaleTweens = new Tween[]
                {
                    new FloatTween(0.5f, 0.6f, 1.06f, Ease.BackOut, (val) => {
                        float value = (float)val;
                        transform.localScale = new Vector3(value, value, transform.localScale.z);
                    }, false),

                    new FloatTween(0.1f, 1.06f, 1, EaseIn.Back, (val) => {
                        float value = (float)val;
                        transform.localScale = new Vector3(value, value, transform.localScale.z);
                    }, false)
                };
                // Tweens are built once on first show and reused with restart afterwards.
                myTween1 = new TweenSequence(scaleTweens, false);
            }
            myTween1.restart();
            TweenManager.startTween(myTween1);

            if (myTween2 == null)
            {
                // Animates a value from -0.3 to 0 added to the offset's y, e.g. an offset y of 2
                // moves the window from 1.7 up to 2.
                myTween2 = new FloatTween(0.5f, -0.3f, 0, null, (val) => {
                    transform.localPosition = new Vector3(myPositionOffset.x, myPositionOffset.y + (float)val, myPositionOffset.z);
                }, false);
            }
            myTween2.restart();
            TweenManager.startTween(myTween2);

            if (myClickToContinueTextTween == null)
            {
                // Alpha of the continue text goes from 1 to 0 and loops for as long as the window
                // is shown.
                myClickToContinueTextTween = new TweenSequence(TweenFactory.alphaTween(myClickToContinueText, false, 1, 0, 1, null), false).setLooped(true);
            }
            TweenManager.startTween(myClickToContinueTextTween);
        }

        protected override void onHide()
        {
            if (myTween1 != null)
            {
                TweenManager.killTween(myTween1);
            }
            if (myTween2 != null)
            {
                TweenManager.killTween(myTween2);
            }
            if (myClickToContinueTextTween != null)
            {
                TweenManager.killTween(myClickToContinueTextTween);
            }
            if (myOkButton != null)
            {
                // Re-enables the OK button so it responds on the next show.
                myOkButton.setEnabled(true);
            }
        }

        public void cancelShow()
        {
            // Does nothing when no window is shown, so repeated calls from the button and the
            // level-completed job do not unlock twice.
            if(isWindowShown)
            {
                hideNow();
                isWindowShown = false;
                Clock.setLocked(false);
                ManuscriptEngine.allowExecution(true);
            }
        }
    }
}
