/*
 * Shows a top-category row of the all-funds list, the same holder type that
 * TopCategoryStickyHeader binds as the pinned header. It binds the category's name and count and
 * wires the row tap. Column headers are handed to a ColumnHeaderViewHolder built over the same
 * item view. GetColumnWidths and OnViewRecycled are forwarded to that helper. The widths come back
 * in the shape that InvestmentViewHolder.SetColumnWidths takes.
 */
using System;
using System.Collections.Generic;
using Android.Views;
using AndroidApp.Source.Util.Listeners;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using Shared.Source.App.AssetAllocation.AllFundsList;
using static Shared.Source.App.AssetAllocation.AllFundsList.TopCategory;

namespace AndroidApp.Source.App.AssetAllocation.AllFundsList
{
    public class TopCategoryViewHolder : RecyclerView.ViewHolder
    {
        private readonly AppCompatTextView _name;
        private readonly AppCompatTextView _count;
        private readonly ColumnHeaderViewHolder _columnHeaders;

        public static TopCategoryViewHolder Inflate(ViewGroup parent)
        {
            var itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.all_funds_top_category_list_item, parent, false);
            return new TopCategoryViewHolder(itemView);
        }

        private TopCategoryViewHolder(View itemView) : base(itemView)
        {
            _name = itemView.FindViewById<AppCompatTextView>(Resource.Id.category_name);
            _count = itemView.FindViewById<AppCompatTextView>(Resource.Id.category_count);
            _columnHeaders = new ColumnHeaderViewHolder(itemView);
        }

        public void BindToItemData(IAllFundsListItem data, IObservable<int> scrollPosition)
        {
            // Items that are not a TopCategory leave the holder as it was.
            if (!(data is TopCategory topCategory)) return;

            _name.Text = topCategory.Name;
            _count.Text = topCategory.Count;
            // Replaces any listener left by an earlier binding.
            ItemView.SetOnClickListener(new ViewClickListener(topCategory.OnCategoryPressed));

            _columnHeaders.BindToItemData(topCategory, scrollPosition);
        }

        public List<(ColumnType, int)> GetColumnWidths()
        {
            return _columnHeaders.GetColumnWidths();
        }

        public void OnViewRecycled()
        {
            // TopCategoryStickyHeader.OnHeaderRemoved also calls this when the pinned header is
            // dropped.
            _columnHeaders.OnViewRecycled();
        }
    }
}
