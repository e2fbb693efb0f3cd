/*
 * Animates a ring chart from zero up to new values. SetDataPointsAndAnimate builds a zeroed copy
 * of the incoming points, and a ValueAnimator interpolates between the two lists through
 * DataAnimationEvaluator. On each frame the animator calls OnAnimationUpdate, which stores the
 * interpolated list in the inherited _dataPoints field and invalidates the view so it redraws.
 * Only one animation runs at a time, because starting another cancels the previous one.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Animation;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Java.Lang;
using Shared.Source.Util.Extensions;

namespace AndroidApp.Source.CustomViews;

[Register("com.veldania.employeemobileapp.AnimatedRingChart")]
public class AnimatedRingChart : RingChart, ValueAnimator.IAnimatorUpdateListener
{
    /// <summary>
    /// Animation length in milliseconds.
    /// </summary>
    private const int AnimationDuration = 1000;
    private ValueAnimator _animator;
    
    protected AnimatedRingChart(System.IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    public AnimatedRingChart(Context context) : base(context) { }
    public AnimatedRingChart(Context context, IAttributeSet attrs) : base(context, attrs) { }
    public AnimatedRingChart(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
    public AnimatedRingChart(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }

    public void SetDataPointsAndAnimate(List<Data> dataPoints)
    {
        // The start frame keeps each color and sets the value to zero, so every segment grows from
        // nothing. It also gives both lists the same length, which the evaluator requires.
        var startDataPoints = dataPoints.Select(it => new Data {Color = it.Color, Value = 0}).ToList();

        // Cancels any running animation so that two animators never take turns writing
        // _dataPoints.
        _animator?.Cancel();
        var animator = _animator = ValueAnimator.OfObject(new DataAnimationEvaluator(),
            new DataObj {Data = startDataPoints}, new DataObj {Data = dataPoints});
        animator?.SetDuration(AnimationDuration);
        animator?.AddUpdateListener(this);
        animator?.Start();
    }

    /// <summary>
    /// A Java object wrapper that lets a list travel through ValueAnimator.OfObject as a single
    /// animated value.
    /// </summary>
    private class DataObj : Object
    {
        public List<Data> Data;
    }

    private class DataAnimationEvaluator : Object, ITypeEvaluator
    {
        public Object Evaluate(float fraction, Object startValue, Object endValue)
        {
            if (!(startValue is DataObj start))
                return null;

            if(!(endValue is DataObj endData))
                return null;

            if (start.Data.Count != endData.Data.Count)
                return null;

            // Pairs each start entry with the end entry at the same index i and keeps the start
            // color.
            var result = start.Data.SelectWithIndex((i, data) =>
            {
                var endVal = endData.Data[i];
                // Linear blend per segment: with start 0, end 80 and fraction 0.25, the value is
                // 20.
                var value = (endVal.Value - data.Value) * fraction + data.Value;
                return new Data {Value = value, Color = data.Color};
            });

            return new DataObj
            {
                Data = result.ToList()
            };
        }
    }

    public void OnAnimationUpdate(ValueAnimator animation)
    {
        if (animation == null)
            return;

        // Skips frames whose value is not a DataObj, such as the null the evaluator returns when
        // the list lengths differ, so the last drawn frame stays on screen.
        if(!(animation.AnimatedValue is DataObj data))
            return;

        _dataPoints = data.Data;
        Invalidate();
    }
}
