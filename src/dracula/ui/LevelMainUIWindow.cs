/*
 * Builds the level's main HUD out of three child panels and two hidden popups. onCreated creates
 * the status, tasks and craft panels from data files and parents them at a shared offset. It also
 * opens the craft popup and the level info popup, hides both, and creates the listener list.
 * initialize relies on that work: it anchors the panels to the camera edges, initializes the tasks
 * and status panels, and registers a gameplay-start listener. Screen size changes re-run the same
 * anchoring. showUI toggles all three panels together.
 */
using System.Collections.Generic;
using Gameplay;
using ni.animation;
using ni.camera;
using ni.collections;
using ni.events;
using ni.game.based;
using ni.game.based.ui;
using ni.game.gameresources.events;
using ni.game.logic;
using ni.game.logic.workqueue;
using ni.ui;
using ni.utils.math;
using ni.utils.str;

namespace dracula.ui
{
	public class LevelMainUIWindow : LevelUIBase
	{
		private readonly LookupTable<Str, WorkerIconsTooltip> myActorHeadTooltipsMap = new LookupTable<Str, WorkerIconsTooltip>();
		
		//======================
		// PRIVATE VARS
		//======================
		private LevelStatusPanel myLevelStatusPanel;
		private LevelTasksPanel myLevelTasksPanel;
		private LevelCraftPanel myLevelCraftPanel;
		private LevelCraftPopup myLevelCraftPopup;
		/// <summary>
		/// Public because LevelMenuPopup and MenuButtonComponent reach it through
		/// DraculaBootManager.myLevelMainUIWindow to show, retype and hide it. It is assigned in
		/// onCreated, and showUI uses it without a null check.
		/// </summary>
		public LevelInfoPopup DraculaLevelInfoPopup;
		private bool myIsBorderEnabled;
		
		/// <summary>
		/// Roles whose at-base worker counts are pushed when gameplay starts. Holds only the worker
		/// role here.
		/// </summary>
		private Str[] actorHeadsRoles = new Str[] { SystemStrings.str_worker };
        
		//======================
		// STATIC VARS
		//======================
		private static readonly Str str_LevelStatusPanelPath = Str.create("Data/Windows/LevelStatusPanel");
		private static readonly Str str_LevelTasksPanelPath = Str.create("Data/Windows/LevelTasksPanel");
		private static readonly Str str_LevelCraftPanelPath = Str.create("Data/Windows/LevelCraftPanel");

		/// <summary>
		/// Local offset used when each panel is added. The position setters later overwrite x and y
		/// but keep the existing z.
		/// </summary>
		private readonly UnityEngine.Vector3 panelsPosition = new UnityEngine.Vector3(0f, 0f, -0.05f);
		
		//======================
		// PUBLIC METHODS
		//======================
		
		public override void initialize()
        {
            base.initialize();
            
            // Anchoring runs before the panels' own initialize, using the window sizes loaded in
            // onCreated.
            setLevelStatusPanelPosition();
            setLevelTasksPanelPosition();
            setLevelCraftPanelPosition();

            if (myLevelTasksPanel != null)
            {
                myLevelTasksPanel.initialize();
            }

            if (myLevelStatusPanel != null)
            {
                myLevelStatusPanel.initialize();
            }

            // The holder is kept in myGameplayListeners, the list created at the end of onCreated.
            // The callback ignores every ActionEvent except the gameplay start action.
            myGameplayListeners.Add(GameContext.eventsManager.registerListener<ActionEvent>(delegate (ActionEvent evt)
            {
                if (evt.ACTION == "gameplay:started")
                {
                    for (int i = 0; i < actorHeadsRoles.Length; i++)
                    {
                        Str role = actorHeadsRoles[i];
                        // Sends each role's current count of workers at base to
                        // updateActorsAtBaseInfo.
                        updateActorsAtBaseInfo(role, UnitWorkQueue.getWorkersAtBaseCount(role));
                    }
                }
            }));
        }
        protected override Str getIconNameByActorRole(Str role)
		{
			// Both branches return str_baseheadicon, so every role gets the same icon.
			if (role == SystemStrings.str_worker)
			{
				return DraculaStrings.str_baseheadicon;
			}
			return DraculaStrings.str_baseheadicon;
		}

		//======================
		// PRIVATE/PROTECTED METHODS
		//======================
		
