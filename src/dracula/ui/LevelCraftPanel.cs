/*
 * Shows a column of counters, one for each game variable under the special.resource key whose
 * value is above zero. On LevelLoadedEvent, after reset, one updater is built per such variable.
 * Each value change goes to setSpecialResourceComponentValue, which creates, updates or removes
 * that variable's counter. Counters live in a name-keyed table and an ordered name list; list
 * order decides the slot, and only the first seven get one, while later counters stay hidden until
 * earlier ones go. Nothing is wired until initialize is called, and reset also runs on
 * LevelUnLoadedEvent and on destroy.
 */
using ni.animation;
using ni.collections;
using ni.entities;
using ni.game.based;
using ni.game.based.ui;
using ni.game.logic;
using ni.timing;
using ni.utils.calc;
using ni.ui;
using UnityEngine;
using System.Collections.Generic;
using ni.utils.math;
using ni.utils.str;
using ni.events;
using ni.game.gameresources.events;
using ni.game.based.text;
using System.Collections;
using Gameplay;

namespace dracula.ui
{
    public partial class LevelCraftPanel : UIWindowBase 
    {
        /// <summary>
        /// Count of counters given a visible slot, capped at maxDisplayed and recounted from zero
        /// on each relayout.
        /// </summary>
        private int currentlyDisplayed;
        private const int maxDisplayed = 7;
        private static Str str_SpecialResourceComponentPath = Str.create("Data/Windows/SpecialResourceComponent");
        /// <summary>
        /// Static suffix for control names, so names stay distinct across every panel instance.
        /// </summary>
        private static int specialResourceComponentID = 0;
        public const float topX = -0.49f;
        public const float topY = 0.47f;
        /// <summary>
        /// Slot n sits at topY + stepY * n; the seventh slot, index 6, is at 0.47 - 4.56 = -4.09.
        /// </summary>
        private const float stepY = -0.76f;

        /// <summary>
        /// Passed as the time flag of each counter's appear tween.
        /// </summary>
        public bool isUseGameplayTime = true;

        /// <summary>
        /// Read only when a counter is created, so changing it later does not alter existing
        /// counters.
        /// </summary>
        public bool isHoverableIcons = false;

        /// <summary>
        /// Insertion order of counter names; removing one shifts every later counter up one slot.
        /// </summary>
        private readonly List<Str> mySpecialResourceList = new List<Str>();
        private readonly LookupTable<Str, SpecialResourceComponent> mySpecialResourceComponentsMap
            = new LookupTable<Str, SpecialResourceComponent>();

        private static readonly Str strSpecialResources = Str.create("special.resource");

        private readonly List<SpecialResourceAmountUpdater> myUpdaters = new List<SpecialResourceAmountUpdater>();
        /// <summary>
        /// Variables fetched for the special.resource key on the last level load.
        /// </summary>
        private List<CalcVarBase> myVariables;

        public void initialize()
        {
            // Each level load rebuilds the updaters for the new level's variables.
            IListenerHolder levelLoadedEventListenerHolder = GameContext.eventsManager.registerListener<LevelLoadedEvent>(evn => {
                createResourcesAmountUpdaters();
            });

            IListenerHolder levelUnLoadedEventListenerHolder = GameContext.eventsManager.registerListener<LevelUnLoadedEvent>(evn => {
                reset();
            });

            // Both listeners are dropped on destroy so no handler runs for a destroyed panel.
            addDestroyHandler(new HookHandler(() => {
                levelLoadedEventListenerHolder.unlisten();
                levelUnLoadedEventListenerHolder.unlisten();
                reset();
            }));
        }

