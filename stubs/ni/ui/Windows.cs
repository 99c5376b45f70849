// Stand-in for the ni framework's windows: window base classes, the window manager that builds windows from layout files (with fog, fabrics), popups, multiline backs, confirmation/info/options/authors/player windows.
using System;
using System.Collections.Generic;
using Gameplay;
using ni.animation;
using ni.events;
using ni.game.based;
using ni.game.based.text;
using ni.game.based.ui;
using ni.timing;
using ni.ui;
using ni.ui.alignment;
using ni.utils.str;
using UnityEngine;

namespace ni.events
{
	/// <summary>The current player profile has changed.</summary>
	public partial class UserChangedEvent : AbstractEvent
	{
	}
}

namespace ni.game.based
{
	public abstract partial class BaseObjectFabric
	{
		public abstract BaseObject create(Str path);
	}

	/// <summary>Opens windows of type T: with or without fog, shown at once or left hidden.</summary>
	public partial class BaseObjectFabric<T> : BaseObjectFabric where T : UIWindowBaseObject
	{
		private readonly bool myWithFog;
		private readonly bool myIsShown;

		public BaseObjectFabric(bool withFog, bool isShown)
		{
			myWithFog = withFog;
			myIsShown = isShown;
		}

		public override BaseObject create(Str path)
		{
			var window = myWithFog ? GameContext.windowManager.openWindowWithFog<T>(path, WindowType.System, null) : GameContext.windowManager.openWindow<T>(path, WindowType.System);
			if (!myIsShown)
			{
				window.hideNow();
			}
			return window;
		}
	}
}

namespace ni.ui
{
	public enum WindowType
	{
		System,
		Popup,
		Tooltip,
		SystemTop,
		SystemTopNoModal
	}

	public delegate void WindowTweenDelegate(BaseObject window);

	/// <summary>Creates controls and windows from their layout files and keeps the open windows.</summary>
	public partial class WindowsManager
	{
		private readonly List<BaseObject> myFogs = new List<BaseObject>();
		private readonly Dictionary<Str, BaseObjectFabric> myFabrics = new Dictionary<Str, BaseObjectFabric>();

		/// <summary>A control built from the layout at path; given a plain name instead, an empty control of that name, built (and created) by its loadFromFile.</summary>
		public T createAsControl<T>(string path) where T : BaseObject
		{
			if (ni.serialization.Resources.LoadText(path) != null)
			{
				return (T)BaseObject.createFromLayout(typeof(T), Str.create(path));
			}
			var control = (T)BaseObject.createObject(typeof(T), null, true, false);
			control.name = path;
			control.isCreationPending = true;
			return control;
		}

		public T openWindow<T>(Str path, WindowType type, WindowTweenDelegate tween = null, bool isModal = false) where T : UIWindowBaseObject
		{
			var window = (T)BaseObject.createFromLayout(typeof(T), path);
			window.windowType = type;
			window.showNow();
			tween?.Invoke(window);
			return window;
		}

		public T openWindowWithFog<T>(Str path, WindowType type, WindowTweenDelegate tween) where T : UIWindowBaseObject
		{
			var fog = createFogScreen(type);
			var window = openWindow<T>(path, type, tween);
			window.addDestroyHandler(fog.destroy);
			return window;
		}

		/// <summary>A screen-wide fog under a modal window; it lives until destroyed.</summary>
		public BaseObject createFogScreen(WindowType type)
		{
			var fog = BaseObject.createObject<MeshAnimatorObject>();
			fog.name = "Fog";
			myFogs.Add(fog);
			fog.addDestroyHandler(() => myFogs.Remove(fog));
			return fog;
		}

		public bool isFogShown()
		{
			return myFogs.Count > 0;
		}

		public void registerWindowFabric(Str path, BaseObjectFabric fabric)
		{
			myFabrics[path] = fabric;
		}

		/// <summary>Opens the window that the fabric registered for this layout path makes.</summary>
		public BaseObject openWindow(Str path)
		{
			return myFabrics.TryGetValue(path, out var fabric) ? fabric.create(path) : null;
		}
	}

	public partial class UIWindowBaseObject : BaseObject, IAlphable
	{
		public WindowType windowType;
		private float myAlpha = 1f;

		public virtual void showNow()
		{
			setActive(true);
			onShow();
		}

		public void show()
		{
			showNow();
		}

		public void hideNow()
		{
			onHide();
			setActive(false);
			removeFog();
		}

		protected virtual void onShow()
		{
		}

		protected virtual void onHide()
		{
		}

		public void close()
		{
			destroy();
		}

		/// <summary>The host hovers objects by name, with no colliders to clear.</summary>
		public void clearHoverCollider()
		{
		}

		public void setAlpha(float alpha)
		{
			myAlpha = alpha;
		}

