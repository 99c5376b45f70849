// Temporary stand-in for src/Analysis/DraculaUIHelper.cs (logo positions only) until that file is joined (it needs the logic helper's entity types): delete this file when joining it.
using ni.game.based;
using UnityEngine;

namespace dracula.ui
{
	public static class DraculaUIHelper
	{
		/// <summary>The screen's left edge in a 16:9 view of height 10.8.</summary>
		private const float SCREEN_MIN_X = -9.6f;

		public static void setLogoPosition(MeshAnimatorObject logo)
		{
			var p = logo.transform.localPosition;
			logo.transform.localPosition = new Vector3(SCREEN_MIN_X + logo.getBoundsSize().x / 2, p.y, p.z);
		}

		public static void setSmallLogoPosition(MeshAnimatorObject logo)
		{
			var p = logo.transform.localPosition;
			logo.transform.localPosition = new Vector3(SCREEN_MIN_X + 2.38f, p.y, p.z);
		}
	}
}
