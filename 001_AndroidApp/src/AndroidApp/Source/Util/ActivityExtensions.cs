/*
 * Extension methods on Activity for navigation and popups. Two overloads start an activity with a
 * slide-up-from-bottom transition, and a third method shows a full-width dismissible dialog that
 * renders a given HTML string in a WebView.
 */
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Webkit;
using AndroidApp.Source.Util.Listeners;
using AndroidX.AppCompat.Widget;
using Shared.Source.Util.Extensions;
using static Shared.Source.App.AssetAllocation.CurrentInvestmentsViewModel;

namespace AndroidApp.Source.Util
{
    public static class ActivityExtensions
    {
        public static void NavToSlideUpActivity<T>(this Activity activity) where T : Activity
        {
            // The intent is built from the application context, but it is started through the
            // calling activity.
            var intent = new Intent(Application.Context, typeof(T));
            activity.StartActivity(intent);
            // OverridePendingTransition must follow StartActivity so that it applies to this
            // transition.
            activity.OverridePendingTransition(Resource.Animation.enter_from_bottom, Resource.Animation.exit_to_bottom);
        }

        /// <summary>
        /// Overload for callers that need a prebuilt intent, for example one carrying extras.
        /// </summary>
        public static void NavToSlideUpActivity(this Activity activity, Intent intent)
        {
            activity.StartActivity(intent);
            activity.OverridePendingTransition(Resource.Animation.enter_from_bottom, Resource.Animation.exit_to_bottom);
        }

        public static void ShowPopoverDialog(this Activity activity, string html)
        {
            var dialog = new Dialog(activity, Android.Resource.Style.ThemeDialog);
            dialog.RequestWindowFeature(1);
            dialog.SetContentView(Resource.Layout.popover);
            // Tapping outside the dialog dismisses it, in addition to the close button.
            dialog.SetCanceledOnTouchOutside(true);
            dialog.Window.Let(w =>
            {
                w.Attributes.Let(it => it.Width = ViewGroup.LayoutParams.MatchParent);
                // Falls back to 0 padding when Resources is null; the float dimension is truncated
                // by the int cast below.
                var padding = activity.Resources?.GetDimension(Resource.Dimension.investments_popover_padding) ?? 0;
                var background = new ColorDrawable(Android.Graphics.Color.Transparent);
                // The transparent inset leaves the padding as an empty margin around the
                // full-width dialog content.
                var inset = new InsetDrawable(background, (int) padding);
                w.SetBackgroundDrawable(inset);
            });

            var popoverCloseButton = dialog.FindViewById<AppCompatImageButton>(Resource.Id.popover_close);
            popoverCloseButton?.SetOnClickListener(new ViewClickListener(() => dialog.Dismiss()));
            // The label comes from the static import of CurrentInvestmentsViewModel.
            popoverCloseButton.Let(it => it.ContentDescription = PopoverCloseButtonAccessibilityLabel);

            var webView = dialog.FindViewById<WebView>(Resource.Id.popover_webview);
            // The HTML loads with no base URL and is read as UTF-8.
            webView?.LoadDataWithBaseURL(null, html, "text/html; charset=utf-8", "utf-8", null);
            dialog.Show();
        }
    }
}
