// Stand-in for the ni framework's job scheduler: callbacks run once their delay has passed on the clock, repeat as asked, and can be removed and returned.
using System.Collections.Generic;
using Gameplay;

namespace ni.timing
{
	public delegate void ActionCallback();

	public delegate void JobCallback();

	public partial class JobHandle
	{
		public readonly string name;
		public bool isFinished;
		internal ActionCallback myCallback;
		internal float myDue;
		internal int myDelayMs;
		internal bool myRepeat;
		internal int myRepeatsLeft;

		internal JobHandle(string name)
		{
			this.name = name;
		}
	}

	public partial class JobManager
	{
		private readonly List<JobHandle> myJobs = new List<JobHandle>();
		private readonly bool myIsGameplay;

		/// <param name="isGameplay">gameplay jobs follow the gameplay clock, which stops while the game is paused</param>
		public JobManager(bool isGameplay)
		{
			myIsGameplay = isGameplay;
		}

		private float now()
		{
			return Clock.GetTime(!myIsGameplay);
		}

		/// <summary>Runs the callback after delayMs; with repeat, every delayMs, repeatCount times (0: until removed).</summary>
		public JobHandle addDelayed(int delayMs, ActionCallback callback, string name, bool repeat = false, int repeatCount = 0)
		{
			var job = new JobHandle(name)
			{
				myCallback = callback,
				myDelayMs = delayMs < 0 ? 0 : delayMs,
				myRepeat = repeat,
				myRepeatsLeft = repeatCount
			};
			job.myDue = now() + job.myDelayMs / 1000f;
			myJobs.Add(job);
			return job;
		}

		/// <summary>Runs the callback once after a random delay between minMs and maxMs.</summary>
		public JobHandle addDelayed(int minMs, int maxMs, ActionCallback callback, string name)
		{
			return addDelayed(UnityEngine.Random.Range(minMs, maxMs + 1), callback, name);
		}

		public void removeJob(JobHandle job)
		{
			if (job != null)
			{
				myJobs.Remove(job);
			}
		}

		/// <summary>Puts a removed job back on the schedule, due after its delay from now.</summary>
		public void returnJob(JobHandle job)
		{
			if (job != null && !job.isFinished && !myJobs.Contains(job))
			{
				job.myDue = now() + job.myDelayMs / 1000f;
				myJobs.Add(job);
			}
		}

		public void update()
		{
			float time = now();
			foreach (var job in myJobs.ToArray())
			{
				if (!myJobs.Contains(job) || job.myDue > time)
				{
					continue;
				}
				if (job.myRepeat && (job.myRepeatsLeft == 0 || --job.myRepeatsLeft > 0))
				{
					job.myDue += job.myDelayMs > 0 ? job.myDelayMs / 1000f : UnityEngine.PlayerLoop.FRAME_TIME;
				} else
				{
					myJobs.Remove(job);
					job.isFinished = true;
				}
				job.myCallback?.Invoke();
			}
		}

	}
}
