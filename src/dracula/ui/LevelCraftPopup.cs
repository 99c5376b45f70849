/*
 * Popup that lists the craft recipes of one recipe type, one row per recipe with product icon, two
 * costs and a craft button. ShowCraftPopupEvent fills it and shows it near the right screen edge
 * at the event's height; requesting the same type again hides it. A left click anywhere schedules
 * a hide after a delay of 300. While shown the game clock is paused, and hiding unpauses it unless
 * the tutorial variable is positive. Rows are found at creation by numbered child names, and
 * recipes fill them in order.
 */
using ni.events;
using ni.game.based;
using ni.game.based.ui;
using ni.game.gameresources.events;
using ni.game.logic;
using ni.game.logic.craft;
using ni.timing;
using ni.utils.math;
using ni.utils.str;
using ni.ui;
using UnityEngine;
using System.Collections.Generic;
using ni.game.based.text;
using ni.utils.calc;
using ni.camera;
using ni.game.tutorial;
using Gameplay;

namespace dracula.ui
{
	public class LevelCraftPopup : UIWindowBase
    {
        /// <summary>
        /// The row lists below are parallel: entry i of each holds the children whose names carry
        /// index i, so all have the same length.
        /// </summary>
        private List<TextObjectTMP> myTextLabels;

        private List<MeshAnimatorObject> myCraftItemIcons;

        private List<MeshAnimatorObject> myCostItemIcons0;
        private List<TextObjectTMP> myCostValues0;

        private List<MeshAnimatorObject> myCostItemIcons1;

        private List<MeshAnimatorObject> myCraftBlock;

        private List<TextObjectTMP> myCostValues1;

        private List<CompleteCraftButton> myCompleteCraftButtons;

        /// <summary>
        /// The pending delayed hide; non-null also blocks scheduling a second one.
        /// </summary>
        private JobHandle myCloseJob;

        /// <summary>
        /// Default cost styles, taken from row 0 at creation so they can be restored after the red
        /// style.
        /// </summary>
        private string myResFontStyle0;
        private string myResFontStyle1;
        /// <summary>
        /// Style applied to a cost the player cannot currently cover.
        /// </summary>
        private string myNotEnoughResourceFontStyle = "BipsNormalRed26_UnderlayDarkRed";

        private static readonly Str strTextCraftNotNeeded = Str.create("%craft_popup_not_needed%");
        private static readonly Str strTextCraftNeedResources = Str.create("%craft_popup_need_resources%");

        /// <summary>
        /// The type on screen; a repeat request for it closes the popup, and hiding clears it.
        /// </summary>
        private Str myLastCraftRecipeType;

        /// <summary>
        /// Static and created lazily, so every popup instance shares one tooltip.
        /// </summary>
        private static BonusButtonInfoPopup myCraftButtonTooltip;

