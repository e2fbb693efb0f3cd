/*
 * Loads one fund's details and turns them into header streams and list rows for a fund-details
 * screen. SetUp stores the fund id, and each ViewDidShow raises the loading count once, then
 * requests the selected plan's dashboard data and the fund's details combined with its
 * asset-allocation entry. Results go into plain subjects that DataUpdated combines with the brand
 * flag and disclaimer; each combined emission stores those two in fields, rebuilds the header and
 * list, and lowers the loading count. Because those subjects do not replay, DataUpdated must be
 * subscribed before ViewDidShow. The link handlers later read the URIs and disclaimer stored
 * during mapping.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Shared.Resources.Localization;
using Shared.Source.Analytics;
using Shared.Source.Api.Veldania;
using Shared.Source.App.AssetAllocation.FundDetails;
using Shared.Source.App.AssetAllocation.List;
using Shared.Source.App.Base;
using static Shared.Source.GraphQL.AppModels.AssetAllocationsModel;
using static Shared.Source.GraphQL.AppModels.DashboardModel;
using static Shared.Source.GraphQL.AppModels.FundDetailsModel;
using Shared.Source.Util;
using Shared.Source.Util.DevelopmentFeatureFlags;
using Shared.Source.Util.Extensions;
using AssetTopCategory = Shared.Source.App.AssetAllocation.List.AssetTopCategory;
using FundType = Shared.Source.GraphQL.AppModels.FundDetailsModel.FundType;
using Plan = Shared.Source.GraphQL.AppModels.DashboardModel.Plan;

namespace Shared.Source.App.AssetAllocation
{
    public class FundDetailsViewModel : NavigationViewModel, IViewModel
    {
        /// dummy data ON when true
        public static bool UseDummyData = false;
        /// <summary>
        /// Built from the dashboard plan's brand, so it emits nothing until dashboard data has
        /// arrived.
        /// </summary>
        public readonly IObservable<IBrand> PartnerBrand;
        /// <summary>
        /// Emits once per combined update, after the header and list have been refreshed. The
        /// mapping work runs only while something is subscribed.
        /// </summary>
        public IObservable<Unit> DataUpdated;

        /// <summary>
        /// Carries the fund id that SetUp copies into _fundId before the first ViewDidShow.
        /// </summary>
        public class SetupData : ISetupData
        {
            public string FundId;
        }

        /// <summary>
        /// Pairs a fund's asset-allocation entry with its category labels. This class reads only
        /// Fund: its Balance, Percentage, Shares and PriceDate.
        /// </summary>
        public class FundOverview
        {
            public Fund Fund;
            public string TopCategory;
            public AssetTopCategory.Color TopCategoryColor;
            public string SubCategory;
        }

        readonly IVeldaniaRepository _veldaniaRepository;
        /// <summary>
        /// Set from the dashboard plan on each combined emission. OnProspectusLinkPressed shows it
        /// for the mutual brand when it is non-empty.
        /// </summary>
        string _disclaimerHtml;
        /// <summary>
        /// True when the dashboard brand equals BrandIdentifier.Mutual. It is stored on each
        /// combined emission and chooses which URL fills the fact-sheet slot.
        /// </summary>
        bool _isDalviTec;
        /// <summary>
        /// Stays null unless SetUp receives a SetupData. It is read both by the details request and
        /// by the asset-allocation lookup.
        /// </summary>
        string _fundId;
        /// <summary>
        /// Filled by SetLinkUris during list mapping. A later response without a URL leaves the
        /// previous value in place, and the field stays null until the first mapping.
        /// </summary>
        Uri _factSheetOrFundInfoUri;
        /// <summary>
        /// Same lifecycle as _factSheetOrFundInfoUri, but set from ProspectusUrl whatever the
        /// brand.
        /// </summary>
        Uri _prospectusUri;
        public static string CloseButtonAccessibilityString => AccessibilityStrings.Close_Button;
        public static string CloseButtonText => LocalizedStrings.Close;
        public static string BenchmarkTitle => LocalizedStrings.FundDetails_Benchmark;
        public static string ErrorCopy => LocalizedStrings.AssetAllocation_CurrentInvestments_ErrorState;
        public static string ErrorTitle => LocalizedStrings.Full_Screen_Error_Title;

        /// <summary>
        /// The header streams replay their latest value, so a view that subscribes after mapping
        /// still gets the current header.
        /// </summary>
        public IObservable<string> Ticker => _ticker;
        ReplaySubject<string> _ticker = new ReplaySubject<string>(1);
        public IObservable<FundName> FundNameData => _fundNameData;
        readonly ReplaySubject<FundName> _fundNameData = new ReplaySubject<FundName>(1);
        public IObservable<OwnershipRow> OwnershipData => _ownershipData;
        readonly ReplaySubject<OwnershipRow> _ownershipData = new ReplaySubject<OwnershipRow>(1);
        public IObservable<CategoriesRow> CategoriesData => _categoriesData;
        readonly ReplaySubject<CategoriesRow> _categoriesData = new ReplaySubject<CategoriesRow>(1);
        /// <summary>
        /// Replaced as a whole on every list mapping, not appended to.
        /// </summary>
        readonly ListDataSource<IFundDetailsListItem> _details = new ListDataSource<IFundDetailsListItem>();
        public IListDataSource<IFundDetailsListItem> Details => _details;

        /// <summary>
        /// Holds one fixed ErrorRow, loaded once in the constructor, for the view to show when
        /// Error reports a failure.
        /// </summary>
        public readonly ListDataSource<IFundDetailsListItem> ErrorListSource = new ListDataSource<IFundDetailsListItem>();
        readonly List<IFundDetailsListItem> _errorListItems = new List<IFundDetailsListItem>
        {
            new ErrorRow()
        };

        /// <summary>
        /// These three inputs to DataUpdated are plain subjects. Anything pushed while DataUpdated
        /// has no subscriber is dropped, and CombineLatest waits until each has emitted once.
        /// </summary>
        readonly Subject<IPlanFund> _fundDetailsData = new Subject<IPlanFund>();
        readonly Subject<FundOverview> _fundOverviewData = new Subject<FundOverview>();
        readonly Subject<Plan> _dashboardData = new Subject<Plan>();

        /// <summary>
        /// The popover subjects carry HTML strings for the view to present.
        /// </summary>
        readonly Subject<string> _showMorningStarPopover = new Subject<string>();
        public IObservable<string> ShowMorningStarPopover => _showMorningStarPopover;

        readonly Subject<string> _showExpenseRatioPopover = new Subject<string>();
        public IObservable<string> ShowExpenseRatioPopover => _showExpenseRatioPopover;

        private readonly Subject<string> _showMutualDislaimerPopover = new Subject<string>();
        public IObservable<string> ShowMutualDisclaimerHtmlView => _showMutualDislaimerPopover;

        /// <summary>
        /// Emits the stored URI when a link handler has one to open.
        /// </summary>
        readonly Subject<Uri> _navigateToUrl = new Subject<Uri>();
        public IObservable<Uri> NavigateToUrl => _navigateToUrl;

        /// <summary>
        /// A counter: PullData increments it once per fetch, and each combined emission or request
        /// error decrements it.
        /// </summary>
        readonly LoadingStateTracker _loadingEvent = new LoadingStateTracker();
        public IObservable<bool> Loading => _loadingEvent.IsLoadingObservable;

        public enum ErrorState
        {
            NoError,
            NetworkError
        }

        /// <summary>
        /// Reports NoError after each successful fund response and NetworkError when either request
        /// fails. Nothing is replayed to late subscribers.
        /// </summary>
        readonly Subject<ErrorState> _error = new Subject<ErrorState>();
        public IObservable<ErrorState> Error => _error;

        public FundDetailsViewModel(IVeldaniaRepository repository, IBrandingHelper brandingHelper, IAnalyticsController analytics)
            : base(analytics)
        {
            _veldaniaRepository = repository;
            // The brand is taken from each dashboard plan and mapped through the branding helper.
            PartnerBrand = _dashboardData.SelectBrand().MapBrand(brandingHelper);
            // Marks the mutual brand. The result drives link choice and analytics events.
            var isDalviTecObs = _dashboardData.SelectBrand().Select(brandId => brandId == BrandIdentifier.Mutual);
            var disclaimerHtmlObs = _dashboardData.Select(x => x.FundDisclaimer);

            // CombineLatest emits whenever any of the four sources emits, once each has a value. A
            // new dashboard plan therefore re-runs the mapping with the last fund data, and each
            // such run lowers the loading count again.
            DataUpdated = _fundDetailsData
                .CombineLatest(_fundOverviewData, isDalviTecObs, disclaimerHtmlObs, (planFund, fundOverview, isMutual, disclaimerHtml) =>
                {
                    // Stored here so that MapApiDataToListViewData, SetLinkUris and the link
                    // handlers see this emission's brand and disclaimer. This assignment runs
                    // before the mapping steps chained after it.
                    _isDalviTec = isMutual;
                    _disclaimerHtml = disclaimerHtml;
                    return new Tuple<IPlanFund, FundOverview>(planFund, fundOverview);
                })
                .Also(MapApiDataToHeaderData)
                .Also(MapApiDataToListViewData)
                .Also(x => ToggleLoadState(false))
                .Select(it => Unit.Default);

            // Loaded once here because the error list never changes.
            ErrorListSource.SetData(_errorListItems);
        }

        public void SetUp(ISetupData setupData = null)
        {
            // A null or any other ISetupData type leaves _fundId unchanged.
            if (setupData is SetupData data)
                _fundId = data.FundId;
        }

        public void ViewDidShow()
        {
            // Every show starts both requests again and raises the loading count once more.
            PullData();
        }

        public void TearDown()
        {
        }

        /// <summary>
        /// Maps true and false onto increment and decrement of the shared counter. Calls must pair
        /// up for Loading to return to false.
        /// </summary>
        void ToggleLoadState(bool isLoading)
        {
            if (isLoading)
            {
                _loadingEvent.Increment();
            }
            else
                _loadingEvent.Decrement();
        }

        public void OnInvestmentButtonPressed()
        {
        }

        /// <summary>
        /// The flag comes from the caller rather than _isDalviTec, and only picks the analytics
        /// event. Nothing happens until SetLinkUris has stored a URI.
        /// </summary>
        public void OnFactSheetOrFundInfoLinkPressed(bool isDalviTec)
        {
            if (_factSheetOrFundInfoUri == null)
                return;

            AnalyticsEvent analyticsEvent = isDalviTec ? AnalyticsEvent.FundMutualViewFundInfoLink : AnalyticsEvent.FundModelFactSheet;
            AnalyticsController.FireEvent(analyticsEvent);

            _navigateToUrl.OnNext(_factSheetOrFundInfoUri);
        }

        /// <summary>
        /// For other brands the prospectus URI is opened. For the mutual brand the disclaimer HTML
        /// is shown instead, and the prospectus URI is ignored. In each branch, nothing fires, not
        /// even analytics, when the value is missing.
        /// </summary>
        public void OnProspectusLinkPressed(bool isDalviTec)
        {
            if (!isDalviTec)
            {
                if (_prospectusUri != null)
                {
                    _navigateToUrl.OnNext(_prospectusUri);
                    AnalyticsController.FireEvent(AnalyticsEvent.FundModelProspectus);
                }

                return;
            }

            if (!String.IsNullOrEmpty(_disclaimerHtml))
            {
                _showMutualDislaimerPopover.OnNext(_disclaimerHtml);
                AnalyticsController.FireEvent(AnalyticsEvent.FundMutualPerformanceDisclosuresLink);
            }
        }

        /// <summary>
        /// Does nothing unless the development feature flag is on. When it is, it navigates to the
        /// model makeup list with the current fund id.
        /// </summary>
        public void HandleModelMakeupPressedAction()
        {
            if (DevelopmentFeatureFlags.IsEnabled(FeatureFlag.FundDetailsModelMakeupButton))
            {
                AnalyticsController.FireEvent(AnalyticsEvent.FundModelInvestments);
                FireNavEvent(NavigationDestinations.ModelMakeupList, _fundId);
            }
        }

        /// <summary>
        /// Passed to the list rows as the Morningstar row's press callback.
        /// </summary>
        void HandleMorningStarButtonPressedAction()
        {
            _showMorningStarPopover.OnNext(HtmlStrings.MorningStart_Popover);
            AnalyticsController.FireEvent(AnalyticsEvent.MyInvestmentsMorningstarLink);
        }

        /// <summary>
        /// Passed into ExpenseRatioRow. Unlike the Morningstar handler, it fires no analytics
        /// event.
        /// </summary>
        void HandleExpenseRatioButtonPressedAction()
        {
            _showExpenseRatioPopover.OnNext(HtmlStrings.ExpenseRatio_Popover);
        }

        public void HandleDismissAction()
        {
            FireNavEvent(NavigationDestinations.AssetAllocation);
        }

        private void PullData()
        {
            // The loading count is raised once, although two requests follow. It is lowered by
            // DataUpdated or by either error handler.
            ToggleLoadState(true);
            GetDashboardData();
            GetFundData(_fundId);
        }

        private void GetFundData(string fundId)
        {
            // Details and the asset-allocation entry are paired, so each emission carries the
            // latest of both.
            _veldaniaRepository.GetFundDetailsObservable(fundId)
                .CombineLatest(GetAssetAllocationObservable())
                .Subscribe((data) =>
                    {
                        // The overview is pushed before the details. On later emissions
                        // DataUpdated can therefore fire once with the new overview and old
                        // details, then again with both new. On the first response only the
                        // details push completes the combination.
                        _fundOverviewData.OnNext(data.Item2);
                        _fundDetailsData.OnNext(data.Item1);
                        RefreshErrorState();
                    },
                    (error) =>
                    {
                        // The loading count is lowered here because DataUpdated will not fire for
                        // a failed request.
                        ToggleLoadState(false);
                        _error.OnNext(ErrorState.NetworkError);
                    });
        }

        private IObservable<FundOverview> GetAssetAllocationObservable()
        {
            // Uses _fundId as it stands when GetFundData runs.
            return _veldaniaRepository.GetAssetAllocations().SelectFund(_fundId);
        }

        private void GetDashboardData()
        {
            // Picks, from the dashboard response, the plan whose id the repository reports as
            // selected.
            _veldaniaRepository.GetDashboardDataObservable()
                .SelectPlan(_veldaniaRepository.GetSelectedPlanIid())
                .Subscribe((data) =>
                    {
                        _dashboardData.OnNext(data);
                    },
                    (error) =>
                    {
                        // This handler reports the error before lowering the count, the reverse of
                        // the fund-request handler. Each failure lowers the count by one.
                        _error.OnNext(ErrorState.NetworkError);
                        ToggleLoadState(false);
                    });
        }

        private void RefreshErrorState()
        {
            // Clears any earlier NetworkError after a fund response succeeds.
            _error.OnNext(ErrorState.NoError);
        }

        /// <summary>
        /// These tuple adapters let the mappers plug into the DataUpdated pipeline.
        /// </summary>
        void MapApiDataToHeaderData(Tuple<IPlanFund, FundOverview> obj) =>
            MapApiDataToHeaderData(obj.Item1, obj.Item2);

        /// <summary>
        /// Publishes four header values. Ownership comes from the share count, the ownership row is
        /// chosen by fund type, and category names are uppercased. The null-conditional ToUpper
        /// passes a null name through when a mapper returns null.
        /// </summary>
        void MapApiDataToHeaderData(IPlanFund investmentOption, FundOverview fundOverview)
        {
            if (UseDummyData)
            {
                var data = FundDetailsDummyData.GetSelectedHeaderDataset();
                _fundNameData.OnNext(data.FundNameHeader);
                _ticker.OnNext(data.Ticker);
                _ownershipData.OnNext(data.OwnershipRow);
                _categoriesData.OnNext(data.CategoriesRow);
            }
            else
            {
                _ticker.OnNext(investmentOption.Ticker);
                _fundNameData.OnNext(new FundName(OnInvestmentButtonPressed)
                {
                    Name = investmentOption.Name,
                    OwnershipType = DetermineOwnershipStatus(fundOverview),
                    ShowActionRow = false
                });

                // Only FundType.Model uses the model mapper. Every other type, including unknown
                // values, goes to the non-model mapper.
                switch (investmentOption.Type)
                {
                    case FundType.Model:
                        _ownershipData.OnNext(MapModelOwnershipRow(investmentOption, fundOverview));
                        break;
                    default:
                        _ownershipData.OnNext(MapNonModelOwnershipRow(investmentOption, fundOverview));
                        break;
                }

                _categoriesData.OnNext(new CategoriesRow()
                {
                    TopCategoryName = investmentOption.AssetTopCategory.MapApiDataToTopCategoryLongName()?.ToUpper(),
                    SubCategoryName = investmentOption.SubAssetCategory.MapApiDataToSubCategoryName()?.ToUpper(),
                    Color = investmentOption.AssetTopCategory.MapApiDataToTopCategoryColor()
                });
            }
        }

        /// <summary>
        /// Holds three outcomes. Non-PlanFund data hides the row. With no holdings, the row shows
        /// price and price date, or is hidden when the price is zero. Otherwise it shows balance,
        /// date and portfolio share. For example, a null balance, percentage 0 and price 12.5 give
        /// a price-only row.
        /// </summary>
        static OwnershipRow MapNonModelOwnershipRow(IPlanFund iPlanFund, FundOverview fundOverview)
        {
            var planFund = iPlanFund as PlanFund;
            if (planFund == null)
            {
                return new OwnershipRow
                {
                    ShowOwnershipRow = false
                };
            }

            var balance = fundOverview.Fund.Balance;
            var percentage = fundOverview.Fund.Percentage;
            // Null balance and null percentage count as zero, so the no-holdings branch runs only
            // when both are null or zero. A balance of 100 with a null percentage still takes the
            // holdings branch.
            if ((balance ?? default(decimal)) == default(decimal) && (percentage ?? default(decimal)) == default(decimal))
            {
                if (planFund.Price == default(decimal))
                {
                    return new OwnershipRow
                    {
                        ShowOwnershipRow = false
                    };
                }

                return new OwnershipRow
                {
                    Price = planFund.Price.ToDollarValueString(),
                    PriceDate = planFund.PriceDate.ToEstString() ?? ""
                };
            }

            return new OwnershipRow
            {
                Balance = balance?.ToDollarValueString(),
                BalanceDate = planFund.PriceDate.ToEstString() ?? "",
                PercentPortfolio = percentage.ToPercentValueString()
            };
        }

        /// <summary>
        /// A model with no holdings hides the row entirely. There is no price fallback as in the
        /// non-model case, and data that is not a PlanModelFund is hidden too.
        /// </summary>
        static OwnershipRow MapModelOwnershipRow(IPlanFund iPlanFund, FundOverview fundOverview)
        {
            if (!(iPlanFund is PlanModelFund))
                return new OwnershipRow
                {
                    ShowOwnershipRow = false
                };

            var balance = fundOverview.Fund.Balance;
            var percentage = fundOverview.Fund.Percentage;
            if ((balance ?? default(decimal)) == default(decimal) && (percentage ?? default(decimal)) == default(decimal))
            {
                return new OwnershipRow
                {
                    ShowOwnershipRow = false
                };
            }

            return new OwnershipRow
            {
                Balance = balance?.ToDollarValueString(),
                BalanceDate = fundOverview.Fund.PriceDate.ToEstString() ?? "",
                PercentPortfolio = percentage.ToPercentValueString()
            };
        }

        void MapApiDataToListViewData(Tuple<IPlanFund, FundOverview> obj) =>
            MapApiDataToListViewData(obj.Item1, obj.Item2);

        /// <summary>
        /// In the real path, the URIs are set before the rows are built so the link callbacks
        /// inside the rows read this response's URLs. The dummy path stores fixed URIs instead.
        /// </summary>
        void MapApiDataToListViewData(IPlanFund investmentOption, FundOverview fundOverview)
        {
            IEnumerable<IFundDetailsListItem> data;
            if (UseDummyData)
            {
                var result = FundDetailsDummyData.GetSelectedListDataset(HandleModelMakeupPressedAction, HandleMorningStarButtonPressedAction);
                _factSheetOrFundInfoUri = new Uri("https://google.com");
                _prospectusUri = new Uri("https://google.com");
                _details.SetData(result?.ToList());
            }
            else
            {
                SetLinkUris(investmentOption, _isDalviTec);

                data = MapApiDataToListViewData(investmentOption, fundOverview,
                    OnFactSheetOrFundInfoLinkPressed, OnProspectusLinkPressed, HandleModelMakeupPressedAction, HandleMorningStarButtonPressedAction,
                    HandleExpenseRatioButtonPressedAction, DetermineOwnershipStatus(fundOverview), _isDalviTec);

                _details.SetData(data?.ToList());
            }
        }

        /// <summary>
        /// Each URL is applied only when non-empty. new Uri throws UriFormatException for a string
        /// that is not an absolute URI.
        /// </summary>
        void SetLinkUris(IPlanFund investmentOption, bool isDalviTec)
        {
            if (!string.IsNullOrEmpty(investmentOption.ProspectusUrl))
            {
                _prospectusUri = new Uri(investmentOption.ProspectusUrl);
            }

            // For the mutual brand the fact-sheet slot holds DalviTecFundLinkUrl, and FactSheetUrl
            // is ignored. For other brands the reverse holds.
            if (isDalviTec)
            {
                if (!string.IsNullOrEmpty(investmentOption.DalviTecFundLinkUrl))
                {
                    _factSheetOrFundInfoUri = new Uri(investmentOption.DalviTecFundLinkUrl);
                }
            }
            else if (!string.IsNullOrEmpty(investmentOption.FactSheetUrl))
            {
                _factSheetOrFundInfoUri = new Uri(investmentOption.FactSheetUrl);
            }
        }

        /// <summary>
        /// Builds rows in a fixed order. That order is rating, benchmark, description, shares,
        /// price, expense ratio, then model chart and rebalance, performance, links and
        /// disclaimers. Each row after the description appears only when its condition holds.
        /// </summary>
        static IEnumerable<IFundDetailsListItem> MapApiDataToListViewData(
            IPlanFund apiData,
            FundOverview fundOverview,
            Action<bool> onFactSheetLinkPressed,
            Action<bool> onProspectusLinkPressed,
            Action handleModelMakeupPressedAction,
            Action handleMorningStarButtonPressedAction,
            Action handleExpenseRatioPressedAction,
            FundName.FundOwnershipType ownershipType,
            bool isDalviTec)
        {
            var result = new List<IFundDetailsListItem>();
            var isModel = apiData.Type == FundType.Model;

            // The row is skipped only for Norating. Unknown still adds a row, with a null rating
            // from MapMorningStarRating.
            if (apiData.MorningstarRating != MorningstarRating.Norating)
            {
                result.Add(new MorningStarRow
                {
                    OnItemPressed = handleMorningStarButtonPressedAction,
                    Rating = MapMorningStarRating(apiData.MorningstarRating)
                });
            }

            if (!String.IsNullOrEmpty(apiData.MorningstarSecondaryBenchmark))
            {
                result.Add(new BenchmarkRow
                {
                    Benchmark = BenchmarkStyleableString(apiData.MorningstarSecondaryBenchmark)
                });
            }

            // The description row is always added. Its button shows only for non-model funds with
            // a description, and the separator only for non-model funds.
            result.Add(new FundDescription
            {
                Description = apiData.Description,
                ShouldShowButton = (!isModel) && (!string.IsNullOrEmpty(apiData.Description)),
                ShouldShowSeparator = !isModel
            });

            // A null or zero share count adds no row. The format groups thousands and keeps up to
            // four decimals, so 1234.56789 becomes "1,234.5679" and 12 becomes "12".
            if ((fundOverview.Fund.Shares ?? default(decimal)) > default(decimal))
            {
                result.Add(new SharesRow
                {
                    SharesCount = fundOverview.Fund.Shares.Value.ToString("#,##0.####")
                });
            }


            // Price rows appear only for Default and Core funds. The date is shown only when the
            // fund is owned, meaning it has a positive share count.
            if (apiData.Type == FundType.Default || apiData.Type == FundType.Core)
            {
                var apiDataCastedToFund = apiData as PlanFund;
                result.Add(new PriceRow()
                {
                    Price = apiDataCastedToFund.Price.ToDollarValueString(2, "").ToDollarStyleableString(),
                    Date = ownershipType == FundName.FundOwnershipType.Owned ? apiDataCastedToFund.PriceDate.ToEstString() : null
                });
            }


            if (apiData.Type == FundType.Default || apiData.Type == FundType.Core)
            {
                // The expense ratio is shown with three decimals, or as a not-available value via
                // GetStyleablePercentOrNA.
                result.Add(new ExpenseRatioRow(handleExpenseRatioPressedAction)
                {
                    Value = apiData.ExpenseRatio.GetStyleablePercentOrNA(3)
                });
            }

            // Model funds get the ring chart of target composition and a rebalance row. A null
            // balance is passed as 0.
            if (isModel)
            {
                var modelPlanFundData = apiData as PlanModelFund;
                result.Add(new ModelRingChart(handleModelMakeupPressedAction)
                {
                    ChartKeyTitle = LocalizedStrings.ModelDetails_Chart_Title,
                    SeeInvestmentsButtonText = LocalizedStrings.ModelDetails_See_Investments_Button,
                    AssetTopCategories = MapModelCategoryData(modelPlanFundData.TargetSubFundComposition, fundOverview.Fund.Balance.GetValueOrDefault())
                });
                result.Add(MapRebalanceData(modelPlanFundData));
            }

            if (apiData.PastPerformance != null)
            {
                result.Add(MapPerformanceData(apiData));
            }

            // The row is built first because its own ShowFactSheet and ShowProspectus flags decide
            // whether it is added.
            var linksRow = new LinksRow(isDalviTec, apiData, onFactSheetLinkPressed, onProspectusLinkPressed, apiData.DalviTecFundLinkUrl);

            if (linksRow.ShowFactSheet || linksRow.ShowProspectus)
            {
                result.Add(linksRow);
            }

            if (apiData.Disclaimers != null)
            {
                result.Add(new DisclaimersRow()
                {
                    Disclaimers = apiData.Disclaimers.ToList()
                });
            }

            // Null entries are dropped lazily. The caller's ToList materialises the final list.
            return result.Where(x => x != null);
        }

        /// <summary>
        /// 1 January 1900 marks a missing date, and only the date part is compared. The visible
        /// text uses LocalizedStrings.NotAvailable, while the spoken label uses
        /// AccessibilityStrings.NotAvailable.
        /// </summary>
        static ModelRebalanceRow MapRebalanceData(PlanModelFund modelPlanFundData)
        {
            var empty = new DateTime(1900, 1, 1);
            var last = modelPlanFundData.RebalanceDetails.LastRebalanceDate;
            var next = modelPlanFundData.RebalanceDetails.NextRebalanceDate;
            var lastRebalanceDateString = (last.Date == empty.Date ? LocalizedStrings.NotAvailable : last.ToEstString());
            var nextRebalanceDateString = (next.Date == empty.Date ? LocalizedStrings.NotAvailable : next.ToEstString());

            var accessibilityLabel = string.Format(AccessibilityStrings.ModelDetail_RebalanceRow,
                last.Date == empty.Date ? AccessibilityStrings.NotAvailable : lastRebalanceDateString,
                next.Date == empty.Date ? AccessibilityStrings.NotAvailable : nextRebalanceDateString);

            return new ModelRebalanceRow
            {
                LastRebalanceDate = lastRebalanceDateString,
                NextRebalanceDate = nextRebalanceDateString,
                AccessiblityLabel = accessibilityLabel
            };
        }

        /// <summary>
        /// Each target top category becomes one chart entry. ChartData scales the percentage by
        /// 100, so 0.35 becomes 35. An empty or missing composition yields an empty source via
        /// ToListOrEmpty.
        /// </summary>
        static ListDataSource<AssetTopCategory> MapModelCategoryData(List<PercentageByTopCategory> targetSubFundComposition, decimal balance)
        {
            List<AssetTopCategory> topCategories = targetSubFundComposition.Select(x => new AssetTopCategory()
            {
                TopCategoryType = x.TopCategory,
                PercentValue = x.Percentage.ToPercentValueString(),
                CategoryColor = x.TopCategory.MapApiDataToTopCategoryColor(),
                LongName = x.TopCategory.MapApiDataToTopCategoryLongName(),
                ShortName = x.TopCategory.MapApiDataToTopCategoryShortName(),
                ChartData = x.Percentage * 100, // The chart data is used to render the donut chart.
                CategorySectionHeaderAssessiblityLabel = x.TopCategory.MapApiDataToTopCategorySectionHeaderAssessibilityLabel(x.Percentage)
            }).ToListOrEmpty();

            var listSource = new ListDataSource<AssetTopCategory>();
            listSource.SetData(topCategories);
            return listSource;
        }

        /// <summary>
        /// Quarter details fill Tab1 and month details fill Tab2, each sorted by PerformanceType.
        /// Where never returns null, so both tabs always get a list, possibly an empty one.
        /// </summary>
        static IFundDetailsListItem MapPerformanceData(IPlanFund apiData)
        {
            var performanceData = new PerformanceData();

            var quarterPerformance = apiData.PastPerformance
                .Where(x => x.TimeFrame == PerformanceTimeFrame.Quarter)
                .OrderBy(x => x.Type);

            if (quarterPerformance != null)
            {
                var result = new List<PerformanceData.IPerformanceItem>();
                foreach (var performanceDetail in quarterPerformance)
                {
                    result.AddRange(MapPerformanceItems(performanceDetail,
                        apiData.InceptionDate,
                        apiData.FundPerformanceClass,
                        apiData.Type));
                }

                // Blocks end with dividers, so the outro label goes on the last non-divider item
                // of the whole tab.
                result.LastOrDefault(x => !(x is PerformanceData.PerformanceDivider))?.SetAdditionalAccessibilityLabel(AccessibilityStrings.InvestmentDetail_PerformanceSection_Outro);
                performanceData.Tab1PerformanceItems = result;
            }

            var monthPerformance = apiData.PastPerformance
                .Where(x => x.TimeFrame == PerformanceTimeFrame.Month)
                .OrderBy(x => x.Type);

            if (monthPerformance != null)
            {
                var result = new List<PerformanceData.IPerformanceItem>();
                foreach (var performanceDetail in monthPerformance)
                {
                    result.AddRange(MapPerformanceItems(performanceDetail,
                        apiData.InceptionDate,
                        apiData.FundPerformanceClass,
                        apiData.Type));
                }

                result.LastOrDefault(x => !(x is PerformanceData.PerformanceDivider))?.SetAdditionalAccessibilityLabel(AccessibilityStrings.InvestmentDetail_PerformanceSection_Outro);
                performanceData.Tab2PerformanceItems = result;
            }

            return performanceData;
        }

        /// <summary>
        /// Builds one block of items. Companystock yields nothing, and Market is shown only for
        /// stable-price funds. A Nav month block has a title, the 1-month row, six period rows,
        /// since-inception and a divider, which is 10 items. Money-market funds add a divider and
        /// the 7-day yield before the final divider.
        /// </summary>
        static IEnumerable<PerformanceData.IPerformanceItem> MapPerformanceItems(PerformanceDetail data, DateTime? inceptionDate, FundPerformanceClass fundPerformanceClass, FundType fundType)
        {
            var result = new List<PerformanceData.IPerformanceItem>();

            switch (data.Type)
            {
                case PerformanceType.Companystock:
                    return Enumerable.Empty<PerformanceData.IPerformanceItem>();
                case PerformanceType.Market:
                    if (fundPerformanceClass != FundPerformanceClass.Stableprice)
                        return Enumerable.Empty<PerformanceData.IPerformanceItem>();

                    result.Add(new PerformanceData.PerformanceTitle
                    {
                        Title = LocalizedStrings.FundDetails_Performance_Market,
                        AsOfDate = string.Format(LocalizedStrings.FundDetails_Performance_TotalReturndsNav_AsOf, data.AsOfDate.ToEstString())
                    });
                    break;
                case PerformanceType.Nav:
                    result.Add(new PerformanceData.PerformanceTitle
                    {
                        Title = LocalizedStrings.FundDetails_Performance_TotalReturnsNav,
                        AccessibilityLabel = string.Format(AccessibilityStrings.InvestmentDetail_NavTotalReturns, data.AsOfDate.ToEstString()),
                        AsOfDate = string.Format(LocalizedStrings.FundDetails_Performance_TotalReturndsNav_AsOf, data.AsOfDate.ToEstString())
                    });
                    break;
            }

            // The 1-month row exists only in month blocks, so quarter blocks start at 3 months.
            if (data.TimeFrame == PerformanceTimeFrame.Month)
            {
                result.Add(new PerformanceData.PerformancePercent
                {
                    Title = LocalizedStrings.FundDetails_Performance_Past1Month,
                    Percent = data.OneMonthPercentage.GetStyleablePercentOrNA(2),
                    AccessibilityLabel = MapAccessibilityLabelForRow(
                        LocalizedStrings.FundDetails_Performance_Past1Month,
                        data.OneMonthPercentage.GetStyleablePercentOrNotAvailable(2).String)
                });
            }

            result.Add(new PerformanceData.PerformancePercent
            {
                Title = LocalizedStrings.FundDetails_Performance_Past3Months,
                Percent = data.ThreeMonthsPercentage.GetStyleablePercentOrNA(2),
                AccessibilityLabel = MapAccessibilityLabelForRow(
                    LocalizedStrings.FundDetails_Performance_Past3Months,
                    data.ThreeMonthsPercentage.GetStyleablePercentOrNotAvailable(2).String)
            });

            result.Add(new PerformanceData.PerformancePercent
            {
                Title = LocalizedStrings.FundDetails_Performance_YTD,
                Percent = data.YearToDatePercentage.GetStyleablePercentOrNA(2),
                AccessibilityLabel = MapAccessibilityLabelForRow(
                    LocalizedStrings.FundDetails_Performance_YTD,
                    data.YearToDatePercentage.GetStyleablePercentOrNotAvailable(2).String)
            });

            result.Add(new PerformanceData.PerformancePercent
            {
                Title = LocalizedStrings.FundDetails_Performance_Past12Months,
                Percent = data.OneYearPercentage.GetStyleablePercentOrNA(2),
                AccessibilityLabel = MapAccessibilityLabelForRow(
                    LocalizedStrings.FundDetails_Performance_Past12Months,
                    data.OneYearPercentage.GetStyleablePercentOrNotAvailable(2).String)
            });

            result.Add(new PerformanceData.PerformancePercent
            {
                Title = LocalizedStrings.FundDetails_Performance_Past3Years,
                Percent = data.ThreeYearsPercentage.GetStyleablePercentOrNA(2),
                AccessibilityLabel = MapAccessibilityLabelForRow(
                    LocalizedStrings.FundDetails_Performance_Past3Years,
                    data.ThreeYearsPercentage.GetStyleablePercentOrNotAvailable(2).String)
            });

            result.Add(new PerformanceData.PerformancePercent
            {
                Title = LocalizedStrings.FundDetails_Performance_Past5Years,
                Percent = data.FiveYearsPercentage.GetStyleablePercentOrNA(2),
                AccessibilityLabel = MapAccessibilityLabelForRow(
                    LocalizedStrings.FundDetails_Performance_Past5Years,
                    data.FiveYearsPercentage.GetStyleablePercentOrNotAvailable(2).String)
            });

            result.Add(new PerformanceData.PerformancePercent
            {
                Title = LocalizedStrings.FundDetails_Performance_Past10Years,
                Percent = data.TenYearsPercentage.GetStyleablePercentOrNA(2),
                AccessibilityLabel = MapAccessibilityLabelForRow(
                    LocalizedStrings.FundDetails_Performance_Past10Years,
                    data.TenYearsPercentage.GetStyleablePercentOrNotAvailable(2).String)
            });

            // Since-inception is added for every block that reaches this point, whatever the fund
            // class.
            result.Add(MapSinceInceptionPerformanceItem(data.SinceInceptionPercentage, inceptionDate));
            if (fundPerformanceClass == FundPerformanceClass.Moneymarket)
            {
                result.Add(new PerformanceData.PerformanceDivider());
                result.Add(MapSevenDayYieldPerformanceItem(data.SevenDayYieldPercentage, data.SevenDayYieldAsOfDate));
            }

            result.Add(new PerformanceData.PerformanceDivider());

            return result;
        }

        /// <summary>
        /// If either the date or the percent is missing, the no-date title is used. For example, a
        /// known inception date with a null percent still gets the no-date title and label.
        /// </summary>
        static PerformanceData.PerformancePercent MapSinceInceptionPerformanceItem(decimal? percent, DateTime? date)
        {
            var incorrectDate = date == null || percent == null;
            string title = date != null
                ? string.Format(LocalizedStrings.FundDetails_Performance_SinceInceptionDate, date.ToEstString())
                : string.Empty;
            title = incorrectDate ? LocalizedStrings.FundDetails_Performance_SinceInception_NoDate : title;

            var percentSinceInception = percent.GetStyleablePercentOrNotAvailable(2);
            string accessibilityLabel = incorrectDate
                ? string.Format(AccessibilityStrings.InvestmentDetail_Performance_SinceInception_NoDate, percentSinceInception.String)
                : string.Format(AccessibilityStrings.InvestmentDetail_Performance_SinceInceptionDate, date.ToEstString(), percentSinceInception.String);

            return new PerformanceData.PerformancePercent()
            {
                Title = title,
                Percent = percent.GetStyleablePercentOrNA(2),
                AccessibilityLabel = accessibilityLabel
            };
        }

        /// <summary>
        /// Follows the same rule as since-inception: a missing date or a missing percent selects
        /// the no-date title and label.
        /// </summary>
        static PerformanceData.PerformancePercent MapSevenDayYieldPerformanceItem(decimal? percent, DateTime? asOfDate)
        {
            var incorrectDate = asOfDate == null || percent == null;

            string title = incorrectDate
                ? LocalizedStrings.FundDetails_Performance_7DayYield_NoDate
                : string.Format(LocalizedStrings.FundDetails_Performance_7DayYield, asOfDate.ToEstString());

            var styleablePercent = percent.GetStyleablePercentOrNotAvailable(2);
            string accessibilityLabel = incorrectDate
                ? string.Format(AccessibilityStrings.InvestmentDetail_Performance_7DayYield_NoDate, styleablePercent.String)
                : string.Format(AccessibilityStrings.InvestmentDetail_Performance_7DayYield, asOfDate.ToEstString(), styleablePercent.String);

            return new PerformanceData.PerformancePercent()
            {
                Title = title,
                Percent = percent.GetStyleablePercentOrNA(2),
                AccessibilityLabel = accessibilityLabel
            };
        }

        /// <summary>
        /// Maps the enum to a star count from 1 to 5. Norating, Unknown and any other value give
        /// null.
        /// </summary>
        static int? MapMorningStarRating(MorningstarRating morningstarRating)
        {
            switch (morningstarRating)
            {
                case MorningstarRating.Fivestar:
                    return 5;
                case MorningstarRating.Fourstar:
                    return 4;
                case MorningstarRating.Threestar:
                    return 3;
                case MorningstarRating.Twostar:
                    return 2;
                case MorningstarRating.Onestar:
                    return 1;
                case MorningstarRating.Norating:
                case MorningstarRating.Unknown:
                default:
                    return null;
            }
        }

        AlertViewData MapExceptionToAlertViewData(Exception exception)
        {
            return new AlertViewData
            {
                Message = LocalizedStrings.Error_Processing_Request_Message,
                PrimaryButtonText = LocalizedStrings.OK
            };
        }

        /// <summary>
        /// An empty benchmark is replaced by the unavailable text. The emphasis range starts at 0
        /// and is sized by BenchmarkTitle.Length, so only the title prefix before the space is
        /// emphasised.
        /// </summary>
        static StyleableString BenchmarkStyleableString(string benchmark)
        {
            if (String.IsNullOrEmpty(benchmark)) {
                benchmark = LocalizedStrings.FundDetails_Benchmark_Unavailable;
            }
            return new StyleableString(BenchmarkTitle + " " + benchmark).SetStyleForRange((0, BenchmarkTitle.Length),
                StyleableString.Styles.EmphasizedText);
        }

        /// <summary>
        /// A positive share count means Owned. A null or zero count means Available.
        /// </summary>
        static FundName.FundOwnershipType DetermineOwnershipStatus(FundOverview fundOverview)
        {
            return ((fundOverview.Fund.Shares ?? default(decimal)) > default(decimal))
                ? FundName.FundOwnershipType.Owned
                : FundName.FundOwnershipType.Available;
        }

        /// <summary>
        /// Combines a row title and its value text into one spoken label through the shared format
        /// string.
        /// </summary>
        static string MapAccessibilityLabelForRow(string label, string value)
        {
            return string.Format(AccessibilityStrings.InvestmentDetail_TableRow_Generic, label, value);
        }
    }
}
