using System;
using System.Collections.Generic;
using ni.entities;
using ni.events;
using ni.timing;
using ni.ui;
using ni.camera;
using ni.game.based;
using ni.utils.math;
using ni.utils.str;
using ni.utils.calc;
using ni.game.based.ui;
using ni.game.based.text;
using ni.game.gameresources.events;
using ni.game.logic;
using Gameplay;
using Timing;
using dracula;

namespace dracula.ui
{

    /// <summary>
    /// Window that shows the current level's tasks as a left-to-right row of text containers inside
    /// the "TasksBack" background and hosts the booster slots through the nested BonusManager. It
    /// reacts to booster start/finish, booster-add and "updateTasksPanel" events. initialize() must
    /// run once the level object exists; until then the level field is null and the task and
    /// booster methods leave tasks and booster groups untouched.
    /// </summary>
    public class LevelTasksPanel : UIWindowBase
    {
        /// <summary>
        /// Owns every booster-slot widget. It is wired to this panel's children in onCreated and
        /// gets the level in initialize.
        /// </summary>
        private BonusManager myBoosterManager = new BonusManager();

        /// <summary>
        /// Null when the current level object is not a DraculaLevel; every task method checks this
        /// before touching tasks.
        /// </summary>
        private DraculaLevel myDraculaLevel;

        /// <summary>
        /// Parent of all task containers; its window width limits how many tasks can be shown.
        /// </summary>
        private Multiline myTasksBack;

        /// <summary>
        /// Pool of task containers that only grows; container i shows task i of the level.
        /// </summary>
        private List<TaskUIContainer> myTaskUIContainers;

        /// <summary>
        /// First container's x, local to TasksBack; the y and z below are shared by every
        /// container.
        /// </summary>
        private const float initialXOffset = 1.2f;
        private const float defaultYpositionTask = -0.52f;
        private const float defaultZpositionTask = -0.25f;

        protected override void onCreated()
        {
            base.onCreated();

            // Looks up the booster widgets by child name on this panel, so it must run before any
            // event can reach the booster manager.
            myBoosterManager.initialize(this);

            clearHoverCollider();
            myTasksBack = getChildByName<Multiline>("TasksBack");
            myTaskUIContainers = new List<TaskUIContainer>();
            // Five containers are created up front, hidden; initializeTasks grows the pool when a
            // level has more tasks.
            addTaskUIContainers(5);

            // A started event goes to onStartBooster and a finished one to onFinishBooster; clicks
            // on slot buttons and the automatic start of groups 1 and 2 both arrive here.
            listenEvents<BoosterEvent>((BoosterEvent evt) =>
            {
                if (evt.isStarted)
                {
                    myBoosterManager.onStartBooster(evt.boosterName);
                }
                else
                {
                    myBoosterManager.onFinishBooster(evt.boosterName);
                }
            });

            // The work runs in a zero-delay job. The group's UI is reset and rebuilt from its
            // first booster. Groups 3 to 5 share the chained horizontal bar, so it restarts from
            // its first slot. Adding group 4 also rebuilds group 3, because group 3's sequence
            // depends on whether group 4 has boosters, and relayouts the panel so the central
            // slots are recounted.
            listenEvents<BoosterAddEvent>((BoosterAddEvent evt) =>
           {
               GameContext.jobManager.addDelayed(0, () =>
                {
                    GameContext.soundManager.playSound("booster_add", false, 8, false);
                    myBoosterManager.resetBoosterGroup(evt.group);
                    myBoosterManager.initBoosterGroup(evt.group);

                    if (evt.group >= 3 && evt.group <= 5)
                    {
                        myBoosterManager.restartHorizontalProgressbar();

                        if (evt.group == 4)
                        {
                            myBoosterManager.initBoosterGroup(evt.group - 1);
                            setPanelPositionAndSize();
                        }
                    }
                }, "BoosterAddJob");
           });

            // Fired by a TaskUIContainer when its completion tween finishes, so completed tasks
            // can be re-sorted out of the visible area.
            listenEvents<ActionEvent>((ActionEvent evt) => {
                if (evt.ACTION == "updateTasksPanel")
                {
                    updateTasks();
                }
            });

            // Removes a pending delayed tooltip job so it does not outlive the panel.
            addDestroyHandler(() =>
            {
                myBoosterManager.cancelBonusInfoTooltipJobs();
            });
        }

        /// <summary>
        /// Layout must run before the tasks are set up: getTasksCountThatFitIntoWindow reads
        /// TasksBack's window width, which setPanelPositionAndSize sets. The level is handed to the
        /// booster manager first because the central slot layout reads it.
        /// </summary>
        public void initialize()
        {
            myDraculaLevel = LevelObject.getLevelObject() as DraculaLevel;
            myBoosterManager.setDraculaLevel(myDraculaLevel);

            setPanelPositionAndSize();

            if (myDraculaLevel != null)
            {
                initializeTasks();
                myBoosterManager.resetBoosters();
            }

            // Cleared so the active-booster pair statistic only counts switches between boosters
            // used on this level.
            myBoosterManager.myLastUsedActiveBooster = Str.Empty;
        }

        /// <summary>
        /// Binds each task to a container, shows only as many as fit in TasksBack's width, then
        /// positions every bound container.
        /// </summary>
        private void initializeTasks()
        {
            if (myDraculaLevel != null)
            {
                int tasksAmount = myDraculaLevel.getTasksCount();
                if (tasksAmount > myTaskUIContainers.Count)
                {
                    // addTaskUIContainers fills up to the given total, so passing the task count
                    // grows the pool to exactly that size.
                    addTaskUIContainers(tasksAmount);
                }

                for (int i = 0; i < tasksAmount; i++)
                {
                    myTaskUIContainers[i].initialize(myDraculaLevel.getTask(i));
                }

                // Must follow the initialize loop, because each container's width comes from its
                // freshly set task text.
                int maxVisibleItems = getTasksCountThatFitIntoWindow();

                // Runs over the whole pool, so containers left over from a level with more tasks
                // are hidden as well.
                for (int i = 0; i < myTaskUIContainers.Count; i++)
                {
                    myTaskUIContainers[i].setActive(i < maxVisibleItems);
                }        
                
                // Hidden containers are positioned too, so they are already in place when a later
                // update shows them.
                arrangeTasks(tasksAmount);
            }
        }

        /// <summary>
        /// Keeps the visible row meaningful when not every task fits. If any hidden task is still
        /// incomplete, the level sorts its tasks and every container is rebound in the new order;
        /// visibility is then recomputed. Example: 6 tasks, 4 fit; if task 5 is incomplete the sort
        /// runs, if tasks 5 and 6 are both complete only visibility changes.
        /// </summary>
        private void updateTasks()
        {
            if (myDraculaLevel != null)
            {
                int maxVisibleItems = getTasksCountThatFitIntoWindow();
                int totalTasks = myDraculaLevel.getTasksCount();

                if (maxVisibleItems < totalTasks)
                {
                    bool doSort = false;
                    // Only the tasks beyond the visible count are checked.
                    for (int i = maxVisibleItems; i < totalTasks; i++)
                    {
                        if (!myDraculaLevel.getTask(i).isComplete())
                        {
                            doSort = true;
                            break;
                        }
                    }

                    if (doSort)
                    {
                        myDraculaLevel.sortTasks();
                        // initialize detaches the container from its previous task, so after
                        // rebinding each container follows only its new task.
                        for (int i = 0; i < totalTasks; i++)
                        {
                            myTaskUIContainers[i].initialize(myDraculaLevel.getTask(i));
                        }
                        // New texts change the container widths, so positions are recomputed.
                        arrangeTasks(totalTasks);
                    }
                }

                // Recomputed even without a sort, since a screen size change alters how many fit.
                // Containers beyond the task count keep the hidden state set in initializeTasks.
                for (int i = 0; i < totalTasks; i++)
                {
                    myTaskUIContainers[i].setActive(i < maxVisibleItems);
                }
            }
        }

