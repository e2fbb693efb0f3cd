/*
 * Shows a list of investments under a toolbar with a close button, and keeps the top category's
 * header pinned while the list scrolls. The view model comes from a lifetime scope that is begun
 * when the activity is constructed and disposed in OnDestroy. View-model streams are subscribed in
 * OnStart and dropped in OnStop, so brand changes, list refreshes and navigation events reach the
 * screen only while it is started. A data refresh pushes the view model's ListData into the
 * adapter, and any navigation event moves to the asset allocation destination.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using AndroidApp.Source.App.AssetAllocation.AllFundsList;
using AndroidApp.Source.CustomViews;
using AndroidX.AppCompat.Widget;
using Autofac;
using Shared.Source.App.AssetAllocation;
using Shared.Source.App.Base;
using Shared.Source.Util.Extensions;
using static AndroidApp.Source.Util.ActivityExtensions;


namespace AndroidApp.Source.App.AssetAllocation
{
    [Activity(Theme = "@style/AssetAllocation.AllFunds.Theme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class AllFundsListActivity : BaseSlideDownActivity
    {
        private AllFundsListViewModel _viewModel;
        private readonly ILifetimeScope _scope;
        private readonly System.Reactive.Disposables.CompositeDisposable _disposable =
            new System.Reactive.Disposables.CompositeDisposable();
        private Toolbar _toolbar;
        private ObservableTouchRecyclerView _itemsList;
        private InvestmentsListAdapter _adapter;

        /// <summary>
        /// The scope is opened here rather than in OnCreate, so it exists before any lifecycle
        /// callback runs; everything resolved from it is released when OnDestroy disposes it.
        /// </summary>
        public AllFundsListActivity() { _scope = EmployeeMobileApp.Container.BeginLifetimeScope(); }
        protected override void OnCreate(Bundle savedInstanceState)
        {
            // The view model is resolved first because the dismiss action and the later
            // subscriptions all read it.
            _viewModel = _scope.Resolve<AllFundsListViewModel>();
            SetContentView(Resource.Layout.Activity_AllFundsListView);

            SetUpToolBar();
            SetUpItemsList();

            DismissAction = _viewModel.HandleDismissAction;

            base.OnCreate(savedInstanceState);
        }

        protected override void OnResume()
        {
            // This runs on every resume, not only the first, so the view model is told each time
            // the activity returns to the foreground.
            _viewModel.ViewDidShow();

            base.OnResume();
        }
        
        protected override void OnStart()
        {
            base.OnStart();
            // Subscriptions made here are cleared in OnStop; Clear disposes them but leaves the
            // composite usable for the next OnStart.
            SubscribeToViewModel();
            SetUserActionHandlers();
        }

        protected override void OnStop()
        {
            ClearUserActionHandlers();
            _disposable.Clear();

            base.OnStop();
        }

        protected override void OnDestroy()
        {
            _scope.Dispose();
            base.OnDestroy();
        }
        
        private void SetUpToolBar()
        {
            _toolbar = FindViewById<Toolbar>(Resource.Id.Activity_AllFundsListView_Toolbar);
            _toolbar.Title = "*Investments | 26*";
            _toolbar.SetNavigationIcon(Resource.Drawable.ic_close_button);
            _toolbar.NavigationContentDescription = AssetAllocationViewModel.CloseButtonAccessibilityString;
            SetSupportActionBar(_toolbar);
        }
        
        private void SetUpItemsList()
        {
            _itemsList = FindViewById<ObservableTouchRecyclerView>(Resource.Id.Activity_AllFundsListView_ItemsList);
            _adapter = new InvestmentsListAdapter();
            
            _itemsList?.SetOnInterceptTouchEvent(_adapter.HandleInterceptTouchEvent);
            _itemsList?.SetOnTouchEvent(_adapter.HandleTouchEvent);
            _itemsList?.SetAdapter(_adapter);

            // The header view comes from the same adapter that fills the list, so the decoration
            // pins the adapter's own top-category header.
            var header = _adapter.GetTopCategoryStickyHeader();
            var headerItemDecoration = new StickyHeaderItemDecoration(_itemsList, header, 0, 0);
            _itemsList.AddItemDecoration(headerItemDecoration);
        }
        
        private void SubscribeToViewModel()
        {
            _viewModel.PartnerBrand
                .ObserveOnCurrentThread()
                .SafeSubscribe(brand =>
                {
                    SetBranding(_toolbar, brand);
                })
                .AddToCompositeDisposable(_disposable);

            _viewModel.DataUpdated
                .ObserveOnCurrentThread()
                .SafeSubscribe(_ =>
                {
                    // The event payload is ignored and ListData is read when the event arrives, so
                    // ListData must already hold the new items.
                    _adapter.SetItems(_viewModel.ListData);
                })
                .AddToCompositeDisposable(_disposable);

            _viewModel.NavEvent
                .ObserveOnCurrentThread()
                .SafeSubscribe(HandleNavEvent)
                .AddToCompositeDisposable(_disposable);
        }
        
        private void SetUserActionHandlers()
        {
        }
        
        private void ClearUserActionHandlers()
        {
        }

        /// <summary>
        /// The event's contents are not inspected: any event navigates to asset allocation with no
        /// extra arguments.
        /// </summary>
        private void HandleNavEvent(NavigationViewModel.NavigationEventData navEvent)
        {
            BaseNavBarActivity.Navigate(this, NavigationDestinations.AssetAllocation, null, null);
        }
    }
}
