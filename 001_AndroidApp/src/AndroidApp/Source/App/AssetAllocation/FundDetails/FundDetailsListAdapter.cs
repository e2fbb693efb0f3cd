/*
 * Feeds the fund-details RecyclerView from one of four list states. In Loading, Empty and Error
 * the list has a single placeholder row. In Default it has one row per item in the data source
 * given to SetItems. Each position's ItemType is mapped to a private ItemViewType number,
 * OnCreateViewHolder turns that number into a matching holder, and OnBindViewHolder hands the item
 * to that holder by matching on the holder's class. The constructor subscribes to the view model's
 * Loading stream so that a true value puts the list back into its loading placeholder, and Dispose
 * ends that subscription.
 */
using System;
using System.Reactive.Disposables;
using Android.Runtime;
using Android.Views;
using AndroidApp.Source.App.AssetAllocation.CurrentInvestmentsList;
using AndroidX.RecyclerView.Widget;
using Shared.Source.App.AssetAllocation;
using Shared.Source.App.AssetAllocation.FundDetails;
using Shared.Source.Util;
using Shared.Source.Util.Extensions;
using AndroidX.Fragment.App;

// ReSharper disable VirtualMemberCallInConstructor
// ReSharper disable ConvertSwitchStatementToSwitchExpression

namespace AndroidApp.Source.App.AssetAllocation.FundDetails
{
    public class FundDetailsListAdapter : RecyclerView.Adapter
    {
        public enum ListState
        {
            Default,
            Loading,
            Empty,
            Error
        }

        /// <summary>
        /// Holds the Loading subscription made in the constructor so that Dispose can end it.
        /// </summary>
        private CompositeDisposable _disposable = new CompositeDisposable();
        private readonly FundDetailsViewModel _viewModel;
        private IListDataSource<IFundDetailsListItem> _items;
        /// <summary>
        /// The constructor overwrites this with its state argument, which itself defaults to
        /// Loading.
        /// </summary>
        private FundDetailsListAdapter.ListState _state = ListState.Loading;
        /// <summary>
        /// Passed only to PerformanceViewHolder, whose tab pager needs it to host fragments.
        /// </summary>
        private FragmentManager _fragmentManager;

        /// <summary>
        /// Every set redraws the whole list, because both the row count and each row's view type
        /// depend on the state.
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

        /// <summary>
        /// Routed through GetItemCount so that the count follows State rather than the raw item
        /// list.
        /// </summary>
        public override int ItemCount => GetItemCount();

        public FundDetailsListAdapter(FundDetailsViewModel viewModel, FragmentManager fragmentManager, ListState state = ListState.Loading)
        {
            _viewModel = viewModel;
            _state = state;
            _fragmentManager = fragmentManager;
            // Each value from the view model's Loading stream goes to ShowLoadingSpinner, and the
            // subscription is added to _disposable.
            viewModel.Loading.ObserveOnCurrentThread().SafeSubscribe(ShowLoadingSpinner).AddToCompositeDisposable(_disposable);

        }
        /// <summary>
        /// After the subscriptions are cleared, later Loading values no longer change State.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            _disposable.Clear();
        }
        
        /// <summary>
        /// The State setter already redraws before _items is replaced, so the list is redrawn
        /// twice. If _items was still null at that first redraw, GetItemCount returns 0 and no item
        /// is read.
        /// </summary>
        public void SetItems(IListDataSource<IFundDetailsListItem> items)
        {
            State = ListState.Default;
            _items = items;
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Outside Default, GetItemCount returns 1, so the single placeholder row gets the view
        /// type of the current state.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            switch (State)
            {
                case ListState.Empty:
                    return (int)ItemViewType.Empty;
                case ListState.Error:
                    return (int)ItemViewType.Error;
                case ListState.Loading:
                    return (int)ItemViewType.Loading;
                case ListState.Default:
                    return GetDefaultItemViewType(position);
                default:
                    return (int)ItemViewType.Default;
            }
        }