        /// <summary>
        /// Starts from all tasks and drops one from the right until the summed container widths
        /// fall below TasksBack's width less 1.89. The do-while decrements after measuring, so the
        /// final +1 returns the count that last passed. Example: widths 2, 2, 2 and a limit of 5:
        /// n=3 gives 6, n=2 gives 4 &lt; 5, loop ends and 2 is returned.
        /// </summary>
        private int getTasksCountThatFitIntoWindow()
        {
            int maxVisibleItems = myDraculaLevel.getTasksCount();
            float panelRequiredWidth;
            float panelMaxWidth = myTasksBack.getWindowWidth() - 1.89f;

            do
            {
                panelRequiredWidth = getContainersWidth(maxVisibleItems);
                maxVisibleItems--;
            } while (panelRequiredWidth >= panelMaxWidth);
            return maxVisibleItems + 1;
        }

        /// <summary>
        /// Sums getXOffset (text width plus a fixed gap) of the first tasksCount containers; the
        /// count must not exceed the pool size.
        /// </summary>
        private float getContainersWidth(int tasksCount)
        {
            float containersWidth = 0;
            for (int i = 0; i < tasksCount; i++)
            {
                containersWidth += myTaskUIContainers[i].getXOffset();
            }
            return containersWidth;
        }

        /// <summary>
        /// Adds containers from the current pool size up to tasksCount and does nothing when the
        /// pool is already that large. Each is parented to TasksBack, so arrangeTasks places them
        /// in its local space, and starts hidden.
        /// </summary>
        private void addTaskUIContainers(int tasksCount)
        {
            for (int i = myTaskUIContainers.Count; i < tasksCount; i++)
            {
                TaskUIContainer container = createObject<TaskUIContainer>();
                myTasksBack.addChild(container);
                container.setActive(false);
                myTaskUIContainers.Add(container);
            } 
        }

        protected override void onHide()
        {
            // Also cancels a pending show job, so the tooltip cannot reappear after the panel
            // hides.
            myBoosterManager.hideBonusInfoTooltip();
        }

        /// <summary>
        /// Places containers left to right from x 1.2, each one after the previous one's width.
        /// Example: text widths 1.0 and 1.5 put the first at 1.2 and the second at 1.2 + 0.5 + 1.0
        /// = 2.7.
        /// </summary>
        private void arrangeTasks(int tasksCount)
        {
            float containerOffset = initialXOffset;
            for (int i = 0; i < tasksCount; i++)
            {
                myTaskUIContainers[i].transform.localPosition = new UnityEngine.Vector3(containerOffset, defaultYpositionTask, defaultZpositionTask);
                containerOffset += myTaskUIContainers[i].getXOffset();
            }
        }

        protected override void onChangeScreenSize(ScreenSizeEvent evt)
        {
            base.onChangeScreenSize(evt);

            // The panel is resized first because updateTasks counts visible tasks against the new
            // width.
            setPanelPositionAndSize();
            updateTasks();
        }

        /// <summary>
        /// Sizes the stretchable middle part of TasksBack from the 16:9 camera edge, then moves it
        /// horizontally by half its resulting width. It then places the side booster slots and,
        /// when a level is known, the central ones. Example: a max X of 8 gives a part width of (8
        /// - 3.36) * 2 = 9.28.
        /// </summary>
        private void setPanelPositionAndSize()
        {
            float panelwidth = (CameraUtils.getMaxX16x9() - 3.36f) * 2;
            myTasksBack.setPartWidth(2, panelwidth);
            myTasksBack.applyModifications();
            myTasksBack.transform.position = PositionHelper.offsetX(myTasksBack.transform.position, -myTasksBack.getWindowWidth() / 2);

            myBoosterManager.calculateBoosterPositions();

            if (myDraculaLevel != null)
            {
                // Counts groups 3, 4, 5 in order and stops at the first empty one. Example:
                // boosters in groups 3 and 5 but not 4 give a count of 1.
                int centerBoostersCount = 0;
                if (myDraculaLevel.getBoostersAmountInGroup(3) > 0)
                {
                    centerBoostersCount ++;
                    if (myDraculaLevel.getBoostersAmountInGroup(4) > 0)
                    {
                        centerBoostersCount++;
                        if (myDraculaLevel.getBoostersAmountInGroup(5) > 0)
                        {
                            centerBoostersCount++;
                        }
                    }
                }

                myBoosterManager.setCentralBoosterPositions(centerBoostersCount);
            }
        }

        /// <summary>
        /// Drives the booster slots, indexed 1..GameConfig.BoostersCount; index 0 of every array is
        /// unused. Each slot's widgets are optional children found by name, so null entries mean
        /// the slot lacks that widget. A vertical progress bar gates each slot's button. Slots 3 to
        /// 5 also share a horizontal bar that fills one segment after another, and starting one of
        /// them darkens all three.
        /// </summary>
        private class BonusManager
        {
            /// <summary>
            /// Slot roots; hiding one hides the whole slot.
            /// </summary>
            public MeshAnimatorObject[] myBonuses;

            public NIButtonMesh[] myChangeBonusButtons;

            public MeshAnimatorObject[] myChangeBonusButtonBacks;

            public MeshAnimatorObject[] myBonusIcons;

            public MeshAnimatorObject[] myBonusActives;

            /// <summary>
            /// Hover-enter delegate currently attached to the slot's active overlay, kept so it can
            /// be removed before a new one is added.
            /// </summary>
            public ActionCallback[] myBonusActivesRaycastEnterDelegates;

            public NIButtonMesh[] myBonusButtons;

            /// <summary>
            /// The same delegate instance is also attached to the dark button, so this entry also
            /// matches the dark button's delegate.
            /// </summary>
            public ActionCallback[] myBonusButtonsRaycastEnterDelegates;

            public NIButtonMesh[] myBonusButtonsDark;

            public ActionCallback[] myBonusButtonsDarkRaycastEnterDelegates;

            public NIProgressbarMesh[] myBonusProgressbars;

            /// <summary>
            /// Repeating job that fills the slot's vertical bar; null when none runs.
            /// </summary>
            public JobHandle[] myBonusProgressJobs;

            public Multiline[] myBonusMultilineProgressbars;

            /// <summary>
            /// Repeating job that fills the slot's horizontal segment; null when none runs.
            /// </summary>
            public JobHandle[] myBonusMultilineProgressJobs;

            public MeshAnimatorObject[] myBonusTimerBacks;

            public TextObjectTMP[] myBonusTimers;

            /// <summary>
            /// Repeating one-second countdown jobs for timed boosters.
            /// </summary>
            public JobHandle[] myBonusTimerJobs;

            /// <summary>
            /// Name of the last booster above slot 2 used by button on this level, compared with
            /// the next one for the pair statistic.
            /// </summary>
            public Str myLastUsedActiveBooster;

            /// <summary>
            /// Names of game variables incremented when an active booster is used.
            /// </summary>
            private static Str str_used_activebooster = Str.create("used.activebooster");
            private static Str str_used_activebooster10_onlevel = Str.create("used.activebooster10.onlevel");
            private static Str str_used_activeboosterspair_onlevel = Str.create("used.activeboosterspair.onlevel");

