/*
 * Drives a retirement-outlook calculator screen: editable savings rate, salary, retirement age and
 * outside assets, read-only assumptions, and projected monthly income and balance. Every value
 * reaches the view through Rx subjects; PullData subscribes them to the outlook and calculation
 * streams, seeds each with a "--" placeholder, then calls GetDashboardData, GetSavingsRatesData
 * and GetOutlookData. The Parse methods copy loaded plans into the shared `_overridesRepo`, which
 * holds both the original values and the working copy that each edit changes through
 * UpdateCalcData. Saving writes that working copy and, when the pre-tax rate moved and changes are
 * allowed, validates the new rate before the screen navigates or closes the sheet.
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
using Shared.Source.App.SavingsRate;
using Shared.Source.GraphQL.AppModels;
using static Shared.Source.GraphQL.AppModels.SavingsRateModel;
using Shared.Source.App.Shared;
using Shared.Source.Platform;
using Shared.Source.Util;
using Shared.Source.Util.Extensions;

namespace Shared.Source.App.RetirementOutlook
{
    public partial class RetirementOutlookCalculatorViewModel : NavigationViewModel, IViewModel
    {
        /// <summary>
        /// Passed to SetUp; its Source chooses the screen HandleDismissAction returns to.
        /// </summary>
        public class SetupData : ISetupData
        {
            public NavigationSource Source;
        }
        /// <summary>
        /// Dashboard is also the fallback SetUp uses when no SetupData arrives.
        /// </summary>
        public enum NavigationSource
        {
            Dashboard, Consequences
        }

        public static string CloseButtonAccessibilityString => AccessibilityStrings.Close_Button;
        public static string CloseButtonText => LocalizedStrings.Close;

        public static string PageTitle => LocalizedStrings.Retirement_Outlook_Title;
        public static string PerMonthText => LocalizedStrings.Retirement_Outlook_Per_Month_In_Retirement.ToUpper();
        public static string PreTaxSavingsRate => LocalizedStrings.Retirement_Outlook_Pre_Tax_Savings_rate;
        public static string CurrentSalary => LocalizedStrings.Retirement_Outlook_Current_Annual_Salary;
        public static string RetirementAgeTitle => LocalizedStrings.Retirement_Outlook_Retirement_Age;
        public static string OutsideAssetsTitle => LocalizedStrings.Retirement_Outlook_Outside_Assets;
        public static string ProjectedBalanceAtString => LocalizedStrings.Retirement_Outlook_Projected_Balance;
        public static string SeeHowLink => LocalizedStrings.Retirement_Outlook_See_How_Link;
        public static string WereAssuming => LocalizedStrings.Retirement_Outlook_Were_Assuming;
        public static string RateWhileSavingTitle => LocalizedStrings.Retirement_Outlook_Rate_While_Saving;
        public static string RateWhileRetiredTitle => LocalizedStrings.Retirement_Outlook_Rate_When_Retired;
        public static string InflationTitle => LocalizedStrings.Retirement_Outlook_Inflation;
        public static string LifeExpectancyTitle => LocalizedStrings.Retirement_Outlook_Life_Expectancy;
        public static string IncludeSocSecTitle => LocalizedStrings.Retirement_Outlook_Soc_Sec;
        public static string MaritalStatusTitle => LocalizedStrings.Retirement_Outlook_Married;

        public static string SaveButtonText => LocalizedStrings.Submit;
        public static string CancelButtonText => LocalizedStrings.Cancel;
        public static string KeyboardDoneButtonText => LocalizedStrings.Done;

        /// <summary>
        /// The slider spans only 0 to 20 percent, while typed rates may reach 100, so the slider
        /// position is bounded separately from the rate text.
        /// </summary>
        public static int SliderMin => 0;
        public static int SliderMax => 20;
        public static string SliderMinLabel => $"{SliderMin}%";
        public static string SliderMaxLabel => $"{SliderMax}%";

        /// <summary>
        /// Unbounded replay subjects hand a late view subscriber every value pushed so far, ending
        /// with the newest, so the view settles on the current text.
        /// </summary>
        private readonly ReplaySubject<string> _perMonthValueReplaySubject = new ReplaySubject<string>();
        public IObservable<string> PerMonthValue => _perMonthValueReplaySubject;

        private readonly ReplaySubject<string> _rateValueReplaySubject = new ReplaySubject<string>();
        public IObservable<string> RateValue => _rateValueReplaySubject;

        /// <summary>
        /// Slider position in whole percent, already bounded to SliderMin..SliderMax.
        /// </summary>
        private readonly ReplaySubject<int> _rateSliderPositionReplaySubject = new ReplaySubject<int>();
        public IObservable<int> RateSliderPosition => _rateSliderPositionReplaySubject;

        /// <summary>
        /// The three rate colors start at Blue (rate unchanged) for the value and slider and Grey
        /// for the unfocused border; UpdateColorValue and UpdateRateBorderColorValue replace them.
        /// </summary>
        private readonly BehaviorSubject<SavingsRateUtil.RateColorValues> _rateValueColor = new BehaviorSubject<SavingsRateUtil.RateColorValues>(SavingsRateUtil.RateColorValues.Blue);
        public IObservable<SavingsRateUtil.RateColorValues> RateValueColor => _rateValueColor;

        private readonly BehaviorSubject<SavingsRateUtil.RateColorValues> _rateSliderColor = new BehaviorSubject<SavingsRateUtil.RateColorValues>(SavingsRateUtil.RateColorValues.Blue);
        public IObservable<SavingsRateUtil.RateColorValues> RateSliderColor => _rateSliderColor;

        private readonly BehaviorSubject<SavingsRateUtil.RateColorValues> _rateBorderColor = new BehaviorSubject<SavingsRateUtil.RateColorValues>(SavingsRateUtil.RateColorValues.Grey);
        public IObservable<SavingsRateUtil.RateColorValues> RateBorderColor => _rateBorderColor;

        private readonly ReplaySubject<string> _salaryReplaySubject = new ReplaySubject<string>();
        public IObservable<string> Salary => _salaryReplaySubject;

        private readonly ReplaySubject<string> _retirementAgeReplaySubject = new ReplaySubject<string>();
        public IObservable<string> RetirementAge => _retirementAgeReplaySubject;

        private readonly ReplaySubject<string> _outsideAssetsReplaySubject = new ReplaySubject<string>();
        public IObservable<string> OutsideAssets => _outsideAssetsReplaySubject;

        private readonly ReplaySubject<string> _projectedBalanceValueReplaySubject = new ReplaySubject<string>();
        public IObservable<string> ProjectedBalanceValue => _projectedBalanceValueReplaySubject;

        private readonly ReplaySubject<string> _rateWhileSavingValueReplaySubject = new ReplaySubject<string>();
        public IObservable<string> RateWhileSavingValue => _rateWhileSavingValueReplaySubject;

        private readonly ReplaySubject<string> _rateWhileRetiredValueReplaySubject = new ReplaySubject<string>();
        public IObservable<string> RateWhileRetiredValue => _rateWhileRetiredValueReplaySubject;

        private readonly ReplaySubject<string> _inflationValueReplaySubject = new ReplaySubject<string>();
        public IObservable<string> InflationValue => _inflationValueReplaySubject;

        private readonly ReplaySubject<string> _lifeExpectancyValueReplaySubject = new ReplaySubject<string>();
        /// <summary>
        /// Placeholder shown in each field from PullData until real data or a calculation result
        /// replaces it.
        /// </summary>
        private const string LoadingValueString = "--";
        public IObservable<string> LifeExpectancyValue => _lifeExpectancyValueReplaySubject;

        private readonly ReplaySubject<string> _includeSocSecValueReplaySubject = new ReplaySubject<string>();
        public IObservable<string> IncludeSocSecValue => _includeSocSecValueReplaySubject;

        private readonly ReplaySubject<string> _maritalStatusValueReplaySubject = new ReplaySubject<string>();
        public IObservable<string> MaritalStatusValue => _maritalStatusValueReplaySubject;

        /// <summary>
        /// One subject feeds both fade observables, so the monthly figure and the projected balance
        /// fade together using the constants below.
        /// </summary>
        private readonly Subject<bool> _calcCallInProgress = new Subject<bool>();
        public IObservable<bool> PerMonthFadeOut => _calcCallInProgress;
        public const float FadeAlpha = 0.24f;
        public const float FadeScale = 0.9f;
        public const float AnimationDurationInSeconds = 0.3f;

        public IObservable<bool> ProjectedBalanceFadeOut => _calcCallInProgress;

        /// <summary>
        /// The view reads this unbounded replay subject; `_showBottomSheet` (one cached value) is
        /// forwarded into it by PullData.
        /// </summary>
        private readonly ReplaySubject<bool> _showBottomSheetReplaySubject = new ReplaySubject<bool>();
        public IObservable<bool> ShowBottomSheet => _showBottomSheetReplaySubject;
        private readonly BehaviorSubject<bool> _showLoadingIndicatorEvent = new BehaviorSubject<bool>(false);
        public IObservable<bool> ShowLoadingIndicatorEvent => _showLoadingIndicatorEvent;

        /// <summary>
        /// Default upper bound for retirement age; ParseOutlookData replaces it with life
        /// expectancy minus one.
        /// </summary>
        private int _maximumRetirementAge = 99;

        private readonly ILogger _logger;
        private readonly string _tag = typeof(RetirementOutlookCalculatorViewModel).FullName;
        private readonly IAnalyticsController _analyticsController;
        private readonly IVeldaniaRepository _veldaniaRepository;
        private readonly IRetirementOutlookDataRepository _overridesRepo;
        private readonly ISavingsRateChangeRepository _changeRepo;
        private readonly IConsequencesRepository _consequencesRepository;
        private readonly IObservable<decimal> _balance;

        /// <summary>
        /// Each loaded plan is cached one deep, so later subscribers such as `_balance`,
        /// PartnerBrand and SaveAndValidate see the latest plan immediately.
        /// </summary>
        private readonly ReplaySubject<Source.GraphQL.AppModels.DashboardModel.Plan> _dashboardData =
            new ReplaySubject<Source.GraphQL.AppModels.DashboardModel.Plan>(1);
        private readonly ReplaySubject<Source.GraphQL.AppModels.SavingsRateModel.Plan> _savingsRateData =
            new ReplaySubject<Source.GraphQL.AppModels.SavingsRateModel.Plan>(1);
        private readonly ReplaySubject<Source.GraphQL.AppModels.RetirementOutlookFullModel.Plan> _outlookData =
            new ReplaySubject<Source.GraphQL.AppModels.RetirementOutlookFullModel.Plan>(1);
        private readonly Subject<RetirementOutlookCalculationModel> _calculationData =
            new Subject<RetirementOutlookCalculationModel>();
        private readonly Subject<Exception> _errorSubject = new Subject<Exception>();

        public readonly IObservable<IBrand> PartnerBrand;
        public readonly IObservable<AlertViewData> Error;

        /// <summary>
        /// Shared source for the rate text and slider position; fed by loaded data, the slider and
        /// the typed rate.
        /// </summary>
        private readonly ReplaySubject<int> _updatedRateValue = new ReplaySubject<int>();
        private readonly Subject<string> _updatedSalaryValue = new Subject<string>();
        private readonly Subject<string> _updatedAgeValue = new Subject<string>();
        private readonly Subject<string> _updatedAssetsValue = new Subject<string>();
        /// <summary>
        /// Filled from the outlook plan's CurrentAge and used to raise the minimum retirement age.
        /// </summary>
        private int usersAge;

        /// <summary>
        /// Lowest retirement age accepted unless the user is already this old or older.
        /// </summary>
        private const int MinimumRetirementAge = 45;
        private const int MaxSalary = 10000000;
        /// <summary>
        /// Character count of the formatted maximum salary, computed once on first use, which caps
        /// how many characters of input SalaryFormatter parses.
        /// </summary>
        private static readonly Lazy<int> SalaryMaxDigits = new Lazy<int>(() => MaxSalary.ToNumberValueString().Count());
        private const int AgeMaxDigits = 2;
        private const int MaxOutsideAssets = 10000000;
        private static readonly Lazy<int> AssetsMaxDigits = new Lazy<int>(() => MaxOutsideAssets.ToNumberValueString().Count());

        /// <summary>
        /// Holds the latest bottom-sheet request; UpdateCalcData sets it true on any edit and
        /// OnSaveSuccess sets it false when the rate is unchanged.
        /// </summary>
        private readonly ReplaySubject<bool> _showBottomSheet = new ReplaySubject<bool>(1);
        private NavigationSource _navSource;

        public RetirementOutlookCalculatorViewModel(ILogger logger, IAnalyticsController analyticsController,
            IVeldaniaRepository veldaniaRepository, IBrandingHelper brandingHelper,
            IRetirementOutlookDataRepository dataRepository, ISavingsRateChangeRepository changeRepo,
            IConsequencesRepository consequencesRepository) : base(analyticsController)
        {
            _logger = logger;
            _analyticsController = analyticsController;
            _veldaniaRepository = veldaniaRepository;
            _overridesRepo = dataRepository;
            _changeRepo = changeRepo;
            _consequencesRepository = consequencesRepository;
            // Brand and balance are derived lazily from the cached dashboard plan and emit only
            // once dashboard data arrives.
            PartnerBrand = _dashboardData.SelectBrand().MapBrand(brandingHelper);
            _balance = _dashboardData.SelectBalance().Select(it => it.Amount);
            Error = _errorSubject.Select(err => RetirementOutlookUtil.MapApiError(analyticsController, err));
        }

        public override void HandlePlanningButtonPressed()
        {
        }

        private void PullData()
        {
            // Monthly income comes first from the loaded outlook, then from each calculation
            // result; null calculation incomes are dropped so they never blank the field.
            _outlookData.Select(it => it.MonthlyIncome).Merge(_calculationData.Select(it => it.MonthlyIncome).FilterNonNull())
                .Select(it => it.ToDollarValueString()).SafeSubscribe(it => _perMonthValueReplaySubject.OnNext(it));
            // Placeholder pushed after subscribing, so the view shows "--" until data arrives.
            _perMonthValueReplaySubject.OnNext(LoadingValueString);

            // The fraction becomes whole percent by truncation: 0.065 gives 6.5, stored as 6.
            _outlookData.Select(it => (int)(it.SavingsRateUsed * 100))
                .SafeSubscribe(it => _updatedRateValue.OnNext(it));
            _updatedRateValue.Select(it => it.ToPercentValueString()).SafeSubscribe(it => _rateValueReplaySubject.OnNext(it));
            _rateValueReplaySubject.OnNext(LoadingValueString);
            // A typed rate of 35 still shows as "35" in text form but the slider is bounded to the
            // 0..20 range.
            _updatedRateValue.Select(it => it.Limit(SliderMin, SliderMax)).SafeSubscribe(it => _rateSliderPositionReplaySubject.OnNext(it));

            // Loaded salary is formatted with no decimals and no symbol; typed salary strings are
            // merged in unchanged, as entered.
            _outlookData.Select(it => it.Salary)
                .Select(it => it.ToDollarValueString(0, ""))
                .Merge(_updatedSalaryValue)
                .Subscribe(_salaryReplaySubject);
            _salaryReplaySubject.OnNext(LoadingValueString);

            // Concat lets `_updatedAgeValue` through only after the outlook-derived age stream
            // completes; OnRetirementAgeEntered also writes the bounded age straight to
            // `_retirementAgeReplaySubject`.
            _outlookData.Select(it => it.RetirementAge).Select(it => it.ToNumberValueString())
                .Concat(_updatedAgeValue).SafeSubscribe(it => _retirementAgeReplaySubject.OnNext(it));
            _retirementAgeReplaySubject.OnNext(LoadingValueString);
            _outlookData.Select(it => it.OutsideAssets).Select(it => it.ToDollarValueString(0, ""))
                .Merge(_updatedAssetsValue).SafeSubscribe(it => _outsideAssetsReplaySubject.OnNext(it));
            _outsideAssetsReplaySubject.OnNext(LoadingValueString);

            // The projected balance follows the same pattern as monthly income: loaded value
            // first, then non-null calculation results, formatted with no decimals.
            _outlookData.Select(it => it.BalanceAtRetirement)
                .Merge(_calculationData.Select(it => it.BalanceAtRetirement).FilterNonNull())
                .Select(it => it.ToDollarValueString(0)).SafeSubscribe(it => _projectedBalanceValueReplaySubject.OnNext(it));
            _projectedBalanceValueReplaySubject.OnNext(LoadingValueString);

            // The sheet starts hidden on each pull.
            _showBottomSheet.SafeSubscribe(it => _showBottomSheetReplaySubject.OnNext(it));
            _showBottomSheetReplaySubject.OnNext(false);

            _outlookData.Select(it => it.PreRetirementRateOfReturn).Select(it => it.ToPercentValueString("%"))
                .SafeSubscribe(it => _rateWhileSavingValueReplaySubject.OnNext(it));
            _rateWhileSavingValueReplaySubject.OnNext(LoadingValueString);

            _outlookData.Select(it => it.PostRetirementRateOfReturn).Select(it => it.ToPercentValueString("%"))
                .SafeSubscribe(it => _rateWhileRetiredValueReplaySubject.OnNext(it));
            _rateWhileRetiredValueReplaySubject.OnNext(LoadingValueString);

            _outlookData.Select(it => it.PreRetirementInflationRate).Select(it => it.ToPercentValueString("%"))
                .SafeSubscribe(it => _inflationValueReplaySubject.OnNext(it));
            _inflationValueReplaySubject.OnNext(LoadingValueString);

            _outlookData.Select(it => it.LifeExpectancy).Select(it => it.ToNumberValueString())
                .SafeSubscribe(it => _lifeExpectancyValueReplaySubject.OnNext(it));
            _lifeExpectancyValueReplaySubject.OnNext(LoadingValueString);

            _outlookData.Select(it => it.IncludeSocialSecurity).Select(it => it ? LocalizedStrings.Yes : LocalizedStrings.No)
                .SafeSubscribe(it => _includeSocSecValueReplaySubject.OnNext(it));
            _includeSocSecValueReplaySubject.OnNext(LoadingValueString);

            _outlookData.Select(it => it.IsMarried).Select(it => it ? LocalizedStrings.Married : LocalizedStrings.Single)
                .SafeSubscribe(it => _maritalStatusValueReplaySubject.OnNext(it));
            _maritalStatusValueReplaySubject.OnNext(LoadingValueString);

            // Loading begins only after every subscription and placeholder above is in place.
            GetDashboardData();
            GetSavingsRatesData();
            GetOutlookData();
        }


        /// <summary>
        /// Turns on the loading indicator, then rewires and reloads every field; used on first show
        /// and on cancel.
        /// </summary>
        private void Reset()
        {
            _showLoadingIndicatorEvent.OnNext(true);
            PullData();
        }


        public void SetUp(ISetupData setupData = null)
        {
            // A null or differently typed setup object falls back to Dashboard.
            _navSource = (setupData as SetupData)?.Source ?? NavigationSource.Dashboard;
        }

        public void ViewDidShow()
        {
            _analyticsController.FireEvent(AnalyticsEvent.ScreenRetOutlook);
            // Every appearance fires the screen event and reloads the data.
            Reset();
        }

        public void TearDown() { }

        public void OnSliderChanging(int newValue)
        {
            _updatedRateValue.OnNext(newValue);
            // The slider flag is set before UpdateColorValue so the border takes the rate color
            // rather than Grey while dragging.
            _sliderIsSelected = true;
            UpdateColorValue(newValue);
        }

        /// <summary>
        /// Clears the drag flag, restores the border color for whatever remains focused, then
        /// recalculates with the final value.
        /// </summary>
        public void OnSliderDoneChanging(int newValue)
        {
            _sliderIsSelected = false;
            UpdateRateBorderColorValue(_sliderIsSelected || _rateIsSelected);
            // Whole percent to fraction: 7 becomes 0.07, the form stored in the working data.
            decimal updatedRate = newValue / 100M;
            UpdateCalcData(savingsRate: updatedRate);
        }

        public void OnRateEntered(string newRate)
        {
            // Typed text is bounded to 0..100 here; the slider applies its own tighter bound.
            var rateAsInt = newRate.SafeParseToInt().Limit(0, 100);
            _updatedRateValue.OnNext(rateAsInt);
            UpdateColorValue(rateAsInt);

            decimal rateAsDecimal = rateAsInt / 100M;
            UpdateCalcData(savingsRate: rateAsDecimal);
        }

        private bool _rateIsSelected;
        private bool _sliderIsSelected;

        public void OnRateValueFocusChanged(bool hasFocus)
        {
            _rateIsSelected = hasFocus;
            UpdateRateBorderColorValue(_sliderIsSelected || _rateIsSelected);
            if (hasFocus)
            {
                _analyticsController.FireEvent(AnalyticsEvent.RetOutlookSavingsRateKeyboard);
            }
        }

        public void OnSalaryValueFocusChanged(bool hasFocus) =>
            _analyticsController.FireEvent(hasFocus
                ? AnalyticsEvent.RetOutlookSalaryEdit
                : AnalyticsEvent.RetOutlookSalaryEditEnd);

        public void OnSalaryEntered(string newSalary)
        {
            var salary = newSalary.SafeParseToDecimal();
            // The raw input string, not a reformatted one, is echoed back to the salary display.
            _updatedSalaryValue.OnNext(newSalary);
            UpdateCalcData(salary: salary);
        }

        public void OnRetirementAgeValueFocusChanged(bool hasFocus) =>
            _analyticsController.FireEvent(hasFocus
                ? AnalyticsEvent.RetOutlookAgeEdit
                : AnalyticsEvent.RetOutlookAgeEditEnd);

        public void OnRetirementAgeEntered(string newAge)
        {
            // The lower bound becomes the user's age plus one once they are at or past the
            // minimum: age 50 with life expectancy 90 gives bounds 51..89, while age 30 gives
            // 45..89.
            var age = newAge.SafeParseToInt();
            var minAge = MinimumRetirementAge;
            if (usersAge >= MinimumRetirementAge)
            {
                minAge = usersAge + 1;
            }
            var updatedAge = age.Limit(minAge, _maximumRetirementAge);
            // The bounded age, not the typed text, is written back so the field shows the accepted
            // value.
            _retirementAgeReplaySubject.OnNext(updatedAge.ToString());
            _updatedAgeValue.OnNext(updatedAge.ToString());
            UpdateCalcData(retirementAge : updatedAge);
        }

        public void OnOutsideAssetsValueFocusChanged(bool hasFocus) =>
            _analyticsController.FireEvent(hasFocus
                ? AnalyticsEvent.RetOutlookAssetsEdit
                : AnalyticsEvent.RetOutlookAssetsEditEnd);

        public void OnOutsideAssetsEntered(string newAssets)
        {
            var assets = newAssets.SafeParseToDecimal();
            // Like salary, the raw text is echoed and the parsed decimal is sent to the
            // calculation.
            _updatedAssetsValue.OnNext(newAssets);
            UpdateCalcData(assets: assets);
        }

        public void OnSeeHowWeCalculatePressed()
        {
            _analyticsController.FireEvent(AnalyticsEvent.RetOutlookHowWeCalculateLink);
            FireNavEvent(NavigationDestinations.RetirementOutlookSeeHow);
        }

        /// <summary>
        /// Coming from the consequences flow returns to savings-rate details with the selected tax
        /// type; any other source returns to the dashboard.
        /// </summary>
        public void HandleDismissAction()
        {
            _analyticsController.FireEvent(AnalyticsEvent.RetOutlookClose);
            if (_navSource == NavigationSource.Consequences)
            {
                FireNavEvent(NavigationDestinations.SavingsRate, SavingsRateDetailsViewModel.SelectedTaxType);
            }
            else FireNavEvent(NavigationDestinations.Dashboard); 
        }

        public void OnCancelPressed()
        {
            // The change summary is read from `_overridesRepo` before Reset reloads the data, so
            // the event reflects the user's edits.
            _analyticsController.FireEvent(AnalyticsEvent.RetOutlookCancel, 
                RetirementOutlookUtil.GetChangesParam(_overridesRepo));
            Reset();
            FireNavEvent(NavigationDestinations.Dashboard);
        }

        public void OnSavePressed()
        {
            SaveAndValidate();
        }

        /// <summary>
        /// Formats salary input as digits with no decimals or symbol, bounded to 0..MaxSalary.
        /// </summary>
        public static string SalaryFormatter(string before, string after)
        {
            // When the edit only removed a non-digit such as a separator, the cleaned text is
            // formatted again in its place.
            if (StringUtil.IsDeletingNonDigit(before, after, out var cleanedText))
            {
                return SalaryFormatter(after, cleanedText);
            }
            return after.CleanAndParseToDecimalValue(SalaryMaxDigits.Value).Limit(0, MaxSalary).ToDollarValueString(0, "");
        }

        /// <summary>
        /// An instance method because the upper bound depends on the loaded life expectancy; input
        /// is cut to two digits before bounding.
        /// </summary>
        public string AgeFormatter(string before, string after)
        {
            return after.CleanAndParseToDecimalValue(AgeMaxDigits).Limit(0, _maximumRetirementAge).ToNumberValueString();
        }

        /// <summary>
        /// Same flow as SalaryFormatter, bounded by MaxOutsideAssets.
        /// </summary>
        public static string AssetsFormatter(string before, string after)
        {
            if (StringUtil.IsDeletingNonDigit(before, after, out var cleanedText))
            {
                return AssetsFormatter(after, cleanedText);
            }
            return after.CleanAndParseToDecimalValue(AssetsMaxDigits.Value).Limit(0, MaxOutsideAssets).ToDollarValueString(0, "");
        }

        /// <summary>
        /// Rates are bounded to 0..100 and converted to a whole number before formatting.
        /// </summary>
        public static string RateFormatter(string before, string after)
        {
            var rawRate = after.CleanDecimalString().SafeParseToDecimal();
            var percentRate = rawRate.Limit(0, 100);
            var intRate = percentRate.ToInt();
            return intRate.ToPercentValueString();
        }

        private void ParseDashboardData(Source.GraphQL.AppModels.DashboardModel.Plan data)
        {
            // A null or empty financial summary leaves a current balance of 0.
            _overridesRepo.Data.CurrentBalance = data.FinancialSummary?.FirstOrDefault()?.Amount ?? 0;
        }

        private void ParseSavingsRateData(Source.GraphQL.AppModels.SavingsRateModel.Plan data)
        {
            const int percentToIntMultiplier = 100;
            // Rate edits are saved only for plans that are not read-only, have at least one
            // deferral, and express rates as percentages rather than dollars.
            _overridesRepo.RateChangeIsAllowed = !data.ReadOnly && data.Deferrals.Count > 0
                                                                && !data.SavingsRatesAreInDollars();

            // Roth and after-tax fractions become whole percent, e.g. 0.05 gives 5; a missing tax
            // type leaves the value null.
            _overridesRepo.RothRate = (int?)(data.Deferrals.FindTaxType(DeferralTaxType.Roth)?.PercentageAmount
                                      * percentToIntMultiplier);
            _overridesRepo.AfterTaxRate = (int?)(data.Deferrals.FindTaxType(DeferralTaxType.AfterTax)?.PercentageAmount
                                          * percentToIntMultiplier);
        }

        private void ParseOutlookData(Source.GraphQL.AppModels.RetirementOutlookFullModel.Plan data)
        {
            // The originals are the baseline for colors, analytics and change detection; the Data
            // fields are the working copy that edits overwrite.
            _overridesRepo.OriginalPreTaxRate = (int)(data.SavingsRateUsed * 100);
            _overridesRepo.OriginalAssets = data.OutsideAssets;
            _overridesRepo.OriginalSalary = data.Salary;
            _overridesRepo.OriginalRetirementAge = data.RetirementAge;
            _overridesRepo.Data.OutsideAssets = data.OutsideAssets;
            _overridesRepo.Data.RetirementAge = (int)data.RetirementAge;
            _overridesRepo.Data.Salary = data.Salary;
            _overridesRepo.Data.SavingsRate = data.SavingsRateUsed;
            // Life expectancy 90 caps retirement age at 89.
            _maximumRetirementAge = data.LifeExpectancy - 1;
            usersAge = data.CurrentAge;
            // Resets the rate colors to the loaded baseline, which compares equal and so is Blue.
            UpdateColorValue(_overridesRepo.OriginalPreTaxRate);
        }

        /// <summary>
        /// Each null argument keeps the current working value, so callers pass only the field they
        /// changed before the whole working data is sent for calculation.
        /// </summary>
        private void UpdateCalcData(decimal? balance = null, decimal? assets = null, int? retirementAge = null, decimal? salary = null,
            decimal? savingsRate = null)
        {
            // Any edit opens the bottom sheet holding the save and cancel actions.
            _showBottomSheet.OnNext(true);
            _overridesRepo.Data.CurrentBalance = balance ?? _overridesRepo.Data.CurrentBalance;
            _overridesRepo.Data.OutsideAssets = assets ?? _overridesRepo.Data.OutsideAssets;
            _overridesRepo.Data.RetirementAge = retirementAge ?? _overridesRepo.Data.RetirementAge;
            _overridesRepo.Data.Salary = salary ?? _overridesRepo.Data.Salary;
            _overridesRepo.Data.SavingsRate = savingsRate ?? _overridesRepo.Data.SavingsRate;
            MakeCalculationCall(_overridesRepo.Data);
        }

        private void SaveAndValidate()
        {
            const int hundredPercent = 100;
            // Truncated whole percent of the working rate, compared with the loaded baseline to
            // decide whether the rate changed.
            var newRate = (int)(_overridesRepo.Data.SavingsRate * hundredPercent);
            var rateIsChanged = newRate != _overridesRepo.OriginalPreTaxRate;
            _showLoadingIndicatorEvent.OnNext(true);
            // After the save emits, a changed and allowed rate is validated against the latest
            // savings-rate plan and its changes stored in `_changeRepo`; otherwise Unit is emitted
            // directly. Switch flattens the inner stream and Take(1) ends after the first result,
            // which triggers success or error handling.
            _veldaniaRepository.SaveRetirementOutlookData(_overridesRepo.Data).Also(_ => RefreshOutlookData())
                .Select(_ => rateIsChanged && _overridesRepo.RateChangeIsAllowed
                    ? _savingsRateData.Select(it => ValidateNewRate(newRate, it)).Switch()
                        .Select(changes =>
                        {
                            _changeRepo.SetSavingsRateChanges(changes);
                            return Unit.Default;
                        })
                    : Observable.Return(Unit.Default))
                .Switch().Take(1)
                .Subscribe(_ => OnSaveSuccess(rateIsChanged), OnSaveError);
        }

        /// <summary>
        /// A changed rate leads to the confirmation screen; otherwise the sheet just closes.
        /// </summary>
        private void OnSaveSuccess(bool rateWasChanged)
        {
            FireSaveAnalyticsEvent();
            _showLoadingIndicatorEvent.OnNext(false);
            if (rateWasChanged)
            {
                FireNavEvent(NavigationDestinations.RetirementOutlookConfirm);
            }
            else _showBottomSheet.OnNext(false);
        }

        /// <summary>
        /// The exception goes out through Error, mapped to alert data by RetirementOutlookUtil.
        /// </summary>
        private void OnSaveError(Exception e)
        {
            FireSaveAnalyticsEvent(e);
            _showLoadingIndicatorEvent.OnNext(false);
            _errorSubject.OnNext(e);
        }

        private void FireSaveAnalyticsEvent(Exception e = null)
        {
            // Compares the baseline with the new rate: 6 to 8 reports an increase, 8 to 6 a
            // decrease, equal stays not applicable. The error parameter is null on success.
            var rateChange = EventParameter.Value.NotApplicable;
            if (_overridesRepo.OriginalPreTaxRate < _overridesRepo.GetNewRateAsInt())
            {
                rateChange = EventParameter.Value.IncreasePreTax;
            }
            else if (_overridesRepo.OriginalPreTaxRate > _overridesRepo.GetNewRateAsInt())
            {
                rateChange = EventParameter.Value.DecreasePreTax;
            }

            var rateChangeParam = new EventParameter(EventParameter.Name.SavingsRateChange, rateChange);
            var statusValue = e == null ? EventParameter.Value.Success : EventParameter.Value.Failure;
            var statusParam = new EventParameter(EventParameter.Name.RetirementOutlookStatus, statusValue);
            var errorParam = e == null ? null : AnalyticsUtil.MapExceptionToErrorSource(e);
            _analyticsController.FireEvent(AnalyticsEvent.RetOutlookSave, rateChangeParam, statusParam, errorParam);
        }

        private IObservable<SavingsRateChange> ValidateNewRate(
            int newRate, Source.GraphQL.AppModels.SavingsRateModel.Plan plan)
        {
            var changes = RetirementOutlookUtil.MapSavingsRateChanges(newRate, plan);
            // For each balance from the dashboard plan the changes are validated; the consequences
            // and the pre-tax old and new rates are stored for the consequences screen before the
            // changes pass on.
            return _balance.SelectMany(balance => _veldaniaRepository.ValidateSavingsRates(changes, balance))
                .Select(consequences =>
                {
                    _consequencesRepository.Consequences = consequences;
                    // Without a pre-tax entry the stored old and new rates keep their previous
                    // values.
                    changes.SavingsRates.FindTaxType(DeferralTaxType.PreTax)?.Let(rateData =>
                    {
                        _consequencesRepository.OldSavingsRate = rateData.PreviousValue;
                        _consequencesRepository.NewSavingsRate = rateData.Value;
                    });
                    return changes;
                });
        }

        /// <summary>
        /// Red below the loaded rate, Blue equal, Green above: with a baseline of 6, a rate of 4 is
        /// Red and 9 is Green.
        /// </summary>
        private void UpdateColorValue(int newRate)
        {
            var newRateColorValue = SavingsRateUtil.RateColorValues.Grey;
            if (newRate < _overridesRepo.OriginalPreTaxRate)
                newRateColorValue = SavingsRateUtil.RateColorValues.Red;
            else if (newRate == _overridesRepo.OriginalPreTaxRate)
                newRateColorValue = SavingsRateUtil.RateColorValues.Blue;
            else
                newRateColorValue = SavingsRateUtil.RateColorValues.Green;

            _rateValueColor.OnNext(newRateColorValue);
            _rateSliderColor.OnNext(newRateColorValue);
            // The border uses the rate color only while the rate field or slider is selected.
            _rateBorderColor.OnNext((_rateIsSelected || _sliderIsSelected) ? newRateColorValue : SavingsRateUtil.RateColorValues.Grey);
        }

        private void UpdateRateBorderColorValue(bool isSelected)
        {
            // The value color is a BehaviorSubject, so Take(1) reads its current color at once and
            // the border matches it, or turns Grey when nothing is selected.
            _rateValueColor.Take(1).Select(it => isSelected ? it : SavingsRateUtil.RateColorValues.Grey)
                .SafeSubscribe(it => _rateBorderColor.OnNext(it));
        }
    }
}
