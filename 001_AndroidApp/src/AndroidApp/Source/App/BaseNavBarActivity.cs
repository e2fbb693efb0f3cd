/*
 * Hosts a three-tab bottom navigation bar above a fragment container and routes every navigation
 * request in the app through NavigateTo. Tab destinations are shown as fragments stacked in the
 * container, and the matching tab is tinted active. All other destinations launch a separate
 * activity. Incoming intents carry a destination number, an optional string extra and an optional
 * source number; these are unpacked into the same NavigateTo path. Whichever BaseNavBarFragment is
 * current supplies the back action, the three tab click handlers and a navigation-event
 * subscription that feeds back into NavigateTo. That per-fragment state lives in _onBackPressed,
 * _navDisposable and _currentFragmentName.
 */
using System.Reactive.Disposables;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidApp.Source.App.ActivityHistory;
using AndroidApp.Source.App.AssetAllocation;
using AndroidApp.Source.App.Dashboard;
using AndroidApp.Source.App.Dashboard.CardItems;
using AndroidApp.Source.App.Investments;
using AndroidApp.Source.App.Profile;
using AndroidApp.Source.App.RetirementOutlook;
using AndroidApp.Source.App.SavingsRate;
using AndroidApp.Source.App.VestedBalance;
using AndroidApp.Source.Util;
using AndroidApp.Source.Util.Listeners;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.Fragment.App;
using Java.Lang;
using Shared.Source.App.AssetAllocation;
using Shared.Source.App.Base;
using Shared.Source.App.Dashboard;
using Shared.Source.App.RetirementOutlook;
using Shared.Source.GraphQL.AppModels;
using Shared.Source.Util.Extensions;
using System;
using System.Linq;
using Action = System.Action;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace AndroidApp.Source.App
{
    /// <summary>
    /// SingleTop means an intent aimed at an instance already on top is delivered to OnNewIntent
    /// instead of creating a second instance.
    /// </summary>
    [Activity(Theme = "@style/NavBarTheme", ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustPan, LaunchMode = LaunchMode.SingleTop)]

    public class BaseNavBarActivity : AppCompatActivity
    {
        /// <summary>
        /// Identifies the three tabs; each one maps to a touch view, an icon and a label found in
        /// GetViews.
        /// </summary>
        public enum Buttons
        {
            Dashboard,
            Investments,
            Planning
        }

        /// <summary>
        /// Intent extra keys written by Navigate and read back by NavigateToDestinationFromIntent,
        /// so the two must stay in step.
        /// </summary>
        const string NavDestinationKey = "NavDestinationKey";
        const string NavDestinationExtraKey = "NavDestinationExtraKey";
        const string NavSourceKey = "NavSourceKey";

        View _dashboardTouch;
        View _investmentsTouch;
        View _planningTouch;

        AppCompatImageView _dashboardIcon;
        AppCompatImageView _investmentsIcon;
        AppCompatImageView _planningIcon;

        AppCompatTextView _dashboardLabel;
        AppCompatTextView _investmentsLabel;
        AppCompatTextView _planningLabel;

        /// <summary>
        /// Supplied by the current fragment in SetFragmentHandlers and cleared in NavToActivity.
        /// While it is null, the hardware back button and the toolbar Up button do nothing.
        /// </summary>
        Action _onBackPressed;

        /// <summary>
        /// Holds only the current fragment's navigation subscription. It is disposed and replaced
        /// whenever handlers move to another fragment, so stale fragments cannot drive NavigateTo.
        /// </summary>
        CompositeDisposable _navDisposable;
        /// <summary>
        /// Java canonical class name of the fragment whose handlers are attached. NavToActivity
        /// blanks it so the next tab navigation is not skipped as a repeat.
        /// </summary>
        string _currentFragmentName;

        #region Static Helpers

        /// <summary>
        /// Does nothing when the activity is not a BaseNavBarActivity, so any screen can call it.
        /// </summary>
        public static void SetButtonLabels(Activity activity)
        {
            if (!(activity is BaseNavBarActivity navBarActivity)) return;

            navBarActivity.SetButtonText(Buttons.Dashboard, NavigationViewModel.DashboardLabel);
            navBarActivity.SetButtonText(Buttons.Investments, NavigationViewModel.InvestmentsLabel);
            navBarActivity.SetButtonText(Buttons.Planning, NavigationViewModel.PlanningLabel);
        }

        /// <summary>
        /// Because of ClearTop plus SingleTop, an existing instance is brought forward and receives
        /// OnNewIntent, and activities above it are cleared. A blank destinationExtra is not stored
        /// at all. For example, Navigate(this, FundDetails, destinationExtra: "X") produces an
        /// intent holding the FundDetails number and the string "X".
        /// </summary>
        public static void Navigate(Activity source, NavigationDestinations destination, NavigationDestinations? navSource = null, string destinationExtra = null)
        {
            var intent = new Intent(source, typeof(BaseNavBarActivity)).AddFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop);

            intent.PutExtra(NavDestinationKey, (int)destination);
            if (!string.IsNullOrWhiteSpace(destinationExtra))
            {
                intent.PutExtra(NavDestinationExtraKey, destinationExtra);
            }

            navSource.Let(it => intent.PutExtra(NavSourceKey, (int)it));

            source.StartActivity(intent);
            source.OverridePendingTransition(Resource.Animation.fade_in, Resource.Animation.fade_out);
        }

        #endregion

        /// <summary>
        /// On a fresh start it navigates from the launching intent. After recreation the fragment
        /// manager restores the fragments, but the handlers died with the old instance, so they are
        /// reattached to the last fragment in the list.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.base_nav_bar_activity);

            GetViews();

            if (savedInstanceState != null)
            {
                var currentFragment = SupportFragmentManager.Fragments.ElementAtOrDefault(SupportFragmentManager.Fragments.Count - 1);
                if (currentFragment != null)
                {
                    SetFragmentHandlers(currentFragment);
                }
            }
            else
            {
                NavigateToDestinationFromIntent(Intent);
            }
        }

        /// <summary>
        /// Reached through Navigate's flags when this activity already exists; the new intent is
        /// routed the same way as at creation.
        /// </summary>
        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            NavigateToDestinationFromIntent(intent);
        }

        /// <summary>
        /// Reattaches handlers after returning from a launched activity, which restores the back
        /// action that NavToActivity cleared. The lookup assumes one added fragment per back stack
        /// entry. With zero entries the index is -1, ElementAtOrDefault returns null, and nothing
        /// is attached.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            var stackCount = SupportFragmentManager.BackStackEntryCount - 1;
            var currentFragment = SupportFragmentManager.Fragments.ElementAtOrDefault(stackCount);
            currentFragment.Let(SetFragmentHandlers);
        }

        /// <summary>
        /// A null intent or a missing destination (-1) falls back to Dashboard. A non-blank string
        /// extra wins over the source; otherwise the source travels as Extra. For example,
        /// RetirementOutlookCalculator with source SavingsRateConsequences lets
        /// GetOutlookCalculatorFragment pick the Consequences mode. When the source key is absent,
        /// the cast yields the value -1 rather than null.
        /// </summary>
        void NavigateToDestinationFromIntent(Intent intent)
        {
            var rawDestination = intent?.GetIntExtra(NavDestinationKey, -1);
            var destination = rawDestination is { } nonNullRawDestination && nonNullRawDestination >= 0 ? (NavigationDestinations)nonNullRawDestination : NavigationDestinations.Dashboard;
            var rawNavSource = intent?.GetIntExtra(NavSourceKey, -1);
            var extra = intent?.GetStringExtra(NavDestinationExtraKey);
            var navSource = (NavigationDestinations?) rawNavSource;

            if (!string.IsNullOrWhiteSpace(extra))
            {
                NavigateTo(new NavigationViewModel.NavigationEventData { Destination = destination, Extra = extra });
                return;
            }

            NavigateTo(new NavigationViewModel.NavigationEventData { Destination = destination, Extra = navSource });
        }

        /// <summary>
        /// Back handling is left entirely to the current fragment; base is not called, so the
        /// activity never finishes itself here.
        /// </summary>
        public override void OnBackPressed()
        {
            _onBackPressed?.Invoke();
        }

        /// <summary>
        /// The toolbar Up button is routed to the same fragment back action as the hardware back
        /// button.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    _onBackPressed?.Invoke();
                    return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Must run before any SetButton* call. Until then the fields are null, and those setters
        /// silently return.
        /// </summary>
        void GetViews()
        {

            _dashboardTouch = FindViewById(Resource.Id.baseNavbarDashboardButton);
            _investmentsTouch = FindViewById(Resource.Id.baseNavbarInvestmentsButton);
            _planningTouch = FindViewById(Resource.Id.baseNavbarPlanningButton);

            _dashboardIcon = FindViewById<AppCompatImageView>(Resource.Id.baseNavbarDashboardIcon);
            _investmentsIcon = FindViewById<AppCompatImageView>(Resource.Id.baseNavbarInvestmentsIcon);
            _planningIcon = FindViewById<AppCompatImageView>(Resource.Id.baseNavbarPlanningIcon);

            _dashboardLabel = FindViewById<AppCompatTextView>(Resource.Id.baseNavbarDashboardLabel);
            _investmentsLabel = FindViewById<AppCompatTextView>(Resource.Id.baseNavbarInvestmentsLabel);
            _planningLabel = FindViewById<AppCompatTextView>(Resource.Id.baseNavbarPlanningLabel);
        }

        /// <summary>
        /// Blue maps to tapestry_red_80 and Grey to navy_01. The label text and the icon tint get
        /// the same colour. An unknown button or colour, or a missing view, leaves the button
        /// unchanged.
        /// </summary>
        public void SetButtonColor(Buttons button, NavigationViewModel.ButtonColors color)
        {
            var (label, icon) = button switch
            {
                Buttons.Dashboard => (_dashboardLabel, _dashboardIcon),
                Buttons.Investments => (_investmentsLabel, _investmentsIcon),
                Buttons.Planning => (_planningLabel, _planningIcon),
                _ => (null, null)
            };

            if (label == null) return;
            if (icon == null) return;

            var colorResource = color switch
            {
                NavigationViewModel.ButtonColors.Blue => Resource.Color.tapestry_red_80,
                NavigationViewModel.ButtonColors.Grey => Resource.Color.navy_01,
                _ => (int?)null
            };

            if (colorResource == null) return;

            var colorIndicator = new Color(GetColor(colorResource.Value));

            label.SetTextColor(colorIndicator);
            icon.SetColorFilter(colorIndicator);
        }

        public void SetButtonText(Buttons button, string text)
        {
            var label = button switch
            {
                Buttons.Dashboard => _dashboardLabel,
                Buttons.Investments => _investmentsLabel,
                Buttons.Planning => _planningLabel,
                _ => null,
            };

            // Unknown button values, or labels not yet found, are ignored.
            if (label == null) return;

            label.Text = text;
        }

        /// <summary>
        /// Passing a null handler removes the click listener, so the tab stops responding.
        /// </summary>
        public void SetButtonHandler(Buttons button, Action handler)
        {
            var view = button switch
            {
                Buttons.Dashboard => _dashboardTouch,
                Buttons.Investments => _investmentsTouch,
                Buttons.Planning => _planningTouch,
                _ => null,
            };

            if (view == null) return;

            var listener = handler == null ? null : new ViewClickListener(handler);

            view.SetOnClickListener(listener);
        }

        /// <summary>
        /// ActivityHistory and VestedBalance sit under the Dashboard tab. The two outlook screens
        /// sit under Planning. Tab colours are set before NavToFragment, even if it then returns
        /// early. The default branch leaves tab colours as they were.
        /// </summary>
        public void NavigateTo(NavigationViewModel.NavigationEventData navEvent)
        {
            switch (navEvent.Destination)
            {
                case NavigationDestinations.Dashboard:
                case NavigationDestinations.ActivityHistory:
                case NavigationDestinations.VestedBalance:
                    SetTabButtonColors(dashboardColor: NavigationViewModel.ActiveTabButtonColor);
                    NavToFragment(navEvent);
                    break;
                case NavigationDestinations.AssetAllocation:
                    SetTabButtonColors(investmentsColor: NavigationViewModel.ActiveTabButtonColor);
                    NavToFragment(navEvent);
                    break;
                case NavigationDestinations.RetirementOutlookCalculator:
                case NavigationDestinations.OutlookSalaryGate:
                    SetTabButtonColors(planningColor: NavigationViewModel.ActiveTabButtonColor);
                    NavToFragment(navEvent);
                    break;
                default:
                    NavToActivity(navEvent);
                    break;
            }
        }

        /// <summary>
        /// Every tab defaults to Grey, so callers name only the one tab that should show as active.
        /// </summary>
        void SetTabButtonColors(NavigationViewModel.ButtonColors dashboardColor = NavigationViewModel.ButtonColors.Grey, NavigationViewModel.ButtonColors investmentsColor = NavigationViewModel.ButtonColors.Grey, NavigationViewModel.ButtonColors planningColor = NavigationViewModel.ButtonColors.Grey)
        {
            SetButtonColor(Buttons.Dashboard, dashboardColor);
            SetButtonColor(Buttons.Investments, investmentsColor);
            SetButtonColor(Buttons.Planning, planningColor);
        }

        /// <summary>
        /// Clears the fragment's back action and the current name before launching. OnResume
        /// restores both on return. Destinations not listed only clear that state.
        /// </summary>
        void NavToActivity(NavigationViewModel.NavigationEventData navEvent)
        {
            _onBackPressed = null;
            _currentFragmentName = "";

            switch (navEvent.Destination)
            {
                case NavigationDestinations.ModelMakeupList:
                    NavToModelMakeupList(navEvent);
                    break;
                case NavigationDestinations.OriginalInvestmentsDetail:
                    NavToOriginalInvestmentDetail(navEvent);
                    break;
                case NavigationDestinations.InvestmentsDetail:
                case NavigationDestinations.FundDetails:
                    NavToInvestmentDetail(navEvent);
                    break;
                case NavigationDestinations.VestedBalanceOld:
                    this.NavToSlideUpActivity<InvestmentsListActivityOld>();
                    break;
                case NavigationDestinations.VestedBalanceInfo:
                    this.NavToSlideUpActivity<VestedBalanceInfoActivity>();
                    break;
                case NavigationDestinations.RetirementOutlookConfirm:
                    this.NavToSlideUpActivity<RetirementOutlookConfirmActivity>();
                    break;
                case NavigationDestinations.RetirementOutlookSeeHow:
                    this.NavToSlideUpActivity<RetirementOutlookSeeHowWeCalculateActivity>();
                    break;
                case NavigationDestinations.Profile:
                    this.NavToSlideUpActivity<ProfileActivity>();
                    break;
                case NavigationDestinations.TermsAndConditions:
                    this.NavToSlideUpActivity<TermsAndConditionsActivity>();
                    break;
                case NavigationDestinations.FinancialLiteracy:
                    this.NavToSlideUpActivity<FinancialLiteracyActivity>();
                    break;
                case NavigationDestinations.RateOfReturn:
                    this.NavToSlideUpActivity<RateOfReturnDetailActivity>();
                    break;
                case NavigationDestinations.SavingsRateConsequences:
                    this.NavToSlideUpActivity<SavingsRateConsequencesActivity>();
                    break;
                case NavigationDestinations.SavingsRate:
                    // SavingsRate needs a DeferralTaxType in Extra; without one, nothing opens.
                    if (navEvent.Extra is not SavingsRateModel.DeferralTaxType taxType) return;
                    NavigateToSavingsRateActivity(taxType);
                    break;
                case NavigationDestinations.SavingsRateReview:
                    this.NavToSlideUpActivity<SavingsRateReviewActivity>();
                    break;
                case NavigationDestinations.PhoneDialer:
                    // PhoneDialer needs the number as a string in Extra; anything else is ignored.
                    if (navEvent.Extra is not string phoneNumber) return;
                    LaunchPhoneDialer(phoneNumber);
                    break;
                case NavigationDestinations.WhyMixMatters:
                    this.NavToSlideUpActivity<WhyMixMattersActivity>();
                    break;
                case NavigationDestinations.AllFundsList:
                    this.NavToSlideUpActivity<AllFundsListActivity>();
                    break;
            }
        }

        /// <summary>
        /// A null fragment never matches. Matching is by class, not by tag.
        /// </summary>
        bool IsCurrentFragment(Fragment destFragment) => destFragment != null && _currentFragmentName == destFragment.Class?.CanonicalName;

        /// <summary>
        /// Each destination's enum name serves as both its fragment tag and its back stack name. An
        /// existing fragment is brought back by popping the stack down to it. A new one is added on
        /// top so earlier fragments remain underneath.
        /// </summary>
        void NavToFragment(NavigationViewModel.NavigationEventData navEvent)
        {
            var tag = navEvent.Destination.ToString();
            var destFragment = SupportFragmentManager.FindFragmentByTag(tag);

            //Don't navigate if current fragment matches destination fragment.
            if (IsCurrentFragment(destFragment)) return;

            if (destFragment != null)
            {
                // This view was hidden from accessibility when another fragment covered it, so it
                // is exposed again.
                destFragment.View?.Let(it => it.ImportantForAccessibility = ImportantForAccessibility.Yes);
                SetFragmentHandlers(destFragment);
                // With flags 0, entries above the named one are popped and that entry stays on
                // top. Being immediate, the change is done before returning.
                SupportFragmentManager.PopBackStackImmediate(tag, 0);
                return;
            }

            destFragment = NewFragment(navEvent);
            // Destinations without a fragment type yield null and are ignored here.
            if (destFragment == null) return;
            var count = SupportFragmentManager.BackStackEntryCount;
            // Uses the same one-fragment-per-entry assumption as OnResume to find the fragment
            // about to be covered.
            var lastFragment = SupportFragmentManager.Fragments.ElementAtOrDefault(count - 1);

            // The covered fragment stays in the container under the new one, so screen readers are
            // told to skip it.
            lastFragment?.View?.Let(it => it.ImportantForAccessibility = ImportantForAccessibility.No);

            var transaction = SupportFragmentManager.BeginTransaction();
            // The Dashboard fades in; every other tab screen slides in from the right.
            var enterAnimation = navEvent.Destination == NavigationDestinations.Dashboard
                ? Resource.Animation.fade_in
                : Resource.Animation.right_slide_in;

            // The four animations apply to enter, exit, pop enter and pop exit, in that order.
            transaction.SetCustomAnimations(enterAnimation, Resource.Animation.fade_in, Resource.Animation.fade_in, Resource.Animation.fade_out);

            // Handlers are attached before the commit so that clicks and back presses reach the
            // new fragment at once.
            SetFragmentHandlers(destFragment);

            // Add rather than Replace keeps earlier fragments alive for PopBackStackImmediate to
            // return to.
            transaction.Add(Resource.Id.baseNavbarFragmentContainer, destFragment, navEvent.Destination.ToString());
            transaction.AddToBackStack(tag);
            transaction.SetReorderingAllowed(true);
            transaction.Commit();
        }

        /// <summary>
        /// Fragments that are not BaseNavBarFragment are ignored, and the previous handlers stay in
        /// place. The old subscription is disposed before the new fragment subscribes.
        /// </summary>
        void SetFragmentHandlers(Fragment destFragment)
        {
            (destFragment as BaseNavBarFragment)?.Let(f =>
            {
                _onBackPressed = f.OnBackPressed;
                SetButtonHandler(Buttons.Dashboard, f.OnDashboardNavButtonPressed);
                SetButtonHandler(Buttons.Investments, f.OnInvestmentsNavButtonPressed);
                SetButtonHandler(Buttons.Planning, f.OnPlanningNavButtonPressed);

                _navDisposable?.Dispose();
                _navDisposable = new CompositeDisposable();
                f.SubscribeToNavEvent(_navDisposable, NavigateTo);
                _currentFragmentName = destFragment.Class?.CanonicalName;
            });
        }

        /// <summary>
        /// Returns null for every destination that NavigateTo does not send to a fragment.
        /// </summary>
        Fragment NewFragment(NavigationViewModel.NavigationEventData navEvent)
        {
            return navEvent.Destination switch
            {
                NavigationDestinations.ActivityHistory => new ActivityHistoryFragment(),
                NavigationDestinations.AssetAllocation => new AssetAllocationFragment(),
                NavigationDestinations.Dashboard => new DashboardFragment(),
                NavigationDestinations.VestedBalance => new VestedBalanceFragment(),
                NavigationDestinations.RetirementOutlookCalculator => GetOutlookCalculatorFragment(navEvent),
                NavigationDestinations.OutlookSalaryGate => new RetirementOutlookSalaryGateFragment(),
                _ => null,
            };
        }

        /// <summary>
        /// ACTION_DIAL opens the dialer with the number filled in; the user still has to place the
        /// call.
        /// </summary>
        void LaunchPhoneDialer(string phoneNumber)
        {
            var intent = new Intent(Intent.ActionDial);
            intent.SetData(Android.Net.Uri.Parse($"tel:{phoneNumber}"));
            StartActivity(intent);
        }

        /// <summary>
        /// Both fund detail routes need the fund name as a string in Extra and open different
        /// detail activities.
        /// </summary>
        void NavToOriginalInvestmentDetail(NavigationViewModel.NavigationEventData navEvent)
        {
            if (navEvent.Extra is not string fundName) return;
            this.NavToSlideUpActivity(InvestmentsDetailActivity.GetIntent(fundName));
        }

        void NavToInvestmentDetail(NavigationViewModel.NavigationEventData navEvent)
        {
            if (navEvent.Extra is not string fundName) return;
            this.NavToSlideUpActivity(FundDetailsActivity.GetIntent(fundName));
        }

        void NavToModelMakeupList(NavigationViewModel.NavigationEventData navEvent)
        {
            // Extra must be a string; otherwise the list is not opened.
            if (navEvent.Extra is not string advisorString) return;

            this.NavToSlideUpActivity(ModelMakeupListActivity.GetIntent(advisorString));
        }

        /// <summary>
        /// Nothing opens when BaseContext is null.
        /// </summary>
        void NavigateToSavingsRateActivity(SavingsRateModel.DeferralTaxType taxType)
        {
            var context = BaseContext;
            if (context == null) return;

            this.NavToSlideUpActivity(SavingsRateActivity.GetIntent(context, taxType));
        }

        /// <summary>
        /// The outlook calculator defaults to the Dashboard source; only a SavingsRateConsequences
        /// source switches it to Consequences.
        /// </summary>
        static RetirementOutlookCalculatorFragment GetOutlookCalculatorFragment(NavigationViewModel.NavigationEventData navEvent)
        {
            var navFrom = RetirementOutlookCalculatorViewModel.NavigationSource.Dashboard;

            if (navEvent.Extra is NavigationDestinations nonNullSource && nonNullSource == NavigationDestinations.SavingsRateConsequences)
            {
                navFrom = RetirementOutlookCalculatorViewModel.NavigationSource.Consequences;
            }

            return new RetirementOutlookCalculatorFragment(navFrom);
        }
    }
}
