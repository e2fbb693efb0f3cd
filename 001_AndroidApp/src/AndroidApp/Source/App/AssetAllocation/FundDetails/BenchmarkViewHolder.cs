/*
 * Shows one benchmark row in the fund details list. The constructor finds the benchmark text view
 * once, and each bind writes the row's formatted benchmark into it.
 */
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using Android.Views;
using Android.Widget;
using AndroidApp.Source.Util;
using Shared.Source.App.AssetAllocation.FundDetails;

namespace AndroidApp.Source.App.AssetAllocation.FundDetails {
    public class BenchmarkViewHolder : RecyclerView.ViewHolder {
        private readonly AppCompatTextView _benchmarkText;

        public static BenchmarkViewHolder Inflate(ViewGroup parent) {
            var view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.benchmark_list_item, parent, false);
            return new BenchmarkViewHolder(view);
        }

        private BenchmarkViewHolder(View itemView) : base(itemView) {
            _benchmarkText = itemView.FindViewById<AppCompatTextView>(Resource.Id.fundDetails_benchmarkValue);
        }

        public void BindToItemData(IFundDetailsListItem data) {
            // Any item that is not a BenchmarkRow is ignored, so the view keeps whatever text it
            // last showed.
            if (!(data is BenchmarkRow benchmarkRow)) return;

            // The benchmark value is turned into spannable text so that its styling shows in the
            // view.
            _benchmarkText.SetText(benchmarkRow.Benchmark.ToSpannableString(), TextView.BufferType.Spannable);
        }
    }
}
