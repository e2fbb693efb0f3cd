/*
 * Tells the sticky-header decoration which rows are top-category headers and how to bind them. It
 * does this through two callbacks from the adapter: one that looks up an item by position and one
 * that binds a TopCategoryViewHolder.
 */
using System;
using AndroidApp.Source.CustomViews;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Shared.Source.App.AssetAllocation.ModelMakeup;

namespace AndroidApp.Source.App.AssetAllocation.ModelMakeup {
    public class TopCategoryStickyHeader :
        StickyHeaderItemDecoration.IStickyHeader {
        private readonly Action<TopCategoryViewHolder, int> _bindHeaderItem;
        private readonly Func<int, IModelMakeupListItem> _getItem;

        public TopCategoryStickyHeader(
            Action<TopCategoryViewHolder, int> bindHeaderItem,
            Func<int, IModelMakeupListItem> getItem ) {
            _bindHeaderItem = bindHeaderItem;
            _getItem = getItem;
        }

        public int GetHeaderPositionForItem(int itemPosition) {
            // The scan starts at itemPosition itself, so a header row is its own header. If there
            // is no TopCategory at or above the position, it returns -1.
            for (var i = itemPosition; i >= 0; i--) {
                if (IsHeader(i)) {
                    return i;
                }
            }
            return -1;
        }

        public void BindHeader(RecyclerView.ViewHolder view, int position) {
            if (!(view is TopCategoryViewHolder itemView)) return;
            // Binding only happens when the holder is a TopCategoryViewHolder and the position
            // holds a TopCategory.
            if (!IsHeader(position)) return;

            _bindHeaderItem(itemView, position);
        }

        public bool IsHeader(int itemPosition) {
            var item = _getItem(itemPosition);
            // A null item, such as when the adapter has no data source, counts as not being a
            // header.
            if (item == null) return false;

            return item is TopCategory;
        }

        /// <summary>
        /// Header layout and removal do nothing in this class.
        /// </summary>
        public void OnHeaderLayout(View headerView) {
            
        }

        public void OnHeaderRemoved(RecyclerView.ViewHolder header) { 
            
        }

    }
}
