/*
 * Shows a notice with up to three rows of money type, new rate and previous rate, plus an OK
 * button, and goes to the dashboard when the view model signals it. The view model comes from a
 * per-activity Autofac scope. OnCreate sets the fixed texts and finds the views. OnStart
 * subscribes to item data, back navigation and branding and attaches the OK handler, and OnStop
 * undoes both. The OK button and dismissal of the screen call the same view model handler.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Autofac;
using AndroidApp.Source.Util;
using static AndroidApp.Source.Util.BrandingHelper;
using AndroidX.AppCompat.Widget;
using Google.Android.Material.Button;
using Shared.Source.App.Base;
using Shared.Source.App.Dashboard;
using Shared.Source.App.SavingsRate;
using Shared.Source.App.Shared;
using Shared.Source.Util;
using Shared.Source.Util.Extensions;
using System;
using System.Reactive.Disposables;

namespace AndroidApp.Source.App.SavingsRate
{
    [Activity(
        Theme = "@style/SavingsRateTheme",
        ScreenOrientation = ScreenOrientation.Portrait)]
    public class SavingsRateNotAllowedActivity : BaseSlideDownActivity
    {
        /// <summary>
        /// Begun in the constructor and disposed in OnDestroy; the view model resolved from it is
        /// tied to this activity's lifetime.
        /// </summary>
        private readonly ILifetimeScope _scope;
        private SavingsRateNotAllowedViewModel _viewModel;
        /// <summary>
        /// Collects the OnStart subscriptions so OnStop can dispose them together with Clear,
        /// leaving the container reusable.
        /// </summary>
        private readonly CompositeDisposable _disposable = new CompositeDisposable();

        private Toolbar _toolbar;
        private AppCompatTextView _headerText;
        private AppCompatTextView _footerText;

        private AppCompatTextView _moneyType1;
        private AppCompatTextView _currentAmount1;
        private AppCompatTextView _previousAmount1;
        private View _divider1;

        private AppCompatTextView _moneyType2;
        private AppCompatTextView _currentAmount2;
        private AppCompatTextView _previousAmount2;
        private View _divider2;

        private AppCompatTextView _moneyType3;
        private AppCompatTextView _currentAmount3;
        private AppCompatTextView _previousAmount3;

        private MaterialButton _okButton;

        /// <summary>
        /// Kept in a field so OnStop can remove the same delegate instance that OnStart added; a
        /// fresh lambda would not match and would stay attached.
        /// </summary>
        private readonly EventHandler _okButtonHandler;

        public SavingsRateNotAllowedActivity()
        {
            _scope = EmployeeMobileApp.Container.BeginLifetimeScope();

            // Reads _viewModel when clicked, not when created; the handler is attached only in
            // OnStart, after OnCreate has resolved the view model.
            _okButtonHandler = (obj, args) =>
            {
                _viewModel.HandleOkButtonPressed();
            };
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            _viewModel = _scope.Resolve<SavingsRateNotAllowedViewModel>();
            SetContentView(Resource.Layout.activity_savingsrate_notallowed);
            _toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            _toolbar.Title = SavingsRateNotAllowedViewModel.Title;
            SetSupportActionBar(_toolbar);

            SetUpViews();

            // Dismissing the screen takes the same view model path as pressing OK.
            DismissAction = _viewModel.HandleOkButtonPressed;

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
            SubscribeToViewModel();
            // Paired with the removal in OnStop, so a restart attaches the handler once and never
            // twice.
            _okButton.Click += _okButtonHandler;
        }

        protected override void OnStop()
        {
            _okButton.Click -= _okButtonHandler;
            _disposable.Clear();
            base.OnStop();
        }

        protected override void OnDestroy()
        {
            _scope.Dispose();
            base.OnDestroy();
        }

        private void SetUpViews()
        {
            _headerText = FindViewById<AppCompatTextView>(Resource.Id.header_textview);
            _footerText = FindViewById<AppCompatTextView>(Resource.Id.footer_textview);
            _headerText.Text = SavingsRateNotAllowedViewModel.HeaderText;
            _footerText.Text = SavingsRateNotAllowedViewModel.FooterText;

            _moneyType1 = FindViewById<AppCompatTextView>(Resource.Id.moneytype_1);
            _currentAmount1 = FindViewById<AppCompatTextView>(Resource.Id.amount_1);
            _previousAmount1 = FindViewById<AppCompatTextView>(Resource.Id.previous_amount_1);
            _divider1 = FindViewById<View>(Resource.Id.divider_1);

            _moneyType2 = FindViewById<AppCompatTextView>(Resource.Id.moneytype_2);
            _currentAmount2 = FindViewById<AppCompatTextView>(Resource.Id.amount_2);
            _previousAmount2 = FindViewById<AppCompatTextView>(Resource.Id.previous_amount_2);
            _divider2 = FindViewById<View>(Resource.Id.divider_2);

            _moneyType3 = FindViewById<AppCompatTextView>(Resource.Id.moneytype_3);
            _currentAmount3 = FindViewById<AppCompatTextView>(Resource.Id.amount_3);
            _previousAmount3 = FindViewById<AppCompatTextView>(Resource.Id.previous_amount_3);

            _okButton = FindViewById<MaterialButton>(Resource.Id.ok_button);
            _okButton.Text = SavingsRateNotAllowedViewModel.OkButtonText;
        }

        private void SubscribeToViewModel()
        {
            _viewModel.ItemData
                .ObserveOnCurrentThread()
                .SafeSubscribe(OnReceivedItemData)
                .AddToCompositeDisposable(_disposable);

            _viewModel.NavBackEvent
                .ObserveOnCurrentThread()
                .SafeSubscribe(_ =>
                {
                    // The event's payload is ignored; any emission sends the user to the
                    // dashboard.
                    NavToDashboard();
                })
                .AddToCompositeDisposable(_disposable);

            _viewModel.PartnerBrand
               .ObserveOnCurrentThread()
               .SafeSubscribe(branding =>
               {
                   // The pattern match skips null or any value that is not a Brand, so toolbar
                   // branding is applied only for an actual Brand.
                   if (!(branding is Brand brand))
                   {
                       return;
                   }
                   SetBranding(_toolbar, brand);
               })
               .AddToCompositeDisposable(_disposable);
        }

        /// <summary>
        /// Fills three fixed rows in order and stops at the first index past the array's end. With
        /// two items, rows one and two are filled and divider one is shown, while row three and
        /// divider two stay as they were. An empty array changes nothing, and items beyond the
        /// third are not shown.
        /// </summary>
        private void OnReceivedItemData(SavingsRateItemViewData[] itemData)
        {
            if (itemData.Length == 0)
            {
                return;
            }

            _moneyType1.Text = itemData[0].Title;
            _currentAmount1.Text = itemData[0].NewSavingsRateText;
            _previousAmount1.Text = itemData[0].PreviousSavingsRateText;

            if (itemData.Length == 1)
            {
                return;
            }

            _moneyType2.Text = itemData[1].Title;
            _currentAmount2.Text = itemData[1].NewSavingsRateText;
            _previousAmount2.Text = itemData[1].PreviousSavingsRateText;

            // Rows two and three and their dividers are only ever switched to Visible here, never
            // hidden, and row one's visibility is never set in code.
            _moneyType2.Visibility = ViewStates.Visible;
            _currentAmount2.Visibility = ViewStates.Visible;
            _previousAmount2.Visibility = ViewStates.Visible;
            _divider1.Visibility = ViewStates.Visible;

            if (itemData.Length == 2)
            {
                return;
            }

            _moneyType3.Text = itemData[2].Title;
            _currentAmount3.Text = itemData[2].NewSavingsRateText;
            _previousAmount3.Text = itemData[2].PreviousSavingsRateText;

            _divider2.Visibility = ViewStates.Visible;

            _moneyType3.Visibility = ViewStates.Visible;
            _currentAmount3.Visibility = ViewStates.Visible;
            _previousAmount3.Visibility = ViewStates.Visible;
            _divider2.Visibility = ViewStates.Visible;
        }

        private void NavToDashboard()
        {
            BaseNavBarActivity.Navigate(this, NavigationDestinations.Dashboard);
        }
    }
}