            /// <summary>
            /// Resource name that marks a slot button as usable; see isBonusButtonAvailable.
            /// </summary>
            private static Str str_dpbonusbtn1 = Str.create("dpbonusbtn1");
            /// <summary>
            /// Booster that is removed from the level when it finishes.
            /// </summary>
            private static Str str_booster_levelup_amulet = Str.create("booster.levelup.amulet");

            /// <summary>
            /// Icon mesh names returned by getBonusIcon.
            /// </summary>
            private static Str str_icobonuswood = Str.create("icobonuswood");
            private static Str str_icobonusstone = Str.create("icobonusstone");
            private static Str str_icobonusrun = Str.create("icobonusrun");
            private static Str str_icobonuswork = Str.create("icobonuswork");
            private static Str str_icobonusupgrade = Str.create("icobonusupgrade");
            private static Str str_icobonustornado = Str.create("icobonustornado");
            private static Str str_icobonusbag = Str.create("icobonusbag");
            private static Str str_icobonushouse = Str.create("icobonushouse");        
            private static Str str_icobonusfastrun = Str.create("icobonusfastrun");
            private static Str str_icobonusfastwork = Str.create("icobonusfastwork");
            private static Str str_icobonusworkerplus = Str.create("icobonusworkerplus");

            /// <summary>
            /// Static, so one tooltip object is created once, added to GameContext and shared by
            /// every BonusManager.
            /// </summary>
            private static BonusButtonInfoPopup myBonusInfoTooltip;

            private DraculaLevel myDraculaLevel;
            private LevelTasksPanel myLevelTasksPanel;

            /// <summary>
            /// Pending or already-run delayed job that shows the tooltip; only
            /// cancelBonusInfoTooltipJobs sets it back to null.
            /// </summary>
            private JobHandle myShowBonusInfoTooltipJob;

            /// <summary>
            /// Set when the tooltip is shown. Together with a non-null job handle it makes a
            /// repeated hover on the same booster do nothing until the tooltip is hidden again.
            /// </summary>
            private Str myLastOwnerBoosterName = Str.Empty;

            /// <summary>
            /// While false, horizontal bar ticks do nothing. onStartBooster clears it for slots 3
            /// to 5; onFinishBooster and resetBoosters set it.
            /// </summary>
            private bool myIsHorizontalProgressbarEnabled;

            /// <summary>
            /// Slot whose horizontal segment is filling; 0 means none, so the next restart of a
            /// slot with a bar claims it.
            /// </summary>
            private int myActiveBonusMultilineProgressbarIndex;

            /// <summary>
            /// Allocates every per-slot array with one spare entry so slot numbers index them
            /// directly, finds the widgets by name plus slot number, and attaches the shared
            /// hover-leave handler. When a slot has no normal button its active overlay gets the
            /// handler instead, matching the hover-enter wiring in initializeBoosterUI.
            /// </summary>
            public void initialize(LevelTasksPanel levelTasksPanel)
            {
                myLevelTasksPanel = levelTasksPanel;
                myBonuses = new MeshAnimatorObject[GameConfig.BoostersCount + 1];
                myChangeBonusButtons = new NIButtonMesh[GameConfig.BoostersCount + 1];
                myChangeBonusButtonBacks = new MeshAnimatorObject[GameConfig.BoostersCount + 1];
                myBonusIcons = new MeshAnimatorObject[GameConfig.BoostersCount + 1];
                myBonusActives = new MeshAnimatorObject[GameConfig.BoostersCount + 1];
                myBonusActivesRaycastEnterDelegates = new ActionCallback[GameConfig.BoostersCount + 1];
                myBonusButtons = new NIButtonMesh[GameConfig.BoostersCount + 1];
                myBonusButtonsRaycastEnterDelegates = new ActionCallback[GameConfig.BoostersCount + 1];
                myBonusButtonsDark = new NIButtonMesh[GameConfig.BoostersCount + 1];
                myBonusButtonsDarkRaycastEnterDelegates = new ActionCallback[GameConfig.BoostersCount + 1];
                myBonusProgressbars = new NIProgressbarMesh[GameConfig.BoostersCount + 1];
                myBonusProgressJobs = new JobHandle[GameConfig.BoostersCount + 1];
                myBonusMultilineProgressbars = new Multiline[GameConfig.BoostersCount + 1];
                myBonusMultilineProgressJobs = new JobHandle[GameConfig.BoostersCount + 1];               
                myBonusTimerBacks = new MeshAnimatorObject[GameConfig.BoostersCount + 1];
                myBonusTimers = new TextObjectTMP[GameConfig.BoostersCount + 1];
                myBonusTimerJobs = new JobHandle[GameConfig.BoostersCount + 1];
                
                // Shared by every slot; input checks keep the tooltip in place while input is
                // disabled.
                ActionCallback onHoverLeaveDelegate = () =>
                {
                    if (PositionHelper.isInputEnabled())
                    {
                        hideBonusInfoTooltip();
                    }
                };

                for (int i = 1; i <= GameConfig.BoostersCount; i++)
                {
                    myChangeBonusButtons[i] = myLevelTasksPanel.getChildByName<NIButtonMesh>("ChangeBonusButton" + i);
                    myChangeBonusButtonBacks[i] = myLevelTasksPanel.getChildByName<MeshAnimatorObject>("ChangeBonusButtonBack" + i);
                    myBonuses[i] = myLevelTasksPanel.getChildByName<MeshAnimatorObject>("Bonus" + i);
                    myBonusIcons[i] = myLevelTasksPanel.getChildByName<MeshAnimatorObject>("BonusIcon" + i);
                    myBonusButtons[i] = myLevelTasksPanel.getChildByName<NIButtonMesh>("BonusButton" + i);
                    myBonusButtonsDark[i] = myLevelTasksPanel.getChildByName<NIButtonMesh>("BonusButtonDark" + i);
                    myBonusProgressbars[i] = myLevelTasksPanel.getChildByName<NIProgressbarMesh>("BonusProgress" + i);
                    myBonusMultilineProgressbars[i] = myLevelTasksPanel.getChildByName<Multiline>("BonusMultilineProgress" + i);
                    myBonusActives[i] = myLevelTasksPanel.getChildByName<MeshAnimatorObject>("BonusActive" + i);
                    myBonusTimerBacks[i] = myLevelTasksPanel.getChildByName<MeshAnimatorObject>("BonusTimerBack" + i);
                    myBonusTimers[i] = myLevelTasksPanel.getChildByName<TextObjectTMP>("TimerText" + i);

                    if (myBonusButtons[i] != null)
                    {
                        myBonusButtons[i].addOnHoverLeaveDelegate(onHoverLeaveDelegate);
                    }
                    else
                    {
                        myBonusActives[i].addOnHoverLeaveDelegate(onHoverLeaveDelegate);
                    }

                    if (myBonusButtonsDark[i] != null)
                    {
                        myBonusButtonsDark[i].addOnHoverLeaveDelegate(onHoverLeaveDelegate);
                    }
                }

                // Created only on the first initialize; later panels reuse the existing tooltip.
                if (myBonusInfoTooltip == null)
                {
                    myBonusInfoTooltip = createObject<BonusButtonInfoPopup>();
                    myBonusInfoTooltip.initialize(200, GameConfig.MapInfoPopupHideTimeout, 0.25f);
                    GameContext.addObject(myBonusInfoTooltip);
                }

                myBonusInfoTooltip.hidePopup(true);
            }

