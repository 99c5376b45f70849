/*
 * Shows a radial menu of feature buttons above an entity and removes it after a left click. When a
 * show FeaturesMenuEvent arrives, it hides any open menu and releases the previous target and
 * buttons. It then builds pooled buttons with loadButtons, places itself above the target's
 * current frame bounds, removes the target's collider and plays a scale tween. A left click
 * schedules a 400 ms job that hides the menu, restores the collider and returns the buttons to
 * their pool. _hide announces the hide with a FeaturesMenuEvent whose show flag is false.
 */
using System.Collections.Generic;
using Gameplay;
using ni.animation;
using ni.collections;
using ni.entities;
using ni.events;
using ni.game.based;
using ni.game.based.ui;
using ni.game.logic;
using ni.game.logic.features;
using ni.timing;
using ni.ui;
using ni.utils.math;

namespace dracula.ui
{
	public class LevelMenuPopup : UIWindowBase
	{
		//======================
		// PRIVATE VARS
		//======================
		private Entity myTargetEntity;
        /// <summary>
        /// Buttons currently parented to this popup. freeMenuButtons returns them to the shared
        /// holder and empties the list.
        /// </summary>
        private List<MenuButtonComponent> myMenuButtons;

        /// <summary>
        /// Non-null while a delayed close is pending. This stops a second click from scheduling
        /// another close.
        /// </summary>
        private JobHandle myCloseJob;

		//======================
		// PRIVATE/PROTECTED METHODS
		//======================
		
		protected override void onCreated()
		{
			base.onCreated();
			
			this.myMenuButtons = new List<MenuButtonComponent>(0);
            
			this.listenEvents<FeaturesMenuEvent> (delegate (FeaturesMenuEvent evt)
            {
                // Hide events are ignored, including the one _hide fires from inside this handler.
                if (!evt.myIsShow)
                {
                    return;
                }

                // If a menu is already open, it is hidden first, which also cancels any pending
                // close job.
                if (this.isActiveDeeply())
                {
                    _hide();
                }
                
                freeTargetEntity();
                freeMenuButtons();

                // With no eligible features nothing is shown. The old target and buttons have
                // already been released, so the popup stays hidden with no target.
                if (!loadButtons(evt))
                {
                    return;
                }
                
                if (evt.myEntity != null)
                {
                    myTargetEntity = evt.myEntity;
                    var entityView = myTargetEntity.getComponent<EntityView>(EntityView.typeId);
                    
                    var targetPosition = myTargetEntity.getComponent<BaseObjectComponent>(BaseObjectComponent.typeId).getPosition();
                    
                    if (entityView != null && entityView.getAnimator() != null)
                    {
                        // The popup sits at the target's position, raised by the top of its
                        // current frame's bounds. For example, a target y of 2 and bounds.max.y of
                        // 1.5 give y 3.5. Without an animator the previous position is kept.
                        UnityEngine.Bounds bounds = entityView.getAnimator().calculateFrameAABB();
                        this.transform.position = new UnityEngine.Vector3(
                            targetPosition.x, 
                            targetPosition.y + bounds.max.y,
                            targetPosition.z);
                        
                        // The target's collider stays removed while the menu is open;
                        // freeTargetEntity adds it back.
                        entityView.getAnimator().removeCollider();
                    }
                }
                
                this.showNow();
                Tween tween = TweenFactory.scale(transform, false, 0.5f);
                tween.restart();
                TweenManager.startTween(tween);
            });
            
            this.listenEvents<MouseClickEvent> (delegate (MouseClickEvent evt)
            {
                // Any left click while the popup is active, including a click on a menu button,
                // starts the close.
                if (evt.isLeftButtonClick && myCloseJob == null && isActiveDeeply())
                {
                    // The job's _hide calls cancelHideMenuPopupJob, which clears myCloseJob so
                    // later clicks can schedule again.
                    myCloseJob = GameContext.jobManager.addDelayed(400, delegate 
                    { 
                        _hide();
                        freeTargetEntity();
                        freeMenuButtons();
                    }, "HideMenuPopupJob");
                }
            });
		}

        private void _hide()
        {
            cancelHideMenuPopupJob();
            hideNow();
            // _hide runs before freeTargetEntity in both callers, so the event still carries the
            // target entity.
            GameContext.eventsManager.fireEvent(new FeaturesMenuEvent(null, myTargetEntity, false));
        }

