/*
 * Shows the current-investments ring chart with a key list of top categories, and redraws both
 * when the view model reports new asset data. The constructor sets the key title, adds a divider
 * decoration to the key list, gives the list a RingChartAdapter over the view model's categories,
 * and then subscribes. That one subscription lives in _disposable. OnViewRecycled clears it, and
 * BindToViewModel adds it back only when the set is empty.
 */
using System.Reactive.Disposables;
using Android.Views;
using Android.Widget;
using AndroidApp.Source.CustomViews;
using AndroidApp.Source.Util;
using AndroidApp.Source.App.Investments;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using Shared.Source.App.AssetAllocation;
using Shared.Source.App.AssetAllocation.List;
using Shared.Source.Util;
using Shared.Source.Util.Extensions;
using static Android.Views.View;
using AndroidApp.Source.Util.Listeners;
using Android.Graphics.Drawables;

namespace AndroidApp.Source.App.AssetAllocation.CurrentInvestmentsList
{
    public class RingChartViewHolder : RecyclerView.ViewHolder
    {
        private readonly AnimatedRingChart _ringChart;
        /// <summary>
        /// Adapter for the key list; its data source is set once, in the constructor.
        /// </summary>
        private readonly RingChartAdapter _chartAdapter;
        
        private readonly CompositeDisposable _disposable;

        public static RingChartViewHolder Inflate(ViewGroup parent, CurrentInvestmentsViewModel viewModel)
        {
            var itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.current_investments_ring_chart, parent, false);
            return new RingChartViewHolder(itemView, viewModel);
        }

        private RingChartViewHolder(View itemView, CurrentInvestmentsViewModel viewModel) : base(itemView)
        {
            _disposable?.Dispose();
            _disposable = new CompositeDisposable();
            
            var keyTitleText = itemView.FindViewById<AppCompatTextView>(Resource.Id.key_title);
            keyTitleText.Let(it => { it.Text = CurrentInvestmentsViewModel.ChartKeyTitle; });
            
            _ringChart = itemView.FindViewById<AnimatedRingChart>(Resource.Id.chart);
        
            var dividerRecyclerView = itemView.FindViewById<RecyclerView>(Resource.Id.key_list);
            
            var drawable = itemView.Context?.GetDrawable(Resource.Drawable.investments_value_row_divider);
            var dividerItemDecorator = new DividerItemDecorator(drawable);
            // The null-conditional calls skip the decoration and the adapter when the layout has
            // no key list.
            dividerRecyclerView?.AddItemDecoration(dividerItemDecorator);
            
            _chartAdapter = new RingChartAdapter();
            _chartAdapter.SetData(viewModel.AssetTopCategories);
            dividerRecyclerView?.SetAdapter(_chartAdapter);

            BindToViewModel(viewModel);
        }

        // Subscribes again when the list reuses the holder that it recycled.
        public void BindToViewModel(CurrentInvestmentsViewModel viewModel)
        {
            // A non-empty set means the update subscription is still active, so subscribing again
            // would run every redraw twice.
            if (_disposable.Count > 0) return;

            viewModel.AssetDataUpdated
                .ObserveOnCurrentThread()
                .SafeSubscribe(_ => { UpdateData(viewModel.AssetTopCategories); })
                .AddToCompositeDisposable(_disposable);
        }

        public void OnViewRecycled()
        {
            // Clear, unlike Dispose, ends the subscription while leaving the set usable for the
            // next BindToViewModel.
            _disposable.Clear();
        }

        private void UpdateData(IListDataSource<AssetTopCategory> dataSource)
        {
            // Reads the view model's current categories on each update, builds fresh ring data and
            // animates the chart to it.
            _ringChart?.SetDataPointsAndAnimate(RingChartAdapter.BuildRingData(dataSource, _ringChart.Context));
            _chartAdapter.NotifyDataSetChanged();
        }       
    }
}
