/*
 * Tells a sticky-header item decoration which list positions are top-category headers and how to
 * bind one, through callbacks into the list that owns the data. IsHeader checks the item's type
 * via _getItem. GetHeaderPositionForItem walks back to the nearest such item, and BindHeader hands
 * the binding to _bindHeaderItem.
 */
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using AndroidApp.Source.CustomViews;
using AndroidApp.Source.Util.Listeners;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using Shared.Source.App.AssetAllocation.List;
using static Android.Views.View;

namespace AndroidApp.Source.App.AssetAllocation.CurrentInvestmentsList
{
    public class TopCategoryStickyHeader: Java.Lang.Object, StickyHeaderItemDecoration.IStickyHeader
    {
        private readonly System.Action<TopCategoryViewHolder, int> _bindHeaderItem;
        private readonly System.Func<int, IAssetListItem> _getItem;

        public TopCategoryStickyHeader(
            System.Action<TopCategoryViewHolder, int> bindHeaderItem,
            System.Func<int, IAssetListItem> getItem)
        {
            _bindHeaderItem = bindHeaderItem;
            _getItem = getItem;
        }

        public int GetHeaderPositionForItem(int itemPosition)
        {
            // Scans backward, starting with the item itself. Example: for items Top, Sub, Top,
            // Item, position 3 returns 2 and position 1 returns 0; when no top category sits at or
            // above the position, it returns -1.
            for (var i = itemPosition; i >= 0; i--)
            {
                if (IsHeader(i)) return i;
            }
            
            return -1;
        }

        public void BindHeader(RecyclerView.ViewHolder view, int position)
        {
            // Binds only when the holder is a top-category holder and the position really holds a
            // top category.
            if (!(view is TopCategoryViewHolder header)) return;
            if (!IsHeader(position)) return;
            
            _bindHeaderItem(header, position);
        }

        public bool IsHeader(int itemPosition)
        {
            var item = _getItem(itemPosition);
            // A null item is not an AssetTopCategory, so it counts as not a header.
            return item is AssetTopCategory;
        }

        /// <summary>
        /// Left empty, like OnHeaderRemoved; the interface requires both, and no extra work is done
        /// here.
        /// </summary>
        public void OnHeaderLayout(View headerView)
        {
        }

        public void OnHeaderRemoved(RecyclerView.ViewHolder header)
        {
        }
    }
}
