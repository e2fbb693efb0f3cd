/*
 * Builds the retirement outlook card in a reused container. It inflates the layout, looks up its
 * views and wraps the salary field with the view model's formatter. It then sets up listeners and
 * the view-model subscription, tied to the container's CompositeDisposable. The Link methods each
 * copy one view-model value onto one or more views. HighlightCard ties the card to the shared
 * ICardHighlighter and the soft keyboard, focusing the salary field while the card is highlighted.
 */
using System;
using Android.Content;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidApp.Source.App.Dashboard.Cards;
using AndroidApp.Source.CustomViews;
using AndroidApp.Source.Util;
using AndroidX.AppCompat.Widget;
using Shared.Source.Analytics;
using Shared.Source.App.Dashboard.Cards;
using Shared.Source.Util.Extensions;
using DashboardItemState = Shared.Source.App.Dashboard.Cards.DashboardItemState;
using RetirementOutlookItemViewModel = Shared.Source.App.Dashboard.Cards.RetirementOutlookItemViewModel;
using static AndroidApp.Source.Util.Extensions;
using Shared.Resources.Localization;

namespace AndroidApp.Source.App.Dashboard.CardItems
{
    public partial class RetirementOutlookItemViewHolder
    {
        private readonly AppCompatImageView _loadingGradient;
        private readonly AppCompatTextView _cardTitle;
        private readonly AppCompatImageView _caret;
        private readonly AppCompatTextView _monthlyIncomeText;
        private readonly TextFormatWrapper<EditTextWithKeyboardListener> _salaryEntryEditText;
        private readonly AppCompatTextView _balanceSubtitle;
        private readonly AppCompatTextView _salaryEntrySubtitle;
        private readonly AppCompatTextView _retirementInfo;
        private readonly AppCompatTextView _salaryEntryInfo;
        private readonly AppCompatTextView _errorText;
        private readonly AppCompatTextView _dollarSign;

        private readonly ICardHighlighter _highlighter;
        private readonly View _container;

        private readonly RetirementOutlookItemViewModel _viewModel;

        public static RetirementOutlookItemViewHolder Create(ItemContainerViewHolder viewHolder, RetirementOutlookItemViewModel itemViewModel, ICardHighlighter highlighter)
        {
            return new RetirementOutlookItemViewHolder(viewHolder, itemViewModel, highlighter);
        }

        private RetirementOutlookItemViewHolder(ItemContainerViewHolder viewHolder, RetirementOutlookItemViewModel itemViewModel, ICardHighlighter highlighter)
        {
            _viewModel = itemViewModel;

            var root = viewHolder.ContainerView;
            _container = root;
            _highlighter = highlighter;

            // Any highlight from an earlier use of the shared highlighter is cleared before this
            // container's content is replaced.
            _highlighter.UnHighlight();

            root.RemoveAllViews();

            var content = LayoutInflater.From(root.Context).Inflate(Resource.Layout.listitem_retirementoutlook, root, true);

            _cardTitle = content.FindViewById<AppCompatTextView>(Resource.Id.cardTitle);
            _loadingGradient = content.FindViewById<AppCompatImageView>(Resource.Id.loadingGradient);
            _caret = content.FindViewById<AppCompatImageView>(Resource.Id.caret);
            _monthlyIncomeText = content.FindViewById<AppCompatTextView>(Resource.Id.monthlyIncomeText);
            // The edit field is kept behind a text-format wrapper; the raw view is reached through
            // TextView.
            _salaryEntryEditText = content.FindViewById<EditTextWithKeyboardListener>(Resource.Id.salaryEntryEditText).CreateTextFormatWrapper();
            _balanceSubtitle = content.FindViewById<AppCompatTextView>(Resource.Id.balanceSubtitle);
            _salaryEntrySubtitle = content.FindViewById<AppCompatTextView>(Resource.Id.salaryEntrySubtitle);
            _retirementInfo = content.FindViewById<AppCompatTextView>(Resource.Id.retirementInfo);
            _salaryEntryInfo = content.FindViewById<AppCompatTextView>(Resource.Id.salaryEntryInfo);
            _errorText = content.FindViewById<AppCompatTextView>(Resource.Id.errorText);
            _dollarSign = content.FindViewById<AppCompatTextView>(Resource.Id.dollarSign);

            _salaryEntryEditText.AddListener(RetirementOutlookItemViewModel.SalaryFormatter);

            // Runs only after every view above has been found, since listeners and subscriptions
            // write to these fields.
            SetUpViewListeners();
            SubscribeToViewModel(viewHolder.CompositeDisposable);
        }

