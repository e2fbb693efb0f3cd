// Stand-in for Google.Android.Material: app bar, bottom sheet (behavior and dialog), buttons, tabs following a ViewPager, and text fields.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidStandIn;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.ViewPager.Widget;

namespace Google.Android.Material.AppBar
{
    [Register("com/google/android/material/appbar/AppBarLayout")]
    public class AppBarLayout : LinearLayout
    {
        private readonly List<IOnOffsetChangedListener> _listeners = new List<IOnOffsetChangedListener>();
        private int _offset;

        public AppBarLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        // Nothing scrolls here: the bar is fully expanded (offset 0) or collapsed (offset -TotalScrollRange).
        public int TotalScrollRange => 0;

        // As after the first layout on a device, a new listener hears the current offset.
        public void AddOnOffsetChangedListener(IOnOffsetChangedListener listener)
        {
            _listeners.Add(listener);
            Post(() => listener.OnOffsetChanged(this, _offset));
        }

        public void SetExpanded(bool expanded)
        {
            _offset = expanded ? 0 : -TotalScrollRange;
            foreach (var listener in _listeners.ToList())
            {
                listener.OnOffsetChanged(this, _offset);
            }
        }

        public interface IOnOffsetChangedListener : IJavaObject
        {
            void OnOffsetChanged(AppBarLayout appBarLayout, int verticalOffset);
        }
    }

    [Register("com/google/android/material/appbar/CollapsingToolbarLayout")]
    public class CollapsingToolbarLayout : FrameLayout
    {
        public CollapsingToolbarLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public string Title { get; set; }

        /// <summary>
        /// This and the three setters below are empty in this stub, so the title keeps its look;
        /// the Material layout restyles and recolors the collapsed or expanded title with them.
        /// </summary>
        public void SetCollapsedTitleTextAppearance(int resId)
        {
        }

        public void SetExpandedTitleTextAppearance(int resId)
        {
        }

        public void SetCollapsedTitleTextColor(int color)
        {
        }

        public void SetExpandedTitleColor(int color)
        {
        }
    }
}

namespace Google.Android.Material.BottomSheet
{
    // A bottom sheet's state; collapsed with no peek height, or hidden, the sheet is off screen.
    public class BottomSheetBehavior : Java.Lang.Object
    {
        public const int StateExpanded = 3;
        public const int StateCollapsed = 4;
        public const int StateHidden = 5;
        private static readonly ConditionalWeakTable<View, BottomSheetBehavior> Behaviors = new ConditionalWeakTable<View, BottomSheetBehavior>();
        private readonly List<BottomSheetCallback> _callbacks = new List<BottomSheetCallback>();
        private readonly View _sheet;
        private int _state = StateCollapsed;

        private BottomSheetBehavior(View sheet)
        {
            _sheet = sheet;
        }

        public int PeekHeight { get; set; }

        // Setting a new state settles the sheet there on the next frame, then tells the callbacks.
        public int State
        {
            get => _state;
            set
            {
                if (value == _state)
                {
                    return;
                }
                _state = value;
                _sheet.Post(() =>
                {
                    foreach (var callback in _callbacks.ToList())
                    {
                        callback.OnStateChanged(_sheet, value);
                    }
                });
            }
        }

        /// <summary>
        /// Gives a behavior for any view in this stub; the Material method throws
        /// IllegalArgumentException when the view is not a child of a CoordinatorLayout or its
        /// layout params carry no BottomSheetBehavior.
        /// </summary>
        public static BottomSheetBehavior From(View view) => Behaviors.GetValue(view, v => new BottomSheetBehavior(v));

        public void AddBottomSheetCallback(BottomSheetCallback callback) => _callbacks.Add(callback);

        internal static bool IsOffScreen(View view) => Behaviors.TryGetValue(view, out var behavior) && (behavior._state == StateHidden || behavior._state == StateCollapsed && behavior.PeekHeight <= 0);

        public abstract class BottomSheetCallback : Java.Lang.Object
        {
            public abstract void OnSlide(View bottomSheet, float slideOffset);

            public abstract void OnStateChanged(View bottomSheet, int newState);
        }
    }

    public class BottomSheetDialog : AppCompatDialog
    {
        public BottomSheetDialog(Context context) : base(context)
        {
        }
    }
}

