/*
 * Loads a plan's asset allocations from the repository and exposes them to a view as two list data
 * sources, popover requests, error states and a loading flag. ViewDidShow calls PullData, which
 * raises the loading flag and subscribes to the repository. A successful result fires analytics,
 * pushes an error state, emits the plan into a one-item replay subject and lowers the flag.
 * AssetDataUpdated runs each emitted plan through both mapping methods. Presses on list items and
 * top categories navigate or open popovers, and they fire analytics events; per-category detail
 * counts are kept until PlanDidChange resets them.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Shared.Resources.Localization;
using Shared.Source.Analytics;
using Shared.Source.Api.Veldania;
using Shared.Source.App.Base;
using Shared.Source.App.Shared;
using Shared.Source.GraphQL.AppModels;
using Shared.Source.Util;
using Shared.Source.Util.DevelopmentFeatureFlags;
using Shared.Source.Util.Extensions;
using AssetList = Shared.Source.App.AssetAllocation.List;

namespace Shared.Source.App.AssetAllocation
{
    public class CurrentInvestmentsViewModel : IViewModel
    {
        public static string PopoverCloseButtonAccessibilityLabel { get => AccessibilityStrings.Close_Button; }
		public static string TabTitle { get => LocalizedStrings.AssetAllocation_CurrentInvestments_Tab_Title; }
		public static string ChartKeyTitle { get => LocalizedStrings.AssetAllocation_ChartKey_Title.ToUpper(); }
		public static string ChartKeyTitleAutomationId { get => AutomationIdentifiers.Asset_Chart_Title; }
		public static string WhyMixMattersTitle { get => LocalizedStrings.AssetAllocation_WhyMixMatters_Title; }
        public static string SeeAllFundsButtonTitle { get => LocalizedStrings.AssetAllocation_SeeAllInvestments_Button; }

        public static string ErrorCopy { get => LocalizedStrings.AssetAllocation_CurrentInvestments_ErrorState; }
        public static string ZeroStateCopy { get => LocalizedStrings.AssetAllocation_CurrentInvestments_ZeroState; }
        public static string ErrorTitle { get => LocalizedStrings.Full_Screen_Error_Title; }

        /// <summary>
        /// ZeroState is pushed when a loaded plan has no current investments, NetworkError when the
        /// repository call fails, and NoError otherwise.
        /// </summary>
        public enum ErrorState
        {
            NoError,
            ZeroState,
            NetworkError
        }

        public IObservable<PopoverData> ShowPopover { get => _showPopover; }
        public IObservable<ErrorState> Error { get => _error; }
        public IObservable<bool> ShowLoadingIndicatorEvent { get => _showLoadingIndicatorEvent; }

        /// <summary>
        /// This reads the feature flag on every access, so a flag change shows on the next read.
        /// </summary>
        public static bool ShouldDisplaySeeAllFundsButton { get => DevelopmentFeatureFlags.IsEnabled(FeatureFlag.MyInvestmentsSeeAllFundsButton); }

		public readonly IObservable<Unit> AssetDataUpdated;

        public readonly ListDataSource<AssetList.AssetTopCategory> AssetTopCategories = new ListDataSource<AssetList.AssetTopCategory>();
        public readonly ListDataSource<AssetList.IAssetListItem> AssetsListData = new ListDataSource<AssetList.IAssetListItem>();

		/// <summary>
		/// Buffer size 1 keeps only the latest plan, so a subscriber to AssetDataUpdated that
		/// attaches after a load still gets the most recent plan.
		/// </summary>
		private readonly ReplaySubject<AssetAllocationsModel.Plan> _apiData = new ReplaySubject<AssetAllocationsModel.Plan>(1);
		private readonly Subject<PopoverData> _showPopover = new Subject<PopoverData>();
        private readonly Subject<ErrorState> _error = new Subject<ErrorState>();
        /// <summary>
        /// Starts at false, so a new subscriber immediately sees that nothing is loading.
        /// </summary>
        private readonly BehaviorSubject<bool> _showLoadingIndicatorEvent = new BehaviorSubject<bool>(false);

        private readonly IVeldaniaRepository _repository;
        private readonly IAnalyticsController _analytics;
        private readonly Action<NavigationDestinations, object> _navigateTo;
        /// <summary>
        /// Counts detail views per top category, keyed by the enum name from ToString;
        /// PlanDidChange clears it.
        /// </summary>
        private readonly EventTracker _categoryFundViewCounter = new EventTracker();

        public CurrentInvestmentsViewModel(IVeldaniaRepository repository, IAnalyticsController analytics, Action<NavigationDestinations, object> navigateTo)
        {
            _repository = repository;
            _analytics = analytics;
            _navigateTo = navigateTo;

            // Each plan that reaches _apiData goes through the list mapping, then the top-category
            // mapping, and is then reduced to a Unit signal that carries no data.
            AssetDataUpdated = _apiData.Also(MapApiDataToListViewData).Also(MapApiDataToTopCategoryViewData).Select(it => Unit.Default);
        }

        private void PullData()
        {
            // The flag is raised before the request, and both the success and the error callbacks
            // lower it again.
            _showLoadingIndicatorEvent.OnNext(true);
            this.GetAssetAllocationData();
        }

        public void SetUp(ISetupData setupData = null)
        {
        }

        public void ViewDidShow()
        {
            PullData();
        }

        public void TearDown()
        {
        }

        public void PlanDidChange()
        {
            // Category detail counts start over for the new plan, so views from the previous plan
            // are not counted.
            _categoryFundViewCounter.Reset();
        }

        private void HandleTopCategoryPressed(AssetAllocationsModel.AssetTopCategory? type)
        {
            // A null category shows no popover and fires no analytics event.
            if (type is null) return;
            // The cast is needed because ToPopoverAttachPoint is called on the non-nullable
            // category.
            var attachTo = ((AssetAllocationsModel.AssetTopCategory)type).ToPopoverAttachPoint();
            // Any category without its own case uses the Other popover text.
            string html = type switch
            {
                AssetAllocationsModel.AssetTopCategory.Balanced => HtmlStrings.AssetAllocations_Balanced_Popover,
                AssetAllocationsModel.AssetTopCategory.Bond => HtmlStrings.AssetAllocations_Bond_Popover,
                AssetAllocationsModel.AssetTopCategory.Capitalpreservation => HtmlStrings.AssetAllocations_CapitalPreservation_Popover,
                AssetAllocationsModel.AssetTopCategory.Other => HtmlStrings.AssetAllocations_Other_Popover,
                AssetAllocationsModel.AssetTopCategory.Stock => HtmlStrings.AssetAllocations_Stock_Popover,
                _ => HtmlStrings.AssetAllocations_Other_Popover
            };
            var analyticsValue = MapCategoryToEventParam(type);
            _analytics.FireEvent(AnalyticsEvent.ScreenTopCategoryDetail,
                new EventParameter(
                    EventParameter.Name.TopCategoryDetailType,
                    analyticsValue)
                );
            _showPopover.OnNext(new PopoverData { AttachTo = attachTo, HtmlContent = html });
        }

        private static string MapCategoryToEventParam(AssetAllocationsModel.AssetTopCategory? type)
        {
            // A null category or one without a case maps to an empty string.
            return type switch
            {
                AssetAllocationsModel.AssetTopCategory.Balanced => EventParameter.Value.Balanced.GetDescription(),
                AssetAllocationsModel.AssetTopCategory.Bond => EventParameter.Value.Bond.GetDescription(),
                AssetAllocationsModel.AssetTopCategory.Capitalpreservation => EventParameter.Value.CapitalPreservation.GetDescription(),
                AssetAllocationsModel.AssetTopCategory.Other => EventParameter.Value.Other.GetDescription(),
                AssetAllocationsModel.AssetTopCategory.Stock => EventParameter.Value.Stock.GetDescription(),
                _ => string.Empty,
            };
        }

        public void HandleWhyMixMattersPressed()
        {
            // Without a navigation callback, neither the analytics event nor the navigation
            // happens.
            if (_navigateTo is null) return;
            _analytics.FireEvent(AnalyticsEvent.MyInvestmentsMixMattersLink);
            _navigateTo(NavigationDestinations.WhyMixMatters, null);
        }

		public void HandleSeeAllFundsPressed()
		{
		    _navigateTo(NavigationDestinations.AllFundsList, null);
		}

		private void GetAssetAllocationData()
		{
			// Each call starts a new subscription. On success, analytics and the error state go
			// out before the plan is emitted, so views learn of a zero state before the lists are
			// rebuilt. On failure, no plan is emitted, so the lists keep the previously replayed
			// data.
			_repository.GetAssetAllocations().Subscribe(data =>
			{
				FireAnalyticsEvent(data);
				RefreshErrorState(data);
				_apiData.OnNext(data);
				_showLoadingIndicatorEvent.OnNext(false);
			}, err =>
			{
				FireAnalyticsEvent(err);
				_error.OnNext(ErrorState.NetworkError);
				_showLoadingIndicatorEvent.OnNext(false);
			});
        }

        private void RefreshErrorState(AssetAllocationsModel.Plan data)
        {
            // The plan is still emitted after a zero state, so the lists are then set from a plan
            // with no investments.
            if (data.CurrentInvestments.Count == 0)
            {
                _error.OnNext(ErrorState.ZeroState);
            }
            else
                _error.OnNext(ErrorState.NoError);
        }

        private void MapApiDataToListViewData(AssetAllocationsModel.Plan apiData)
        {
		    // Only the first top category gets the accessibility intro prefix; every top category
		    // gets the press handler. For items [Stock category, fund, fund, Bond category], both
		    // categories get the handler, but only Stock's header label is prefixed.
		    var listItems = MapMethods.MapAssetsListData(apiData, OnInvestmentPressed).ToList();
		    bool isFirstTopCategory = true;
		    foreach (var item in listItems)
		    {
		        if (!(item is AssetList.AssetTopCategory topCategory))
		        {
		            // Fund rows and any other non-category items are left unchanged.
		            continue;
		        }
		        topCategory.HandleTopCategoryPressed = HandleTopCategoryPressed;
		        if (!isFirstTopCategory)
		        {
		            continue;
		        }
		        SetupTopCategoryAccessibilityLabels(topCategory);
		        isFirstTopCategory = false;
		    }
		    AssetsListData.SetData(listItems.ToList());
        }

        /// <summary>
        /// Model funds fire the FundModel event and do not change the category counter; all other
        /// fund types count a view for their top category.
        /// </summary>
        private void OnInvestmentPressed(string investmentId,AssetAllocationsModel.FundType? fundType, AssetAllocationsModel.AssetTopCategory topCategory)
        {
            if (fundType == AssetAllocationsModel.FundType.Model)
            {
                _analytics.FireEvent(AnalyticsEvent.FundModel);
            } else
            {
                FireAnalyticsEvent(topCategory);
            }
            var destination = MapMethods.MapAssetToNavigationDestination(fundType);
            // A destination other than these two causes no navigation, although the analytics
            // event has already fired.
            switch (destination)
            {
                case NavigationDestinations.InvestmentsDetail:
                    _navigateTo(NavigationDestinations.InvestmentsDetail, investmentId);
                    break;
                    
                case NavigationDestinations.OriginalInvestmentsDetail:
                    _navigateTo(NavigationDestinations.OriginalInvestmentsDetail, investmentId);
                    break;
            }
        }

        private void MapApiDataToTopCategoryViewData(AssetAllocationsModel.Plan apiData)
        {
            var listItems = MapMethods.MapTopCategoriesList(apiData);
            AssetTopCategories.SetData(listItems.ToListOrEmpty());
        }

		private void SetupTopCategoryAccessibilityLabels(AssetList.AssetTopCategory firstCategory)
		{
			// The intro label is prepended with no separator. For example, intro "Breakdown. " and
			// header "Stocks" become "Breakdown. Stocks".
			firstCategory.CategorySectionHeaderAssessiblityLabel =
				$"{firstCategory.CategoryBreakdownIntroAccessibilityLabel}{firstCategory.CategorySectionHeaderAssessiblityLabel}";
		}

        private void FireAnalyticsEvent(AssetAllocationsModel.Plan apiData)
        {
            // categoryCount counts the top categories. investmentsCount flattens subcategories
            // into their funds. For example, two categories whose subcategories hold 3 and 1 funds
            // give 2 and 4.
            var categoryCount = apiData.CurrentInvestments.Count();
            var investmentsCount = apiData.CurrentInvestments.SelectMany(it => it.SubCategories).SelectMany(it => it.Funds).Count();

            var topCategoryCountParam = new EventParameter(EventParameter.Name.TopCategoryCount, categoryCount);
            var investmentsCountParam = new EventParameter(EventParameter.Name.InvestmentCount, investmentsCount);

            _analytics.FireEvent(AnalyticsEvent.ScreenMyInvestments,
                topCategoryCountParam,
                investmentsCountParam);
        }

        private void FireAnalyticsEvent(Exception e)
        {
            EventParameter errorType = EventParameter.MapExceptionErrorSourceParameter(e);

            // Uses the same screen event as the success path, but carries only the error-source
            // parameter derived from the exception.
            _analytics.FireEvent(AnalyticsEvent.ScreenMyInvestments, errorType);
        }

        private void FireAnalyticsEvent(AssetAllocationsModel.AssetTopCategory topCategory)
        {
            // The counter is incremented before the count parameter is built, so the parameter
            // includes the current view.
            _categoryFundViewCounter.Increment(topCategory.ToString());
            EventParameter countParam = _categoryFundViewCounter.GetEventCountParameter(topCategory.ToString(), EventParameter.Name.DetailViewCount);

            _analytics.FireEvent(AnalyticsEvent.ScreenInvestmentDetail,
                new EventParameter(EventParameter.Name.TopCategoryDetailType, MapCategoryToEventParam(topCategory)),
                countParam);
        }
    }
}
