/*
 * A tutorial tooltip window that sizes its stretchable background from the tutorial text. It then
 * lays out the mouse icon, help icon and text against the resulting window size. The help icon is
 * looked up before the base setup runs.
 */
using Gameplay;
using UnityEngine;
using ni;
using ni.game.based;
using ni.game.based.ui;
using ni.game.logic;
using ni.game.tutorial;
using ni.utils;
using ni.utils.math;
using ni.utils.str;
using Str = ni.utils.str.Str;

namespace dracula.ui
{
	public class DraculaTutorialWindow : BaseTutorialWindow
	{
		private MeshAnimatorObject myHelpIcon;
		
		protected override void onSetup(BaseObject tooltipOwner)
		{
			myHelpIcon = getChildByName<MeshAnimatorObject>("HelpIcon");
			
			base.onSetup(tooltipOwner);
		}
		
		protected override void resizeBox()
		{
			if (myTooltipMainWindowAsMeshAnimator != null && myTutorialText != null)
			{
				// The part sizes are the text size minus the fixed end pieces, with a minimum of
				// 3.5 for width and 0 for height. For example, a text width of 5 gives 4.25, and a
				// width of 3 gives 3.5.
				float multilineX = Mathf.Max(myTutorialText.getTextWidth() - 0.75f, 3.5f);
				float multilineY = Mathf.Max(myTutorialText.getTextHeight() - 1f, 0f);
				
				myTooltipMainWindowAsMeshAnimator.setPartWidth(2, multilineX);
				myTooltipMainWindowAsMeshAnimator.setPartHeight(2, multilineY);
				myTooltipMainWindowAsMeshAnimator.applyModifications();

				Vector2 windowSize = getWindowSize();
				
				if (myMouseIcon != null)
				{
					// The mouse icon is pinned near the bottom-right corner, so it follows the
					// window as it grows.
					myMouseIcon.transform.localPosition =
						new Vector3(windowSize.x - 1.42f, 1.18f - windowSize.y, myMouseIcon.transform.localPosition.z);
				}
				
				if (myHelpIcon != null)
				{
					myHelpIcon.transform.localPosition = new Vector3(0.82f, - windowSize.y/2 + 0.46f, - 0.0199f);
				}

				if (!string.IsNullOrEmpty(myText))
				{
					// The text is centred in the window, keeping the z it had originally.
					myTutorialText.transform.localPosition =
						new Vector3(windowSize.x / 2, -windowSize.y / 2, myOriginalTutorialTextPosition.z);
				}
			}
		}
	}
}
