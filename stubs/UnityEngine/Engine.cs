// Stand-in for Unity's player loop and engine settings: Awake on AddComponent, Start on the first frame, Update each frame; frames of fixed length.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static partial class PlayerLoop
	{
		/// <summary>Length of one frame in seconds.</summary>
		public const float FRAME_TIME = 1f / 30f;

		private static readonly List<MonoBehaviour> myBehaviours = new List<MonoBehaviour>();
		private static readonly HashSet<MonoBehaviour> myStarted = new HashSet<MonoBehaviour>();

		public static int frameCount { get; private set; }

		/// <summary>Runs at the start of every frame, before the behaviours' Updates (the framework's schedulers hook in here).</summary>
		public static event Action beforeUpdate;

		internal static void register(MonoBehaviour behaviour)
		{
			myBehaviours.Add(behaviour);
			call(behaviour, "Awake");
		}

		internal static void unregister(MonoBehaviour behaviour)
		{
			myBehaviours.Remove(behaviour);
			myStarted.Remove(behaviour);
		}

		/// <summary>One frame: the clock moves on, then every active behaviour gets its Start (once, on its first active frame) and its Update.</summary>
		public static void step()
		{
			frameCount++;
			Time.realtimeSinceStartup += FRAME_TIME;
			beforeUpdate?.Invoke();
			foreach (var behaviour in myBehaviours.ToArray())
			{
				if (behaviour.gameObject.isDestroyed || !myBehaviours.Contains(behaviour) || !behaviour.enabled || !behaviour.gameObject.activeInHierarchy)
				{
					continue;
				}
				if (myStarted.Add(behaviour))
				{
					call(behaviour, "Start");
				}
				call(behaviour, "Update");
			}
		}

		private static void call(MonoBehaviour behaviour, string method)
		{
			var info = behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (info != null)
			{
				try
				{
					info.Invoke(behaviour, null);
				} catch (TargetInvocationException e)
				{
					System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				}
			}
		}
	}

	public static partial class Time
	{
		public static float realtimeSinceStartup;
	}

	public static partial class Application
	{
		public static int targetFrameRate = -1;
	}

	public static partial class QualitySettings
	{
		public static int vSyncCount;
		public static int qualityLevel { get; private set; }

		public static void SetQualityLevel(int index, bool applyExpensiveChanges)
		{
			qualityLevel = index;
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public partial class ExecuteInEditMode : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public partial class RangeAttribute : Attribute
	{
		public readonly float min;
		public readonly float max;

		public RangeAttribute(float min, float max)
		{
			this.min = min;
			this.max = max;
		}
	}
}

namespace UnityEngine.SceneManagement
{
}
