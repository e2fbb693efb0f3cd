/*
 * Shows the model makeup ring chart and its key. One RingChartAdapter fills the key list, and the
 * AnimatedRingChart gets data points built from the same top-category source. The key's divider
 * decoration and adapter are created once per holder in the constructor. Each bind gives the
 * adapter new data and updates the chart, either with or without animation.
 */
using AndroidApp.Source.App.Investments;
using AndroidApp.Source.Util;
using AndroidApp.Source.Util.Listeners;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using Android.Views;
using AndroidApp.Source.CustomViews;
using Shared.Source.App.AssetAllocation.ModelMakeup;
using Shared.Source.Util.Extensions;

namespace AndroidApp.Source.App.AssetAllocation.ModelMakeup {
    public class RingChartViewHolder : RecyclerView.ViewHolder {
        private readonly AppCompatTextView _keyTitle;
        private readonly AnimatedRingChart _ringChart;
        private readonly RingChartAdapter _chartAdapter;
        private readonly AndroidX.RecyclerView.Widget.RecyclerView _chartKey;
        private readonly AppCompatButton _seeInvestmentsButton;

        public static RingChartViewHolder Inflate(ViewGroup parent) {
            var view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.model_makeup_ring, parent, false);
            return new RingChartViewHolder(view);
        }

        private RingChartViewHolder(View itemView) : base(itemView) {

            _keyTitle = itemView.FindViewById<AppCompatTextView>(Resource.Id.modelMakeupRingChart_keyTitleText);
            _ringChart = itemView.FindViewById<AnimatedRingChart>(Resource.Id.modelMakeupRingChart_ringChart);
            _chartKey = itemView.FindViewById<AndroidX.RecyclerView.Widget.RecyclerView>(Resource.Id.modelMakeupRingChart_chartKeyRecycler);
            // The decoration is added in the constructor, which runs once per holder, so rebinding
            // does not stack more dividers.
            var dividerDrawable = itemView.Context?.GetDrawable(Resource.Drawable.subcategory_divider);
            var decorator = new DividerItemDecorator(dividerDrawable);
            // If the key recycler is missing, the decoration and adapter are skipped, but the
            // chart is still updated.
            _chartKey?.AddItemDecoration(decorator);
            _chartAdapter = new RingChartAdapter();
        }

        public void BindToItemData(IModelMakeupListItem data, bool dontAnimate) {
            var ringData = data as ModelMakeupRingChart;
            // Items that are not ModelMakeupRingChart are skipped.
            if (ringData == null) return;

            _keyTitle.Let(it => it.Text = ringData.ChartKeyTitle);
            _chartAdapter.SetData(ringData.AssetTopCategories);
            // The adapter is attached again on every bind, after its data has been set.
            _chartKey?.SetAdapter(_chartAdapter);
            UpdateData(ringData.AssetTopCategories, dontAnimate);
        }

        private void UpdateData(global::Shared.Source.Util.IListDataSource<global::Shared.Source.App.AssetAllocation.List.AssetTopCategory> dataSource, bool dontAnimate) {
            // The ring data comes from the same source as the key, so the chart segments and key
            // entries describe the same categories.
            var ringData = RingChartAdapter.BuildRingData(dataSource, _ringChart.Context);
            // When dontAnimate is true, the data points are set directly. When it is false, they
            // are set and animated.
            if (dontAnimate)
            {
                _ringChart?.SetDataPoints(ringData);
            }
            else {
                _ringChart?.SetDataPointsAndAnimate(ringData);
            }
            // The key adapter is refreshed after the chart update so that the list shows the data
            // set on this bind.
            _chartAdapter.NotifyDataSetChanged();
        }
    }
}
