/*
 * Drives the savings-rate editing screen. It keeps one page per plan deferral tax type in a
 * replayed page-data stream, tracks which page is selected, and turns the page view models'
 * current values into a savings-rate change. Pressing Review reads the latest page data only when
 * no validation is in flight and pairs it with the plan balance. It then validates the change
 * through the repository, stores the results in the change and consequences repositories, and
 * navigates to the consequences or review screen. Closing or cancelling first checks whether any
 * page's rate changed and asks for confirmation before returning to the dashboard.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Shared.Resources.Localization;
using Shared.Source.Analytics;
using Shared.Source.Api.Veldania;
using Shared.Source.App.Base;
using Shared.Source.App.Shared;
using Shared.Source.GraphQL.AppModels;
using static Shared.Source.GraphQL.AppModels.SavingsRateModel;
using Shared.Source.Platform;
using Shared.Source.Util;
using Shared.Source.Util.Extensions;
using static Shared.Source.App.SavingsRate.SavingsRatePageViewModel;
using DashboardPlan = Shared.Source.GraphQL.AppModels.DashboardModel.Plan;

namespace Shared.Source.App.SavingsRate
{
    public partial class SavingsRateDetailsViewModel : NavigationViewModel, IViewModel
    {
        private readonly string _tag = typeof(SavingsRateDetailsViewModel).FullName;
        private readonly ILogger _logger;
        private readonly IAnalyticsController _analyticsController;
        private readonly IVeldaniaRepository _veldaniaRepository;
        private readonly ISavingsRateChangeRepository _savingsRateChangeRepository;
        private readonly IConsequencesRepository _consequencesRepository;

        // private backing observables
        private readonly Subject<AlertViewData> _showDismissalAlert = new Subject<AlertViewData>();
        /// <summary>
        /// Holds only the latest page data, so each Take(1) read in the handlers below gets the
        /// current pages and selection at once. Updates read it once and push a modified value back
        /// with OnNext.
        /// </summary>
        private readonly ReplaySubject<PageData> _pageData = new ReplaySubject<PageData>(1);
        private readonly Subject<AlertViewData> _validationError = new Subject<AlertViewData>();
        /// <summary>
        /// Starts at false so WithLatestFrom in GetPageDataIfNotLoading always has a latest value.
        /// WithLatestFrom drops items that arrive before its second source has emitted, so without
        /// this seed the first Review press would produce nothing.
        /// </summary>
        private readonly BehaviorSubject<bool> _loadingEvent = new BehaviorSubject<bool>(false);

        // public observables
        public IObservable<AlertViewData> ShowDismissalAlert => _showDismissalAlert;
        public IObservable<PageData> PageData => _pageData;
        public IObservable<AlertViewData> ValidationError => _validationError;
        public IObservable<bool> Loading => _loadingEvent;

        public static string CloseButtonText => LocalizedStrings.Close;
        public static string Title => LocalizedStrings.Savings_Rate_Screen_Title;
        public static string CloseButtonAccessibilityString => AccessibilityStrings.Close_Button;
        /// <summary>
        /// ToUpper without a culture argument upper-cases with the current culture.
        /// </summary>
        public static string ContinueButtonTitle => LocalizedStrings.Review.ToUpper();
        public static string CancelButtonTitle => LocalizedStrings.Cancel.ToUpper();


        /// <summary>
        /// Static, so the last selected tax type is shared by every instance and outlives this view
        /// model. It is written by SetInitialTaxType and HandlePageSelected.
        /// </summary>
        public static DeferralTaxType SelectedTaxType;
        /// <summary>
        /// Emits false and then at most one true, once any page has reported a state other than
        /// Unchanged; see MapPageDataToSavingsRateChanged.
        /// </summary>
        public readonly IObservable<bool> SavingsRatesChanged;
        public readonly IObservable<IBrand> PartnerBrand;

        private readonly IObservable<decimal> _balance;


        public SavingsRateDetailsViewModel(ILogger logger,
            IAnalyticsController analyticsController,
            IVeldaniaRepository veldaniaRepository,
            IBrandingHelper brandingHelper,
            ISavingsRateChangeRepository savingsRateChangeRepository,
            IConsequencesRepository consequencesRepository) : base(analyticsController)
        {
            _logger = logger;
            _analyticsController = analyticsController;
            _veldaniaRepository = veldaniaRepository;
            _savingsRateChangeRepository = savingsRateChangeRepository;
            _consequencesRepository = consequencesRepository;

            // The plan is chosen by the iid read once here, and both streams derived below share
            // this source.
            var dashboardPlan = _veldaniaRepository.GetDashboardDataObservable().SelectPlan(_veldaniaRepository.GetSelectedPlanIid());
            // Errors are swapped for null and then filtered out, so a failed dashboard load leaves
            // PartnerBrand silent instead of ending it with an error.
            var dashboard = dashboardPlan
                .Catch<DashboardPlan, Exception>((_) => Observable.Return((DashboardPlan) null))
                .FilterNonNull();

            PartnerBrand = dashboard.SelectBrand().MapBrand(brandingHelper);
            _balance = dashboardPlan.FilterNonNull().SelectBalance().Select(it => it.Amount); // a failed request reaches the validation's error alert
            // Built before the placeholder below is published. It is lazy, so it reads whichever
            // page data is latest when something first subscribes.
            SavingsRatesChanged = MapPageDataToSavingsRateChanged(PageData);
            // Seeds the replay subject with CurrentIndex -1, the same index Array.FindIndex yields
            // when nothing matches, before GetPageData runs.
            _pageData.OnNext(new PageData{CurrentIndex = -1});
            GetPageData();
        }


        /// <summary>
        /// The lifecycle hooks only log, and the setup data is ignored.
        /// </summary>
        public void SetUp(ISetupData setupData = null)
        {
            _logger.Debug(_tag, nameof(SetUp));
        }

        public void ViewDidShow()
        {
            _logger.Debug(_tag, nameof(ViewDidShow));
        }

        public void TearDown()
        {
            _logger.Debug(_tag, nameof(TearDown));
        }

        public void RevertToInitialValues()
        {
        }

        /// <summary>
        /// Reads the latest page data once, fires the screen-viewed event for the tax type, selects
        /// the first page with that tax type and republishes. When no page matches, CurrentIndex
        /// becomes -1, as in the placeholder.
        /// </summary>
        public void SetInitialTaxType(DeferralTaxType taxType)
        {
            _pageData
                .Take(1)
                .Select(pageData =>
                {
                    FirePageViewedAnalyticsEvent(taxType);
                    var index = Array.FindIndex(pageData.Pages, (page) => page.TaxType.Equals(taxType));
                    pageData.CurrentIndex = index;
                    return pageData;
                })
                .SafeSubscribe(data => _pageData.OnNext(data));

            SelectedTaxType = taxType;
        }

        /// <summary>
        /// Fires the cancel event with the selected screen name and the list of changed tax types,
        /// then takes the same dismissal path as the close button.
        /// </summary>
        public void HandleBottomCancelButtonPressed()
        {
            _pageData
                .Take(1)
                .SafeSubscribe(async pageData => await FireCancelPageCloseAnalyticsEventAsync(pageData));

            HandleDismissAction();
        }

        /// <summary>
        /// Builds a one-shot pipeline from page data to change to validation. If validation is
        /// already loading, the page data is filtered out before any change is built and nothing
        /// happens.
        /// </summary>
        public void HandleBottomContinueButtonPressed()
        {
            var pageData = GetPageDataIfNotLoading();
            var savingsRateChange = GetSavingsRateChangesFromPageData(pageData);
            ValidateSavingsRateChange(savingsRateChange);
        }

        private IObservable<PageData> GetPageDataIfNotLoading()
        {
            // Pairs the single latest page data with the current loading flag.
            // PageDataSubmitLoadingCheck turns it into null while loading, and FilterNonNull drops
            // it, so the result completes without a value.
            return PageData
                .Take(1)
                .WithLatestFrom(Loading, PageDataSubmitLoadingCheck)
                .FilterNonNull();
        }

        private IObservable<SavingsRateChange> GetSavingsRateChangesFromPageData(IObservable<PageData> pageData)
        {
            // The plan iid is read when the pipeline is built, not when it emits.
            var iId = _veldaniaRepository.GetSelectedPlanIid();
            return pageData
                .Select(data => MapPageDataToSavingsRateChange(data, iId))
                .FilterNonNull();
        }

        /// <summary>
        /// Fires the close event, then lets HandleDismissAction choose between the confirmation
        /// alert and leaving.
        /// </summary>
        public void HandleCloseButtonPressed()
        {
            _pageData
                .Take(1)
                .SafeSubscribe(async pageData => await FirePageCloseAnalyticsEventAsync(pageData));

            HandleDismissAction();
        }

        /// <summary>
        /// Yes in the confirmation alert reports the choice and leaves for the dashboard.
        /// </summary>
        private void HandleCancellationConfirmed()
        {
            _pageData
                .Take(1)
                .SafeSubscribe(async pageData => await FireCancellationDialogSelectionAnalyticsEventAsync(pageData, true));

            OnDismissal();
        }

        /// <summary>
        /// No in the confirmation alert only reports the choice, so the user stays on the screen
        /// with their edits.
        /// </summary>
        private void HandleCancellationCancelled()
        {
            _pageData
                .Take(1)
                .SafeSubscribe(async pageData => await FireCancellationDialogSelectionAnalyticsEventAsync(pageData, false));
        }

        /// <summary>
        /// Takes the current changed flag once. A true flag becomes an alert whose Yes and No
        /// buttons call HandleCancellationConfirmed and HandleCancellationCancelled, while a false
        /// flag maps to null and dismisses at once. With no pages the flag stream emits nothing, so
        /// neither happens.
        /// </summary>
        public void HandleDismissAction()
        {
            SavingsRatesChanged
                .Take(1)
                .Select(changed => MapSavingsRateChangedToAlertViewData(changed, HandleCancellationConfirmed, HandleCancellationCancelled))
                .SafeSubscribe(alertViewData =>
                {
                    if (alertViewData != null)
                    {
                        _showDismissalAlert.OnNext(alertViewData);
                    }
                    else
                    {
                        OnDismissal();
                    }
                });
        }

        /// <summary>
        /// Ignores a reselection of the current index, so staying on a page fires no viewed event
        /// and pushes no update. Analytics and SelectedTaxType are updated before the new page data
        /// is published. Page is a value type, so for an index outside the pages ElementAtOrDefault
        /// yields a default Page and its default tax type is used.
        /// </summary>
        public void HandlePageSelected(int index)
        {
            _pageData
                .Take(1)
                .Where((pageData) => pageData.CurrentIndex != index)
                .Select((pageData) =>
                {
                    pageData.CurrentIndex = index;
                    return pageData;
                })
                .Also((pageData) =>
                {
                    var taxType = pageData.Pages.ElementAtOrDefault(index).TaxType;
                    FirePageViewedAnalyticsEvent(taxType);
                    SelectedTaxType = taxType;
                })
                .SafeSubscribe(pageData => _pageData.OnNext(pageData));
        }

        /// <summary>
        /// Shared exit path: fires the close event and navigates to the dashboard.
        /// </summary>
        private void OnDismissal()
        {
            _pageData
                .Take(1)
                .SafeSubscribe(async pageData => await FirePageCloseAnalyticsEventAsync(pageData));

            FireNavEvent(NavigationDestinations.Dashboard);
        }

        /// <summary>
        /// Waits for one change and one balance value, raises loading, calls ValidateSavingsRates
        /// with both, and lowers loading in Finally whether the call succeeds or fails. Errors from
        /// the change, the balance or the call all reach OnValidationFailed.
        /// </summary>
        private void ValidateSavingsRateChange(IObservable<SavingsRateChange> savingsRateChange)
        {
            savingsRateChange
                .Take(1)
                .CombineLatest(_balance.Take(1))
                .Do((_) => _loadingEvent.OnNext(true))
                .SelectMany(it => _veldaniaRepository.ValidateSavingsRates(it.Item1, it.Item2)
                    .Select((consequences) =>
                    {
                        // Stored before the result is passed on, because OnValidationSuccess reads
                        // ShouldShowConsequences from the repository to choose the next screen.
                        _consequencesRepository.Consequences = consequences;

                        // Only the pre-tax rate's previous and new values are recorded for the
                        // consequences screen.
                        SavingsRateUtil.FindTaxType(it.Item1.SavingsRates, DeferralTaxType.PreTax).Let((rateData) =>
                        {
                            _consequencesRepository.OldSavingsRate = rateData.PreviousValue;
                            _consequencesRepository.NewSavingsRate = rateData.Value;
                        });

                        // Passes the submitted change, not the consequences, on to
                        // OnValidationSuccess.
                        return it.Item1;
                    })
                    .Finally(() => _loadingEvent.OnNext(false))
                )
                .Subscribe(OnValidationSuccess,OnValidationFailed);
        }

        /// <summary>
        /// The change is stored in the repository before navigating, so the next screen can read
        /// it.
        /// </summary>
        private void OnValidationSuccess(SavingsRateChange savingsRateChange)
        {
            _pageData.Take(1)
                .SafeSubscribe(async page => await FireContinueSuccessEventAsync(page));

            _savingsRateChangeRepository.SetSavingsRateChanges(savingsRateChange);

            // Consequences were set during validation, just before this runs.
            if (_consequencesRepository.Consequences.ShouldShowConsequences)
            {
                FireNavEvent(NavigationDestinations.SavingsRateConsequences);
            }
            else
                FireNavEvent(NavigationDestinations.SavingsRateReview);
        }

        private void OnValidationFailed(Exception ex)
        {
            _pageData.Take(1)
                .SafeSubscribe(async page => await FireContinueFailedEventAsync(page, ex));

            // The alert's OK action depends on the exception kind: one handler reports a
            // connection error, the other an unexpected error.
            var alert = SavingsRateUtil.MapExceptionToErrorAlertViewData(ex, HandleConnectionErrorOkPressed, HandleUnexpectedErrorOkPressed);
            _validationError.OnNext(alert);
        }

        private void HandleConnectionErrorOkPressed()
        {
            _analyticsController.FireEvent(AnalyticsEvent.SavingsRateErrorNoConnection);
        }

        private void HandleUnexpectedErrorOkPressed()
        {
            _analyticsController.FireEvent(AnalyticsEvent.SavingsRateErrorUnexpected);
        }

        private async Task FireContinueSuccessEventAsync(PageData pageData)
        {
            var success = new EventParameter(EventParameter.Name.SavingsRateChangeStatus, EventParameter.Value.Success);
            await FireContinueEventAsync(pageData, success);
        }

        private async Task FireContinueFailedEventAsync(PageData pageData, Exception ex)
        {
            var failure = new EventParameter(EventParameter.Name.SavingsRateChangeStatus, EventParameter.Value.Failure);
            var source = AnalyticsUtil.MapExceptionToErrorSource(ex);
            await FireContinueEventAsync(pageData, failure, source);
        }

        /// <summary>
        /// Fires nothing unless a page is selected, its rate is increased or decreased, and its tax
        /// type is after-tax, pre-tax or Roth. Only the selected page's state is reported, not the
        /// other pages'.
        /// </summary>
        private async Task FireContinueEventAsync(PageData pageData, EventParameter status, EventParameter errorSource = null)
        {
            var selectedPageNullable = GetSelectedPage(pageData);
            if (!selectedPageNullable.HasValue) return;
            var selectedPage = selectedPageNullable.Value;

            var analyticsEvent = await MapPageDataToContinueEventAsync(selectedPage);
            if (!analyticsEvent.HasValue) return;

            var type = MapTaxTypeToSavingsRateTypeParameter(selectedPage.TaxType);
            if (type == null) return;

            _analyticsController.FireEvent(analyticsEvent.Value, status, errorSource, type);
        }

        private async Task FirePageCloseAnalyticsEventAsync(PageData pageData)
        {
            // The parameter list is empty when no page is selected and no page changed.
            var eventParameters = await GetScreenNameAndTypeChangesParametersAsync(pageData);
            _analyticsController.FireEvent(AnalyticsEvent.SavingsRateClose, eventParameters.ToArray());
        }

        private async Task FireCancelPageCloseAnalyticsEventAsync(PageData pageData)
        {
            var eventParameters = await GetScreenNameAndTypeChangesParametersAsync(pageData);
            _analyticsController.FireEvent(AnalyticsEvent.SavingsRateCancel, eventParameters.ToArray());
        }

        private async Task FireCancellationDialogSelectionAnalyticsEventAsync(PageData pageData, bool cancellationConfirmed)
        {
            var selection = new EventParameter(EventParameter.Name.SavingsRateCancelSelection, cancellationConfirmed ? EventParameter.Value.Yes : EventParameter.Value.No);
            var eventParameters = await GetScreenNameAndTypeChangesParametersAsync(pageData);
            eventParameters.Add(selection);
            _analyticsController.FireEvent(AnalyticsEvent.SavingsRateCancelConfirmation, eventParameters.ToArray());
        }

        private void FirePageViewedAnalyticsEvent(DeferralTaxType taxType)
        {
            var analyticsEvent = MapTaxTypeToAnalyticsEvent(taxType);
            if (!analyticsEvent.HasValue) return;
            _analyticsController.FireEvent(analyticsEvent.Value);
        }

        /// <summary>
        /// The index is passed to ElementAtOrNull unchanged, including the -1 placeholder, and a
        /// missing page comes back as a null Page.
        /// </summary>
        private static PageData.Page? GetSelectedPage(PageData pageData)
        {
            return pageData.Pages.ElementAtOrNull(pageData.CurrentIndex);
        }

        private static PageData MapPagesFromPlan(Plan plan, IAnalyticsController analytics)
        {
            // One value type covers the whole plan: every page shows dollars when the plan's rates
            // are in dollars, and percentages otherwise.
            var valueType = SavingsRateUtil.SavingsRatesAreInDollars(plan) ? DeferralType.Dollar : DeferralType.Percent;

            // One page per deferral, in the plan's deferral order, each with its own
            // SavingsRatePageViewModel.
            var pages =
                plan.Deferrals.Select(deferral => MapPageFromDeferral(deferral, valueType, analytics))
                    .ToArray();

            return new PageData {Pages = pages};
        }

        private static PageData.Page MapPageFromDeferral(Deferral deferral, DeferralType valueType, IAnalyticsController analytics)
        {
            var title = deferral.TaxType.ShortLocalizedName();
            // A missing amount counts as 0. A percent plan whose deferral has no PercentageAmount
            // starts at 0 and later reports 0 as PreviousValue.
            var viewModelValue = valueType == DeferralType.Dollar ? deferral.DollarAmount : deferral.PercentageAmount;
            return new PageData.Page
            {
                Title = title,
                TaxType = deferral.TaxType,
                ViewModel = new SavingsRatePageViewModel(valueType, deferral, analytics),
                MoneyTypeNumber = deferral.MoneyTypeNumber,
                MoneyTypeName = deferral.MoneyTypeName,
                InitialSavingsRateValue = viewModelValue ?? 0
            };
        }

        /// <summary>
        /// Builds the shared parameters of the close, cancel and cancel-confirmation events: the
        /// selected page's screen name and the list of changed tax types, each added only when
        /// present.
        /// </summary>
        private static async Task<List<EventParameter>> GetScreenNameAndTypeChangesParametersAsync(PageData pageData)
        {
            var page = GetSelectedPage(pageData);
            var name = page.HasValue ? MapTaxTypeToScreenNameParameter(page.Value.TaxType) : null;
            var changes = await MapPageDataToSavingsRateTypeChangesParameterAsync(pageData);

            var eventParameters = new List<EventParameter>();
            if (name != null) { eventParameters.Add(name); }
            if (changes != null) { eventParameters.Add(changes); }

            return eventParameters;
        }

        private static async Task<EventParameter> MapPageDataToSavingsRateTypeChangesParameterAsync(PageData pageData)
        {
            // Reads every page's first change state concurrently and waits for all of them.
            var changeValues = await Task.WhenAll(pageData.Pages
                .Select(MapPageToSavingsRateTypeChangeAsync));

            // Unchanged pages and other tax types map to null and are dropped. If pre-tax
            // increased and Roth decreased, the descriptions of IncreasePreTax and DecreaseRoth
            // are joined by a comma in page order.
            var changeList = changeValues
                .ToListOrEmpty()
                .FilterNonNull()
                .Select(it => it.GetDescription());

            var changes = string.Join(",", changeList);

            // With no changes the joined string is empty, and no parameter is produced.
            return string.IsNullOrEmpty(changes)
                ? null
                : new EventParameter(EventParameter.Name.SavingsRateTypeChanges, changes);
        }

        private static async Task<EventParameter.Value?> MapPageToSavingsRateTypeChangeAsync(PageData.Page page)
        {
            // Awaits the first state the page view model emits. States other than Increased and
            // Decreased yield no value.
            var changeState = await page.ViewModel.SavingsRateState.FirstAsync().GetAwaiter();
            switch (changeState)
            {
                case SavingsRateStates.Increased:
                    return page.TaxType switch
                    {
                        DeferralTaxType.AfterTax => EventParameter.Value.IncreaseAfterTax,
                        DeferralTaxType.PreTax => EventParameter.Value.IncreasePreTax,
                        DeferralTaxType.Roth => EventParameter.Value.IncreaseRoth,
                        _ => null
                    };
                case SavingsRateStates.Decreased:
                    return page.TaxType switch
                    {
                        DeferralTaxType.AfterTax => EventParameter.Value.DecreaseAfterTax,
                        DeferralTaxType.PreTax => EventParameter.Value.DecreasePreTax,
                        DeferralTaxType.Roth => EventParameter.Value.DecreaseRoth,
                        _ => null
                    };
                default:
                    return null;
            }
        }

        private static EventParameter MapTaxTypeToSavingsRateTypeParameter(DeferralTaxType taxType)
        {
            // The cast gives the switch a nullable Value type, so the null default arm compiles.
            var value = taxType switch
            {
                DeferralTaxType.AfterTax => EventParameter.Value.AfterTax as EventParameter.Value?,
                DeferralTaxType.PreTax => EventParameter.Value.PreTax,
                DeferralTaxType.Roth => EventParameter.Value.Roth,
                _ => null
            };
            return value == null ? null : new EventParameter(EventParameter.Name.SavingsRateType, value.Value);
        }

        private static EventParameter MapTaxTypeToScreenNameParameter(DeferralTaxType taxType)
        {
            // The screen name reuses the description of the screen-viewed event for that tax type.
            var value = MapTaxTypeToAnalyticsEvent(taxType);
            return value == null ? null : new EventParameter(EventParameter.Name.ScreenName, value.Value.GetDescription());
        }

        private static AnalyticsEvent? MapTaxTypeToAnalyticsEvent(DeferralTaxType taxType)
        {
            return taxType switch
            {
                DeferralTaxType.AfterTax => AnalyticsEvent.ScreenSavingsRateAfterTax,
                DeferralTaxType.PreTax => AnalyticsEvent.ScreenSavingsRatePreTax,
                DeferralTaxType.Roth => AnalyticsEvent.ScreenSavingsRateRoth,
                _ => null
            };
        }

        private static async Task<AnalyticsEvent?> MapPageDataToContinueEventAsync(PageData.Page page)
        {
            var changeState = await page.ViewModel.SavingsRateState.FirstAsync().GetAwaiter();
            return changeState switch
            {
                SavingsRateStates.Increased => AnalyticsEvent.SavingsRateIncreaseContinue,
                SavingsRateStates.Decreased => AnalyticsEvent.SavingsRateDecreaseContinue,
                _ => null
            };
        }

        /// <summary>
        /// Every page becomes a rate entry, changed or not, so the change carries all deferrals
        /// with their previous and current values under the given plan iid.
        /// </summary>
        private static SavingsRateChange MapPageDataToSavingsRateChange(PageData pages, long iId)
        {
            var savingsRates = pages.Pages
                .ToListOrEmpty()
                .Select(MapPageToChangeData)
                .ToListOrEmpty();

            return new SavingsRateChange()
            {
                IId = iId,
                SavingsRates = savingsRates
            };
        }

        private static SavingsRateChange.SavingsRate MapPageToChangeData(PageData.Page page)
        {
            // The current value comes from the page view model when Review is pressed.
            // PreviousValue is the value captured when the page was built.
            var value = page.ViewModel.GetSavingsRate();
            return new SavingsRateChange.SavingsRate()
            {
                DeferralTaxType = page.TaxType,
                DeferralType = page.ViewModel.DeferralType,
                MoneyTypeNumber = page.MoneyTypeNumber,
                MoneyTypeName = page.MoneyTypeName,
                PreviousValue = page.InitialSavingsRateValue,
                Value = value
            };
        }

        /// <summary>
        /// Null means no confirmation is needed, and HandleDismissAction then dismisses directly.
        /// </summary>
        private static AlertViewData MapSavingsRateChangedToAlertViewData(bool changed, Action primaryButtonAction, Action cancelButtonAction)
        {
            if (!changed) return null;

            return new AlertViewData
            {
                Message = LocalizedStrings.Savings_Rate_Cancellation_Dialog_Title,
                CancelButtonText = LocalizedStrings.No,
                PrimaryButtonText = LocalizedStrings.Yes,
                PrimaryButtonAction = primaryButtonAction,
                CancelButtonAction = cancelButtonAction
            };
        }

        /// <summary>
        /// Watches the pages of the first page data seen at subscription and merges their change
        /// states. Scan keeps a running OR, so the flag stays true once any page leaves Unchanged,
        /// even if it later returns, and Distinct lets through only false and then true. For states
        /// Unchanged, Increased, Unchanged the scan yields false, true, true, and subscribers see
        /// false, true. Replay(1).RefCount shares one subscription and replays the last flag while
        /// anyone is subscribed; after all subscribers leave, the next one starts afresh.
        /// </summary>
        private static IObservable<bool> MapPageDataToSavingsRateChanged(IObservable<PageData> pageDataObservable)
        {
            return pageDataObservable
                .Take(1)
                .SelectMany(data => data.Pages)
                .Select(page => page.ViewModel.SavingsRateState)
                .Merge()
                .Scan(false, (result, nextState) => result || nextState != SavingsRateStates.Unchanged)
                .Distinct()
                .Replay(1)
                .RefCount();
        }

        /// <summary>
        /// Returning null while loading lets FilterNonNull drop the press.
        /// </summary>
        private static PageData? PageDataSubmitLoadingCheck(PageData pageData, bool loading)
        {
            return loading ? null : pageData;
        }
    }
}
