/*
 * Opens a portrait HTML dialog for vested balance definitions; its only work is choosing
 * VestedBalanceDefinitionsViewModel through ResolveViewModel before base.OnCreate runs the shared
 * dialog setup.
 */
using Android.App;
using Shared.Source.App.HtmlDialogs;
using Shared.Source.App.VestedBalance;

namespace AndroidApp.Source.App.Investments
{
    [Activity(ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class VestedBalanceInfoActivity : HtmlDialogActivity
    {
        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            ResolveViewModel<VestedBalanceDefinitionsViewModel>();
            base.OnCreate(savedInstanceState);
        }
    }
}
