/*
 * Shows a salary-entry screen with a toolbar and nav bar, and hands every user action to a
 * SalaryGateViewModel. The constructor opens an Autofac lifetime scope and resolves the view model
 * from it, so the view model exists before any view does. OnViewCreated finds the views, sets the
 * static text, wires the salary field, subscribes to the view model and then calls ViewDidShow.
 * Nav bar presses and nav events go straight to the view model. OnDestroy clears the subscriptions
 * and then disposes the scope, so the view model's dependencies are released together with the
 * fragment.
 */
using System;
using System.Reactive.Disposables;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidApp.Source.CustomViews;
using AndroidApp.Source.Util;
using AndroidApp.Source.Util.Listeners;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using Autofac;
using Shared.Source.App.Base;
using Shared.Source.App.Dashboard.Cards;
using Shared.Source.App.RetirementOutlook;
using Shared.Source.Util;
using Shared.Source.Util.Extensions;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace AndroidApp.Source.App.RetirementOutlook
{
    public partial class RetirementOutlookSalaryGateFragment : BaseNavBarFragment
    {
        /// <summary>
        /// A child scope for this fragment instance; everything resolved from it, including the
        /// view model, is released when OnDestroy disposes it.
        /// </summary>
        private readonly ILifetimeScope _scope;
        /// <summary>
        /// Holds the subscriptions this class makes to the view model; OnDestroy clears it before
        /// the scope is disposed.
        /// </summary>
        private readonly CompositeDisposable _disposable = new CompositeDisposable();
        private SalaryGateViewModel _viewModel;

        private Toolbar _toolbar;
        private AppCompatTextView _toolbarTitle;
        private AppCompatTextView _cardTitle;

        /// <summary>
        /// Wraps the edit text so a formatter can be attached; the salary is read back through its
        /// TextView when it is submitted.
        /// </summary>
        private TextFormatWrapper<EditTextWithKeyboardListener> _salaryEntryEditText;
        private AppCompatTextView _salaryEntrySubtitle;
        private AppCompatTextView _salaryEntryInfo;

        private ProgressBar _loadingSpinner;
        private View _loadingBackground;

        private View _cardView;
        private View _container;

        public RetirementOutlookSalaryGateFragment()
        {
            // Resolving here means _viewModel is set before OnCreateView, so nav button handlers
            // and SubscribeToNavEvent can reach it even if the view was never built.
            _scope = EmployeeMobileApp.Container.BeginLifetimeScope();
            _viewModel = _scope.Resolve<SalaryGateViewModel>();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            _container = inflater.Inflate(Resource.Layout.fragment_retirement_outlook_salary_gate, container, false);

            return _container;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            _cardTitle = view.FindViewById<AppCompatTextView>(Resource.Id.retirement_salary_gate_tooltip_title);
            _salaryEntryEditText = view.FindViewById<EditTextWithKeyboardListener>(Resource.Id.retirement_salary_gate_edit_text).CreateTextFormatWrapper();
            _salaryEntrySubtitle = view.FindViewById<AppCompatTextView>(Resource.Id.retirement_salary_gate_edit_text_title);
            _salaryEntryInfo = view.FindViewById<AppCompatTextView>(Resource.Id.retirement_salary_gate_edit_text_info);
            _loadingSpinner = view.FindViewById<ProgressBar>(Resource.Id.transparent_blocking_loader);
            _loadingBackground = view.FindViewById<View>(Resource.Id.transparent_blocking_loader_background_color);
            _cardView = view.FindViewById(Resource.Id.retirement_salary_gate_tooltip);

            // These labels come from static members of the item view model, not from the resolved
            // instance.
            _cardTitle.Text = RetirementOutlookItemViewModel.CardTitle;
            _salaryEntrySubtitle.Text = RetirementOutlookItemViewModel.SalaryEntrySubtitle;
            _salaryEntryInfo.Text = RetirementOutlookItemViewModel.SalaryAskDescription;

            // Attaches the shared SalaryFormatter to the field through the wrapper.
            _salaryEntryEditText.AddListener(SalaryGateViewModel.SalaryFormatter);

            // The views are found above before the toolbar, the listeners and the subscriptions
            // use them.
            SetUpToolBar(view);
            SetUpViewListeners();
            SubscribeToViewModel();

            // ViewDidShow runs after SubscribeToViewModel, so the subscriptions are in place when
            // it runs.
            DismissAction = _viewModel.HandleDismissAction;
            _viewModel.ViewDidShow();
        }

        public override void SubscribeToNavEvent(CompositeDisposable disposable, Action<NavigationViewModel.NavigationEventData> nav)
        {
            // Returns without subscribing when no view model is set.
            if (_viewModel == null) return;

            // This subscription goes into the caller's disposable, not _disposable, so the caller
            // controls how long it lasts.
            _viewModel.NavEvent.ObserveOnCurrentThread().SafeSubscribe(nav).AddToCompositeDisposable(disposable);

            // ViewDidShow also runs each time nav events are subscribed, not only when the view is
            // created.
            _viewModel.ViewDidShow();
        }

        public override void OnDestroy()
        {
            // Subscriptions are cleared first, so no handler runs while the scope's services are
            // being disposed.
            _disposable.Clear();
            _scope.Dispose();
            base.OnDestroy();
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

        private void SetUpViewListeners()
        {
            // salary
            _salaryEntryEditText.TextView.SetOnEditorActionListener(new EditTextActionListener(() =>
            {
                // Text that decimal.TryParse rejects, such as an empty field, is dropped silently
                // and nothing is submitted.
                if (!decimal.TryParse(_salaryEntryEditText.TextView.Text, out decimal salary)) return;

                _viewModel.HandleSalarySubmitPressed(salary);
            }));

            // Closing the keyboard without submitting is reported to the view model as a cancel.
            _salaryEntryEditText.TextView?.SetKeyboardClosedListener(_viewModel.HandleSalaryCancelAction);
        }

        private void SetUpToolBar(View view)
        {
            _toolbar = view.FindViewById<Toolbar>(Resource.Id.toolbar);
            _toolbarTitle = _toolbar.FindViewById<AppCompatTextView>(Resource.Id.toolbar_title);
            _toolbarTitle.Text = SalaryGateViewModel.PageTitle;
            _toolbar.SetNavigationIcon(Resource.Drawable.ic_close40fill);
            // The close icon replaces the default navigation icon, and the content description
            // gives it a spoken label.
            _toolbar.NavigationContentDescription = SalaryGateViewModel.CloseButtonAccessibilityString;

            (Activity as AppCompatActivity)?.SetSupportActionBar(_toolbar);
        }

        /// <summary>
        /// When true, the field gets focus and the soft keyboard opens; when false, focus is
        /// cleared and the keyboard is hidden.
        /// </summary>
        private void HighlightCard(bool shouldHighlight)
        {
            var imm = (Android.Views.InputMethods.InputMethodManager)_salaryEntryEditText.TextView.Context.GetSystemService(Android.Content.Context.InputMethodService);

            if (shouldHighlight)
            {
                _salaryEntryEditText.TextView.RequestFocus();
                imm.ShowSoftInput(_salaryEntryEditText.TextView, Android.Views.InputMethods.ShowFlags.Implicit);

                return;
            }

            _salaryEntryEditText.TextView.ClearFocus();
            // Hiding uses the field's window token, which it still has after losing focus on the
            // line above.
            imm.HideSoftInputFromWindow(_salaryEntryEditText.TextView.WindowToken, Android.Views.InputMethods.HideSoftInputFlags.None);
        }
    }
}
