// Stand-in for Android.App's Dialog and AlertDialog: a shown dialog is listed for the device; a button runs its handler and dismisses it.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Looper = Android.OS.Looper;

namespace Android.App
{
    [Register("android/app/Dialog")]
    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        // The dialogs on screen, oldest first (UI thread only).
        internal static readonly List<Dialog> Showing = new List<Dialog>();
        private IDialogInterfaceOnDismissListener _dismissListener;

        public Dialog(Context context) : this(context, 0)
        {
        }

        /// <summary>
        /// The theme id is ignored here, while Android styles the dialog with it.
        /// </summary>
        public Dialog(Context context, int themeResId)
        {
            Context = context;
            Window = new Window(context);
        }

        public Context Context { get; }

        public Window Window { get; }

        public bool IsShowing { get; private set; }

        // The activity the dialog belongs to (it closes with it).
        public Activity OwnerActivity => Context as Activity;

        /// <summary>
        /// Always true here; Android returns whether the feature is supported, and throws once
        /// content has been set.
        /// </summary>
        public bool RequestWindowFeature(int featureId) => true;

        public void SetContentView(int layoutResID) => Window.SetContentView(Context, layoutResID);

        public void SetContentView(View view) => Window.SetContentView(view);

        /// <summary>
        /// Empty here; on Android it sets whether a touch outside the dialog's window cancels it.
        /// </summary>
        public void SetCanceledOnTouchOutside(bool cancel)
        {
        }

        public View FindViewById(int id) => Window.FindViewById(id);

        public T FindViewById<T>(int id) where T : View => (T)Window.FindViewById(id);

        public void SetOnDismissListener(IDialogInterfaceOnDismissListener listener) => _dismissListener = listener;

        public virtual void Show()
        {
            if (IsShowing)
            {
                return;
            }
            IsShowing = true;
            Showing.Add(this);
        }

        // As on Android, the dismiss listener runs on the next turn of the main looper.
        public void Dismiss()
        {
            if (!IsShowing)
            {
                return;
            }
            IsShowing = false;
            Showing.Remove(this);
            var listener = _dismissListener;
            if (listener != null)
            {
                Looper.MainLooper.Post(() => listener.OnDismiss(this));
            }
        }

        /// <summary>
        /// Android's Cancel also notifies a cancel listener before dismissing; this stub only
        /// dismisses.
        /// </summary>
        public void Cancel() => Dismiss();

        // An activity's dialogs go when it is destroyed (Android reports them as leaked windows).
        internal static void CloseAllOf(Activity activity)
        {
            foreach (var dialog in Showing.ToArray())
            {
                if (dialog.OwnerActivity == activity)
                {
                    dialog.IsShowing = false;
                    Showing.Remove(dialog);
                }
            }
        }
    }

    [Register("android/app/AlertDialog")]
    public class AlertDialog : Dialog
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

            public AlertDialog Create() => _params.Apply(new AlertDialog(_params.Context));
        }
    }

    // What an alert dialog builder collects, and the content it makes: title, message and the positive, negative and neutral buttons.
    internal sealed class AlertParams
    {
        public const int ButtonPositive = -1;
        public const int ButtonNegative = -2;
        public const int ButtonNeutral = -3;

        public AlertParams(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public string Title { get; set; }

        public string Message { get; set; }

        public (string Text, EventHandler<DialogClickEventArgs> Handler)[] Buttons { get; } = new (string, EventHandler<DialogClickEventArgs>)[3];

        public IDialogInterfaceOnDismissListener DismissListener { get; set; }

        public T Apply<T>(T dialog) where T : Dialog
        {
            var content = new LinearLayout(Context);
            content.AddView(new TextView(Context) { Id = Android.Resource.Id.Title, Text = Title, Visibility = Title == null ? ViewStates.Gone : ViewStates.Visible });
            content.AddView(new TextView(Context) { Id = Android.Resource.Id.Message, Text = Message, Visibility = Message == null ? ViewStates.Gone : ViewStates.Visible });
            int[] ids = { Android.Resource.Id.Button1, Android.Resource.Id.Button2, Android.Resource.Id.Button3 };
            int[] which = { ButtonPositive, ButtonNegative, ButtonNeutral };
            for (var i = 0; i < 3; i++)
            {
                var button = new Button(Context) { Id = ids[i], Text = Buttons[i].Text, Visibility = Buttons[i].Text == null ? ViewStates.Gone : ViewStates.Visible };
                var (handler, whichButton) = (Buttons[i].Handler, which[i]);
                button.Click += (s, e) =>
                {
                    handler?.Invoke(dialog, new DialogClickEventArgs(whichButton));
                    dialog.Dismiss();
                };
                content.AddView(button);
            }
            dialog.SetContentView(content);
            dialog.SetOnDismissListener(DismissListener);
            return dialog;
        }
    }
}
