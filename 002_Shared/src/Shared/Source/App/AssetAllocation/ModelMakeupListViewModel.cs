/*
 * Loads one model fund's makeup and turns it into a flat list of rows: a ring chart, top category
 * headers with investment counts, sub category headers and investment rows. SetUp must store the
 * model id before ViewDidShow starts a load. A load combines the repository's fund details stream
 * for that id with the asset allocations entry for the same fund, and each combined value rebuilds
 * the whole list. A shared loading counter is raised per load and lowered after mapping or on
 * error. Separate streams publish whether any row is owned and report failures.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Shared.Resources.Localization;
using Shared.Source.Analytics;
using Shared.Source.Api.Veldania;
using Shared.Source.App.AssetAllocation.ModelMakeup;
using Shared.Source.App.Base;
using static Shared.Source.GraphQL.AppModels.AssetAllocationsModel;
using static Shared.Source.GraphQL.AppModels.FundDetailsModel;
using Shared.Source.Util;
using Shared.Source.Util.Extensions;
using static Shared.Source.App.AssetAllocation.MapMethods;
using AssetAllocationsTopCategory = Shared.Source.GraphQL.AppModels.AssetAllocationsModel.AssetTopCategory;
using TopCategory = Shared.Source.App.AssetAllocation.ModelMakeup.TopCategory;
using SubCategory = Shared.Source.App.AssetAllocation.ModelMakeup.SubCategory;

namespace Shared.Source.App.AssetAllocation
{
    public class ModelMakeupListViewModel : NavigationViewModel, IViewModel
    {
        private readonly IVeldaniaRepository _veldaniaRepository;
        /// <summary>
        /// A replay size of 1 lets a view that subscribes after the data has arrived still receive
        /// the latest ownership flag.
        /// </summary>
        private readonly ReplaySubject<bool> _ownershipStatusAfterDataUpdate = new ReplaySubject<bool>(1);
        private readonly ListDataSource<IModelMakeupListItem> _listData = new ListDataSource<IModelMakeupListItem>();
        /// <summary>
        /// Counter based, so each Increment in PullData must be matched by a Decrement after
        /// mapping or on error before the loading state can clear.
        /// </summary>
        private readonly LoadingStateTracker _loadingEvent = new LoadingStateTracker();
        private readonly Subject<FundDetailsViewModel.ErrorState> _error = new Subject<FundDetailsViewModel.ErrorState>();

        /// <summary>
        /// Holds a single ErrorRow from construction onward and is kept apart from ListData.
        /// </summary>
        public readonly ListDataSource<IModelMakeupListItem> ErrorListSource = new ListDataSource<IModelMakeupListItem>();
        public readonly IObservable<IBrand> PartnerBrand;

        #region Api resource / Variables

        private readonly List<IModelMakeupListItem> _errorListItems = new List<IModelMakeupListItem>
        {
            new ErrorRow()
        };
        /// <summary>
        /// Counts fund taps since the last dismiss; the count is sent with each tap's analytics
        /// event and reset in OnDismissAction.
        /// </summary>
        private int _modelFundTappedCount;
        private string _modelId;
        #endregion

        #region Static string labels
        public static string CloseButtonText => LocalizedStrings.ModelMakeup_Close_Button;
        public static string CloseButtonAccessibilityString => AccessibilityStrings.Close_Button;
        public static string BackButtonText => LocalizedStrings.Back;
        private static bool IsDummyDataOwned => FundDetailsDummyData.isOwned;
        /// <summary>
        /// While this is false, MapApiDataToListViewData builds rows from API data; when it is
        /// true, it shows the fixture rows and the fixture ownership flag instead.
        /// </summary>
        private static bool UseDummyData => false;
        public static string ScreenTitle => LocalizedStrings.ModelMakeup_Screen_Title.ToUpper();
        #endregion
        public ModelMakeupListViewModel(IBrandingHelper brandingHelper, IVeldaniaRepository veldaniaRepository, IAnalyticsController analytics) : base(analytics)
        {
            _veldaniaRepository = veldaniaRepository;
            // Brand stream for the plan selected in the repository at construction time, mapped
            // through the branding helper.
            PartnerBrand = _veldaniaRepository
                .GetDashboardDataObservable()
                .SelectPlan(_veldaniaRepository.GetSelectedPlanIid())
                .SelectBrand()
                .MapBrand(brandingHelper);
            ErrorListSource.SetData(_errorListItems);
        }

        #region Set Up
        public void SetUp(ISetupData setupData = null)
        {
            // Any other setup type is ignored, and the earlier model id, null on first use, stays
            // in place.
            if (!(setupData is SetupData viewData)) return;

            _modelId = viewData.ModelId;
        }

        public void ViewDidShow()
        {
            // Runs a full load each time the view shows, so the list is rebuilt from a new
            // subscription.
            PullData();
        }

        public void TearDown()
        {

        }
        #endregion

        private void PullData()
        {
            _loadingEvent.Increment();
            GetModelCache();
        }

        #region Observables
        public IObservable<bool> OwnershipStatusAfterDataUpdate => _ownershipStatusAfterDataUpdate;
        public IListDataSource<IModelMakeupListItem> ListData => _listData;
        public IObservable<bool> Loading => _loadingEvent.IsLoadingObservable;
        public IObservable<FundDetailsViewModel.ErrorState> Error => _error;
        #endregion

        #region Error state
        public static string ErrorCopy => LocalizedStrings.AssetAllocation_CurrentInvestments_ErrorState;
        public static string ErrorTitle => LocalizedStrings.Full_Screen_Error_Title;
        /// <summary>
        /// Every failure is reported as a network error, whatever the exception; the decrement
        /// balances the increment made in PullData.
        /// </summary>
        private void OnErrorState(Exception error)
        {
            _error.OnNext(FundDetailsViewModel.ErrorState.NetworkError);
            _loadingEvent.Decrement();
        }
        #endregion

        #region Actions
        public void OnDismissAction()
        {
            _modelFundTappedCount = 0;
            FireNavEvent(NavigationDestinations.FundDetails);
        }
        /// <summary>
        /// Every tap counts toward analytics, even one with no fund. Navigation happens only for a
        /// non-null fund, using its Id. Rows built by MapSubFundToInvestment pass a matched
        /// overview fund, because unmatched sub funds are skipped earlier.
        /// </summary>
        public void OnFundPressed(Fund fund = null)
        {
            _modelFundTappedCount++;
            AnalyticsController.FireEvent(AnalyticsEvent.FundModelFund, new EventParameter(EventParameter.Name.FundCount, _modelFundTappedCount));
            if (fund != null)
            {
                FireNavEvent(NavigationDestinations.InvestmentsDetail, fund?.Id);
            }
        }
        #endregion

        #region Map API Data

        private void GetModelCache()
        {
            // CombineLatest waits until both streams have emitted and then pairs their latest
            // values; a later emission from either side triggers another full rebuild.
            GetModelDetailsObservable()
                .CombineLatest(GetModelOverviewObservable())
                .Subscribe(apiData =>
                {
                    // Mapping needs the model fund type; any other IPlanFund value, or null,
                    // leaves the pair unmapped.
                    if (!(apiData.Item1 is PlanModelFund modelDetails)) return;
                    if (!(apiData.Item2 is Fund modelOverview)) return;

                    MapApiDataToListViewData(modelDetails, modelOverview);
                    _loadingEvent.Decrement();
                }, OnErrorState);
        }

        private IObservable<IPlanFund> GetModelDetailsObservable()
        {
            return _veldaniaRepository.GetFundDetailsObservable(_modelId);
        }

        private IObservable<Fund> GetModelOverviewObservable()
        {
            // Picks the fund with the model id out of the asset allocations data; this fund
            // supplies each sub fund's balance and actual percentage.
            return _veldaniaRepository
                .GetAssetAllocations()
                .SelectFund(_modelId)
                .Select(x => x.Fund);
        }

        private void MapApiDataToListViewData(PlanModelFund modelDetails, Fund modelOverview)
        {
            var listViewData = new List<IModelMakeupListItem>();
            var hasOwnedInvestments = false;
            if (UseDummyData)
            {
                _listData.SetData(ModelMakeupListDummyData.SetUpDummyInvestments(IsDummyDataOwned));
                _ownershipStatusAfterDataUpdate.OnNext(IsDummyDataOwned);
            }
            else
            {
                listViewData.Add(GetRingChart(modelDetails, modelOverview));
                var investmentIndex = 0;

                // Sub funds are handled in the API order of the target percentages. Rows are only
                // ever appended, so an investment sits under its headers only when sub funds of
                // one category arrive together.
                foreach (var subFund in modelDetails.TargetSubFundsInvestmentPercentages)
                {
                    // Balance and actual percentage come from the overview's sub fund with the
                    // same Id; a sub fund without such a match gets no row.
                    var extraSubFundData = modelOverview.SubFunds.FirstOrDefault(x => x.Id == subFund.Id);
                    if (extraSubFundData == null) continue;

                    // Hides sub funds that are neither owned nor targeted.
                    if (IsValidSubFund(extraSubFundData.Balance, subFund.ModelGoalMixPercentage))
                    {
                        var currentTopCategoryType = subFund.AssetTopCategory;

                        var topCategoryIndex = listViewData.FindIndex(x =>
                            x is TopCategory topCategory && topCategory.TopCategoryType == currentTopCategoryType);
                        // Count tracks investments, not sub categories. Example: sub funds A and B
                        // in stock and C in bond give these rows: chart, stock (Count 2), its sub
                        // category, A, B, bond (Count 1), its sub category, C.
                        if (topCategoryIndex == -1)
                        {
                            listViewData.Add(new TopCategory
                            {
                                TopCategoryType = subFund.AssetTopCategory,
                                Name = MapMethods.MapApiDataToTopCategoryLongName(subFund.AssetTopCategory),
                                CategoryColor = MapMethods.MapApiDataToTopCategoryColor((AssetAllocationsTopCategory)subFund.AssetTopCategory),
                                Count = 1
                            });
                        }
                        else
                        {
                            (listViewData[topCategoryIndex] as TopCategory).Count++;
                        }

                        // A sub category is unique per pair of sub type and parent top category,
                        // so the same sub type under two top categories gets two header rows.
                        var subCategoryExists = listViewData.Any(x =>
                            x is SubCategory subCategory &&
                            subCategory.SubCategoryType == subFund.SubAssetCategory &&
                            subCategory.ParentTopCategoryType == currentTopCategoryType);

                        if (!subCategoryExists)
                        {
                            listViewData.Add(new SubCategory
                            {
                                SubCategoryType = subFund.SubAssetCategory,
                                ParentTopCategoryType = currentTopCategoryType,
                                Name = MapMethods.MapApiDataToSubCategoryName(subFund.SubAssetCategory)?.ToUpper(),
                                CategoryColor = MapMethods.MapApiDataToTopCategoryColor((AssetAllocationsTopCategory)subFund.AssetTopCategory)
                            });
                            // The index restarts at 0 under each new sub category header; in the
                            // example above, A and B get 0 and 1, and C gets 0.
                            investmentIndex = 0;
                        }

                        listViewData.Add(MapSubFundToInvestment(subFund, extraSubFundData, OnFundPressed, investmentIndex));
                        investmentIndex++;
                    }
                }
                _listData.SetData(listViewData);
                // Owned means at least one investment row has a balance above zero.
                hasOwnedInvestments = listViewData.Any(x => x is Investment investment && investment.ShowOwnedColumns == true);
                _ownershipStatusAfterDataUpdate.OnNext(hasOwnedInvestments);
            }
        }
        #endregion

        #region Map Model Data
        private static IModelMakeupListItem GetRingChart(PlanModelFund planModelFund, Fund modelOverview)
        {
            return new ModelMakeupRingChart
            {
                ChartKeyTitle = LocalizedStrings.ModelMakeup_Chart_Title,
                AssetTopCategories = MapModelChartCategoryData(planModelFund.TargetSubFundComposition, modelOverview.Balance.GetValueOrDefault(0))
            };
        }

        private static ListDataSource<List.AssetTopCategory> MapModelChartCategoryData(List<PercentageByTopCategory> targetSubFundComposition, decimal balance)
        {
            // ChartData is Percentage times 100, so 0.28 becomes 28, while PercentValue and the
            // accessibility label take the unscaled value.
            var mappedListData = targetSubFundComposition.Select(x => new List.AssetTopCategory
            {
                TopCategoryType = x.TopCategory,
                PercentValue = x.Percentage.ToPercentValueString(),
                CategoryColor = MapMethods.MapApiDataToTopCategoryColor(x.TopCategory),
                LongName = MapMethods.MapApiDataToTopCategoryLongName(x.TopCategory),
                ShortName = MapMethods.MapApiDataToTopCategoryShortName(x.TopCategory),
                ChartData = x.Percentage * 100m,
                CategorySectionHeaderAssessiblityLabel = MapMethods.MapApiDataToTopCategorySectionHeaderAssessibilityLabel(x.TopCategory, x.Percentage)
            }).ToListOrEmpty();

            var modelChartListData = new ListDataSource<List.AssetTopCategory>();
            modelChartListData.SetData(mappedListData);
            return modelChartListData;
        }
        #endregion

        #region Get Investments from API Data
        private static bool IsValidSubFund(decimal? balance, decimal? targetPercentage)
        {
            // Lifted comparisons are false when a value is null, so a null balance with a null
            // target hides the row; a balance of 0 with a target of 0.04 passes.
            return balance > 0 || targetPercentage > 0;
        }

        private static IModelMakeupListItem MapSubFundToInvestment(ModelSubFundPercentage apiData, Fund extraSubFundData, Action<Fund> onFundPressed, int investmentIndex)
        {
            // Goal mix, expense ratio and categories come from the model details; actual
            // percentage and balance come from the overview's sub fund. The closure captures that
            // overview Fund, whose Id OnFundPressed uses to navigate.
            return new Investment(
                apiData.Name,
                apiData.AssetTopCategory,
                apiData.SubAssetCategory,
                () => onFundPressed(extraSubFundData),
                investmentIndex,
                apiData.ModelGoalMixPercentage,
                extraSubFundData.Percentage,
                extraSubFundData.Balance,
                apiData.ExpenseRatio
            );
        }
        #endregion

        /// <summary>
        /// Input for SetUp; ModelId keys both the fund details request and the asset allocations
        /// lookup.
        /// </summary>
        public class SetupData : ISetupData
        {
            public string ModelId;
        }
    }
}
