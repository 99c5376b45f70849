// Stand-in for the game's tweens: a tween advances by the frame time (gameplay or real), interpolates with its ease, calls its callbacks, sequences and loops.
using System;
using System.Collections.Generic;
using ni.entities;
using ni.timing;

namespace Gameplay
{
	public delegate float EaseFunction(float t);

	public delegate void TweenValueCallback(object value);

	public delegate float FloatGetter();

	/// <summary>A curve that maps progress to eased progress; a FloatTween made with one follows it.</summary>
	public partial class EaseCurve
	{
		private readonly EaseFunction myFunction;

		public EaseCurve(EaseFunction function)
		{
			myFunction = function;
		}

		public float evaluate(float t)
		{
			return myFunction == null ? t : myFunction(t);
		}
	}

	public static partial class Ease
	{
		public static readonly EaseFunction Linear = t => t;
		public static readonly EaseFunction InQuad = t => t * t;
		public static readonly EaseFunction OutQuad = t => t * (2 - t);
		public static readonly EaseFunction BackOut = t => { float s = 1.70158f; t -= 1; return t * t * ((s + 1) * t + s) + 1; };
		public static readonly EaseFunction setSmoothInside = t => t * t * (3 - 2 * t);
	}

	public static partial class EaseIn
	{
		public static readonly EaseFunction Back = t => { float s = 1.70158f; return t * t * ((s + 1) * t - s); };
		public static readonly EaseFunction sine = t => 1 - (float)Math.Cos(t * Math.PI / 2);
		public static readonly EaseFunction ease = t => t * t * t;
	}

	public partial class Tween
	{
		protected float myDuration;
		protected float myTime;
		protected bool myUseGameplayTime;
		private bool myLooped;
		private bool myFinished;
		private bool myStarted;
		private bool myEnabled = true;
		private ActionCallback myCompleteHandler;
		private ActionCallback myStartHandler;

		public Tween()
		{
		}

		public Tween(float duration, bool useGameplayTime)
		{
			myDuration = duration;
			myUseGameplayTime = useGameplayTime;
		}

		public bool isGameplayTime => myUseGameplayTime;

		/// <summary>Rewinds to the start, ready to run again.</summary>
		public virtual void restart()
		{
			myTime = 0f;
			myFinished = false;
			myStarted = false;
		}

		public Tween setLooped(bool looped)
		{
			myLooped = looped;
			return this;
		}

		public void setCompleteHandler(ActionCallback handler)
		{
			myCompleteHandler = handler;
		}

		public void addStartHandler(ActionCallback handler)
		{
			myStartHandler += handler;
		}

		public void setEnable(bool enabled)
		{
			myEnabled = enabled;
		}

		public bool isFinished()
		{
			return myFinished;
		}

		/// <summary>Stops running; with complete, jumps to the end value first.</summary>
		public void stop(bool complete = false)
		{
			TweenManager.remove(this);
			if (complete)
			{
				apply(1f);
			}
		}

		/// <summary>Jumps to the end and finishes; the complete handler runs unless suppressed.</summary>
		public void complete(bool suppressCompleteHandler = false)
		{
			myTime = myDuration;
			apply(1f);
			finish(suppressCompleteHandler);
		}

		public void destroy(bool callCompleteHandler = false)
		{
			TweenManager.remove(this);
			if (callCompleteHandler && !myFinished)
			{
				myCompleteHandler?.Invoke();
			}
			myFinished = true;
		}

		private void finish(bool suppressCompleteHandler)
		{
			myFinished = true;
			TweenManager.remove(this);
			if (!suppressCompleteHandler)
			{
				myCompleteHandler?.Invoke();
			}
		}

		/// <summary>Moves the tween on by dt seconds; returns true once it has finished.</summary>
		public bool advance(float dt)
		{
			if (myFinished || !myEnabled)
			{
				return myFinished;
			}
			if (!myStarted)
			{
				myStarted = true;
				myStartHandler?.Invoke();
				onStart();
			}
			myTime += dt;
			if (myTime >= myDuration)
			{
				if (myLooped)
				{
					apply(1f);
					myTime = myDuration > 0 ? myTime % myDuration : 0f;
					onLoop();
					apply(progress());
					return false;
				}
				myTime = myDuration;
				apply(1f);
				finish(false);
				return true;
			}
			apply(progress());
			return false;
		}