namespace Google.Android.Material.Button
{
    [Register("com/google/android/material/button/MaterialButton")]
    public class MaterialButton : AppCompatButton
    {
        public MaterialButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }
}

namespace Google.Android.Material.TextField
{
    [Register("com/google/android/material/textfield/TextInputEditText")]
    public class TextInputEditText : AppCompatEditText
    {
        public TextInputEditText(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    [Register("com/google/android/material/textfield/TextInputLayout")]
    public class TextInputLayout : LinearLayout
    {
        public TextInputLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Hint = ResourceTable.ResolveText((attrs as XmlAttributeSet)?.Get("hint"));
        }

        public string Hint { get; set; }

        public string PasswordVisibilityToggleContentDescription { get; set; }
    }
}

namespace Google.Android.Material.Tabs
{
    // Tabs as a row of tab views; set up with a ViewPager, there is one tab per page, titled by the adapter, kept in step with the pager.
    [Register("com/google/android/material/tabs/TabLayout")]
    public class TabLayout : HorizontalScrollView
    {
        private readonly List<Tab> _tabs = new List<Tab>();
        private readonly LinearLayout _strip;
        private ViewPager _viewPager;

        public TabLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            _strip = new LinearLayout(context);
            AddView(_strip);
        }

        public int SelectedTabPosition { get; private set; } = -1;

        public Tab GetTabAt(int index) => index >= 0 && index < _tabs.Count ? _tabs[index] : null;

        public void RemoveAllTabs()
        {
            _tabs.Clear();
            _strip.RemoveAllViews();
            SelectedTabPosition = -1;
        }

        /// <summary>
        /// Empty in this stub, so the selected tab's indicator keeps its color instead of taking
        /// the given one as in TabLayout.
        /// </summary>
        public void SetSelectedTabIndicatorColor(int color)
        {
        }

        public void SetupWithViewPager(ViewPager viewPager)
        {
            if (_viewPager != null)
            {
                _viewPager.PagesChanged -= PopulateFromPager;
            }
            _viewPager = viewPager;
            viewPager.PagesChanged += PopulateFromPager;
            viewPager.AddOnPageChangeListener(new TabLayoutOnPageChangeListener(this));
            PopulateFromPager();
        }

        internal void Select(int position)
        {
            SelectedTabPosition = position;
            if (_viewPager != null && _viewPager.CurrentItem != position)
            {
                _viewPager.SetCurrentItem(position, true);
            }
        }

        private void PopulateFromPager()
        {
            RemoveAllTabs();
            var adapter = _viewPager.Adapter;
            for (var i = 0; i < (adapter?.Count ?? 0); i++)
            {
                var tab = new Tab(this, i, adapter.GetPageTitleFormatted(i)?.ToString());
                _tabs.Add(tab);
                _strip.AddView(tab.View);
            }
            if (_tabs.Count > 0)
            {
                SelectedTabPosition = _viewPager.CurrentItem;
            }
        }

        public class Tab : Java.Lang.Object
        {
            private readonly TabLayout _parent;

            internal Tab(TabLayout parent, int position, string text)
            {
                _parent = parent;
                Position = position;
                View = new TabView(parent.Context) { Text = text };
                View.Click += (s, e) => Select();
            }

            public int Position { get; }

            public string Text => View.Text;

            // The tab's view in the tab row; tapping it selects the tab.
            public TextView View { get; }

            public Tab SetContentDescription(string contentDesc)
            {
                View.ContentDescription = contentDesc;
                return this;
            }

            public void Select() => _parent.Select(Position);
        }

        internal sealed class TabView : TextView
        {
            public TabView(Context context) : base(context)
            {
            }
        }

        public class TabLayoutOnPageChangeListener : Java.Lang.Object, ViewPager.IOnPageChangeListener
        {
            private readonly TabLayout _tabLayout;

            public TabLayoutOnPageChangeListener(TabLayout tabLayout)
            {
                _tabLayout = tabLayout;
            }

            public virtual void OnPageScrollStateChanged(int state)
            {
            }

            public virtual void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
            {
            }

            public virtual void OnPageSelected(int position)
            {
                if (_tabLayout != null)
                {
                    // This stub only records the position; TabLayout's listener selects that tab,
                    // which updates the tab views and tells the tab-selected listeners.
                    _tabLayout.SelectedTabPosition = position;
                }
            }
        }
    }
}