        protected override void onCreated()
        {
            base.onCreated();

            myTextLabels            = new List<TextObjectTMP>();
            myCraftItemIcons        = new List<MeshAnimatorObject>();
            myCostItemIcons0        = new List<MeshAnimatorObject>();
            myCostValues0           = new List<TextObjectTMP>();
            myCostItemIcons1        = new List<MeshAnimatorObject>();
            myCraftBlock            = new List<MeshAnimatorObject>();
            myCostValues1           = new List<TextObjectTMP>();
            myCompleteCraftButtons  = new List<CompleteCraftButton>();

            int index = 0;
            // Scanning stops at the first index missing any of the eight children, e.g. children
            // for 0 to 3 give four rows; cost children use suffixes such as CostItemIcon20 and
            // CostItemIcon21.
            while (true)
            {
                MeshAnimatorObject    craftBlock        = getChildByName<MeshAnimatorObject>("CraftBlock"               + index);
                TextObjectTMP         textLabel         = getChildByName<TextObjectTMP>     ("TextLabel"                + index);
                MeshAnimatorObject    craftItemIcon     = getChildByName<MeshAnimatorObject>("CraftItemIcon"            + index);
                MeshAnimatorObject    costItemIcon0     = getChildByName<MeshAnimatorObject>("CostItemIcon"             + index + "0");
                MeshAnimatorObject    costItemIcon1     = getChildByName<MeshAnimatorObject>("CostItemIcon"             + index + "1");
                TextObjectTMP         costValue0        = getChildByName<TextObjectTMP>     ("CostValue"                + index + "0");
                TextObjectTMP         costValue1        = getChildByName<TextObjectTMP>     ("CostValue"                + index + "1");
                CompleteCraftButton   completeCraftBtn  = getChildByName<CompleteCraftButton>("CompleteCraftButton"       + index);

                if (
                    textLabel && craftItemIcon && costItemIcon0 && costItemIcon1 &&
                    costValue0 && costValue1 &&
                    completeCraftBtn && craftBlock
                )
                {
                    myCraftBlock.       Add(craftBlock);
                    myTextLabels.       Add(textLabel);
                    myCraftItemIcons.   Add(craftItemIcon);
                    myCostItemIcons0.   Add(costItemIcon0);
                    myCostItemIcons1.   Add(costItemIcon1);
                    myCostValues0.      Add(costValue0);
                    myCostValues1.      Add(costValue1);
                    myCompleteCraftButtons.Add(completeCraftBtn);
                }
                else
                {
                    break;
                }

                index++;
            }

            // With no rows both default styles stay null.
            if (myCostValues0.Count > 0)
            {
                myResFontStyle0 = myCostValues0[0].getFontStyle().String;
                myResFontStyle1 = myCostValues1[0].getFontStyle().String;
            }

            listenEvents<ShowCraftPopupEvent>(evt =>
            {
                // The same type as the one shown toggles the popup closed.
                if (
                    myLastCraftRecipeType != null && myLastCraftRecipeType == evt.craftRecipeType
                )
                {
                    _hide();
                    return;
                }

                // A hide scheduled by an earlier click is cancelled so it does not close the new
                // content.
                cancelHideLevelCraftPopupJob();

                initialize(evt.craftRecipeType);

                Vector3 position = transform.position;
                // x is the right edge minus half the width minus a 1.2 margin, e.g. maxX 10 and
                // width 4 gives 6.8; y comes from the event.
                transform.position = new Vector3(CameraUtils.getMaxX() - getWindowSize().x / 2.0f - 1.2f, evt.y, position.z);

                // An open popup is hidden first so the show path runs again for the new type.
                if (isActiveDeeply())
                {
                    hideNow();
                }
                showNow();

                Tween tween = TweenFactory.scale(transform, false, 0.5f);
                tween.restart();
                TweenManager.startBlinkingTweenForever(tween);

                myLastCraftRecipeType = evt.craftRecipeType;
            });

            listenEvents<MouseClickEvent>(evt =>
            {
                // A hide is scheduled only outside the tutorial, on a left click, while visible
                // and with none pending.
                if (
                    !TutorialManager.isTutorialActive() &&
                    evt.isLeftButtonClick &&
                    myCloseJob == null &&
                    isActiveDeeply()
                )
                {
                    myCloseJob = GameContext.jobManager.addDelayed(300, () =>
                    {
                        _hide();
                    }, "HideLevelCraftPopupJob");
                }
            });

            // Default placement at height 2.0 until a show event supplies its own y.
            setPosition();

            if (myCraftButtonTooltip == null)
            {
                myCraftButtonTooltip = BaseObject.createObject<BonusButtonInfoPopup>();
                myCraftButtonTooltip.initialize(GameConfig.MapInfoPopupShowTimeout, GameConfig.MapInfoPopupHideTimeout, 0.25f);
                GameContext.addObject(myCraftButtonTooltip);
            }
            myCraftButtonTooltip.hidePopup(true);

            addDestroyHandler(new HookHandler(() =>
            {
                myCraftButtonTooltip.hidePopup(true);
            }));
        }

        /// <summary>
        /// Clearing the last type lets the next request for it open rather than close; blinking
        /// buttons are stopped and their brightness reset.
        /// </summary>
        private void _hide()
        {
            cancelHideLevelCraftPopupJob();
            myLastCraftRecipeType = null;

            for (int i = 0; i < myCompleteCraftButtons.Count; i++)
            {
                myCompleteCraftButtons[i].stopBlinking();
            }

            hideNow();
        }

