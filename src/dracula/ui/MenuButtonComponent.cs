/*
 * Provides pooled feature buttons for the radial menu. A static dictionary caches one instance per
 * feature icon name, and a shared holder object parents any button not being displayed. onCreated
 * finds the button mesh, the icon and six resource slots, then points the entity's view, renderer,
 * descriptor and base-object components at the icon's animator. getOrCreate picks the starting
 * background by icon name. initialize attaches the feature and, for most icons, starts a 1000 ms
 * job that swaps the background by whether the feature can act. free stops that job, parks the
 * button under the holder, resets its state and deactivates it.
 */
using System.Collections.Generic;
using Gameplay;
using ni.entities;
using ni.game.based;
using ni.game.based.text;
using ni.game.based.ui;
using ni.game.logic;
using ni.game.logic.features;
using ni.timing;
using ni.ui;
using ni.utils.str;

namespace dracula.ui
{
	class MenuButtonComponent : UIWindowBase
	{
		//======================
		// PRIVATE VARS
		//======================
		private static BaseObject myMenuButtonComponentsHolder;
        
		private NIButtonMesh myButtonMesh;
		private UnityEngine.Vector3 myButtonMeshOriginalPosition;
		/// <summary>
		/// The pressed position is 0.02 lower in y. Both the background and the icon move to it in
		/// the down state.
		/// </summary>
		private UnityEngine.Vector3 myButtonMeshPressedPosition;
		
		private MeshAnimatorObject myButtonIcon;
		private UnityEngine.Vector3 myButtonIconOriginalPosition;
		private UnityEngine.Vector3 myButtonIconPressedPosition;

		private readonly MeshAnimatorObject[] myResIcons = new MeshAnimatorObject[6];
		private readonly TextObjectTMP[] myResMults = new TextObjectTMP[6];
		private readonly TextObjectTMP[] myResCounts = new TextObjectTMP[6];

		private FeatureBase myFeature;

		private const int maxResourcesInLineCount = 6;

		//======================
		// STATIC VARS
		//======================
		private static readonly Str str_MenuButtonComponentPath = Str.create("Data/Windows/LevelMenuPopupButton");
		/// <summary>
		/// Keyed by icon name, so features that share an icon share one button instance.
		/// </summary>
		private static readonly Dictionary<Str, MenuButtonComponent> myMenuButtonComponentsDictionary = new Dictionary<Str, MenuButtonComponent>();
		
		private static readonly Str str_gmbtn0 = Str.create("gmbtn0");
		private static readonly Str str_gmbtn1 = Str.create("gmbtn1");
		private static readonly Str str_gmbtn2 = Str.create("gmbtn2");
		private static readonly Str str_gmbtn3 = Str.create("gmbtn3");
		private static readonly Str str_gmico5 = Str.create("gmico5");
		private static readonly Str str_gmico6 = Str.create("gmico6");
		
        private JobHandle myButtonResUpdater;
        
        /// <summary>
        /// Set false for the two icons with fixed backgrounds, which skips the periodic background
        /// swap.
        /// </summary>
        private bool myIsNeedButtonResUpdate = true;
		//======================
		// PRIVATE/PROTECTED METHODS
		//======================

