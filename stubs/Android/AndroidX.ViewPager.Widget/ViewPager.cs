// Stand-in for AndroidX.ViewPager.Widget: a ViewPager holds every page its adapter gives, shows the current one and tells its page-change listeners.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Java.Lang;

namespace AndroidX.ViewPager.Widget
{
    public abstract class PagerAdapter : Java.Lang.Object
    {
        internal event Action DataSetChanged;

        public abstract int Count { get; }

        public abstract bool IsViewFromObject(View view, Java.Lang.Object @object);

        /// <summary>
        /// Gives null in this stub; PagerAdapter's default throws UnsupportedOperationException
        /// because InstantiateItem must be overridden.
        /// </summary>
        public virtual Java.Lang.Object InstantiateItem(ViewGroup container, int position) => null;

        public virtual void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
        }

        public virtual void SetPrimaryItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
        }

        public virtual ICharSequence GetPageTitleFormatted(int position) => null;

        public void NotifyDataSetChanged() => DataSetChanged?.Invoke();
    }

    [Register("androidx/viewpager/widget/ViewPager")]
    public class ViewPager : ViewGroup
    {
        private readonly List<IOnPageChangeListener> _listeners = new List<IOnPageChangeListener>();
        private List<Java.Lang.Object> _pages = new List<Java.Lang.Object>();
        private PagerAdapter _adapter;
        private int _current;

        public ViewPager(Context context) : base(context)
        {
        }

        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected ViewPager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public PagerAdapter Adapter
        {
            get => _adapter;
            set
            {
                if (_adapter != null)
                {
                    _adapter.DataSetChanged -= Populate;
                    foreach (var page in _pages)
                    {
                        _adapter.DestroyItem(this, _pages.IndexOf(page), page);
                    }
                    _pages.Clear();
                }
                _adapter = value;
                _current = 0;
                if (value != null)
                {
                    value.DataSetChanged += Populate;
                }
                Populate();
            }
        }

        /// <summary>
        /// Not read by this stub, which keeps every page; ViewPager instantiates only this many
        /// pages on each side of the current one.
        /// </summary>
        public int OffscreenPageLimit { get; set; } = 1;

        public int CurrentItem
        {
            get => _current;
            set => SetCurrentItem(value, true);
        }

        // The view of the page on screen.
        internal View CurrentPageView => _current < _pages.Count ? ViewOf(_pages[_current]) : null;

        // Raised after the pages were (re)built from the adapter.
        internal event Action PagesChanged;

        public void SetCurrentItem(int item, bool smoothScroll)
        {
            item = System.Math.Clamp(item, 0, System.Math.Max(0, _pages.Count - 1));
            if (item == _current || _pages.Count == 0)
            {
                return;
            }
            _current = item;
            _adapter.SetPrimaryItem(this, item, _pages[item]);
            foreach (var listener in _listeners.ToList())
            {
                listener.OnPageSelected(item);
            }
        }

        public void AddOnPageChangeListener(IOnPageChangeListener listener) => _listeners.Add(listener);

        public void RemoveOnPageChangeListener(IOnPageChangeListener listener) => _listeners.Remove(listener);

        /// <summary>
        /// Always false in this stub; ViewPager handles arrow and tab keys here to move to the
        /// previous or next page.
        /// </summary>
        public virtual bool ExecuteKeyEvent(KeyEvent e) => false;

        public override bool CanScrollHorizontally(int direction) => direction < 0 ? _current > 0 : _current < _pages.Count - 1;

        // Asks the adapter for all its pages, keeps the ones it gives again, drops the others and orders the page views.
        private void Populate()
        {
            var count = _adapter?.Count ?? 0;
            var pages = Enumerable.Range(0, count).Select(i => _adapter.InstantiateItem(this, i)).ToList();
            foreach (var old in _pages.Where(p => !pages.Contains(p)).ToList())
            {
                _adapter?.DestroyItem(this, _pages.IndexOf(old), old);
            }
            _pages = pages;
            var views = pages.Select(ViewOf).Where(v => v != null).ToList();
            foreach (var view in views)
            {
                RemoveView(view);
            }
            foreach (var view in views)
            {
                AddView(view, new LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent));
            }
            _current = System.Math.Clamp(_current, 0, System.Math.Max(0, count - 1));
            if (count > 0)
            {
                _adapter.SetPrimaryItem(this, _current, pages[_current]);
            }
            PagesChanged?.Invoke();
        }

        private View ViewOf(Java.Lang.Object page)
        {
            for (var i = 0; i < ChildCount; i++)
            {
                if (_adapter.IsViewFromObject(GetChildAt(i), page))
                {
                    return GetChildAt(i);
                }
            }
            return page as View;
        }

        public interface IOnPageChangeListener : IJavaObject
        {
            void OnPageScrollStateChanged(int state);

            void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels);

            void OnPageSelected(int position);
        }
    }
}
