/*
 * Reuses HtmlDialogActivity for its content, resolving WhyMixMattersViewModel before the base
 * OnCreate runs so that view model is already in place during base setup.
 */
using Android.App;
using AndroidApp.Source.App.AssetAllocation;
using Shared.Source.App.HtmlDialogs;

namespace AndroidApp.Source.App.AssetAllocation
{
    [Activity(ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class WhyMixMattersActivity : HtmlDialogActivity
    {
        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            ResolveViewModel<WhyMixMattersViewModel>();
            base.OnCreate(savedInstanceState);
        }
    }
}
