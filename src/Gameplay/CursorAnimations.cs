/*
 * Builds a new one-entry list of cursor frame names each call.
 */
using System.Collections.Generic;


namespace Gameplay {
	public static class CursorAnimations {
		public static List<string> GetCursorFrames() {
			return new List<string> {
				"cursor0_idle0",
			};
		}
	}
}
