/*
 * Extends TabLayout's page-change listener so the base class keeps the tabs in step with the
 * pager, then passes the selected position to an optional callback.
 */
using System;
using Google.Android.Material.Tabs;

namespace AndroidApp.Source.Util.Listeners
{
    public class TabSelectedListener : TabLayout.TabLayoutOnPageChangeListener
    {
        private readonly Action<int> _onPageChanged;
        public TabSelectedListener(Action<int> onPageChanged, TabLayout tabLayout)
            : base(tabLayout)
        {
            _onPageChanged = onPageChanged;
        }

        public override void OnPageSelected(int position)
        {
            base.OnPageSelected(position);
            _onPageChanged?.Invoke(position);
        }
    }
}