            /// <summary>
            /// The pending show job is cancelled before hiding, so it cannot reopen the tooltip
            /// afterwards.
            /// </summary>
            public void hideBonusInfoTooltip()
            {
                cancelBonusInfoTooltipJobs();
                if (myBonusInfoTooltip != null)
                {
                    myBonusInfoTooltip.hidePopup(false);
                }
            }

            /// <summary>
            /// Nulling the handle also lets the next hover on the same booster schedule a new show.
            /// </summary>
            public void cancelBonusInfoTooltipJobs()
            {
                if (myShowBonusInfoTooltipJob != null)
                {
                    GameContext.jobManager.removeJob(myShowBonusInfoTooltipJob);
                    myShowBonusInfoTooltipJob = null;
                }
            }

            /// <summary>
            /// Puts a slot back to its empty state: hidden, dark button, vertical bar at 0 with the
            /// configured maximum, change button enabled, horizontal segment hidden and the
            /// vertical fill job stopped. Countdown and horizontal fill jobs are handled elsewhere.
            /// </summary>
            public void resetBoosterGroup(int group)
            {
                if (myBonuses[group] != null)
                {
                    myBonuses[group].setActive(false);
                }

                setBonusButtonAvailable(group, false);

                if (myBonusProgressbars[group] != null)
                {
                    myBonusProgressbars[group].setValue(0);
                    myBonusProgressbars[group].setMaxValue(GameConfig.BoosterVerticalProgressbarTime);
                }

                if (myChangeBonusButtons[group] != null)
                {
                    myChangeBonusButtons[group].setEnabled(true);
                }

                if (myBonusMultilineProgressbars[group] != null)
                {
                    myBonusMultilineProgressbars[group].setActive(false);
                }

                if (myBonusProgressJobs[group] != null)
                {
                    GameContext.jobManager.removeJob(myBonusProgressJobs[group]);
                    myBonusProgressJobs[group] = null;
                }
            }

            /// <summary>
            /// Switches between the lit and the dark button. Making a slot available also shows its
            /// active overlay without animation; making it unavailable leaves the overlay as is.
            /// </summary>
            private void setBonusButtonAvailable(int index, bool isAvailable)
            {
                if (myBonusButtons[index] != null)
                {
                    myBonusButtons[index].setActive(isAvailable);
                }
                if (myBonusButtonsDark[index] != null)
                {
                    myBonusButtonsDark[index].setActive(!isAvailable);
                }

                if (isAvailable)
                {
                    setBoosterActive(index, true);
                }
            }

            /// <summary>
            /// Builds the slot from the group's first booster, starts it dark with the vertical bar
            /// refilling, and leaves a slot with a null or empty list as reset. Groups 1 and 2
            /// start right away through a started BoosterEvent fired from a zero-delay job. For
            /// groups 3 and 4 the slot sequence is 2 when the next group's list is null and 1
            /// otherwise.
            /// </summary>
            public void initBoosterGroup(int group)
            {
                List<Str> boosters = myDraculaLevel.getBoosterNamesByGroup(group);
                if (boosters != null && boosters.Count > 0)
                {
                    initializeBoosterUI(boosters[0]);

                    setBonusButtonAvailable(group, false);
                    setBoosterActive(group, false);
                    restartBonusProgressbar(group);


                    if (group == 1 || group == 2)
                    {
                        // Copied into a local so the delayed job fires for this exact name.
                        Str boosterName = boosters[0];
                        GameContext.jobManager.addDelayed(0, () =>
                        {
                            GameContext.eventsManager.fireEvent<BoosterEvent>(new BoosterEvent(boosterName, true, true));
                        }, "init booster mechanics");
                    }

                    if (group == 3 || group == 4)
                    {
                        if (myDraculaLevel.getBoosterNamesByGroup(group + 1) == null)
                        {
                            myBonuses[group].setSequence(2);
                        }
                        else
                        {
                            myBonuses[group].setSequence(1);
                        }
                    }
                }
            }

            /// <summary>
            /// Float comparison through NIMathUtils.equal; a slot without a vertical bar never
            /// counts as finished.
            /// </summary>
            private bool isBoosterProgressbarFinished(int index)
            {
                return myBonusProgressbars[index] != null && NIMathUtils.equal(myBonusProgressbars[index].getValue(), myBonusProgressbars[index].getMaxValue());
            }

