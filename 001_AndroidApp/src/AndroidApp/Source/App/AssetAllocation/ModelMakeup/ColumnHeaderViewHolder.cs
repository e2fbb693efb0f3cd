/*
 * Binds the column header row of the model makeup list: the expense ratio, model percentage,
 * actual percentage and balance headers inside one ConstraintLayout. Binding fills the header
 * texts and a single accessibility label from a TopCategory item. The holder can report each
 * header's on-screen width and keep a CompositeDisposable of subscriptions, which is replaced on
 * each bind and disposed on recycle.
 */
using Android.Views;
using AndroidX.AppCompat.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.RecyclerView.Widget;
using Shared.Source.App.AssetAllocation.ModelMakeup;
using Shared.Source.Util.Extensions;
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;

namespace AndroidApp.Source.App.AssetAllocation.ModelMakeup
{
    public class ColumnHeaderViewHolder
    {
        private readonly ConstraintLayout _columnHeaders;
        private readonly AppCompatTextView _expenseRatio;
        private readonly AppCompatTextView _modelPercentage;
        private readonly AppCompatTextView _actualPercentage;
        private readonly AppCompatTextView _balance;

        /// <summary>
        /// Null until the first successful bind, which is why the disposal calls use the
        /// null-conditional operator.
        /// </summary>
        private CompositeDisposable _disposable;

        public ColumnHeaderViewHolder(View itemView)
        {
            _columnHeaders = itemView.FindViewById<ConstraintLayout>(Resource.Id.column_headers);
            _expenseRatio = itemView.FindViewById<AppCompatTextView>(Resource.Id.expense_ratio_header);
            _modelPercentage = itemView.FindViewById<AppCompatTextView>(Resource.Id.model_percentage_header);
            _actualPercentage = itemView.FindViewById<AppCompatTextView>(Resource.Id.actual_percentage_header);
            _balance = itemView.FindViewById<AppCompatTextView>(Resource.Id.balance_header);
        }

        public void OnViewRecycled()
        {
            _disposable?.Dispose();
        }

        /// <summary>
        /// Widths come in a fixed order: ExpenseRatio, ModelPercentage, ActualPercentage, Balance.
        /// They are measured pixel widths, so they read 0 before the headers have been laid out.
        /// </summary>
        public List<(TopCategory.ColumnType type, int width)> GetColumnWidths()
        {
            return new List<(TopCategory.ColumnType, int)>
            {
                (TopCategory.ColumnType.ExpenseRatio, _expenseRatio.Width),
                (TopCategory.ColumnType.ModelPercentage, _modelPercentage.Width),
                (TopCategory.ColumnType.ActualPercentage, _actualPercentage.Width),
                (TopCategory.ColumnType.Balance, _balance.Width),
            };
        }

        public void BindToItemData(IModelMakeupListItem data, bool isOwned)
        {
            // Any item that is not a TopCategory is ignored, and the previous binding and its
            // subscriptions stay in place.
            if (!(data is TopCategory headerData))
            {
                return;
            }
            
            // Subscriptions from the previous bind are disposed before a fresh container is made
            // for this item.
            _disposable?.Dispose();
            _disposable = new CompositeDisposable();
            
            _columnHeaders.ContentDescription = headerData.GetColumnHeaderAccessibiltyLabel(isOwned);
            BindToItemData(headerData.ExpenseRatio, _expenseRatio);
            BindToItemData(headerData.ModelPercentage, _modelPercentage);
            // When the item is not owned, the actual percentage and balance headers are not
            // written and keep whatever text they already had.
            if (isOwned)
            {
                BindToItemData(headerData.ActualPercentage, _actualPercentage);
                BindToItemData(headerData.Balance, _balance);
            }
        }

        private void BindToItemData(TopCategory.Header headerData, AppCompatTextView header)
        {
            header.Text = headerData.ColumnName;
        }

        private void SubscribeToScrollPosition(IObservable<int> scrollPosition)
        {
            // Posting defers the subscription to the view's message queue. The lambda reads the
            // _disposable field when it runs, so the subscription joins whichever container is
            // current at that moment.
            _columnHeaders.Post(() =>
            {
                scrollPosition
                    .ObserveOnCurrentThread()
                    .SafeSubscribe(x =>
                    {
                        // Each emitted offset scrolls the header row horizontally to x pixels,
                        // with the vertical position kept at 0.
                        _columnHeaders.ScrollTo(x, 0);
                    })
                    .AddToCompositeDisposable(_disposable);
            });
        }
    }
}
