/*
 * Feeds the model makeup RecyclerView from an IListDataSource. Each item's Type becomes the view
 * type that decides which holder is inflated. When binding an investment, the adapter scans back
 * to the nearest SubCategory to work out the row's index within that group. Ring chart binds
 * animate only the first time. Recycled top-category and investment holders are told to release
 * their resources. GetTopCategoryStickyHeader gives the sticky-header decoration two callbacks
 * that read and bind items from this adapter.
 */
using AndroidApp.Source.App.Investments;
using AndroidX.RecyclerView.Widget;
using Android.Views;
using Android.Widget;
using Shared.Source.App.AssetAllocation.ModelMakeup;
using Shared.Source.Util;
using System;

namespace AndroidApp.Source.App.AssetAllocation.ModelMakeup {
    public class ModelMakeupListAdapter : RecyclerView.Adapter {

        private IListDataSource<IModelMakeupListItem> _items;
        private bool _isOwned = false;
        /// <summary>
        /// Nothing in this class reads or writes this value.
        /// </summary>
        private float _lastScrollX = 0;
        /// <summary>
        /// This turns true after the first ring chart bind and is never reset, not even by
        /// SetItems.
        /// </summary>
        private bool pageHasLoaded;

        /// <summary>
        /// With no data source set, the list shows zero rows.
        /// </summary>
        public override int ItemCount => _items?.ItemCount() ?? 0;

        public void SetItems(IListDataSource<IModelMakeupListItem> items, bool isOwned = false) {
            _items = items;
            _isOwned = isOwned;
            // The whole list is refreshed because the new source and ownership flag can change
            // every row.
            NotifyDataSetChanged();
        }

        public override int GetItemViewType(int position) {
            var item = _items.ItemAtIndex(position);
            // The ItemType enum value is used as the view type. OnCreateViewHolder casts it back.
            return (int) item.Type;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType) {
            var type = (ItemType) viewType;
            switch (type) {
                case ItemType.TopCategory:
                    return InflateTopCategoryViewHolder(parent);
                case ItemType.SubCategory:
                    return SubCategoryViewHolder.Inflate(parent);
                case ItemType.Investment:
                    return InflateInvestmentViewHolder(parent);
                case ItemType.RingChart :
                    return RingChartViewHolder.Inflate(parent);
                default:
                    // Any other ItemType gets no holder.
                    return null;
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position) {
            var item = _items.ItemAtIndex(position);
            switch (holder) {
                case TopCategoryViewHolder tch:
                    tch.BindToItemData(item, _isOwned);
                    break;

                case SubCategoryViewHolder sch:
                    sch.BindToItemData(item);
                    break;

                case InvestmentViewHolder ivh:
                    // -1 means no SubCategory was found above this position.
                    var lastSubCategoryIndex = -1;
                    for (var i = position - 1; i >= 0; i--) {
                        var dataItem = _items.ItemAtIndex(i);
                        if (dataItem is SubCategory) {
                            lastSubCategoryIndex = i;
                            break;
                        }
                    }

                    // Worked example: with a SubCategory at index 3, position 4 gives (4-1)-3 = 0
                    // and position 5 gives 1. With no SubCategory above, the result equals the
                    // position.
                    var investmentIndexWithinCategory = (position - 1) - lastSubCategoryIndex;
                    ivh.BindToItemData(item, investmentIndexWithinCategory, _isOwned);
                    break;
                case RingChartViewHolder rch :
                    // The first ring chart bind passes false and animates. Every later bind passes
                    // true and sets the data without animation.
                    rch.BindToItemData(item, pageHasLoaded);
                    pageHasLoaded = true;
                    break;
            }
        }

        public override void OnViewRecycled(Java.Lang.Object holder) {
            switch (holder) {
                case TopCategoryViewHolder tch:
                    tch.OnViewRecycled();
                    break;
                case InvestmentViewHolder ivh:
                    ivh.OnViewRecycled();
                    break;
            }
            // Holder cleanup runs first, and then the base recycle handling.
            base.OnViewRecycled(holder);
        }

        public TopCategoryStickyHeader GetTopCategoryStickyHeader() {
            // These callbacks read _items when they are called, not when the header is made, so
            // later SetItems calls reach the header.
            return new TopCategoryStickyHeader(BindItem, GetItem);
        }

        private IModelMakeupListItem GetItem(int position) {
            // Returns null when no data source is set.
            return _items?.ItemAtIndex(position);
        }

        /// <summary>
        /// The same TopCategory bind as the list uses is applied here, so the sticky header matches
        /// the in-list header.
        /// </summary>
        private void BindItem(TopCategoryViewHolder holder, int position) {
            var item = _items.ItemAtIndex(position);
            holder?.BindToItemData(item, _isOwned);
        }

        private TopCategoryViewHolder InflateTopCategoryViewHolder(ViewGroup parent) {
            return TopCategoryViewHolder.Inflate(parent);
        }

        private InvestmentViewHolder InflateInvestmentViewHolder(ViewGroup parent) {
            return InvestmentViewHolder.Inflate(parent);
        }
    }
}
