/*
 * Wraps an Action as a Java dialog dismiss listener and hands it the dismissed dialog; with a null
 * Action, dismissal does nothing.
 */
using System;
using Android.Content;

namespace AndroidApp.Source.Util.Listeners
{
    public class DialogDismissListener : Java.Lang.Object, IDialogInterfaceOnDismissListener
    {
        private readonly Action<IDialogInterface> _onDismiss;

        public DialogDismissListener(Action<IDialogInterface> onDismiss)
        {
            _onDismiss = onDismiss;
        }
        public void OnDismiss(IDialogInterface dialog)
        {
            _onDismiss?.Invoke(dialog);
        }
    }
}
