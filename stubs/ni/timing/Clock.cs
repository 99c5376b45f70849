// Stand-in for the game's clock: real time from the player loop's frames; gameplay time stops while the game is paused or the clock's auto update is off.
using UnityEngine;

namespace Gameplay
{
	public static partial class Clock
	{
		private static float myStoppedTotal;
		private static float myStopStart;
		private static bool myPaused;
		private static bool myAutoUpdate = true;
		private static bool myLocked;

		private static bool isStopped => myPaused || !myAutoUpdate;

		private static void setStopped(bool paused, bool autoUpdate)
		{
			bool wasStopped = isStopped;
			myPaused = paused;
			myAutoUpdate = autoUpdate;
			if (!wasStopped && isStopped)
			{
				myStopStart = Time.realtimeSinceStartup;
			} else if (wasStopped && !isStopped)
			{
				myStoppedTotal += Time.realtimeSinceStartup - myStopStart;
			}
		}

		/// <summary>Seconds since start: real time, or gameplay time that stands still while stopped.</summary>
		public static float GetTime(bool realtime = false)
		{
			if (realtime)
			{
				return Time.realtimeSinceStartup;
			}
			return (isStopped ? myStopStart : Time.realtimeSinceStartup) - myStoppedTotal;
		}

		public static float GetRealtime()
		{
			return GetTime(true);
		}

		public static float GetOneFrameTime(bool realtime)
		{
			return realtime || !isStopped ? PlayerLoop.FRAME_TIME : 0f;
		}

		public static void setPaused(bool paused)
		{
			setStopped(paused, myAutoUpdate);
		}

		public static bool IsPaused()
		{
			return myPaused;
		}

		public static void AutoUpdate(bool autoUpdate)
		{
			setStopped(myPaused, autoUpdate);
		}

		public static bool isLocked()
		{
			return myLocked;
		}

		public static void setLocked(bool locked)
		{
			myLocked = locked;
		}

		/// <summary>The stand-in holds no gameplay window back while a briefing runs: nothing to enable.</summary>
		public static void enableGameplayWindows(bool enabled)
		{
		}
	}

	public partial class LeadsToEndlessLoop : System.Exception
	{
		public LeadsToEndlessLoop(string message) : base(message)
		{
		}
	}
}
