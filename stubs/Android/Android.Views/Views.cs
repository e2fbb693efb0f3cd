// Stand-in for the rest of Android.Views: LayoutInflater, Window, touch and key events, the touch slop, menu items, the view enums and overlay.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Widget;
using AndroidStandIn;

namespace Android.Views
{
    public class LayoutInflater : Java.Lang.Object
    {
        private LayoutInflater(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot) => LayoutInflation.Inflate(Context, resource, root, attachToRoot);
    }

    public class InflateException : Java.Lang.RuntimeException
    {
        /// <summary>
        /// The inner exception is folded into the message text and not kept as the cause, unlike
        /// Android's InflateException(message, cause), which keeps the cause.
        /// </summary>
        public InflateException(string message, Exception inner = null) : base(message + (inner == null ? "" : ": " + inner))
        {
        }
    }

    // A window: a decor frame holding the content frame (android.R.id.content) that content views go into.
    public class Window : Java.Lang.Object
    {
        internal Window(Context context)
        {
            var decor = new DecorFrame(context);
            ContentFrame = new FrameLayout(context) { Id = Android.Resource.Id.Content };
            decor.AddView(ContentFrame, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
            DecorView = decor;
        }

        public View DecorView { get; }

        public WindowManagerLayoutParams Attributes { get; set; } = new WindowManagerLayoutParams();

        public Color StatusBarColor { get; private set; }

        public Drawable BackgroundDrawable { get; private set; }

        public View CurrentFocus => DecorView.FindFocus();

        internal FrameLayout ContentFrame { get; }

        public void SetStatusBarColor(Color color) => StatusBarColor = color;

        public void SetBackgroundDrawable(Drawable drawable) => BackgroundDrawable = drawable;

        public View FindViewById(int id) => DecorView.FindViewById(id);

        internal void SetContentView(View view)
        {
            ContentFrame.RemoveAllViews();
            ContentFrame.AddView(view, view.LayoutParameters ?? new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
        }

        internal void SetContentView(Context context, int layoutResID)
        {
            ContentFrame.RemoveAllViews();
            LayoutInflater.From(context).Inflate(layoutResID, ContentFrame, true);
        }

        internal sealed class DecorFrame : FrameLayout
        {
            public DecorFrame(Context context) : base(context)
            {
            }
        }
    }

    public class WindowManagerLayoutParams : ViewGroup.LayoutParams
    {
        public WindowManagerLayoutParams() : base(MatchParent, MatchParent)
        {
        }
    }

    public class ViewOverlay : Java.Lang.Object
    {
        public List<Drawable> Drawables { get; } = new List<Drawable>();

        /// <summary>
        /// The drawable is only kept in Drawables, and nothing is drawn; Android draws an overlay's
        /// drawables over its view.
        /// </summary>
        public void Add(Drawable drawable) => Drawables.Add(drawable);
    }

    // A touch event; it carries the views from the root to the touched one (Android finds them from coordinates).
    public sealed class MotionEvent : Java.Lang.Object
    {
        private readonly IList<View> _path;

        internal MotionEvent(MotionEventActions action, IList<View> path)
        {
            Action = action;
            _path = path;
        }

        public MotionEventActions Action { get; }

        // Views have no size on the stand-in: the finger lands just inside the tapped view's top left corner.
        public float RawX => 1;

        public float RawY => 1;

        /// <summary>
        /// GetX and GetY give 1 to every view along the path, where Android gives each view the
        /// point in its own coordinates, so an ancestor would see a different value from the tapped
        /// view.
        /// </summary>
        public float GetX() => 1;

        public float GetY() => 1;

        internal View ChildOnPath(ViewGroup parent)
        {
            var index = _path.IndexOf(parent);
            return index >= 0 && index + 1 < _path.Count ? _path[index + 1] : null;
        }
    }

    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3
    }

    public class ViewConfiguration : Java.Lang.Object
    {
        private ViewConfiguration()
        {
        }

        public static ViewConfiguration Get(Context context) => new ViewConfiguration();

        // Android's 8dp touch slop at the stand-in's density.
        public int ScaledTouchSlop => (int) (8 * AndroidStandIn.ResourceTable.Density);
    }

    public class KeyEvent : Java.Lang.Object
    {
        /// <summary>
        /// The key code is dropped: this stub keeps only the action and has no KeyCode, unlike
        /// Android's KeyEvent, which keeps the code it was made with.
        /// </summary>
        public KeyEvent(KeyEventActions action, Keycode code)
        {
            Action = action;
        }

        public KeyEventActions Action { get; }
    }

    public enum KeyEventActions
    {
        Down = 0,
        Up = 1
    }

    public enum Keycode
    {
        Back = 4
    }

    public interface IMenuItem : IJavaObject
    {
        int ItemId { get; }
    }

    internal sealed class MenuItem : Java.Lang.Object, IMenuItem
    {
        public MenuItem(int itemId)
        {
            ItemId = itemId;
        }

        public int ItemId { get; }
    }

    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    public enum ImportantForAccessibility
    {
        Auto = 0,
        Yes = 1,
        No = 2,
        NoHideDescendants = 4
    }

    public enum LayerType
    {
        Hardware = 2
    }

    public enum MeasureSpecMode
    {
        Unspecified = 0,
        Exactly = 0x40000000,
        AtMost = unchecked((int)0x80000000)
    }

    [Flags]
    public enum SoftInput
    {
        AdjustPan = 0x20
    }
}

namespace Android.Views.Accessibility
{
    public enum Action
    {
        AccessibilityFocus = 64
    }
}
