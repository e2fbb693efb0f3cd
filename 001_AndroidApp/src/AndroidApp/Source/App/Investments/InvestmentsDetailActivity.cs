/*
 * Shows the detail screen for one investment. The investment id comes in as an intent extra and is
 * passed to a view model resolved from a lifetime scope that belongs to this activity. That view
 * model also serves as the data source for the row adapter. Subscriptions to the view model's
 * streams are made in OnStart and cleared in OnStop, so the views only get updates while the
 * screen is started. A data update shows the list and hides the error label, and an error does the
 * reverse.
 */
using System.Reactive.Disposables;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using AndroidApp.Source.Util;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using Autofac;
using Shared.Source.App.Investments.Old;
using Shared.Source.Util;
using Shared.Source.Util.Extensions;

namespace AndroidApp.Source.App.Investments
{
    [Android.App.Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class InvestmentsDetailActivity : BaseSlideDownActivity
    {
        /// <summary>
        /// Cleared in OnStop rather than disposed, so the same composite can take the new
        /// subscriptions on the next OnStart.
        /// </summary>
        private readonly CompositeDisposable _disposable = new CompositeDisposable();
        /// <summary>
        /// Extra key that GetIntent writes and OnCreate reads.
        /// </summary>
        public const string InvestmentId = "investment_id";

        private InvestmentsDetailViewModel _viewModel;
        private Toolbar _toolbar;
        private AppCompatTextView _balanceTextView;
        private AppCompatTextView _balanceDateTextView;
        private RecyclerView _contents;
        private InvestmentsDetailRecyclerAdapter _adapter;
        private Android.Views.View _scrollView;
        private AppCompatTextView _error;

        /// <summary>
        /// Created when the activity is constructed and disposed in OnDestroy, so the resolved view
        /// model lives for the whole activity lifetime.
        /// </summary>
        private readonly ILifetimeScope _scope;

        public static Intent GetIntent(string investmentId)
        {
            // Uses the application context, so a caller can build the intent without an activity
            // instance.
            var intent = new Intent(Android.App.Application.Context, typeof(InvestmentsDetailActivity));
            intent.PutExtra(InvestmentId, investmentId);
            return intent;
        }

        public InvestmentsDetailActivity()
        {
            _scope = EmployeeMobileApp.Container.BeginLifetimeScope();
        }

        /// <summary>
        /// base.OnCreate runs last, after the layout, toolbar, adapter and DismissAction are all in
        /// place.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            SetContentView(Resource.Layout.investments_detail_activity);

            _viewModel = _scope.Resolve<InvestmentsDetailViewModel>();

            // A missing extra yields null, which is passed to the view model unchanged.
            var investmentId = Intent.GetStringExtra(InvestmentId);
            _viewModel.SetSelectedInvestmentId(investmentId);

            _toolbar = FindViewById<Toolbar>(Resource.Id.slide_toolbar);
            _toolbar.Title = _viewModel.ToolbarTitle;
            _toolbar.SetNavigationIcon(Resource.Drawable.ic_close_x);
            _toolbar.NavigationContentDescription = _viewModel.BackButtonText;
            SetSupportActionBar(_toolbar);

            _balanceTextView = FindViewById<AppCompatTextView>(Resource.Id.investments_detail_balance);
            _balanceDateTextView = FindViewById<AppCompatTextView>(Resource.Id.investments_detail_date);

            _contents = FindViewById<RecyclerView>(Resource.Id.investments_detail_recyclerview);
            // The view model itself is the adapter's IListDataSource, so rows are read from it on
            // each bind.
            _adapter = new InvestmentsDetailRecyclerAdapter(_viewModel);
            _contents.SetAdapter(_adapter);
            _scrollView = FindViewById(Resource.Id.investments_detail_recyclerview_scrollview);
            _error = FindViewById<AppCompatTextView>(Resource.Id.investments_detail_error_message);

            DismissAction = _viewModel.HandleDismissAction;

            base.OnCreate(savedInstanceState);
        }

        protected override void OnResume()
        {
            base.OnResume();
            // OnStart comes before OnResume, so the subscriptions already exist when ViewDidShow
            // runs and anything it emits reaches the views.
            _viewModel.ViewDidShow();
        }

        protected override void OnStart()
        {
            base.OnStart();
            SubscribeToViewModel();
        }

        protected override void OnStop()
        {
            // Disposes every subscription before the activity stops, so the hidden activity's
            // views are not updated.
            _disposable.Clear();
            base.OnStop();
        }

        protected override void OnDestroy()
        {
            _scope.Dispose();
            base.OnDestroy();
        }

        private void SubscribeToViewModel()
        {
            // Each stream goes through ObserveOnCurrentThread and SafeSubscribe before touching
            // views, and each subscription is added to the composite that is cleared in OnStop.
            _disposable.Add(_viewModel.BalanceAmount
                .ObserveOnCurrentThread()
                .SafeSubscribe(it =>
                {
                    _balanceTextView.Text = it;
                })
            );

            _disposable.Add(_viewModel.BalanceDate
                .ObserveOnCurrentThread()
                .SafeSubscribe(it =>
                {
                    _balanceDateTextView.Text = it;
                })
            );

            _disposable.Add(_viewModel.DataUpdated
                .ObserveOnCurrentThread()
                .SafeSubscribe(_ =>
                {
                    // Reverses any earlier error state and then rebinds every row from the view
                    // model.
                    _error.Visibility = Android.Views.ViewStates.Gone;
                    _scrollView.Visibility = Android.Views.ViewStates.Visible;
                    _adapter.NotifyDataSetChanged();
                })
            );

            _disposable.Add(_viewModel.PartnerBrand
                .ObserveOnCurrentThread()
                .SafeSubscribe(brand => { SetBranding(_toolbar, brand); })
            );

            _disposable.Add(_viewModel.NavigateBackEvent
                .ObserveOnCurrentThread()
                .SafeSubscribe(_ =>
                {
                    // Navigating back goes to the Dashboard destination rather than just finishing
                    // this screen.
                    BaseNavBarActivity.Navigate(
                        this,
                        global::Shared.Source.App.Base.NavigationDestinations.Dashboard
                    );
                })
            );

            _disposable.Add(_viewModel.Error
                .ObserveOnCurrentThread()
                .SafeSubscribe(errMsg =>
                {
                    // Invisible keeps the list's layout space while the error text is shown,
                    // unlike Gone.
                    _scrollView.Visibility = Android.Views.ViewStates.Invisible;
                    _error.Visibility = Android.Views.ViewStates.Visible;
                    _error.Text = errMsg;
                })
            );

            _disposable.Add(_viewModel.NavigateToUrlEvent
                .ObserveOnCurrentThread()
                .SafeSubscribe(url => { this.LaunchChromeCustomTab(url, Resource.Color.core_blue); })
            );
            
            _disposable.Add(_viewModel.NavigateToDisclaimerEvent
                .ObserveOnCurrentThread()
                .SafeSubscribe(NavigateToDisclaimerActivity));
        }

        /// <summary>
        /// The receiving activity must read the HTML under the same "HtmlTextKey" extra name.
        /// </summary>
        private void NavigateToDisclaimerActivity(string html)
        {
            var intent = new Intent(BaseContext, typeof(FundDisclaimerActivity_Old));
            intent.PutExtra("HtmlTextKey", html);
            this.NavToSlideUpActivity(intent);
        }
    }
}
