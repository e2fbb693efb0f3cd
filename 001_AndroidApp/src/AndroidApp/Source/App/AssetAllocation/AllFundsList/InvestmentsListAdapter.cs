/*
 * Adapts a flat list of all-funds items into three kinds of rows and drives one shared horizontal
 * scroll offset that those rows follow. The touch handlers turn finger movement into an offset,
 * keep it within the scrollable width, and push it through _horizontalScroll. Top-category and
 * investment holders receive that stream when they are bound. A top-category row, once laid out,
 * measures the scrollable width and publishes its column widths. Investment rows take those widths
 * once when they are created, so their cells line up under the headers.
 */
using System.Collections.Generic;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Shared.Source.App.AssetAllocation.AllFundsList;
using Shared.Source.Util;
using Shared.Source.Util.Extensions;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using static Android.Views.View;
using static Shared.Source.App.AssetAllocation.AllFundsList.TopCategory;

namespace AndroidApp.Source.App.AssetAllocation.AllFundsList
{
    public class InvestmentsListAdapter: RecyclerView.Adapter
    {
        /// <summary>
        /// Null until SetItems is called; ItemCount treats that as an empty list.
        /// </summary>
        private IListDataSource<IAllFundsListItem> _items;
        private float _horizontalScrollPosition;
        private float _lastScrollX;
        private int _totalScrollWidth;
        /// <summary>
        /// Replays the last published widths, so investment holders created after measurement still
        /// receive them.
        /// </summary>
        private readonly ReplaySubject<List<(ColumnType, int)>> _columnWidths = new ReplaySubject<List<(ColumnType, int)>>(1);
        /// <summary>
        /// Starts at 0 and hands the current offset to each new subscriber, so a freshly bound row
        /// opens at the same scroll position as the rows already on screen.
        /// </summary>
        private readonly BehaviorSubject<int> _horizontalScroll = new BehaviorSubject<int>(0);

        public override int ItemCount => _items?.ItemCount() ?? 0;

        public void SetItems(IListDataSource<IAllFundsListItem> items)
        {
            _items = items;
            NotifyDataSetChanged();
        }

        public TopCategoryStickyHeader GetTopCategoryStickyHeader()
        {
            return new TopCategoryStickyHeader(
                BindItem,
                GetItem,
                _horizontalScroll);
        }

        public bool HandleInterceptTouchEvent(View v, MotionEvent e)
        {
            // A Down only records the starting X and is not claimed; each Move returns true, so it
            // is handled as a horizontal scroll.
            if (e.Action == MotionEventActions.Down)
            {
                StartHorizontalScroll(e.RawX);
            }

            return e.Action == MotionEventActions.Move;
        }
        
        public bool HandleTouchEvent(View v, MotionEvent e)
        {
            if (e.Action == MotionEventActions.Move)
            {
                UpdateHorizontalScroll(e.RawX);
            }
            
            // Always false, so the event is never reported as consumed here.
            return false;
        }

        public override int GetItemViewType(int position)
        {
            var item = _items.ItemAtIndex(position);
            // The item's Type enum value serves as the view type, and OnCreateViewHolder casts it
            // back to ItemType.
            return (int) item.Type;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            return (ItemType) viewType switch
            {
                ItemType.TopCategory => InflateTopCategoryViewHolder(parent),
                ItemType.SubCategory => SubCategoryViewHolder.Inflate(parent),
                ItemType.Investment => InflateInvestmentViewHolder(parent),
                _ => null
            };
        }
        
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var item = _items.ItemAtIndex(position);

            switch (holder)
            {
                case TopCategoryViewHolder vh:
                    vh.BindToItemData(item, _horizontalScroll);
                    break;
                case SubCategoryViewHolder vh:
                    vh.BindToItemData(item);
                    break;
                case InvestmentViewHolder vh:
                    vh.BindToItemData(item, _horizontalScroll, position);
                    break;
            }
        }

        public override void OnViewRecycled(Java.Lang.Object holder)
        {
            // Only top-category and investment holders subscribe to the scroll offset, so only
            // they are told to release their subscriptions.
            switch (holder)
            {
                case TopCategoryViewHolder vh:
                    vh.OnViewRecycled();
                    break;
                case InvestmentViewHolder vh:
                    vh.OnViewRecycled();
                    break;
            }

            base.OnViewRecycled(holder);
        }

        private void StartHorizontalScroll(float startX)
        {
            _lastScrollX = startX;
        }

        private void UpdateHorizontalScroll(float newX)
        {
            // Raw screen X is used, so the offset follows the finger whichever row it is over.
            // Example: last X 500 and new X 470 give a diff of 30, moving the offset from 100 to
            // 130; a finger moving left increases the offset.
            var diff = _lastScrollX - newX;
            _lastScrollX = newX;
            _horizontalScrollPosition += diff;
            // Limit bounds the offset to 0 through _totalScrollWidth, so rows cannot scroll past
            // either end.
            _horizontalScrollPosition = _horizontalScrollPosition.Limit(0, _totalScrollWidth) ;
            _horizontalScroll.OnNext((int) _horizontalScrollPosition);
        }
        
        private TopCategoryViewHolder InflateTopCategoryViewHolder(ViewGroup parent)
        {
            var vh = TopCategoryViewHolder.Inflate(parent);
            // Posted so that the widths are read after layout; before layout they are 0.
            vh.ItemView.Post(() =>
            {
                var container = vh.ItemView.FindViewById<HorizontalScrollView>(Resource.Id.scroll_view);
                var row = vh.ItemView.FindViewById<LinearLayout>(Resource.Id.column_headers);
                    
                // The scrollable width is the row width, minus the visible container width, plus
                // the container's horizontal padding. Example: a row of 1200, a container of 400
                // and padding of 16 and 16 give 832.
                _totalScrollWidth = row.Width;
                _totalScrollWidth -= container.Width;
                _totalScrollWidth += container.PaddingStart + container.PaddingEnd;

                _columnWidths.OnNext(vh.GetColumnWidths());
            });

            return vh;
        }

        private InvestmentViewHolder InflateInvestmentViewHolder(ViewGroup parent)
        {
            var vh = InvestmentViewHolder.Inflate(parent);
            // Take(1) gives each investment holder a single width list, either the latest one
            // replayed or the first one published, and then the subscription ends.
            _columnWidths.Take(1)
                .ObserveOnCurrentThread()
                .SafeSubscribe(vh.SetColumnWidths);

            return vh;
        }

        private IAllFundsListItem GetItem(int position)
        {
            // Returns null when no items have been set.
            return _items?.ItemAtIndex(position);
        }

        private void BindItem(TopCategoryViewHolder holder, int position)
        {
            var item = _items.ItemAtIndex(position);
            holder?.BindToItemData(item, _horizontalScroll);
        }
    }
}
