using System;
using UnityEngine;

namespace Zalvavia {
    /// <summary>
    /// Lets callers write Tween.From(x) for float tweens without naming the type argument.
    /// </summary>
    public abstract class Tween : Tween<float> {
        public new static Tween<float> From(float start) {
            return Tween<float>.From(start);
        }
    }

    public class Tween<T> : ITween where T : struct {
        /// <summary>
        /// Delegate to the value.
        /// </summary>
        public System.Action<T> valueRef;
        /// <summary>
        /// Start value.
        /// </summary>
        public T start;
        /// <summary>
        /// End value.
        /// </summary>
        public T end;
        /// <summary>
        /// Duration in seconds.
        /// </summary>
        public float duration;
        /// <summary>
        /// How many times to repeat.
        /// </summary>
        public int repeatTimes;
        public bool loop;
        /// <summary>
        /// How long to wait at start of the tween.
        /// </summary>
        public float delay;
        /// <summary>
        /// Callback when tween finalizes.
        /// </summary>
        public System.Action callback;
        /// <summary>
        /// Whether or not to use unscaled Time.
        /// </summary>
        public bool unscaledTime;
        /// <summary>
        /// Time curve of the tween.
        /// </summary>
        public AnimationCurve curve;
        /// <summary>
        /// Current progress of the tween.
        /// </summary>
        public float progress;

        private float _delayLeft;
        private bool _started;
        private bool _finalized;
        /// <summary>
        /// Counts remaining passes including the current one; Begin sets it again from loop and
        /// repeatTimes.
        /// </summary>
        private int _repeatTimesLeft = 1;

        /// <summary>
        /// A tween tests as true only while it exists and has not finished, so a null check and a
        /// liveness check take a single if.
        /// </summary>
        public static implicit operator bool(Tween<T> tween) {
            return tween != null && !tween.Finalized;
        }

        private static T Lerp(T a, T b, float t) {
            return Zalvavia.Lerp<T>.LerpFunction(a, b, t);
        }

        private static T LerpUnclamped(T a, T b, float t) {
            return Zalvavia.LerpUnclamped<T>.LerpFunction(a, b, t);
        }
        
        /// <summary>
        /// Whether or not the tween has finished running or finished being interrupted.
        /// </summary>
        public bool Finalized => _finalized;

        /// <summary>
        /// Advance the logic of this tween.
        /// </summary>
        public void Update() {
            if(!_started) {
                return;
            }
            
            if(Finalized) {
                return;
            }

            // Unscaled time keeps the tween moving while Time.timeScale is 0, for example on a
            // pause screen.
            float dt = unscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
            
            // The frame that uses up the delay does not advance progress; any extra time is
            // dropped.
            if(_delayLeft > 0f) {
                _delayLeft = Mathf.Max(0f, _delayLeft - dt);
                return;
            }

            // A duration of 0 gives infinity, or NaN when dt is also 0, so set a positive duration
            // with ForTime.
            progress += dt / duration;
            if(progress >= 1f) {
                progress = 1f;
                // The end of each pass uses the clamped Lerp, so the final value falls within
                // start and end even on an overshoot curve.
                T v = Lerp(start, end, curve.Evaluate(1f));
                valueRef(v);

                // A looping tween never counts down; it restarts from progress 0 each time.
                if(!loop) {
                    _repeatTimesLeft--;
                }
                if(_repeatTimesLeft <= 0) {
                    // The callback runs before Stop, so the tween's fields are still set while it
                    // runs; Stop then clears them.
                    callback?.Invoke();
                    Stop();
                    return;
                }

                // Time past the end of a pass is discarded, so each repeat starts exactly at 0.
                progress = 0f;
                return;
            }

            float t = curve.Evaluate(progress);
            T current = LerpUnclamped(start, end, t);
            valueRef(current);
        }
        
        /// <summary>
        /// End this tween immediately, setting the value to its end position.
        /// </summary>
        public void ForceFinalize() {
            // Runs even if the tween never started, so a value delegate must already be set.
            if(_finalized) {
                return;
            }
            progress = 1f;
            T v = LerpUnclamped(start, end, 1f);
            valueRef(v);
            callback?.Invoke();
            Stop();
        }

