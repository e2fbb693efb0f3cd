/*
 * Shows the consequences of a savings rate choice and lets the user stay, lower it, see why, or
 * choose the not-sure option, with every tap forwarded to a view model resolved from a
 * per-activity Autofac lifetime scope. OnCreate sets up the toolbar, the fixed texts and the
 * button labels once. OnStart subscribes to the view model's brand, not-sure visibility and
 * navigation streams and attaches the click listeners, and OnStop removes both, so each start/stop
 * cycle holds one set. Screen changes happen only in HandleNavEvent, which maps destinations
 * emitted by the view model to screens.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Autofac;
using AndroidApp.Source.App.RetirementOutlook;
using AndroidApp.Source.Util;
using static AndroidApp.Source.Util.BrandingHelper;
using AndroidApp.Source.Util.Listeners;
using AndroidX.AppCompat.Widget;
using Shared.Source.App.Base;
using Shared.Source.App.Dashboard;
using Shared.Source.App.SavingsRate;
using Shared.Source.Util.Extensions;
using System.Reactive.Disposables;
using Shared.Source.Util;
using Android.Views;

namespace AndroidApp.Source.App.SavingsRate
{
    [Activity(
        Theme = "@style/SavingsRateConsequencesTheme",
        ScreenOrientation = ScreenOrientation.Portrait)]
    public class SavingsRateConsequencesActivity : BaseSlideDownActivity
    {
        private SavingsRateConsequencesViewModel _viewModel;
        /// <summary>
        /// Holds the subscriptions made in OnStart; Clear in OnStop disposes them but leaves the
        /// container usable for the next OnStart.
        /// </summary>
        private readonly CompositeDisposable _disposable = new CompositeDisposable();

        private Toolbar _toolbar;

        private AppCompatTextView _seeWhy;
        private AppCompatButton _stayButton;
        private AppCompatButton _lowerButton;
        private AppCompatTextView _notSure;

        /// <summary>
        /// Child scope begun in the constructor and disposed in OnDestroy, so the view model
        /// resolved from it lives as long as this activity instance.
        /// </summary>
        private readonly ILifetimeScope _scope;

        public SavingsRateConsequencesActivity()
        {
            _scope = EmployeeMobileApp.Container.BeginLifetimeScope();
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Resolved before the view setup below because the text and button-label steps read
            // its properties.
            _viewModel = _scope.Resolve<SavingsRateConsequencesViewModel>();
            SetContentView(Resource.Layout.activity_savingsratechoice_consequences);

            SetUpToolBar();
            SetStaticTextValues();
            GetViews();
            // Gives the base class a dismissal path through the view model; base.OnCreate runs
            // only after this, the layout and the views are all in place.
            DismissAction = _viewModel.HandleDismissAction;

            base.OnCreate(savedInstanceState);
        }

        protected override void OnResume()
        {
            _viewModel.ViewDidShow();
            base.OnResume();
        }

        protected override void OnStart()
        {
            base.OnStart();
            // Subscriptions and listeners are created here and undone in OnStop, so coming back
            // from another screen re-creates them once rather than stacking duplicates.
            SubscribeToViewModel();
            SetUserActionHandlers();
        }

        protected override void OnStop()
        {
            ClearUserActionHandlers();
            _disposable.Clear();
            base.OnStop();
        }

        protected override void OnDestroy()
        {
            _scope.Dispose();
            base.OnDestroy();
        }

        private void SetUpToolBar()
        {
            _toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            _toolbar.Title = SavingsRateConsequencesViewModel.Title;
            SetSupportActionBar(_toolbar);
        }

        private void SetStaticTextValues()
        {
            SetTextViewText(Resource.Id.header_textview, SavingsRateConsequencesViewModel.HeaderText);
            // Unlike the header and question, the description is turned into a spannable string
            // before it is set.
            SetTextViewText(Resource.Id.description_textview, _viewModel.DescriptionText.ToSpannableString());
            SetTextViewText(Resource.Id.question_textview, _viewModel.QuestionText);
        }

        private void GetViews()
        {
            _seeWhy = FindViewById<AppCompatTextView>(Resource.Id.see_why_button);
            _stayButton = FindViewById<AppCompatButton>(Resource.Id.stay_button);
            _lowerButton = FindViewById<AppCompatButton>(Resource.Id.lower_button);
            _notSure = FindViewById<AppCompatTextView>(Resource.Id.not_sure_button);

            _seeWhy.Text = SavingsRateConsequencesViewModel.SeeWhyButtonTitle;
            _stayButton.Text = _viewModel.StayButtonText;
            _lowerButton.Text = _viewModel.LowerButtonText;
            _notSure.Text = SavingsRateConsequencesViewModel.NotSureButtonTitle;
        }

        private void SubscribeToViewModel()
        {
            _viewModel.PartnerBrand
                .ObserveOnCurrentThread()
                .SafeSubscribe(brand => SetBranding(_toolbar, brand))
                .AddToCompositeDisposable(_disposable);

            _viewModel.ShowNotSureOption
                .ObserveOnCurrentThread()
                .SafeSubscribe(show => _notSure.Visibility = show ? ViewStates.Visible : ViewStates.Invisible)
                .AddToCompositeDisposable(_disposable);

            _viewModel.NavEvent
                .ObserveOnCurrentThread()
                .SafeSubscribe(HandleNavEvent)
                .AddToCompositeDisposable(_disposable);
        }

        /// <summary>
        /// Maps each navigation destination from the view model to a screen; any destination not
        /// listed here is ignored.
        /// </summary>
        private void HandleNavEvent(NavigationViewModel.NavigationEventData navEvent)
        {
            switch (navEvent.Destination)
            {
                case NavigationDestinations.Dashboard:
                    NavToDashboard();
                    break;

                case NavigationDestinations.SavingsRateReview:
                    NavToReviewScreen();
                    break;

                case NavigationDestinations.RetirementOutlookSeeHow:
                    NavToSeeHowScreen();
                    break;

                case NavigationDestinations.RetirementOutlookCalculator:
                    NavToCalculatorScreen();
                    break;

                default:
                    break;
            }
        }

        private void SetUserActionHandlers()
        {
            // Each listener only forwards the tap to the view model; this activity changes screens
            // only in response to NavEvent.
            _seeWhy.SetOnClickListener(new ViewClickListener(_viewModel.HandleSeeHowPressed));
            _stayButton.SetOnClickListener(new ViewClickListener(_viewModel.HandleStayButtonPressed));
            _lowerButton.SetOnClickListener(new ViewClickListener(_viewModel.HandleLowerButtonPressed));
            _notSure.SetOnClickListener(new ViewClickListener(_viewModel.HandleNotSurePressed));
        }

        private void ClearUserActionHandlers()
        {
            // Null listeners detach the view model handlers while the activity is stopped, so taps
            // in that state call nothing.
            _seeWhy.SetOnClickListener(null);
            _stayButton.SetOnClickListener(null);
            _lowerButton.SetOnClickListener(null);
            _notSure.SetOnClickListener(null);
        }

        private void NavToReviewScreen()
        {
            // Finish after starting the review screen removes this activity, so going back from
            // the review does not return here; the slide-up pair replaces the default transition.
            StartActivity(typeof(SavingsRateReviewActivity));
            OverridePendingTransition(Resource.Animation.slide_up_in, Resource.Animation.slide_up_out);
            Finish();
        }

        private void NavToSeeHowScreen()
        {
            this.NavToSlideUpActivity<RetirementOutlookSeeHowWeCalculateActivity>();
        }

        private void NavToDashboard()
        {
            BaseNavBarActivity.Navigate(this, NavigationDestinations.Dashboard);
        }

        private void NavToCalculatorScreen()
        {
            // The navSource tells the calculator destination that it was opened from this
            // consequences screen.
            BaseNavBarActivity.Navigate(this, NavigationDestinations.RetirementOutlookCalculator, navSource: NavigationDestinations.SavingsRateConsequences);
        }
    }
}