        /// <summary>
        /// Zero or negative removes the counter; the first positive value for a name creates one,
        /// and later positive values only update its text.
        /// </summary>
        public void setSpecialResourceComponentValue(Str varName, int varValue)
        {
            if (varValue <= 0)
            {
                removeSpecialResourceComponent(varName);
                return;
            }

            SpecialResourceComponent specialResourceComponent = mySpecialResourceComponentsMap.get(varName);
            if (specialResourceComponent == null)
            {
                // The suffix comes from the static counter, e.g. the third counter ever created
                // gets suffix 2.
                specialResourceComponent = GameContext.windowManager.createAsControl<SpecialResourceComponent>("SpecialResourceComponent_" + specialResourceComponentID);
                specialResourceComponentID++;
                specialResourceComponent.loadFromFile(str_SpecialResourceComponentPath);

                // Hover behaviour is fixed here from isHoverableIcons and not revisited later.
                specialResourceComponent.setIcon(LogicHelper.getIcon2Name(varName), isHoverableIcons);
                specialResourceComponent.setVarName(varName);

                mySpecialResourceComponentsMap.set(varName, specialResourceComponent);
                mySpecialResourceList.Add(varName);

                // The name is already in the list, so a lone counter gets topY; otherwise it gets
                // slot currentlyDisplayed, which for a hidden counter is the slot past the
                // seventh.
                addChild(specialResourceComponent, new Vector3(LevelCraftPanel.topX, getY(currentlyDisplayed), 0.0f));
                // Below the cap the counter gets a slot and an appear tween; with seven already
                // visible it is attached but hidden.
                if (currentlyDisplayed < LevelCraftPanel.maxDisplayed)
                {
                    currentlyDisplayed += 1;

                    // A 0.5 scale tween whose start fires an ActionEvent named
                    // shown_specialResourceComponent: followed by the variable name.
                    Tween monoTweenBlink = TweenFactory.scale(specialResourceComponent.transform, isUseGameplayTime, 0.5f);
                    monoTweenBlink.restart();
                    monoTweenBlink.addStartHandler(() =>
                    {
                        GameContext.eventsManager.fireEvent(new ActionEvent("shown_specialResourceComponent:" + varName));
                    });
                    TweenManager.startBlinkingTweenForever(monoTweenBlink);

                    // The tween is stopped, unregistered and destroyed with the counter, so it
                    // never drives a destroyed transform.
                    specialResourceComponent.addDestroyHandler(new HookHandler(() => {
                        monoTweenBlink.stop(false);
                        TweenManager.stopBlinkingTweenForever(monoTweenBlink);
                        monoTweenBlink.destroy(false);
                    }));

                    // Relayout recounts currentlyDisplayed from the list rather than trusting the
                    // increment above.
                    updateSpecialResourceComponentsPosition();
                }
                else
                {
                    // It becomes visible only when a relayout after a removal reaches it within
                    // the first seven.
                    specialResourceComponent.setActive(false);
                }
            }

            // Runs for new and existing counters alike, so every positive change refreshes the
            // text.
            specialResourceComponent.setValue(varValue);
        }

        public void setSpecialResourceComponentProgressBarValue(Str varName, float value)
        {
            // Unknown names are ignored, which includes any name whose value last dropped to zero.
            SpecialResourceComponent specialResourceComponent = mySpecialResourceComponentsMap.get(varName);
            if (specialResourceComponent != null)
            {
                specialResourceComponent.setProgressBarValue(value);
            }
        }

        public void setSpecialResourceComponentProgressBarVisible(Str varName, bool isVisible)
        {
            // Same lookup as above; a name without a counter is a no-op.
            SpecialResourceComponent specialResourceComponent = mySpecialResourceComponentsMap.get(varName);
            if (specialResourceComponent != null)
            {
                specialResourceComponent.setProgressVisible(isVisible);
            }
        }

        private float getY(int componentIndex)
        {
            // With one or no listed counters the single counter sits at topY.
            if (mySpecialResourceList.Count <= 1)
            {
                return LevelCraftPanel.topY;
            }
            // Index 2 gives 0.47 + (-0.76 * 2) = -1.05, rounded to two digits to drop float noise.
            return NIMathUtils.roundXdigits(LevelCraftPanel.topY + LevelCraftPanel.stepY * componentIndex, 2);
        }

        public void removeSpecialResourceComponent(Str varName)
        {
            // A name without a counter does nothing; otherwise it leaves both collections before
            // destroy, then the rest are re-laid out.
            SpecialResourceComponent specialResourceComponent = mySpecialResourceComponentsMap.get(varName);
            if (specialResourceComponent != null)
            {
                mySpecialResourceComponentsMap.remove(varName);
                mySpecialResourceList.Remove(varName);
                specialResourceComponent.destroy();

                updateSpecialResourceComponentsPosition();
            }
        }