		protected override void onCreated()
		{
			this.myButtonMesh = this.getChildByName<NIButtonMesh>("Button");
			// Captured once at creation; the state delegate switches between these and the pressed
			// positions.
			this.myButtonMeshOriginalPosition = this.myButtonMesh.transform.localPosition;
			this.myButtonMeshPressedPosition = new UnityEngine.Vector3(myButtonMeshOriginalPosition.x,
			 myButtonMeshOriginalPosition.y - 0.02f, myButtonMeshOriginalPosition.z);
			
			this.myButtonIcon = this.getChildByName<MeshAnimatorObject>("ButtonIcon");
			this.myButtonIconOriginalPosition = this.myButtonIcon.transform.localPosition;
			this.myButtonIconPressedPosition = new UnityEngine.Vector3(myButtonIconOriginalPosition.x,
				myButtonIconOriginalPosition.y - 0.02f, myButtonIconOriginalPosition.z);

			for (int i = 0; i < maxResourcesInLineCount; i++)
			{
				this.myResIcons[i] = this.getChildByName<MeshAnimatorObject>("ResIcon" + i);
				this.myResMults[i] = this.getChildByName<TextObjectTMP>("ResMultText" + i);
				this.myResCounts[i] = this.getChildByName<TextObjectTMP>("ResCount" + i);
			}
			
			// The button's own entity is presented by its icon: the view and renderer share the
			// icon's animator and renderer holder. The fresh descriptor later receives the
			// feature. The hover handler passes this entity to the info popup.
			var entityView = getEntity().getComponent<EntityView>(GameContext.componentsManager.getType<EntityView>());
			entityView.setAnimator(this.myButtonIcon.myMeshAnimator);
			getEntity().getComponent<RendererComponent>(RendererComponent.typeId).rendererHolder = entityView.getAnimator().rendererHolder;
			getEntity().getComponent<DescriptorComponent>(GameContext.componentsManager.getType<DescriptorComponent>()).descriptor = new GameObjectDescriptor();
			
			var baseObjectComponent = getEntity().getComponent<BaseObjectComponent>(BaseObjectComponent.typeId);
			baseObjectComponent.setBaseObject(this.myButtonIcon.myMeshAnimator);
			
			if (myButtonMesh != null)
			{
				// Every state change first resyncs the icon's frame and tint with the background,
				// then applies or removes the pressed offset.
				myButtonMesh.addOnSetStateDelegate(delegate(NIButtonStates previousState, NIButtonStates currentState)
				{
					updateButtonIcon();
					if (currentState == NIButtonStates.down)
					{
						this.myButtonMesh.transform.localPosition = this.myButtonMeshPressedPosition;
						this.myButtonIcon.transform.localPosition = this.myButtonIconPressedPosition;
					}
					else
					{
						this.myButtonMesh.transform.localPosition = this.myButtonMeshOriginalPosition;
						this.myButtonIcon.transform.localPosition = this.myButtonIconOriginalPosition;
					}
				});
				myButtonMesh.addOnHoverEnterDelegate(delegate            
				{
					// Hover shows the info popup at the button after the show timeout; leaving
					// hides it after the hide timeout.
					DraculaBootManager.myLevelMainUIWindow.DraculaLevelInfoPopup.showPopup(getEntity(), this.myButtonMesh.transform.position, GameRules.LevelInfoPopupShowTimeout());                    
					HoverFeedback.play();
				});
				myButtonMesh.addOnHoverLeaveDelegate(delegate
				{
					DraculaBootManager.myLevelMainUIWindow.DraculaLevelInfoPopup.hidePopup(false, GameRules.LevelInfoPopupHideTimeout());
				});
			}
		}

		//======================
		// PUBLIC METHODS
		//======================

		public static MenuButtonComponent getOrCreate(FeatureBase feature)
		{
			MenuButtonComponent menuButtonComponent;

			Str iconName = feature.getIconName();
			if (myMenuButtonComponentsDictionary.ContainsKey(iconName))
			{
				menuButtonComponent = myMenuButtonComponentsDictionary[iconName];
			}
			else
			{
				menuButtonComponent = GameContext.windowManager.createAsControl<MenuButtonComponent>("MenuButtonComponent");
				menuButtonComponent.loadFromFile(str_MenuButtonComponentPath);
				// gmico5 gets the fixed gmbtn1 background and gmico6 the fixed gmbtn0. Every other
				// icon starts on gmbtn0 and is switched to gmbtn2 or gmbtn3 by updateButtonRes.
				if (iconName == str_gmico5)
				{
					menuButtonComponent.setButtonResource(str_gmbtn1);
					menuButtonComponent.myIsNeedButtonResUpdate = false;
				}
				else if (iconName == str_gmico6)
				{
					menuButtonComponent.setButtonResource(str_gmbtn0);
					menuButtonComponent.myIsNeedButtonResUpdate = false;
				}
				else
				{
					menuButtonComponent.setButtonResource(str_gmbtn0);
				}
				menuButtonComponent.setButtonIcon(iconName);
				myMenuButtonComponentsDictionary.Add(iconName, menuButtonComponent);
				
				if (myMenuButtonComponentsHolder == null)
				{
					myMenuButtonComponentsHolder = BaseObject.createObject<BaseObject>();
					myMenuButtonComponentsHolder.name = "MenuButtonComponentsHolder";
					GameContext.addObject(myMenuButtonComponentsHolder);
				}

				// New buttons start parked under the holder. LevelMenuPopup.loadButtons later
				// reparents them to the popup.
				myMenuButtonComponentsHolder.addChild(menuButtonComponent);
			}

			return menuButtonComponent;
		}

