// Stand-in for AndroidX.Fragment.App's FragmentPagerAdapter: each page is a fragment added into the pager; only the current page is resumed if asked.
using Android.Views;
using AndroidX.ViewPager.Widget;

namespace AndroidX.Fragment.App
{
    public abstract class FragmentPagerAdapter : PagerAdapter
    {
        public const int BehaviorSetUserVisibleHint = 0;
        public const int BehaviorResumeOnlyCurrentFragment = 1;
        private readonly FragmentManager _fragmentManager;
        private readonly int _behavior;
        private Fragment _primary;

        protected FragmentPagerAdapter(FragmentManager fm) : this(fm, BehaviorSetUserVisibleHint)
        {
        }

        protected FragmentPagerAdapter(FragmentManager fm, int behavior)
        {
            _fragmentManager = fm;
            _behavior = behavior;
        }

        public abstract Fragment GetItem(int position);

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            // GetItem runs on every call here, whereas the library first looks the page up by its
            // tag and reuses that fragment.
            var fragment = GetItem(position);
            if (!fragment.IsAdded)
            {
                if (_behavior == BehaviorResumeOnlyCurrentFragment && fragment != _primary)
                {
                    fragment.MaxState = Fragment.Started;
                }
                _fragmentManager.Add(fragment, container, "android:switcher:" + container.Id + ":" + position);
            }
            return fragment;
        }

        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            // The fragment is removed here, whereas the library only detaches it and keeps the
            // fragment in the manager without its view.
            _fragmentManager.Remove((Fragment)@object);
        }

        public override bool IsViewFromObject(View view, Java.Lang.Object @object) => ((Fragment)@object).View == view;

        public override void SetPrimaryItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            var fragment = (Fragment)@object;
            if (fragment == _primary)
            {
                return;
            }
            if (_primary != null && _behavior == BehaviorResumeOnlyCurrentFragment)
            {
                _primary.MaxState = Fragment.Started;
                _primary.MoveToState(Fragment.Started);
            }
            _primary = fragment;
            fragment.MaxState = Fragment.Resumed;
            if (fragment.Manager != null)
            {
                fragment.MoveToState(fragment.Manager.HostState);
            }
        }
    }

    public abstract class FragmentStatePagerAdapter : FragmentPagerAdapter
    {
        protected FragmentStatePagerAdapter(FragmentManager fm, int behavior) : base(fm, behavior)
        {
        }
    }
}
