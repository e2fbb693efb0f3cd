/*
 * Binds a row of eight sortable column headers for the all-funds list to a TopCategory item and
 * keeps the row's horizontal scroll in step with a shared offset. The constructor finds each
 * column's container and child views once. BindToItemData then sets each column's title, ties its
 * chevrons and highlight to the item's observables, and routes taps to OnHeaderPressed with that
 * column's type. Every subscription from a bind goes into one CompositeDisposable, which the next
 * bind replaces and OnViewRecycled disposes. GetColumnWidths reports the measured column widths so
 * that other rows can align their cells.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using Android.Views;
using Android.Widget;
using AndroidApp.Source.Util.Listeners;
using AndroidX.AppCompat.Widget;
using Shared.Source.App.AssetAllocation.AllFundsList;
using Shared.Source.Util.Extensions;
using static Shared.Source.App.AssetAllocation.AllFundsList.TopCategory;

namespace AndroidApp.Source.App.AssetAllocation.AllFundsList
{
    public class ColumnHeaderViewHolder
    {
        /// <summary>
        /// Holds only view references, so a copy of this struct still acts on the same views; that
        /// is why the readonly Header fields below can be used by value.
        /// </summary>
        private struct Header
        {
            internal AppCompatTextView ColumnName;
            internal View UpChevron;
            internal View DownChevron;
            internal View SelectedBackground;
            internal View HeaderItem;

            internal void ShowDownChevron(bool show)
            {
                // Invisible rather than Gone keeps the view's space in the layout, so toggling a
                // chevron or highlight does not change the column's width.
                DownChevron.Visibility = show ? ViewStates.Visible : ViewStates.Invisible;
            }
            
            internal void ShowUpChevron(bool show)
            {
                UpChevron.Visibility = show ? ViewStates.Visible : ViewStates.Invisible;
            }
            
            internal void ShowSelectedBackground(bool show)
            {
                SelectedBackground.Visibility = show ? ViewStates.Visible : ViewStates.Invisible;
            }
        }

        private readonly HorizontalScrollView _scrollView;
        private readonly Header _expenseRatio;
        private readonly Header _morningstarRating;
        private readonly Header _returnYtd;
        private readonly Header _return1Year;
        private readonly Header _return3Year;
        private readonly Header _return5Year;
        private readonly Header _return10Year;
        private readonly Header _sinceInception;

        /// <summary>
        /// Holds the subscriptions made by the current bind; it is null until the first
        /// BindToItemData.
        /// </summary>
        private CompositeDisposable _disposable;

        public ColumnHeaderViewHolder(View itemView)
        {
            // This scroll view follows the shared horizontal offset; see
            // SubscribeToScrollPosition.
            _scrollView = itemView.FindViewById<HorizontalScrollView>(Resource.Id.scroll_view);
            _expenseRatio = GetHeaderViews(itemView, Resource.Id.expense_ratio);
            _morningstarRating = GetHeaderViews(itemView, Resource.Id.morningstar_rating);
            _returnYtd = GetHeaderViews(itemView, Resource.Id.return_ytd);
            _return1Year = GetHeaderViews(itemView, Resource.Id.return_1_year);
            _return3Year = GetHeaderViews(itemView, Resource.Id.return_3_year);
            _return5Year = GetHeaderViews(itemView, Resource.Id.return_5_year);
            _return10Year = GetHeaderViews(itemView, Resource.Id.return_10_year);
            _sinceInception = GetHeaderViews(itemView, Resource.Id.since_inception);
        }

        public void OnViewRecycled()
        {
            _disposable.Dispose();
        }

        public List<(ColumnType, int)> GetColumnWidths()
        {
            var columnWidths = new List<(ColumnType, int)>();
            // Width is the laid-out size, so every value is 0 until the header row has been
            // measured. Each entry is tagged with its ColumnType, so consumers can match widths by
            // column instead of by list position.
            columnWidths.Add((ColumnType.ExpenseRatio, _expenseRatio.HeaderItem.Width));
            columnWidths.Add((ColumnType.MorningstarRating, _morningstarRating.HeaderItem.Width));
            columnWidths.Add((ColumnType.ReturnYtd, _returnYtd.HeaderItem.Width));
            columnWidths.Add((ColumnType.Return1Year, _return1Year.HeaderItem.Width));
            columnWidths.Add((ColumnType.Return3Year, _return3Year.HeaderItem.Width));
            columnWidths.Add((ColumnType.Return5Year, _return5Year.HeaderItem.Width));
            columnWidths.Add((ColumnType.Return10Year, _return10Year.HeaderItem.Width));
            columnWidths.Add((ColumnType.SinceInception, _sinceInception.HeaderItem.Width));
            return columnWidths;
        }

        public void BindToItemData(IAllFundsListItem data, IObservable<int> scrollPosition)
        {
            // Items of any other type return early, leaving the previous binding and its
            // subscriptions in place.
            if (!(data is TopCategory item)) return;
            
            // Disposing first stops the old item's observables from updating these reused views
            // before the new set is filled.
            _disposable?.Dispose();
            _disposable = new CompositeDisposable();

            BindToItemData(item.ExpenseRatio, _expenseRatio);
            SetClickListener(item, _expenseRatio, ColumnType.ExpenseRatio);
            
            BindToItemData(item.MorningStarRating, _morningstarRating);
            SetClickListener(item, _morningstarRating, ColumnType.MorningstarRating);
            
            BindToItemData(item.ReturnYtd, _returnYtd);
            SetClickListener(item, _returnYtd, ColumnType.ReturnYtd);
            
            BindToItemData(item.Return1Year, _return1Year);
            SetClickListener(item, _return1Year, ColumnType.Return1Year);
            
            BindToItemData(item.Return3Year, _return3Year);
            SetClickListener(item, _return3Year, ColumnType.Return3Year);
            
            BindToItemData(item.Return5Year, _return5Year);
            SetClickListener(item, _return5Year, ColumnType.Return5Year);
            
            BindToItemData(item.Return10Year, _return10Year);
            SetClickListener(item, _return10Year, ColumnType.Return10Year);
            
            BindToItemData(item.SinceInception, _sinceInception);
            SetClickListener(item, _sinceInception, ColumnType.SinceInception);

            // Subscribed after the column bindings, into the same disposable set.
            SubscribeToScrollPosition(scrollPosition);
        }

        private Header GetHeaderViews(View itemView, int id)
        {
            // Each column is found by its own id, and its children are then searched only inside
            // that column, so all columns can reuse the same child ids.
            var headerItem = itemView.FindViewById(id);
            return GetHeaderViews(headerItem);
        }

        private static Header GetHeaderViews(View itemView)
        {
            return new Header
            {
                HeaderItem = itemView,
                SelectedBackground = itemView.FindViewById(Resource.Id.selected_background),
                ColumnName = itemView.FindViewById<AppCompatTextView>(Resource.Id.column_name),
                UpChevron = itemView.FindViewById(Resource.Id.up_chevron),
                DownChevron = itemView.FindViewById(Resource.Id.down_chevron),
            };
        }

        private void BindToItemData(TopCategory.Header headerData, Header header)
        {
            header.ColumnName.Text = headerData.ColumnName;

            // Each of the three visibility streams drives one view of this column; their
            // subscriptions join _disposable, so the next bind or a recycle ends them.
            headerData.ShowDownChevron.ObserveOnCurrentThread()
                .SafeSubscribe(header.ShowDownChevron).AddToCompositeDisposable(_disposable);

            headerData.ShowUpChevron.ObserveOnCurrentThread()
                .SafeSubscribe(header.ShowUpChevron).AddToCompositeDisposable(_disposable);

            headerData.ShowSelectedBackground.ObserveOnCurrentThread()
                .SafeSubscribe(header.ShowSelectedBackground).AddToCompositeDisposable(_disposable);
        }

        private static void SetClickListener(TopCategory itemData, Header header, ColumnType type)
        {
            // The lambda captures this item and this column type, and a new listener replaces the
            // one set by an earlier bind.
            header.HeaderItem.SetOnClickListener(new ViewClickListener(() => itemData.OnHeaderPressed(type)));
        }

        private void SubscribeToScrollPosition(IObservable<int> scrollPosition)
        {
            // Posting defers the subscription until the scroll view has been laid out, so ScrollTo
            // acts on a measured view. _disposable is read when the posted action runs, so the
            // subscription joins whichever set is current at that moment.
            _scrollView.Post(() =>
            {
                // Only the X offset is applied; Y stays at 0.
                scrollPosition.ObserveOnCurrentThread().SafeSubscribe(x => _scrollView.ScrollTo(x, 0))
                    .AddToCompositeDisposable(_disposable);
            });
        }
    }
}
