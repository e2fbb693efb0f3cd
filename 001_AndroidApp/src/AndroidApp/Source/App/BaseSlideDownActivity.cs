/*
 * Base activity for screens that close by sliding down. The back button and the toolbar home
 * button both run DismissAction, which a subclass sets. NavigateBack finishes the screen with a
 * slide-down animation. It also tints the status bar and toolbar from a brand, hides the soft
 * keyboard, clears focus, and sets text on text views found by id.
 */
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Views;
using Android.Widget;
using static AndroidApp.Source.Util.BrandingHelper;
using AndroidX.AppCompat.Widget;
using AndroidX.Browser.CustomTabs;
using Google.Android.Material.Dialog;
using System;
using Android.OS;
using AndroidX.AppCompat.App;
using Android.Content;
using AndroidApp.Source.Util.Listeners;
using Android.Graphics;
using Android.Views.InputMethods;
using Shared.Source.Util;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace AndroidApp.Source.App
{
    public class BaseSlideDownActivity : AppCompatActivity
    {
        /// <summary>
        /// Both back press and toolbar home run this action; while it is null, both presses do
        /// nothing.
        /// </summary>
        protected Action DismissAction;
        /// <summary>
        /// Base back handling is not called, so the screen only closes if DismissAction leads to
        /// it.
        /// </summary>
        public override void OnBackPressed()
        {
            DismissAction?.Invoke();
        }

        #region Navigation

        protected virtual void NavigateBack()
        {
            // The incoming screen stays still (no_motion) while this one leaves with slide_down.
            OverridePendingTransition(Resource.Animation.no_motion, Resource.Animation.slide_down);
            Finish();
        }

        #endregion

        #region Branding

        protected virtual Brand SetBranding(Toolbar toolBar, IBrand iBrand)
        {
            // Only a concrete Brand carries colour resource ids. Any other IBrand, or null, leaves
            // every colour unchanged and returns null.
            if (!(iBrand is Brand brand)) { return null; }

            //status bar
            Window.SetStatusBarColor(new Color(GetColor(brand.ColorResourceDark)));
            //toolbar
            toolBar.SetBackgroundColor(new Color(GetColor(brand.ColorResource)));
            toolBar.SetTitleTextColor(GetColor(brand.TextColor));
            // NavigationIcon is null when the toolbar has no icon, so tinting is skipped then.
            toolBar.NavigationIcon?.SetColorFilter(new Color(GetColor(brand.TextColor)), PorterDuff.Mode.SrcAtop);
            
            return brand;
        }

        #endregion

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                // The toolbar home/up button goes to DismissAction like back press, and other
                // items fall through to base handling.
                case Android.Resource.Id.Home:
                    DismissAction?.Invoke();
                    return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        public void HideKeyboard(View view)
        {
            var inputManager = (InputMethodManager)GetSystemService(InputMethodService);
            inputManager.HideSoftInputFromWindow(view.WindowToken, HideSoftInputFlags.None);
        }

        public void ClearFocus()
        {
            CurrentFocus?.ClearFocus();
        }


        protected void SetTextViewText(int id, string text)
        {
            var view = FindViewById<AppCompatTextView>(id);
            // A missing view is ignored rather than throwing, and the Spannable overload below
            // does the same.
            if (view == null) { return; }

            view.Text = text;
        }

        protected void SetTextViewText(int id, SpannableString text)
        {
            var view = FindViewById<AppCompatTextView>(id);
            if (view != null)
            {
                view.SetText(text, TextView.BufferType.Spannable);
            }
        }

    }
}
