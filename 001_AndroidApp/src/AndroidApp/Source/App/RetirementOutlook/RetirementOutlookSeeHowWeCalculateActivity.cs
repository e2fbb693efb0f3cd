/*
 * Shows the retirement outlook "how we calculate" content as an HTML dialog: OnCreate resolves its
 * view model through the base class before running the base OnCreate.
 */
using Android.App;
using Android.OS;
using Shared.Source.App.HtmlDialogs;

namespace AndroidApp.Source.App.RetirementOutlook
{
    [Activity(ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class RetirementOutlookSeeHowWeCalculateActivity : HtmlDialogActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            ResolveViewModel<RetirementOutlookHowWeCalculateViewModel>();
            base.OnCreate(savedInstanceState);
        }

    }
}