        private void freeTargetEntity()
        {
            if (myTargetEntity != null)
            {
                var entityView = myTargetEntity.getComponent<EntityView>(EntityView.typeId);
                if (entityView != null && entityView.getAnimator() != null)
                {
                    // Undoes the removeCollider done when the menu was shown.
                    entityView.getAnimator().addCollider();
                }
                myTargetEntity = null;
            }
        }

        private void freeMenuButtons()
        {
            for (int i = 0; i < myMenuButtons.Count; i++)
            {
                myMenuButtons[i].free();
            }
            myMenuButtons.Clear();
        }

        public void cancelHideMenuPopupJob()
        {
            if(myCloseJob != null) 
            {
                GameContext.jobManager.removeJob(myCloseJob);
                myCloseJob = null;
            }
        }
        
        private bool loadButtons(FeaturesMenuEvent showFeaturesMenuEvent)
		{
			ItemList<FeatureBase> features = showFeaturesMenuEvent.myFeaturesMenuFeature.getFeaturesInMenu();
			// Walks the features from last to first, so button 0 holds the last eligible feature.
			// A feature is skipped if its minimum level is above the current level or its switch
			// variable check fails.
			for(int i = features.size() - 1; i >= 0; i--)
			{
			    var feature = features.get(i);

			    if (feature.getMinLevel() > LevelObject.getLevelObject().getLevelNum() ||
			        !feature.checkSwitchVar())
			    {
			        continue;
			    }
			    
				// Buttons are pooled by icon name, so the same instance may come back on every
				// showing.
				var menuButtonComponent = MenuButtonComponent.getOrCreate(feature);
				menuButtonComponent.setListener(btn =>
                {
                    // Clearing the listeners first makes the button inert after one press until
                    // setListener runs again on the next load.
                    menuButtonComponent.removeAllListeners();
                    DraculaBootManager.myLevelMainUIWindow.DraculaLevelInfoPopup.setPopupType();
                    DraculaBootManager.myLevelMainUIWindow.DraculaLevelInfoPopup.requeueUpdate();

                    // The NotEnoughResourcesAndWorkers type hides the info popup after the
                    // configured timeout; every other type hides it immediately.
                    if (DraculaBootManager.myLevelMainUIWindow.DraculaLevelInfoPopup.myType ==
                        LevelInfoPopup.LevelInfoPopupType.NotEnoughResourcesAndWorkers)
                    {
                        DraculaBootManager.myLevelMainUIWindow.DraculaLevelInfoPopup.hidePopup(false, GameRules.LevelInfoPopupHideTimeout());
                    }
                    else
                    {
                        DraculaBootManager.myLevelMainUIWindow.DraculaLevelInfoPopup.hidePopup(false, 0);
                    }
                        
                    // The feature's actions run last, against the entity the menu was opened for.
                    feature.doActions(showFeaturesMenuEvent.myEntity);
                });
				menuButtonComponent.setActive(true);
				menuButtonComponent.initialize(feature, showFeaturesMenuEvent.myEntity);
				
				this.myMenuButtons.Add(menuButtonComponent);
			}

			float radius = 1.2f;
			// Centers the fan around straight up. For 3 buttons the offset is -44 and the step 45,
			// giving angles -44, 1 and 46. At radius 1.2 that yields about (0.83, 0.86), (-0.02,
			// 1.20) and (-0.86, 0.83).
			float offsetAngle = -22 * (this.myMenuButtons.Count - 1);
			float angleStep = 45.0f;
			for (int i = 0; i < this.myMenuButtons.Count; i++)
			{
				MenuButtonComponent menuButton = this.myMenuButtons[i];
				UnityEngine.Vector3 position = UnityEngine.Quaternion.AngleAxis(i * angleStep + offsetAngle, UnityEngine.Vector3.forward) * UnityEngine.Vector3.up * radius;
				// Coordinates are rounded to 2 digits before the button is parented to this popup.
				this.addChild(menuButton, new UnityEngine.Vector3(NIMathUtils.roundXdigits(position.x, 2), NIMathUtils.roundXdigits(position.y, 2), 0f));
			}

			// Reports whether any button was created, which decides whether the popup is shown.
			return this.myMenuButtons.Count > 0;
		}

        protected override void onShow()
        {
            // Opening the menu closes any visible level info popup.
            DraculaBootManager.myLevelMainUIWindow.DraculaLevelInfoPopup.hidePopup();
        }

        protected override void onHide()
        {
        }
	}
}
