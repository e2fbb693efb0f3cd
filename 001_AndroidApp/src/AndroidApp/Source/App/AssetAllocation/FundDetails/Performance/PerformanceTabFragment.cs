/*
 * Shows one performance tab. Its title and rows are fixed when the fragment is constructed, and
 * once its view exists it attaches a new PerformanceDataAdapter to the recycler and passes the
 * rows to it.
 */
using System.Collections.Generic;
using Android.OS;
using Android.Views;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using static Shared.Source.App.AssetAllocation.FundDetails.PerformanceData;

namespace AndroidApp.Source.App.AssetAllocation.FundDetails.Performance
{
    public class PerformanceTabFragment: Fragment
    {
        public readonly string TabTitle;
        
        private readonly List<IPerformanceItem> _data;

        private RecyclerView _recycler;
        private PerformanceDataAdapter _adapter;

        public PerformanceTabFragment(string tabTitle, List<IPerformanceItem> data)
        {
            TabTitle = tabTitle;
            _data = data;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) =>
            inflater.Inflate(Resource.Layout.performance_tab_fragment, container, false);
        
        /// <summary>
        /// Runs each time the view is rebuilt, creating a fresh adapter over the same row list.
        /// </summary>
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            _recycler = view.FindViewById<RecyclerView>(Resource.Id.recycler);
            _adapter = new PerformanceDataAdapter();
            // If the layout has no recycler, the adapter still receives the data but nothing
            // displays it.
            _recycler?.SetAdapter(_adapter);
            _adapter.SetItems(_data);
        }
    }
}
