/*
 * Shows one investment row of the all-funds list. Inflate builds the holder from its layout, and
 * the constructor finds the name view and eight column text views. BindToItemData fills those
 * views from an Investment and wires the row tap. It also subscribes the row's horizontal scroll
 * view to a shared scroll-position stream, so its column strip scrolls in step with every other
 * bound row. The current binding's subscription lives in _disposable, which the next bind or
 * OnViewRecycled disposes. SetColumnWidths lets the owner size the columns, for example to widths
 * read from a category header.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using Android.Views;
using Android.Widget;
using AndroidApp.Source.Util.Listeners;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using Shared.Source.App.AssetAllocation.AllFundsList;
using Shared.Source.Util.Extensions;
using static Shared.Source.App.AssetAllocation.AllFundsList.TopCategory;

namespace AndroidApp.Source.App.AssetAllocation.AllFundsList
{
    public class InvestmentViewHolder : RecyclerView.ViewHolder
    {
        private readonly AppCompatTextView _name;
        private readonly HorizontalScrollView _scrollView;
        /// <summary>
        /// Keyed by column so SetColumnWidths can address a column by type; a type outside these
        /// eight keys makes the lookup throw KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<ColumnType, AppCompatTextView> _columns;

        /// <summary>
        /// Owns only the scroll subscription of the current binding; each bind replaces it.
        /// </summary>
        private CompositeDisposable _disposable;

        public static InvestmentViewHolder Inflate(ViewGroup parent)
        {
            var itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.all_funds_investment_list_item, parent, false);
            return new InvestmentViewHolder(itemView);
        }

        private InvestmentViewHolder(View itemView) : base(itemView)
        {
            _name = itemView.FindViewById<AppCompatTextView>(Resource.Id.investment_name);
            _scrollView = itemView.FindViewById<HorizontalScrollView>(Resource.Id.scroll_view);
            _columns = new Dictionary<ColumnType, AppCompatTextView>
            {
                [ColumnType.ExpenseRatio] = itemView.FindViewById<AppCompatTextView>(Resource.Id.expense_ratio),
                [ColumnType.MorningstarRating] = itemView.FindViewById<AppCompatTextView>(Resource.Id.morningstar_rating),
                [ColumnType.ReturnYtd] = itemView.FindViewById<AppCompatTextView>(Resource.Id.return_ytd),
                [ColumnType.Return1Year] = itemView.FindViewById<AppCompatTextView>(Resource.Id.return_1_year),
                [ColumnType.Return3Year] = itemView.FindViewById<AppCompatTextView>(Resource.Id.return_3_year),
                [ColumnType.Return5Year] = itemView.FindViewById<AppCompatTextView>(Resource.Id.return_5_year),
                [ColumnType.Return10Year] = itemView.FindViewById<AppCompatTextView>(Resource.Id.return_10_year),
                [ColumnType.SinceInception] = itemView.FindViewById<AppCompatTextView>(Resource.Id.since_inception),
            };
        }

        public void BindToItemData(IAllFundsListItem data, IObservable<int> scrollPosition, int position)
        {
            // Items of any other kind leave the holder as it was, including its old subscription.
            if (!(data is Investment investment)) return;

            _disposable?.Dispose();
            // The posted callback below captures this local, not the field. If the holder is
            // rebound before the callback runs, the subscription goes into the composite of the
            // bind that posted it, which has been disposed by then, instead of the newer one.
            var disposable = _disposable = new CompositeDisposable();

            _name.Text = investment.Name;
            _columns[ColumnType.ExpenseRatio].Text = investment.ExpenseRatio;
            _columns[ColumnType.MorningstarRating].Text = investment.Rating.ToString();
            _columns[ColumnType.ReturnYtd].Text = investment.ReturnYtd;
            _columns[ColumnType.Return1Year].Text = investment.Return1Year;
            _columns[ColumnType.Return3Year].Text = investment.Return3Year;
            _columns[ColumnType.Return5Year].Text = investment.Return5Year;
            _columns[ColumnType.Return10Year].Text = investment.Return10Year;
            _columns[ColumnType.SinceInception].Text = investment.SinceInception;

            // SetOnClickListener replaces the previous binding's listener, so a recycled row never
            // fires the old item's action.
            ItemView.SetOnClickListener(new ViewClickListener(investment.OnItemPressed));

            // Subscribing from a posted callback lets the freshly bound row's pending layout run
            // before the first ScrollTo is applied.
            _scrollView.Post(() =>
            {
                // Each value is an x offset with y kept at 0, so every bound row shows the same
                // horizontal position.
                scrollPosition.ObserveOnCurrentThread().SafeSubscribe(x => _scrollView.ScrollTo(x, 0))
                    .AddToCompositeDisposable(disposable);
            });
        }

        public void SetColumnWidths(List<(ColumnType, int)> widths)
        {
            foreach (var (type, width) in widths)
            {
                var column = _columns[type];
                var layoutParams = column.LayoutParameters;
                // A column without layout parameters keeps its width; columns absent from widths
                // are left alone too.
                if (layoutParams == null) continue;

                layoutParams.Width = width;
                // Assigning LayoutParameters back is what makes the view request a new layout;
                // changing Width alone would not be picked up.
                column.LayoutParameters = layoutParams;
            }
        }

        public void OnViewRecycled()
        {
            // From here on the row stops following the scroll stream until it is bound again.
            _disposable?.Dispose();
        }
    }
}