		public float getAlpha()
		{
			return myAlpha;
		}
	}

	/// <summary>A window: its CloseButton closes it, its Logo is placed by setLogoPosition.</summary>
	public partial class UIWindowBase : UIWindowBaseObject
	{
		public MeshAnimatorObject myLogo;

		protected override void onCreated()
		{
			base.onCreated();
			getChildByName<NIButtonMesh>("CloseButton")?.addListener(btn => close());
			myLogo = getChildByName<MeshAnimatorObject>("Logo");
			if (myLogo != null)
			{
				setLogoPosition();
			}
		}

		public MeshAnimatorObject getLogo()
		{
			return myLogo;
		}

		protected virtual void setLogoPosition()
		{
		}

		public virtual float getWindowWidth()
		{
			return getWindowSize().x;
		}

		/// <summary>The size of the window's back (its child "Back"); zero without one.</summary>
		public Vector2 getWindowSize()
		{
			var back = getChildByName<Multiline>("Back");
			return back != null ? new Vector2(back.getWindowWidth(), back.getWindowHeight()) : new Vector2(0f, 0f);
		}

		public virtual void layout()
		{
		}
	}

	/// <summary>A back made of parts; its size is the sum of the parts' widths and heights.</summary>
	public partial class Multiline : MeshAnimatorObject
	{
		public float[] myWidths = { 0.5f, 0.5f, 0f, 0.5f };
		public float[] myHeights = { 0.5f, 0.5f, 0f, 0.5f };

		public void setPartWidth(int part, float width)
		{
			myWidths[part] = width;
		}

		public void setPartHeight(int part, float height)
		{
			myHeights[part] = height;
		}

		public void buildMesh()
		{
			applyModifications();
		}

		public void applyModifications()
		{
			setSize(new Vector3(getWindowWidth(), getWindowHeight(), 0f));
		}

		public float getWindowWidth()
		{
			float sum = 0f;
			foreach (var w in myWidths)
			{
				sum += w;
			}
			return sum;
		}

		public float getWindowHeight()
		{
			float sum = 0f;
			foreach (var h in myHeights)
			{
				sum += h;
			}
			return sum;
		}
	}

	/// <summary>A text with its line height.</summary>
	public partial class NITextContainer : BaseObject
	{
		public float HeightStep = 0.3f;
		private TextObjectTMP myText;

		public TextObjectTMP Text
		{
			get
			{
				if (myText == null)
				{
					myText = createObject<TextObjectTMP>(this, true);
					myText.name = "Text";
				}
				return myText;
			}
		}

		public float getHeight()
		{
			return Mathf.Max(HeightStep, Text.getTextHeight());
		}

		public void initSize()
		{
			Text.transform.localPosition = new Vector3(0f, -getHeight() / 2, 0f);
		}

		public void applyAlignment()
		{
			Text.applyAlignment();
		}
	}

	/// <summary>A popup's content: children placed by constraints.</summary>
	public partial class PopupContent : BaseObject
	{
		private readonly List<ConstraintBinding> myLayouts = new List<ConstraintBinding>();

		public void addLayout(ConstraintBinding binding)
		{
			myLayouts.Add(binding);
			binding.apply();
		}

		public void applyLayouts()
		{
			foreach (var binding in myLayouts)
			{
				binding.apply();
			}
		}
	}

	/// <summary>A popup with a title text on a multiline back; it shows (fading in) after its show timeout and hides after its hide timeout.</summary>
	public partial class InfoPopupBase : UIWindowBase
	{
		protected NITextContainer myTitleHolder;
		protected PopupContent myContent;
		protected Multiline myMultilineBack;
		protected float myHorizontalIndent = 0.3f;
		protected float myVerticalIndent = 0.3f;
		protected bool myIsShowEnabled = true;
		private int myShowTimeout;
		protected int myHideTimeout;
		private float myShowTweenDuration;
		private JobHandle myShowJob;
		private JobHandle myHideJob;

		protected override void onCreated()
		{
			base.onCreated();
			createControls();
			setActive(false);
		}

		protected virtual void createControls()
		{
			myMultilineBack = createObject<Multiline>(this, true);
			myMultilineBack.name = "Back";
			myContent = createObject<PopupContent>(this, true);
			myContent.name = "Content";
			myTitleHolder = createObject<NITextContainer>(myContent, true);
			myTitleHolder.name = "Title";
		}

		public virtual void initialize(int showTimeout, int hideTimeout, float showTweenDuration)
		{
			myShowTimeout = showTimeout;
			myHideTimeout = hideTimeout;
			myShowTweenDuration = showTweenDuration;
		}

		public void initBackInfo(Str backTexture)
		{
			myMultilineBack.setMesh(backTexture);
		}

		public void setHorizontalIndent(float indent)
		{
			myHorizontalIndent = indent;
		}

