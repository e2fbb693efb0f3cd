/*
 * Gives StickyHeaderItemDecoration the rules for pinning top-category rows. An item is a header
 * when _getItem returns a TopCategory, and the header of any row is the nearest such item at or
 * above it. Binding is handed to the owner's delegate, and a header that is removed releases its
 * column subscriptions. List items are read only through _getItem, so the header follows whatever
 * list that delegate currently exposes.
 */
using System;
using System.Reactive.Linq;
using Android.Views;
using Android.Widget;
using AndroidApp.Source.CustomViews;
using AndroidX.RecyclerView.Widget;
using Shared.Source.App.AssetAllocation.AllFundsList;
using Shared.Source.Util.Extensions;

namespace AndroidApp.Source.App.AssetAllocation.AllFundsList
{
    public class TopCategoryStickyHeader : Java.Lang.Object, StickyHeaderItemDecoration.IStickyHeader
    {
        private readonly Action<TopCategoryViewHolder, int> _bindHeaderItem;
        private readonly Func<int, IAllFundsListItem> _getItem;
        private readonly IObservable<int> _scrollPosition;

        public TopCategoryStickyHeader(
            Action<TopCategoryViewHolder, int> bindHeaderItem,
            Func<int, IAllFundsListItem> getItem,
            IObservable<int> scrollPosition)
        {
            _bindHeaderItem = bindHeaderItem;
            _getItem = getItem;
            _scrollPosition = scrollPosition;
        }

        public int GetHeaderPositionForItem(int itemPosition)
        {
            // Walks upward from the item itself. With top categories at 0 and 4, item 7 yields 4
            // and item 3 yields 0; -1 comes back when none is found.
            for (var i = itemPosition; i >= 0; i--)
            {
                if (IsHeader(i)) return i;
            }

            return -1;
        }

        public void BindHeader(RecyclerView.ViewHolder view, int position)
        {
            if (!(view is TopCategoryViewHolder header)) return;
            // Only a TopCategoryViewHolder at a header position is bound; anything else is left
            // untouched.
            if (!IsHeader(position)) return;

            _bindHeaderItem(header, position);
        }

        public bool IsHeader(int itemPosition)
        {
            return _getItem(itemPosition) is TopCategory;
        }

        // The sticky header is drawn outside the list, so it takes the list's current horizontal scroll on each layout.
        public void OnHeaderLayout(View headerView)
        {
            var scrollView = headerView.FindViewById<HorizontalScrollView>(Resource.Id.scroll_view);
            // Take(1) uses a single delivered value and then ends, so repeated layouts do not pile
            // up subscriptions. A header layout without the scroll view does nothing.
            _scrollPosition.Take(1).SafeSubscribe(x => scrollView?.ScrollTo(x, 0));
        }

        public void OnHeaderRemoved(RecyclerView.ViewHolder header)
        {
            (header as TopCategoryViewHolder)?.OnViewRecycled();
        }
    }
}
