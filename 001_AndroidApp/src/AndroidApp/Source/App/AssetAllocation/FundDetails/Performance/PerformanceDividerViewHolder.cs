/*
 * Shows a divider row of the fund performance list. The whole inflated view is the divider, so
 * binding only sets its visibility and its accessibility text.
 */
using Android.Views;
using AndroidX.RecyclerView.Widget;
using static Shared.Source.App.AssetAllocation.FundDetails.PerformanceData;

namespace AndroidApp.Source.App.AssetAllocation.FundDetails.Performance
{
    public class PerformanceDividerViewHolder : RecyclerView.ViewHolder
    {
        private readonly View _rootView;

        public static PerformanceDividerViewHolder Inflate(ViewGroup parent)
        {
            var view = LayoutInflater.From(parent.Context)
                .Inflate(Resource.Layout.fund_data_performance_divider_list_item, parent, false);
            return new PerformanceDividerViewHolder(view);
        }

        private PerformanceDividerViewHolder(View itemView) : base(itemView) =>
            _rootView = itemView;
        
        /// <summary>
        /// Items that are not a divider are ignored. Gone also removes the row's space, which is
        /// what the adapter relies on for the final row.
        /// </summary>
        public void BindToItemData(IPerformanceItem data, bool shouldHideDivider = false)
        {
            if (data is not PerformanceDivider item)
            {
                return;
            }

            _rootView.Visibility = shouldHideDivider ? ViewStates.Gone : ViewStates.Visible;
            _rootView.ContentDescription = item.AccessibilityLabel;
        }
    }
}
