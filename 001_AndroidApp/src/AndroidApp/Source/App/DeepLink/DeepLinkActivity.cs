using Android.App;
using Android.Content;
using AndroidApp.Source.App.Login;
using AndroidApp.Source.App.PlanPicker;
using Autofac;
using Shared.Source.Platform.DeepLinks;
using Shared.Source.Util.Extensions;

namespace AndroidApp.Source.App.DeepLink
{
    [Activity(LaunchMode = global::Android.Content.PM.LaunchMode.SingleTask,
        ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait)]
    [IntentFilter(
        new[] {"android.intent.action.VIEW"},
        Categories = new[] {"android.intent.category.DEFAULT", "android.intent.category.BROWSABLE"},
        DataScheme = "employeemobileapp",
        DataHost = "login"
    )]
    public class DeepLinkActivity : Activity
    {
        private readonly IDeepLinkParser _parser;

        public DeepLinkActivity()
        {
            _parser = EmployeeMobileApp.Container.Resolve<IDeepLinkParser>();

            _parser.DeepLinkDataReceived
                .ObserveOnCurrentThread()
                .SafeSubscribe(OnDeepLinkDataReceived);
        }

        protected override void OnCreate(global::Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // With no intent or no data URI the chain yields null, nothing is parsed and the
            // activity stays open without navigating.
            var url = Intent?.Data?.ToString();
            if (url != null)
            {
                _parser.ParseUrl(url);
            }
        }

        private void OnDeepLinkDataReceived(IDeepLinkData data)
        {
            switch (data)
            {
                case LoginDeepLinkData _:
                {
                    var loginIntent = new Intent(this, typeof(LoginActivity));
                    // ClearTop with SingleTop reuses a LoginActivity already in the task and drops
                    // the activities above it, instead of stacking a new login screen.
                    loginIntent.AddFlags(ActivityFlags.ClearTop |
                                         ActivityFlags.SingleTop);
                    StartActivity(loginIntent);
                    // Finish is called only for login data; any other IDeepLinkData type falls
                    // through the switch and this activity stays open.
                    Finish();

                    break;
                }
            }
        }
    }
}