        /// <summary>
        /// Reached only in Default. If _items is null there, the count is 0 and no position is
        /// requested. An ItemType with no case here becomes Default, which gets a DummyViewHolder
        /// that is never bound.
        /// </summary>
        private int GetDefaultItemViewType(int position)
        {
            var item = _items.ItemAtIndex(position);
            ItemViewType itemViewType;
            switch (item.Type)
            {
                case ItemType.BenchmarkRow:
                    itemViewType = ItemViewType.BenchmarkRow;
                    break;
                case ItemType.CompanyStockPriceRow:
                    itemViewType = ItemViewType.CompanyStockPriceRow;
                    break;
                case ItemType.DisclaimersRow:
                    itemViewType = ItemViewType.DisclaimersRow;
                    break;
                case ItemType.ExpenseRatioRow:
                    itemViewType = ItemViewType.ExpenseRatioRow;
                    break;
                case ItemType.FundDescription:
                    itemViewType = ItemViewType.FundDescription;
                    break;
                case ItemType.LinksRow:
                    itemViewType = ItemViewType.LinksRow;
                    break;
                case ItemType.ModelRebalanceRow:
                    itemViewType = ItemViewType.ModelRebalanceRow;
                    break;
                case ItemType.ModelRingChart:
                    itemViewType = ItemViewType.ModelRingChartRow;
                    break;
                case ItemType.MorningStarRow:
                    itemViewType = ItemViewType.MorningStarRow;
                    break;
                case ItemType.PerformanceData:
                    itemViewType = ItemViewType.PerformanceData;
                    break;
                case ItemType.PriceRow:
                    itemViewType = ItemViewType.PriceRow;
                    break;
                case ItemType.SharesRow:
                    itemViewType = ItemViewType.SharesRow;
                    break;
                default:
                    itemViewType = ItemViewType.Default;
                    break;
            }
            return (int)itemViewType;
        }