        public void cancelHideLevelCraftPopupJob()
        {
            if (myCloseJob != null)
            {
                GameContext.jobManager.removeJob(myCloseJob);
                myCloseJob = null;
            }
        }

        protected override void onShow()
        {
            // The clock stays paused for as long as the popup is visible.
            Clock.setPaused(true);
        }

        protected override void onHide()
        {
            // With the tutorial variable positive the clock is left paused.
            if (TypeConvert.asInt(GameContext.gameVariableRegistry.getVariableValue(SystemStrings.str_IsTutorialActive)) <= 0)
            {
                Clock.setPaused(false);
            }

            for (int i = 0; i < myCompleteCraftButtons.Count; i++)
            {
                // Tooltip delegates added during filling are dropped here, so the next fill starts
                // with none.
                myCompleteCraftButtons[i].clearOnHoverEnterDelegate();
                myCompleteCraftButtons[i].clearOnHoverLeaveDelegate();
            }

            myCraftButtonTooltip.hidePopup(true);

            //fire event for tooltips
            GameContext.eventsManager.fireEvent(new HideCraftPopupEvent());
        }

        protected override void onChangeScreenSize(ScreenSizeEvent evt)
        {
            base.onChangeScreenSize(evt);
            setPosition();
        }

        public void setPosition()
        {
            // Uses the same x rule as the show handler but a fixed height of 2.0.
            transform.position = new Vector3(CameraUtils.getMaxX() - getWindowSize().x / 2.0f - 1.2f, 2.0f, transform.position.z);
        }

