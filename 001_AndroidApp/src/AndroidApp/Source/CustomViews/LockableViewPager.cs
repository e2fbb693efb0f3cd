/*
 * A view pager whose paging by touch, by key and through the horizontal-scroll query can be
 * switched off with ScrollEnabled. Each override returns false while ScrollEnabled is false and
 * defers to the base otherwise.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Runtime;
using AndroidX.ViewPager.Widget;

namespace AndroidApp.Source.CustomViews;

[Register("com.veldania.employeemobileapp.LockableViewPager")]
public class LockableViewPager : ViewPager
{
    public bool ScrollEnabled;

    /// <summary>
    /// Starts unlocked. This is the only constructor, the one used when the view is inflated from
    /// layout XML.
    /// </summary>
    public LockableViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
    {
        ScrollEnabled = true;
    }

    public override bool OnTouchEvent(MotionEvent e)
    {
        return ScrollEnabled && base.OnTouchEvent(e);
    }

    public override bool OnInterceptTouchEvent(MotionEvent e)
    {
        return ScrollEnabled && base.OnInterceptTouchEvent(e);
    }

    public override bool CanScrollHorizontally(int direction)
    {
        return ScrollEnabled && base.CanScrollHorizontally(direction);
    }

    public override bool ExecuteKeyEvent(KeyEvent evt)
    {
        if (!ScrollEnabled)
            return false;

        return base.ExecuteKeyEvent(evt);
    }
}
