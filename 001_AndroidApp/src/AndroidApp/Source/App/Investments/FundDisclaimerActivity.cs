/*
 * Two otherwise identical dialog activities, each paired with its own view model type, read HTML
 * passed in the starting intent under HtmlTextKey. Each hands that HTML to its resolved view model
 * before base.OnCreate runs.
 */
using Android.App;
using Android.OS;
using Shared.Source.App.HtmlDialogs;


namespace AndroidApp.Source.App.Investments
{
    [Activity(ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class FundDisclaimerActivity_Old : HtmlDialogActivity
    {
        public const string HtmlTextKey = "HtmlTextKey";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // The starting intent must carry extras; without them Extras is null and this line
            // throws. If the resolved view model is not the expected type, SetHtml is skipped.
            string htmlText = Intent.Extras.GetString(HtmlTextKey);
            ResolveViewModel<FundDisclaimerViewModel_Old>();
            (ViewModel as FundDisclaimerViewModel_Old)?.SetHtml(htmlText);

            base.OnCreate(savedInstanceState);
        }
    }

    [Activity(ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class FundDisclaimerActivity : HtmlDialogActivity
    {
        public const string HtmlTextKey = "HtmlTextKey";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            string htmlText = Intent.Extras.GetString(HtmlTextKey);
            ResolveViewModel<FundDisclaimerViewModel>();
            (ViewModel as FundDisclaimerViewModel)?.SetHtml(htmlText);

            base.OnCreate(savedInstanceState);
        }
    }
}
