/*
 * A tutorial box that shows a face image and, when there is tutorial text, a tilted speech popup
 * above it. The popup fades in, and its tween is destroyed together with the popup. The box is
 * positioned last, after the content and popup have been added.
 */
using UnityEngine;
using Gameplay;
using ni.events;
using ni.game.based;
using ni.game.tutorial;
using ni.ui;
using ni.utils.str;
using Str = ni.utils.str.Str;

namespace dracula.ui
{
	public class FaceTutorialBox : BaseTutorialWindow
	{
		private static readonly Str str_DataWindows_FaceTutorialPopup =
			Str.create("Data/Windows/FaceTutorialPopup");
		
		protected override BaseObject getContent()
		{
			var content = createObject<MeshAnimatorObject>();
			content.setMesh(Str.create("gamemapava0"));
			content.name = "Face";
			
			return content;
		}
		
		public override void setup(BaseObject tooltipOwner)
		{
			var content = getContent();
			addChild(content);
			
			if (!string.IsNullOrEmpty(myText))
			{
				// setText must run before getSize, because it is setText that resizes the popup's
				// background.
				var popup = GameContext.windowManager.openWindow<FaceTutorialPopup>(str_DataWindows_FaceTutorialPopup, WindowType.Tooltip);
				// The popup is tilted 10 degrees and given interpolated transform updates before
				// its text and position are set.
				popup.transform.localRotation = Quaternion.Euler(0, 0, 10);
				
				popup.TransformDataComponent.isLerpEnabled = true;
				popup.TransformDataComponent.addLERP(10);

				popup.setText(myText);
				content.addChild(popup, new Vector3(0, 0.7f + popup.getSize().y, -0.1f));

				Tween tween = TweenFactory.alphaTween(popup, false, 0.5f);
				TweenManager.startTween(tween);
				popup.addDestroyHandler(() => {tween.destroy(false);});
			}
			
			setBoxPosition();
		}
	}
}
