/*
 * Shows the vested balance inside the nav-bar fragment base: a balance-by-source list, a two-row
 * loans summary, a footnote, and error and loading states, all driven by a view model resolved in
 * the constructor. OnViewCreated postpones the enter transition, binds views and fixed texts,
 * subscribes to the view model and then calls ViewDidShow. The transition starts once branding
 * resolves a brand. Bottom-nav presses and the vesting link go to the view model, and navigation
 * events reach the caller through SubscribeToNavEvent. OnDestroy releases subscriptions, the click
 * listener and the scope.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using AndroidX.Core.Widget;
using System.Reactive.Disposables;
using Autofac;
using AndroidX.AppCompat.App;
using Shared.Source.App.VestedBalance;
using System.Reactive;
using System.Reactive.Linq;
using AndroidApp.Source.Util.Listeners;
using Shared.Source.Util;
using Shared.Source.Util.Extensions;
using AndroidApp.Source.App.Investments;
using System.Linq;
using Shared.Source.App.Base;
using AndroidApp.Source.Util;

namespace AndroidApp.Source.App.VestedBalance
{
    public class VestedBalanceFragment : BaseNavBarFragment
    {
        /// <summary>
        /// Resolved in the constructor, so it exists before any view is created and for the whole
        /// fragment instance.
        /// </summary>
        private readonly VestedBalanceViewModel _viewModel;
        private readonly CompositeDisposable _disposable = new CompositeDisposable();

        private AndroidX.AppCompat.Widget.Toolbar _toolbar;
        private RecyclerView _balanceList;
        private BalanceListRecyclerAdapter _balanceListRecyclerAdapter;
        private AppCompatTextView _balanceBySourceTitle;
        private AppCompatTextView _errorBalance;
        private AppCompatTextView _errorBalanceDate;
        private AppCompatTextView _errorMessage;
        private NestedScrollView _scrollView;
        private AppCompatTextView _footnote;

        private AppCompatTextView _infoLink;
        private AppCompatTextView _loansTitle;
        private View _break1;
        private AppCompatTextView _outstandingBalanceAmount;

        private AppCompatTextView _outstandingBalanceTitle;

        private View _break2;
        private AppCompatTextView _totalAfterRepaymentAmount;

        private AppCompatTextView _totalAfterRepaymentTitle;

        private ProgressBar _loadingSpinner;
        private View _loadingBackground;

        /// <summary>
        /// Provides the view model and its dependencies; disposed in OnDestroy.
        /// </summary>
        private readonly ILifetimeScope _scope;

        public VestedBalanceFragment() : base()
        {
            _scope = EmployeeMobileApp.Container.BeginLifetimeScope();
            _viewModel = _scope.Resolve<VestedBalanceViewModel>();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // attachToRoot is false because the fragment manager adds the returned view to the
            // container itself.
            return inflater.Inflate(Resource.Layout.VestedBalanceFragment, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            // Holds back the enter transition until SetBranding receives a brand; if none arrives,
            // this fragment never starts it.
            PostponeEnterTransition();

            base.OnViewCreated(view, savedInstanceState);

            _toolbar = view.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            _toolbar.SetNavigationIcon(Resource.Drawable.ic_arrow_left);
            _toolbar.NavigationContentDescription = VestedBalanceViewModel.BackButtonText;
            _toolbar.Title = VestedBalanceViewModel.VestedBalanceTitle;
            (Activity as AppCompatActivity)?.SetSupportActionBar(_toolbar);

            _scrollView = view.FindViewById<NestedScrollView>(Resource.Id.scrollView);

            _balanceBySourceTitle = view.FindViewById<AppCompatTextView>(Resource.Id.balanceBySourceTitle);

            _footnote = view.FindViewById<AppCompatTextView>(Resource.Id.footnote);

            _balanceBySourceTitle.Text = VestedBalanceViewModel.BalanceBySourceText;

            _balanceBySourceTitle.ContentDescription = VestedBalanceViewModel.BalanceBySourceAccessibilityText;

            _footnote.Text = VestedBalanceViewModel.FootnoteText;

            var divider = Activity.GetDrawable(Resource.Drawable.breakdown_list_divider);
            var dividerDecoration = new DividerItemDecorator(divider);

            _balanceList = view.FindViewById<RecyclerView>(Resource.Id.balanceList);
            // The adapter is built once over the view model's BalanceBySourceList; later updates
            // only trigger NotifyDataSetChanged.
            _balanceListRecyclerAdapter = new BalanceListRecyclerAdapter(_viewModel.BalanceBySourceList);
            _balanceList.AddItemDecoration(dividerDecoration);
            _balanceList.SetAdapter(_balanceListRecyclerAdapter);

            _infoLink = view.FindViewById<AppCompatTextView>(Resource.Id.infoLink);
            _infoLink.Text = VestedBalanceViewModel.VestingHeadingText;
            _infoLink.ContentDescription = VestedBalanceViewModel.VestingHeadingAccessibilityText;

            // Looked up in the host activity's whole view hierarchy, unlike the other views, which
            // are searched only within this fragment's view.
            _errorBalance = Activity.FindViewById<AppCompatTextView>(Resource.Id.balance);
            _errorBalanceDate = view.FindViewById<AppCompatTextView>(Resource.Id.balanceDate);

            _errorMessage = view.FindViewById<AppCompatTextView>(Resource.Id.errorMessage);

            _loansTitle = view.FindViewById<AppCompatTextView>(Resource.Id.loansTitle);
            _break1 = view.FindViewById(Resource.Id.break1);
            _outstandingBalanceAmount = view.FindViewById<AppCompatTextView>(Resource.Id.outstandingBalanceAmount);
            _outstandingBalanceTitle = view.FindViewById<AppCompatTextView>(Resource.Id.outstandingBalanceTitle);
            _break2 = view.FindViewById(Resource.Id.break2);
            _totalAfterRepaymentAmount = view.FindViewById<AppCompatTextView>(Resource.Id.totalAfterRepaymentAmount);
            _totalAfterRepaymentTitle = view.FindViewById<AppCompatTextView>(Resource.Id.totalAfterRepaymentTitle);

            _loadingSpinner = view.FindViewById<ProgressBar>(Resource.Id.loadingSpinner);
            _loadingBackground = view.FindViewById(Resource.Id.loadingBackground);

            _loansTitle.Text = VestedBalanceViewModel.LoansSectionTitle;
            _loansTitle.ContentDescription = VestedBalanceViewModel.LoansSectionTitleAccessibilityText;
            // Loan rows start hidden and appear only after loans data with at least two items
            // arrives.
            SetLoanViewsVisibility(ViewStates.Gone);

            // The base dismiss action is routed to the view model's dismiss handler.
            DismissAction = _viewModel.HandleDismissAction;

            // Subscribing before ViewDidShow means the streams are already observed when the view
            // model is told the view is shown.
            SubscribeToViewModel();
            SetUserActionHandlers();

            _viewModel.ViewDidShow();
        }

        /// <summary>
        /// Receives a caller-owned disposable and returns without subscribing if the view model is
        /// null; Take(1) forwards only the first navigation event, after which the subscription
        /// completes.
        /// </summary>
        public override void SubscribeToNavEvent(CompositeDisposable disposable, Action<NavigationViewModel.NavigationEventData> nav)
        {
            if (_viewModel == null)
            {
                return;
            }

            _viewModel.NavEvent
                .Take(1)
                .ObserveOnCurrentThread()
                .SafeSubscribe(nav)
                .AddToCompositeDisposable(disposable);
        }

        public override void OnDestroy()
        {
            // Subscriptions last from OnViewCreated until here, so they are released only when the
            // fragment itself is destroyed.
            _disposable.Clear();

            ClearUserActionHandlers();

            _scope.Dispose();

            base.OnDestroy();
        }

        private void SetUserActionHandlers()
        {
            // The listener is removed again by ClearUserActionHandlers during OnDestroy.
            _infoLink.SetOnClickListener(new ViewClickListener(_viewModel.HandleVestingHeadingPressed));
        }

        /// <summary>
        /// Each bottom-nav override only forwards the press to the matching view-model handler.
        /// </summary>
        public override void OnInvestmentsNavButtonPressed()
        {
            _viewModel.HandleInvestmentsButtonPressed();
        }

        public override void OnDashboardNavButtonPressed()
        {
            _viewModel.HandleDashboardButtonPressed();
        }

        public override void OnPlanningNavButtonPressed()
        {
            _viewModel.HandlePlanningButtonPressed();
        }

        private void ClearUserActionHandlers()
        {
            _infoLink.SetOnClickListener(null);
        }

        private void SubscribeToViewModel()
        {
            // Each stream is observed on the current thread and its subscription added to
            // _disposable.
            _viewModel.VestedBalanceDataUpdated.ObserveOnCurrentThread().Subscribe(
                _ =>
                {
                    _balanceListRecyclerAdapter.NotifyDataSetChanged();
                }).AddToCompositeDisposable(_disposable);

            // One boolean drives the section title, the list and the vesting link together,
            // mapping true to Visible and false to Gone.
            _viewModel.ShowBalanceBySourceList.ObserveOnCurrentThread().Select(
                show => show ? ViewStates.Visible : ViewStates.Gone
            ).SafeSubscribe(
                vis =>
                {
                    _balanceBySourceTitle.Visibility = vis;
                    _balanceList.Visibility = vis;
                    _infoLink.Visibility = vis;
                }
            ).AddToCompositeDisposable(_disposable);

            _viewModel.ShowFootNote.ObserveOnCurrentThread().Select(
                show => show ? ViewStates.Visible : ViewStates.Gone
            ).SafeSubscribe(
                vis =>
                {
                    _footnote.Visibility = vis;
                }
            ).AddToCompositeDisposable(_disposable);

            // Only the two full-screen error states change any views; see HandleErrorState.
            _viewModel.Error.ObserveOnCurrentThread().Subscribe(HandleErrorState)
                .AddToCompositeDisposable(_disposable);

            _viewModel.ErrorMessage.ObserveOnCurrentThread().SafeSubscribe(
              msg =>
              {
                  _errorMessage.Text = msg;
              }
            ).AddToCompositeDisposable(_disposable);

            _viewModel.ShowErrorMessage.ObserveOnCurrentThread().SafeSubscribe(
              show =>
              {
                  _errorMessage.Visibility = show ? ViewStates.Visible : ViewStates.Gone;
              }
            ).AddToCompositeDisposable(_disposable);

            _viewModel.PartnerBrand.ObserveOnCurrentThread().Subscribe(
              (IBrand brand) =>
              {
                  SetBranding(_toolbar, brand);
              })
              .AddToCompositeDisposable(_disposable);

            // Balance and date texts go to the views that HandleErrorState makes visible.
            _viewModel.Balance
               .ObserveOnCurrentThread()
               .Subscribe(
                   balance =>
                   {
                       _errorBalance.Text = balance;
                   }
               ).AddToCompositeDisposable(_disposable);

            _viewModel.BalanceDate
                .ObserveOnCurrentThread()
                .Subscribe(
                    date =>
                    {
                        _errorBalanceDate.Text = date;
                    }
                ).AddToCompositeDisposable(_disposable);

            _viewModel.LoansDataUpdated.ObserveOnCurrentThread().Subscribe(
                _ =>
                {
                    HandleLoansData();
                }).AddToCompositeDisposable(_disposable);

            _viewModel.ShowLoadingState.ObserveOnCurrentThread().SafeSubscribe(ShowLoadingSpinner).AddToCompositeDisposable(_disposable);
        }

        /// <summary>
        /// Hides the base SetBranding and adds one step: starting the postponed enter transition,
        /// only when the base call resolves a brand.
        /// </summary>
        private void SetBranding(AndroidX.AppCompat.Widget.Toolbar toolBar, IBrand iBrand)
        {
            var brand = base.SetBranding(toolBar, iBrand);
            if (brand == null)
            {
                return;
            }
            StartPostponedEnterTransition();
        }

        private void HandleLoansData()
        {
            var count = _viewModel.LoansList.ItemCount();

            // Both rows need two items. Example: a count of 2 fills the outstanding row from item
            // 0 and the total-after-repayment row from item 1; a count of 1 or 0 hides the whole
            // loans section; any items past the second are not shown.
            if (count <= 1)
            {
                SetLoanViewsVisibility(ViewStates.Gone);
                return;
            }

            var outstandingBalance = _viewModel.LoansList.ItemAtIndex(0);
            var totalAfterRepayment = _viewModel.LoansList.ItemAtIndex(1);

            // The amounts' descriptions are cleared and each title carries the item's
            // RightAccessibilityString, so a screen reader announces that string on the title
            // instead of the amount text.
            _outstandingBalanceAmount.ContentDescription = "";
            _totalAfterRepaymentAmount.ContentDescription = "";
            _outstandingBalanceTitle.ContentDescription = outstandingBalance.RightAccessibilityString;
            _totalAfterRepaymentTitle.ContentDescription = totalAfterRepayment.RightAccessibilityString;

            _outstandingBalanceAmount.Text = outstandingBalance.RightAmount;
            _outstandingBalanceTitle.Text = outstandingBalance.RightAmountSubtitle;

            _totalAfterRepaymentAmount.Text = totalAfterRepayment.RightAmount;
            _totalAfterRepaymentTitle.Text = totalAfterRepayment.RightAmountSubtitle;

            SetLoanViewsVisibility(ViewStates.Visible);
        }

        /// <summary>
        /// Toggles every loans view together, including the section title and both dividers.
        /// </summary>
        private void SetLoanViewsVisibility(ViewStates vis)
        {
            _outstandingBalanceAmount.Visibility = vis;
            _outstandingBalanceTitle.Visibility = vis;

            _totalAfterRepaymentAmount.Visibility = vis;
            _totalAfterRepaymentTitle.Visibility = vis;

            _break1.Visibility = vis;
            _break2.Visibility = vis;
            _loansTitle.Visibility = vis;
        }

        private void HandleErrorState(VestedBalanceViewModel.ErrorState state)
        {
            // Both full-screen states show the balance and date and turn the scroll background
            // white; other states change nothing, so views shown by an earlier error state stay
            // visible.
            switch (state)
            {
                case VestedBalanceViewModel.ErrorState.FullScreenError:
                    {
                        _errorBalance.Visibility = ViewStates.Visible;
                        _errorBalanceDate.Visibility = ViewStates.Visible;
                        _scrollView.SetBackgroundColor(Android.Graphics.Color.White);
                        break;
                    }
                case VestedBalanceViewModel.ErrorState.FullScreenZeroStateError:
                    {
                        _errorBalance.Visibility = ViewStates.Visible;
                        _errorBalanceDate.Visibility = ViewStates.Visible;
                        _scrollView.SetBackgroundColor(Android.Graphics.Color.White);
                        break;
                    }
                default:
                    break;
            }
        }

        private void ShowLoadingSpinner(bool show)
        {
            // Invisible rather than Gone, so the spinner and its background keep their layout
            // space while hidden.
            var vis = show ? ViewStates.Visible : ViewStates.Invisible;
            _loadingSpinner.Visibility = vis;
            _loadingBackground.Visibility = vis;
        }
    }
}
