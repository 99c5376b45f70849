/*
 * Tests small timing and logic helpers: TimedDelay completion, callback, overshoot and reset, a
 * condition block with a default condition, and number texts.
 */
using Gameplay;
using ni.game.logic.features;
using Timing;
using UnityEngine;
using Xunit;

namespace Dracula.Tests
{
	public class TimedDelayTests
	{
		/// <summary>
		/// Steps the player loop and then updates the delay until it completes or maxFrames have
		/// run, and returns the number of frames used.
		/// </summary>
		private static int runUntilComplete(TimedDelay delay, int maxFrames = 1000)
		{
			int frames = 0;
			while (!delay.IsComplete() && frames < maxFrames)
			{
				PlayerLoop.step();
				delay.update();
				frames++;
			}
			return frames;
		}

		[Fact]
		public void CompletesAfterItsTimeWithCallbackAndOvershoot()
		{
			var delay = new TimedDelay(0.5f);
			int calls = 0;
			delay.SetCompletedCallback(() => calls++);
			int frames = runUntilComplete(delay);

			Assert.Equal(1, calls);
			// With frame time F, completion must fall within one frame of 0.5 s and leave an
			// overshoot between 0 and F.
			Assert.InRange(frames * PlayerLoop.FRAME_TIME, 0.5f - PlayerLoop.FRAME_TIME, 0.5f + PlayerLoop.FRAME_TIME);
			Assert.InRange(delay.GetOvershoot(), 0f, PlayerLoop.FRAME_TIME);

			delay.Reset();
			Assert.False(delay.IsComplete());
			Assert.Equal(0f, delay.GetOvershoot());
		}

		[Fact]
		public void EarlyCompletionCallsBackUnlessSuppressed()
		{
			var delay = new TimedDelay(10f);
			int calls = 0;
			delay.SetCompletedCallback(() => calls++);
			// Complete(true) finishes without the callback. A second Complete on a finished delay
			// does not call it again, and Chain(true) is expected to throw.
			delay.Complete(true);
			Assert.True(delay.IsComplete());
			Assert.Equal(0, calls);
			Assert.Equal(0f, delay.GetOvershoot());

			delay.Reset();
			delay.Complete();
			delay.Complete();
			Assert.Equal(1, calls);
			Assert.Throws<LeadsToEndlessLoop>(() => delay.Chain(true));
		}
	}

	public class ConditionBlockTests
	{
		[Fact]
		public void AllConditionsMustHoldAndADefaultConditionHoldsOnlyWhenAsked()
		{
			var block = new ConditionBlock();
			bool gate = true;
			new Condition(block, () => gate);
			var own = new Condition(block);

			// The default condition fails in the block check but holds when checked on its own,
			// where it still needs the gate condition to hold.
			Assert.False(block.checkAllConditions());
			Assert.True(own.checkAllConditions());
			gate = false;
			Assert.False(own.checkAllConditions());
		}
	}

	public class NumberStringsTests
	{
		[Fact]
		public void KnownIndexesUseTheTableOthersTheirDigits()
		{
			Assert.Equal("7", NumberStrings.ToText(7));
			Assert.Equal("101", NumberStrings.ToText(101));
			Assert.Equal("7", NumberStrings.ToText(7, true));
		}
	}
}
