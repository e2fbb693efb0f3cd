/*
 * Drives the current-investments RecyclerView from a ListState. State decides which rows exist,
 * GetItemCount and GetItemViewType turn a position into a row kind, and OnCreateViewHolder maps
 * each kind to its holder. OnBindViewHolder fills only the rows of the Default state. In Default,
 * positions 0 and 1 are the ring chart and the why-mix-matters button, position p from 2 on shows
 * item p - 2, and an all-funds button may end the list. The view model's loading and error streams
 * change State through subscriptions held in a CompositeDisposable.
 */
using System;
using System.Reactive.Disposables;
using Android.Views;
using AndroidApp.Source.Util;
using AndroidX.RecyclerView.Widget;
using Shared.Source.App.AssetAllocation;
using Shared.Source.Util;
using Shared.Source.Util.Extensions;
using static AndroidX.RecyclerView.Widget.RecyclerView;

namespace AndroidApp.Source.App.AssetAllocation.CurrentInvestmentsList
{
    public class InvestmentsListAdapter : Adapter
    {
        /// <summary>
        /// Every assignment refreshes the whole list, even one that sets the same value, because
        /// the row count and every row kind depend on the state.
        /// </summary>
        public ListState State
        {
            get => _state;
            set
            {
                _state = value;
                NotifyDataSetChanged();
            }
        }

        private readonly CurrentInvestmentsViewModel _viewModel;
        private ListState _state = ListState.Loading;
        /// <summary>
        /// Read once when the adapter is created. In Default it adds one trailing row to the count
        /// and claims the last position.
        /// </summary>
        private readonly bool _showAllFundsButton = CurrentInvestmentsViewModel.ShouldDisplaySeeAllFundsButton;
        private IListDataSource<global::Shared.Source.App.AssetAllocation.List.IAssetListItem> _items;
        private CompositeDisposable _disposable = new();

        /// <summary>
        /// Subscribes right away, so the adapter has to be disposed for these subscriptions to the
        /// view model to end.
        /// </summary>
        public InvestmentsListAdapter(CurrentInvestmentsViewModel viewModel,
            ListState state = ListState.Loading)
        {
            _viewModel = viewModel;
            _state = state;
            
            _viewModel.ShowLoadingIndicatorEvent
                .ObserveOnCurrentThread()
                .SafeSubscribe(ShowLoadingSpinner)
                .AddToCompositeDisposable(_disposable);
            
            // Each error value is turned into a ListState by ConvertTo and replaces the current
            // state, which rebuilds the list.
            _viewModel.Error
                .ObserveOnCurrentThread()
                .SafeSubscribe(x => State = x.ConvertTo())
                .AddToCompositeDisposable(_disposable);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Clearing disposes the subscriptions, so later view-model events no longer change
            // this adapter's state.
            _disposable.Clear();
        }

        /// <summary>
        /// Swapping the source refreshes every row but leaves State unchanged, and item rows appear
        /// only while State is Default.
        /// </summary>
        public void SetItems(IListDataSource<global::Shared.Source.App.AssetAllocation.List.IAssetListItem> items)
        {
            _items = items;
            NotifyDataSetChanged();
        }

        /// <summary>
        /// The header is given the adapter's own bind and lookup methods, so it uses the same
        /// position - 2 offset as the list.
        /// </summary>
        public TopCategoryStickyHeader GetTopCategoryStickyHeader()
        {
            return new(BindItem, GetItem);
        }

        /// <summary>
        /// In Empty, position 0 is the empty row and position 1 the mix-matters button, which
        /// matches the count of 2.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            return State switch
            {
                ListState.Empty => position == 0 ? (int) ItemViewType.Empty : (int) ItemViewType.MixMattersButton,
                ListState.Error => (int) ItemViewType.Error,
                ListState.Loading => (int) ItemViewType.Loading,
                ListState.Default => GetDefaultItemViewType(position),
                _ => (int) ItemViewType.Default
            };
        }

        private int GetDefaultItemViewType(int position)
        {
            if (position == 0)
            {
                return (int) ItemViewType.RingChart;
            }

            if (position == 1)
            {
                return (int) ItemViewType.MixMattersButton;
            }

            // Checked before the item lookup because the last position has no item behind it. With
            // 5 items and the button the count is 8, so position 7 is the button.
            if (_showAllFundsButton && position == GetItemCount() - 1)
            {
                return (int) ItemViewType.AllFundsButton;
            }
                
            // Positions from 2 on map back to item index position - 2, so position 2 reads item 0.
            var item = _items.ItemAtIndex(position - 2);
            var itemType = item.Type switch
            {
                global::Shared.Source.App.AssetAllocation.List.ItemType.TopCategory => ItemViewType.TopCategory,
                global::Shared.Source.App.AssetAllocation.List.ItemType.SubCategory => ItemViewType.SubCategory,
                global::Shared.Source.App.AssetAllocation.List.ItemType.Asset => ItemViewType.Asset,
                global::Shared.Source.App.AssetAllocation.List.ItemType.AssetDisclaimer => ItemViewType.Disclaimer,
                _ => ItemViewType.Default
            };
            return (int) itemType;
        }

