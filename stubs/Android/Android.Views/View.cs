// Stand-in for Android.Views.View: a view keeps its state (id, visibility, enabled, alpha, text of accessibility, layout params, focus) and dispatches clicks and touches.
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views.Animations;
using AndroidStandIn;

namespace Android.Views
{
    public interface IViewParent : IJavaObject
    {
    }

    [Register("android/view/View")]
    public class View : Java.Lang.Object
    {
        private static readonly IBinder Token = new Binder();
        private IOnClickListener _clickListener;
        private IOnTouchListener _touchListener;
        private ViewOverlay _overlay;
        private bool _focused;

        public View(Context context)
        {
            Context = context;
        }

        public View(Context context, IAttributeSet attrs) : this(context, attrs, 0, 0)
        {
        }

        public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0)
        {
        }

        public View(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context)
        {
            if (!(attrs is XmlAttributeSet a))
            {
                return;
            }
            if (a.Get("id") is string id)
            {
                Id = XmlAttributeSet.ParseId(id);
            }
            Visibility = XmlAttributeSet.ParseVisibility(a.Get("visibility"));
            Enabled = a.Get("enabled") != "false";
            Clickable = a.Get("clickable") == "true" || Clickable;
            Focusable = a.Get("focusable") == "true" || a.Get("focusableInTouchMode") == "true" || Focusable;
            ContentDescription = ResourceTable.ResolveText(a.Get("contentDescription"));
            if (a.Get("alpha") is string alpha)
            {
                Alpha = float.Parse(alpha, System.Globalization.CultureInfo.InvariantCulture);
            }
            SetPadding(a.Dimension("paddingLeft"), a.Dimension("paddingTop"), a.Dimension("paddingRight"), a.Dimension("paddingBottom"));
        }

        protected View(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public event EventHandler Click
        {
            add
            {
                if (!(_clickListener is ClickImplementor implementor))
                {
                    implementor = new ClickImplementor();
                    SetOnClickListener(implementor);
                }
                implementor.Handler += value;
            }
            remove
            {
                if (_clickListener is ClickImplementor implementor)
                {
                    implementor.Handler -= value;
                    if (implementor.Handler == null)
                    {
                        SetOnClickListener(null);
                    }
                }
            }
        }

        public Context Context { get; }

        public int Id { get; set; } = -1;

        public virtual ViewStates Visibility { get; set; }

        public bool Enabled { get; set; } = true;

        public bool Clickable { get; set; }

        public bool Focusable { get; set; }

        public float Alpha { get; set; } = 1f;

        public float ScaleX { get; set; } = 1f;

        public float ScaleY { get; set; } = 1f;

        public string ContentDescription { get; set; }

        public ImportantForAccessibility ImportantForAccessibility { get; set; }

        public ViewGroup.LayoutParams LayoutParameters { get; set; }

        public Drawable Background { get; set; }

        public IOnFocusChangeListener OnFocusChangeListener { get; set; }

        public IViewParent Parent { get; internal set; }

        // A fragment's view: a later fragment view in the same container covers it.
        internal bool IsFragmentView { get; set; }

        public View RootView => Parent is View parent ? parent.RootView : this;

        public int Width => Right - Left;

        public int Height => Bottom - Top;

        public int MeasuredWidth { get; private set; }

        public int MeasuredHeight { get; private set; }

        public int Left { get; private set; }

        public int Top { get; private set; }

        public int Right { get; private set; }

        public int Bottom { get; private set; }

        public int PaddingLeft { get; private set; }

        public int PaddingTop { get; private set; }

        public int PaddingRight { get; private set; }

        public int PaddingBottom { get; private set; }

        public int PaddingStart => PaddingLeft;

        public int PaddingEnd => PaddingRight;

        // Attached to a window (an activity's or a dialog's): what Android reports as laid out and focusable.
        public bool IsAttachedToWindow => RootView is Window.DecorFrame;

        public bool IsLaidOut => IsAttachedToWindow;

        public IBinder WindowToken => IsAttachedToWindow ? Token : null;

        public ViewOverlay Overlay => _overlay ??= new ViewOverlay();

        public static View Inflate(Context context, int resource, ViewGroup root) => LayoutInflater.From(context).Inflate(resource, root);

        public View FindViewById(int id) => FindViewTraversal(id);

        public T FindViewById<T>(int id) where T : View => (T)FindViewTraversal(id);

        public void SetOnClickListener(IOnClickListener l)
        {
            _clickListener = l;
            if (l != null)
            {
                Clickable = true;
            }
        }

        public void SetOnTouchListener(IOnTouchListener l) => _touchListener = l;

        public virtual bool PerformClick() => CallOnClick();

        public bool CallOnClick()
        {
            if (_clickListener == null)
            {
                return false;
            }
            _clickListener.OnClick(this);
            return true;
        }

        public bool Post(Action action)
        {
            Looper.MainLooper.Post(action);
            return true;
        }

        public bool Post(Java.Lang.IRunnable action) => Post(action.Run);

        /// <summary>
        /// Invalidate and RequestLayout do nothing here, while Android schedules a redraw or a new
        /// measure and layout pass.
        /// </summary>
        public void Invalidate()
        {
        }

        public virtual void RequestLayout()
        {
        }

        public bool RequestFocus()
        {
            if (!Focusable || !Enabled || Visibility != ViewStates.Visible)
            {
                return false;
            }
            var current = RootView.FindFocus();
            if (current != this)
            {
                current?.SetFocused(false);
                SetFocused(true);
            }
            return true;
        }

        public void ClearFocus()
        {
            if (_focused)
            {
                SetFocused(false);
            }
        }

        public virtual View FindFocus() => _focused ? this : null;

        public void SetBackgroundColor(Color color) => Background = new ColorDrawable(color);

        public void SetBackgroundResource(int resid) => Background = Context.GetDrawable(resid);

        public void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left;
            PaddingTop = top;
            PaddingRight = right;
            PaddingBottom = bottom;
        }

