// Stand-in for the ni framework's tween factory: ready-made tweens for alpha, position and scale.
using System;
using ni.animation;
using UnityEngine;

namespace Gameplay
{
	public static partial class TweenFactory
	{
		/// <summary>Fades the target in (alpha 0 to 1) over duration.</summary>
		public static Tween alphaTween(IAlphable target, bool useGameplayTime, float duration)
		{
			return alphaTween(target, useGameplayTime, 0f, 1f, duration, null);
		}

		public static Tween alphaTween(IAlphable target, bool useGameplayTime, float from, float to, float duration, EaseFunction ease)
		{
			return new FloatTween(duration, from, to, ease, value => target.setAlpha((float)value), useGameplayTime);
		}

		/// <summary>Moves the transform from where it is (when the tween starts) to the target position.</summary>
		public static Tween createPosition(Transform transform, Vector3 target, bool useGameplayTime, float duration)
		{
			var start = transform.position;
			var tween = new FloatTween(duration, 0f, 1f, Ease.OutQuad, value => transform.position = start + (target - start) * (float)value, useGameplayTime);
			tween.addStartHandler(() => start = transform.position);
			return tween;
		}
	
		/// <summary>Scales the transform from `from` to `to` (both axes) over 0.7 s, repeated repeatCount times.</summary>
		public static Tween scaleTween(Transform transform, float from, float to, bool useGameplayTime, int repeatCount)
		{
			var tweens = new Tween[Math.Max(1, repeatCount)];
			for (int i = 0; i < tweens.Length; i++)
			{
				tweens[i] = new FloatTween(0.7f, from, to, Ease.Linear, value => transform.localScale = new Vector3((float)value, (float)value * 0.5f, 1f), useGameplayTime);
			}
			return new TweenSequence(tweens, useGameplayTime);
		}
	}
}
