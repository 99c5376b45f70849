/*
 * A text tooltip whose content is loaded from the "Data/Windows/InfoTooltip" window data. Its
 * background grows with the text. initialize attaches the tooltip to an optional owner, stores the
 * text and runs the base setup.
 */
using Gameplay;
using ni.ui;
using ni.ui.tooltip;
using ni.game.based;
using ni.game.based.text;
using ni.utils.str;
using UnityEngine;
using ni.game.based.ui;
using ni.utils;
using ni.utils.math;
using Str = ni.utils.str.Str;

namespace dracula.ui
{
	public class InfoTooltip : TextTooltip
	{
		private static readonly Str strInfoTooltipPath = Str.create("Data/Windows/InfoTooltip");
		
		protected override BaseObject getContent()
		{
			var uiWindow = GameContext.windowManager.createAsControl<UIWindowBaseObject>(strInfoTooltipPath.String);
			uiWindow.loadFromFile(strInfoTooltipPath);
			return uiWindow;
		}
		
		protected override void resizeTooltip()
		{
			if (!string.IsNullOrEmpty(myText) && myTextObject != null)
			{
				// The main window's middle part is the text size less the fixed margins, never
				// below 0. Nothing is resized when the text is empty or there is no text object.
				getTooltipMainWindow().setPartWidth(2, Mathf.Max(0, myTextObject.getTextWidth() - 0.68f));
				getTooltipMainWindow().setPartHeight(2, Mathf.Max(0, myTextObject.getTextHeight() - 0.2f));
				applyModifications();
			}
		}
		
		public void initialize(string text, BaseObject owner)
		{
			if (owner != null)
			{
				owner.addChild(this);
			}

			// The text is stored before onSetup, so the base setup works with it.
			myText = text;
			
			onSetup(owner);
		}
	}
}
