// Stand-in for the ni framework's tween factory, window part: a window or dialog opens growing to its size; turning objects; the transform data of a scaled object.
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

		/// <summary>Turns the object round once per period (s) for the duration (s).</summary>
		public static Tween rotate(Transform transform, float period, float duration)
		{
			return new FloatTween(duration, 0f, 360f * duration / period, Ease.Linear, value => transform.localRotation = Quaternion.Euler(0, 0, (float)value), false);
		}

		/// <summary>A dialog opens as a window does.</summary>
		public static void CreateDialogTween(BaseObject window)
		{
			CreateWindowTween(window);
		}
	}
}

namespace ni.game.based
{
	public partial class TransformData
	{
		public float localZ;
		public float scaleX = 1f;
		public float scaleY = 1f;

		public void setScale(float x, float y)
		{
			scaleX = x;
			scaleY = y;
		}
	}
}
