/*
 * Drives the profile screen: builds plan cards from dashboard plan lists, records which plan the
 * user picks, runs the biometric-login toggle and exposes navigation and alert events as
 * observables. Plan lists flow through the _dashboardData replay subject into the card list, the
 * selected index and the branding streams. A card tap comes back through HandleCardSelected, which
 * looks the plan up and either raises an in-conversion alert or stores the selection and
 * navigates. Enabling biometrics awaits the base SetUpBiometrics, and the overridden callbacks
 * report the outcome by updating the toggle value and raising alerts. SetUp must run before
 * HandleDismissAction, and TearDown clears the biometrics-state subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Shared.Resources.Localization;
using Shared.Source.Analytics;
using Shared.Source.Api.Veldania;
using Shared.Source.App.Base;
using Shared.Source.App.PlanPicker;
using Shared.Source.Biometrics;
using Shared.Source.Config;
using static Shared.Source.GraphQL.AppModels.DashboardModel;
using Shared.Source.Platform;
using Shared.Source.Session;
using Shared.Source.Util;
using Shared.Source.Util.Extensions;
using EmployeePlan = Shared.Source.GraphQL.AppModels.ProfileModel.Plan;

namespace Shared.Source.App.Profile
{
    public partial class ProfileViewModel : BaseBiometricsViewModel, IViewModel
    {
        public static string Title => LocalizedStrings.Profile_Title;
        public static string CloseButtonTitle => LocalizedStrings.Close;
        public static string CancelButtonTitle => LocalizedStrings.Cancel;
        public static string OkButtonTitle => LocalizedStrings.OK;
        public static string NoButtonTitle => LocalizedStrings.Cancel;
        public static string UseBiometricLoginLabelSpecificText => LocalizedStrings.Profile_Use_Biometric_Login_Label_Specific_Text;
        public static string UseBiometricLoginLabelText => LocalizedStrings.Profile_Use_Biometric_Login_Label_Text;
        public static string LogoutButtonTitle => LocalizedStrings.Profile_Logout_Button_Title;
        public static string LogoutDialogMessage => LocalizedStrings.Profile_Logout_Dialog_Message;
        public static string LogoutDialogLogoutOption => LocalizedStrings.Profile_Logout_Dialog_Logout_Option;
        public static string BiometricsDisabledModalTitle => LocalizedStrings.Profile_Biometrics_Disabled_Modal_Title;
        public static string BiometricsDisabledModalMessage => LocalizedStrings.Profile_Biometrics_Disabled_Modal_Message;
        public static string BiometricsFaceIDTitle => LocalizedStrings.Ios_Biometrics_FaceID_Title;
        public static string BiometricsTouchIDTitle => LocalizedStrings.Ios_Biometrics_TouchID_Title;
        public static string BiometricsTitle => LocalizedStrings.Ios_Biometrics_Title;
        public static string BiometricsToggleSpecificAccessibilityString => AccessibilityStrings.Profile_Biometrics_Toggle_Specific;
        public static string BiometricsToggleAccessibilityString => AccessibilityStrings.Profile_Biometrics_Toggle;
        public static string CloseButtonAccessibilityString => AccessibilityStrings.Close_Button;

        /// <summary>
        /// Starts as false, so the toggle reads off until the constructor pushes the stored
        /// UserEnabled flag.
        /// </summary>
        private readonly BehaviorSubject<bool> _biometricsValue = new BehaviorSubject<bool>(false);
        private readonly ListDataSource<PlanPickerCardViewModel> _cardsList = new ListDataSource<PlanPickerCardViewModel>();
        private readonly ReplaySubject<EmployeePlan> _employeeSubject = new ReplaySubject<EmployeePlan>(1);
        /// <summary>
        /// A buffer of one keeps only the latest plan list, and late subscribers still receive it.
        /// </summary>
        private readonly ReplaySubject<IEnumerable<Plan>> _dashboardData = new ReplaySubject<IEnumerable<Plan>>(1);
        private readonly Subject<Exception> _dataError = new Subject<Exception>();
        private readonly BehaviorSubject<bool> _biometricsButtonVisible = new BehaviorSubject<bool>(false);
        private readonly Subject<Unit> _navToDashboard = new Subject<Unit>();
        private readonly Subject<Unit> _navBack = new Subject<Unit>();
        private readonly Subject<Unit> _navigateToDebugMenuEvent = new Subject<Unit>();
        /// <summary>
        /// Carries alert data both for biometric failures and for taps on plans that are in
        /// conversion.
        /// </summary>
        private readonly Subject<ProfileAlertViewData> _error = new Subject<ProfileAlertViewData>();
        private readonly string _tag = typeof(ProfileViewModel).Name;

        /// <summary>
        /// The constructor prefixes this with "Debug:" in Dev and Debug configurations.
        /// </summary>
        public string BuildNumber;
        public long CurrentSelectedPlanIId { get; private set; }

        public IObservable<bool> BiometricsValue => _biometricsValue;
        public IListDataSource<PlanPickerCardViewModel> CardsList => _cardsList;
        /// <summary>
        /// Index of the selected plan in the first plan list only; FindIndex yields -1 when no plan
        /// matches.
        /// </summary>
        public IObservable<int> CurrentSelectedPlanIndex;

        public IObservable<EmployeePlan> EmployeeSubject => _employeeSubject;
        /// <summary>
        /// Each plan list refreshes _cardsList inside MapPlansToCards as a side effect, and the
        /// emitted Unit only signals that the refresh happened.
        /// </summary>
        public readonly IObservable<Unit> CardDataUpdated;

        public IObservable<bool> BiometricsButtonVisible => _biometricsButtonVisible;

        public IObservable<DisplayLanguage> PoweredByReadySaveLogoVisible;

        public IObservable<Unit> NavToDashboard => _navToDashboard;
        public IObservable<Unit> NavBack => _navBack;
        public IObservable<Unit> NavigateToDebugMenuEvent => _navigateToDebugMenuEvent;
        public IObservable<ProfileAlertViewData> Error => _error;

        private readonly ILogger _logger;
        private readonly IAnalyticsController _analyticsController;
        private readonly IVeldaniaRepository _veldaniaRepository;
        private readonly IUserAccessController _userAccessController;
        private readonly IBiometricsController _biometricsController;
        private readonly IBrandingHelper _brandingHelper;
        private readonly IPlatformSelector _platform;
        /// <summary>
        /// Set by SetUp; it decides whether leaving the screen goes back or opens the dashboard.
        /// </summary>
        private bool _isFromDashboard;
        public IObservable<IBrand> PartnerBrand { get; }
        /// <summary>
        /// Reset to false on every card tap and set to true only when the tapped plan is not in
        /// conversion.
        /// </summary>
        private bool _planSelected;

        private CompositeDisposable _disposable = new CompositeDisposable();

        public ProfileViewModel(
            ILogger logger,
            IAnalyticsController analyticsController,
            IAppConfiguration configuration,
            IVeldaniaRepository veldaniaRepository,
            IUserAccessController userAccessController,
            IBiometricsController biometricsController,
            IBrandingHelper brandingHelper,
            IPlatformSelector platform,
            IVersionProvider versionProvider)
            : base(biometricsController, platform)
        {
            // versionProvider.GetBuildNumber() fills the localized format string.
            BuildNumber = string.Format(LocalizedStrings.Profile_Build_Number, versionProvider.GetBuildNumber());
            _logger = logger;
            _analyticsController = analyticsController;
            _veldaniaRepository = veldaniaRepository;
            _userAccessController = userAccessController;
            _biometricsController = biometricsController;
            _brandingHelper = brandingHelper;
            _platform = platform;
            // GetSelectedPlanIid is read once here, so a later SetSelectedPlanIid does not change
            // which plan these branding streams follow. A plan whose brand is not EmployeeMobile
            // follows the device display language, and an EmployeeMobile plan forces English.
            PoweredByReadySaveLogoVisible = _dashboardData
                .SelectPlan(_veldaniaRepository.GetSelectedPlanIid())
                .SelectBrand()
                .Select(brand => brand != BrandIdentifier.EmployeeMobile 
                ? CultureHelper.GetDisplayLanguage() : DisplayLanguage.English);
            PartnerBrand = _dashboardData
                .SelectPlan(_veldaniaRepository.GetSelectedPlanIid())
                .SelectBrand()
                .MapBrand(_brandingHelper);
            GetEmployeeSubjectData();
            CardDataUpdated = _dashboardData.Select(MapPlansToCards).AsReplaySubject();
            CurrentSelectedPlanIId = veldaniaRepository.GetSelectedPlanIid();
            // Take(1) means only the first plan list is searched, so later lists never move this
            // index.
            CurrentSelectedPlanIndex = _dashboardData
                .Take(1)
                .Select(plans => plans.ToList().FindIndex(plan => plan.IId == _veldaniaRepository.GetSelectedPlanIid()))
                .AsReplaySubject();
            // The derived streams are declared before data is requested, and the one-item replay
            // still lets later subscribers see the latest list.
            GetDashboardData();

            // The button shows whenever the state has HardwareReadyForSetup. The subscription goes
            // into _disposable so that TearDown stops it.
            _biometricsController.BiometricsStateObservable.ObserveOnCurrentThread().SafeSubscribe(state =>
                _biometricsButtonVisible.OnNext(state.HasFlag(BiometricsFlags.HardwareReadyForSetup))).AddToCompositeDisposable(_disposable);
            _biometricsValue.OnNext(_biometricsController.BiometricsFlags.HasFlag(BiometricsFlags.UserEnabled));
            switch (configuration.CurrentConfiguration)
            {
                case Configuration.Dev:
                case Configuration.Debug:
                    BuildNumber = "Debug:" + BuildNumber;
                    break;

                case Configuration.Staging:
                case Configuration.Prod:
                case Configuration.Qa:
                default:
                    break;
            }
        }

        public void SetUp(ISetupData setupData)
        {
            _logger.Debug(_tag, "SetUp");
            // Null, a different ISetupData type or any source other than Dashboard all count as
            // not coming from the dashboard.
            _isFromDashboard = (setupData as SetupData)?.Source == ProfileViewModel.NavigationSource.Dashboard;
        }

        public void ViewDidShow() =>
            _analyticsController.FireEvent(AnalyticsEvent.ScreenProfile);

        public void TearDown()
        {
            _logger.Debug(_tag, "TearDown");
            _disposable.Clear();
        }

        /// <summary>
        /// Opened from the plan picker after an available plan was tapped, the screen goes to the
        /// dashboard; every other case just goes back.
        /// </summary>
        public void HandleDismissAction()
        {
            if (!_isFromDashboard && _planSelected)
            {
                _navToDashboard.OnNext();
                return;
            }

            _navBack.OnNext();
        }

        public void HandleLogoutButtonPressed()
        {
            _analyticsController.FireEvent(AnalyticsEvent.ProfileLogout);
            _userAccessController.Logout(LogoutReason.Default);
        }

        /// <summary>
        /// Only enabling checks UserCanEnable. Without that flag the toggle is pushed back to
        /// false, the status property is set to NotAvailable and a BiometricsException is thrown
        /// for the caller to handle. Disabling never throws.
        /// </summary>
        public async Task HandleBiometricsChanged(bool isEnabled)
        {
            if (!_biometricsController.BiometricsFlags.HasFlag(BiometricsFlags.UserCanEnable) && isEnabled)
            {
                _analyticsController.SetUserProperty(UserProperty.Name.BiometricStatus, UserProperty.Value.NotAvailable);
                _biometricsValue.OnNext(false);
                throw new BiometricsException(BiometricsException.ExceptionType.HardwareNotAvailable);
            }

            if (isEnabled)
            {
                // The result arrives later through the OnBiometric* overrides rather than from
                // this call.
                await SetUpBiometrics();
                return;
            }

            _biometricsController.DisableBiometrics();
            OnBiometricsChangedSuccess(false);
        }

        /// <summary>
        /// The base attempt counter is reset before the enabled state is reported.
        /// </summary>
        protected override void OnBiometricSetupSuccess(int attemptsCount)
        {
            _analyticsController.FireEvent(AnalyticsEvent.ProfileBiometric);
            ResetAttemptCount();
            OnBiometricsChangedSuccess(true);
        }
        /// <summary>
        /// A cancel flips the toggle back off and raises no alert.
        /// </summary>
        protected override void OnBiometricAuthenticateCancel(int attemptsCount)
        {
            _logger.Debug(_tag, "OnAuthenticatePromptCancel");
            _biometricsValue.OnNext(false);
            _analyticsController.FireEvent(AnalyticsEvent.ProfileBiometric);
        }

        /// <summary>
        /// A null or unlisted exception type maps to Other with the general message and a null
        /// button action. TooManyAttemptsPermanent picks its message through _platform.Select from
        /// the Android and iOS variants.
        /// </summary>
        protected override void OnBiometricAuthenticateError(int attemptsCount, BiometricsException.ExceptionType? ex = null)
        {
            _logger.Debug(_tag, "OnBiometricError");
            _biometricsValue.OnNext(false);
            _analyticsController.FireEvent(AnalyticsEvent.ProfileBiometric);
            var type = ex switch
            {
                BiometricsException.ExceptionType.TooManyAttemptsTemporary => ProfileAlertViewData.ProfileErrorType.BiometricsLockedTemporary,
                BiometricsException.ExceptionType.TooManyAttemptsPermanent => ProfileAlertViewData.ProfileErrorType.BiometricsLockedPermanent,
                _ => ProfileAlertViewData.ProfileErrorType.Other
            };
            var errorMessage = ex switch
            {
                BiometricsException.ExceptionType.TooManyAttemptsTemporary => LocalizedStrings.Profile_Biometrics_Too_Many_Attempts_Temporary,
                BiometricsException.ExceptionType.TooManyAttemptsPermanent => _platform.Select(
                    LocalizedStrings.Profile_Biometrics_Too_Many_Attempts_Permanent_Android,
                    LocalizedStrings.Profile_Biometrics_Too_Many_Attempts_Permanent_Ios),
                _ => LocalizedStrings.Login_Biometrics_General_Error_Message
            };
            // The chosen analytics event fires only when the alert's OK button runs this action.
            Action resultEvent = ex switch
            {
                BiometricsException.ExceptionType.TooManyAttemptsTemporary => () => _analyticsController.FireEvent(AnalyticsEvent.ProfileErrorBiometricScannerTimeout),
                BiometricsException.ExceptionType.TooManyAttemptsPermanent => () => _analyticsController.FireEvent(AnalyticsEvent.ProfileErrorBiometricScannerLocked),
                _ => null
            };

            var error = new ProfileAlertViewData()
            {
                Type = type,
                Message = errorMessage,
                Title = LocalizedStrings.Oops,
                PrimaryButtonText = LocalizedStrings.OK,
                PrimaryButtonAction = resultEvent,
            };
            _error.OnNext(error);
        }

        /// <summary>
        /// Shared by disabling and by successful setup: it updates the toggle and then reports the
        /// new state as both an event parameter and a user property.
        /// </summary>
        private void OnBiometricsChangedSuccess(bool isEnabled)
        {
            _biometricsValue.OnNext(isEnabled);

            var switchStatus = isEnabled ? EventParameter.Value.Enabled : EventParameter.Value.Disabled;
            _analyticsController.FireEvent(AnalyticsEvent.ProfileBiometricSwitch,
                new EventParameter(EventParameter.Name.SwitchStatus, switchStatus));

            var biometricStatus = isEnabled ? UserProperty.Value.Enabled : UserProperty.Value.Disabled;

            _analyticsController.SetUserProperty(UserProperty.Name.BiometricStatus, biometricStatus);
            _logger.Debug(_tag, $"Biometrics toggle switched {isEnabled}");
        }

        /// <summary>
        /// Nothing is stored or navigated, so _planSelected stays false after this tap.
        /// </summary>
        private void HandlePlanInConversionCardSelected(Plan plan)
        {
            var error = new ProfileAlertViewData()
            {
                Type = ProfileAlertViewData.ProfileErrorType.PlanInConversion,
                Message = LocalizedStrings.Login_Error_PlanInConversion_Modal_Message,
                Title = LocalizedStrings.Login_Error_PlanInConversion_Modal_Title,
                PrimaryButtonText = LocalizedStrings.OK,
                PrimaryButtonAction = null,
            };
            _error.OnNext(error);
        }

        private void HandlePlanAvailableCardSelected(Plan plan)
        {
            // With one card the tap does nothing further. The caller has already set _planSelected
            // to true before this check.
            if (_cardsList.ItemCount() == 1) return;
            _veldaniaRepository.SetSelectedPlanIid(plan.IId);
            // The id is read back from the repository after storing, so CurrentSelectedPlanIId
            // matches what the repository holds.
            CurrentSelectedPlanIId = _veldaniaRepository.GetSelectedPlanIid();
            GetEmployeeSubjectData();
            FirePlanSelectedAnalyticsEvent(plan);
            // When the screen was opened from the dashboard it returns there with a back event;
            // otherwise it pushes the dashboard.
            if(_isFromDashboard)
            {
                _navBack.OnNext();
                return;
            }
            _navToDashboard.OnNext();
        }

        /// <summary>
        /// Returns Unit so it can act as a Select projection. HandleCardSelected is handed over as
        /// each card's Action&lt;long&gt;.
        /// </summary>
        private Unit MapPlansToCards(IEnumerable<Plan> plans)
        {
            var cards = PlanPickerHelper.MapPlansToCards(_brandingHelper, HandleCardSelected, plans);
            _cardsList.SetData(cards.ToList());
            return Unit.Default;
        }

        /// <summary>
        /// Only the first plan list is searched. An id with no match is dropped by FilterNonNull,
        /// so the subscriber is never called.
        /// </summary>
        private IObservable<Plan> GetPlan(long selectedIid) =>
            _dashboardData
                .Take(1)
                .SelectPlan(selectedIid)
                .FilterNonNull();

        private void HandleCardSelected(long iId)
        {
            // Cleared first, so a tap on an in-conversion plan undoes an earlier successful pick
            // for HandleDismissAction.
            _planSelected = false;
            GetPlan(iId).SafeSubscribe(plan =>
            {
                if (plan.PlanIsInConversion)
                {
                    HandlePlanInConversionCardSelected(plan);
                }
                else
                {
                    _planSelected = true;
                    HandlePlanAvailableCardSelected(plan);
                }
            });
        }

        private void FirePlanSelectedAnalyticsEvent(Plan plan)
        {
            SetUserProperties(plan);
            var brandParameter = new EventParameter(EventParameter.Name.BrandNameSelection, plan.GetBrandName());
            // The plan count is the number of cards currently in the list.
            var planCountParameter = new EventParameter(EventParameter.Name.PlanCount, _cardsList.ItemCount());
            _analyticsController.FireEvent(AnalyticsEvent.PlanPickerProfileSelection, brandParameter, planCountParameter);
        }

        private void SetUserProperties(Plan data)
        {
            // UserId = IId
            var userIdValue = data.IId.ToString();
            _analyticsController.SetUserProperty(UserProperty.Name.UserId, userIdValue);

            string brandValue = data.GetBrandName();
            _analyticsController.SetUserProperty(UserProperty.Name.BrandName, brandValue);
        }

        /// <summary>
        /// Reads the static AppConfiguration value rather than the configuration passed to the
        /// constructor. Only Dev and Debug raise the debug-menu event.
        /// </summary>
        public void HandleBuildNumberTapped()
        {
            switch (AppConfiguration.CurrentConfiguration.Value)
            {
                // Development/Debug can show the debug menu
                case Configuration.Dev:
                    {
                        _navigateToDebugMenuEvent.OnNext();
                        break;
                    }
                case Configuration.Debug:
                    {
                        _navigateToDebugMenuEvent.OnNext();
                        break;
                    }

                // Ad-Hoc/Production/Test should not be able to show Debug dialog
                case Configuration.Staging:
                case Configuration.Prod:
                case Configuration.Qa:
                default:
                    break;
            }
        }
        /// <summary>
        /// An unset Source defaults to PlanPicker, the enum's first member, so SetUp treats it as
        /// not coming from the dashboard.
        /// </summary>
        public class SetupData : ISetupData
        {
            public NavigationSource Source;
        }
        public enum NavigationSource
        {
            // Navigate from PlanPicker screen
            PlanPicker,

            // Navigate from Dashboard screen
            Dashboard
        }
    }
}
