/*
 * Pops up one earned achievement at a time from AchieveManager's show queue and hides it on a
 * button press, a timeout or level completion. Action events drive it: gameplay start restarts a
 * polling job, and a showAchieveWindow action ensures that the job exists. Each run shows the next
 * queued achievement only while no achievement, fullscreen UI or tutorial is up. showAchieve
 * pauses manuscript execution, shows the window and arms an auto-hide job, and cancelShow undoes
 * all three. The shown flag and both job handles are static, so instances share one poller and one
 * shown state.
 */
using ni.events;
using ni.game.based;
using ni.game.based.text;
using ni.game.based.ui;
using ni.game.gameresources.events;
using ni.manuscript;
using ni.timing;
using ni.utils.math;
using Gameplay;
using UnityEngine;
using ni.game.achievements;
using Timing;
using ni.ui;
using ni.game.tutorial;

namespace dracula.ui
{
    public class AchieveFoundWindow : UIWindowBaseObject
    {
        /// <summary>
        /// Base position that the slide-in tween in onShow offsets vertically, so the window ends
        /// exactly here.
        /// </summary>
        public Vector3 myPositionOffset = Vector3.zero;
        /// <summary>
        /// Static, so it blocks showing across all instances. It is set only by showAchieve and
        /// cleared only by cancelShow.
        /// </summary>
        private static bool isWindowShown = false;
        /// <summary>
        /// Shared handle of the queue polling job. A null value means no job exists, and
        /// createShowJob checks this before adding one.
        /// </summary>
        private static JobHandle myShowQueueJob;
        /// <summary>
        /// Pending auto-hide job for the current popup. It is replaced on every showAchieve and
        /// removed by cancelShow.
        /// </summary>
        private static JobHandle myCancelShowAchieveTooltipJob;

        // UI компоненты
        private MeshAnimatorObject myAchieveIcon;
        private TextObjectTMP myCollectedAchievesText;
        private TextObjectTMP myAchieveName;
        private TextObjectTMP myAchieveDesc;
        private TextObjectTMP myClickToContinueText;
        /// <summary>
        /// Text of CollectedAchievesText as loaded, kept as a format template for a single
        /// completed/total argument, because the displayed text is overwritten on each show.
        /// </summary>
        private string myCollectedString;

        // анимации
        private Tween myTween1, myTween2;
        private NIButtonMesh myOkButton;
        private IListenerHolder myActionEventListenerHolder;
        private Tween myClickToContinueTextTween;
        /// <summary>
        /// Vertical gap between the name's height and the description's position.
        /// </summary>
        private const float lineSpacing = 0.01f;
        protected override void onCreated()
        {
            base.onCreated();

            // находим наши UI компоненты по имени
            myAchieveName = getChildByName<TextObjectTMP>("AchieveName");
            myAchieveDesc = getChildByName<TextObjectTMP>("AchieveDesc");
            myAchieveIcon = getChildByName<MeshAnimatorObject>("AchieveIcon");
            myCollectedAchievesText = getChildByName<TextObjectTMP>("CollectedAchievesText");
            if (myCollectedAchievesText != null)
            {
                myCollectedString = myCollectedAchievesText.getText();
            }
            myClickToContinueText = getChildByName<TextObjectTMP>("ClickToContinueText");
            myOkButton = getChildByName<NIButtonMesh>("OkButton");
            if (myOkButton != null)
            {
                // OK hides through cancelShow, so the flag, the auto-hide job and the manuscript
                // pause are reset the same way as on timeout.
                myOkButton.addListener((btn) =>
                {
                    cancelShow();
                });
            }

            myActionEventListenerHolder = GameContext.eventsManager.registerListener<ActionEvent>((evt) =>
            {
                switch (evt.ACTION)
                {
                    // Removes and then re-adds the polling job, so its 2500 delay counts from the
                    // start of gameplay.
                    case "gameplay:started":
                        {
                            destroyShowJob();
                            createShowJob();
                            break;
                        }
                    case "showAchieveWindow":
                        {
                            // Adds the job only when none exists, so repeated requests do not
                            // stack pollers.
                            createShowJob();
                            break;
                        }
                    case "levelCompleted":
                        {
                            // Hides through a job with zero delay rather than calling cancelShow
                            // inside the event handler.
                            GameContext.jobManager.addDelayed(0, () =>
                            {
                                cancelShow();
                            }, "CancelShowAchieveFoundWindowJob", false, 0);
                            break;
                        }
                }
            });

            // Destroying any instance removes the static polling job. Queue polling then stops for
            // all instances until another action creates the job again.
            addDestroyHandler(() =>
            {
                if (myTween1 != null)
                {
                    myTween1.destroy();
                }
                if (myTween2 != null)
                {
                    myTween2.destroy();
                }
                myActionEventListenerHolder.unlisten();
                destroyShowJob();
            });
        }