        /// <summary>
        /// True highlights the container, focuses the salary field and asks for the keyboard. False
        /// removes the highlight, which also hides the keyboard, and clears focus.
        /// </summary>
        private void HighlightCard(bool shouldHighlight)
        {
            if (shouldHighlight)
            {
                _highlighter.Highlight(_container);

                _salaryEntryEditText.TextView.RequestFocus();

                var imm = (InputMethodManager) _salaryEntryEditText.TextView.Context.GetSystemService(Context.InputMethodService);
                imm.ShowSoftInput(_salaryEntryEditText.TextView, ShowFlags.Implicit);
            }
            else
            {
                _highlighter.UnHighlight();
                _salaryEntryEditText.TextView.ClearFocus();
            }
        }

        /// <summary>
        /// Only the Up event triggers the press action and is consumed; Down and Move return false.
        /// </summary>
        private bool OnContainerTouched(View v, MotionEvent e)
        {
            var isTouchUp = e.Action == MotionEventActions.Up;
            if (!isTouchUp)
            {
                return false;
            }

            _viewModel.HandlePressAction();

            return true;
        }

        private void OnSalarySubmit()
        {
            // Text that does not parse is ignored without feedback; for example, empty text
            // submits nothing, while "85000" submits 85000.
            if (!decimal.TryParse(_salaryEntryEditText.TextView.Text, out var value))
            {
                return;
            }
            _viewModel.HandleSalarySubmitPressed(value);
        }

        /// <summary>
        /// Invisible rather than Gone, so hidden views keep their space and the card layout does
        /// not shift.
        /// </summary>
        private void LinkTitleVisibility(bool vis) => _cardTitle.Visibility = vis ? ViewStates.Visible : ViewStates.Invisible;
        private void LinkCaretVisibility(bool vis) => _caret.Visibility = vis ? ViewStates.Visible : ViewStates.Invisible;
        private void LinkMonthlyIncomeText(string it) => _monthlyIncomeText.Text = it;
        private void LinkRetirementInfo(string it) => _retirementInfo.Text = it;

        private void LinkErrorVisibility(bool vis) => _errorText.Visibility = vis ? ViewStates.Visible : ViewStates.Invisible;

        /// <summary>
        /// The gradient appears with a 0 fade argument and disappears with a 200 fade argument.
        /// </summary>
        private void LinkLoadingAnimation(bool vis)
        {
            if (vis)
            {
                _loadingGradient.FadeViewIn(0);
            }
            else
            {
                _loadingGradient.FadeViewOut(200);
            }
        }

        /// <summary>
        /// The balance subtitle, income text and retirement info are shown or hidden together.
        /// </summary>
        private void LinkBalanceVisibility(bool visible)
        {
            var visibility = visible ? ViewStates.Visible : ViewStates.Invisible;
            _balanceSubtitle.Visibility = visibility;
            _monthlyIncomeText.Visibility = visibility;
            _retirementInfo.Visibility = visibility;
        }

        /// <summary>
        /// The dollar sign, salary field and its subtitle and info text form one group that is
        /// toggled together.
        /// </summary>
        private void LinkSalaryVisibility(bool visible)
        {
            var visibility = visible ? ViewStates.Visible : ViewStates.Invisible;
            _dollarSign.Visibility = visibility;
            _salaryEntryEditText.TextView.Visibility = visibility;
            _salaryEntryInfo.Visibility = visibility;
            _salaryEntrySubtitle.Visibility = visibility;
        }

        /// <summary>
        /// The Unit payload carries no data; each emission simply forwards to the view model.
        /// </summary>
        private void LinkSalaryEditingStarted(System.Reactive.Unit it)
        {
            _viewModel.HandleSalaryEditingStartedAction();
        }
    }
}
