/*
 * Runs the confirmation screen for a retirement outlook contribution change: it shows the new rate
 * text, the pre-tax, Roth and after-tax sections and Cancel, Confirm and OK buttons. OnCreate
 * resolves the view model from an activity-owned lifetime scope, inflates the layout, finds the
 * views and fills in fixed labels. OnStart copies the view model's current values and section and
 * button visibility into the views, subscribes, and attaches click listeners. OnStop removes the
 * listeners and subscriptions, and OnDestroy disposes the scope. Navigation events from the view
 * model lead to the calculator, a success screen or the dashboard.
 */
using System.Reactive;
using System.Reactive.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidApp.Source.App.Shared;
using Shared.Source.App.Shared;
using AndroidApp.Source.Util;
using AndroidApp.Source.Util.Listeners;
using AndroidX.AppCompat.Widget;
using Autofac;
using Google.Android.Material.Button;
using Shared.Source.App.Base;
using Shared.Source.App.RetirementOutlook;
using Shared.Source.Util;
using Shared.Source.Util.Extensions;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace AndroidApp.Source.App.RetirementOutlook
{
    [Activity(Theme = "@style/RetirementOutlookTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public partial class RetirementOutlookConfirmActivity : BaseSlideDownActivity
    {
        private RetirementOutlookConfirmViewModel _viewModel;
        private readonly ILifetimeScope _scope;
        private Toolbar _toolbar;
        private AppCompatTextView _topText;
        private AppCompatTextView _preTaxTitle;
        private AppCompatTextView _preTaxNewValue;
        private AppCompatTextView _preTaxWasValue;
        private AppCompatTextView _rothTitle;
        private AppCompatTextView _rothValue;
        private AppCompatTextView _rothSubTitle;
        private AppCompatTextView _afterTaxTitle;
        private AppCompatTextView _afterTaxValue;
        private AppCompatTextView _afterTaxSubTitle;
        private AppCompatTextView _bottomText;
        private MaterialButton _cancelButton;
        private MaterialButton _confirmButton;
        private MaterialButton _okButton;
        private View _div1;
        private View _div2;
        /// <summary>
        /// Its visibility is set only in ShowSpinner.
        /// </summary>
        private ProgressBar _LoadingSpinner;
        private readonly System.Reactive.Disposables.CompositeDisposable _disposable = new System.Reactive.Disposables.CompositeDisposable();

        public RetirementOutlookConfirmActivity()
        {
            _scope = EmployeeMobileApp.Container.BeginLifetimeScope();
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // The view model is resolved before any view setup, because DismissAction and later
            // steps read it.
            _viewModel = _scope.Resolve<RetirementOutlookConfirmViewModel>();
            SetContentView(Resource.Layout.activity_retirement_outlook_confirm);
            SetUpToolBar();
            GetDynamicViews();
            // Only text that does not depend on the view model's state is set here; values that
            // can change are read in GetInitialViewStates on each OnStart.
            SetStaticValues();

            DismissAction = _viewModel.HandleDismissAction;

            base.OnCreate(savedInstanceState);
        }

        protected override void OnResume()
        {
            // ViewDidShow is called before base.OnResume.
            _viewModel.ViewDidShow();
            base.OnResume();
        }

        protected override void OnStart()
        {
            base.OnStart();
            // Views are filled from the current view-model state before subscribing, so they show
            // values even before any update arrives.
            GetInitialViewStates();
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
            _toolbar.Title = RetirementOutlookConfirmViewModel.PageTitle;
            SetSupportActionBar(_toolbar);
        }

        private void GetDynamicViews()
        {
            _topText = FindViewById<AppCompatTextView>(Resource.Id.top_text);
            _preTaxTitle = FindViewById<AppCompatTextView>(Resource.Id.pre_tax_title);
            _preTaxNewValue = FindViewById<AppCompatTextView>(Resource.Id.pre_tax_new_value);
            _preTaxWasValue = FindViewById<AppCompatTextView>(Resource.Id.pre_tax_was_value);
            _div1 = FindViewById<View>(Resource.Id.div1);
            _rothTitle = FindViewById<AppCompatTextView>(Resource.Id.roth_title);
            _rothValue = FindViewById<AppCompatTextView>(Resource.Id.roth_value);
            _rothSubTitle = FindViewById<AppCompatTextView>(Resource.Id.roth_sub_title);
            _div2 = FindViewById<View>(Resource.Id.div2);
            _afterTaxTitle = FindViewById<AppCompatTextView>(Resource.Id.after_tax_title);
            _afterTaxValue = FindViewById<AppCompatTextView>(Resource.Id.after_tax_value);
            _afterTaxSubTitle = FindViewById<AppCompatTextView>(Resource.Id.after_tax_sub_title);
            _bottomText = FindViewById<AppCompatTextView>(Resource.Id.bottom_text);
            _cancelButton = FindViewById<MaterialButton>(Resource.Id.cancel_button);
            _confirmButton = FindViewById<MaterialButton>(Resource.Id.confirm_button);
            _okButton = FindViewById<MaterialButton>(Resource.Id.ok_button);
            _LoadingSpinner = FindViewById<ProgressBar>(Resource.Id.loading_spinner);
        }

        private void SetStaticValues()
        {
            _preTaxTitle.Text = RetirementOutlookConfirmViewModel.PreTaxTitle;
            _rothTitle.Text = RetirementOutlookConfirmViewModel.RothTitle;
            _rothSubTitle.Text = RetirementOutlookConfirmViewModel.RothSubTitle;
            _afterTaxTitle.Text = RetirementOutlookConfirmViewModel.AfterTaxTitle;
            _afterTaxSubTitle.Text = RetirementOutlookConfirmViewModel.AfterTaxSubTitle;
            _cancelButton.Text = RetirementOutlookConfirmViewModel.CancelButtonText;
            _okButton.Text = RetirementOutlookConfirmViewModel.OkButtonText;
            _confirmButton.Text = RetirementOutlookConfirmViewModel.ConfirmButtonText;
        }

        private void GetInitialViewStates()
        {
            ShowPreTax(_viewModel.ShowPreTax);
            ShowRoth(_viewModel.ShowRoth);
            ShowAfterTax(_viewModel.ShowAfterTax);

            _topText.Text = _viewModel.RateChangeString;
            _preTaxNewValue.Text = _viewModel.PreTaxNewValue;
            _preTaxWasValue.Text = _viewModel.PreTaxWasValue;
            _rothValue.Text = _viewModel.RothValue;
            _afterTaxValue.Text = _viewModel.AfterTaxValue;
            _bottomText.Text = _viewModel.LowerPageText;

            // Buttons that are not shown are made Invisible rather than Gone, so they keep their
            // place in the layout and the visible buttons do not shift.
            _cancelButton.Visibility = _viewModel.ShowCancelButton ? ViewStates.Visible : ViewStates.Invisible;
            _okButton.Visibility = _viewModel.ShowOkButton ? ViewStates.Visible : ViewStates.Invisible;
            _confirmButton.Visibility = _viewModel.ShowConfirmButton ? ViewStates.Visible : ViewStates.Invisible;
        }

        private void SetUserActionHandlers()
        {
            // ViewClickListener adapts each view-model method to Android's click-listener
            // interface.
            _cancelButton.SetOnClickListener(new ViewClickListener(_viewModel.OnCancelPressed));
            _confirmButton.SetOnClickListener(new ViewClickListener(_viewModel.OnConfirmPressed));
            _okButton.SetOnClickListener(new ViewClickListener(_viewModel.OnOkPressed));
        }

        private void ClearUserActionHandlers()
        {
            // Passing null removes each listener, so the buttons no longer call the view model
            // while the activity is stopped.
            _cancelButton.SetOnClickListener(null);
            _confirmButton.SetOnClickListener(null);
            _okButton.SetOnClickListener(null);
        }

        /// <summary>
        /// Each section is hidden with Gone so the space it leaves collapses. The Roth section also
        /// controls div1.
        /// </summary>
        private void ShowRoth(bool show)
        {
            var visibility = show ? ViewStates.Visible : ViewStates.Gone;
            _div1.Visibility = visibility;
            _rothTitle.Visibility = visibility;
            _rothValue.Visibility = visibility;
            _rothSubTitle.Visibility = visibility;
        }

        /// <summary>
        /// The after-tax section also controls div2.
        /// </summary>
        private void ShowAfterTax(bool show)
        {
            var visibility = show ? ViewStates.Visible : ViewStates.Gone;
            _div2.Visibility = visibility;
            _afterTaxTitle.Visibility = visibility;
            _afterTaxValue.Visibility = visibility;
            _afterTaxSubTitle.Visibility = visibility;
        }

        private void ShowPreTax(bool show)
        {
            var visibility = show ? ViewStates.Visible : ViewStates.Gone;
            _preTaxTitle.Visibility = visibility;
            _preTaxNewValue.Visibility = visibility;
            _preTaxWasValue.Visibility = visibility;
        }

        /// <summary>
        /// Take(1) ends the subscription after the first navigation event, so one event leads to at
        /// most one navigation and the subscription is then removed from _disposable's active work.
        /// </summary>
        private void SubscribeToNavEvent() => _viewModel.NavEvent
            .Take(1)
            .ObserveOnCurrentThread()
            .SafeSubscribe(Navigate)
            .AddToCompositeDisposable(_disposable);

        private void Navigate(RetirementOutlookConfirmViewModel.NavigationEvents navEvent)
        {
            // Back, ToSuccess and ToDashboard each navigate once. Any other value subscribes
            // again, so because Take(1) has already ended the old subscription, the screen goes on
            // listening for a later event.
            switch (navEvent)
            {
                case RetirementOutlookConfirmViewModel.NavigationEvents.Back:
                    NavToCalculator();
                    break;

                case RetirementOutlookConfirmViewModel.NavigationEvents.ToSuccess:
                    NavToSuccessScreen();
                    break;

                case RetirementOutlookConfirmViewModel.NavigationEvents.ToDashboard:
                    NavToDashboard();
                    break;

                default:
                    SubscribeToNavEvent();
                    break;
            }

        }

        private void NavToCalculator()
        {
            BaseNavBarActivity.Navigate(this, NavigationDestinations.RetirementOutlookCalculator);
        }

        private void NavToDashboard()
        {
            BaseNavBarActivity.Navigate(this, NavigationDestinations.Dashboard);
        }

        private void NavToSuccessScreen()
        {
            // The source is passed as the enum's int value under SuccessActivity.SourceKey.
            Intent intent = new Intent(Application.Context, typeof(SuccessActivity));
            intent.PutExtra(SuccessActivity.SourceKey, (int)(SuccessViewModel.NavigationSource.RetirementOutlookConfirm));
            StartActivity(intent);
            // Replaces the default transition with a fade for the success screen.
            OverridePendingTransition(Resource.Animation.fade_in, Resource.Animation.fade_out);
        }

        private void UpdateBranding(IBrand brand)
        {
            SetBranding(_toolbar, brand);
        }

        private void ShowSpinner(bool show)
        {
            // Invisible keeps the spinner's space in the layout, so showing and hiding it does not
            // move other views.
            _LoadingSpinner.Visibility = show ? ViewStates.Visible : ViewStates.Invisible;
        }
    }
}
