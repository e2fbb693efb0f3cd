// Stand-in for AndroidX.AppCompat.Widget: the AppCompat versions of the framework widgets, SwitchCompat, LinearLayoutCompat and Toolbar.
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidStandIn;

namespace AndroidX.AppCompat.Widget
{
    [Register("androidx/appcompat/widget/AppCompatTextView")]
    public class AppCompatTextView : TextView
    {
        public AppCompatTextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

    }

    [Register("androidx/appcompat/widget/AppCompatEditText")]
    public class AppCompatEditText : EditText
    {
        public AppCompatEditText(Context context) : base(context)
        {
        }

        public AppCompatEditText(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public AppCompatEditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected AppCompatEditText(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }

    [Register("androidx/appcompat/widget/AppCompatButton")]
    public class AppCompatButton : Button
    {
        public AppCompatButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

    }

    [Register("androidx/appcompat/widget/AppCompatImageView")]
    public class AppCompatImageView : ImageView
    {
        public AppCompatImageView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    [Register("androidx/appcompat/widget/AppCompatImageButton")]
    public class AppCompatImageButton : ImageButton
    {
        public AppCompatImageButton(Context context) : base(context)
        {
        }

        public AppCompatImageButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    [Register("androidx/appcompat/widget/AppCompatSeekBar")]
    public class AppCompatSeekBar : SeekBar
    {
        public AppCompatSeekBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    [Register("androidx/appcompat/widget/SwitchCompat")]
    public class SwitchCompat : CompoundButton
    {
        public SwitchCompat(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    [Register("androidx/appcompat/widget/LinearLayoutCompat")]
    public class LinearLayoutCompat : ViewGroup
    {
        public LinearLayoutCompat(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    // A toolbar keeps its title and colours; setting a navigation icon adds the navigation button, whose tap goes to the action bar's owner.
    [Register("androidx/appcompat/widget/Toolbar")]
    public class Toolbar : ViewGroup
    {
        private AppCompatImageButton _navButton;
        private Android.App.Activity _actionBarOwner;

        public Toolbar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Title = ResourceTable.ResolveText((attrs as XmlAttributeSet)?.GetCustom("title"));
        }

        public string Title { get; set; }

        /// <summary>
        /// The colour is only stored here for reading back, whereas the library's Toolbar applies
        /// it to the title text it draws.
        /// </summary>
        public int TitleTextColor { get; private set; }

        public Drawable NavigationIcon => _navButton?.Drawable;

        internal View NavigationButton => _navButton;

        public string NavigationContentDescription
        {
            get => _navButton?.ContentDescription;
            // The button is made even for a null or empty description here, whereas the library's
            // Toolbar only creates it for a non-empty one.
            set => NavButton.ContentDescription = value;
        }

        private AppCompatImageButton NavButton
        {
            get
            {
                if (_navButton == null)
                {
                    _navButton = new AppCompatImageButton(Context);
                    _navButton.Click += (s, e) => _actionBarOwner?.OnOptionsItemSelected(new MenuItem(Android.Resource.Id.Home));
                    AddView(_navButton, 0);
                }
                return _navButton;
            }
        }

        public void SetNavigationIcon(int resId) => NavButton.SetImageResource(resId);

        public void SetTitleTextColor(int color) => TitleTextColor = color;

        internal void SetActionBarOwner(Android.App.Activity activity) => _actionBarOwner = activity;
    }
}
