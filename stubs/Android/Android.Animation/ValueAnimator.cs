// Stand-in for Android.Animation.ValueAnimator: animations end at once, so a started animator reports its end value to its update listeners
// unless it is cancelled first.
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Runtime;

namespace Android.Animation
{
    public interface ITypeEvaluator : IJavaObject
    {
        Java.Lang.Object Evaluate(float fraction, Java.Lang.Object startValue, Java.Lang.Object endValue);
    }

    public class ValueAnimator : Java.Lang.Object
    {
        private readonly List<IAnimatorUpdateListener> _listeners = new List<IAnimatorUpdateListener>();
        private readonly ITypeEvaluator _evaluator;
        private readonly Java.Lang.Object[] _values;
        private bool _running;

        private ValueAnimator(ITypeEvaluator evaluator, Java.Lang.Object[] values)
        {
            _evaluator = evaluator;
            _values = values;
        }

        public long Duration { get; private set; } = 300;

        public Java.Lang.Object AnimatedValue { get; private set; }

        public static ValueAnimator OfObject(ITypeEvaluator evaluator, params Java.Lang.Object[] values) => new ValueAnimator(evaluator, values);

        /// <summary>
        /// The duration is only stored and never delays the update, unlike Android, where it sets
        /// how long the animation runs.
        /// </summary>
        public ValueAnimator SetDuration(long duration)
        {
            Duration = duration;
            return this;
        }

        public void AddUpdateListener(IAnimatorUpdateListener listener) => _listeners.Add(listener);

        // On the next frame the animation is already at its end: fraction 1 between the last two values.
        public void Start()
        {
            _running = true;
            Looper.MainLooper.Post(() =>
            {
                if (!_running)
                {
                    return;
                }
                _running = false;
                AnimatedValue = _values.Length > 1 ? _evaluator.Evaluate(1f, _values[_values.Length - 2], _values[_values.Length - 1]) : _values.FirstOrDefault();
                foreach (var listener in _listeners.ToList())
                {
                    listener.OnAnimationUpdate(this);
                }
            });
        }

        // A cancelled animator gives its listeners no further update.
        public void Cancel() => _running = false;

        public interface IAnimatorUpdateListener : IJavaObject
        {
            void OnAnimationUpdate(ValueAnimator animation);
        }
    }
}
