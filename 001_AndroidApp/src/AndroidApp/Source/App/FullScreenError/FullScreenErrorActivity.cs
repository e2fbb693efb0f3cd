/*
 * Shows a full-screen error page with retry and logout buttons that forward to a view model
 * resolved from the activity's own lifetime scope, which answers with navigation events and an
 * in-progress flag. Button handlers and Rx subscriptions are attached in OnStart and removed in
 * OnStop, so they exist only while the activity is started, and the scope is disposed in
 * OnDestroy. Every navigation event finishes the activity, after first starting the plan picker or
 * returning to the dashboard where the event asks for it.
 */
using System.Reactive.Disposables;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using AndroidApp.Source.App.Login;
using AndroidApp.Source.App.PlanPicker;
using AndroidX.AppCompat.App;
using Autofac;
using Shared.Source.App.Base;
using Shared.Source.App.FullScreenError;
using Shared.Source.App.Login;
using Shared.Source.App.PlanPicker;
using Shared.Source.Util.Extensions;
using System;

namespace AndroidApp.Source.App.FullScreenError
{
    [Activity(Theme = "@style/FullScreenError" ,ScreenOrientation = ScreenOrientation.Portrait)]

    public class FullScreenErrorActivity : AppCompatActivity
    {
        private ILifetimeScope _scope;

        /// <summary>
        /// Holds the OnStart subscriptions; Clear in OnStop disposes them but leaves the container
        /// usable for the next OnStart.
        /// </summary>
        CompositeDisposable _disposable = new CompositeDisposable();

        private readonly FullScreenErrorViewModel _viewModel;

        /// <summary>
        /// Kept as fields so the exact delegate instances added in OnStart can be removed in
        /// OnStop; a new lambda there would not match and the old handler would stay attached.
        /// </summary>
        private readonly EventHandler _retryButtonHandler;
        private readonly EventHandler _logoutButtonHandler;

        private Button _retryButton;
        private Button _logoutButton;

        public FullScreenErrorActivity()
        {
            _scope = EmployeeMobileApp.Container.BeginLifetimeScope();
            // Resolved in the constructor, so the view model exists before OnCreate and is
            // disposed with this activity's scope.
            _viewModel = _scope.Resolve<FullScreenErrorViewModel>();

            _retryButtonHandler = (sender, args) => _viewModel.RetryGetDashboardData();
            _logoutButtonHandler = (sender, args) => _viewModel.HandleLogoutButtonPressed();
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            SetContentView(Resource.Layout.fullscreen_error_activity);

            // The button fields are assigned here; OnStart and OnStop dereference them, so
            // SetupViews must run before either.
            SetupViews();

            base.OnCreate(savedInstanceState);
        }

        protected override void OnStart()
        {
            base.OnStart();

            _retryButton.Click += _retryButtonHandler;
            _logoutButton.Click += _logoutButtonHandler;

            _viewModel.NavEvent.ObserveOnCurrentThread()
                .SafeSubscribe(HandleNavEvent)
                .AddToCompositeDisposable(_disposable);

            _viewModel.ApiCallInProgress.SafeSubscribe(
                inProgress =>
                {
                    // While a call runs the retry button is dimmed to 40% opacity and disabled,
                    // which blocks repeated retries; it returns to full opacity and enabled when
                    // the flag turns false.
                    _retryButton.Alpha = inProgress ? 0.4f : 1f;
                    _retryButton.Enabled = !inProgress;
                })
                .AddToCompositeDisposable(_disposable);
        }

        protected override void OnDestroy()
        {
            _scope.Dispose();
            base.OnDestroy();
        }

        protected override void OnStop()
        {
            _disposable.Clear();
            ClearUserActionHandlers();
            base.OnStop();
        }

        private void SetupViews()
        {
            var titleView = FindViewById<TextView>(Resource.Id.TitleAccessibilityHeading);
            var subtitleView = FindViewById<TextView>(Resource.Id.fullscreen_error_text);
            _retryButton = FindViewById<Button>(Resource.Id.fullscreen_error_retry_button);
            _logoutButton = FindViewById<Button>(Resource.Id.fullscreen_error_logout_button);

            // Texts come from static members of the view model, so they are set once and need no
            // subscription.
            titleView.Text = FullScreenErrorViewModel.Title;
            subtitleView.Text = FullScreenErrorViewModel.Subtitle;
            _retryButton.Text = FullScreenErrorViewModel.RetryButtonTitle;
            _logoutButton.Text = FullScreenErrorViewModel.LogoutButtonTitle;
        }

        private void ClearUserActionHandlers()
        {
            _retryButton.Click -= _retryButtonHandler;
            _logoutButton.Click -= _logoutButtonHandler;
        }

        private void HandleNavEvent(FullScreenErrorViewModel.NavigationEvents navEvent)
        {
            switch (navEvent)
            {
                case FullScreenErrorViewModel.NavigationEvents.ToPlanPicker:
                    var intent = new Intent(Application.Context, typeof(PlanPickerActivity));
                    StartActivity(intent);
                    break;
                case FullScreenErrorViewModel.NavigationEvents.ToDashboard:
                   ReturnToDashboard();
                    break;
                default:
                    break;
            }
            // Runs after every event, including values that hit the default branch, so the error
            // page never stays open after any navigation event.
            Finish();
        }

        private void ReturnToDashboard()
        {
            BaseNavBarActivity.Navigate(this, NavigationDestinations.Dashboard);
        }
    }
}
