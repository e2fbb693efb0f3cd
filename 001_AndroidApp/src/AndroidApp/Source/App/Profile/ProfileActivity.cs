/*
 * Runs the profile screen: it shows the user's first name and plan name, the partner branding, a
 * biometric-login switch, a log-out button and the build number, and, when the PlanPicker
 * development flag is on, a horizontal list of plan cards. OnCreate inflates one of two layouts,
 * finds the views and resolves the view model and biometrics controller from a lifetime scope
 * owned by this activity. OnStart sets up the view model with the navigation source, subscribes to
 * it and attaches click handlers; OnStop undoes both, so they stay paired across restarts.
 * OnDestroy tears down the view model and disposes the scope. The methods in the AutoHookedEvents
 * region push view-model values into the views and perform navigation.
 */
using System;
using System.Reactive;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Provider;
using Android.Views;
using Android.Widget;
using AndroidApp.Source.App.DebugMenu;
using AndroidApp.Source.App.PlanPicker;
using AndroidApp.Source.Platform;
using AndroidApp.Source.Util;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using Autofac;
using Shared.Source.App.Base;
using Shared.Source.App.Profile;
using static Shared.Source.GraphQL.AppModels.ProfileModel;
using Shared.Source.Util;
using Shared.Source.Util.DevelopmentFeatureFlags;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace AndroidApp.Source.App.Profile
{
        [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public partial class ProfileActivity : BaseSlideDownActivity, IFragmentActivityProvider
    {
        private ProfileViewModel _viewModel;
        private TextView _firstNameTextView;
        private TextView _planNameTextView;
        private ImageView _partnerLogoImageView;
        private Button _logOutButton;
        private Toolbar _toolbar;
        private Switch _biometricsToggle;
        private TextView _biometricsLoginTextView;
        private View _divider2;
        private AppCompatImageView _readySaveLogo;
        private RecyclerView _planPickerList;
        private ProfilePlanPickerRecyclerAdapter _planPickerRecyclerAdapter;
        /// <summary>
        /// LinearSnapHelper settles a scroll so that the nearest card lines up with the centre of
        /// the list.
        /// </summary>
        private SnapHelper _snapHelper = new LinearSnapHelper();
        private LinearLayoutManager _horizontalLayoutManager;
        private AppCompatTextView _buildNumber;

        private readonly ILifetimeScope _scope;
        /// <summary>
        /// The handlers are kept in readonly fields so the exact delegate instances added in
        /// SetUserActionHandlers can be removed again with -= in ClearUserActionHandlers and
        /// SetBiometricsEnabled; a new lambda would not match and would stay attached.
        /// </summary>
        private readonly EventHandler _logoutButtonHandler;
        private readonly EventHandler<CompoundButton.CheckedChangeEventArgs> _biometricsSwitchHandler;
        private bool _fromPlanPicker;

        private readonly System.Reactive.Disposables.CompositeDisposable _disposable =
            new System.Reactive.Disposables.CompositeDisposable();

        public ProfileActivity()
        {
            // Each activity instance gets its own child scope, so everything resolved from it
            // lives until OnDestroy disposes the scope.
            _scope = EmployeeMobileApp.Container.BeginLifetimeScope();

            _logoutButtonHandler = (sender, args) =>
            {
                // Logging out asks for confirmation first: only the positive button reaches the
                // view model, and the negative button just closes the dialog.
                var builder = new AlertDialog.Builder(this);
                builder.SetTitle(ProfileViewModel.LogoutButtonTitle)
                    .SetMessage(ProfileViewModel.LogoutDialogMessage)
                    .SetPositiveButton(ProfileViewModel.LogoutButtonTitle, (c, ev) => { _viewModel.HandleLogoutButtonPressed(); })
                    .SetNegativeButton(ProfileViewModel.NoButtonTitle, (c, ev) => { })
                    .Create().Show();
            };

            _biometricsSwitchHandler = (sender, args) => _viewModel.HandleBiometricsChanged(args.IsChecked);
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            if (DevelopmentFeatureFlags.IsEnabled(FeatureFlag.PlanPicker))
            {
                SetContentView(Resource.Layout.activity_profile_with_plan_picker);
            }
            else
            {
                SetContentView(Resource.Layout.activity_profile);
            }

            _toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            _toolbar.Title = ProfileViewModel.Title;
            _toolbar.SetNavigationIcon(Resource.Drawable.close);
            _toolbar.NavigationContentDescription = ProfileViewModel.CloseButtonAccessibilityString;
            SetSupportActionBar(_toolbar);

            _firstNameTextView = FindViewById<TextView>(Resource.Id.first_name);
            _planNameTextView = FindViewById<TextView>(Resource.Id.plan_name);
            _partnerLogoImageView = FindViewById<ImageView>(Resource.Id.partner_logo);
            _biometricsToggle = FindViewById<Switch>(Resource.Id.enable_biometrics);
            _biometricsLoginTextView = FindViewById<TextView>(Resource.Id.biometrics_login_text);
            _divider2 = FindViewById(Resource.Id.divider_2);
            _readySaveLogo = FindViewById<AppCompatImageView>(Resource.Id.ready_save_go_logo);

            // These lookups return the same views as _biometricsLoginTextView and
            // _biometricsToggle above; only their label and accessibility text are set here.
            var biometricsLoginLabel = FindViewById<TextView>(Resource.Id.biometrics_login_text);
            biometricsLoginLabel.Text = ProfileViewModel.UseBiometricLoginLabelText;

            var biometricsToggle = FindViewById<Switch>(Resource.Id.enable_biometrics);
            biometricsToggle.ContentDescription = ProfileViewModel.BiometricsToggleAccessibilityString;

            _logOutButton = FindViewById<Button>(Resource.Id.log_out_button);
            _logOutButton.Text = ProfileViewModel.LogoutButtonTitle;

            // The view model must be resolved before the build number and CardsList are read
            // below.
            _viewModel = _scope.Resolve<ProfileViewModel>();

            _buildNumber = FindViewById<AppCompatTextView>(Resource.Id.build_number);
            _buildNumber.Text = _viewModel.BuildNumber;

            var biometricsController = _scope.Resolve<AndroidBiometricsController>();
            // The controller is given this activity so it can get a FragmentActivity through
            // GetFragmentActivity.
            biometricsController.SetFragmentActivityProvider(this);

            DismissAction = _viewModel.HandleDismissAction;

            if (DevelopmentFeatureFlags.IsEnabled(FeatureFlag.PlanPicker))
            {
                _planPickerList = FindViewById<RecyclerView>(Resource.Id.plan_cards_holder);

                // The padding is set before the layout manager and adapter are attached, so the
                // first and last cards can be centred.
                SetRecyclerViewPadding();

                _horizontalLayoutManager = new LinearLayoutManager(this, LinearLayoutManager.Horizontal, false);

                _snapHelper.AttachToRecyclerView(_planPickerList);
                _planPickerList.SetLayoutManager(_horizontalLayoutManager);
                // Draws the page indicator dots over the card list.
                _planPickerList.AddItemDecoration(new CirclePagerIndicatorDecoration());

                _planPickerRecyclerAdapter = new ProfilePlanPickerRecyclerAdapter(_viewModel.CardsList);
                // A tapped card reaches PlanSelected with its adapter position.
                _planPickerRecyclerAdapter.ItemClick += PlanSelected;

                _planPickerList.SetAdapter(_planPickerRecyclerAdapter);
            }

            // base.OnCreate runs last, after the layout, views, view model and DismissAction are
            // in place.
            base.OnCreate(savedInstanceState);
        }

        private void _buildNumberHandler(object sender, EventArgs e)
        {
            _viewModel.HandleBuildNumberTapped();
        }

        private void PlanSelected(int planPosition)
        {
            // The position from the adapter is used directly as an index into the same CardsList
            // the adapter was built from.
            var plansCard = _viewModel.CardsList.ItemAtIndex(planPosition);
            plansCard.HandleCardSelected();
        }

        private void NavigateToDebugMenu(Unit _)
        {
            ActivityExtensions.NavToSlideUpActivity<DebugMenuActivity>(this);
            // Finishing here means that pressing Back in the debug menu does not return to this
            // profile screen.
            Finish();
        }

        private void SetUserActionHandlers()
        {
            _logOutButton.Click += _logoutButtonHandler;
            _buildNumber.Click += _buildNumberHandler;
            _biometricsToggle.CheckedChange += _biometricsSwitchHandler;
        }

        private void ClearUserActionHandlers()
        {
            _logOutButton.Click -= _logoutButtonHandler;
            _buildNumber.Click -= _buildNumberHandler;
            _biometricsToggle.CheckedChange -= _biometricsSwitchHandler;
        }

        /// <summary>
        /// When the screen was opened from the plan picker, the brand passed in is replaced with
        /// BrandingHelper's default brand. If the base class returns no brand, the partner logo is
        /// left unchanged. The logo view is checked for null because the activity does not confirm
        /// that every layout contains it.
        /// </summary>
        protected override BrandingHelper.Brand SetBranding(Toolbar toolbar, IBrand iBrand)
        {
            if (_fromPlanPicker)
            {
                var helper = new BrandingHelper();
                iBrand = helper.Default;
            }

            var brand = base.SetBranding(toolbar, iBrand);

            if (brand == null) return null;

            if (_partnerLogoImageView != null)
            {
                _partnerLogoImageView.SetBackgroundResource(brand.ImageResource);
                _partnerLogoImageView.ContentDescription = brand.AccessibilityBrandName;
            }

            return brand;
        }

        protected override void OnResume()
        {
            base.OnResume();
            _viewModel.ViewDidShow();
        }

        protected override void OnStart()
        {
            base.OnStart();

            // A missing Intent, missing extras or a missing key all give false, so the screen then
            // treats the dashboard as its source.
            _fromPlanPicker = this.Intent?.Extras?.GetBoolean("FROM_PLAN_PICKER") ?? false;
            var navigationSource = _fromPlanPicker
                                       ? ProfileViewModel.NavigationSource.PlanPicker
                                       : ProfileViewModel.NavigationSource.Dashboard;

            _viewModel.SetUp(new ProfileViewModel.SetupData
            {
                Source = navigationSource
            });

            // Subscribing and attaching handlers on every OnStart matches the clearing in OnStop,
            // so a stop and start cycle never leaves duplicate subscriptions or handlers.
            SubscribeToViewModel();
            SetUserActionHandlers();
        }

        protected override void OnStop()
        {
            // CompositeDisposable.Clear disposes every subscription it holds but leaves the
            // container usable, so OnStart can add new ones later.
            _disposable.Clear();
            ClearUserActionHandlers();
            base.OnStop();
        }

        protected override void OnDestroy()
        {
            // The view model came from _scope, so it is torn down before the scope that owns it is
            // disposed.
            _viewModel.TearDown();
            _scope.Dispose();
            base.OnDestroy();
        }

        public FragmentActivity GetFragmentActivity()
        {
            return this;
        }

        private void ScrollToPlan(int planIndex)
        {
            // When the screen was opened from the plan picker, no automatic scrolling is done.
            if (_fromPlanPicker)
            {
                return;
            }

            _planPickerList.SmoothScrollToPosition(planIndex);
        }

        private void OnDataUpdated(Unit _)
        {
            if (!DevelopmentFeatureFlags.IsEnabled(FeatureFlag.PlanPicker)) return;
            _planPickerRecyclerAdapter?.NotifyDataSetChanged();
        }

        private void SetRecyclerViewPadding()
        {
            int displayWidth = this.Resources.DisplayMetrics.WidthPixels;
            int cardViewWidth = (int)this.Resources.GetDimension(Resource.Dimension.profile_card_view_widths);
            int cardViewMarginWidth = (int)this.Resources.GetDimension(Resource.Dimension.profile_card_view_margins);
            // The free width left beside one card and its two margins is split evenly between the
            // left and right padding, so a snapped card sits centred. For example, a 1080 px
            // screen with a 900 px card and 20 px margins leaves 1080 - 940 = 140 px, which gives
            // 70 px on each side. An odd remainder loses one pixel to integer division.
            int remainingWidthForPadding = (displayWidth - (cardViewWidth + cardViewMarginWidth * 2));
            int padding = remainingWidthForPadding / 2;

            _planPickerList.SetPadding(padding, _planPickerList.PaddingTop, padding, _planPickerList.PaddingBottom);
        }

        #region AutoHookedEvents 
			 
        private void OnPlanUpdated(Plan data)
        {
            // A null plan clears both text views instead of throwing.
            _firstNameTextView.Text = data?.UserFirstName;
            _planNameTextView.Text = data?.PlanName;
        }

        private void OnBrandUpdated(IBrand brand)
        {
            SetBranding(_toolbar, brand);
        }

        private void ShowBiometrics(bool show)
        {
            // Gone rather than Invisible, so the hidden switch, its label and the divider take up
            // no space.
            _biometricsToggle.Visibility = show ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone;
            _biometricsLoginTextView.Visibility = show ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone;
            _divider2.Visibility = show ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone;
        }

        private void SetBiometricsEnabled(bool isEnabled)
        {
            // The handler is detached while Checked is set from code, so this change is not sent
            // back to HandleBiometricsChanged as if the user had tapped the switch.
            _biometricsToggle.CheckedChange -= _biometricsSwitchHandler;
            _biometricsToggle.Checked = isEnabled;
            _biometricsToggle.CheckedChange += _biometricsSwitchHandler;
        }

        private void UpdateLogoForLanguage(DisplayLanguage language)
        {
            switch (language)
            {
                case DisplayLanguage.English:
                    _readySaveLogo.SetBackgroundResource(Resource.Drawable.ready_save_go_wordmark_en);
                    _readySaveLogo.Visibility = Android.Views.ViewStates.Visible;
                    break;

                case DisplayLanguage.Spanish:
                    _readySaveLogo.SetBackgroundResource(Resource.Drawable.ready_save_go_wordmark_es);
                    _readySaveLogo.Visibility = Android.Views.ViewStates.Visible;
                    break;

                // Only English and Spanish have a wordmark; for any other language the logo is
                // hidden.
                default:
                    _readySaveLogo.Visibility = Android.Views.ViewStates.Gone;
                    break;
            }
        }

        private void OnLoggedOut(Unit _)
        {
            BaseNavBarActivity.Navigate(this, NavigationDestinations.Dashboard);
            // FinishAffinity also finishes the activities below this one in the task, so after
            // logging out Back cannot return to screens from the session.
            this.FinishAffinity();
        }

        private void OnDismissRequested(Unit _)
        {
            // A screen opened from the plan picker only finishes, which returns to the picker.
            // Otherwise it navigates to the dashboard and does not call Finish here.
            if (_fromPlanPicker)
            {
                this.Finish();
            }
            else
            {
                BaseNavBarActivity.Navigate(this, NavigationDestinations.Dashboard);
            }
        }

        #endregion
    }
}