        /// <summary>
        /// Use a preset type for easing.
        /// </summary>
        /// <param name="t">Type of tween</param>
        public void SetCurveToTweenType(TweenType t) {
            curve = TypeToCurve(t);
        }

        /// <summary>
        /// Set all fields to their default values.
        /// </summary>
        private void Reset() {
            valueRef = null;
            start = default;
            end = default;
            repeatTimes = 0;
            loop = false;
            delay = 0;
            callback = null;
            unscaledTime = false;
            curve = null;
            progress = 0f;
            _delayLeft = 0f;
            _started = false;
            _repeatTimesLeft = 1;
        }

        /// <summary>
        /// Swap the start and end values.
        /// </summary>
        public void Reverse() {
            T t = end;
            end = start;
            start = t;
        }
        
        /// <summary>
        /// Reset the progress of the tween to zero.
        /// </summary>
        public void ResetToZeroProgress() {
            progress = 0f;
        }

        /// <summary>
        /// Create a <see cref="UnityEngine.AnimationCurve"/> from a <see cref="TweenType"/>.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        private static AnimationCurve TypeToCurve(TweenType type) {
            // Keyframe arguments are time, value, in-tangent and out-tangent. EaseIn has slope 0
            // at the start and 2 at the end; EaseOut is the mirror of that.
            Keyframe[] keyframes = new Keyframe[2];
            switch(type) {
                case TweenType.EaseIn:
                    keyframes[0] = new Keyframe(0, 0, 0, 0);
                    keyframes[1] = new Keyframe(1, 1, 2, 0);
                    break;
                case TweenType.EaseOut:
                    keyframes[0] = new Keyframe(0, 0, 0, 2);
                    keyframes[1] = new Keyframe(1, 1, 0, 0);
                    break;
                case TweenType.EaseInOut:
                    // With no tangents given the slopes are 0 at both ends, which gives a smooth
                    // start and stop.
                    keyframes[0] = new Keyframe(0, 0);
                    keyframes[1] = new Keyframe(1, 1);
                    break;
                case TweenType.Linear:
                    keyframes[0] = new Keyframe(0, 0, 0, 1);
                    keyframes[1] = new Keyframe(1, 1, 1, 0);
                    break;
                // PingPong and EyeBlink end at 0, so the last value set is the start value, not
                // the end value.
                case TweenType.PingPong:
                    keyframes = new Keyframe[3];
                    keyframes[0] = new Keyframe(0, 0, 0, 0);
                    keyframes[1] = new Keyframe(0.5f, 1f, 0, 0);
                    keyframes[2] = new Keyframe(1, 0f, 0, 0);
                    break;
                case TweenType.EyeBlink:
                    keyframes = new Keyframe[4];
                    keyframes[0] = new Keyframe(0, 0f, 0, 0);
                    keyframes[1] = new Keyframe(0.3f, 1f, 0, 0);
                    keyframes[2] = new Keyframe(0.7f, 1f, 0, 0);
                    keyframes[3] = new Keyframe(1, 0f, 0, 0);
                    break;
                case TweenType.EaseOutOvershoot:
                    keyframes = new Keyframe[3];
                    keyframes[0] = new Keyframe(0, 0f, 0, 2);
                    // Rises to 1.04 at 90% of the time, which is 4% past the end value, then
                    // settles back to 1.
                    keyframes[1] = new Keyframe(0.9f, 1.04f, 0f, 0);
                    keyframes[2] = new Keyframe(1, 1f, 2, 0);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }

            return new AnimationCurve(keyframes);
        }

        /// <summary>
        /// End the tween immediately and reset its values.
        /// </summary>
        public void Stop() {
            Reset();
            // Reset also clears valueRef and the callback, so a stopped tween cannot be started
            // again as it is; build a new one or Duplicate it first.
            _finalized = true;
        }

