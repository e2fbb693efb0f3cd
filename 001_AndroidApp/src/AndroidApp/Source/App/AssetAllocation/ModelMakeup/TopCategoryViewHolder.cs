/*
 * Shows a top-category row in the model makeup list. This row also serves as the sticky header. It
 * shows the category name in the category's color, an item count and a column header strip. The
 * column headers are handled by a ColumnHeaderViewHolder built on the same item view. Binding,
 * recycling and column-width queries are passed on to it.
 */
using AndroidApp.Source.App.Investments;
using AndroidApp.Source.Util.Listeners;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using Android.Views;
using Android.Widget;
using Shared.Source.App.AssetAllocation.ModelMakeup;
using System.Collections.Generic;

namespace AndroidApp.Source.App.AssetAllocation.ModelMakeup {
    public class TopCategoryViewHolder : RecyclerView.ViewHolder {
        private readonly View _item;
        private readonly AppCompatTextView _name;
        private readonly AppCompatTextView _count;
        private readonly ColumnHeaderViewHolder _headers;

        public static TopCategoryViewHolder Inflate(ViewGroup parent) {
            var view = LayoutInflater.From(parent.Context)
                ?.Inflate(Resource.Layout.top_category_list_item, parent, false);
            if (view != null) {
                return new TopCategoryViewHolder(view);
            }
            return null;
        }

        private TopCategoryViewHolder(View itemView) : base(itemView) {
            _item = itemView;
            _name = itemView.FindViewById<AppCompatTextView>(Resource.Id.investmentModelMakeup_categoryTitleText);
            _count = itemView.FindViewById<AppCompatTextView>(Resource.Id.investmentModelMakeup_categoryTitleCountText);
            // The column header holder shares this row's item view and is made once per holder.
            _headers = new ColumnHeaderViewHolder(itemView);
        }

        // Data Binding
        public void BindToItemData(IModelMakeupListItem data, bool isOwned) {
            if (!(data is TopCategory topCategory)) return;

            _name.Text = topCategory.Name;
            _count.Text = topCategory.Count.ToString();
            // The headers get the ownership flag as well, so the column titles follow whether the
            // model is owned.
            _headers.BindToItemData(topCategory, isOwned);
            _item.ContentDescription = topCategory.GetTitleRowHeaderAccessibilityLabel();

            var colorId = RingChartAdapter.MapEnumToColorId(topCategory.CategoryColor);
            var color = RingChartAdapter.MapColorIdToColor(colorId, _item.Context);
            // Only the name text is tinted. The count keeps its layout color.
            _name.SetTextColor(color);
        }

        public void OnViewRecycled() {
            // Recycle cleanup is passed on to the column headers, which are this holder's only
            // resource to release.
            _headers.OnViewRecycled();
        }

        /// <summary>
        /// Returns the same (ColumnType, width) list shape that
        /// InvestmentViewHolder.SetColumnWidths accepts.
        /// </summary>
        public List<(TopCategory.ColumnType, int)> GetColumnWidths() {
            return _headers.GetColumnWidths();
        }
    }
}