        public void initialize(Str craftRecipeType)
        {
            // Recipe i fills row k only when available at the level number, so k counts filled
            // rows. The loop stops on i, not k: with 3 rows and recipe 1 unavailable, rows 0 and 1
            // get recipes 0 and 2, and row 2 is hidden.
            List<CraftRecipe> recipes = GameContext.objectsManager.getCraftRecipesByType(craftRecipeType);
            
            DraculaLevel level = LevelObject.getLevelObject() as DraculaLevel;

            // With no recipes, only the first row is hidden before returning.
            if (recipes == null || recipes.Count == 0 )
            {
                myCraftBlock[0].setActive(false);
                return;
            }

            int k = 0;
            for (int i = 0; i < recipes.Count; i++)
            {
                if (i >= myCraftBlock.Count)
                {
                    break;
                }

                CraftRecipe recipe = recipes[i];
                if (!recipe.isAvailable(level.getLevelNum()))
                {
                    continue;
                }
                myCraftBlock[k].setActive(true);

                myTextLabels[k].setText("%" + recipe.getName() + "%");

                //craft
                CalcVarBase       craftProduct       = recipe.getCraftProduct()[0];
                // The row icon is the icon2 of the first craft product's resource.
                Str               res                = GameContext.getCurrent().getGameDataModel().getResource(craftProduct.getName()).getIcon2();
                myCraftItemIcons[k].setMesh(res);

                //cost
                List<CalcVarBase> costs              = recipe.getCraftCost();
                
                //cost 0
                Str costResourceName0 = costs[0].getName();
                // Each recipe is read as having at least two cost entries, shown in cost columns 0
                // and 1.
                res = GameContext.getCurrent().getGameDataModel().getResource(costResourceName0).getIcon2();
                myCostItemIcons0[k].setMesh(res);

                // The red style applies when the held amount is below the cost, e.g. 40 held
                // against 50 needed; an equal amount keeps the default style.
                if (TypeConvert.asFloat(GameContext.gameVariableRegistry.getVariable(costResourceName0).getValue()) < TypeConvert.asFloat(costs[0].getValue()))
                {
                    myCostValues0[k].setFontStyle(Str.create(myNotEnoughResourceFontStyle));
                }
                else
                {
                    myCostValues0[k].setFontStyle(Str.create(myResFontStyle0));
                }
                // With number formatting on, the cost is shown as an int grouped by the localised
                // separator; otherwise the raw value's text is used.
                myCostValues0[k].setTextAsIs(
                    (
                        GameRules.isNumberFormattingEnabled()
                    ) ? StringUtils.formatNumber(TypeConvert.asInt(costs[0].getValue()), GameContext.TranslationManager.getLocalizedString(DraculaStrings.str_digitGroupingSymbolKey)) :
                    costs[0].getValue().ToString()
                );

                //cost 1
                Str costResourceName1 = costs[1].getName();
                res = GameContext.getCurrent().getGameDataModel().getResource(costResourceName1).getIcon2();
                myCostItemIcons1[k].setMesh(res);
                // Same affordability check and style choice as for the first cost.
                if (TypeConvert.asFloat(GameContext.gameVariableRegistry.getVariable(costResourceName1).getValue()) < TypeConvert.asFloat(costs[1].getValue()))
                {
                    myCostValues1[k].setFontStyle(Str.create(myNotEnoughResourceFontStyle));
                }
                else
                {
                    myCostValues1[k].setFontStyle(Str.create(myResFontStyle1));
                }
                myCostValues1[k].setTextAsIs(
                    (
                        GameRules.isNumberFormattingEnabled()
                    ) ? StringUtils.formatNumber(TypeConvert.asInt(costs[1].getValue()), GameContext.TranslationManager.getLocalizedString(DraculaStrings.str_digitGroupingSymbolKey)) :
                    costs[1].getValue().ToString()
                );

                // Old click listeners are removed so one click cannot also complete a recipe from
                // an earlier fill.
                myCompleteCraftButtons[k].removeAllListeners();

                // When the level reports isRecipeNeeded, the button is disabled with the
                // not-needed tooltip; short resources disable it with the need-resources tooltip;
                // only otherwise is it enabled.
                if (level.isRecipeNeeded(recipe))
                {
                    myCompleteCraftButtons[k].setEnabled(false);
                    addPopupToCraftButton(k, strTextCraftNotNeeded);
				}
                else if (!recipe.canBeCompletedCraft())
                {
                    myCompleteCraftButtons[k].setEnabled(false);
                    addPopupToCraftButton(k, strTextCraftNeedResources);
                }
                else
                {
                    myCompleteCraftButtons[k].setEnabled(true);
                    // A click completes the recipe, disables every button in the popup and then
                    // reduces the level's requirement for it.
                    myCompleteCraftButtons[k].addListener((NIButtonBaseMesh btn) =>
					{
						recipe.completeCraft();
						lockAllCompleteCraftButtons();

                        level.reduceRecipeRequirement(recipe);
					});
                    // The pulse starts only when the level reports it is time to use this recipe.
                    if (level.isTimeToUseCraftRecipe(recipe))
                    {
                        myCompleteCraftButtons[k].startBlinking();
                    }
                    else
                    {
                        myCompleteCraftButtons[k].stopBlinking();
                    }
                }

                k++;
            }

            // Rows beyond the last filled one are hidden.
            for (; k < myCraftBlock.Count; k++)
            {
                myCraftBlock[k].setActive(false);
            }

            // Announces the opened type through an ActionEvent named after it.
            GameContext.eventsManager.fireEvent(new ActionEvent(craftRecipeType.ToString()));
        }

		private void lockAllCompleteCraftButtons()
		{
            // Buttons stay disabled until the next fill re-enables the ones that qualify.
            for (int i = 0; i < myCompleteCraftButtons.Count; i++)
            {
                myCompleteCraftButtons[i].setEnabled(false);
            }
		}

        /// <summary>
        /// The tooltip appears 0.2 above the button and 10 lower in z; the button is looked up by
        /// index when the hover fires.
        /// </summary>
        private void addPopupToCraftButton(int index, Str message)
        {
            myCompleteCraftButtons[index].addOnHoverEnterDelegate(new ActionCallback(() =>
            {
                myCraftButtonTooltip.setTexts(message.String);

                CompleteCraftButton button  = myCompleteCraftButtons[index];
                Vector3 position            = button.transform.position;

                Vector3 tooltipPosition = new Vector3(position.x, position.y + 0.2f, position.z - 10.0f);
                myCraftButtonTooltip.showPopup(tooltipPosition);
            }));

            myCompleteCraftButtons[index].addOnHoverLeaveDelegate(new ActionCallback(() =>
            {
                myCraftButtonTooltip.hidePopup(false);
            }));
        }
    }
}