        private void updateSpecialResourceComponentsPosition()
        {
            // Walks names in list order, activating and placing the first seven at slots 0 to 6;
            // the rest are left untouched.
            IEnumerator enumeratorSpecialResourceKey = mySpecialResourceList.GetEnumerator();

            currentlyDisplayed = 0;
            while (enumeratorSpecialResourceKey.MoveNext())
            {
                if (currentlyDisplayed >= LevelCraftPanel.maxDisplayed)
                {
                    break;
                }
                
                // The non-generic enumerator yields object, hence the cast to Str.
                SpecialResourceComponent specialResourceComponent = mySpecialResourceComponentsMap.get((Str)enumeratorSpecialResourceKey.Current);
                specialResourceComponent.setActive(true);
                specialResourceComponent.transform.localPosition = new Vector3(LevelCraftPanel.topX, getY(currentlyDisplayed), 0.0f);
                currentlyDisplayed += 1;
            }
        }

        private void createResourcesAmountUpdaters()
        {
            // Clears before filling, then adds one updater per variable returned for the
            // special.resource key.
            reset();
            myVariables = GameContext.gameVariableRegistry.getVariables(strSpecialResources);
            for (int i = 0; i < myVariables.Count; ++i)
            {
                myUpdaters.Add(new SpecialResourceAmountUpdater(this, myVariables[i]));
            }
        }

        /// <summary>
        /// One counter row: icon, background, an "x" count text and an optional progress bar, all
        /// found by child name. A hoverable icon brightens on hover and shows a shared info popup;
        /// a click fires SpecialResourceIconClickEvent.
        /// </summary>
        private class SpecialResourceComponent : UIWindowBase
        {
            private TextObjectTMP mySpecialResourceCount;
            private MeshAnimatorObject mySpecialResourceIcon;
            private MeshAnimatorObject mySpecialResourceBack;
            private NIProgressbarMesh myProgressBar;

            private Str myVarName;

            /// <summary>
            /// Static and created lazily by the first counter, so every counter of every panel
            /// shares one popup.
            /// </summary>
            private static MapInfoPopup mySpecialResourceInfoPopup;

            private static readonly Vector4 hoverHSBA = new Vector4(0.0f, 0.0f, 0.3f, 1.0f);

            protected override void onCreated()
            {
                mySpecialResourceCount = getChildByName<TextObjectTMP>("SpecialResourceCount");
                mySpecialResourceIcon = getChildByName<MeshAnimatorObject>("SpecialResourceIcon");
                mySpecialResourceBack = getChildByName<MeshAnimatorObject>("SpecialResourceBack");
                myProgressBar = getChildByName<NIProgressbarMesh>("ProgressBar");

                // The bar starts hidden until setSpecialResourceComponentProgressBarVisible shows
                // it.
                this.setProgressVisible(false);

                if (mySpecialResourceInfoPopup == null)
                {
                    mySpecialResourceInfoPopup = BaseObject.createObject<MapInfoPopup>();
                    mySpecialResourceInfoPopup.initialize(GameConfig.MapInfoPopupShowTimeout, GameConfig.MapInfoPopupHideTimeout, 0.25f);
                    GameContext.addObject(mySpecialResourceInfoPopup);
                }
                // Each new counter hides the shared popup, whether or not it was just created.
                mySpecialResourceInfoPopup.hidePopup(true);

                // Destroying a counter hides the shared popup so it cannot stay over a removed
                // icon.
                addDestroyHandler(new HookHandler(() => {
                    destroyBlinkingTweens();
                    mySpecialResourceInfoPopup.hidePopup(true);
                }));
            }

            public void setVarName(Str varName)
            {
                myVarName = varName;
            }

            public void setProgressVisible(bool isVisible)
            {
                // The progress bar child may be absent from the loaded layout, so both bar setters
                // tolerate null.
                if (myProgressBar != null)
                {
                    myProgressBar.setActive(isVisible);
                }
            }

            public void setProgressBarValue(float value)
            {
                if (myProgressBar != null)
                {
                    myProgressBar.setValue(value, false);
                }
            }

