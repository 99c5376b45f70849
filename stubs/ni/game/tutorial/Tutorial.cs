// Stand-in for the ni framework's tutorials: a tutorial box built from its layout (back, text, mouse icon) sized to its text, and the manager that knows whether one is open.
using System.Collections.Generic;
using Gameplay;
using ni.game.based;
using ni.game.based.text;
using ni.ui;
using ni.utils.str;
using UnityEngine;

namespace ni.game.tutorial
{
	public static partial class TutorialManager
	{
		private static readonly List<BaseTutorialWindow> myOpenWindows = new List<BaseTutorialWindow>();

		internal static void opened(BaseTutorialWindow window)
		{
			myOpenWindows.Add(window);
			window.addDestroyHandler(() => myOpenWindows.Remove(window));
		}

		public static bool isTutorialActive()
		{
			return myOpenWindows.Count > 0;
		}

	}

	/// <summary>A tutorial message box near its owner: content from Data/Windows/TutorialBox, text sized box.</summary>
	public partial class BaseTutorialWindow : UIWindowBase
	{
		private static readonly Str str_tutorialBoxPath = Str.create("Data/Windows/TutorialBox");

		protected string myText;
		protected Multiline myTooltipMainWindowAsMeshAnimator;
		protected TextObjectTMP myTutorialText;
		protected MeshAnimatorObject myMouseIcon;
		protected Vector3 myOriginalTutorialTextPosition;
		private BaseObject myOwner;

		public void setTutorialText(string text)
		{
			myText = text;
		}

		protected virtual BaseObject getContent()
		{
			return GameContext.windowManager.createAsControl<UIWindowBaseObject>(str_tutorialBoxPath.String);
		}

		/// <summary>Adds the content and fills it; the box counts as an open tutorial until destroyed.</summary>
		public virtual void setup(BaseObject tooltipOwner)
		{
			addChild(getContent());
			onSetup(tooltipOwner);
		}

		protected virtual void onSetup(BaseObject tooltipOwner)
		{
			myOwner = tooltipOwner;
			myTooltipMainWindowAsMeshAnimator = getChildByName<Multiline>("Back");
			myTutorialText = getChildByName<TextObjectTMP>("Text");
			myMouseIcon = getChildByName<MeshAnimatorObject>("MouseIcon");
			if (myTutorialText != null)
			{
				myOriginalTutorialTextPosition = myTutorialText.transform.localPosition;
				myTutorialText.setText(myText);
			}
			resizeBox();
			setBoxPosition();
		}

		protected override void onCreated()
		{
			base.onCreated();
			TutorialManager.opened(this);
		}

		protected virtual void resizeBox()
		{
			if (myTooltipMainWindowAsMeshAnimator != null && myTutorialText != null)
			{
				myTooltipMainWindowAsMeshAnimator.setPartWidth(2, Mathf.Max(0f, myTutorialText.getTextWidth() - 1f));
				myTooltipMainWindowAsMeshAnimator.setPartHeight(2, Mathf.Max(0f, myTutorialText.getTextHeight() - 1f));
				myTooltipMainWindowAsMeshAnimator.applyModifications();
			}
		}

		/// <summary>Above its owner, or in the middle of the screen without one.</summary>
		protected void setBoxPosition()
		{
			transform.position = myOwner != null ? myOwner.transform.position + new Vector3(0f, 1f, -0.1f) : Vector3.zero;
		}
	}
}

namespace ni.ui.tooltip
{
	/// <summary>A tooltip whose content (a back "Back" and a text "Text") is sized to its text.</summary>
	public partial class TextTooltip : UIWindowBase
	{
		protected string myText;
		protected TextObjectTMP myTextObject;
		private Multiline myMainWindow;

		protected virtual BaseObject getContent()
		{
			return createObject<UIWindowBaseObject>(this, true);
		}

		protected virtual void onSetup(BaseObject owner)
		{
			var content = getContent();
			addChild(content);
			myMainWindow = content.getChildByName<Multiline>("Back");
			myTextObject = content.getChildByName<TextObjectTMP>("Text");
			myTextObject?.setText(myText);
			resizeTooltip();
			showNow();
		}

		protected virtual void resizeTooltip()
		{
		}

		protected Multiline getTooltipMainWindow()
		{
			return myMainWindow;
		}

		protected void applyModifications()
		{
			myMainWindow.applyModifications();
		}
	}
}
