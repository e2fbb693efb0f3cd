/*
 * Runs the savings-rate editing screen from a view model resolved out of a per-activity Autofac
 * lifetime scope. Each PageData emission fills a tab strip over a ViewPager of page fragments,
 * swipes are reported back through the tab listener, and a bottom bar offers continue and cancel.
 * OnCreate builds the views and passes in the tax type from the launching intent. OnStart
 * subscribes to the view model's streams and wires the bottom-bar buttons, OnStop undoes both, and
 * OnDestroy disposes the scope.
 */
using AndroidX.AppCompat.Widget;
using Android.App;
using AndroidX.ViewPager.Widget;
using Google.Android.Material.Tabs;
using Shared.Source.App.SavingsRate;
using System.Reactive.Disposables;
using Android.Content.PM;
using Autofac;
using Android.Content;
using AndroidApp.Source.Util;
using AndroidApp.Source.Util.Listeners;
using Android.Views;
using Android.Widget;
using Shared.Source.Util.Extensions;
using Android.OS;
using Shared.Source.App.Base;
using Shared.Source.Util;
using Google.Android.Material.BottomSheet;
using static Shared.Source.GraphQL.AppModels.SavingsRateModel;

namespace AndroidApp.Source.App.SavingsRate
{
    [Activity(Theme = "@style/SavingsRateTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class SavingsRateActivity : BaseSlideDownActivity
    {
        /// <summary>
        /// Extra key shared by GetIntent and GetTaxType, which write and read the tax type as an
        /// int.
        /// </summary>
        private static string _typeParam = "TypeParam";

        /// <summary>
        /// Builds the launch intent with the tax type extra that GetTaxType reads back in OnCreate.
        /// </summary>
        public static Intent GetIntent(Context context, DeferralTaxType taxType)
        {
            var intent = new Intent(context, typeof(SavingsRateActivity));
            intent.PutExtra(_typeParam, (int)taxType);
            return intent;
        }

        private DeferralTaxType GetTaxType()
        {
            // With no extras the null-coalescing falls back to 0, and Bundle.GetInt also returns 0
            // for a missing key, so both cases yield the enum value numbered 0.
            return (DeferralTaxType)(Intent.Extras?.GetInt(_typeParam) ?? 0);
        }

        /// <summary>
        /// Child of the app container, created per activity instance; the view model resolved from
        /// it lives until OnDestroy disposes the scope.
        /// </summary>
        private readonly ILifetimeScope _scope;

        private SavingsRateDetailsViewModel _viewModel;

        private AndroidX.AppCompat.Widget.Toolbar _toolbar;
        private TabLayout _tabLayout;
        private SavingsRateTabAdapter _tabAdapter;
        private ViewPager _viewPager;
        private BottomSheetView _bottomSheet;

        private ProgressBar _loadingSpinner;

        private BottomSheetBehavior _bottomSheetBehavior;
        /// <summary>
        /// Kept in a field so the same listener instance can be removed in OnStop and before each
        /// re-add in SetUpTabLayout.
        /// </summary>
        private readonly TabSelectedListener _onTabSelectedHandler;

        private readonly CompositeDisposable _disposable = new CompositeDisposable();

        public SavingsRateActivity()
        {
            _scope = EmployeeMobileApp.Container.BeginLifetimeScope();

            // Turns a selected page index into a view-model call; _viewModel is only assigned in
            // OnCreate, so the callback relies on pages being selected after that.
            _onTabSelectedHandler = new TabSelectedListener((int page) =>
            {
                _viewModel.HandlePageSelected(page);
            }, _tabLayout);
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            _viewModel = _scope.Resolve<SavingsRateDetailsViewModel>();

            SetContentView(Resource.Layout.SavingsRateActivity);

            _toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);

            _toolbar.Title = SavingsRateDetailsViewModel.Title;

            _toolbar.SetNavigationIcon(Resource.Drawable.ic_arrow_left);
            _toolbar.NavigationContentDescription = SavingsRateDetailsViewModel.CloseButtonAccessibilityString;

            SetSupportActionBar(_toolbar);

            _tabAdapter = new SavingsRateTabAdapter(this.SupportFragmentManager);
            _tabLayout = FindViewById<TabLayout>(Resource.Id.tabLayout);

            _viewPager = FindViewById<ViewPager>(Resource.Id.viewPager);
            // Keeps up to two pages on each side of the current one alive, so moving between
            // nearby tabs does not recreate their fragments.
            _viewPager.OffscreenPageLimit = 2;
            _viewPager.Adapter = _tabAdapter;

            _tabLayout.SetupWithViewPager(_viewPager);

            _loadingSpinner = FindViewById<ProgressBar>(Resource.Id.loadingSpinner);

            // Passed before OnStart subscribes, so the view model has the tax type by the time its
            // streams are observed.
            _viewModel.SetInitialTaxType(GetTaxType());

            _bottomSheet = new BottomSheetView(FindViewById(Android.Resource.Id.Content));

            _bottomSheet.SetPositiveButtonText(SavingsRateDetailsViewModel.ContinueButtonTitle);
            _bottomSheet.SetNegativeButtonText(SavingsRateDetailsViewModel.CancelButtonTitle);

            DismissAction = _viewModel.HandleCloseButtonPressed;

            base.OnCreate(null); // its tab fragments are made anew with their data, never restored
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

            // Attached here and cleared in OnStop, matching the lifetime of the subscriptions.
            _bottomSheet.SetButtonHandlers(_viewModel.HandleBottomContinueButtonPressed, _viewModel.HandleBottomCancelButtonPressed);

            _viewModel.ViewDidShow();
        }

        protected override void OnStop()
        {
            _bottomSheet.ClearButtonHandlers();
            _viewPager.RemoveOnPageChangeListener(_onTabSelectedHandler);
            // Clear disposes every subscription but leaves the container usable, so the next
            // OnStart can add fresh ones.
            _disposable.Clear();
            base.OnStop();
        }

        protected override void OnDestroy()
        {
            _scope.Dispose();
            base.OnDestroy();
        }

        private void HandleNavEvent(NavigationViewModel.NavigationEventData navEvent)
        {
            // Destinations other than these three are ignored.
            switch (navEvent.Destination)
            {
                case global::Shared.Source.App.Base.NavigationDestinations.Dashboard:
                    NavToDashboard();
                    break;
                case global::Shared.Source.App.Base.NavigationDestinations.SavingsRateReview:
                    NavToReviewScreen();
                    break;
                case global::Shared.Source.App.Base.NavigationDestinations.SavingsRateConsequences:
                    NavToConsequencesScreen();
                    break;
            }
        }

        private void NavToDashboard()
        {
            BaseNavBarActivity.Navigate(this, global::Shared.Source.App.Base.NavigationDestinations.Dashboard);
        }

        private void NavToReviewScreen()
        {
            StartActivity(typeof(SavingsRateReviewActivity));
            OverridePendingTransition(Resource.Animation.slide_from_right, Resource.Animation.slide_to_left);
        }

        private void NavToConsequencesScreen()
        {
            StartActivity(typeof(SavingsRateConsequencesActivity));
            OverridePendingTransition(Resource.Animation.slide_from_right, Resource.Animation.slide_to_left);
        }

        private void OnLoadingChange(bool loading)
        {
            // Gone rather than Invisible, so the hidden spinner takes no layout space; the bottom
            // buttons stay disabled for the whole load.
            _loadingSpinner.Visibility = loading ? ViewStates.Visible : ViewStates.Gone;

            _bottomSheet.EnableButtons(!loading);
        }

        private void OnValidationError(AlertViewData alertViewData)
        {
            AndroidApp.Source.Util.Extensions.PresentAlertDialog(this, alertViewData);
        }

        /// <summary>
        /// Rebuilds the pager for each PageData emission. Example: three pages with CurrentIndex 1
        /// give three fragments, a visible tab strip and the second page shown without scroll
        /// animation; a single page hides the tab strip.
        /// </summary>
        private void SetUpTabLayout(PageData pageData)
        {
            _tabLayout.RemoveAllTabs();

            _tabAdapter.RemoveFragments();
            foreach (var page in pageData.Pages)
            {
                _tabAdapter.AddFragment(new SavingsRateTabFragment(page.ViewModel));
                _tabAdapter.SetPageList(pageData.Pages);
            }

            _tabLayout.Visibility = (pageData.Pages.Length > 1) ? ViewStates.Visible : ViewStates.Gone;

            _viewPager.Adapter.NotifyDataSetChanged();
            _viewPager.SetCurrentItem(pageData.CurrentIndex, false);

            // Removing before adding keeps one registration of the listener when page data arrives
            // more than once.
            _viewPager.RemoveOnPageChangeListener(_onTabSelectedHandler);
            _viewPager.AddOnPageChangeListener(_onTabSelectedHandler);
        }

        protected override BrandingHelper.Brand SetBranding(AndroidX.AppCompat.Widget.Toolbar toolBar, IBrand iBrand)
        {
            var brand = base.SetBranding(toolBar, iBrand);
            // With no brand, the tab indicator keeps its color and the postponed enter transition
            // is not started here.
            if (brand == null)
            {
                return null;
            }
            // Tints the selected-tab indicator with the brand's color resource, then lets the
            // postponed transition run.
            _tabLayout.SetSelectedTabIndicatorColor(new Android.Graphics.Color(GetColor(brand.ColorResource)));
            this.StartPostponedEnterTransition();
            return brand;
        }

        private void SubscribeToViewModel()
        {
            // Each subscription is observed on the current thread and collected in _disposable;
            // all are recreated on every OnStart after OnStop cleared them.
            _disposable.Add(_viewModel.PageData.ObserveOnCurrentThread().SafeSubscribe(SetUpTabLayout));

            _disposable.Add(_viewModel.SavingsRatesChanged.ObserveOnCurrentThread().SafeSubscribe(_bottomSheet.ShowBottomBar));

            _disposable.Add(_viewModel.Loading.ObserveOnCurrentThread().SafeSubscribe(OnLoadingChange));

            _disposable.Add(_viewModel.NavEvent.ObserveOnCurrentThread().SubscribeUntilNavigate(HandleNavEvent, this));

            _disposable.Add(_viewModel.PartnerBrand.ObserveOnCurrentThread().SafeSubscribe((IBrand branding) => SetBranding(_toolbar, branding)));

            _disposable.Add(_viewModel.ValidationError.ObserveOnCurrentThread().SubscribeUntilNavigate(OnValidationError, this));

            _disposable.Add(_viewModel.ShowDismissalAlert.ObserveOnCurrentThread().SafeSubscribe(alert => this.PresentAlertDialog(alert)));
        }
    }
}