            /// <summary>
            /// Shows the given booster in its group's slot. A group of 0 or less leaves every slot
            /// untouched. It replaces the slot's hover delegate, click handler and change-button
            /// handler with closures that capture this booster's name and index, and swaps the
            /// icon. It is called again whenever the slot switches boosters.
            /// </summary>
            private void initializeBoosterUI(Str boosterName)
            {
                int index = myDraculaLevel.getBoosterGroup(boosterName);
                if (index > 0)
                {
                    MeshAnimatorObject bonus = myBonuses[index];                    
                    bonus.setActive(true);

                    ActionCallback onHoverEnterDelegate = () =>
                    {
                        if (PositionHelper.isInputEnabled())
                        {
                            // Same booster with a live job handle: a tooltip is pending or already
                            // shown, so the delay is not restarted.
                            if ((myLastOwnerBoosterName == boosterName) && myShowBonusInfoTooltipJob != null)
                            {                                
                                return;
                            }
                            
                            int delay = 200;
                            if (delay != -1)
                            {
                                cancelBonusInfoTooltipJobs();
                                myShowBonusInfoTooltipJob = GameContext.jobManager.addDelayed(delay, () =>
                                {
                                    // The delayed job runs on the shared job manager and can fire
                                    // after the panel is gone.
                                    if (!myLevelTasksPanel.isAlive())
                                    {
                                        return;
                                    }
                                    myBonusInfoTooltip.hidePopup(false);
                                    myBonusInfoTooltip.setTexts("%" + boosterName + "_desc%");
                                    UnityEngine.Vector3 pos = bonus.transform.position;
                                    myBonusInfoTooltip.showPopup(new UnityEngine.Vector3(pos.x, pos.y + 0.2f, pos.z), CameraUtils.getMinX(), CameraUtils.getMaxX() - 0.8f);
                                    // Recorded only once the tooltip is shown, so the same-booster
                                    // check above applies from then on.
                                    myLastOwnerBoosterName = boosterName;
                                }, "ShowBonusInfoTooltipJob");

                            }
                        }
                    };

                    // Detaches the previous delegate from all three widgets before new ones are
                    // attached, so a slot never holds handlers for two boosters.
                    if (myBonusButtonsRaycastEnterDelegates[index] != null)
                    {
                        myBonusButtons[index].removeOnHoverEnterDelegate(myBonusButtonsRaycastEnterDelegates[index]);
                        myBonusButtonsDark[index].removeOnHoverEnterDelegate(myBonusButtonsRaycastEnterDelegates[index]);
                        myBonusActives[index].removeOnHoverEnterDelegate(myBonusButtonsRaycastEnterDelegates[index]);
                    }
                    // Hover goes to the button when there is one, otherwise to the active overlay,
                    // matching the hover-leave wiring in initialize.
                    if (myBonusButtons[index] != null)
                    {
                        if (myBonusButtonsRaycastEnterDelegates[index] != null)
                        {
                            myBonusButtons[index].removeOnHoverEnterDelegate(myBonusButtonsRaycastEnterDelegates[index]);
                        }
                        myBonusButtons[index].addOnHoverEnterDelegate(onHoverEnterDelegate);
                        myBonusButtonsRaycastEnterDelegates[index] = onHoverEnterDelegate;
                    }
                    else
                    {
                        if (myBonusActivesRaycastEnterDelegates[index] != null)
                        {
                            myBonusActives[index].removeOnHoverEnterDelegate(myBonusActivesRaycastEnterDelegates[index]);
                        }
                        myBonusActives[index].addOnHoverEnterDelegate(onHoverEnterDelegate);
                        myBonusActivesRaycastEnterDelegates[index] = onHoverEnterDelegate;
                    }

                    if (myBonusButtonsDark[index] != null)
                    {
                        if (myBonusButtonsDarkRaycastEnterDelegates[index] != null)
                        {
                            myBonusButtonsDark[index].removeOnHoverEnterDelegate(myBonusButtonsDarkRaycastEnterDelegates[index]);
                        }
                        myBonusButtonsDark[index].addOnHoverEnterDelegate(onHoverEnterDelegate);
                        myBonusButtonsDarkRaycastEnterDelegates[index] = onHoverEnterDelegate;
                    }

                    if (myBonusButtons[index] != null)
                    {
                        // Cleared first so a rebuilt slot has exactly one click handler, for the
                        // current booster.
                        myBonusButtons[index].removeAllListeners();
                        myBonusButtons[index].addListener((b) =>
                        {
                            // Clicks on a button that does not show the usable resource are
                            // ignored.
                            if (isBonusButtonAvailable(b))
                            {
                                // Fired through the events manager, so the panel's listener calls
                                // onStartBooster.
                                GameContext.eventsManager.fireEvent<BoosterEvent>(new BoosterEvent(boosterName, true, true));

                                // Only slots above 2 count as active boosters. Example: when the
                                // usage counter goes from 9 to 10 the per-level counter rises
                                // once, and it rises again on every later use.
                                if (index > 2)
                                {
                                    CalcVarBase usedActiveBoosters = GameContext.gameVariableRegistry.getVariable(str_used_activebooster);
                                    usedActiveBoosters.inc(1);                                    
                                    
                                    if (TypeConvert.asInt(usedActiveBoosters.getValue()) >= 10)
                                    {
                                        GameContext.gameVariableRegistry.getVariable(str_used_activebooster10_onlevel).inc(1);
                                    }

                                    // The pair counter rises only when a different booster than
                                    // the last one is used; the first use after initialize does
                                    // not count.
                                    if (!Str.isNullOrEmpty(myLastUsedActiveBooster) && myLastUsedActiveBooster != boosterName)
                                    {
                                        GameContext.gameVariableRegistry.getVariable(str_used_activeboosterspair_onlevel).inc(1);
                                    }

                                    myLastUsedActiveBooster = boosterName;
                                }
                            }
                        });
                    }

                    List<Str> boostersList = myDraculaLevel.getBoosterNamesByGroup(index);

                    if (myChangeBonusButtons[index] != null)
                    {
                        // A change button and its back are shown only when the group holds more
                        // than one booster.
                        myChangeBonusButtons[index].setActive(boostersList.Count > 1);

                        if(boostersList.Count > 1)
                        {
                            myChangeBonusButtons[index].removeAllListeners();
                            myChangeBonusButtons[index].addListener((b) =>
                            {
                                // Cycles to the next booster, wrapping to the first. Example: list
                                // [a, b] and current b gives a. For a next booster with a time of
                                // 0 the switch itself ends the old one and starts the new one.
                                Str nextValue = getNextListValue(boosterName, boostersList);
                                initializeBoosterUI(nextValue);

                                if (myDraculaLevel.getBoosterTimeInMilliseconds(nextValue) == 0)
                                {
                                    GameContext.eventsManager.fireEvent<BoosterEvent>(new BoosterEvent(boosterName, false, true));
                                    GameContext.eventsManager.fireEvent<BoosterEvent>(new BoosterEvent(nextValue, true, true));
                                }
                            });
                        }                        
                    }

                    if (myChangeBonusButtonBacks[index] != null)
                    {
                        myChangeBonusButtonBacks[index].setActive(boostersList.Count > 1);                        
                    }

                    if (myBonusIcons[index] != null)
                    {
                        // The frame is kept across the mesh swap because frame 0 or 1 marks the
                        // slot as active or inactive; see setBoosterActive.
                        int frame = myBonusIcons[index].getFrame();
                        myBonusIcons[index].setMesh(getBonusIcon(boosterName));
                        myBonusIcons[index].setFrame(frame);
                    }
                }
            }

            /// <summary>
            /// Replaces any running countdown and shows whole seconds, dropping remainders: 15500
            /// ms shows 15. A repeating one-second job counts down; the text stops changing once it
            /// reaches 0. The seconds live in a local, so each restart counts independently.
            /// </summary>
            private void restartBonusTimer(int group, int timeInMilliseconds)
            {
                if (myBonusTimerJobs[group] != null)
                {
                    GameContext.jobManager.removeJob(myBonusTimerJobs[group]);
                }

                if (myBonusTimerBacks[group] != null)
                {                
                    myBonusTimerBacks[group].setActive(true);
                }

                if (myBonusTimers[group] != null)
                {                    
                    int time = timeInMilliseconds / 1000;
                    myBonusTimers[group].setText(time.ToString(), "");
                    myBonusTimerJobs[group] = GameContext.jobManager.addDelayed(1000, () =>
                    {
                        if (--time >= 0)
                        {
                            myBonusTimers[group].setText(time.ToString(), "");
                        }                        
                    }, "UpdateBoosterTimerJob" + group, true);
                }
            }

            /// <summary>
            /// Empties the vertical bar and refills it over the configured time in 20 steps.
            /// Example: 3000 ms gives steps of 150 ms that add 150 each, full after 20 steps.
            /// Integer division can make the step slightly short, in which case one more step is
            /// needed. When full, the job stops and the button lights unless the level reports the
            /// group's booster as still in progress.
            /// </summary>
            private void restartBonusProgressbar(int group)
            {
                if (myBonusProgressbars[group] != null)
                {
                    myBonusProgressbars[group].setValue(0);
                    myBonusProgressbars[group].setMaxValue(GameConfig.BoosterVerticalProgressbarTime);

                    if (myBonusProgressJobs[group] != null)
                    {
                        GameContext.jobManager.removeJob(myBonusProgressJobs[group]);
                    }

                    int deltaTime = GameConfig.BoosterVerticalProgressbarTime / 20;

                    myBonusProgressJobs[group] = GameContext.jobManager.addDelayed(deltaTime, () =>
                    {
                        float value = myBonusProgressbars[group].getValue() + deltaTime;
                        myBonusProgressbars[group].setValue(value);
                        if (value >= myBonusProgressbars[group].getMaxValue())
                        {
                            GameContext.jobManager.removeJob(myBonusProgressJobs[group]);
                            myBonusProgressJobs[group] = null;
                            if (myDraculaLevel != null && !myDraculaLevel.isBoosterInProgress(group))
                            {
                                setBonusButtonAvailable(group, true);
                            }
                        }
                    }, "BonusProgressJob" + group, true);
                }
            }

            public void restartHorizontalProgressbar()
            {
                // With the active slot cleared, the ascending loop makes the lowest-numbered slot
                // with a horizontal bar the filling one and hides and stops every other slot's
                // segment.
                myActiveBonusMultilineProgressbarIndex = 0;
                for (int i = 1; i <= GameConfig.BoostersCount; i++)
                {
                    restartBonusMultilineProgressbar(i);
                }
            }

