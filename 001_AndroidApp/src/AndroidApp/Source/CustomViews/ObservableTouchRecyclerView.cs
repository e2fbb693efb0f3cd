/*
 * A recycler view that lets a caller see touch events first. Each override calls the stored
 * callback, if there is one, and runs the base handling only when that callback did not return
 * true.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using AndroidX.RecyclerView.Widget;

namespace AndroidApp.Source.CustomViews;

[Register("com.veldania.employeemobileapp.ObservableTouchRecyclerView")]
public class ObservableTouchRecyclerView : RecyclerView
{
    /// <summary>
    /// One slot each; the setters replace any earlier callback.
    /// </summary>
    private Func<View, MotionEvent, bool>? _onTouchEvent;
    private Func<View, MotionEvent, bool>? _onInterceptTouchEvent;
    
    protected ObservableTouchRecyclerView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    public ObservableTouchRecyclerView(Context context) : base(context) { }
    public ObservableTouchRecyclerView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    public ObservableTouchRecyclerView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

    public void SetOnTouchEvent(Func<View, MotionEvent, bool> onTouchEvent)
    {
        _onTouchEvent = onTouchEvent;
    }

    public void SetOnInterceptTouchEvent(Func<View, MotionEvent, bool> onInterceptTouchEvent)
    {
        _onInterceptTouchEvent = onInterceptTouchEvent;
    }

    public override bool OnInterceptTouchEvent(MotionEvent ev)
    {
        // A true from the callback short-circuits the ||, so the base never sees that event. A
        // missing callback counts as false.
        return (_onInterceptTouchEvent?.Invoke(this, ev) ?? false) || base.OnInterceptTouchEvent(ev);
    }
    
    public override bool OnTouchEvent(MotionEvent e)
    {
        return (_onTouchEvent?.Invoke(this, e) ?? false) || base.OnTouchEvent(e);
    }
}
