/*
 * Pager adapter that turns tab view models into fragments, keeping page fragments and tab titles
 * in two lists indexed alike. Only current-investments and future-contributions view models
 * produce pages; any other view model is skipped.
 */
using System.Collections.Generic;
using System.Linq;
using AndroidX.Fragment.App;
using Java.Lang;
using Shared.Source.App.AssetAllocation;
using Shared.Source.App.Base;

namespace AndroidApp.Source.App.AssetAllocation
{
    public class AssetAllocationTabAdapter : FragmentPagerAdapter
    {
        readonly List<Fragment> fragmentList = new List<Fragment>();
        readonly List<string> tabTitles = new List<string>();
        public override int Count => fragmentList.Count;
        
        /// <summary>
        /// With this behavior, only the fragment on the current page is moved to the resumed state.
        /// </summary>
        public AssetAllocationTabAdapter(FragmentManager fm) : base(fm, BehaviorResumeOnlyCurrentFragment)
        {
        }

        public override ICharSequence GetPageTitleFormatted (int position)
        {
            // Past the end of the titles list this returns null, which becomes an empty title.
            var tabTitle = tabTitles.ElementAtOrDefault(position);
            return new Java.Lang.String(tabTitle ?? "");
        }

        public override Fragment GetItem(int position)
        {
            return fragmentList[position];
        }

        public void Clear()
        {
            fragmentList.Clear();
            tabTitles.Clear();
        }
        
        /// <summary>
        /// For [current investments, other, future contributions] this adds two pages, in that
        /// order, each with its static tab title.
        /// </summary>
        public void CreateTabs(List<IViewModel> viewModels)
        {            
            viewModels.ForEach(viewModel =>
            {
                Fragment fragment; 
                string tabTitle;
                switch (viewModel)
                {
                    case CurrentInvestmentsViewModel currentInvestmentsViewModel:
                        fragment = new CurrentInvestmentsFragment(currentInvestmentsViewModel);
                        tabTitle = CurrentInvestmentsViewModel.TabTitle;
                        break;
                    case FutureContributionsViewModel futureContributionsViewModel:
                        fragment = new FutureContributionsFragment(futureContributionsViewModel);
                        tabTitle = FutureContributionsViewModel.TabTitle;
                        break;
                    default:
                        fragment = null;
                        tabTitle = "";
                        break;
                }
                
                // Skipping before either Add keeps the fragment list and the title list the same
                // length.
                if (fragment is null) { return; }
                
                fragmentList.Add(fragment);
                tabTitles.Add(tabTitle);
            });
        }
    }
}
