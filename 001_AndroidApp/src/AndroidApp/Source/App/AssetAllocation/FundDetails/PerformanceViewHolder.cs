/*
 * Shows performance figures as two tabs, each a PerformanceTabFragment inside a height-wrapping
 * pager. The constructor links the TabLayout to the pager through a PerformanceTabAdapter built on
 * the given FragmentManager. On each page change it re-measures the current page, so the pager's
 * height follows the tab shown. BindToItemData rebuilds both fragments and then labels the two
 * tabs. That order is needed because the tabs are created from the adapter's pages.
 */
using Android.Runtime;
using Android.Views;
using AndroidApp.Source.App.AssetAllocation.FundDetails.Performance;
using AndroidApp.Source.CustomViews;
using AndroidApp.Source.Util.Listeners;
using AndroidX.RecyclerView.Widget;
using Shared.Source.App.AssetAllocation.FundDetails;
using Shared.Source.Util.Extensions;
using Google.Android.Material.Tabs;
using AndroidX.Fragment.App;

namespace AndroidApp.Source.App.AssetAllocation.FundDetails
{
    public class PerformanceViewHolder : RecyclerView.ViewHolder
    {
        private readonly TabLayout _tabLayout;
        private readonly PerformanceTabAdapter _tabAdapter;
        private readonly HeightWrappingViewPager _viewPager;

        public static PerformanceViewHolder Inflate(ViewGroup parent, FragmentManager fragmentManager)
        {
            var view = LayoutInflater
                .From(parent.Context)
                .Inflate(Resource.Layout.fund_detail_performance, parent, false);
            return new PerformanceViewHolder(view, fragmentManager);
        }

        private PerformanceViewHolder(View itemView, FragmentManager fragmentManager) : base(itemView)
        {
            _tabLayout = itemView.FindViewById<TabLayout>(Resource.Id.fundPerformanceTabView);
            _tabAdapter = new PerformanceTabAdapter(fragmentManager);
            _viewPager = itemView.FindViewById<HeightWrappingViewPager>(Resource.Id.fundPerformanceViewPager);
            // The adapter is attached before SetupWithViewPager, so the TabLayout can build its
            // tabs from the adapter's pages.
            _viewPager.Let(it => it.Adapter = _tabAdapter);
            _tabLayout?.SetupWithViewPager(_viewPager);
            // The page argument is not used; the pager's CurrentItem is re-measured instead.
            var tabSelectedListener = new TabSelectedListener(page =>
            {
                _viewPager.ReMeasureCurrentPage(_viewPager.CurrentItem);
            }, _tabLayout);

            _viewPager?.AddOnPageChangeListener(tabSelectedListener);
        }

        public void BindToItemData(IFundDetailsListItem data)
        {
            if(!(data is PerformanceData performanceData)) return;
            SetUpTabLayout(performanceData);
            // GetTabAt relies on SetUpTabLayout having just produced exactly two tabs; with fewer,
            // these calls would have no tab to label.
            _tabLayout.GetTabAt(0).SetContentDescription(performanceData.GetTabAccessibilityLabel(performanceData.Tab1Title, false));
            _tabLayout.GetTabAt(1).SetContentDescription(performanceData.GetTabAccessibilityLabel(performanceData.Tab2Title, false));
        }

        private void SetUpTabLayout(PerformanceData data)
        {
            // Tabs and fragments are cleared first, so a rebind replaces the two pages instead of
            // adding a third and fourth.
            _tabLayout.RemoveAllTabs();
            _tabAdapter.RemoveFragments();
            _tabLayout.ContentDescription = data.SectionStartAccessibilityLabel;
            _tabAdapter.AddFragment(new PerformanceTabFragment(data.Tab1Title, data.Tab1PerformanceItems));
            _tabAdapter.AddFragment(new PerformanceTabFragment(data.Tab2Title, data.Tab2PerformanceItems));
            _viewPager.Adapter.NotifyDataSetChanged();
        }
    }
}
