/*
 * A speech popup whose stretchable background is sized from its text. The text is then re-centred
 * inside the background. setText is its entry point and runs the resize.
 */
using UnityEngine;
using ni.ui;
using ni.utils;
using ni.utils.math;

namespace dracula.ui
{
	public class FaceTutorialPopup : UIWindowBase
	{
		private Multiline myMultilineBack;
		private ni.game.based.text.TextObjectTMP myText;
		
		protected override void onCreated()
		{
			base.onCreated();
			
			myMultilineBack = getChildByName<Multiline>("MultilineBack");
			myText = getChildByName<ni.game.based.text.TextObjectTMP>("Text");
		}
		
		public void setText(string text)
		{
			myText.setText(text);
			
			setBackSizeAndTextPosition();
		}
		
		public Vector2 getSize()
		{
			return new Vector2 (myMultilineBack.getWindowWidth(), myMultilineBack.getWindowHeight());
		}

		private void setBackSizeAndTextPosition()
		{
			// The text size minus the fixed end pieces, never below 0. For example, a text width
			// of 3 gives 1.1 and a width of 1 gives 0.
			float backMultilineX = Mathf.Max(myText.getTextWidth() - 1.9f, 0f);
			myMultilineBack.setPartWidth(2, backMultilineX);
			
			float backMultilineY =  Mathf.Max(myText.getTextHeight() - 1f, 0f);
			myMultilineBack.setPartHeight(2, backMultilineY);
			
			myMultilineBack.applyModifications();
			
			var textPosition = myText.transform.localPosition;
			// Each coordinate is also written to the TransformDataComponent targets, so the
			// interpolated target agrees with the position just set.
			textPosition.x = myMultilineBack.getWindowWidth() / 2;
			myText.transform.localPosition = textPosition;
			myText.TransformDataComponent.localTargetX = textPosition.x;
			
			// The text is centred vertically and raised 0.22 from the middle.
			textPosition.y = -myMultilineBack.getWindowHeight() / 2 + 0.22f;
			myText.transform.localPosition = textPosition;
			myText.TransformDataComponent.localTargetY = textPosition.y;
		}
	}
}
