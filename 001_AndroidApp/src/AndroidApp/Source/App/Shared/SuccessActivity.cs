/*
 * Shows a success confirmation whose header, footer and OK-button texts come from the view model,
 * and whose OK handler also serves as the dismiss action. The launching intent supplies a
 * navigation source. The view model's dashboard event leads back to the dashboard, and partner
 * branding tints the toolbar. Subscriptions and the click handler are attached in OnStart and
 * removed in OnStop.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using AndroidApp.Source.Util;
using AndroidX.AppCompat.Widget;
using Autofac;
using Google.Android.Material.Button;
using Shared.Source.App.Base;
using Shared.Source.App.Shared;
using Shared.Source.Util;
using Shared.Source.Util.Extensions;
using System;
using System.Reactive.Disposables;

namespace AndroidApp.Source.App.Shared
{
    [Activity(Theme = "@style/SavingsRateTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class SuccessActivity : BaseSlideDownActivity
    {
        /// <summary>
        /// Public so launching code can put the navigation source under this key as an int.
        /// </summary>
        public static string SourceKey = "SourceKey";

        private readonly ILifetimeScope _scope;
        private SuccessViewModel _viewModel;
        private readonly CompositeDisposable _disposable = new CompositeDisposable();

        private Toolbar _toolbar;
        private AndroidX.AppCompat.Widget.AppCompatTextView _headerText;
        private AndroidX.AppCompat.Widget.AppCompatTextView _footerText;
        private MaterialButton _okButton;
        /// <summary>
        /// Stored as one delegate instance so OnStop unsubscribes exactly what OnStart subscribed.
        /// </summary>
        private readonly EventHandler _okButtonHandler;

        public SuccessActivity()
        {
            _scope = EmployeeMobileApp.Container.BeginLifetimeScope();

            _okButtonHandler = (obj, args) =>
            {
                _viewModel.HandleOkButtonPressed();
            };
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            _viewModel = _scope.Resolve<SuccessViewModel>();

            // Falls back to Unknown only when the intent or its extras are null; if extras exist
            // without this key, GetInt returns 0 and that value is cast instead.
            var source = (SuccessViewModel.NavigationSource)(this.Intent?.Extras?.GetInt(SourceKey) ?? (int)SuccessViewModel.NavigationSource.Unknown);
            // Set in OnCreate, before OnStart subscribes to the view model.
            _viewModel.SetNavigationSource(source);

            SetContentView(Resource.Layout.SuccessActivity);

            _toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            _toolbar.Title = SuccessViewModel.Title;
            SetSupportActionBar(_toolbar);

            SetUpViews();

            DismissAction = _viewModel.HandleOkButtonPressed;

            base.OnCreate(savedInstanceState);
        }

        protected override void OnResume()
        {
            _viewModel.ViewDidShow();

            base.OnResume();
        }

        protected override void OnStart()
        {
            base.OnStart();

            SubscribeToViewModel();

            // Attached on each OnStart and detached in OnStop, so presses are handled only while
            // the activity is started.
            _okButton.Click += _okButtonHandler;
        }

        protected override void OnStop()
        {
            _okButton.Click -= _okButtonHandler;

            _disposable.Clear();

            base.OnStop();
        }

        protected override void OnDestroy()
        {
            _scope.Dispose();
            base.OnDestroy();
        }

        private void SetUpViews()
        {
            _headerText = FindViewById<AndroidX.AppCompat.Widget.AppCompatTextView>(Resource.Id.headerText);
            _footerText = FindViewById<AndroidX.AppCompat.Widget.AppCompatTextView>(Resource.Id.footerText);

            _headerText.Text = SuccessViewModel.Header;
            _footerText.Text = SuccessViewModel.Footer;

            _okButton = FindViewById<MaterialButton>(Resource.Id.okButton);
            _okButton.Text = SuccessViewModel.OkButtonText;
        }

        private void SubscribeToViewModel()
        {
            _disposable.Add(_viewModel.NavToDashboardEvent.ObserveOnCurrentThread()
                .SafeSubscribe((_ => NavToDashboard())));

            _disposable.Add(_viewModel.PartnerBrand.ObserveOnCurrentThread().SafeSubscribe(
               (IBrand branding) =>
               {
                   // Only the concrete Brand type is applied; any other IBrand value, or null,
                   // leaves the toolbar unchanged.
                   if (!(branding is Source.Util.BrandingHelper.Brand brand))
                   {
                       return;
                   }
                   SetBranding(_toolbar, brand);
               }));
        }

        private void NavToDashboard()
        {
            BaseNavBarActivity.Navigate(this, global::Shared.Source.App.Base.NavigationDestinations.Dashboard);
        }
    }
}
