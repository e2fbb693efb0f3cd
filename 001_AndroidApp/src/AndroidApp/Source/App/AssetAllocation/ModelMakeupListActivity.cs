/*
 * Shows the makeup of one model as a list, with the model ID passed in as an intent extra. The
 * ModelMakeupListViewModel comes from a lifetime scope owned by the activity and is set up before
 * the layout is inflated. While the activity is started, subscriptions apply branding, list data,
 * errors and the loading state, and route navigation events. A FundDetails navigation event opens
 * that fund's screen, and any other destination goes to the shared navigator. OnStop clears the
 * subscriptions and OnDestroy disposes the scope.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using AndroidApp.Source.App.AssetAllocation.FundDetails;
using AndroidApp.Source.App.AssetAllocation.ModelMakeup;
using AndroidApp.Source.CustomViews;
using AndroidApp.Source.Util;
using AndroidX.AppCompat.Widget;
using AndroidX.ConstraintLayout.Widget;
using Autofac;
using Shared.Source.App.AssetAllocation;
using Shared.Source.App.Base;
using Shared.Source.App.HtmlDialogs;
using Shared.Source.Util.Extensions;
using System.Reactive.Disposables;
using ProgressBar = Android.Widget.ProgressBar;

namespace AndroidApp.Source.App.AssetAllocation
{
    [Activity(Theme = "@style/AssetAllocation.AllFunds.Theme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class ModelMakeupListActivity : BaseSlideDownActivity
    {
        /// <summary>
        /// Intent extra key written by GetIntent and read in OnCreate.
        /// </summary>
        public const string ModelID = "model_id";

        /// <summary>
        /// Cleared, not disposed, in OnStop, so OnStart can add new subscriptions after each
        /// restart.
        /// </summary>
        private readonly CompositeDisposable _disposable = new CompositeDisposable();

        private ModelMakeupListViewModel _viewModel;
        
        private Toolbar _toolbar;
        private ObservableTouchRecyclerView _itemsList;
        private ModelMakeupListAdapter _adapter;
        
        private ConstraintLayout _errorLayout;
        private AppCompatTextView errorTitle;
        private AppCompatTextView errorText;
        
        private ProgressBar _loadingSpinner;
        private View _loadingBackground;
        
        /// <summary>
        /// Opened in the constructor and disposed in OnDestroy, so the view model's lifetime is
        /// tied to this activity instance.
        /// </summary>
        private readonly ILifetimeScope _scope;

        public ModelMakeupListActivity()
        {
            _scope = EmployeeMobileApp.Container.BeginLifetimeScope();
        }

        /// <summary>
        /// For example, GetIntent("m1") stores "m1" under "model_id", and OnCreate passes it to the
        /// view model as ModelId.
        /// </summary>
        public static Intent GetIntent(string modelID)
        {
            var intent = new Intent(Application.Context, typeof(ModelMakeupListActivity));
            intent.PutExtra(ModelID, modelID);
            return intent;
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // The view model is set up before SetContentView. Nothing in the view setup reads it,
            // but the subscriptions in OnStart rely on it being ready.
            _viewModel = _scope.Resolve<ModelMakeupListViewModel>();
            var modelId = Intent.GetStringExtra(ModelID);
            _viewModel.SetUp(new ModelMakeupListViewModel.SetupData
            {
                ModelId = modelId,
            });

            this.SetContentView(Resource.Layout.ModelMakeupListActivity);

            SetUpToolBar();
            SetUpItemsList();
            
            DismissAction = NavigateBack;
            
            // Unlike the fund details screen, the saved state is passed through to the base class.
            base.OnCreate(savedInstanceState);
        }

        protected override void OnResume()
        {
            // ViewDidShow runs before the base resume, on every resume.
            _viewModel.ViewDidShow();
            base.OnResume();
        }

        protected override void OnStart()
        {
            base.OnStart();
            // Subscriptions and user action handlers are attached on each start and removed in
            // reverse order in OnStop.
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
            _toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            _toolbar.Title = ModelMakeupListViewModel.ScreenTitle;
            _toolbar.SetNavigationIcon(Resource.Drawable.close_x_icon);
            // The close button's accessibility text is taken from AssetAllocationViewModel.
            _toolbar.NavigationContentDescription = AssetAllocationViewModel.CloseButtonAccessibilityString;

            SetSupportActionBar(_toolbar);
        }
        
        private void SetUpItemsList()
        {
            _itemsList = FindViewById<ObservableTouchRecyclerView>(Resource.Id.model_makeup_list_recycler);
            _adapter = new ModelMakeupListAdapter();
            _itemsList?.SetAdapter(_adapter);
            // The decoration gets both the list and the adapter's top-category sticky header, so
            // the adapter must exist before the decoration is created.
            var itemDecoration = new StickyHeaderItemDecoration(
                _itemsList, _adapter.GetTopCategoryStickyHeader());
            _itemsList.AddItemDecoration(itemDecoration);

            _errorLayout = FindViewById<ConstraintLayout>(Resource.Id.model_makeup_list_error_layout);
            errorTitle = _errorLayout.FindViewById<AppCompatTextView>(Resource.Id.account_allocation_error_title_text);
            errorText = _errorLayout.FindViewById<AppCompatTextView>(Resource.Id.account_allocation_error_text);
            // Only the body of the shared error layout is used. The title is hidden and the body
            // shows the view model's fixed error copy.
            errorTitle.Visibility = ViewStates.Invisible;
            errorText.Let(it => it.Text = ModelMakeupListViewModel.ErrorCopy);
            
            _loadingSpinner = FindViewById<ProgressBar>(Resource.Id.model_makeup_list_loading_spinner);
            _loadingBackground = FindViewById(Resource.Id.allocations_loading_background);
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

            // Each ownership emission re-reads ListData from the view model and passes the
            // ownership flag to the adapter, which decides whether owned-only columns are filled.
            _viewModel.OwnershipStatusAfterDataUpdate
                .ObserveOnCurrentThread()
                .SafeSubscribe(isOwned =>
                {
                    _adapter.SetItems(_viewModel.ListData, isOwned);
                })
                .AddToCompositeDisposable(_disposable);
            
            _viewModel.NavEvent
                .ObserveOnCurrentThread()
                .SafeSubscribe(HandleNavEvent)
                .AddToCompositeDisposable(_disposable);
            
            _viewModel.Error
                .ObserveOnCurrentThread()
                .SafeSubscribe(error =>
                {
                    // Only a NetworkError value shows the error layout. Every other value hides
                    // it.
                    _errorLayout.Visibility = error == FundDetailsViewModel.ErrorState.NetworkError ? ViewStates.Visible : ViewStates.Gone;
                })
                .AddToCompositeDisposable(_disposable);
            
            _viewModel.Loading
                .ObserveOnCurrentThread()
                .SafeSubscribe(show =>
                {
                    // The spinner and its dimming background are always shown or hidden together.
                    var viewState = show ? ViewStates.Visible : ViewStates.Gone;
                    _loadingSpinner.Visibility = viewState;
                    _loadingBackground.Visibility = viewState;
                })
                .AddToCompositeDisposable(_disposable);
        }

        private void SetUserActionHandlers()
        {
        }

        private void ClearUserActionHandlers()
        {
        }

        /// <summary>
        /// An InvestmentsDetail event opens FundDetailsActivity only when its extra is a string
        /// fund ID, such as "f1" becoming GetIntent("f1"). A non-string extra drops the event.
        /// Other destinations go to the generic navigator with the extra's string, or "" when it is
        /// null.
        /// </summary>
        private void HandleNavEvent(NavigationViewModel.NavigationEventData navEvent)
        {
            if (navEvent.Destination == NavigationDestinations.InvestmentsDetail)
            {
                var extra = navEvent.Extra as string;
                if (extra == null)
                {
                    return;
                }

                var intent = FundDetailsActivity.GetIntent(extra);
                ActivityExtensions.NavToSlideUpActivity(this, intent);
            }
            else
            {
                BaseNavBarActivity.Navigate(this, navEvent.Destination, null,
                    navEvent.Extra?.ToString() ?? "");
            }
        }
    }
}