            /// <summary>
            /// Either hides and stops this slot's segment, when another slot is already filling, or
            /// claims the bar, empties it and starts filling it.
            /// </summary>
            private void restartBonusMultilineProgressbar(int index)
            {
                if (myBonusMultilineProgressbars[index] != null)
                {
                    if (myActiveBonusMultilineProgressbarIndex > 0 && myActiveBonusMultilineProgressbarIndex != index)
                    {
                        myBonusMultilineProgressbars[index].setActive(false);
                        if (myBonusMultilineProgressJobs[index] != null)
                        {
                            GameContext.jobManager.removeJob(myBonusMultilineProgressJobs[index]);
                            myBonusMultilineProgressJobs[index] = null;
                        }
                        
                    }
                    else
                    {
                        myActiveBonusMultilineProgressbarIndex = index;
                        myBonusMultilineProgressbars[index].setActive(true);
                        myBonusMultilineProgressbars[index].setPartWidth(2, 0);
                        myBonusMultilineProgressbars[index].applyModifications();
                        if (myBonusMultilineProgressJobs[index] != null)
                        {
                            GameContext.jobManager.removeJob(myBonusMultilineProgressJobs[index]);
                        }

                        float deltaTime = 100;
                        float maxWidth = getBonusMultilineProgressbarWidth(index);
                        // The total horizontal time is split among segments in proportion to their
                        // widths. Example: widths 0.86 + 0.40 + 0.40 = 1.66 and a total of 16600
                        // ms give slot 3 8600 ms, that is 86 ticks of 100 ms adding 0.01 each.
                        float barFillTime = (GameConfig.BoosterHorizontalProgressbarTime * maxWidth) / getBonusMultilineProgressbarFullWidth();
                        float numTicks = barFillTime / deltaTime;
                        float deltaWidth = getBonusMultilineProgressbarWidth(index) / numTicks;

                        myBonusMultilineProgressJobs[index] = GameContext.jobManager.addDelayed((int)deltaTime, () =>
                        {
                            // The tick job keeps running while disabled. onStartBooster resets the
                            // bar before disabling it, so the segment waits at zero width.
                            if (!myIsHorizontalProgressbarEnabled)
                            {
                                return;
                            }

                            if (myBonusMultilineProgressbars[index] != null)
                            {
                                float value = UnityEngine.Mathf.Clamp(myBonusMultilineProgressbars[index].getPartWidth(2) + deltaWidth, 0, maxWidth);                               
                                myBonusMultilineProgressbars[index].setPartWidth(2, value);
                                myBonusMultilineProgressbars[index].applyModifications();
                                // When full, this slot's button lights and filling moves on to the
                                // next slot. If that slot has no bar, the chain ends.
                                if (value >= maxWidth)
                                {
                                    GameContext.jobManager.removeJob(myBonusMultilineProgressJobs[index]);
                                    myBonusMultilineProgressJobs[index] = null;
                                    setBonusButtonAvailable(index, true);

                                    if (index <= GameConfig.BoostersCount - 1)
                                    {
                                        myActiveBonusMultilineProgressbarIndex = 0;
                                        restartBonusMultilineProgressbar(index + 1);
                                    }                               
                                }
                            }
                        }, "BonusProgressJob" + index, true);
                    }
                }
            }            

            public void setDraculaLevel(DraculaLevel draculaLevel)
            {
                myDraculaLevel = draculaLevel;
            }

            /// <summary>
            /// Rebuilds every slot from the level, then enables and restarts the horizontal chain
            /// from its first segment.
            /// </summary>
            public void resetBoosters()
            {
                hideBonusInfoTooltip();
                for (int i = 1; i <= GameConfig.BoostersCount; i++)
                {
                    resetBoosterGroup(i);
                }


                for (int i = 1; i <= GameConfig.BoostersCount; i++)
                {
                    initBoosterGroup(i);
                }

                myIsHorizontalProgressbarEnabled = true;
                restartHorizontalProgressbar();
            }

            /// <summary>
            /// Shows or hides the active overlay, plays its animation at 15 fps or stops it, and
            /// sets the icon frame: 0 for active, 1 for inactive. The timer back is visible only
            /// when the animation plays, which happens only from onStartBooster.
            /// </summary>
            private void setBoosterActive(int index, bool isActive, bool playAnimation = false)
            {
                if (myBonusActives[index] != null)
                {
                    myBonusActives[index].setActive(isActive);
                    AnimationController animComp = myBonusActives[index].getEntity().getComponent<AnimationController>(AnimationController.typeId);

                    if (playAnimation)
                    {
                        myBonusActives[index].myMeshAnimator.setCurrentSequenceFPS(15f);
                        if (animComp != null)
                        {
                            animComp.playAnimation();
                        }
                    }
                    else
                    {
                        if (animComp != null)
                        {
                            animComp.stopAnimation(false);
                        }
                    }
                }

                if (myBonusIcons[index] != null)
                {
                    myBonusIcons[index].setFrame(isActive ? 0 : 1);
                }

                if (myBonusTimerBacks[index] != null)
                {
                    myBonusTimerBacks[index].setActive(playAnimation);
                }                
            }

            private bool isBonusButtonAvailable(NIButtonBaseMesh button)
            {
                // The button counts as usable only while its resource name equals the stored name.
                return button.getResName() == str_dpbonusbtn1;
            }

            /// <summary>
            /// Returns a slot to its idle state when a booster ends. The level-up booster is
            /// removed from the level first. Its successor is picked before removal, since
            /// afterwards IndexOf would miss it. Example: list [levelup, wood] yields wood, and the
            /// slot is rebuilt for wood. An empty list hides the slot and skips everything after.
            /// </summary>
            public void onFinishBooster(Str boosterName)
            {
                if (myDraculaLevel != null)
                {
                    int index = myDraculaLevel.getBoosterGroup(boosterName);
                    if (index > 0)
                    {                        
                        if (boosterName == str_booster_levelup_amulet)
                        {
                            hideBonusInfoTooltip();
                            Str value = getNextListValue(boosterName, myDraculaLevel.getBoosterNamesByGroup(index));
                            myDraculaLevel.removeBooster(boosterName);
                            if (myDraculaLevel.getBoosterNamesByGroup(index).Count == 0)
                            {
                                myBonuses[index].setActive(false);
                                return;
                            }
                            else
                            {
                                boosterName = value;
                                initializeBoosterUI(boosterName);
                            }
                        }

                        setBoosterActive(index, false);                        
                        // Timed boosters disabled the change button on start, so it is enabled
                        // again here.
                        if (myChangeBonusButtons[index] != null && myDraculaLevel.getBoosterTimeInMilliseconds(boosterName) > 0)
                        {
                            myChangeBonusButtons[index].setEnabled(true);
                        }
                        if (myBonusTimerJobs[index] != null)
                        {
                            GameContext.jobManager.removeJob(myBonusTimerJobs[index]);
                        }

                        restartBonusProgressbar(index);
                        // restartBonusProgressbar has just set the value to 0, so the button is
                        // lit here only when the configured maximum is also 0. Otherwise it stays
                        // dark until the bar fills.
                        if (isBoosterProgressbarFinished(index))
                        {
                            setBonusButtonAvailable(index, true);
                        }
                        else
                        {
                            setBonusButtonAvailable(index, false);
                        }

                        // Lets the horizontal segments of slots 3 to 5 fill again.
                        if (index >= 3 && index <= 5)
                        {
                            myIsHorizontalProgressbarEnabled = true;
                        }
                    }
                }
            }

