/*
 * Base class for fragments shown inside BaseNavBarActivity. The activity calls the virtual tab
 * hooks and SubscribeToNavEvent when it makes a fragment current; by default they do nothing until
 * a subclass overrides them. Back presses run DismissAction, which subclasses set. Because the
 * activity stacks fragments, pause and resume toggle accessibility so screen readers focus the
 * visible one. The remaining members are view helpers for branding, text and the keyboard.
 */
using System.Reactive.Disposables;
using Android.Graphics;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Fragment.App;
using Shared.Source.App.Base;
using Shared.Source.Util;
using Action = System.Action;
using Brand = AndroidApp.Source.Util.BrandingHelper.Brand;
using Fragment = AndroidX.Fragment.App.Fragment;
using View = Android.Views.View;

namespace AndroidApp.Source.App
{
    public class BaseNavBarFragment : Fragment
    {
        /// <summary>
        /// Left null unless a subclass sets it; while null, back presses on this fragment do
        /// nothing.
        /// </summary>
        protected Action DismissAction;

        public virtual void OnDashboardNavButtonPressed()
        {
        }

        public virtual void OnInvestmentsNavButtonPressed()
        {
        }

        public virtual void OnPlanningNavButtonPressed()
        {
        }

        /// <summary>
        /// Overrides should add their subscriptions to the given disposable, because the activity
        /// disposes it when another fragment becomes current.
        /// </summary>
        public virtual void SubscribeToNavEvent(CompositeDisposable disposable, System.Action<NavigationViewModel.NavigationEventData> nav)
        {
        }

        public override void OnPause()
        {
            base.OnPause();
            View.ImportantForAccessibility = ImportantForAccessibility.No;
        }

        public override void OnResume()
        {
            base.OnResume();
            View.ImportantForAccessibility = ImportantForAccessibility.Yes;
            // Moves screen-reader focus to this fragment's view when it becomes visible again.
            View.PerformAccessibilityAction(global::Android.Views.Accessibility.Action.AccessibilityFocus, null);
        }

        /// <summary>
        /// Returns null when detached from an activity or when the brand is not the Android Brand
        /// type. In that case the toolbar and status bar keep their colours.
        /// </summary>
        protected virtual Brand SetBranding(AndroidX.AppCompat.Widget.Toolbar toolBar, IBrand iBrand)
        {
            var activity = Activity;
            if (activity == null) return null;

            if (iBrand is not Brand brand) return null;

            var darkColor= new Color(activity.GetColor(brand.ColorResourceDark));
            var brandColor = new Color(activity.GetColor(brand.ColorResource));
            var textColor = activity.GetColor(brand.TextColor);

            activity.Window?.SetStatusBarColor(darkColor);
            toolBar.SetBackgroundColor(brandColor);
            toolBar.SetTitleTextColor(textColor);
            toolBar.NavigationIcon?.SetColorFilter(new Color(textColor), PorterDuff.Mode.SrcAtop);

            return brand;
        }

        public void OnBackPressed()
        {
            DismissAction?.Invoke();
        }

        protected void SetTextViewText(int id, string text)
        {
            // Searches the whole activity layout, not just this fragment's view; a missing id is
            // ignored.
            var view = Activity.FindViewById<AppCompatTextView>(id);
            if (view == null) return;
            view.Text = text;
        }

        protected void SetTextViewText(int id, SpannableString text)
        {
            var textView = Activity.FindViewById<AppCompatTextView>(id);

            textView?.SetText(text, TextView.BufferType.Spannable);
        }

        public void HideKeyboard(View view)
        {
            // Hides the soft keyboard for the window that holds the given view.
            var keyboard = Activity.GetSystemService(global::Android.Content.Context.InputMethodService) as global::Android.Views.InputMethods.InputMethodManager;
            keyboard.HideSoftInputFromWindow(view.WindowToken, global::Android.Views.InputMethods.HideSoftInputFlags.None);
        }
    }
}
