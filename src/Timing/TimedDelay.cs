/*
 * Tracks time elapsed toward a target duration, measured in either real time or game time from
 * Clock, and reports completion, overshoot and an optional callback. Callers drive it by calling
 * update each frame. Update adds the clock difference since the previous call to the elapsed time,
 * and CheckIfIsCompleted clamps that at the target and marks the delay done. Reset clears the
 * elapsed time, overshoot and completed flag so the next update starts a new run, while Complete
 * and destroy end a run early. CreateDelay builds a FloatTween that starts at the stored start
 * time.
 */
using Gameplay;
using ni.timing;
using ni.utils.str;

namespace Timing
{
    /// <summary>
    /// a delay that can be restarted, completed early and turned into a <see cref="Tween"/>
    /// </summary>
    public class TimedDelay : Tween
    {
        /// <summary>
        /// Seconds accumulated by update; a value of zero or less means the next update starts a
        /// new run.
        /// </summary>
        private float _elapsedTime;
        private float _timeBeforeCompleted;
        private readonly float _startTime;
        private float _delayOvershoot;
        private bool _delayCompleted;
        private readonly bool _useRealtime;
        private readonly EaseCurve _easeCurve;
        private ActionCallback _callbackAfterComplete;
        private Str _label;
        private float _lastUpdateTime;


        /// <summary>
        /// a data structure that has a delay functionalities.
        /// </summary>
        /// <param name="targetTime">the end time in seconds of the delay.</param>
        /// <param name="startTime"></param>
        /// <param name="easeFunction"></param>
        /// <param name="easeCurve">the curve used when a tween is created from this delay (Optional)</param>
        /// <param name="useRealtime">to specify whether real time or game time is used</param>
        public TimedDelay(float targetTime, float startTime = 0f, EaseFunction easeFunction = null, EaseCurve easeCurve = null, bool useRealtime = false)
        {
            _startTime = startTime;
            _timeBeforeCompleted = targetTime;
            _easeCurve = easeCurve;
            _useRealtime = useRealtime;
        }

        public Str GetLabel()
        {
            return _label;
        }

        public void SetLabel(Str label)
        {
            this._label = label;
        }

        public bool UsesRealTime()
        {
            return _useRealtime;
        }

        public void SetCompletedCallback(ActionCallback callback)
        {
            _callbackAfterComplete = callback;
        }

        public void SetDuration(float targetTime)
        {
            _timeBeforeCompleted = targetTime;
        }

        public Tween Chain(bool destroyOutIsOk)
        {
            // Chain always throws LeadsToEndlessLoop rather than returning a Tween.
            throw new LeadsToEndlessLoop("It leads to endless loop of delay");
        }

        public void Reset()
        {
            _elapsedTime = 0.00f;
            _delayOvershoot = 0.00f;
            _delayCompleted = false;
        }

        public Tween CreateDelay(float duration, object endValue, EaseFunction easeFunction = null, EaseCurve easeCurve = null)
        {
            // A null curve falls back to the curve given to the constructor.
            if (easeCurve == null)
                easeCurve = _easeCurve;
            return new FloatTween(duration, _startTime, (float) endValue, easeFunction, easeCurve, false);
        }

        public bool IsComplete()
        {
            return _delayCompleted;
        }

        public float GetOvershoot()
        {
            return _delayOvershoot;
        }

        public void Complete(bool suppressCompletedDelegate = false)
        {
            if (!IsComplete())
            {
                // Jumping the elapsed time straight to the target makes CheckIfIsCompleted finish
                // with an overshoot of zero. The IsComplete guard keeps an already completed delay
                // from running the callback again.
                _elapsedTime = _timeBeforeCompleted;
                CheckIfIsCompleted(suppressCompletedDelegate);
            }
        }

        #region RESTARTABLE METHODS
        public void update(bool suppressCompletedDelegate = false)
        {
            var useRealtime = UsesRealTime();
            var thisTime = useRealtime ? Clock.GetRealtime() : Clock.GetTime();

            // The first update of a run has no previous time to subtract from, so it credits one
            // frame's duration from Clock and records the current time as the baseline.
            if (_elapsedTime <= 0.00f)
            {
                _elapsedTime = Clock.GetOneFrameTime(useRealtime);
                _lastUpdateTime = thisTime;
            }
            else
            {
                var deltaTime = thisTime - _lastUpdateTime;
                
                _lastUpdateTime = thisTime;
                _elapsedTime += deltaTime;
            }

            CheckIfIsCompleted(suppressCompletedDelegate);
        }

        private void CheckIfIsCompleted(bool suppressCompletedDelegate = false)
        {
            if (_elapsedTime >= _timeBeforeCompleted)
            {
                // For example, a target of 1.0 with 0.98 elapsed and a 0.05 step gives 1.03
                // elapsed, so the overshoot is 0.03 and elapsed is clamped back to 1.0.
                _delayOvershoot = _elapsedTime - _timeBeforeCompleted;
                _elapsedTime = _timeBeforeCompleted;
                _delayCompleted = true;
                if (!suppressCompletedDelegate && _callbackAfterComplete != null)
                    _callbackAfterComplete();
            }
        }

        public void destroy(bool suppressCompletedDelegate = false)
        {
            // Only the completed flag is set here: the callback does not run, and the elapsed time
            // and overshoot keep their values.
            _delayCompleted = true;
        }


        #endregion //RESTARTABLE METHODS
    }
}