            /// <summary>
            /// Marks the slot as running with the animated overlay and darkens its button. A timed
            /// booster also locks the change button and starts the countdown. For slots 3 to 5 the
            /// horizontal chain is reset and paused, all three buttons go dark and the other two
            /// overlays go inactive.
            /// </summary>
            public void onStartBooster(Str boosterName)
            {
                if (myDraculaLevel != null)
                {
                    int index = myDraculaLevel.getBoosterGroup(boosterName);
                    if (index > 0)
                    {
                        setBoosterActive(index, true, true);
                        if (myChangeBonusButtons[index] != null && myDraculaLevel.getBoosterTimeInMilliseconds(boosterName) > 0)
                        {
                            myChangeBonusButtons[index].setEnabled(false);
                        }
                        setBonusButtonAvailable(index, false);
                        int timeInMilliseconds = myDraculaLevel.getBoosterTimeInMilliseconds(boosterName);

                        if (timeInMilliseconds > 0)
                        {
                            restartBonusTimer(index, timeInMilliseconds);
                        }

                        if (index >= 3 && index <= 5)
                        {
                            myIsHorizontalProgressbarEnabled = false;
                            restartHorizontalProgressbar();
                            for (int i = 3; i <= 5; i++)
                            {
                                setBonusButtonAvailable(i, false);                                
                                if (i != index)
                                {
                                    setBoosterActive(i, false);
                                }
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Returns the element after currentValue, or the first element when currentValue is
            /// last or absent. The list must not be empty, since values[0] would throw.
            /// </summary>
            public static Str getNextListValue(Str currentValue, List<Str> values)
            {
                int index = values.IndexOf(currentValue);
                if (index >= 0 && index < values.Count - 1)
                {
                    return values[index + 1];
                }
                else
                {
                    return values[0];
                }
            }

            /// <summary>
            /// Unknown booster names fall back to the work icon.
            /// </summary>
            private Str getBonusIcon(Str bonusName)
            {
                switch (bonusName.String)
                {
                    case "booster.wood.amulet":
                        return str_icobonuswood;
                    case "booster.stone.amulet":
                        return str_icobonusstone;
                    case "booster.runspeed.amulet":
                        return str_icobonusrun;
                    case "booster.jobspeed.amulet":
                        return str_icobonuswork;
                    case "booster.levelup.amulet":
                        return str_icobonusupgrade;
                    case "booster.gather.amulet":
                        return str_icobonustornado;
                    case "booster.produce.amulet":
                        return str_icobonusbag;
                    case "booster.productionspeed.amulet":
                        return str_icobonushouse;
                    case "booster.worker.runspeed.amulet":
                        return str_icobonusworkerplus;
                    case "booster.worker.jobspeed.amulet":
                        return str_icobonusfastwork;
                    case "booster.worker.add.amulet":
                        return str_icobonusfastrun;
                    default:
                        return str_icobonuswork;
                }
            }

            /// <summary>
            /// Only slots 3 to 5 have horizontal segments; any other slot contributes 0 to the full
            /// width.
            /// </summary>
            private float getBonusMultilineProgressbarWidth(int index)
            {
                switch (index)
                {
                    case 3:
                        return 0.86f;
                    case 4:
                        return 0.40f;
                    case 5:
                        return 0.40f;
                }
                return 0;
            }

            /// <summary>
            /// Sum of the segment widths; with slots 3 to 5 present this is 1.66.
            /// </summary>
            private float getBonusMultilineProgressbarFullWidth()
            {
                float result = 0;
                for (int i = 1; i <= GameConfig.BoostersCount; i++)
                {
                    result += getBonusMultilineProgressbarWidth(i);
                }
                return result;
            }


            /// <summary>
            /// Each count passes x values 1.23 apart, centered on about 0.43: one slot at 0.43, two
            /// at -0.19 and 1.04, three at -0.8, 0.43 and 1.66. Any other count leaves the slots
            /// unchanged.
            /// </summary>
            public void setCentralBoosterPositions(int centerBoostersCount)
            {
                switch (centerBoostersCount)
                {
                    case 1:
                        myBonuses[3].transform.localPosition = PositionHelper.offsetX(myBonuses[3].transform.localPosition, 0.43f);
                        break;
                    case 2:
                        myBonuses[3].transform.localPosition = PositionHelper.offsetX(myBonuses[3].transform.localPosition, -0.19f);
                        myBonuses[4].transform.localPosition = PositionHelper.offsetX(myBonuses[4].transform.localPosition, 1.04f);
                        break;
                    case 3:
                        myBonuses[3].transform.localPosition = PositionHelper.offsetX(myBonuses[3].transform.localPosition, -0.8f);
                        myBonuses[4].transform.localPosition = PositionHelper.offsetX(myBonuses[4].transform.localPosition, 0.43f);
                        myBonuses[5].transform.localPosition = PositionHelper.offsetX(myBonuses[5].transform.localPosition, 1.66f);
                        break;
                    default:
                        break;
                }
            }

            /// <summary>
            /// Anchors slot 1 near the left 16:9 edge and slot 7 near the right one, keeping the
            /// current spacing of the pairs 1-2 and 6-7. The spacing is measured before anything
            /// moves. It reads slots 1, 2, 6 and 7, so those children must exist.
            /// </summary>
            public void calculateBoosterPositions()
            {
                float offset = myBonuses[2].transform.position.x - myBonuses[1].transform.position.x;

                myBonuses[1].transform.position = PositionHelper.offsetX(myBonuses[1].transform.position, CameraUtils.getMinX16x9() + 1.78f);
                myBonuses[2].transform.position = PositionHelper.offsetX(myBonuses[1].transform.position, myBonuses[1].transform.position.x + offset);

                offset = myBonuses[7].transform.position.x - myBonuses[6].transform.position.x;

                myBonuses[7].transform.position = PositionHelper.offsetX(myBonuses[7].transform.position, CameraUtils.getMaxX16x9() - 2.04f);
                myBonuses[6].transform.position = PositionHelper.offsetX(myBonuses[6].transform.position, myBonuses[7].transform.position.x - offset);
            }
        }

        /// <summary>
        /// One task entry: a left-aligned text, a delimiter and a line that appears over the text
        /// when the task is complete. It follows its task through a trigger delegate, when the text
        /// shows progress, and a state-change delegate. getXOffset gives the width used for layout.
        /// </summary>
        private class TaskUIContainer : DisplayObject
        {
            private static Str str_TaskTextFontStyle = Str.create("BrushtypeSemiboldNormalWhite28_UnderlayDarkBlue");
            private static Str str_TaskCompletedTextFontStyle = Str.create("BrushtypeSemiboldNormalLightGreen28_UnderlayDarkBlue");
            private static Str str_DelimeterResource = Str.create("bgtasckline");
            private static Str str_TaskLineResource = Str.create("tasklinecomplete");

            /// <summary>
            /// The line sits slightly in front of the text, at z -0.23 against -0.22.
            /// </summary>
            private static UnityEngine.Vector3 taskTextPosition = new UnityEngine.Vector3(0.25f, -0.18f, -0.22f);
            private static UnityEngine.Vector3 taskLinePosition = new UnityEngine.Vector3(0.25f, -0.18f, -0.23f);

            private TextObjectTMP myTaskText;
            private MeshAnimatorObject myTaskDelimeter;
            private MeshAnimatorObject myTaskCompleteLine;
            /// <summary>
            /// Unscaled width of the line mesh, measured once so the line can be scaled to any text
            /// width.
            /// </summary>
            private float myTaskCompleteLineOriginalWidth;
            /// <summary>
            /// Last measured text width, refreshed by setTaskCompleteLinePosition and read by the
            /// line scaling.
            /// </summary>
            private float myTaskTextWidth;
            private Task myTask;
            /// <summary>
            /// Kept so initialize can detach them when the container is rebound to another task.
            /// </summary>
            private Task.TriggerEventDelegate myTaskTriggerEventDelegate;
            private Task.OnChangeStateDelegate myTaskOnChangeStateDelegate;

            /// <summary>
            /// Gap added after the text when laying out the next container.
            /// </summary>
            private const float defaultXOffset = 0.5f;

            protected override void onCreated()
            {
                myTaskText = createObject<TextObjectTMP>();
                myTaskText.name = "TaskText";
                PositionHelper.setSizeByWidth(myTaskText.getRectTransform(), 1);
                // A left-middle pivot makes the text grow rightward from its position, which the
                // line placement relies on.
                myTaskText.getRectTransform().pivot = new UnityEngine.Vector2(0, 0.5f);
                myTaskText.setAlignment(NITextAlignmentOptions.Left);
                myTaskText.setFontStyle(str_TaskTextFontStyle);
                addChild(myTaskText);
                myTaskText.transform.localPosition = taskTextPosition;

                myTaskDelimeter = createObject<MeshAnimatorObject>();
                myTaskDelimeter.setMesh(str_DelimeterResource);
                addChild(myTaskDelimeter);
               
                myTaskCompleteLine = createObject<MeshAnimatorObject>();
                myTaskCompleteLine.setMesh(str_TaskLineResource);
                addChild(myTaskCompleteLine);                
                // Measured before any scale is applied, so it is the mesh's own width.
                myTaskCompleteLineOriginalWidth = myTaskCompleteLine.getAABBSize().x;
                myTaskCompleteLine.transform.localPosition = taskLinePosition;
            }           

            /// <summary>
            /// Binds the container to a task and detaches the delegates of the previous one. A
            /// localized text containing "{0}" gets a progress string built from the first
            /// sub-condition and is updated on each trigger; any other text is shown as is. The
            /// line and font then reflect the completion state, and a state delegate handles later
            /// changes.
            /// </summary>
            public void initialize(Task task)
            {
                if (myTask != null)
                {
                    myTask.removeTriggerEventDelegate(myTaskTriggerEventDelegate);
                    myTask.removeOnChangeStateDelegate(myTaskOnChangeStateDelegate);
                }

                myTask = task;

                string localizedTaskText = GameContext.TranslationManager.getLocalizedString(myTask.getLocalizedName());
                myTaskText.setFontStyle(str_TaskTextFontStyle);
                if (localizedTaskText.Contains("{0}"))
                {
                    // Target and current value both come from the first sub-condition. Example:
                    // current 3 and target 10 fill the template with "3" and "10".
                    string finishVal = StringUtils.formatAsInt(myTask.getSubCondition(0).getValue());
                    string curVal = StringUtils.formatAsInt((IComparable)myTask.getSubCondition(0).getCalcVar().getValue());
                    string progressText = string.Format(GameContext.TranslationManager.getLocalizedString(DraculaStrings.str_taskTemplateKey), curVal, finishVal);
                    myTaskText.setTextAsIs(string.Format(localizedTaskText, progressText));
                    setTaskCompleteLinePosition();

                    myTaskTriggerEventDelegate = myTask.addTriggerEventDelegate((TriggerEvent evt) =>
                    {
                        // While the task is incomplete and the trigger uses ">=", the live current
                        // and target values are shown. Otherwise only the target captured at
                        // initialize fills the text.
                        if (!myTask.isComplete() && evt.TRIGGER_SUB_CONDITION.getOp() == ">=")
                        {
                            int finishCount = TypeConvert.asInt(evt.TRIGGER_SUB_CONDITION.getValue());
                            int currentCount = TypeConvert.asInt(evt.TRIGGER_SUB_CONDITION.getCalcVar().getValue());
                            string updatedProgressText = string.Format(GameContext.TranslationManager.getLocalizedString(DraculaStrings.str_taskTemplateKey), StringUtils.formatInt(currentCount), StringUtils.formatInt(finishCount));
                            myTaskText.setTextAsIs(string.Format(localizedTaskText, updatedProgressText));
                            setTaskCompleteLinePosition();
                        }
                        else
                        {                         
                            myTaskText.setTextAsIs(string.Format(localizedTaskText, finishVal));
                            setTaskCompleteLinePosition();
                        }
                    });
                }
                else
                {
                    myTaskText.setTextAsIs(localizedTaskText);
                    setTaskCompleteLinePosition();
                }

                bool isCompleted = myTask.isComplete();
                if (isCompleted)
                {
                    // An already complete task gets the line at full length without animation.
                    // Example: text width 1.9 and line width 1.0 give an x scale of 2.0.
                    myTaskCompleteLine.transform.localScale = new UnityEngine.Vector3((myTaskTextWidth + 0.1f) / myTaskCompleteLineOriginalWidth, 1, 1);
                }
                myTaskCompleteLine.setActive(isCompleted);
                myTaskText.setFontStyle(isCompleted ? str_TaskCompletedTextFontStyle : str_TaskTextFontStyle);

                // On completion the line's zoom tween is created once, stored on the line's
                // ClickableComponent and restarted on later completions. When it finishes it fires
                // "updateTasksPanel", so the panel can re-sort tasks.
                myTaskOnChangeStateDelegate = myTask.addOnChangeStateDelegate((isTaskCompleted) =>
                {
                    if (isTaskCompleted)
                    {
                        ClickableComponent effect = myTaskCompleteLine.getEntity().getComponent<ClickableComponent>(ClickableComponent.typeId);
                        Tween showEffect = effect.getTween(SystemStrings.str_show);
                        if (showEffect == null)
                        {
                            showEffect = zoomEffect();
                            effect.setTween(SystemStrings.str_show, showEffect);
                            showEffect.setCompleteHandler(() =>
                            {
                                GameContext.eventsManager.fireEvent<ActionEvent>(new ActionEvent("updateTasksPanel"));
                            });
                        }
                        showEffect.restart();
                        TweenManager.startTween(showEffect);
                    }

                    myTaskCompleteLine.setActive(isTaskCompleted);
                    myTaskText.setFontStyle(isTaskCompleted ? str_TaskCompletedTextFontStyle : str_TaskTextFontStyle);
                });
            }

            /// <summary>
            /// Centers the line under the current text and refreshes the stored width. Every text
            /// change calls it so the line scale uses the new width. Example: text at x 0.25 with
            /// width 2 puts the line at 1.25.
            /// </summary>
            private void setTaskCompleteLinePosition()
            {
                myTaskTextWidth = myTaskText.getTextWidth();
                UnityEngine.Vector3 lineOriginalLocalPosition = myTaskCompleteLine.transform.localPosition;
                myTaskCompleteLine.transform.localPosition = new UnityEngine.Vector3(myTaskText.transform.localPosition.x + myTaskTextWidth / 2, lineOriginalLocalPosition.y, lineOriginalLocalPosition.z);
            }

            private Tween zoomEffect()
            {
                // The callback scales the line to the text width plus 0.1, multiplied by the
                // tween's current value.
                return new FloatTween(0.5f, 0.01f, 1, Ease.Linear, (value) => {
                    if(myTaskCompleteLine != null)
                    {
                        float floatValue = (float)value;
                        myTaskCompleteLine.transform.localScale = new UnityEngine.Vector3((myTaskTextWidth + 0.1f) / myTaskCompleteLineOriginalWidth * floatValue, 1, 1);
                    }
                }, true);
            }

            public float getXOffset()
            {
                // Measured live, so a changed text immediately changes layout and fit
                // calculations.
                return defaultXOffset + myTaskText.getTextWidth();
            }
        }
    }
}