		protected override void onCreated()
		{
			base.onCreated();

			// Each panel follows the same three steps: create it as a control, load its layout
			// from its data path, then parent it at panelsPosition.
			this.myLevelStatusPanel = GameContext.windowManager.createAsControl<LevelStatusPanel>("LevelStatusPanel");
			this.myLevelStatusPanel.loadFromFile(str_LevelStatusPanelPath);
			this.addChild(this.myLevelStatusPanel, this.panelsPosition);
				
			this.myLevelTasksPanel = GameContext.windowManager.createAsControl<LevelTasksPanel>("LevelTasksPanel");
			this.myLevelTasksPanel.loadFromFile(str_LevelTasksPanelPath);
			this.addChild(this.myLevelTasksPanel, this.panelsPosition);

			this.myLevelCraftPanel = GameContext.windowManager.createAsControl<LevelCraftPanel>("LevelCraftPanel");
			this.myLevelCraftPanel.loadFromFile(str_LevelCraftPanelPath);
			// Only the craft panel gets hoverable icons and is initialized here. The status and
			// tasks panels are initialized later, in initialize.
			this.myLevelCraftPanel.isHoverableIcons = true;
			this.addChild(this.myLevelCraftPanel, this.panelsPosition);
			this.myLevelCraftPanel.initialize();
			
			// Popups are registered with GameContext as separate objects rather than added as
			// children, and they start hidden.
			myLevelCraftPopup = GameContext.windowManager.openWindow<LevelCraftPopup>(Str.create("Data/Windows/LevelCraftPopup"), WindowType.Popup, null, false);
			myLevelCraftPopup.hideNow();
			GameContext.addObject(myLevelCraftPopup);

			DraculaLevelInfoPopup = GameContext.getBootManager().createLevelInfoPopup();
            DraculaLevelInfoPopup.hideNow();
            GameContext.addObject(DraculaLevelInfoPopup);

            // Created after base.onCreated and before initialize adds the gameplay-start listener
            // to it.
            myGameplayListeners = new List<IListenerHolder>();
			
			listenEvents<LevelUnLoadedEvent> (onLevelUnloaded);

		}

        public override void showUI(bool isShow)
        {
            base.showUI(isShow);

            if (myLevelStatusPanel != null)
            {
                myLevelStatusPanel.setActive(isShow);
            }
            
            if (myLevelTasksPanel != null)
            {
                myLevelTasksPanel.setActive(isShow);
            }

            if(myLevelCraftPanel != null){
				myLevelCraftPanel.setActive(isShow);
			}

            // Showing the UI leaves the info popup alone; only hiding closes it.
            if (!isShow)
            {
                DraculaLevelInfoPopup.hidePopup();
                
            }
        }

        private void setLevelStatusPanelPosition()
        {
		    if (myLevelStatusPanel != null)
		    {
			    UnityEngine.Vector3 position = myLevelStatusPanel.transform.localPosition;
			    
			    // Centers the panel so its top edge meets the camera's top. For example, a max Y
			    // of 5 and a window height of 1.2 give 5 - 0.6 = 4.4, which is then passed through
			    // truncate2digits. x is forced to 0.
			    float value = CameraUtils.getMaxY() - myLevelStatusPanel.getWindowSize().y * 0.5f;
			    myLevelStatusPanel.transform.localPosition = new UnityEngine.Vector3(0f, NIMathUtils.truncate2digits(value), position.z);
		    }
        }

        private void setLevelTasksPanelPosition()
        {
            if (myLevelTasksPanel != null)
            {
                UnityEngine.Vector3 position = myLevelTasksPanel.transform.localPosition;

                // Mirror of the status panel at the bottom edge. A min Y of -5 and a height of 1.0
                // give -5 + 0.5 = -4.5.
                float value = CameraUtils.getMinY() + myLevelTasksPanel.getWindowSize().y * 0.5f;
                myLevelTasksPanel.transform.localPosition = new UnityEngine.Vector3(0f, NIMathUtils.truncate2digits(value), position.z);
            }
        }
        
		private void setLevelCraftPanelPosition()
		{
			if (myLevelCraftPanel != null)
			{
				UnityEngine.Vector3 position = myLevelCraftPanel.transform.localPosition;
				
				// The craft panel goes at the right edge with y 0. Unlike the vertical anchoring,
				// no half-size offset is applied.
				float x = CameraUtils.getMaxX();
				myLevelCraftPanel.transform.localPosition = new UnityEngine.Vector3(x, 0, position.z);
			}
		}

        protected override void onChangeScreenSize(ScreenSizeEvent evt)
        {
            base.onChangeScreenSize(evt);
            
            // Re-anchors the panels after a resize, using the new camera extents.
            setLevelStatusPanelPosition();
            setLevelTasksPanelPosition();
            setLevelCraftPanelPosition();
        }
	}
}