        /// <summary>
        /// The viewType numbers come from GetItemViewType. Placeholder states and unmapped items
        /// all use DummyViewHolder, and a number outside the enum throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            switch ((ItemViewType)viewType)
            {
                case ItemViewType.MorningStarRow:
                    return MorningStarViewHolder.Inflate(parent);
                case ItemViewType.DisclaimersRow:
                    return DisclaimerViewHolder.Inflate(parent);
                case ItemViewType.LinksRow:
                    return FundDetailLinksViewHolder.Inflate(parent);
                case ItemViewType.FundDescription:
                    return DescriptionViewHolder.Inflate(parent);
                case ItemViewType.BenchmarkRow:
                    return BenchmarkViewHolder.Inflate(parent);
                case ItemViewType.ExpenseRatioRow:
                    return ExpenseRatioViewHolder.Inflate(parent);
                case ItemViewType.PriceRow:
                    return PriceViewHolder.Inflate(parent);
                case ItemViewType.CompanyStockPriceRow:
                    return CompanyStockPriceViewHolder.Inflate(parent);
                case ItemViewType.SharesRow:
                    return SharesViewHolder.Inflate(parent);
                case ItemViewType.PerformanceData:
                    return PerformanceViewHolder.Inflate(parent, _fragmentManager);
                case ItemViewType.ModelRebalanceRow:
                    return ModelRebalanceViewHolder.Inflate(parent);
                case ItemViewType.ModelRingChartRow:
                    return ModelRingChartViewHolder.Inflate(parent);
                case ItemViewType.Default:
                    return DummyViewHolder.Inflate(parent);
                case ItemViewType.Empty:
                    return DummyViewHolder.Inflate(parent);
                case ItemViewType.Error:
                    return DummyViewHolder.Inflate(parent);
                case ItemViewType.Loading:
                    return DummyViewHolder.Inflate(parent);
                default:
                    throw new ArgumentOutOfRangeException(nameof(viewType), viewType, null);
            }
        }

        /// <summary>
        /// Placeholder rows are never bound, because only the Default state reads an item.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if (State == ListState.Default)
            {
                var item = _items.ItemAtIndex(position);
                // Holders that match no case, such as DummyViewHolder, are skipped. Each holder
                // shown here returns early when it is given an item of another type.
                switch (holder)
                {
                    case MorningStarViewHolder morningStarViewHolder:
                        morningStarViewHolder.BindToItemData(item);
                        break;
                    case DisclaimerViewHolder disclaimerViewHolder:
                        disclaimerViewHolder.BindToItemData(item);
                        break;
                    case FundDetailLinksViewHolder fundDetailLinksViewHolder:
                        fundDetailLinksViewHolder.BindToItemData(item);
                        break;
                    case DescriptionViewHolder descriptionViewHolder:
                        descriptionViewHolder.BindToItemData(item);
                        break;
                    case BenchmarkViewHolder benchmarkViewHolder:
                        benchmarkViewHolder.BindToItemData(item);
                        break;
                    case ExpenseRatioViewHolder expenseRatioViewHolder:
                        expenseRatioViewHolder.BindToItemData(item);
                        break;
                    case PriceViewHolder priceViewHolder:
                        priceViewHolder.BindToItemData(item);
                        break;
                    case SharesViewHolder sharesViewHolder:
                        sharesViewHolder.BindToItemData(item);
                        break;
                    case PerformanceViewHolder performanceViewHolder:
                        performanceViewHolder.BindToItemData(item);
                        break;
                    case ModelRebalanceViewHolder modelRebalanceViewHolder:
                        modelRebalanceViewHolder.BindToItemData(item);
                        break;
                    case ModelRingChartViewHolder chartViewHolder:
                        chartViewHolder.BindToItemData(item);
                        break;
                    case CompanyStockPriceViewHolder companyStockPriceViewHolder:
                        companyStockPriceViewHolder.BindToItemData(item);
                        break;
                }
            }
        }

        /// <summary>
        /// A RingChartViewHolder gets its own OnViewRecycled call before the base recycling runs.
        /// </summary>
        public override void OnViewRecycled(Java.Lang.Object holder)
        {
            if (holder is RingChartViewHolder ringChartViewHolder)
            {
                ringChartViewHolder.OnViewRecycled();
            }
            base.OnViewRecycled(holder);
        }

        /// <summary>
        /// For example, Error gives 1 row whatever _items holds. Default with 12 items gives 12,
        /// and Default with null items gives 0.
        /// </summary>
        private int GetItemCount()
        {
            switch (State)
            {
                case ListState.Default:
                    return _items?.ItemCount() ?? 0;
                case ListState.Empty:
                case ListState.Error:
                case ListState.Loading:
                    return 1;
                default:
                    return 1;
            }
        }

        private IFundDetailsListItem GetItem(int position)
            => _items?.ItemAtIndex(position);

        /// <summary>
        /// Only true changes State. A false value leaves the list as it is, so the list leaves
        /// Loading only through SetItems or a direct State set.
        /// </summary>
        private void ShowLoadingSpinner(bool show)
        {
            if (show)
            {
                State = ListState.Loading;
            }
        }
        
        /// <summary>
        /// These numbers are the viewType values that RecyclerView passes back to
        /// OnCreateViewHolder and uses to pool holders, so each kind of holder needs a distinct
        /// value.
        /// </summary>
        private enum ItemViewType
        {
            Default =  0,
            BenchmarkRow = 1,
            CategoriesRow = 2,
            CompanyStockPriceRow = 3,
            DisclaimersRow = 4,
            ExpenseRatioRow = 5,
            FundDescription = 6,
            FundName = 7,
            LinksRow = 8,
            ModelRebalanceRow = 9,
            ModelRingChartRow = 10,
            MorningStarRow = 11,
            OwnershipRow = 12,
            PerformanceData = 13,
            PriceRow = 14,
            SharesRow = 15,
            Loading = 16,
            Empty = 17,
            Error = 18,
        }
    }
}