        /// <summary>
        /// Adds the polling job only when the shared handle is null. Each run does nothing while an
        /// achievement, fullscreen UI or tutorial is shown. Otherwise it removes itself when the
        /// queue is empty, or shows the next queued achievement. Once removed, only another
        /// gameplay:started or showAchieveWindow action creates it again.
        /// </summary>
        private void createShowJob()
        {
            if (myShowQueueJob == null)
            {
                myShowQueueJob = GameContext.jobManager.addDelayed(2500, () =>
                {
                    if (!isWindowShown && !Clock.isFullscreenUIShown() && !TutorialManager.isTutorialActive())
                    {
                        if (AchieveManager.isShowQueueEmpty())
                        {
                            destroyShowJob();
                            return;
                        }
                        showAchieve(AchieveManager.getAchieveToShow());
                    }
                }, "ShowAchievesQueueJob", true, 0);
            }
        }

        private void destroyShowJob()
        {
            // The handle is nulled after removal so that createShowJob can add a new job.
            GameContext.jobManager.removeJob(myShowQueueJob);
            myShowQueueJob = null;
        }

        protected override void onShow()
        {
            // Resets scale to 0.6 and y to -0.3, so every show starts from the values the tweens
            // animate from.
            transform.localScale = new Vector3(0.6f, 0.6f, transform.localScale.z);
            PositionHelper.setLocalPositionY(transform, -0.3f);

            // The tweens are built once and restarted on later shows. Scale overshoots from 0.6 to
            // 1.06 with a back-out ease, then settles from 1.06 to 1.00.
            if (myTween1 == null)
            {
                Tween[] tweens =
                {
                    new FloatTween(0.5f, 0.6f, 1.06f, Ease.BackOut, value =>
                    {
                        var scale = (float)value;
                        transform.localScale = new Vector3(scale, scale, transform.localScale.z);
                    }, false),
                    new FloatTween(0.1f, 1.06f, 1.00f, EaseIn.sine, value =>
                    {
                        var scale = (float)value;
                        transform.localScale = new Vector3(scale, scale, transform.localScale.z);
                    }, false)
                };
                myTween1 = new TweenSequence(tweens, false);
            }
            myTween1.restart();
            TweenManager.startTween(myTween1);

            if (myTween2 == null)
            {
                // Moves y from -0.3 to 0 on top of myPositionOffset, so the window slides up into
                // that position while it scales.
                myTween2 = new FloatTween(0.5f, -0.3f, 0.0f, null, value =>
                {
                    transform.localPosition = new Vector3(myPositionOffset.x, myPositionOffset.y + (float)value, myPositionOffset.z);
                }, false);
            }
            myTween2.restart();
            TweenManager.startTween(myTween2);

            if (myClickToContinueText != null)
            {
                if(myClickToContinueTextTween == null)
                {
                    // Looped alpha tween on the continue hint, created once and started again on
                    // each show.
                    myClickToContinueTextTween = new TweenSequence(TweenFactory.alphaTween(myClickToContinueText, false, 1.0f, 0.0f, 1.0f, null), false).setLooped(true);
                }
                TweenManager.startTween(myClickToContinueTextTween);
            }
        }

