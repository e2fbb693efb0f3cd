/*
 * Login screen that forwards every user action to a LoginViewModel and reacts to it by navigating
 * or by showing dialogs. The constructor opens an Autofac lifetime scope and builds each handler
 * delegate once. OnCreate binds the views, fills in static strings, and resolves the view model
 * and the biometrics controller from that scope. OnStart subscribes to the view model, attaches
 * the handlers and calls SetUp, and OnStop undoes those steps in reverse before calling TearDown.
 * OnDestroy disposes the scope, which releases what was resolved from it together with the
 * activity.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Fragment.App;
using Autofac;
using AndroidApp.Source.App.FullScreenError;
using AndroidApp.Source.Platform;
using AndroidApp.Source.Util;
using AndroidApp.Source.Util.Listeners;
using Android.Runtime;
using AndroidApp.Source.App.DebugMenu;
using AndroidApp.Source.App.PlanPicker;
using Android.Net;
using Google.Android.Material.TextField;
using Shared.Source.App.Login;
using Shared.Source.Util;
using Uri = Android.Net.Uri;
using Android.Content.PM;

namespace AndroidApp.Source.App.Login
{
    [Activity(Theme = "@style/LoginTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public partial class LoginActivity : FragmentActivity, IFragmentActivityProvider
    {
        /// <summary>
        /// Holds the view-model subscriptions made in OnStart. OnStop calls Clear rather than
        /// Dispose, so the same composite can take new subscriptions on the next OnStart.
        /// </summary>
        private readonly System.Reactive.Disposables.CompositeDisposable _disposable = new System.Reactive.Disposables.CompositeDisposable();

        private LoginViewModel _viewModel;

        private TextInputEditText _username;
        private TextInputEditText _password;
        private TextInputLayout _usernameLayout;
        private TextInputLayout _passwordLayout;
        private SwitchCompat _rememberMe;
        private AppCompatImageButton _submitButton;
        private AppCompatTextView _loginHelp;
        private AppCompatTextView _signUp;
        private AppCompatTextView _rememberMeText;
        private AppCompatImageButton _biometricsButton;
        private ProgressBar _loadingSpinner;
        private AppCompatImageView _logo;

        /// <summary>
        /// Each handler is created once and kept so the same delegate instance can be removed in
        /// ClearUserActionHandlers. A fresh lambda written at the -= site would not match and would
        /// stay attached.
        /// </summary>
        private readonly EventHandler<global::Android.Text.TextChangedEventArgs> _usernameHandler;
        private readonly EventHandler<global::Android.Text.TextChangedEventArgs> _passwordHandler;
        private readonly EventHandler<CompoundButton.CheckedChangeEventArgs> _rememberMeHandler;
        private readonly EventHandler _submitButtonHandler;
        private readonly EventHandler _loginHelpHandler;
        private readonly EventHandler _signUpHandler;
        private readonly EventHandler _biometricsButtonHandler;

        /// <summary>
        /// A child scope of the app container, opened for each activity instance and disposed in
        /// OnDestroy.
        /// </summary>
        private readonly ILifetimeScope _scope;

        private const string TelephoneUrlScheme = "tel:";
        /// <summary>
        /// Request code matched in OnRequestPermissionsResult to tell this phone permission request
        /// apart from any other.
        /// </summary>
        private const int PhonePermissionRequest = 123;
        private Intent _phoneCallIntent;

        public LoginActivity()
        {
            // The scope must exist before OnCreate resolves from it, so it is opened here in the
            // constructor.
            _scope = EmployeeMobileApp.Container.BeginLifetimeScope();

            // These lambdas read _viewModel when they fire, not when they are built. It is only
            // assigned in OnCreate, which works because the handlers are attached later, in
            // OnStart.
            _usernameHandler =
                (sender, args) => { _viewModel.HandleUsernameChanged(args.Text.ToString()); };
            _passwordHandler =
                (sender, args) => { _viewModel.HandlePasswordChanged(args.Text.ToString()); };
            _rememberMeHandler =
                (sender, args) => { _viewModel.HandleRememberMeChanged(args.IsChecked); };
            _submitButtonHandler =
                (sender, args) => { _viewModel.HandleLoginButtonPressed(); };
            _loginHelpHandler =
                (sender, args) => { _viewModel.HandleHelpPressed(); };
            _signUpHandler =
                (sender, args) => { _viewModel.HandleSignUpPressed(); };
            _biometricsButtonHandler =
                (sender, args) => { _viewModel.HandleBiometricsButtonPressed(); };
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            SetContentView(AndroidApp.Resource.Layout.activity_login);

            _username = FindViewById<TextInputEditText>(AndroidApp.Resource.Id.username);
            _password = FindViewById<TextInputEditText>(AndroidApp.Resource.Id.password);
            _usernameLayout = FindViewById<TextInputLayout>(AndroidApp.Resource.Id.usernameLayout);
            _passwordLayout = FindViewById<TextInputLayout>(AndroidApp.Resource.Id.passwordLayout);
            _rememberMe = FindViewById<SwitchCompat>(AndroidApp.Resource.Id.rememberMe);
            _submitButton = FindViewById<AppCompatImageButton>(AndroidApp.Resource.Id.loginButton);
            _loginHelp = FindViewById<AppCompatTextView>(AndroidApp.Resource.Id.loginHelp);
            _signUp = FindViewById<AppCompatTextView>(AndroidApp.Resource.Id.signUp);
            _rememberMeText = FindViewById<AppCompatTextView>(AndroidApp.Resource.Id.rememberMeLabel);
            _biometricsButton = FindViewById<AppCompatImageButton>(AndroidApp.Resource.Id.biometricsLoginButton);
            _loadingSpinner = FindViewById<ProgressBar>(AndroidApp.Resource.Id.login_progress_spinner);
            _logo = FindViewById<AppCompatImageView>(AndroidApp.Resource.Id.logo);

            // These strings are static members of LoginViewModel, so they can be applied before
            // the view model instance is resolved below.
            SetLocalizedStrings();
            SetAccessibilityLabels();

            _viewModel = _scope.Resolve<LoginViewModel>();
            // Defaults to true when the starting intent carries no showBiometrics extra.
            _viewModel.ShouldShowBiometricsPrompt = Intent.GetBooleanExtra("showBiometrics", true);

            var biometricsController = _scope.Resolve<AndroidBiometricsController>();
            // Gives the controller a way to reach this activity through GetFragmentActivity.
            biometricsController.SetFragmentActivityProvider(this);

            base.OnCreate(savedInstanceState);
        }

        protected override void OnStart()
        {
            base.OnStart();
            SubscribeToViewModel();
            SetUserActionHandlers();

            // The handlers are already attached, so clearing the password also reports the empty
            // value to the view model through _passwordHandler. As a result, the password is blank
            // each time the screen becomes visible again.
            _password.Text = "";
            _password.ClearFocus();

            // The keyboard's action key on the password field takes the same login path as the
            // submit button.
            _password.SetOnEditorActionListener(
                new EditTextActionListener(() => { _viewModel.HandleLoginButtonPressed(); }));

            // SetUp runs last, after the subscriptions and handlers are in place, so whatever it
            // triggers reaches the screen.
            _viewModel.SetUp();
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Runs on every resume, including a return from another activity, not just on the
            // first display.
            _viewModel.ViewDidShow();
        }

        protected override void OnStop()
        {
            // Mirrors OnStart in reverse. Subscriptions and handlers are dropped before TearDown,
            // so changes TearDown makes are not pushed to the views of a stopped activity.
            _disposable.Clear();
            ClearUserActionHandlers();

            _viewModel.TearDown();

            base.OnStop();
        }

        protected override void OnDestroy()
        {
            // Disposing the scope also disposes the disposable instances it resolved, such as the
            // view model and the biometrics controller if they are disposable.
            _scope.Dispose();
            base.OnDestroy();
        }

        private void SetLocalizedStrings()
        {
            _loginHelp.Text = LoginViewModel.HelpLinkTitle;
            _signUp.Text = LoginViewModel.SignUpLinkTitle;
            _rememberMeText.Text = LoginViewModel.RememberMeTitle;
            _passwordLayout.Hint = LoginViewModel.PasswordPlaceholder;
            _usernameLayout.Hint = LoginViewModel.UsernamePlaceholder;
        }

        private void SetAccessibilityLabels()
        {
            _password.SetAccessibilityDelegate(new View.AccessibilityDelegate());
            _passwordLayout.PasswordVisibilityToggleContentDescription =
                LoginViewModel.ShowPasswordAccessibilityString;

            _biometricsButton.ContentDescription = LoginViewModel.BiometricsButtonAccessibilityString;
            _rememberMe.ContentDescription = LoginViewModel.RememberMeToggleAccessibilityString;
            _submitButton.ContentDescription = LoginViewModel.SubmitButtonAccessibilityString;
        }

        /// <summary>
        /// Maps view-model navigation requests to activities. PostLogin and ForgotPassword finish
        /// this activity so Back does not return to login. Debug keeps it on the back stack, None
        /// does nothing, and any other value throws ArgumentOutOfRangeException.
        /// </summary>
        private void HandleNavEvent(LoginViewModel.NavigationDestination destination)
        {
            switch (destination)
            {
                case LoginViewModel.NavigationDestination.PostLogin:
                {
                    StartActivity(new Intent(
                        Application.Context,
                        typeof(PlanPickerActivity)));
                    Finish();
                    break;
                }

                case LoginViewModel.NavigationDestination.ForgotPassword:
                {
                    StartActivity(new Intent(
                        Application.Context,
                        typeof(BaseNavBarActivity)));
                    Finish();
                    break;
                }

                case LoginViewModel.NavigationDestination.Debug:
                {
                    StartActivity(new Intent(
                        Application.Context,
                        typeof(DebugMenuActivity)));
                    break;
                }

                case LoginViewModel.NavigationDestination.None:
                {
                    break;
                }

                default:
                    throw new ArgumentOutOfRangeException(nameof(destination));
            }
        }

        private void ShowLoginHelpDialog()
        {
            // Each button only forwards to the view model: positive is forgot username, neutral is
            // cancel and negative is forgot password. The view model decides what happens next.
            var alertDialog = new AlertDialog.Builder(this)
                .SetTitle(LoginViewModel.HelpModalTitle)
                .SetMessage(LoginViewModel.HelpModalMessage)
                .SetPositiveButton(LoginViewModel.HelpModalForgotUsername,
                    (c, ev) => { _viewModel.HandleLoginHelpPromptForgotUsernamePressed(); })
                .SetNeutralButton(LoginViewModel.CancelButtonTitle,
                    (c, ev) => { _viewModel.HandleLoginHelpPromptCancelPressed(); })
                .SetNegativeButton(LoginViewModel.HelpModalForgotPassword,
                    (c, ev) => { _viewModel.HandleLoginHelpPromptForgotPasswordPressed(); })
                .Create();

            alertDialog.Show();
        }

        private void ShowEnableBiometricsPrompt()
        {
            // Yes and No are both forwarded to the view model, which makes the biometrics
            // enrolment decision.
            var dialog = new AlertDialog.Builder(this)
                .SetTitle(LoginViewModel.AndroidBiometricsEnrollmentTitle)
                .SetMessage(LoginViewModel.AndroidBiometricsEnrollmentMessage)
                .SetPositiveButton(LoginViewModel.YesButtonTitle,
                    (c, ev) => { _viewModel.OnEnableBiometricsYesPressed(); })
                .SetNegativeButton(LoginViewModel.NoButtonTitle,
                    (c, ev) => { _viewModel.OnEnableBiometricsNoPressed(); })
                .Create();

            dialog.Show();
        }


        private void SetUserActionHandlers()
        {
            _username.TextChanged += _usernameHandler;
            _password.TextChanged += _passwordHandler;
            _rememberMe.CheckedChange += _rememberMeHandler;
            _submitButton.Click += _submitButtonHandler;
            _loginHelp.Click += _loginHelpHandler;
            _signUp.Click += _signUpHandler;
            _biometricsButton.Click += _biometricsButtonHandler;
            // The logo uses a method rather than a stored lambda. Removing it still works because
            // delegates made from the same method on the same instance compare equal.
            _logo.Click += _logoOnClick;
        }

        private void _logoOnClick(object sender, EventArgs e)
        {
            _viewModel.HandleLogoTapped();
        }

        private void ClearUserActionHandlers()
        {
            _username.TextChanged -= _usernameHandler;
            _password.TextChanged -= _passwordHandler;
            _rememberMe.CheckedChange -= _rememberMeHandler;
            _submitButton.Click -= _submitButtonHandler;
            _loginHelp.Click -= _loginHelpHandler;
            _signUp.Click -= _signUpHandler;
            _biometricsButton.Click -= _biometricsButtonHandler;
            _logo.Click -= _logoOnClick;
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Acts only on this activity's request code, and only when the first result is
            // granted. An empty result array, as from a cancelled request, starts nothing. The
            // base call still runs for every request.
            if (requestCode == PhonePermissionRequest && grantResults.Length > 0 && grantResults[0] == Android.Content.PM.Permission.Granted)
            {
                StartActivity(_phoneCallIntent);
            }

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        private void StartUpdate()
        {
            var appPackageName = PackageName;
            try
            {
                StartActivity(new Intent(Intent.ActionView, Uri.Parse("market://details?id=" + appPackageName)));
            }
            catch (ActivityNotFoundException)
            {
                StartActivity(new Intent(Intent.ActionView,
                    Uri.Parse("http://play.google.com/store/apps/details?id=" + appPackageName)));
            }
        }

        /// <summary>
        /// Satisfies IFragmentActivityProvider by returning this activity, which OnCreate hands to
        /// the biometrics controller.
        /// </summary>
        public FragmentActivity GetFragmentActivity()
        {
            return this;
        }
    }
}
