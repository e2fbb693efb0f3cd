// Stand-in for AndroidX.AppCompat.App: AppCompatActivity (with its toolbar as action bar) and AppCompat's AlertDialog.
using System;
using Android.App;
using Android.Content;
using Android.Runtime;
using AndroidX.Fragment.App;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace AndroidX.AppCompat.App
{
    [Register("androidx/appcompat/app/AppCompatActivity")]
    public class AppCompatActivity : FragmentActivity
    {
        // The toolbar's navigation button then acts as the action bar's home button (OnOptionsItemSelected with Android.Resource.Id.Home).
        public void SetSupportActionBar(Toolbar toolbar) => toolbar?.SetActionBarOwner(this);
    }

    public class AppCompatDialog : Dialog
    {
        public AppCompatDialog(Context context) : base(context)
        {
        }
    }

    [Register("androidx/appcompat/app/AlertDialog")]
    public class AlertDialog : AppCompatDialog
    {
        internal AlertDialog(Context context) : base(context)
        {
        }

        public class Builder : Java.Lang.Object
        {
            private readonly AlertParams _params;

            public Builder(Context context)
            {
                _params = new AlertParams(context);
            }

            public Builder SetTitle(string title)
            {
                _params.Title = title;
                return this;
            }

            public Builder SetMessage(string message)
            {
                _params.Message = message;
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                _params.Buttons[0] = (text, handler);
                return this;
            }

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                _params.Buttons[1] = (text, handler);
                return this;
            }

            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                _params.Buttons[2] = (text, handler);
                return this;
            }

            public Builder SetOnDismissListener(IDialogInterfaceOnDismissListener onDismissListener)
            {
                _params.DismissListener = onDismissListener;
                return this;
            }

            public AlertDialog Create() => _params.Apply(new AlertDialog(_params.Context));
        }
    }
}
