using System;
using Android.Views;
using AndroidX.RecyclerView.Widget;

namespace AndroidApp.Source.Util.Listeners
{
    // Lets a tap on a list inside a card reach the card: a down then an up calls the action and takes the up.
    public class TransparentItemTouchListener : Java.Lang.Object, RecyclerView.IOnItemTouchListener
    {
        private readonly Action _onTap;
        private bool _isDown;

        public TransparentItemTouchListener(Action onTap)
        {
            _onTap = onTap;
        }

        public bool OnInterceptTouchEvent(RecyclerView rv, MotionEvent e)
        {
            if (e.Action == MotionEventActions.Down)
            {
                _isDown = true;
                return false;
            }

            if (e.Action != MotionEventActions.Up || !_isDown) return false;

            _isDown = false;
            _onTap?.Invoke();
            return true;
        }

        public void OnTouchEvent(RecyclerView rv, MotionEvent e)
        {
        }

        public void OnRequestDisallowInterceptTouchEvent(bool disallowIntercept)
        {
        }
    }
}
