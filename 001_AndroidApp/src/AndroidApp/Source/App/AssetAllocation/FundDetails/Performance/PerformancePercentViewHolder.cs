/*
 * Shows one labelled percentage row of the fund performance list. The constructor caches the
 * title, percent and root views, and each bind fills them from a PerformancePercent.
 */
using Android.Views;
using Android.Widget;
using AndroidApp.Source.Util;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using static Shared.Source.App.AssetAllocation.FundDetails.PerformanceData;

namespace AndroidApp.Source.App.AssetAllocation.FundDetails.Performance
{
    public class PerformancePercentViewHolder : RecyclerView.ViewHolder
    {
        private readonly AppCompatTextView _title;
        private readonly AppCompatTextView _percent;
        private readonly View _rootView;

        public static PerformancePercentViewHolder Inflate(ViewGroup parent)
        {
            var view = LayoutInflater.From(parent.Context)
                .Inflate(Resource.Layout.fund_data_performance_percent_list_item, parent, false);
            return new PerformancePercentViewHolder(view);
        }

        private PerformancePercentViewHolder(View itemView) : base(itemView)
        {
            _title = itemView.FindViewById<AppCompatTextView>(Resource.Id.title);
            _percent = itemView.FindViewById<AppCompatTextView>(Resource.Id.percent);
            _rootView = itemView;
        }
        
        /// <summary>
        /// Other item types are ignored, and the row keeps its previous contents.
        /// </summary>
        public void BindToItemData(IPerformanceItem data)
        {
            if (data is not PerformancePercent item)
            {
                return;
            }
            
            _title.Text = item.Title;
            // The percent is set as spannable text with a Spannable buffer, so the TextView keeps
            // any styling spans it carries.
            _percent.SetText(item.Percent.ToSpannableString(), TextView.BufferType.Spannable);
            _rootView.ContentDescription = item.AccessibilityLabel;
        }
    }
}
