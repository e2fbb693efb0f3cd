/*
 * Shows asset categories as an animated ring chart, with a key list and an optional button. The
 * constructor finds the views, adds a divider decoration to the key list, and creates one
 * RingChartAdapter that is reused on every bind. BindToItemData sets the button's text, label,
 * visibility and click action and the key title. It then gives AssetTopCategories both to the key
 * adapter and, through UpdateData, to the chart, so the chart and its key show the same
 * categories.
 */
using Android.Runtime;
using Android.Views;
using AndroidApp.Source.App.Investments;
using AndroidApp.Source.CustomViews;
using AndroidApp.Source.Util;
using AndroidApp.Source.Util.Listeners;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using Shared.Source.App.AssetAllocation.FundDetails;
using Shared.Source.App.AssetAllocation.List;
using Shared.Source.Util;
using Shared.Source.Util.Extensions;

namespace AndroidApp.Source.App.AssetAllocation.FundDetails
{
    public class ModelRingChartViewHolder : RecyclerView.ViewHolder
    {
        private readonly AppCompatTextView _keyTitle;
        private readonly AnimatedRingChart _ringChart;
        private readonly RingChartAdapter _chartAdapter;
        private readonly RecyclerView _chartKey;
        private readonly AppCompatButton _seeInvestmentsButton;
        private readonly View _parentView;

        public static ModelRingChartViewHolder Inflate(ViewGroup parent)
        {
            var view = LayoutInflater
                .From(parent.Context)
                .Inflate(Resource.Layout.fund_detail_ringchart, parent, false);
            return new ModelRingChartViewHolder(view);
        }

        private ModelRingChartViewHolder(View itemView) : base(itemView)
        {
            _keyTitle = itemView.FindViewById<AppCompatTextView>(Resource.Id.fundRingChartKeyTitle);
            _ringChart = itemView.FindViewById<AnimatedRingChart>(Resource.Id.fundRingChart);
            _chartKey = itemView.FindViewById<RecyclerView>(Resource.Id.fundRingChartKey_recyclerView);
            _seeInvestmentsButton = itemView.FindViewById<AppCompatButton>(Resource.Id.ringChart_see_investments_button);
            // The divider is added here rather than in BindToItemData, so rebinding a recycled
            // holder does not stack more decorations.
            var divider = itemView.Context?.GetDrawable(Resource.Drawable.investments_value_row_divider);
            var itemDecorator = new DividerItemDecorator(divider);
            _chartKey?.AddItemDecoration(itemDecorator);
            // One adapter per holder; SetData swaps its contents on each bind.
            _chartAdapter = new RingChartAdapter();
            _parentView = itemView;
        }

        public void BindToItemData(IFundDetailsListItem data)
        {
            if(!(data is ModelRingChart ringData)) return;
            _seeInvestmentsButton.Text = ringData.SeeInvestmentsButtonText;
            _seeInvestmentsButton.ContentDescription = ringData.SeeInvestmentsButtonAccessibilityLabel;
            _seeInvestmentsButton.Visibility = ringData.ShouldDisplayInvestmentsButton
                ? ViewStates.Visible
                : ViewStates.Gone;
            // The listener is replaced on every bind, even when the button is hidden, so a
            // recycled holder runs the current row's action.
            _seeInvestmentsButton.SetOnClickListener(new ViewClickListener(ringData.OnSeeInvestmentsPressed));
            _keyTitle.Let(it => it.Text = ringData.ChartKeyTitle);
            _chartAdapter.SetData(ringData.AssetTopCategories);
            _chartKey?.SetAdapter(_chartAdapter);
            UpdateData(ringData.AssetTopCategories);
        }

        private void UpdateData(IListDataSource<AssetTopCategory> dataSource)
        {
            // The ring data is built from the same source given to the key adapter. If the chart
            // view was not found, the chart step is skipped, but the key is still refreshed.
            _ringChart?.SetDataPointsAndAnimate(RingChartAdapter.BuildRingData(dataSource, _ringChart.Context));
            _chartAdapter.NotifyDataSetChanged();
        }
    }
}