        public void SetLayerType(LayerType layerType, Paint paint)
        {
        }

        // Animations end at once: the listener hears the start and the end on the next turn of the looper.
        public void StartAnimation(Android.Views.Animations.Animation animation)
        {
            Post(() =>
            {
                animation.Listener?.OnAnimationStart(animation);
                animation.Listener?.OnAnimationEnd(animation);
            });
        }

        /// <summary>
        /// Nothing is done and true comes back for any action, while Android performs the action
        /// and returns whether it was handled.
        /// </summary>
        public bool PerformAccessibilityAction(Android.Views.Accessibility.Action action, Bundle arguments) => true;

        public void SetAccessibilityDelegate(AccessibilityDelegate @delegate)
        {
        }

        /// <summary>
        /// Only Left and Top of each ancestor are summed; Android also takes off scroll offsets,
        /// applies transforms and adds the window's place on the screen.
        /// </summary>
        public void GetLocationOnScreen(int[] outLocation)
        {
            var x = 0;
            var y = 0;
            for (var v = this; v != null; v = v.Parent as View)
            {
                x += v.Left;
                y += v.Top;
            }
            outLocation[0] = x;
            outLocation[1] = y;
        }

        public float GetX() => Left;

        public float GetY() => Top;

        /// <summary>
        /// OnMeasure is called straight away, while Android's Measure throws IllegalStateException
        /// if OnMeasure did not call SetMeasuredDimension.
        /// </summary>
        public void Measure(int widthMeasureSpec, int heightMeasureSpec) => OnMeasure(widthMeasureSpec, heightMeasureSpec);

        /// <summary>
        /// Only the bounds are stored, while Android also calls OnSizeChanged when the size
        /// changes, and then OnLayout.
        /// </summary>
        public void Layout(int l, int t, int r, int b)
        {
            Left = l;
            Top = t;
            Right = r;
            Bottom = b;
        }

        /// <summary>
        /// Only OnDraw runs here; Android's Draw also paints the background, the children and the
        /// foreground.
        /// </summary>
        public void Draw(Canvas canvas) => OnDraw(canvas);

        public void ScrollTo(int x, int y)
        {
        }

        public virtual bool DispatchTouchEvent(MotionEvent e)
        {
            if (_touchListener != null && Enabled && _touchListener.OnTouch(this, e))
            {
                return true;
            }
            return OnTouchEvent(e);
        }

        // A clickable view takes the touch; lifting the finger clicks it.
        public virtual bool OnTouchEvent(MotionEvent e)
        {
            if (!Clickable)
            {
                return false;
            }
            // Any Up clicks an enabled clickable view here, even with no Down before it, while
            // Android clicks only after a Down put the view in the pressed state, with the finger
            // still inside it and no long press fired.
            if (Enabled && e.Action == MotionEventActions.Up)
            {
                PerformClick();
            }
            return true;
        }

        public virtual bool CanScrollHorizontally(int direction) => false;

        protected virtual void OnDraw(Canvas canvas)
        {
        }

        protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            SetMeasuredDimension(MeasureSpec.GetSize(widthMeasureSpec), MeasureSpec.GetSize(heightMeasureSpec));
        }

        protected void SetMeasuredDimension(int measuredWidth, int measuredHeight)
        {
            MeasuredWidth = measuredWidth;
            MeasuredHeight = measuredHeight;
        }

        protected virtual void OnFinishInflate()
        {
        }

        internal void FinishInflate() => OnFinishInflate();

        internal virtual View FindViewTraversal(int id) => Id == id ? this : null;

        private void SetFocused(bool focused)
        {
            _focused = focused;
            OnFocusChangeListener?.OnFocusChange(this, focused);
        }

        public interface IOnClickListener : IJavaObject
        {
            void OnClick(View v);
        }

        public interface IOnTouchListener : IJavaObject
        {
            bool OnTouch(View v, MotionEvent e);
        }

        public interface IOnFocusChangeListener : IJavaObject
        {
            void OnFocusChange(View v, bool hasFocus);
        }

        public class AccessibilityDelegate : Java.Lang.Object
        {
        }

        public static class MeasureSpec
        {
            private const int ModeMask = unchecked((int)0xC0000000);

            public static int MakeMeasureSpec(int size, MeasureSpecMode mode) => (size & ~ModeMask) | ((int)mode & ModeMask);

            public static MeasureSpecMode GetMode(int measureSpec) => (MeasureSpecMode)(measureSpec & ModeMask);

            public static int GetSize(int measureSpec) => measureSpec & ~ModeMask;
        }

        private sealed class ClickImplementor : Java.Lang.Object, IOnClickListener
        {
            public EventHandler Handler;

            public void OnClick(View v) => Handler?.Invoke(v, EventArgs.Empty);
        }
    }
}
