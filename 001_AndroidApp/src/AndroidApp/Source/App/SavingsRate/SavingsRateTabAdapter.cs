/*
 * Supplies tab fragments to a fragment pager and takes each tab's title from a separately set page
 * array at the same position.
 */
using AndroidX.Fragment.App;
using static Shared.Source.App.SavingsRate.PageData;
using Shared.Source.Util.Extensions;
using System.Collections.Generic;

namespace AndroidApp.Source.App.SavingsRate
{
    public class SavingsRateTabAdapter : FragmentPagerAdapter
    {
        /// <summary>
        /// The tab count comes from this list, not from _pages, so fragments and pages must be
        /// supplied in the same order for titles to match tabs.
        /// </summary>
        List<SavingsRateTabFragment> fragmentList = new List<SavingsRateTabFragment>();
        private Page[] _pages;

        public SavingsRateTabAdapter(FragmentManager fm) : base(fm) { }

        public override int Count => fragmentList.Count;

        public override Java.Lang.ICharSequence GetPageTitleFormatted(int position)
        {
            // If the page or its ViewModel is null, the null-conditional operators pass a null
            // title on.
            var page = _pages.ElementAtOrNull(position);
            return new Java.Lang.String(page?.ViewModel?.TabTitle);
        }

        public override Fragment GetItem(int position)
        {
            return fragmentList[position];
        }

        public void RemoveFragments()
        {
            // Clears only the fragments; the page array stays until SetPageList replaces it.
            fragmentList.Clear();
        }

        public void AddFragment(SavingsRateTabFragment fragment)
        {
            fragmentList.Add(fragment);
        }

        public void SetPageList(Page[] pages)
        {
            _pages = pages;
        }
    }
}