		public void setVerticalIndent(float indent)
		{
			myVerticalIndent = indent;
		}

		/// <summary>Sizes the back around the title text.</summary>
		public override void layout()
		{
			myContent.applyLayouts();
			myMultilineBack.setPartWidth(2, Mathf.Max(0f, myTitleHolder.Text.getTextWidth() + 2 * myHorizontalIndent - 1.5f));
			myMultilineBack.setPartHeight(2, Mathf.Max(0f, myTitleHolder.getHeight() + 2 * myVerticalIndent - 1.5f));
			myMultilineBack.applyModifications();
		}

		public override float getWindowWidth()
		{
			return myMultilineBack.getWindowWidth();
		}

		/// <summary>Shows the popup at position after the show timeout plus the extra delay.</summary>
		public void showPopup(Vector3 position, int extraDelay = 0)
		{
			if (!myIsShowEnabled)
			{
				return;
			}
			cleanUp();
			transform.position = position;
			myShowJob = GameContext.jobManager.addDelayed(myShowTimeout + extraDelay, () =>
			{
				myShowJob = null;
				layout();
				showNow();
				TweenManager.startTween(TweenFactory.alphaTween(this, false, myShowTweenDuration));
			}, "ShowInfoPopupJob");
		}

		/// <summary>Hides at once, or after the hide timeout; a pending show is cancelled.</summary>
		public void hidePopup(bool immediately = false)
		{
			if (myShowJob != null)
			{
				GameContext.jobManager.removeJob(myShowJob);
				myShowJob = null;
			}
			if (immediately || myHideTimeout <= 0)
			{
				cleanUp();
				hideNow();
				return;
			}
			if (myHideJob == null)
			{
				myHideJob = GameContext.jobManager.addDelayed(myHideTimeout, () =>
				{
					myHideJob = null;
					hideNow();
				}, "HideInfoPopupJob");
			}
		}

		public void cleanUp()
		{
			GameContext.jobManager.removeJob(myShowJob);
			GameContext.jobManager.removeJob(myHideJob);
			myShowJob = null;
			myHideJob = null;
		}
	}

	/// <summary>A question with an action button (runs the action delegate) and a cancel button; both close it.</summary>
	public partial class ConfirmationWindowMesh : UIWindowBase
	{
		private ActionCallback myActionDelegate;

		protected override void onCreated()
		{
			base.onCreated();
			getChildByName<NIButtonMesh>("ActionButton")?.addListener(btn =>
			{
				close();
				myActionDelegate?.Invoke();
			});
			getChildByName<NIButtonMesh>("CancelButton")?.addListener(btn => close());
		}

		public void setFirstText(string text)
		{
			getChildByName<TextObjectTMP>("FirstText").setText(text);
		}

		public void setActionButtonText(string text)
		{
			getChildByName<TextObjectTMP>("ActionButtonText").setText(text);
		}

		public void setCancelButtonText(string text)
		{
			getChildByName<TextObjectTMP>("CancelButtonText").setText(text);
		}

		public void setActionDelegate(ActionCallback actionDelegate)
		{
			myActionDelegate = actionDelegate;
		}
	}

	/// <summary>A message with an OK button that closes it.</summary>
	public partial class InfoWindow : UIWindowBase
	{
		protected override void onCreated()
		{
			base.onCreated();
			getChildByName<NIButtonMesh>("OkButton")?.addListener(btn => close());
		}

		public void setText(string text)
		{
			getChildByName<TextObjectTMP>("Text").setText(text);
		}
	}

	/// <summary>Options: the checkboxes in the layout store their state in the player's profile under their names.</summary>
	public partial class OptionsWindow : UIWindowBase
	{
		protected override void onCreated()
		{
			base.onCreated();
			forEachChildren<NICheckboxMesh>(child =>
			{
				var checkbox = (NICheckboxMesh)child;
				checkbox.setChecked(GameContext.userProfiles.getValue(checkbox.name, checkbox.isChecked()));
				checkbox.addListener(btn => GameContext.userProfiles.setValue(checkbox.name, checkbox.isChecked()));
				return true;
			});
		}
	}

	public partial class AuthorsWindow : UIWindowBase
	{
		protected override void onCreated()
		{
			base.onCreated();
			setBackButtonPosition();
		}

		/// <summary>Puts the back button at the bottom right of the window.</summary>
		protected virtual void setBackButtonPosition()
		{
			var button = getChildByName<NIButtonMesh>("CloseButton");
			var size = getWindowSize();
			if (button != null)
			{
				button.transform.localPosition = new Vector3(size.x / 2, -size.y / 2, button.transform.localPosition.z);
			}
		}
	}

