/*
 * Turns an Action into a Java click listener; each click runs it, ignoring the clicked view, and a
 * null Action makes clicks do nothing.
 */
using System;
using Android.Views;

namespace AndroidApp.Source.Util.Listeners
{
    public class ViewClickListener : Java.Lang.Object, View.IOnClickListener
    {
        private readonly Action _onClick;
        public ViewClickListener(Action onClick)
        {
            _onClick = onClick;
        }

        public void OnClick(View v)
        {
            _onClick?.Invoke();
        }
    }
}
