/*
 * A view pager whose height follows the current page. When the parent allows wrapping, OnMeasure
 * measures that one child with unbounded height and passes its measured height on as an exact
 * size. ReMeasureCurrentPage records which child to measure and requests a new layout.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using AndroidX.ViewPager.Widget;

namespace AndroidApp.Source.CustomViews;

[Register("com.veldania.employeemobileapp.HeightWrappingViewPager")]
public class HeightWrappingViewPager : ViewPager
{
    private int _currentPagePosition;

    protected HeightWrappingViewPager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

    public HeightWrappingViewPager(Context context) : base(context) { }

    public HeightWrappingViewPager(Context context, IAttributeSet attrs) : base(context, attrs) { }

    protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
    {
        try
        {
            var mode = View.MeasureSpec.GetMode(heightMeasureSpec);
            var wrapContentMode = mode == MeasureSpecMode.AtMost || mode == MeasureSpecMode.Unspecified;

            if (wrapContentMode)
            {
                // _currentPagePosition is used as a child index; if there is no child at that
                // index, the original spec is kept.
                var view = GetChildAt(_currentPagePosition);

                if (view != null)
                {
                    view.Measure(widthMeasureSpec, MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));
                    var height = view.MeasuredHeight;
                    // For example, a child measuring 480 px turns the spec into exactly 480.
                    heightMeasureSpec = MeasureSpec.MakeMeasureSpec(height, MeasureSpecMode.Exactly);
                }
            }
        }
        catch (Exception)
        {
        }

        // Also reached after a swallowed exception, with whichever spec was last assigned.
        base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
    }

    public void ReMeasureCurrentPage(int position)
    {
        _currentPagePosition = position;
        RequestLayout();
    }
}
