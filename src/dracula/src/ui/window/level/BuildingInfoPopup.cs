/*
 * Shows a building's header and three columns of per-level icons and resource changes read from
 * game variables, with the same scale and slide-in tweens as the achievement popup. initialize
 * fills the columns with ResourceItem children recorded in a static list, and onHide frees them
 * and stops listening for pause. Opening the pause window, or pressing OK, hides the popup and
 * finishes the clock's triggered transition. The icon, star and column-position arrays are static
 * and filled in onCreated, so all instances write to the children of the most recently created
 * one.
 */
using Gameplay;
using ni.events;
using ni.game.based;
using ni.game.based.text;
using ni.game.based.ui;
using ni.game.logic;
using ni.manuscript;
using ni.timing;
using ni.ui;
using ni.utils.calc;
using ni.utils.math;
using ni.utils.str;
using Timing;
using System.Collections.Generic;
using UnityEngine;

namespace dracula.ui
{
    public class BuildingInfoPopup : UIWindowBase
    {
        private static MeshAnimatorObject[] myBuildingIconsByLevel = new MeshAnimatorObject[3];
        private static MeshAnimatorObject[] myIconStars = new MeshAnimatorObject[3];
        private static Vector3[] myColumnsPositions = new Vector3[3];
        /// <summary>
        /// Items created by initialize and kept until onHide frees them. initialize appends to this
        /// list without clearing it.
        /// </summary>
        private static List<ResourceItem> myUsedResourceItems = new List<ResourceItem>();
        private static JobHandle myShowQueueJob;
        private static JobHandle myCancelShowAchieveTooltipJob;
        private static MeshAnimatorObject myIconWorkers1;
        private static MeshAnimatorObject myIconWorkers2;

        public Vector3 myPositionOffset = Vector3.zero;
        private NIButtonMesh myOkButton;
        private TextObjectTMP myHeaderText;
        private Multiline myHeaderBack;
        private Tween myTween1, myTween2;
        /// <summary>
        /// Y offset of the first resource item below its column's back position.
        /// </summary>
        private const float resourceIconsTopY = -0.11f;
        private IListenerHolder myPauseWindowEventListenerHolder;

