using System;
using Android.Views;
using AndroidX.RecyclerView.Widget;

namespace AndroidApp.Source.Util.Listeners
{
    // Lets a tap on a list inside a card reach the card: a down then an up within the touch slop calls the action and takes the up.
    public class TransparentItemTouchListener : Java.Lang.Object, RecyclerView.IOnItemTouchListener
    {
        private readonly Action _onTap;
        private bool _isDown;
        private float _downX;
        private float _downY;

        public TransparentItemTouchListener(Action onTap)
        {
            _onTap = onTap;
        }

        /// <summary>
        /// Down is never taken, so scrolling and item clicks start normally; only the up of a tap
        /// is intercepted.
        /// </summary>
        public bool OnInterceptTouchEvent(RecyclerView rv, MotionEvent e)
        {
            if (e.Action == MotionEventActions.Down)
            {
                _isDown = true;
                _downX = e.GetX();
                _downY = e.GetY();
                return false;
            }

            // A gesture that the list or its parent takes, or that drags past the touch slop, is no tap.
            var touchSlop = ViewConfiguration.Get(rv.Context).ScaledTouchSlop;
            if (e.Action == MotionEventActions.Cancel || e.Action == MotionEventActions.Move &&
                (Math.Abs(e.GetX() - _downX) > touchSlop || Math.Abs(e.GetY() - _downY) > touchSlop))
            {
                _isDown = false;
                return false;
            }

            // An up with no tracked down, or one after the gesture was dropped, passes through.
            if (e.Action != MotionEventActions.Up || !_isDown) return false;

            _isDown = false;
            _onTap?.Invoke();
            // Intercepting the up sends the child under the finger a cancel instead, so its own
            // click does not fire.
            return true;
        }

        /// <summary>
        /// Left empty: after an intercepted up, there is nothing left to handle.
        /// </summary>
        public void OnTouchEvent(RecyclerView rv, MotionEvent e)
        {
        }

        public void OnRequestDisallowInterceptTouchEvent(bool disallowIntercept)
        {
        }
    }
}
