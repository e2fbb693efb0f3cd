/*
 * Connects the retirement outlook dashboard card's views to its view model. SetUpViewListeners
 * fills the fixed copy and attaches touch, editor-action and keyboard-closed listeners that call
 * back into the holder or the view model. SubscribeToViewModel binds each view-model stream to a
 * handler that updates visibility, text, loading, editing or highlight state. All of these
 * handlers observe on the current thread, and the subscriptions are collected in a disposable the
 * caller owns, so they all end when the caller clears it.
 */
using System.Reactive.Disposables;
using AndroidApp.Source.CustomViews;
using AndroidApp.Source.Util;
using AndroidApp.Source.Util.Listeners;
using Shared.Source.Util.Extensions;
using RetirementOutlookItemViewModel = Shared.Source.App.Dashboard.Cards.RetirementOutlookItemViewModel;

namespace AndroidApp.Source.App.Dashboard.CardItems
{
    public partial class RetirementOutlookItemViewHolder
    {
        /// <summary>
        /// Static copy comes from constants on the view-model type, not from the bound instance, so
        /// it is the same for every card.
        /// </summary>
        private void SetUpViewListeners()
        {
            _cardTitle.Text = RetirementOutlookItemViewModel.CardTitle;
            _balanceSubtitle.Text = RetirementOutlookItemViewModel.PerMonthSubTitle;
            _salaryEntrySubtitle.Text = RetirementOutlookItemViewModel.SalaryEntrySubtitle;
            _salaryEntryInfo.Text = RetirementOutlookItemViewModel.SalaryAskDescription;
            _errorText.Text = RetirementOutlookItemViewModel.ErrorCopy;

            // Touches anywhere on the card container are routed to OnContainerTouched.
            _container.SetOnTouchListener(new ViewTouchListener(OnContainerTouched));
            // The keyboard's editor action on the salary field submits the salary through
            // OnSalarySubmit.
            _salaryEntryEditText.TextView.SetOnEditorActionListener(new EditTextActionListener(OnSalarySubmit));
            // Closing the keyboard is reported to the view model as cancelling the salary entry.
            _salaryEntryEditText.TextView.SetKeyboardClosedListener(_viewModel.HandleSalaryCancelAction);
        }

        /// <summary>
        /// The disposable comes from the caller, which decides when these subscriptions end.
        /// </summary>
        private void SubscribeToViewModel(CompositeDisposable disposable)
        {
            _viewModel.TitleIsVisible.ObserveOnCurrentThread().SafeSubscribe(LinkTitleVisibility).AddToCompositeDisposable(disposable);
            _viewModel.CaretIsVisible.ObserveOnCurrentThread().SafeSubscribe(LinkCaretVisibility).AddToCompositeDisposable(disposable);
            _viewModel.PerMonthValue.ObserveOnCurrentThread().SafeSubscribe(LinkMonthlyIncomeText).AddToCompositeDisposable(disposable);
            _viewModel.TotalBalanceDescription.ObserveOnCurrentThread().SafeSubscribe(LinkRetirementInfo).AddToCompositeDisposable(disposable);
            _viewModel.ErrorMessageIsVisible.ObserveOnCurrentThread().SafeSubscribe(LinkErrorVisibility).AddToCompositeDisposable(disposable);
            _viewModel.LoadingIndicatorIsVisible.ObserveOnCurrentThread().SafeSubscribe(LinkLoadingAnimation).AddToCompositeDisposable(disposable);
            _viewModel.PerMonthFieldIsVisible.ObserveOnCurrentThread().SafeSubscribe(LinkBalanceVisibility).AddToCompositeDisposable(disposable);
            _viewModel.SalaryEntryFieldIsVisible.ObserveOnCurrentThread().SafeSubscribe(LinkSalaryVisibility).AddToCompositeDisposable(disposable);
            // StartEditingEvent is an event stream, not a state, and LinkSalaryEditingStarted
            // reacts each time it fires.
            _viewModel.StartEditingEvent.ObserveOnCurrentThread().SafeSubscribe(LinkSalaryEditingStarted).AddToCompositeDisposable(disposable);
            _viewModel.TriggerHighlightEvent.ObserveOnCurrentThread().SafeSubscribe(HighlightCard).AddToCompositeDisposable(disposable);
            // Errors are shown as alert dialogs built from the container's context.
            _viewModel.Error.ObserveOnCurrentThread().SafeSubscribe(_container.Context.PresentAlertDialog).AddToCompositeDisposable(disposable);
        }
    }
}