        protected override void onCreated()
        {
            base.onCreated();

            myHeaderText = getChildByName<TextObjectTMP>("HeaderText");
            myHeaderBack = getChildByName<Multiline>("HeaderBack");

            myOkButton = getChildByName<NIButtonMesh>("OkButton");
            myOkButton.addListener((b) =>
            {
                hideNow();
                Clock.finishTriggeredTransition(false);
            });

            // Children are found by index suffix 0 to 2. Each column's Back position is stored so
            // that showResourceItems can place items relative to it.
            for (int i = 0; i < 3; i++)
            {
                myBuildingIconsByLevel[i] = getChildByName<MeshAnimatorObject>("Icon" + i);
                myIconStars[i] = getChildByName<MeshAnimatorObject>("IconStars" + i);
                myColumnsPositions[i] = getChildByName<MeshAnimatorObject>("Back" + i).transform.localPosition;
            }

            myIconWorkers1 = getChildByName<MeshAnimatorObject>("IconWorkers1");
            myIconWorkers2 = getChildByName<MeshAnimatorObject>("IconWorkers2");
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
                destroyShowJob();
            });
        }

        private void destroyShowJob()
        {
            GameContext.jobManager.removeJob(myShowQueueJob);
            myShowQueueJob = null;
        }

        /// <summary>
        /// Frees every ResourceItem created since the last hide and clears the list for the next
        /// initialize. It also stops the pause-window listener, which onShow resumes.
        /// </summary>
        protected override void onHide()
        {
            base.onHide();
            myOkButton.setEnabled(true);
            for (int i = 0; i < myUsedResourceItems.Count; i++)
            {
                myUsedResourceItems[i].free();
            }
            myUsedResourceItems.Clear();
            if (myPauseWindowEventListenerHolder != null)
            {
                myPauseWindowEventListenerHolder.unlisten();
            }
        }

        protected override void onShow()
        {
            // Same entrance as the achievement popup: scale goes 0.6 to 1.06 to 1.00, and y slides
            // from -0.3 up to myPositionOffset.
            transform.localScale = new Vector3(0.6f, 0.6f, transform.localScale.z);
            PositionHelper.setLocalPositionY(transform, -0.3f);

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
                myTween2 = new FloatTween(0.5f, -0.3f, 0.0f, null, value =>
                {
                    transform.localPosition = new Vector3(myPositionOffset.x, myPositionOffset.y + (float)value, myPositionOffset.z);
                }, false);
            }
            myTween2.restart();
            TweenManager.startTween(myTween2);

            // Registers the pause listener on the first show and re-listens on later shows,
            // because onHide unlistens it.
            if (myPauseWindowEventListenerHolder == null)
            {
                myPauseWindowEventListenerHolder = GameContext.eventsManager.registerListener<PauseWindowEvent>((evt) =>
                {
                    if (evt.isOpen)
                    {
                        hideNow();
                        Clock.finishTriggeredTransition(false);
                    }
                });
            }
            else
            {
                myPauseWindowEventListenerHolder.listen();
            }
        }

        public void initialize(string objName, string presentationName)
        {
            // An empty objName returns before anything is set, leaving the previous content in
            // place.
            if (string.IsNullOrEmpty(objName))
            {
                return;
            }

            // The header uses presentationName when given, otherwise objName as a localization
            // key.
            setHeaderText(string.IsNullOrEmpty(presentationName) ? StringUtils.asLocalizationKey(objName) : presentationName);
            var productionTime = 0;
            var productionTimeVar = GameContext.gameVariableRegistry.tryGetVariable(Str.create("itemProductionTime_" + objName));
            if (productionTimeVar != null)
            {
                // productionTime is divided by 1000 with integer division when displayed, so 2500
                // shows as 2 followed by the localized seconds suffix.
                productionTime = TypeConvert.asInt(productionTimeVar.getValue());
            }
            // обработка для домов
            if (objName.Contains("house"))
            {
                myIconWorkers1.setActive(false);
                myIconWorkers2.setActive(false);
                for (int i = 1; i <= 3; i++)
                {
                    Str keyName = Str.create(objName + "_" + i);
                    GameObjectDescriptor descriptor = GameContext.objectsManager.getDescriptor(keyName);
                    // Stars show only for levels with a descriptor. Without one, the column's icon
                    // is hidden and no items are added.
                    myIconStars[i - 1].setActive(descriptor != null);
                    if (descriptor != null)
                    {
                        myBuildingIconsByLevel[i - 1].setMesh(descriptor.getIconName());
                        myBuildingIconsByLevel[i - 1].setActive(true);
                        List<ResourceItem> items = new List<ResourceItem>();
                        // Cumulative up to this level, and shown only when positive.
                        var favor = getResourceValue(objName, "favor", i);
                        if (favor > 0)
                        {
                            items.Add(getResourceItem(DraculaStrings.str_favor, favor.ToString()));
                        }

                        var people = getResourceValue(objName, "people", i);
                        if (people > 0)
                        {
                            items.Add(getResourceItem(DraculaStrings.str_people, people.ToString()));
                        }

                        CalcVarBase resourceChange = GameContext.gameVariableRegistry.tryGetVariable(Str.create("item_gold_" + objName + "_" + i));
                        if (resourceChange != null)
                        {
                            var changeAmount = TypeConvert.asInt(resourceChange.getValue());
                            // Positive amounts get an explicit plus. Zero and negative amounts are
                            // shown as formatInt returns them.
                            var changeText = changeAmount > 0 ? "+" + StringUtils.formatInt(changeAmount) : StringUtils.formatInt(changeAmount);
                            items.Add(getResourceItem(DraculaStrings.str_gold, changeText));

                            // The production-time item is added only when a gold change exists.
                            if (productionTime > 0)
                            {
                                items.Add(getResourceItem(null, StringUtils.formatInt(productionTime / 1000) +
                                    GameContext.TranslationManager.getLocalizedString(DraculaStrings.str_secondsKey), DraculaStrings.str_sourcesico4));
                            }
                        }

                        showResourceItems(items, i - 1);

                        myUsedResourceItems.AddRange(items);
                    }
                    else
                    {
                        myBuildingIconsByLevel[i - 1].setActive(false);
                    }
                }
            }
            else
            {
                // Other objects use the single objName_1 descriptor for all three columns, so each
                // column shows the same icon, and worker icons are shown instead of stars.
                // Variables here are indexed by column 0 to 2, not by level 1 to 3.
                GameObjectDescriptor descriptor = GameContext.objectsManager.getDescriptor(Str.create(objName + "_1"));
                myIconWorkers1.setActive(descriptor != null);
                myIconWorkers2.setActive(descriptor != null);

                for (int i = 0; i < 3; i++)
                {
                    myIconStars[i].setActive(false);

                    if (descriptor != null)
                    {
                        myBuildingIconsByLevel[i].setMesh(descriptor.getIconName());
                        myBuildingIconsByLevel[i].setActive(true);
                        List<ResourceItem> items = new List<ResourceItem>();

                        // Gold, food and stone are each added when their variable exists. Columns
                        // 1 and 2 add a time item after each one present, so a column with all
                        // three resources shows six items.
                        CalcVarBase resourceChange = GameContext.gameVariableRegistry.tryGetVariable(Str.create("item_gold_" + objName + "_" + i));
                        if (resourceChange != null)
                        {
                            var changeAmount = TypeConvert.asInt(resourceChange.getValue());
                            var changeText = changeAmount > 0 ? "+" + StringUtils.formatInt(changeAmount) : StringUtils.formatInt(changeAmount);
                            items.Add(getResourceItem(DraculaStrings.str_gold, changeText));

                            if (i > 0 && productionTime > 0)
                            {
                                items.Add(getResourceItem(null, StringUtils.formatInt(productionTime / 1000) +
                                    GameContext.TranslationManager.getLocalizedString(DraculaStrings.str_secondsKey), DraculaStrings.str_sourcesico4));
                            }
                        }

                        resourceChange = GameContext.gameVariableRegistry.tryGetVariable(Str.create("item_food_" + objName + "_" + i));
                        if (resourceChange != null)
                        {
                            var changeAmount = TypeConvert.asInt(resourceChange.getValue());
                            var changeText = changeAmount > 0 ? "+" + StringUtils.formatInt(changeAmount) : StringUtils.formatInt(changeAmount);
                            items.Add(getResourceItem(DraculaStrings.str_food, changeText));
                            // если что-то заработал, то нужно указать, как часто
                            if (i > 0 && productionTime > 0)
                            {
                                items.Add(getResourceItem(null, StringUtils.formatInt(productionTime / 1000) +
                                    GameContext.TranslationManager.getLocalizedString(DraculaStrings.str_secondsKey), DraculaStrings.str_sourcesico4));
                            }
                        }

                        resourceChange = GameContext.gameVariableRegistry.tryGetVariable(Str.create("item_stone_" + objName + "_" + i));
                        if (resourceChange != null)
                        {
                            var changeAmount = TypeConvert.asInt(resourceChange.getValue());
                            var changeText = changeAmount > 0 ? "+" + StringUtils.formatInt(changeAmount) : StringUtils.formatInt(changeAmount);
                            items.Add(getResourceItem(DraculaStrings.str_stone, changeText));
                            // если что-то заработал, то нужно указать, как часто
                            if (i > 0 && productionTime > 0)
                            {
                                items.Add(getResourceItem(null, StringUtils.formatInt(productionTime / 1000) +
                                    GameContext.TranslationManager.getLocalizedString(DraculaStrings.str_secondsKey), DraculaStrings.str_sourcesico4));
                            }
                        }

                        showResourceItems(items, i);

                        myUsedResourceItems.AddRange(items);
                    }
                    else
                    {
                        myBuildingIconsByLevel[i].setActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// Creates or reuses an item through ResourceItem.getOrCreate. With no icon given, the icon
        /// is looked up from the resource name. Time items pass a null name and an explicit icon.
        /// The item is parented to this popup before its value is set.
        /// </summary>
        private ResourceItem getResourceItem(Str resName, string value, Str icon = null)
        {
            var item = ResourceItem.getOrCreate(Str.isNullOrEmpty(icon) ? LogicHelper.getIconName(resName) : icon, resName);
            addChild(item, new Vector3(0, 0, -0.2f));
            item.setValue(value);
            return item;
        }

        /// <summary>
        /// Sums resource_objName_level_delta for levels 1 to upgradeLevel and skips missing
        /// variables. Deltas of 5, 3 and 2 give 8 at level 2 and 10 at level 3. An upgradeLevel
        /// below 1 returns 0.
        /// </summary>
        private int getResourceValue(string objName, string resourceName, int upgradeLevel)
        {
            int result = 0;
            for (int i = 1; i <= upgradeLevel; i++)
            {
                CalcVarBase resourceChange = GameContext.gameVariableRegistry.tryGetVariable(Str.create(
                    resourceName + "_" + objName + "_" + i + "_delta"));
                if (resourceChange != null)
                {
                    result += TypeConvert.asInt(resourceChange.getValue());
                }
            }
            return result;
        }

        /// <summary>
        /// Stacks items downward from the column's Back position in steps of 0.4, starting 0.11
        /// below it with z lowered by 0.02. The third item sits 0.91 below. This overwrites the
        /// local position given by addChild.
        /// </summary>
        private void showResourceItems(List<ResourceItem> resourceItems, int column)
        {
            Vector3 backLocalPos = myColumnsPositions[column];
            for (int i = 0; i < resourceItems.Count; i++)
            {
                resourceItems[i].transform.localPosition = backLocalPos + new Vector3(0, resourceIconsTopY - i * 0.4f, -0.02f);
                resourceItems[i].setActive(true);
            }
        }

        /// <summary>
        /// Resizes part 2 of the header back to the text width, then sets the back's x to the
        /// text's x minus half the back's total width. This keeps the back aligned with the text as
        /// the width changes.
        /// </summary>
        private void setHeaderText(string text)
        {
            myHeaderText.setText(text);
            myHeaderBack.setPartWidth(2, myHeaderText.getTextWidth());
            myHeaderBack.applyModifications();
            PositionHelper.setLocalPositionX(myHeaderBack.transform, myHeaderText.transform.localPosition.x - myHeaderBack.getWindowWidth() / 2);
        }
    }
}
