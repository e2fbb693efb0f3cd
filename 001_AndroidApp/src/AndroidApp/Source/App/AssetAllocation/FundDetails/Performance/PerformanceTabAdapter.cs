/*
 * Supplies a ViewPager with performance tab fragments held in an ordered list. Callers fill the
 * list with AddFragment and empty it with RemoveFragments, and each fragment's TabTitle becomes
 * its page title.
 */
using System.Collections.Generic;
using System.Linq;
using AndroidX.Fragment.App;
using Java.Lang;

namespace AndroidApp.Source.App.AssetAllocation.FundDetails.Performance
{
    public class PerformanceTabAdapter : FragmentPagerAdapter
    {
        public override int Count => _fragmentList.Count;
        
        private readonly List<PerformanceTabFragment> _fragmentList = new();

        /// <summary>
        /// Only the current page is resumed; the other fragments go no further than started.
        /// </summary>
        public PerformanceTabAdapter(FragmentManager fm) : base(fm, FragmentStatePagerAdapter.BehaviorResumeOnlyCurrentFragment)
        {
        }

        /// <summary>
        /// A position past the end yields an empty title rather than throwing.
        /// </summary>
        public override ICharSequence GetPageTitleFormatted(int position) =>
            new String(_fragmentList.ElementAtOrDefault(position)?.TabTitle ?? "");

        public override Fragment GetItem(int position) => _fragmentList[position];

        public void RemoveFragments() => _fragmentList.Clear();

        public void AddFragment(PerformanceTabFragment fragment) => _fragmentList.Add(fragment);
    }
}