            public void setIcon(Str resName, bool isHoverable = false)
            {
                mySpecialResourceIcon.setMesh(resName);
                mySpecialResourceIcon.myMeshAnimator.getEntity().getComponent<AnimationController>(AnimationController.typeId).isUseAllFrames();

                BaseObject curShadow = mySpecialResourceIcon.myMeshAnimator.getShadow();
                // An icon shadow, if the mesh has one, is switched off.
                if (curShadow != null)
                {
                    curShadow.setActive(false);
                }

                // Hoverable icons get a collider, and old hover delegates are cleared first, so
                // calling setIcon twice does not stack handlers.
                if (isHoverable)
                {
                    destroyBlinkingTweens();
                    mySpecialResourceIcon.addCollider();
                    mySpecialResourceIcon.clearOnHoverEnterDelegate();
                    mySpecialResourceIcon.addOnHoverEnterDelegate(new ActionCallback(() =>
                    {
                        if (mySpecialResourceIcon != null)
                        {
                            // hoverHSBA sets brightness 0.3 and full alpha; updateShader applies
                            // the change.
                            mySpecialResourceIcon.myMeshAnimator.rendererHolder.setHSBA(LevelCraftPanel.SpecialResourceComponent.hoverHSBA);
                            mySpecialResourceIcon.myMeshAnimator.rendererHolder.updateShader();
                        }
                        if (mySpecialResourceBack != null)
                        {
                            mySpecialResourceBack.myMeshAnimator.rendererHolder.setHSBA(LevelCraftPanel.SpecialResourceComponent.hoverHSBA);
                            mySpecialResourceBack.myMeshAnimator.rendererHolder.updateShader();
                        }

                        // The popup is hidden and re-shown 0.2 above the icon at z 100, titled
                        // with the variable name wrapped in percent signs.
                        SpecialResourceComponent.mySpecialResourceInfoPopup.hidePopup(true);
                        Vector3 iconPosition = mySpecialResourceIcon._sys_transform.position;
                        SpecialResourceComponent.mySpecialResourceInfoPopup.setTexts("%" + myVarName + "%", "", "");
                        SpecialResourceComponent.mySpecialResourceInfoPopup.showPopup(new Vector3(iconPosition.x, iconPosition.y + 0.2f, 100.0f));
                    }));

                    mySpecialResourceIcon.clearOnHoverLeaveDelegate();
                    mySpecialResourceIcon.addOnHoverLeaveDelegate(new ActionCallback(() =>
                    {
                        if (mySpecialResourceIcon != null)
                        {
                            // Leaving restores the default HSBA on both icon and background.
                            mySpecialResourceIcon.myMeshAnimator.rendererHolder.setHSBA(RendererHolder.DefaultHSBA);
                            mySpecialResourceIcon.myMeshAnimator.rendererHolder.updateShader();
                        }
                        if (mySpecialResourceBack != null)
                        {
                            mySpecialResourceBack.myMeshAnimator.rendererHolder.setHSBA(RendererHolder.DefaultHSBA);
                            mySpecialResourceBack.myMeshAnimator.rendererHolder.updateShader();
                        }

                        // Leave passes false to hidePopup, while creation and destroy pass true.
                        SpecialResourceComponent.mySpecialResourceInfoPopup.hidePopup(false);
                    }));

                    mySpecialResourceIcon.CheckMeshAnimationSystem = false;

                    mySpecialResourceIcon.setLBClickListener(new ActionCallback(() => {
                        // The event carries the icon and variable name for the listener.
                        GameContext.eventsManager.fireEvent(new SpecialResourceIconClickEvent(mySpecialResourceIcon, myVarName));
                    }));
                }
                else
                {
                    // Non-hoverable icons have their hover collider removed.
                    mySpecialResourceIcon.clearHoverCollider();
                }
            }

            private void destroyBlinkingTweens()
            {
            }

            public void setValue(int value)
            {
                if (mySpecialResourceCount != null)
                {
                    // The count is prefixed with "x", e.g. a value of 12 shows as x12 before any
                    // formatting by formatInt.
                    mySpecialResourceCount.setText("x" + StringUtils.formatInt(value));
                }
            }
        }

        /// <summary>
        /// Links one game variable to the panel. Every change is converted to int and forwarded, so
        /// a value reaching zero removes its counter.
        /// </summary>
        private class SpecialResourceAmountUpdater : VarListener
        {
            private Str myVarName;
            private int myVarValue;
            private LevelCraftPanel myPanel;

            public SpecialResourceAmountUpdater(LevelCraftPanel panel, CalcVarBase calcVar)
                : base(null)
            {
                myPanel = panel;
                myVarName = calcVar.getName();

                // The id is kept so the unsubscribe step removes exactly this listener from the
                // variable.
                ulong listenerId = calcVar.addValueListener(onValueChanged);

                // The unsubscribe step is stored as a handler on this listener.
                addHandler(new HookHandler(() => {
                    calcVar.removeValueListener(listenerId);
                }));
            }

            public void onValueChanged(CalcVarBase calcVar, float oldValue, float newValue)
            {
                // Only the new value is used; the old one is ignored.
                myVarValue = TypeConvert.asInt(newValue);
                myPanel.setSpecialResourceComponentValue(myVarName, myVarValue);
            }
        }
    }
}
