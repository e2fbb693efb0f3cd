using System;
using Android.Views;
namespace AndroidApp.Source.Util.Listeners
{
    //this custom class is for action down. View.OnTouchListener is a function, not a javaobject which Microsoft changed earlier on
    public class ViewTouchListener : Java.Lang.Object, View.IOnTouchListener
    {
        private readonly Func<View, MotionEvent, bool> _action;

        public ViewTouchListener(Func<View, MotionEvent, bool> action)
        {
            _action = action;
        }

        /// <summary>
        /// The function's result decides whether the touch is consumed. The function must not be
        /// null.
        /// </summary>
        public bool OnTouch(View v, MotionEvent e)
        {
            return _action.Invoke(v, e);
        }
    }
}
