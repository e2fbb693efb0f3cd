// Stand-in for Android.Views.Animations: view animations keep their settings; a view runs them to their end at once.
using System;
using Android.Runtime;

namespace Android.Views.Animations
{
    public abstract class Animation : Java.Lang.Object
    {
        public long Duration { get; set; }

        public bool FillAfter { get; set; }

        internal IAnimationListener Listener { get; private set; }

        public void SetAnimationListener(IAnimationListener listener) => Listener = listener;

        public interface IAnimationListener : IJavaObject
        {
            void OnAnimationEnd(Animation animation);

            void OnAnimationRepeat(Animation animation);

            void OnAnimationStart(Animation animation);
        }
    }

    public class AlphaAnimation : Animation
    {
        /// <summary>
        /// Both alphas are dropped here; Android fades the view between them.
        /// </summary>
        public AlphaAnimation(float fromAlpha, float toAlpha)
        {
        }
    }

    public class AccelerateDecelerateInterpolator : Java.Lang.Object
    {
        public float GetInterpolation(float input) => (float)(Math.Cos((input + 1) * Math.PI) / 2.0) + 0.5f;
    }
}
