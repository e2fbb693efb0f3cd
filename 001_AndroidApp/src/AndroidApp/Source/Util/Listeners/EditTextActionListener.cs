/*
 * Runs one Action for every editor action on a TextView, whatever the action id or key event, and
 * returns true so the event counts as handled.
 */
using System;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

namespace AndroidApp.Source.Util.Listeners
{
    public class EditTextActionListener : Java.Lang.Object, TextView.IOnEditorActionListener
    {
        private readonly Action _action;

        public EditTextActionListener(Action action)
        {
            _action = action;
        }

        public bool OnEditorAction(TextView v, ImeAction actionId, KeyEvent e)
        {
            // There is no null check, so the Action passed in must not be null.
            _action.Invoke();

            return true;
        }
    }
}
