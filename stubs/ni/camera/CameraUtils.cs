// Stand-in for the ni framework's camera helpers: an orthographic camera of fixed half height on a 16:9 screen; the game area's edges in world units.
using System;
using UnityEngine;

namespace ni.camera
{
	public static partial class CameraUtils
	{
		public static readonly float ASPECT_16_BY_9 = 16f / 9f;
		public static readonly float ASPECT_4_BY_3 = 4f / 3f;
		private static readonly float ASPECT_21_BY_9 = 21f / 9f;

		private static float myHalfHeight = 5.4f;
		private static float myScreenAspect = ASPECT_16_BY_9;

		/// <summary>The game area's aspect: the screen's, kept between 4:3 and 21:9.</summary>
		public static float getAspect()
		{
			return Math.Max(ASPECT_4_BY_3, Math.Min(ASPECT_21_BY_9, myScreenAspect));
		}

		public static float getMaxY() { return myHalfHeight; }
		public static float getMinY() { return -myHalfHeight; }
		public static float getMaxX() { return myHalfHeight * getAspect(); }
		public static float getMinX() { return -getMaxX(); }
		public static float getMaxX16x9() { return Math.Min(getMaxX(), myHalfHeight * ASPECT_16_BY_9); }
		public static float getMinX16x9() { return -getMaxX16x9(); }

		/// <summary>The screen's right top corner, which lies outside the game area on screens wider than 21:9.</summary>
		public static Vector3 getRightTopPoint()
		{
			return new Vector3(myHalfHeight * myScreenAspect, myHalfHeight, 0f);
		}

		/// <summary>Keeps the camera's half height for screens between 21:9 and 4:3.</summary>
		public static void adjustBetween_21x9_And_4x3(object camera, float halfHeight)
		{
			myHalfHeight = halfHeight;
		}
	}
}