	/// <summary>Lists the player profiles; a name selects it, Select makes it current, Delete removes it (after confirmation), Create adds one.</summary>
	public partial class ChangePlayerWindow : UIWindowBase
	{
		protected string mySlideAreaName;
		protected string mySelectPlayerButtonName;
		protected string myDeletePlayerButtonName;
		protected string myCreatePlayerButtonName;
		protected Str myDeletePlayerWindowPath;
		protected Str myCreatePlayerWindowPath1;
		protected Str myInfoWindowPath;
		protected Str myProfileActiveButtonName;
		protected Str myProfileNotActiveButtonName;
		protected Str myProfileActiveFontStyleName;
		protected Str myProfileNotActiveFontStyleName;
		protected string myPlayerNameItemTemplatePath;
		protected float myPlayerNameItemGap;
		private NISlideAreaNew mySlideArea;
		private string mySelectedName;

		protected virtual void setConstants()
		{
		}

		protected override void onCreated()
		{
			base.onCreated();
			setConstants();
			mySlideArea = getChildByName<NISlideAreaNew>(mySlideAreaName);
			mySelectedName = GameContext.userProfiles.getCurrentProfileName();
			getChildByName<NIButtonMesh>(mySelectPlayerButtonName).addListener(btn =>
			{
				GameContext.userProfiles.setCurrentProfile(mySelectedName);
				GameContext.eventsManager.fireEvent(new UserChangedEvent());
				close();
			});
			getChildByName<NIButtonMesh>(myCreatePlayerButtonName).addListener(btn =>
			{
				var info = GameContext.windowManager.openWindowWithFog<InfoWindow>(myCreatePlayerWindowPath1, WindowType.System, null);
				var names = GameContext.userProfiles.getProfileNames();
				int number = names.Count + 1;
				while (names.Contains("Player " + number))
				{
					number++;
				}
				mySelectedName = "Player " + number;
				info.setText(mySelectedName);
				GameContext.userProfiles.setCurrentProfile(mySelectedName);
				fillList();
			});
			getChildByName<NIButtonMesh>(myDeletePlayerButtonName).addListener(btn =>
			{
				if (GameContext.userProfiles.getProfileNames().Count <= 1)
				{
					GameContext.windowManager.openWindowWithFog<InfoWindow>(myInfoWindowPath, WindowType.System, null).setText("%cant_delete_last_player%");
					return;
				}
				var confirmation = GameContext.windowManager.openWindowWithFog<ConfirmationWindowMesh>(myDeletePlayerWindowPath, WindowType.System, null);
				confirmation.setFirstText("%delete_player?%");
				confirmation.setActionDelegate(() =>
				{
					GameContext.userProfiles.deleteProfile(mySelectedName);
					mySelectedName = GameContext.userProfiles.getCurrentProfileName();
					fillList();
				});
			});
			fillList();
		}

		private void fillList()
		{
			var names = GameContext.userProfiles.getProfileNames();
			var grid = mySlideArea.getContentContainer();
			grid.setGridItemTemplate(myPlayerNameItemTemplatePath);
			grid.setParameters(1, 0f, myPlayerNameItemGap, 0f);
			grid.setup((uint)names.Count, (index, item) =>
			{
				var playerName = names[index];
				var isSelected = playerName == mySelectedName;
				var button = ((BaseObject)item).getChildByName<NIButtonMesh>("PlayerNameButton");
				button.setMesh(isSelected ? myProfileActiveButtonName : myProfileNotActiveButtonName);
				button.addListener(btn =>
				{
					mySelectedName = playerName;
					fillList();
				});
				var text = ((BaseObject)item).getChildByName<TextObjectTMP>("PlayerName");
				text.setTextAsIs(playerName);
				text.setFontStyle(isSelected ? myProfileActiveFontStyleName : myProfileNotActiveFontStyleName);
			});
		}
	}
}

namespace ni.ui.alignment
{
	public enum Anchor
	{
		TOP,
		BOTTOM
	}

	/// <summary>Keeps an object under (TOP) or above (BOTTOM) another one, with offsets.</summary>
	public partial class ConstraintBinding
	{
		private readonly BaseObject myTarget;
		private readonly BaseObject myAnchorObject;
		private readonly Anchor myAnchor;
		private readonly float myOffsetX;
		private readonly float myOffsetY;

		public ConstraintBinding(BaseObject target, BaseObject anchorObject, Anchor anchor, float offsetX, float offsetY)
		{
			myTarget = target;
			myAnchorObject = anchorObject;
			myAnchor = anchor;
			myOffsetX = offsetX;
			myOffsetY = offsetY;
		}

		public void apply()
		{
			float step = myAnchorObject is NITextContainer container ? container.getHeight() : 0.3f;
			var p = myAnchorObject.transform.localPosition;
			myTarget.transform.localPosition = new Vector3(p.x + myOffsetX, p.y + (myAnchor == Anchor.TOP ? -step : step) + myOffsetY, p.z);
		}
	}
}