		public float duration()
		{
			return myDuration;
		}

		/// <summary>Sets the time inside the tween directly (used by sequences).</summary>
		internal void seek(float time)
		{
			myTime = time;
			apply(progress());
		}

		protected float progress()
		{
			return myDuration <= 0 ? 1f : Math.Min(1f, myTime / myDuration);
		}

		protected virtual void onStart()
		{
		}

		protected virtual void onLoop()
		{
		}

		/// <summary>Sets the animated value for progress t in [0, 1].</summary>
		protected virtual void apply(float t)
		{
		}
	}

	public partial class FloatTween : Tween
	{
		private readonly float myFrom;
		private readonly float myTo;
		private readonly EaseFunction myEase;
		private readonly EaseCurve myCurve;
		private readonly TweenValueCallback myCallback;

		public float value { get; private set; }

		public FloatTween(float duration, float from, float to, EaseFunction ease, TweenValueCallback callback, bool useGameplayTime)
			: base(duration, useGameplayTime)
		{
			myFrom = from;
			myTo = to;
			myEase = ease;
			myCallback = callback;
			value = from;
		}

		public FloatTween(float duration, float from, float to, EaseFunction ease, EaseCurve curve, bool useGameplayTime)
			: this(duration, from, to, ease, (TweenValueCallback)null, useGameplayTime)
		{
			myCurve = curve;
		}

		protected override void apply(float t)
		{
			float eased = myEase != null ? myEase(t) : (myCurve != null ? myCurve.evaluate(t) : t);
			value = myFrom + (myTo - myFrom) * eased;
			myCallback?.Invoke(value);
		}
	}

	/// <summary>Runs its tweens one after another.</summary>
	public partial class TweenSequence : Tween
	{
		private readonly Tween[] myTweens;
		private int myIndex;

		public TweenSequence(Tween[] tweens, bool useGameplayTime) : base(0f, useGameplayTime)
		{
			myTweens = tweens;
			foreach (var tween in tweens)
			{
				myDuration += tween.duration();
			}
		}

		public TweenSequence(Tween tween, bool useGameplayTime) : this(new[] { tween }, useGameplayTime)
		{
		}

		public override void restart()
		{
			base.restart();
			myIndex = 0;
			foreach (var tween in myTweens)
			{
				tween.restart();
			}
		}

		protected override void onLoop()
		{
			myIndex = 0;
			foreach (var tween in myTweens)
			{
				tween.restart();
			}
		}

		protected override void apply(float t)
		{
			float target = t * myDuration;
			float start = 0f;
			for (int i = 0; i < myTweens.Length; i++)
			{
				float end = start + myTweens[i].duration();
				if (i >= myIndex && (target >= start || i == myIndex))
				{
					float local = Math.Min(target, end) - start;
					myTweens[i].seek(local);
					if (target >= end)
					{
						myIndex = i + 1;
					}
				}
				start = end;
			}
		}
	}

	public static partial class TweenManager
	{
		private static readonly List<Tween> myTweens = new List<Tween>();

		public static void startTween(Tween tween)
		{
			if (tween != null && !myTweens.Contains(tween))
			{
				myTweens.Add(tween);
			}
		}

		public static void killTween(Tween tween)
		{
			remove(tween);
		}

		public static void startBlinkingTweenForever(Tween tween)
		{
			if (tween != null)
			{
				tween.setLooped(true);
				tween.restart();
				startTween(tween);
			}
		}

		public static void stopBlinkingTweenForever(Tween tween)
		{
			if (tween != null)
			{
				tween.setLooped(false);
				remove(tween);
			}
		}

		internal static void remove(Tween tween)
		{
			myTweens.Remove(tween);
		}

		/// <summary>One frame for every running tween, on its clock.</summary>
		public static void update()
		{
			foreach (var tween in myTweens.ToArray())
			{
				if (myTweens.Contains(tween) && tween.advance(Clock.GetOneFrameTime(!tween.isGameplayTime)))
				{
					myTweens.Remove(tween);
				}
			}
		}
	}
}
