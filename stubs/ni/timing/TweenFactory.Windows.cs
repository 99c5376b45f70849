// Stand-in for the ni framework's tween factory, window part: a window or dialog opens growing to its size.
using ni.game.based;
using UnityEngine;

namespace Gameplay
{
	public static partial class TweenFactory
	{
		/// <summary>The window grows from 80% to its size over 0.25 s.</summary>
		public static void CreateWindowTween(BaseObject window)
		{
			var transform = window.transform;
			TweenManager.startTween(new FloatTween(0.25f, 0.8f, 1f, Ease.BackOut, value => transform.localScale = new Vector3((float)value, (float)value, 1f), false));
		}

		/// <summary>A dialog opens as a window does.</summary>
		public static void CreateDialogTween(BaseObject window)
		{
			CreateWindowTween(window);
		}
	}
}
