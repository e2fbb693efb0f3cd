/*
 * Shows a slide-down screen with two recycler lists, balance by source and investments, bound to a
 * view model resolved from the activity's own lifetime scope. OnCreate finds views, sets fixed
 * texts and builds each adapter once over the view model's collections. OnStart subscribes to the
 * view model's observables and OnStop disposes those subscriptions, so UI updates arrive only
 * while the activity is started. Update events trigger NotifyDataSetChanged, boolean observables
 * toggle visibility, and error states reveal error views. OnResume reports each showing to the
 * view model, and the scope is disposed in OnDestroy.
 */
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using AndroidApp.Source.Util;
using AndroidX.AppCompat.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Core.Widget;
using AndroidX.RecyclerView.Widget;
using Autofac;
using Shared.Source.App.VestedBalance;
using Shared.Source.Util;
using Shared.Source.Util.Extensions;
using Object = Java.Lang.Object;

namespace AndroidApp.Source.App.Investments
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class InvestmentsListActivityOld : BaseSlideDownActivity
    {
        private PreviousVestedBalanceViewModel _viewModel;
        private readonly CompositeDisposable _disposable = new CompositeDisposable();
        private Toolbar _toolbar;
        private RecyclerView _balanceList;
        private RecyclerView _fundsList;
        private InvestmentsListRecyclerAdapter _investmentsRecyclerAdapter;
        private BalanceListRecyclerAdapter _balanceListRecyclerAdapter;
        private AppCompatTextView _balanceBySourceTitle;
        private AppCompatTextView _yourInvestmentsTitle;
        private AppCompatTextView _errorBalance;
        private AppCompatTextView _errorBalanceDate;
        private AppCompatTextView _errorMessage;
        private AppCompatTextView _investmentsError;
        private ConstraintLayout _investmentsContainer;
        private NestedScrollView _scrollView;
        private AppCompatTextView _footnote;
        /// <summary>
        /// Child scope of the app container; the view model resolved from it is disposed with it in
        /// OnDestroy.
        /// </summary>
        private readonly ILifetimeScope _scope;

        public InvestmentsListActivityOld()
        {
            _scope = EmployeeMobileApp.Container.BeginLifetimeScope();
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            SetContentView(Resource.Layout.investments_list_activity);

            _viewModel = _scope.Resolve<PreviousVestedBalanceViewModel>();

            _toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            _toolbar.SetNavigationIcon(Resource.Drawable.close_btn);
            // Gives screen readers the view model's back button text as the label of the close
            // icon.
            _toolbar.NavigationContentDescription = VestedBalanceViewModel.BackButtonText;
            SetSupportActionBar(_toolbar);

            _scrollView = FindViewById<NestedScrollView>(Resource.Id.scroll_view);

            _balanceBySourceTitle = FindViewById<AppCompatTextView>(Resource.Id.balance_by_source_title);
            _yourInvestmentsTitle = FindViewById<AppCompatTextView>(Resource.Id.investment_title);
            _footnote = FindViewById<AppCompatTextView>(Resource.Id.footnote);

            _balanceBySourceTitle.Text = VestedBalanceViewModel.BalanceBySourceText;
            _footnote.Text = VestedBalanceViewModel.FootnoteText;
            _yourInvestmentsTitle.Text = PreviousVestedBalanceViewModel.YourInvestmentsText;

            var divider = GetDrawable(Resource.Drawable.investment_item_divider);
            // One decorator instance is added to both lists, so both draw the same divider
            // drawable.
            var itemDecoration = new DividerItemDecorator(divider);

            _fundsList = FindViewById<RecyclerView>(Resource.Id.investments_list);
            // The adapter wraps the view model's collection; later changes appear through
            // NotifyDataSetChanged in SubscribeToViewModel, not through a new adapter.
            _investmentsRecyclerAdapter = new InvestmentsListRecyclerAdapter(_viewModel.InvestmentsList);
            _fundsList.AddItemDecoration(itemDecoration);
            _fundsList.SetAdapter(_investmentsRecyclerAdapter);
            // Turned off so the funds list does not scroll on its own and scroll gestures go to
            // the enclosing NestedScrollView.
            _fundsList.NestedScrollingEnabled = false;

            _balanceList = FindViewById<RecyclerView>(Resource.Id.balance_list);
            _balanceListRecyclerAdapter = new BalanceListRecyclerAdapter(_viewModel.BalanceBySourceList);
            _balanceList.AddItemDecoration(itemDecoration);
            _balanceList.SetAdapter(_balanceListRecyclerAdapter);

            //Error stuff
            _investmentsError = FindViewById<AppCompatTextView>(Resource.Id.vested_balance_investments_error);
            _investmentsError.Text = PreviousVestedBalanceViewModel.InvestmentsErrorMessage;
            _errorBalance = FindViewById<AppCompatTextView>(Resource.Id.vested_balance_error_balance);
            _errorBalanceDate = FindViewById<AppCompatTextView>(Resource.Id.vested_balance_balance_date);
            _errorMessage = FindViewById<AppCompatTextView>(Resource.Id.vested_balance_error_message);

            _investmentsContainer =
                FindViewById<ConstraintLayout>(Resource.Id.vested_balance_investments_container);

            // Routes the base activity's dismiss action to the view model.
            DismissAction = _viewModel.HandleDismissAction;

            // Called last, after the layout, views and dismiss action are all in place.
            base.OnCreate(savedInstanceState);
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Runs on every resume, not just the first, so the view model hears each time the
            // screen becomes visible again.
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
            // Disposes every subscription made in OnStart; the next OnStart subscribes afresh, so
            // no callback runs twice.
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
        }

        private void ClearUserActionHandlers()
        {
        }

        private void SubscribeToViewModel()
        {
            // Each subscription is moved to the current thread before it touches views and is
            // added to _disposable so that OnStop removes it.
            _disposable.Add(_viewModel.InvestmentsDataUpdated
                .ObserveOnCurrentThread()
                .SafeSubscribe(
                    _ => { _investmentsRecyclerAdapter.NotifyDataSetChanged(); }));

            _disposable.Add(_viewModel.VestedBalanceDataUpdated
                .ObserveOnCurrentThread()
                .SafeSubscribe(_ => { _balanceListRecyclerAdapter.NotifyDataSetChanged(); }));

            // True maps to Visible and false to Gone, which also frees the layout space; the title
            // and its list always share one visibility.
            _disposable.Add(_viewModel.ShowBalanceBySourceList.ObserveOnCurrentThread()
                .Select(show => show ? ViewStates.Visible : ViewStates.Gone)
                .SafeSubscribe(vis =>
                {
                    _balanceBySourceTitle.Visibility = vis;
                    _balanceList.Visibility = vis;
                }));

            _disposable.Add(_viewModel.ShowFootNote.ObserveOnCurrentThread()
                .Select(show => show ? ViewStates.Visible : ViewStates.Gone)
                .SafeSubscribe(vis => _footnote.Visibility = vis));

            _disposable.Add(_viewModel.PageTitle.ObserveOnCurrentThread()
                .SafeSubscribe(title => _toolbar.Title = title));

            // Error states are applied by HandleErrorState, which only changes visibility and
            // background.
            _disposable.Add(_viewModel.Error.ObserveOnCurrentThread()
                .SafeSubscribe(HandleErrorState));

            _disposable.Add(_viewModel.ErrorMessage.ObserveOnCurrentThread()
                .SafeSubscribe(msg => _errorMessage.Text = msg));

            _disposable.Add(_viewModel.ShowErrorMessage.ObserveOnCurrentThread()
                .SafeSubscribe(show => _errorMessage.Visibility = show ? ViewStates.Visible : ViewStates.Gone));

            // Branding is reapplied to the toolbar each time a brand value arrives.
            _disposable.Add(_viewModel.PartnerBrand.ObserveOnCurrentThread()
                .SafeSubscribe(brand => SetBranding(_toolbar, brand)));

            _disposable.Add(_viewModel.NavigateBackEvent.ObserveOnCurrentThread()
                .SafeSubscribe(_ => NavigateBack()));

            _disposable.Add(_viewModel.NavigateToDetailEvent.ObserveOnCurrentThread()
                .SafeSubscribe(NavToInvestmentsDetailActivity));

            // Balance and date texts fill the error-balance views, which stay hidden until
            // HandleErrorState makes them visible.
            _disposable.Add(_viewModel.Balance.ObserveOnCurrentThread()
                .SafeSubscribe(balance => _errorBalance.Text = balance));

            _disposable.Add(_viewModel.BalanceDate.ObserveOnCurrentThread()
                .SafeSubscribe(date => _errorBalanceDate.Text = date));
        }

        private void NavToInvestmentsDetailActivity(string investmentId)
        {
            var intent = new Intent(Application.Context, typeof(InvestmentsDetailActivity));
            // The id travels to the detail activity as a string extra under the key
            // "investment_id".
            intent.PutExtra("investment_id", investmentId);
            StartActivity(intent);
            // Replaces the default transition with the slide-up enter and exit animations.
            OverridePendingTransition(Resource.Animation.slide_up_enter, Resource.Animation.slide_up_exit);
        }

        /// <summary>
        /// States only make views visible or gone and nothing here reverses them, so the effects
        /// add up: after VestedBalanceError and then InvestmentsError, both sets of error views are
        /// showing.
        /// </summary>
        private void HandleErrorState(PreviousVestedBalanceViewModel.ErrorState state)
        {
            switch (state)
            {
                case PreviousVestedBalanceViewModel.ErrorState.InvestmentsError:
                    _yourInvestmentsTitle.Visibility = ViewStates.Gone;
                    _investmentsError.Visibility = ViewStates.Visible;

                    break;
                case PreviousVestedBalanceViewModel.ErrorState.VestedBalanceError:

                    _errorBalance.Visibility = ViewStates.Visible;
                    _errorBalanceDate.Visibility = ViewStates.Visible;

                    break;
                case PreviousVestedBalanceViewModel.ErrorState.FullScreenError:
                    // Unlike VestedBalanceError, this state also hides the whole investments
                    // container and gives the scroll view a white background.
                    _investmentsContainer.Visibility = ViewStates.Gone;
                    _errorBalance.Visibility = ViewStates.Visible;
                    _errorBalanceDate.Visibility = ViewStates.Visible;
                    _scrollView.SetBackgroundColor(Color.White);

                    break;

                default:
                    break;
            }
        }
    }
}
