// Stand-in for the ni framework's UI controls: mesh buttons (listeners, BUTTON_ACTION event, enabled state, hover delegates), checkboxes, texts measured from their characters, multiline backs, slide areas with an item grid.
using System.Collections.Generic;
using Gameplay;
using ni.animation;
using ni.game.gameresources.events;
using ni.ui;
using ni.utils.str;
using UnityEngine;

namespace ni.game.based.ui
{
	public enum NIButtonStates
	{
		up,
		down,
		hover
	}

	public partial class NIButtonBaseMesh : MeshAnimatorObject
	{
		public delegate void onButtonPressed(NIButtonBaseMesh button);

		public string BUTTON_ACTION;
		private bool myIsEnabled = true;
		private NIButtonStates myState = NIButtonStates.up;
		private readonly List<onButtonPressed> myListeners = new List<onButtonPressed>();

		public void addListener(onButtonPressed listener)
		{
			myListeners.Add(listener);
		}

		public void setEnabled(bool isEnabled)
		{
			myIsEnabled = isEnabled;
		}

		public bool isEnabled()
		{
			return myIsEnabled;
		}

		public NIButtonStates getCurrentState()
		{
			return myState;
		}

		/// <summary>A press: the listeners run, then an ActionEvent with the button's action is fired; a disabled or hidden button ignores it.</summary>
		public override void click()
		{
			if (!myIsEnabled || !isActiveDeeply() || isRepeatedClickBlocked())
			{
				return;
			}
			foreach (var listener in myListeners.ToArray())
			{
				listener(this);
			}
			if (!string.IsNullOrEmpty(BUTTON_ACTION))
			{
				GameContext.eventsManager.fireEvent(new ActionEvent(BUTTON_ACTION, this));
			}
		}

		public override void hoverEnter()
		{
			setState(NIButtonStates.hover);
			runHoverDelegates(true);
		}

		public override void hoverLeave()
		{
			setState(NIButtonStates.up);
			runHoverDelegates(false);
		}
	}

	public partial class NIButtonMesh : NIButtonBaseMesh
	{
	}

	public partial class NICheckboxMesh : NIButtonBaseMesh
	{
		private bool myIsChecked;

		public void setChecked(bool isChecked)
		{
			myIsChecked = isChecked;
		}

		public bool isChecked()
		{
			return myIsChecked;
		}

		public override void click()
		{
			if (isEnabled() && isActiveDeeply())
			{
				myIsChecked = !myIsChecked;
			}
			base.click();
		}
	}

	public delegate void GridItemSetup(int index, object item);

	/// <summary>A grid of items made from one layout template, laid out in rows of myColumns.</summary>
	public partial class GridTable : BaseObject
	{
		private Str myTemplatePath;
		private int myColumns = 1;
		private float myGapX;
		private float myGapY;
		private readonly List<BaseObject> myItems = new List<BaseObject>();

		public void setGridItemTemplate(string templatePath)
		{
			myTemplatePath = Str.create(templatePath);
		}

		public void setParameters(int columns, float gapX, float gapY, float margin)
		{
			myColumns = columns < 1 ? 1 : columns;
			myGapX = gapX;
			myGapY = gapY + margin;
		}

		/// <summary>Makes count items from the template and lets the caller fill each one.</summary>
		public void setup(uint count, GridItemSetup setupItem)
		{
			foreach (var old in myItems)
			{
				old.destroy();
			}
			myItems.Clear();
			for (int i = 0; i < count; i++)
			{
				var item = GameContext.windowManager.createAsControl<UIWindowBaseObject>(myTemplatePath.String);
				item.name = "Item" + i;
				addChild(item, new Vector3((i % myColumns) * (1f + myGapX), -(i / myColumns) * (1f + myGapY), 0f));
				myItems.Add(item);
				setupItem(i, item);
			}
		}
	}

	public partial class NISlideAreaNew : UIWindowBase
	{
		private GridTable myContent;
		private float myContentPosition;

		public GridTable getContentContainer()
		{
			if (myContent == null)
			{
				myContent = createObject<GridTable>(this, true);
				myContent.name = "Content";
			}
			return myContent;
		}

		public void setContentPosition(float position)
		{
			myContentPosition = position;
			getContentContainer().transform.localPosition = new Vector3(0f, position, 0f);
		}
	}
}

namespace ni.game.based.text
{
	public enum NITextAlignmentOptions
	{
		Center,
		Left
	}

	/// <summary>A text; %key% parts are translated; its size comes from its characters and lines.</summary>
	public partial class TextObjectTMP : BaseObject, IAlphable
	{
		public const float CHAR_WIDTH = 0.12f;
		public const float LINE_HEIGHT = 0.3f;

		private string myText = string.Empty;
		private Str myFontStyle;
		private NITextAlignmentOptions myAlignment = NITextAlignmentOptions.Center;
		private float myAlpha = 1f;
		public float myFitToWidth;
		public Color myGizmosColor;

		public void setText(string text)
		{
			setTextAsIs(Gameplay.GameContext.TranslationManager.getLocalizedString(text));
		}

		/// <summary>The translated template with the value filled in.</summary>
		public void setText(string template, string value)
		{
			setTextAsIs(string.Format(Gameplay.GameContext.TranslationManager.getLocalizedString(template), value));
		}

		public void setTextAsIs(string text)
		{
			myText = text ?? string.Empty;
		}

		public string getText()
		{
			return myText;
		}

		private string[] lines()
		{
			return System.Text.RegularExpressions.Regex.Replace(myText, "<[^>]*>", "").Split('\n');
		}

		public float getTextWidth()
		{
			int longest = 0;
			foreach (var line in lines())
			{
				longest = System.Math.Max(longest, line.Length);
			}
			return longest * CHAR_WIDTH;
		}

		public float getTextHeight()
		{
			return myText.Length == 0 ? 0f : lines().Length * LINE_HEIGHT;
		}

		public void setFontStyle(Str fontStyle)
		{
			myFontStyle = fontStyle;
		}

		public Str getFontStyle()
		{
			return myFontStyle;
		}

		public void setAlignment(NITextAlignmentOptions alignment)
		{
			myAlignment = alignment;
		}

		/// <summary>Centred texts sit on their middle, left-aligned ones start at x = 0.</summary>
		public void applyAlignment()
		{
			var p = transform.localPosition;
			transform.localPosition = new Vector3(myAlignment == NITextAlignmentOptions.Left ? getTextWidth() / 2 : 0f, p.y, p.z);
		}

		public void drawGizmos(Color color)
		{
			myGizmosColor = color;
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
}
