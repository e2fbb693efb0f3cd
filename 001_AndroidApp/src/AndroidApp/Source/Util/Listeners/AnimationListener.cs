/*
 * Adapts Android's animation listener interface to three optional Actions so a caller supplies
 * only the callbacks it needs. Each callback ignores its Animation argument and skips a null
 * Action; FadeViewState passes only onEnd.
 */
using System;
using Android.Views.Animations;

namespace AndroidApp.Source.Util.Listeners
{
    public class AnimationListener : Java.Lang.Object, Animation.IAnimationListener
    {
        private readonly Action _onEnd;
        private readonly Action _onRepeat;
        private readonly Action _onStart;

        public AnimationListener(Action onEnd = null, Action onRepeat = null, Action onStart = null)
        {
            _onEnd = onEnd;
            _onRepeat = onRepeat;
            _onStart = onStart;
        }

        public void OnAnimationEnd(Animation animation)
        {
            _onEnd?.Invoke();
        }

        public void OnAnimationRepeat(Animation animation)
        {
            _onRepeat?.Invoke();
        }

        public void OnAnimationStart(Animation animation)
        {
            _onStart?.Invoke();
        }
    }
}