		public void free()
		{
            GameContext.jobManager.removeJob(this.myButtonResUpdater);
			// Moving the button back under the holder detaches the pooled instance from the popup
			// before it is hidden.
			myMenuButtonComponentsHolder.addChild(this);
            // Resetting to the up state means the next showing does not start pressed or hovered.
            this.myButtonMesh.setState(NIButtonStates.up);
			setActive(false);
		}

		public void initialize(FeatureBase feature, Entity targetEntity)
		{
			this.myFeature = feature;
			
			Entity menuButtonEntity = getEntity();
            BaseObjectComponent baseObjectComponent = menuButtonEntity.getComponent<BaseObjectComponent>(BaseObjectComponent.typeId);
            baseObjectComponent.setPosition(this.transform.position);
			
			GameObjectDescriptor gameObjectDescriptor = menuButtonEntity.getComponent<DescriptorComponent>(DescriptorComponent.typeId).descriptor;
			// The descriptor lives as long as the pooled button, and each initialize adds the
			// current feature to it.
			gameObjectDescriptor.addFeature(feature);

            baseObjectComponent = menuButtonEntity.getComponent<BaseObjectComponent>(BaseObjectComponent.typeId);
            baseObjectComponent.setPosition(this.transform.position);
            
			EntityView targetEntityView = targetEntity.getComponent<EntityView>(EntityView.typeId);
			if (targetEntityView != null && targetEntityView.getAnimator() != null)
			{
				// The name comes from the target's animator when one exists; the localized name
				// always comes from the feature.
				gameObjectDescriptor.setName(targetEntityView.getAnimator().getName());
			}
			
			gameObjectDescriptor.setLocalizedName(feature.getPresentationName());
			
			this.updateButtonIcon();
			if (myIsNeedButtonResUpdate)
			{
				// Updates once at once, then again on a 1000 ms job whose handle free removes.
				updateButtonRes();
				myButtonResUpdater = GameContext.jobManager.addDelayed(1000, delegate { updateButtonRes(); }, "ButtonResUpdaterJob", true);
			}
		}

		private void updateButtonRes()
		{
			if (myFeature.canDoActions())
			{
				// The mesh is set only when the wanted background differs from the current one:
				// gmbtn2 when the feature can act, gmbtn3 when it cannot.
				if (myButtonMesh.getResName() != str_gmbtn2)
				{
					setButtonResource(str_gmbtn2);			
				}
			}
			else
			{
				if (myButtonMesh.getResName() != str_gmbtn3)
				{
					setButtonResource(str_gmbtn3);					
				}
			}
		}

		private void setButtonIcon(Str resName)
		{
			myButtonIcon.setMesh(resName);
			// Changing either mesh resyncs the icon so its frame and tint match the background.
			updateButtonIcon();
		}

		private void setButtonResource(Str resName)
		{
			myButtonMesh.setMesh(resName);
			updateButtonIcon();
		}

		public void updateButtonIcon()
		{
			if(myButtonIcon != null && myButtonMesh != null)
			{
				// The icon shows the same frame as the background mesh. The third HSBA component
				// is 0.3 while hovered and 0 in any other state.
				myButtonIcon.setFrame(myButtonMesh.getFrame());
				if (myButtonMesh.getCurrentState() == NIButtonStates.hover)
				{
					myButtonIcon.myMeshAnimator.rendererHolder.setHSBA(new UnityEngine.Vector4(0f, 0f, 0.3f, 1f));
				}
				else
				{
					myButtonIcon.myMeshAnimator.rendererHolder.setHSBA(new UnityEngine.Vector4(0f, 0f, 0.0f, 1f));
				}
				// Applies the HSBA just set, as the status panel does after setHSBA.
				myButtonIcon.myMeshAnimator.rendererHolder.updateShader();

			}
		}

		public void setListener(NIButtonBaseMesh.onButtonPressed listener)
		{
			// Replaces any earlier listener so a reused button triggers only the current feature.
			myButtonMesh.removeAllListeners ();
			myButtonMesh.addListener (listener);
		}
		
		public void removeAllListeners()
		{
			// Called by the menu's click handler so the button ignores presses after the first.
			myButtonMesh.removeAllListeners();
		}
	}
}
