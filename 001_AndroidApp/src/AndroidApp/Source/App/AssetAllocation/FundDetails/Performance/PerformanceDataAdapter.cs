/*
 * Lists a fund's performance rows in a RecyclerView. SetItems swaps the list, GetItemViewType maps
 * each item's runtime type to a row kind, OnCreateViewHolder builds the matching holder, and
 * OnBindViewHolder hands the item to that holder. Title, percent and divider items each have their
 * own holder.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using static Shared.Source.App.AssetAllocation.FundDetails.PerformanceData;

namespace AndroidApp.Source.App.AssetAllocation.FundDetails.Performance
{
    public class PerformanceDataAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Stays 0 until SetItems supplies a list, so RecyclerView asks for no rows while the data
        /// is null.
        /// </summary>
        public override int ItemCount => _data?.Count ?? 0;

        private List<IPerformanceItem> _data;

        public void SetItems(List<IPerformanceItem> data)
        {
            _data = data;
            NotifyDataSetChanged();
        }

        public override int GetItemViewType(int position)
        {
            // ElementAtOrDefault returns null past the end, and null matches none of the patterns,
            // so it falls to Default.
            var item = _data.ElementAtOrDefault(position);

            return item switch
            {
                PerformanceTitle _ => (int) ItemViewType.Title,
                PerformancePercent _ => (int) ItemViewType.Percent,
                PerformanceDivider _ => (int) ItemViewType.Divider,
                _ => (int) ItemViewType.Default
            };
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var data = _data.ElementAtOrDefault(position);
            switch (holder)
            {
                case PerformanceTitleViewHolder titleHolder:
                    titleHolder.BindToItemData(data);
                    break;
                case PerformancePercentViewHolder percentHolder:
                    percentHolder.BindToItemData(data);
                    break;
                case PerformanceDividerViewHolder dividerHolder:
                    // A divider shows between rows but is hidden at the last position. With 4
                    // items, position 3 gets shouldHideDivider set to true.
                    var showDivider = position < _data.Count - 1;
                    dividerHolder.BindToItemData(data, !showDivider);
                    break;
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            return (ItemViewType) viewType switch
            {
                ItemViewType.Title => PerformanceTitleViewHolder.Inflate(parent),
                ItemViewType.Percent => PerformancePercentViewHolder.Inflate(parent),
                ItemViewType.Divider => PerformanceDividerViewHolder.Inflate(parent)
            };
        }
        
        private enum ItemViewType
        {
            Default,
            Title,
            Percent,
            Divider
        }
    }
}
