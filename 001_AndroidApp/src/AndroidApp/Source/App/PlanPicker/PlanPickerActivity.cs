/*
 * Portrait screen that lists plan cards under a total balance, with a profile button. The view
 * model supplies the card list to the adapter. Its streams push the total balance text, a signal
 * to redraw the list, and navigation events. Subscriptions and the profile click handler are
 * attached in OnStart and removed in OnStop, so the screen reacts only between those calls. The
 * lifetime scope from the constructor is disposed in OnDestroy. Navigation either opens the
 * profile with a flag naming this screen as caller, or opens the dashboard and finishes this
 * screen.
 */
using Android.App;
using AndroidApp.Source.Util;
using AndroidX.AppCompat.Widget;
using Autofac;
using Shared.Source.App.PlanPicker;
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Shared.Source.Util.Extensions;
using AndroidX.RecyclerView.Widget;
using Android.Views;
using Android.OS;
using AndroidApp.Source.Util.Listeners;
using AndroidApp.Source.App.Profile;
using static Shared.Source.App.PlanPicker.PlanPickerViewModel;

namespace AndroidApp.Source.App.PlanPicker
{
    [Activity(ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class PlanPickerActivity : BaseSlideDownActivity
    {
        private PlanPickerViewModel _viewModel;
        private Toolbar _toolbar;
        private RecyclerView _planPickerList;
        private PlanPickerRecyclerAdapter _planPickerRecyclerAdapter;
        private AppCompatTextView _totalBalance;
        private AppCompatTextView _totalBalanceTitle;
        private AppCompatTextView _profileName;
        private readonly CompositeDisposable _disposable = new CompositeDisposable();
        private readonly ILifetimeScope _scope;
        private View _profileButtonContainer;

        public PlanPickerActivity() : base()
        {
            _scope = EmployeeMobileApp.Container.BeginLifetimeScope();
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            SetContentView(Resource.Layout.activity_plan_picker);

            // Resolved from this activity's own scope. The adapter below reads the view model's
            // CardsList directly, so it shows whatever that list holds when CardDataUpdated
            // triggers a redraw.
            _viewModel = _scope.Resolve<PlanPickerViewModel>();

            _toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            _toolbar.Title = "";
            SetSupportActionBar(_toolbar);

            _planPickerList = FindViewById<RecyclerView>(Resource.Id.planPickerRecyclerView);
            _planPickerRecyclerAdapter = new PlanPickerRecyclerAdapter(_viewModel.CardsList);
            _planPickerList.SetAdapter(_planPickerRecyclerAdapter);

            _totalBalanceTitle = FindViewById<AppCompatTextView>(Resource.Id.planPickerTotalBalanceTitle);
            _totalBalanceTitle.Text = PlanPickerViewModel.TotalBalanceTitle;
            _totalBalance = FindViewById<AppCompatTextView>(Resource.Id.planPickerTotalBalance);

            _profileName = FindViewById<AppCompatTextView>(Resource.Id.profileUsername);
            _profileButtonContainer = FindViewById<View>(Resource.Id.profileButtonContainer);

            // The user name is set once here and is not updated by any subscription.
            _profileName.Text = _viewModel.UserName;

            base.OnCreate(savedInstanceState);
        }

        protected override void OnResume()
        {
            base.OnResume();
            _viewModel.ViewDidShow();
        }

        protected override void OnStart()
        {
            base.OnStart();

            SubscribeToViewModel();
            SetUserActionHandlers();
        }

        protected override void OnStop()
        {
            // Subscriptions are disposed first, so no stream writes to the views or navigates
            // while the screen is stopped.
            _disposable.Clear();
            ClearUserActionHandlers();
            base.OnStop();
        }

        protected override void OnDestroy()
        {
            _scope.Dispose();
            base.OnDestroy();
        }

        private void SetUserActionHandlers()
        {
            _profileButtonContainer.SetOnClickListener(new ViewClickListener(_viewModel.HandleUserNamePressed));
        }
        private void ClearUserActionHandlers()
        {
            _profileButtonContainer.SetOnClickListener(null);
        }

        private void SubscribeToViewModel()
        {
            _viewModel.TotalBalanceValue
                .ObserveOnCurrentThread()
                .SafeSubscribe(total => _totalBalance.Text = total)
                .AddToCompositeDisposable(_disposable);
            
            _viewModel.CardDataUpdated
                .ObserveOnCurrentThread()
                .SafeSubscribe(RefreshList)
                .AddToCompositeDisposable(_disposable);

            _viewModel.NavEvent
                .ObserveOnCurrentThread()
                .Take(1)
                .SafeSubscribe(Navigate)
                .AddToCompositeDisposable(_disposable);
        }

        private void RefreshList(Unit _)
        {
            // Every card is redrawn, since the signal carries no detail of what changed.
            _planPickerRecyclerAdapter.NotifyDataSetChanged();
        }

        private void Navigate(NavigationEvents destination)
        {
            switch (destination)
            {
                case NavigationEvents.ToProfile:
                    var intent = new Android.Content.Intent(BaseContext, typeof(ProfileActivity));
                    // This extra lets ProfileActivity know it was opened from the plan picker.
                    intent.PutExtra("FROM_PLAN_PICKER", true);
                    this.NavToSlideUpActivity(intent);
                    break;
                case NavigationEvents.ToDashboard:
                    this.NavToSlideUpActivity<BaseNavBarActivity>();
                    // Finishing removes the picker, so back from the dashboard does not return
                    // here.
                    Finish();
                    break;
                default:
                    // Any destination other than the two above throws instead of being ignored.
                    throw new ArgumentOutOfRangeException(nameof(destination), destination, null);
            }
        }
    }
}
