/*
 * Hosts the activity-history screen inside the nav-bar fragment base. The constructor opens a
 * child lifetime scope on the app container and resolves the view model from it. OnViewCreated
 * sets up the toolbar, message and list, hands dismissal to the view model, subscribes to its
 * streams and only then calls ViewDidShow. Entry lists go to the adapter, error states replace the
 * list with a message, and the partner brand styles the toolbar before the postponed enter
 * transition runs. OnDestroy ends the subscriptions and then disposes the scope.
 */
using System;
using System.Reactive.Disposables;
using Android.OS;
using Android.Views;
using AndroidApp.Source.Util;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using Autofac;
using Shared.Source.App.ActivityHistory;
using Shared.Source.App.Base;
using Shared.Source.Util.Extensions;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace AndroidApp.Source.App.ActivityHistory
{
    public class ActivityHistoryFragment : BaseNavBarFragment
    {
        private readonly ActivityHistoryViewModel _viewModel;
        /// <summary>
        /// Holds only the subscriptions made in SubscribeToViewModel; nav-event subscriptions go
        /// into the disposable the base class passes in.
        /// </summary>
        private readonly CompositeDisposable _disposable = new CompositeDisposable();
        private readonly ActivityHistoryEntryRecyclerAdapter _recyclerAdapter = new ActivityHistoryEntryRecyclerAdapter();
        /// <summary>
        /// Owns the view model and whatever it resolves, so disposing it in OnDestroy releases them
        /// together.
        /// </summary>
        private readonly ILifetimeScope _scope;

        private Toolbar _toolbar;
        private AppCompatTextView _message;
        private RecyclerView _list;

        public ActivityHistoryFragment()
        {
            // ActivityHistoryViewModel is registered without a lifetime in DashboardModule, so
            // each fragment instance resolves its own view model.
            _scope = EmployeeMobileApp.Container.BeginLifetimeScope();
            _viewModel = _scope.Resolve<ActivityHistoryViewModel>();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.fragment_activity_history, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            // The enter transition is held until branding arrives; the PartnerBrand handler starts
            // it.
            PostponeEnterTransition();

            base.OnViewCreated(view, savedInstanceState);

            _toolbar = view.FindViewById<Toolbar>(Resource.Id.toolbar);
            _toolbar.Title = ActivityHistoryViewModel.Title;
            _toolbar.SetNavigationIcon(Resource.Drawable.ic_close_button);
            _toolbar.NavigationContentDescription = ActivityHistoryViewModel.CloseButtonTitle;
            (Activity as AppCompatActivity)?.SetSupportActionBar(_toolbar);

            _message = view.FindViewById<AppCompatTextView>(Resource.Id.activity_history_message);

            _list = view.FindViewById<RecyclerView>(Resource.Id.activity_history_list);
            // Activity.GetDrawable needs the fragment to be attached to an activity at this point.
            _list.AddItemDecoration(new DividerItemDecorator(Activity.GetDrawable(Resource.Drawable.light_card_divider)));
            _list.SetAdapter(_recyclerAdapter);

            DismissAction = _viewModel.HandleDismissAction;

            // Subscriptions are made before ViewDidShow so anything it emits finds its handlers
            // already attached.
            SubscribeToViewModel();

            _viewModel.ViewDidShow();
        }

        public override void SubscribeToNavEvent(CompositeDisposable disposable, Action<NavigationViewModel.NavigationEventData> nav)
        {
            // The subscription is added to the caller's disposable, so its lifetime follows the
            // base class rather than this fragment's OnDestroy.
            _viewModel?.NavEvent
                .ObserveOnCurrentThread()
                .SafeSubscribe(nav)
                .AddToCompositeDisposable(disposable);
        }

        public override void OnDashboardNavButtonPressed()
        {
            _viewModel.HandleDashboardButtonPressed();
        }

        public override void OnInvestmentsNavButtonPressed()
        {
            _viewModel.HandleInvestmentsButtonPressed();
        }

        public override void OnPlanningNavButtonPressed()
        {
            _viewModel.HandlePlanningButtonPressed();
        }

        public override void OnDestroy()
        {
            // Subscriptions are disposed before the scope that owns the view model they listen to.
            _disposable.Clear();

            _scope.Dispose();

            base.OnDestroy();
        }

        private void SubscribeToViewModel()
        {
            _viewModel.ActivityHistoryEntryList
                .ObserveOnCurrentThread()
                .SafeSubscribe(entries => _recyclerAdapter.SetItems(entries))
                .AddToCompositeDisposable(_disposable);

            _viewModel.Error
                .ObserveOnCurrentThread()
                .SafeSubscribe(HandleErrorState)
                .AddToCompositeDisposable(_disposable);

            _viewModel.PartnerBrand
                .ObserveOnCurrentThread()
                .SafeSubscribe(brand =>
                {
                    // When SetBranding returns null the postponed enter transition is not started
                    // here.
                    if (SetBranding(_toolbar, brand) == null) return;

                    StartPostponedEnterTransition();
                })
                .AddToCompositeDisposable(_disposable);
        }

        private void HandleErrorState(ActivityHistoryViewModel.ErrorState state)
        {
            // ZeroState shows the zero-state copy; every other error state shows the generic error
            // copy.
            _message.Text = state == ActivityHistoryViewModel.ErrorState.ZeroState
                ? ActivityHistoryViewModel.ZeroStateCopy
                : ActivityHistoryViewModel.ErrorCopy;
            // The message is shown and the list hidden; nothing in this fragment switches back if
            // entries arrive later.
            _message.Visibility = ViewStates.Visible;
            _list.Visibility = ViewStates.Gone;
        }
    }
}