        protected override void onHide()
        {
            // Stops all three tweens so that none keeps writing scale, position or alpha while the
            // window is hidden. The OK button is re-enabled for the next show.
            if (myTween1 != null)
            {
                TweenManager.killTween(myTween1);
            }
            if (myTween2 != null)
            {
                TweenManager.killTween(myTween2);
            }
            if(myClickToContinueTextTween != null)
            {
                TweenManager.killTween(myClickToContinueTextTween);
            }
            if (myOkButton != null)
            {
                myOkButton.setEnabled(true);
            }
        }

        /// <summary>
        /// The name and description children are used without null checks; only the icon and
        /// collected-count children are checked.
        /// </summary>
        public void showAchieve(Achieve achieve)
        {
            // Manuscript execution stays paused while the popup is up, and cancelShow resumes it.
            ManuscriptEngine.allowExecution(false);
            myAchieveName.setText(achieve.getNameKey());
            myAchieveDesc.setText(achieve.getDescriptionKey());
            float nameHeight = myAchieveName.getTextHeight();
            // The description is placed below the parent origin by the name height plus the gap,
            // at x 0 and z -0.01.
            myAchieveDesc.transform.localPosition = new Vector3(0, -nameHeight - lineSpacing, -0.01f);
            float descHeight = myAchieveDesc.getTextHeight();

            float titleHeight = nameHeight + lineSpacing + descHeight;
            Vector3 nameLoc = myAchieveName.transform.localPosition;
            // The name is raised to min(0.62, 0.15 + half the total height rounded to 2 digits). A
            // 0.3 name plus 0.01 plus a 0.49 description gives 0.8, and 0.15 + 0.4 = 0.55. A total
            // of 1.2 gives 0.75, which is capped at 0.62.
            myAchieveName.transform.localPosition = new Vector3(nameLoc.x, Mathf.Min(0.62f, 0.15f + NIMathUtils.roundXdigits(titleHeight / 2f, 2)), nameLoc.z);

            if (myCollectedAchievesText != null)
            {
                // Fills the stored template with, for example, 12/40 when 12 of 40 achievements
                // are completed.
                myCollectedAchievesText.setTextAsIs(string.Format(myCollectedString,
                    AchieveManager.getCompletedAchievesCount() + "/" + AchieveManager.getAchievesCount()));
            }

            if (myAchieveIcon != null)
            {
                myAchieveIcon.setMesh(achieve.getIcon());
            }

            GameContext.soundManager.playSound("achiev_recieved", false, 8, false);

            showNow();
            isWindowShown = true;

            // Any earlier auto-hide job is removed first, so an older timer cannot hide this newly
            // shown achievement early.
            if (myCancelShowAchieveTooltipJob != null)
            {
                GameContext.jobManager.removeJob(myCancelShowAchieveTooltipJob);
            }
            myCancelShowAchieveTooltipJob = GameContext.jobManager.addDelayed(GameConfig.TimeToShowAchieveFoundPopup, () =>
            {
                cancelShow();
            }, "CancelShowAchieveTooltipJob", false, 0);
        }

        /// <summary>
        /// Does nothing unless an achievement is shown, so repeated calls from the button, the
        /// timeout and level completion have no further effect. The auto-hide job is cleared before
        /// hiding.
        /// </summary>
        public void cancelShow()
        {
            if (isWindowShown)
            {
                if (myCancelShowAchieveTooltipJob != null)
                {
                    GameContext.jobManager.removeJob(myCancelShowAchieveTooltipJob);
                    myCancelShowAchieveTooltipJob = null;
                }
                hideNow();
                isWindowShown = false;
                // Finishes the clock's triggered transition and resumes the manuscript execution
                // paused in showAchieve.
                Clock.finishTriggeredTransition(false);
                ManuscriptEngine.allowExecution(true);
            }
        }
    }
}
