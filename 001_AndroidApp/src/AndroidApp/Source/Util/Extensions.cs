/*
 * Extension helpers for Android UI work. They build alert dialogs from AlertViewData with
 * Action-based buttons and subscribe to an observable only until an activity is finishing. They
 * open a URI in a Custom Tab or a plain view intent, show the soft keyboard, and fade views in or
 * out. The fade helpers animate alpha and set Visibility only in the animation's end callback.
 * PresentAlertDialog adds a button only when its text is non-null and wraps the dismissal action
 * in a private Java listener.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Views;
using Android.Views.Animations;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidApp.Source.Util.Listeners;
using AndroidX.AppCompat.App;
using AndroidX.Browser.CustomTabs;
using AndroidX.Core.Text;
using Shared.Source.App.Base;
using static Shared.Source.GraphQL.AppModels.DashboardModel;
using Shared.Source.Util.Extensions;
using System.Reactive.Linq;

namespace AndroidApp.Source.Util
{
    internal static class Extensions
    {
        /// <summary>
        /// Milliseconds, since it is assigned to Animation.Duration.
        /// </summary>
        private const int DefaultAlphaAnimationsDuration = 200;
        
        /// <summary>
        /// PresentAlertDialog calls this after Create and before Show; it returns the same dialog
        /// so the call can be chained.
        /// </summary>
        public static AlertDialog SetContentDescription(this AlertDialog dialog, string content)
        {
             dialog.FindViewById<View>(Android.Resource.Id.Content).ContentDescription = content;

            return dialog;
        }
        
        /// <summary>
        /// This and the two overloads below adapt a plain Action to the builder's event-handler
        /// overload; a null Action makes the button do nothing beyond the builder's default
        /// behavior. Each returns the builder for chaining.
        /// </summary>
        public static AlertDialog.Builder SetNeutralButton(this AlertDialog.Builder builder, string msg, Action act)
        {
            builder.SetNeutralButton(msg, (sender, args) =>
            {
                act?.Invoke();
            });

            return builder;
        }
        
        public static AlertDialog.Builder SetPositiveButton(this AlertDialog.Builder builder, string msg, Action act)
        {
            builder.SetPositiveButton(msg, (sender, args) =>
            {
                act?.Invoke();
            });

            return builder;
        }
        
        public static AlertDialog.Builder SetNegativeButton(this AlertDialog.Builder builder, string msg, Action act)
        {
            builder.SetNegativeButton(msg, (sender, args) =>
            {
                act?.Invoke();
            });

            return builder;
        }

        public static void PresentAlertDialog(this Context context, AlertViewData data)
        {
            var builder = new AlertDialog.Builder(context)
                .SetTitle(data.Title)
                .SetMessage(data.Message);

            // Each of the three buttons is added only when its text is non-null; its action may
            // still be null and is then skipped on tap.
            if (data.CancelButtonText != null)
            {
                builder.SetNegativeButton(data.CancelButtonText, (c, ev) => { data.CancelButtonAction?.Invoke(); });
            }

            if (data.PrimaryButtonText != null)
            {
                builder.SetPositiveButton(data.PrimaryButtonText, (c, ev) => { data.PrimaryButtonAction?.Invoke(); });
            }

            if (data.SecondaryButtonText != null)
            {
                builder.SetNeutralButton(data.SecondaryButtonText,
                    (c, ev) => { data.SecondaryButtonAction?.Invoke(); });
            }

            // A dismiss listener is attached only when an action exists, so without one dismissal
            // triggers no callback from here.
            if (data.DismissalAction is not null)
            {
                var dismissCallback = new DismissDelegateListener(data.DismissalAction);
                builder.SetOnDismissListener(dismissCallback);
            }
            // The AutomationIdentifier becomes the content view's content description before the
            // dialog is shown.
            var dialog = builder.Create().SetContentDescription(data.AutomationIdentifier);
            dialog.Show();
        }
        
        public static IDisposable SubscribeUntilNavigate<T>(this IObservable<T> source, Action<T> onNext, Android.App.Activity activity)
        {
            // TakeWhile checks IsFinishing on each emission. The first value that arrives while
            // the activity is finishing is dropped and the sequence completes, so a source that
            // never emits again stays subscribed until the returned handle is disposed.
            return source.TakeWhile(_ => !activity.IsFinishing).SafeSubscribe(onNext);
        }

        /// <summary>
        /// Uses a Custom Tab when CustomTabsHelper finds a package that supports it, tinting the
        /// toolbar with the given color resource. Otherwise it falls back to a generic view intent
        /// for the same URI.
        /// </summary>
        public static void LaunchChromeCustomTab(this Context context, Uri uri, int brandColorId = Resource.Color.brand_distribution)
        {
            var packageName = CustomTabsHelper.GetPackageNameToUse(context);
            if (packageName != null)
            {
                var customTabsIntentBuilder = new CustomTabsIntent.Builder();
                customTabsIntentBuilder.SetToolbarColor(context.GetColor(brandColorId));
                var customTabsIntent = customTabsIntentBuilder.Build();
                // Pinning the package makes the intent open in the package found above rather than
                // in any handler.
                customTabsIntent.Intent.SetPackage(packageName);
                var androidUri = Android.Net.Uri.Parse(uri.ToString());
                customTabsIntent.LaunchUrl(context, androidUri);
                return;
            }

            var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(uri.ToString()));
            context.StartActivity(intent);
        }
        
        public static void FocusAndShowKeyboard(this View view)
        {
            view.RequestFocus();
            var imm = (InputMethodManager)view.Context.GetSystemService(Context.InputMethodService);
            // Focus is requested first so the view that should take the input is focused when the
            // keyboard is asked for.
            imm.ShowSoftInput(view, ShowFlags.Implicit);
        }

        public static void FadeViewIn(this View v, long duration = DefaultAlphaAnimationsDuration)
        {
            v.FadeViewState(ViewStates.Visible, duration);
        }
        
        public static void FadeViewOut(this View v, long duration = DefaultAlphaAnimationsDuration)
        {
            v.FadeViewState(ViewStates.Invisible, duration);
        }
        
        private static void FadeViewState(this View v, ViewStates visibility, long duration = DefaultAlphaAnimationsDuration)
        {
            // Visible animates alpha 0 to 1; any other visibility animates 1 to 0.
            var animation = visibility == ViewStates.Visible ?  new AlphaAnimation(0.0f, 1.0f) : new AlphaAnimation(1.0f, 0.0f);;                
            animation.Duration = duration;
            // FillAfter keeps the final alpha once the animation ends, so a faded-out view does
            // not flash back to full opacity before Visibility is applied.
            animation.FillAfter = true;
            animation.SetAnimationListener(new AnimationListener(onEnd: ()=>
            {
                // Visibility changes only when the animation ends, so a view fading out stays in
                // its current state for the whole duration.
                v.Visibility = visibility;
            }));
            v.StartAnimation(animation);
        }
        
        public static void SetText(this TextView view, string text) => view.Text = text;
        
        /// <summary>
        /// Dispose clears the callback, so the captured closure is released and a dismissal
        /// arriving after disposal does nothing.
        /// </summary>
        private class DismissDelegateListener : Java.Lang.Object, IDialogInterfaceOnDismissListener
        {
            private Action _callback;

            public DismissDelegateListener(Action callback)
            {
                _callback = callback;
            }

            protected override void Dispose(bool disposing)
            {
                _callback = null;
                base.Dispose(disposing);
            }

            public void OnDismiss(IDialogInterface dialog)
            {
                _callback?.Invoke();
            }
        }
    }
}
