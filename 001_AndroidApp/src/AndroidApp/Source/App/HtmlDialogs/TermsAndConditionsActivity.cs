/*
 * Portrait-only HTML dialog activity that resolves TermsAndConditionsViewModel before running the
 * base OnCreate.
 */
using Android.App;
using Shared.Source.App.HtmlDialogs;

namespace AndroidApp.Source.App.Dashboard
{
    [Activity(ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class TermsAndConditionsActivity : HtmlDialogActivity
    {
        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            ResolveViewModel<TermsAndConditionsViewModel>();
            base.OnCreate(savedInstanceState);
        }
    }
}
