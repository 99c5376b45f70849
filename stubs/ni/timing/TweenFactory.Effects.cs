// Stand-in for the ni framework's tween factory, effects part: the brightness of a renderer (blinking), a transform's zoom pulse, an object's turn.
using System;
using ni.animation;
using ni.game.based;
using UnityEngine;

namespace Gameplay
{
	public static partial class TweenFactory
	{
		/// <summary>Takes the renderer's brightness (the B of its HSBA) from `from` to `to`.</summary>
		public static Tween createFloat(RendererHolder holder, bool useGameplayTime, float from, float to, float duration, EaseFunction ease)
		{
			return new FloatTween(duration, from, to, ease, value =>
			{
				var hsba = holder.getHSBA();
				holder.setHSBA(new Vector4(hsba.x, hsba.y, (float)value, hsba.w));
				holder.updateShader();
			}, useGameplayTime);
		}

		/// <summary>A zoom pulse: the transform grows by a tenth and comes back to the scale it had when the tween started.</summary>
		public static Tween scale(Transform transform, bool useGameplayTime, float duration = 0.5f)
		{
			var spawnScale = transform.localScale;
			var tween = new FloatTween(duration, 0f, 1f, Ease.Linear, value =>
			{
				float k = 1f + 0.1f * (float)Math.Sin(Math.PI * (float)value);
				transform.localScale = new Vector3(spawnScale.x * k, spawnScale.y * k, spawnScale.z);
			}, useGameplayTime);
			tween.addStartHandler(() => spawnScale = transform.localScale);
			return tween;
		}

		/// <summary>Turns the object about z from one angle to another (degrees).</summary>
		public static Tween rotate(BaseObject target, float from, float to, float duration, EaseFunction ease)
		{
			return new FloatTween(duration, from, to, ease, value => target.transform.localRotation = Quaternion.Euler(0f, 0f, (float)value), false);
		}
	}
}