        /// <summary>
        /// Start running the tween.
        /// </summary>
        public Tween<T> Begin() {
            // Calling Begin on a running tween adds it to TweenManager again and resets its delay
            // and repeat count.
            _finalized = false;
            _started = true;
            _delayLeft = delay;
            if(loop) {
                // A looping tween never counts down, so this number only needs to be above 0.
                _repeatTimesLeft = 999;
            } else {
                // Example: Repeat(2) gives 3 passes. Repeat with a negative number gives
                // int.MaxValue - 1, and adding 1 here makes int.MaxValue, which does not overflow.
                _repeatTimesLeft = 1 + repeatTimes;
            }

            if(curve == null) {
                curve = TypeToCurve(TweenType.EaseIn);
            }
            
            TweenManager.AddTween(this);
            // Updating at once applies the first value during this call, unless a delay is set.
            Update();
            return this;
        }

        #region Chained setters.
        /// <summary>
        /// Where the tween starts.
        /// </summary>
        public static Tween<T> From(T start) {
            return new Tween<T>() {
                start = start
            };
        }
        
        /// <summary>
        /// Set the reference to modify.
        /// </summary>
        public Tween<T> ForValue(System.Action<T> valueRef) {
            this.valueRef = valueRef;
            return this;
        }

        /// <summary>
        /// Where the tween ends
        /// </summary>
        public Tween<T> To(T end) {
            this.end = end;
            return this;
        }

        /// <summary>
        /// How long the tween should run for.
        /// </summary>
        public Tween<T> ForTime(float seconds) {
            duration = seconds;
            return this;
        }

        /// <summary>
        /// Wait before tweening.
        /// </summary>
        public Tween<T> In(float delay) {
            this.delay = delay;
            return this;
        }

        /// <summary>
        /// Invoke a callback once the tween completes.
        /// </summary>
        public Tween<T> Callback(System.Action callback) {
            this.callback = callback;
            return this;
        }

        /// <summary>
        /// Make the tween progress with unscaled time instead of scaled <see cref="UnityEngine.Time"/>.
        /// </summary>
        public Tween<T> UnscaledTime() {
            unscaledTime = true;
            return this;
        }

        /// <summary>
        /// Set the curve based on a <see cref="TweenType"/>.
        /// </summary>
        public Tween<T> WithType(TweenType type) {
            curve = TypeToCurve(type);
            return this;
        }

        /// <summary>
        /// Define easing for the animation curve.
        /// </summary>
        public Tween<T> WithCurve(AnimationCurve curve) {
            this.curve = curve;
            return this;
        }

        /// <summary>
        /// Start the tween at a certain progress.
        /// </summary>
        public Tween<T> At(float initialProgress) {
            // Progress is set again only by Reset and at the end of a pass, so a starting point
            // set here is used only for the first pass.
            progress = Mathf.Clamp(initialProgress, 0f, 1f);
            return this;
        }

        public Tween<T> Loop(bool yes = true) {
            loop = yes;
            return this;
        }

        /// <summary>
        /// Repeat the tween an extra number of times. Repetitions are ignored while looping.
        /// </summary>
        /// <param name="times">Number of times to repeat the tween in addition of the initial time. Negative numbers
        /// will repeat it practically indefinitely.</param>
        public Tween<T> Repeat(int times = 0) {
            repeatTimes = times < 0 ? int.MaxValue - 1 : times;
            return this;
        }

        /// <summary>
        /// Duplicate the current settings and state of this tween into a new tween.
        /// </summary>
        public Tween<T> Duplicate() {
            // valueRef, callback and curve are shared references, so changing keys on the curve
            // affects both tweens. _finalized is not copied, so a copy of a finished tween starts
            // out not finalized.
            return new Tween<T>() {
                valueRef = valueRef,
                start = start,
                end = end,
                duration = duration,
                delay = delay,
                callback = callback,
                unscaledTime = unscaledTime,
                curve = curve,
                loop = loop,
                progress = progress,
                repeatTimes = repeatTimes,
                _delayLeft = _delayLeft,
                _started = _started,
                _repeatTimesLeft = _repeatTimesLeft
            };
        }

        #endregion
    }
}
