// Stand-in for the ni framework's per-frame update: each player-loop frame runs the due jobs, then moves the tweens on.
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Gameplay
{
	internal static class FrameHooks
	{
		[ModuleInitializer]
		internal static void install()
		{
			PlayerLoop.beforeUpdate += () =>
			{
				GameContext.jobManager.update();
				GameContext.gameplayJobManager.update();
				TweenManager.update();
			};
		}
	}
}
