/*
 * Runs the login screen. It keeps the typed username and password and logs in with them or with a
 * biometric token. Outcomes go out through subjects the view observes: navigation, alerts,
 * prompts, loading state and URLs to open. SetUp seeds the remembered username, listens for
 * deep-link usernames and update checks, and computes the biometrics button's visibility.
 * ViewDidShow may start one biometric attempt, and TearDown disposes the SetUp subscriptions. Both
 * login paths end in OnLoginSuccess, which offers biometric enrollment or navigates on, or in
 * OnLoginError, which shows a lock screen or an alert.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Shared.Resources.Localization;
using Shared.Source.Analytics;
using Shared.Source.Api.Auth;
using Shared.Source.Api.Support;
using Shared.Source.App.Base;
using Shared.Source.Biometrics;
using Shared.Source.Config;
using Shared.Source.Platform;
using Shared.Source.Platform.DeepLinks;
using Shared.Source.Session;
using Shared.Source.Util;
using Shared.Source.Util.Extensions;

namespace Shared.Source.App.Login
{
    public class LoginViewModel : BaseBiometricsViewModel, IViewModel
    {
        /// <summary>
        /// Static labels for the view; each property reads its string-table entry on every access.
        /// </summary>
        public static string HelpLinkTitle => LocalizedStrings.Login_HelpLink_Title;
        public static string SignUpLinkTitle => LocalizedStrings.Login_SignUpLink_Title;
        public static string RememberMeTitle => LocalizedStrings.Login_RememberMe_Title;
        public static string UsernamePlaceholder => LocalizedStrings.Login_Username_Placeholder;
        public static string PasswordPlaceholder => LocalizedStrings.Login_Password_Placeholder;
        public static string ShowPasswordAccessibilityString => AccessibilityStrings.Show_Password;
        public static string BiometricsButtonAccessibilityString => AccessibilityStrings.Biometrics_Button;
        public static string RememberMeToggleAccessibilityString => AccessibilityStrings.Remember_Me_Toggle;
        public static string SubmitButtonAccessibilityString => AccessibilityStrings.Submit_Button;
        public static string HelpModalTitle => LocalizedStrings.Login_Help_Modal_Title;
        public static string HelpModalMessage => LocalizedStrings.Login_Help_Modal_Message;
        public static string HelpModalForgotUsername => LocalizedStrings.Login_Help_Modal_ForgotUsername;
        public static string HelpModalForgotPassword => LocalizedStrings.Login_Help_Modal_ForgotPassword;
        public static string CancelButtonTitle => LocalizedStrings.Cancel;
        public static string AndroidBiometricsEnrollmentTitle => LocalizedStrings.Android_Biometrics_Enrollment_Title;
        public static string AndroidBiometricsEnrollmentMessage => LocalizedStrings.Android_Biometrics_Enrollment_Message;
        public static string YesButtonTitle => LocalizedStrings.Yes;
        public static string NoButtonTitle => LocalizedStrings.No;

        /// <summary>
        /// Destinations sent on NavEvent: PostLogin follows a completed login, and Debug follows
        /// only a logo tap in Dev or Debug configurations.
        /// </summary>
        public enum NavigationDestination
        {
            PostLogin,
            ForgotPassword,
            Debug,
            None
        }

        /// <summary>
        /// Plain Subjects like this one deliver only to observers already subscribed at emission
        /// time; nothing is replayed to a view that subscribes later.
        /// </summary>
        private readonly Subject<NavigationDestination> _navEvent = new Subject<NavigationDestination>();
        /// <summary>
        /// Replays the latest username, so a view that subscribes after SetUp still gets the
        /// remembered or deep-linked one.
        /// </summary>
        private readonly ReplaySubject<string> _username = new ReplaySubject<string>(1);
        private readonly ReplaySubject<bool> _rememberMe = new ReplaySubject<bool>(1);
        /// <summary>
        /// Starts false; its current Value is what blocks a second login while one is running.
        /// </summary>
        private readonly BehaviorSubject<bool> _loading = new BehaviorSubject<bool>(false);
        private readonly BehaviorSubject<bool> _biometricsButtonVisible = new BehaviorSubject<bool>(false);
        /// <summary>
        /// The Subject&lt;object&gt; streams here carry null as a bare signal.
        /// </summary>
        private readonly Subject<object> _enableBiometricsPrompt = new Subject<object>();
        private readonly Subject<object> _loginHelpPrompt = new Subject<object>();
        private readonly Subject<Uri> _openUrl = new Subject<Uri>();
        private readonly Subject<object> _showLockScreen = new Subject<object>();
        private readonly Subject<Unit> _updateRequest = new Subject<Unit>();
        private readonly Subject<AlertViewData> _alert = new Subject<AlertViewData>();

        public IObservable<NavigationDestination> NavEvent => _navEvent;
        public IObservable<string> Username => _username;
        public IObservable<bool> RememberMe => _rememberMe;
        public IObservable<bool> Loading => _loading;
        public IObservable<bool> BiometricsButtonVisible => _biometricsButtonVisible;
        public IObservable<object> EnableBiometricsPrompt => _enableBiometricsPrompt;
        public IObservable<object> LoginHelpPrompt => _loginHelpPrompt;
        public IObservable<Uri> OpenUrl => _openUrl;
        public IObservable<object> ShowLockScreen => _showLockScreen;
        public IObservable<Unit> UpdateRequest => _updateRequest;
        public IObservable<AlertViewData> Alert => _alert;

        /// <summary>
        /// Set by the view. ViewDidShow clears it when it acts on it, so each setting triggers the
        /// automatic biometric attempt at most once.
        /// </summary>
        public bool ShouldShowBiometricsPrompt { private get; set; }

        private readonly IUserAccessController _userAccessController;
        private readonly IAnalyticsController _analyticsController;
        private readonly IAppUpdater _appUpdater;
        private readonly IDeepLinkParser _deepLinkParser;
        private readonly ISecureStore _secureStore;
        private readonly IBiometricsController _biometricsController;
        private readonly IPlatformSelector _platform;
        private readonly IAppConfiguration _configuration;
        private readonly CompositeDisposable _disposable = new CompositeDisposable();

        /// <summary>
        /// These start empty and never become null, so the checks in HandleLoginButtonPressed need
        /// no null test.
        /// </summary>
        private string _enteredUsername = "";
        private string _enteredPassword = "";
        /// <summary>
        /// True while SetUpBiometrics runs, which silences OnBiometricAuthenticateError alerts
        /// during enrollment.
        /// </summary>
        private bool _isEnrollingBiometrics;

        public LoginViewModel(IUserAccessController userAccessController, IAnalyticsController analyticsController,
            IAppUpdater appUpdater, IDeepLinkParser deepLinkParser, ISecureStore secureStore,
            IBiometricsController biometricsController, IPlatformSelector platform, IAppConfiguration configuration)
            : base(biometricsController, platform)
        {
            _userAccessController = userAccessController;
            _analyticsController = analyticsController;
            _appUpdater = appUpdater;
            _deepLinkParser = deepLinkParser;
            _secureStore = secureStore;
            // Also passed to the base class; kept here for this class's own flag reads and disable
            // calls.
            _biometricsController = biometricsController;
            _platform = platform;
            _configuration = configuration;
        }

        public void SetUp(ISetupData setupData = null)
        {
            var rememberMe = _userAccessController.ShouldRememberUserName;
            _rememberMe.OnNext(rememberMe);
            // The remembered username is loaded only when remember-me is on; a missing store entry
            // becomes an empty string.
            if (rememberMe)
            {
                _username.OnNext(_secureStore.GetString(UserAccessController.UsernameSecureStoreKey) ?? "");
            }

            // Deep-link usernames arrive whenever they are parsed and overwrite whatever _username
            // last held.
            _deepLinkParser.DeepLinkDataReceived
                .OfType<LoginDeepLinkData>()
                .Where(data => data.Username != null)
                .SafeSubscribe(data => _username.OnNext(data.Username))
                .AddToCompositeDisposable(_disposable);

            // A failed update check ends in the empty error handler and shows no alert. A true
            // result shows an alert whose button calls OnUpdatePressed.
            _appUpdater.ShouldUpdate()
                .Where(shouldUpdate => shouldUpdate)
                .Subscribe(_ => _alert.OnNext(new AlertViewData
                {
                    Message = AppUpdater.AlertMessage,
                    PrimaryButtonText = AppUpdater.AlertButtonTitle,
                    PrimaryButtonAction = OnUpdatePressed
                }), _ => { })
                .AddToCompositeDisposable(_disposable);

            // Biometric state is validated first, and the button visibility is computed right
            // after from the resulting flags.
            _biometricsController.ValidateBiometricsState();
            _biometricsButtonVisible.OnNext(BiometricLoginIsAvailable);
        }

        public void ViewDidShow()
        {
            _analyticsController.FireEvent(AnalyticsEvent.ScreenLogin);
            if (ShouldShowBiometricsPrompt && BiometricLoginIsAvailable)
            {
                // Cleared before the attempt so a later ViewDidShow does not trigger it again.
                ShouldShowBiometricsPrompt = false;
                HandleBiometricsButtonPressed();
            }
        }

        public void TearDown()
        {
            // Clear disposes the SetUp subscriptions but keeps the composite usable, so a later
            // SetUp can add new ones.
            _disposable.Clear();
        }

        /// <summary>
        /// A null from the view is stored as an empty string.
        /// </summary>
        public void HandleUsernameChanged(string username) => _enteredUsername = username ?? "";

        public void HandlePasswordChanged(string password) => _enteredPassword = password ?? "";

        public void HandleRememberMeChanged(bool isChecked)
        {
            _analyticsController.FireEvent(AnalyticsEvent.LoginRememberMeSwitch,
                new EventParameter(EventParameter.Name.SwitchStatus, isChecked ? EventParameter.Value.Enabled : EventParameter.Value.Disabled));
            _userAccessController.SetShouldRememberUsername(isChecked);
        }

        public void HandleLoginButtonPressed()
        {
            // Ignores presses while a login is in flight.
            if (_loading.Value) return;
            // Whitespace-only usernames and empty passwords stop here without a network call. A
            // password made of spaces passes, since only the username gets the whitespace test.
            if (string.IsNullOrWhiteSpace(_enteredUsername) || string.IsNullOrEmpty(_enteredPassword))
            {
                _alert.OnNext(new LoginAlertViewData(LoginAlertViewData.LoginErrorType.BadUsernamePassword, HandleHelpPressed));
                return;
            }

            _loading.OnNext(true);
            // Only the username is trimmed: " bob " is sent as "bob", while the password goes as
            // typed. Both outcome handlers set loading back to false.
            _userAccessController.Login(_enteredUsername.Trim(), _enteredPassword)
                .Subscribe(_ => OnLoginSuccess(), OnLoginError);
        }

        public void HandleHelpPressed()
        {
            _analyticsController.FireEvent(AnalyticsEvent.LoginHelpLink);
            _loginHelpPrompt.OnNext(null);
        }

        public void HandleSignUpPressed()
        {
            _analyticsController.FireEvent(AnalyticsEvent.SignUpLink);
            // The URL comes from configuration under this key; OpenConfiguredUrl skips a missing
            // or empty value.
            OpenConfiguredUrl("SignUpUrl");
        }

        public void HandleLoginHelpPromptForgotUsernamePressed()
        {
            FireHelpSelection(EventParameter.Value.ForgotUsername);
            OpenConfiguredUrl("ForgotUsernameUrl");
        }

        public void HandleLoginHelpPromptForgotPasswordPressed()
        {
            FireHelpSelection(EventParameter.Value.ForgotPassword);
            OpenConfiguredUrl("ForgotPasswordUrl");
        }

        public void HandleLoginHelpPromptCancelPressed() => FireHelpSelection(EventParameter.Value.Cancel);

        public async void HandleBiometricsButtonPressed()
        {
            // The trigger event fires before the biometric attempt starts.
            _analyticsController.FireEvent(AnalyticsEvent.LoginBiometricTrigger);
            await LoginWithBiometrics();
        }

        public async void OnEnableBiometricsYesPressed()
        {
            FireEnrollmentSelection(EventParameter.Value.Yes);
            // The flag brackets SetUpBiometrics so enrollment errors raise no login alerts;
            // navigation to PostLogin follows whatever the enrollment's outcome.
            _isEnrollingBiometrics = true;
            await SetUpBiometrics();
            _isEnrollingBiometrics = false;
            _navEvent.OnNext(NavigationDestination.PostLogin);
        }

        public void OnEnableBiometricsNoPressed()
        {
            FireEnrollmentSelection(EventParameter.Value.No);
            // Declining disables biometrics and then navigates on, just as Yes does.
            _biometricsController.DisableBiometrics();
            _navEvent.OnNext(NavigationDestination.PostLogin);
        }

        public void HandleLogoTapped()
        {
            var configuration = _configuration.CurrentConfiguration;
            // The debug menu is reachable from the logo only in Dev and Debug configurations;
            // elsewhere the tap does nothing.
            if (configuration == Configuration.Dev || configuration == Configuration.Debug)
            {
                _navEvent.OnNext(NavigationDestination.Debug);
            }
        }

        protected override void OnBiometricLoginSuccess(int attemptsCount, string token)
        {
            _analyticsController.FireEvent(AnalyticsEvent.LoginBiometric);
            _loading.OnNext(true);
            // This path refreshes with the token from the biometric check instead of sending a
            // password. It then shares the password path's success and error handling.
            _userAccessController.Refresh(token).Subscribe(_ => OnLoginSuccess(), OnLoginError);
        }

        protected override void OnBiometricsInvalidated(int attemptsCount)
        {
            // Hides the biometrics button, then shows the same alert as a failed attempt.
            _biometricsButtonVisible.OnNext(false);
            OnBiometricAuthenticateError(attemptsCount);
        }

        protected override void OnBiometricAuthenticateError(int attemptsCount, BiometricsException.ExceptionType? ex = null)
        {
            if (_isEnrollingBiometrics) return;
            // TooManyAttemptsTemporary and TooManyAttemptsPermanent each get their own message;
            // null and every other type fall back to the general message.
            var message = ex switch
            {
                BiometricsException.ExceptionType.TooManyAttemptsTemporary => LocalizedStrings.Login_Biometrics_Too_Many_Attempts_Temporary,
                BiometricsException.ExceptionType.TooManyAttemptsPermanent => LocalizedStrings.Login_Biometrics_Too_Many_Attempts_Permanent,
                _ => LocalizedStrings.Login_Biometrics_General_Error_Message
            };
            _alert.OnNext(new AlertViewData
            {
                Title = LocalizedStrings.Oops,
                Message = message,
                PrimaryButtonText = LocalizedStrings.OK
            });
        }

        /// <summary>
        /// Read fresh on each access from the controller's current flags.
        /// </summary>
        private bool BiometricLoginIsAvailable =>
            _biometricsController.BiometricsFlags.HasFlag(BiometricsFlags.LoginIsAvailable);

        private void OnLoginSuccess()
        {
            _loading.OnNext(false);
            var flags = _biometricsController.BiometricsFlags;
            // Offers enrollment when the flags allow setup but lack UserEnabled, and otherwise
            // goes straight to PostLogin. After the prompt, the Yes and No handlers do the
            // navigating.
            if (flags.UserCanSetUp() && !flags.HasFlag(BiometricsFlags.UserEnabled))
            {
                _enableBiometricsPrompt.OnNext(null);
            }
            else
            {
                _navEvent.OnNext(NavigationDestination.PostLogin);
            }
        }

        private void OnLoginError(Exception error)
        {
            // Loading ends, and the error event with the mapped error source fires, before any
            // branching.
            _loading.OnNext(false);
            _analyticsController.FireEvent(AnalyticsEvent.LoginErrorOops, error.MapExceptionToErrorSource());
            // Anything that is not a BaseException has no error type and ends as Other below.
            var errorType = (error as BaseException)?.ErrorType;
            // A locked account shows the lock screen instead of an alert.
            if (errorType is AuthException.ExceptionType.AccountLocked)
            {
                _analyticsController.FireEvent(AnalyticsEvent.LoginErrorAccountLocked);
                _showLockScreen.OnNext(null);
                return;
            }

            var loginErrorType = errorType switch
            {
                AuthException.ExceptionType.InvalidUsernameOrPassword => LoginAlertViewData.LoginErrorType.BadUsernamePassword,
                AuthException.ExceptionType.InvalidRefreshToken => LoginAlertViewData.LoginErrorType.RefreshFailure,
                AuthException.ExceptionType.PlanNotAvailable => LoginAlertViewData.LoginErrorType.PlanInConversion,
                NetworkException.ExceptionType.NoNetworkConnection => LoginAlertViewData.LoginErrorType.NoConnection,
                NetworkException.ExceptionType.ServerTimeout => LoginAlertViewData.LoginErrorType.NoServer,
                _ => LoginAlertViewData.LoginErrorType.Other
            };
            // The alert carries whichever of the two platform ids _platform.Select returns, plus
            // HandleHelpPressed as its help action.
            _alert.OnNext(new LoginAlertViewData(loginErrorType, HandleHelpPressed,
                platform: _platform.Select(PlatformId.Android, PlatformId.IOS)));
        }

        private void OnUpdatePressed()
        {
            _analyticsController.FireEvent(AnalyticsEvent.ForceUpdateAppPromptSelection);
            _updateRequest.OnNext(Unit.Default);
        }

        private void OpenConfiguredUrl(string key)
        {
            // A missing or empty value opens nothing. A non-empty value that is not an absolute
            // URI makes the Uri constructor throw UriFormatException.
            var url = _configuration[key];
            if (!string.IsNullOrEmpty(url))
            {
                _openUrl.OnNext(new Uri(url));
            }
        }

        private void FireHelpSelection(EventParameter.Value selection) =>
            _analyticsController.FireEvent(AnalyticsEvent.LoginNeedHelp, new EventParameter(EventParameter.Name.HelpSelection, selection));

        private void FireEnrollmentSelection(EventParameter.Value selection) =>
            _analyticsController.FireEvent(AnalyticsEvent.LoginBiometricEnrollmentSelection,
                new EventParameter(EventParameter.Name.EnrollmentSelection, selection));
    }
}