        /// <summary>
        /// MixMattersButton is created in both the Default and Empty states, and the flag tells the
        /// holder whether the list is in Default. Unknown kinds produce null.
        /// </summary>
        public override ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType) => (ItemViewType) viewType switch
        {
            ItemViewType.RingChart => RingChartViewHolder.Inflate(parent, _viewModel),
            ItemViewType.TopCategory => TopCategoryViewHolder.Inflate(parent),
            ItemViewType.SubCategory => SubCategoryViewHolder.Inflate(parent),
            ItemViewType.Asset => AssetViewHolder.Inflate(parent),
            ItemViewType.Disclaimer => DisclaimerViewHolder.Inflate(parent),
            ItemViewType.MixMattersButton => WhyMixMattersViewHolder.Inflate(parent, _viewModel, State == ListState.Default),
            ItemViewType.AllFundsButton => SeeAllFundsViewHolder.Inflate(parent, _viewModel),
            ItemViewType.Loading => LoadingViewHolder.Inflate(parent, _viewModel),
            ItemViewType.Error => ErrorViewHolder.Inflate(parent, _viewModel),
            ItemViewType.Empty => EmptyViewHolder.Inflate(parent, _viewModel),
            _ => null
        };


        public override void OnBindViewHolder(ViewHolder holder, int position)
        {
            // Only Default rows carry item data. Loading, error and empty rows are filled when
            // they are created.
            if (State != ListState.Default)
            {
                return;
            }

            (holder as RingChartViewHolder)?.BindToViewModel(_viewModel);
            
            // Positions 0 and 1 have no item behind them, so the method stops before the position
            // - 2 lookup.
            if (position < 2)
            {
                return;
            }
                
            // The trailing all-funds button has no item either.
            if (_showAllFundsButton && position >= GetItemCount() - 1)
            {
                return;
            }

            var item = _items.ItemAtIndex(position - 2);
            var nextItem = _items.ItemAtIndex(position - 1);
            // A shadow marks the end of a group: an asset or disclaimer whose following item
            // (index position - 1) is a top category. With items [Top, Asset, Top], position 3
            // reads the Asset at index 1 and the Top at index 2, so that row gets a shadow.
            var shouldShowShadow =
                (item is global::Shared.Source.App.AssetAllocation.List.AssetDisclaimer ||
                 item is global::Shared.Source.App.AssetAllocation.List.Asset) &&
                nextItem is global::Shared.Source.App.AssetAllocation.List.AssetTopCategory;
                
            // Each holder checks the item's type itself, so a mismatch leaves the row as it was.
            switch (holder)
            {
                case TopCategoryViewHolder topCategoryHolder:
                    topCategoryHolder.BindToItemData(item);
                    break;
                case SubCategoryViewHolder subCategoryHolder:
                    subCategoryHolder.BindToItemData(item);
                    break;
                case AssetViewHolder assetHolder:
                    assetHolder.BindToItemData(item, shouldShowShadow);
                    break;
                case DisclaimerViewHolder disclaimerHolder:
                    disclaimerHolder.BindToItemData(item, shouldShowShadow);
                    break;
            }
        }

        /// <summary>
        /// Only ring chart holders get a notice, and it comes before the base recycle handling
        /// runs.
        /// </summary>
        public override void OnViewRecycled(Java.Lang.Object holder)
        {
            if (holder is RingChartViewHolder viewHolder)
            {
                viewHolder.OnViewRecycled();
            }

            base.OnViewRecycled(holder);
        }

        public override int ItemCount => GetItemCount();

        /// <summary>
        /// In Default the count is the item count plus 2 fixed rows, plus 1 more with the all-funds
        /// button, so 5 items give 8. With no items set, the null-conditional sum falls back to 0.
        /// Empty has 2 rows, and Loading and Error have 1.
        /// </summary>
        private int GetItemCount()
        {
            return State switch
            {
                ListState.Default => _items?.ItemCount() + (_showAllFundsButton ? 3 : 2) ?? 0,
                ListState.Empty => 2,
                _ => 1
            };
        }

        /// <summary>
        /// Returns null when no items are set; otherwise it uses the same position - 2 offset as
        /// binding.
        /// </summary>
        private global::Shared.Source.App.AssetAllocation.List.IAssetListItem GetItem(int position)
        {
            return _items?.ItemAtIndex(position - 2);
        }
        
        private void BindItem(TopCategoryViewHolder holder, int position)
        {
            var item = _items.ItemAtIndex(position - 2);
            holder?.BindToItemData(item);
        }

        /// <summary>
        /// Only a true value changes the state. A hide signal leaves State as it is, so something
        /// else has to move the list out of Loading.
        /// </summary>
        private void ShowLoadingSpinner(bool show)
        {
            if (show)
            {
                State = ListState.Loading;
            }
        }

        /// <summary>
        /// Default shows the data rows, and each of the other states replaces them with fixed rows.
        /// </summary>
        public enum ListState
        {
            Default,
            Loading,
            Empty,
            Error
        }
        
        /// <summary>
        /// The values go to RecyclerView as ints, and each distinct value gets its own pool of
        /// reusable holders.
        /// </summary>
        private enum ItemViewType
        {
            Default,
            RingChart,
            MixMattersButton,
            TopCategory,
            SubCategory,
            Asset,
            Disclaimer,
            AllFundsButton,
            Loading,
            Empty,
            Error
        }
    }
}
