/*
 * Drives the fund details screen for a single investment, whose ID arrives as an intent extra and
 * is handed to a FundDetailsViewModel resolved from a lifetime scope owned by the activity.
 * OnCreate sets the view model up, then finds the views and gives the list adapter a Loading
 * state. Subscriptions start in OnStart and are cleared in OnStop, so view updates arrive only
 * while the screen is started. The private handlers below turn view model output into view
 * changes: ownership figures, categories, errors, loading and navigation.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using AndroidApp.Source.App.AssetAllocation.FundDetails;
using AndroidApp.Source.App.Investments;
using AndroidApp.Source.CustomViews;
using AndroidApp.Source.Util;
using AndroidX.AppCompat.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.RecyclerView.Widget;
using Autofac;
using Shared.Source.App.AssetAllocation;
using Shared.Source.App.AssetAllocation.FundDetails;
using Shared.Source.App.Base;
using Shared.Source.Util;
using Shared.Source.Util.Extensions;
using System;
using System.Reactive;
using System.Reactive.Disposables;
using ProgressBar = Android.Widget.ProgressBar;

namespace AndroidApp.Source.App.AssetAllocation
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public partial class FundDetailsActivity : BaseSlideDownActivity
    {
        /// <summary>
        /// Intent extra key shared by GetIntent and OnCreate, so the sender and the reader of the
        /// fund ID always use the same string.
        /// </summary>
        public const string InvestmentId = "investment_id";

        /// <summary>
        /// Holds the view model subscriptions. Clear, unlike Dispose, leaves the container usable,
        /// so the OnStart after each OnStop can add to it again.
        /// </summary>
        private readonly CompositeDisposable _disposable = new CompositeDisposable();

        private FundDetailsViewModel _viewModel;
        
        private Toolbar _toolbar;

        private RecyclerView _fundDetailsList;
        private FundDetailsListAdapter _listAdapter;

        private AppCompatTextView _fundName;
        private AppCompatButton _modifyButton;

        private ConstraintLayout ownershipRow;
        private LinearLayoutCompat ownerPriceSection;
        private LinearLayoutCompat balanceSection;
        private LinearLayoutCompat futureSection;

        private AppCompatTextView balanceValueText;
        private AppCompatTextView balanceValueSubText;
        private AppCompatTextView ownerPriceValueText;
        private AppCompatTextView ownerPriceValueSubText;
            
        private AppCompatTextView futureValueText;
        private AppCompatTextView futureValueTextSubText;

        private AppCompatTextView _categories;
        private View _categoriesDivider;
        
        private ProgressBar _loadingSpinner;
        private View _loadingBackground;

        private ConstraintLayout _errorLayout;
        private AppCompatTextView errorTitle;
        private AppCompatTextView errorText;
        
        /// <summary>
        /// A child scope opened per activity instance, so the resolved view model and its
        /// dependencies are released together in OnDestroy.
        /// </summary>
        private readonly ILifetimeScope _scope;

        /// <summary>
        /// For example, GetIntent("abc") stores "abc" under "investment_id", and OnCreate reads it
        /// back as the FundId. The application context is used, so no activity has to be passed in.
        /// </summary>
        public static Intent GetIntent(string investmentId)
        {
            var intent = new Intent(Application.Context, typeof(FundDetailsActivity));
            intent.PutExtra(InvestmentId, investmentId);
            return intent;
        }


        public FundDetailsActivity()
        {
            _scope = EmployeeMobileApp.Container.BeginLifetimeScope();
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            SetContentView(Resource.Layout.FundDetailsActivity);

            // The view model must be resolved and set up before GetDynamicViews, because the list
            // adapter is built around this instance.
            _viewModel = _scope.Resolve<FundDetailsViewModel>();

            var fundId = Intent.GetStringExtra(InvestmentId);
            _viewModel.SetUp(new FundDetailsViewModel.SetupData()
            {
                FundId = fundId,
            });

            SetUpToolbar();
            // Closing the slide-down screen goes through NavigateBack.
            DismissAction = NavigateBack;
            GetDynamicViews();
            
            base.OnCreate(null); // its tab fragments are made anew with their data, never restored
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Runs after the base resume on every return to the foreground, not only the first
            // time the screen is shown.
            _viewModel.ViewDidShow();
        }

        protected override void OnStart()
        {
            base.OnStart();
            SubscribeToViewModel();
        }

        protected override void OnStop()
        {
            _disposable.Clear();
            
            base.OnStop();
        }

        protected override void OnDestroy()
        {
            // Disposing the scope here ends the view model's lifetime along with the activity.
            _scope.Dispose();

            base.OnDestroy();
        }


        private void SetUpToolbar()
        {
            _toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);

            // If the layout has no toolbar, the navigation icon and action bar setup are skipped.
            if (_toolbar == null)
            {
                return;
            }

            _toolbar.SetNavigationIcon(Resource.Drawable.close_x_icon);
            _toolbar.NavigationContentDescription = FundDetailsViewModel.CloseButtonAccessibilityString;

            SetSupportActionBar(_toolbar);
        }

        private void GetDynamicViews()
        {
            _fundDetailsList = FindViewById<RecyclerView>(Resource.Id.fund_details_recycler);
            // The adapter starts in the Loading list state and is filled later through SetItems in
            // UpdateDetailsData.
            _listAdapter = new FundDetailsListAdapter(_viewModel, SupportFragmentManager,
                FundDetailsListAdapter.ListState.Loading);
            _fundDetailsList?.SetAdapter(_listAdapter);
            
            _fundName = FindViewById<AppCompatTextView>(Resource.Id.fund_details_fund_name);
            
            _modifyButton = FindViewById<AppCompatButton>(Resource.Id.fund_details_modify_button);
            ownershipRow = FindViewById<ConstraintLayout>(Resource.Id.fund_details_ownership_row);
            ownerPriceSection = FindViewById<LinearLayoutCompat>(Resource.Id.linearLayout3);
            
            balanceSection = FindViewById<LinearLayoutCompat>(Resource.Id.fund_details_balance_section);
            futureSection = FindViewById<LinearLayoutCompat>(Resource.Id.fund_details_future_contributions_section);

            balanceValueText = FindViewById<AppCompatTextView>(Resource.Id.fund_details_balance_value);
            balanceValueSubText = FindViewById<AppCompatTextView>(Resource.Id.fund_details_balance_subtitle);
            
            ownerPriceValueText = FindViewById<AppCompatTextView>(Resource.Id.fund_details_ownership_value);
            ownerPriceValueSubText = FindViewById<AppCompatTextView>(Resource.Id.fund_details_ownership_subtitle);
            
            futureValueText = FindViewById<AppCompatTextView>(Resource.Id.fund_details_future_contributions_value);
            futureValueTextSubText = FindViewById<AppCompatTextView>(Resource.Id.fund_details_future_contributions_subtitle);
            
            balanceValueText = FindViewById<AppCompatTextView>(Resource.Id.fund_details_balance_value);
            
            _categories = FindViewById<AppCompatTextView>(Resource.Id.fund_details_categories);
            _categoriesDivider = FindViewById<View>(Resource.Id.fund_details_categories_color);
            // The category color bar stays hidden until SetCategoriesRow has a color to apply.
            _categoriesDivider.Visibility = ViewStates.Invisible;

            _loadingSpinner = FindViewById<ProgressBar>(Resource.Id.fund_details_loading_spinner);
            _loadingBackground = FindViewById(Resource.Id.allocations_loading_background);

            _errorLayout = FindViewById<ConstraintLayout>(Resource.Id.fund_details_error_layout);
            errorTitle = _errorLayout.FindViewById<AppCompatTextView>(Resource.Id.account_allocation_error_title_text);
            errorText = _errorLayout.FindViewById<AppCompatTextView>(Resource.Id.account_allocation_error_text);
            // The shared error layout shows only its body text here. The title is hidden and the
            // body is set to the view model's fixed error copy.
            errorTitle.Visibility = ViewStates.Invisible;
            errorText.Let(it => it.Text = FundDetailsViewModel.ErrorCopy);
        }

        /// <summary>
        /// A ModelMakeupList event opens the model makeup screen only when its extra is a string
        /// model ID; any other extra drops the event. Every other destination goes to the generic
        /// navigator, with the extra as a string or "" when it is null.
        /// </summary>
        private void HandleNavEvent(NavigationViewModel.NavigationEventData navEvent)
        {
            if (navEvent.Destination == NavigationDestinations.ModelMakeupList)
            {
                var modelID = navEvent.Extra as string;
                if (modelID == null)
                {
                    return;
                }

                var intent = ModelMakeupListActivity.GetIntent(modelID);
                ActivityExtensions.NavToSlideUpActivity(this, intent);
            }
            else
            {
                BaseNavBarActivity.Navigate(this, navEvent.Destination, null,
                    navEvent.Extra?.ToString() ?? "");
            }
        }

        private void UpdateDetailsData()
        {
            _listAdapter.SetItems(_viewModel.Details);
        }

        private void SetupOwnershipViews(OwnershipRow data)
        {
            // A null row or a false ShowOwnershipRow hides the whole row. The texts keep their
            // previous values in that case.
            if (data == null || !data.ShowOwnershipRow)
            {
                ownershipRow.Visibility = ViewStates.Gone;
                return;
            }
            
            ownerPriceValueText.Text = data.PriceOrPercent;
            ownerPriceValueSubText.Text = data.PriceOrPercentSubTitle;

            // The value texts are taken out of accessibility so a screen reader announces the
            // row's single AccessibilityLabel, set below, instead of each text piece by piece.
            ownerPriceValueText.ImportantForAccessibility = ImportantForAccessibility.No;
            ownerPriceValueSubText.ImportantForAccessibility = ImportantForAccessibility.No;
            
            balanceSection.Visibility = data.ShowBalance ? ViewStates.Visible : ViewStates.Gone;
            // NoHideDescendants keeps the section and all its children out of accessibility for
            // the same reason, whatever its visibility.
            balanceSection.ImportantForAccessibility = ImportantForAccessibility.NoHideDescendants;
            balanceValueText.Text = data.Balance;
            balanceValueSubText.Text = data.BalanceAsOfDate;

            futureSection.Visibility =
                data.ShowFutureContributions ? ViewStates.Visible : ViewStates.Gone;
            futureSection.ImportantForAccessibility = ImportantForAccessibility.NoHideDescendants;
            futureValueText.Text = data.FutureContributions;
            futureValueTextSubText.Text = data.FutureContributionsSubTitle;

            ownershipRow.ContentDescription = data.AccessibilityLabel;
            ownershipRow.Visibility = ViewStates.Visible;
        }

        private void NavigateToDisclaimerActivity(string html)
        {
            // The HTML travels under the literal key "HtmlTextKey", so any reader of this intent
            // must use that exact string.
            var intent = new Intent(BaseContext, typeof(FundDisclaimerActivity));
            intent.PutExtra("HtmlTextKey", html);
            ActivityExtensions.NavToSlideUpActivity(this, intent);
        }

        /// <summary>
        /// The spinner and its backdrop always change together. Gone removes them from layout
        /// instead of only hiding them.
        /// </summary>
        private void ShowLoading(bool show)
        {
            var viewState = show ? ViewStates.Visible : ViewStates.Gone;
            _loadingSpinner.Visibility = viewState;
            _loadingBackground.Visibility = viewState;
        }

        /// <summary>
        /// The Unit payload carries no data. The current Details are read from the view model at
        /// the time of the call.
        /// </summary>
        private void OnDetailsUpdated(Unit unit)
        {
            UpdateDetailsData();
        }

        private void ApplyBranding(IBrand brand)
        {
            SetBranding(_toolbar, brand);
        }

        private void SetTicker(string ticker)
        {
            _toolbar.Title = ticker;
        }

        /// <summary>
        /// The fund name and the modify button label come from the same FundName value, so they
        /// update together.
        /// </summary>
        private void SetFundName(FundName fundData)
        {
            _fundName.Text = fundData.Name;
            _modifyButton.Text = fundData.ModifyButtonText;
        }

        private void SetCategoriesRow(CategoriesRow data)
        {
            _categories.Text = data.Categories;
            _categories.ContentDescription = data.AccessibilityLabel;

            // The color enum is mapped through RingChartAdapter, which keeps this bar matched to
            // the colors that method maps. The bar becomes visible only at this point.
            _categoriesDivider.SetBackgroundResource(RingChartAdapter.MapEnumToColorId(data.Color));
            _categoriesDivider.Visibility = ViewStates.Visible;
        }

        private void ShowError(FundDetailsViewModel.ErrorState error)
        {
            // Only NetworkError shows the error layout. Any other state hides it.
            _errorLayout.Visibility = error == FundDetailsViewModel.ErrorState.NetworkError ? ViewStates.Visible : ViewStates.Gone;
        }

        private void OpenUrl(Uri url)
        {
            // Opens the link in a Chrome custom tab, passing the allocation background color
            // resource.
            this.LaunchChromeCustomTab(url, Resource.Color.colorAllocationBackground);
        }
    }
}
