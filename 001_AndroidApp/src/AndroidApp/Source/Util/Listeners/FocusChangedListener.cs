/*
 * Forwards each focus change to onChanged with the new focus flag, then runs the optional onEnded
 * when focus was lost.
 */
using System;
using Android.Views;

namespace AndroidApp.Source.Util.Listeners
{
    public class FocusChangedListener : Java.Lang.Object, View.IOnFocusChangeListener
    {
        private readonly Action<bool> _onChanged;
        private readonly Action _onEnded;

        public FocusChangedListener(Action<bool> onChanged, Action onEnded = null)
        {
            _onChanged = onChanged;
            _onEnded = onEnded;
        }

        public void OnFocusChange(View v, bool hasFocus)
        {
            // onChanged has no null check and always runs before onEnded.
            _onChanged.Invoke(hasFocus);

            if (!hasFocus)
            {
                _onEnded?.Invoke();
            }
        }
    }
}
