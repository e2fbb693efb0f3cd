/*
 * Portrait-locked HTML dialog activity that resolves a RateOfReturnViewModel before running the
 * base class's OnCreate.
 */
using Android.App;
using Android.Content.PM;
using Shared.Source.App.RateOfReturn;

namespace AndroidApp.Source.App.Dashboard.CardItems
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class RateOfReturnDetailActivity : HtmlDialogActivity
    {
        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            ResolveViewModel<RateOfReturnViewModel>();
            base.OnCreate(savedInstanceState);
        }
    }
}
