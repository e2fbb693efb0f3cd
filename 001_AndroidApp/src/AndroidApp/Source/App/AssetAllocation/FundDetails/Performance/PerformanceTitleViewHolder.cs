/*
 * Shows the heading row of the fund performance list, with a title and an as-of date. The
 * constructor caches both text views and the root view.
 */
using Android.Views;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using static Shared.Source.App.AssetAllocation.FundDetails.PerformanceData;

namespace AndroidApp.Source.App.AssetAllocation.FundDetails.Performance
{
    public class PerformanceTitleViewHolder : RecyclerView.ViewHolder
    {
        private readonly AppCompatTextView _title;
        private readonly AppCompatTextView _asOfDate;
        private readonly View _rootView;

        public static PerformanceTitleViewHolder Inflate(ViewGroup parent)
        {
            var view = LayoutInflater.From(parent.Context)
                .Inflate(Resource.Layout.fund_data_performance_title_list_item, parent, false);
            return new PerformanceTitleViewHolder(view);
        }

        private PerformanceTitleViewHolder(View itemView) : base(itemView)
        {
            _rootView = itemView;
            _title = itemView.FindViewById<AppCompatTextView>(Resource.Id.title);
            _asOfDate = itemView.FindViewById<AppCompatTextView>(Resource.Id.asOfDate);
        }
        
        /// <summary>
        /// Items that are not a title are ignored. The accessibility label is set on the root view,
        /// so it applies to the whole row.
        /// </summary>
        public void BindToItemData(IPerformanceItem data)
        {
            if (data is not PerformanceTitle item)
            {
                return;
            }
            
            _title.Text = item.Title;
            _asOfDate.Text = item.AsOfDate;
            _rootView.ContentDescription = item.AccessibilityLabel;
        }
    }
}
