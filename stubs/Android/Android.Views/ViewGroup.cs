// Stand-in for Android.Views.ViewGroup: a view holding ordered children with their layout params; touches go down the tapped view's path.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Util;
using AndroidStandIn;

namespace Android.Views
{
    [Register("android/view/ViewGroup")]
    public class ViewGroup : View, IViewParent
    {
        private readonly List<View> _children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        protected ViewGroup(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public int ChildCount => _children.Count;

        public View GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;

        public int IndexOfChild(View child) => _children.IndexOf(child);

        public void AddView(View child) => AddView(child, -1);

        public void AddView(View child, int index) => AddView(child, index, child.LayoutParameters ?? GenerateDefaultLayoutParams());

        public void AddView(View child, LayoutParams @params) => AddView(child, -1, @params);

        public virtual void AddView(View child, int index, LayoutParams @params)
        {
            if (child.Parent != null)
            {
                throw new Java.Lang.IllegalStateException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            }
            child.LayoutParameters = @params;
            child.Parent = this;
            // An index below zero appends the child, as in Android; an index past the end also
            // appends it here, whereas Android's ViewGroup throws IndexOutOfBoundsException.
            _children.Insert(index < 0 || index > _children.Count ? _children.Count : index, child);
        }

        public virtual void RemoveView(View view)
        {
            if (_children.Remove(view))
            {
                view.Parent = null;
            }
        }

        public virtual void RemoveAllViews()
        {
            foreach (var child in _children)
            {
                child.Parent = null;
            }
            _children.Clear();
        }

        /// <summary>
        /// Android's ViewGroup returns plain LayoutParams here, but this stub returns
        /// MarginLayoutParams. A margin for one side also wins over layout_margin in this stub,
        /// while in Android a set layout_margin applies to all four sides.
        /// </summary>
        public virtual LayoutParams GenerateLayoutParams(IAttributeSet attrs)
        {
            var a = attrs as XmlAttributeSet;
            int Margin(string side, string alias) => (a?.Get(side) ?? a?.Get(alias) ?? a?.Get("layout_margin")) is string raw ? (int)ResourceTable.ParseDimension(raw) : 0;
            var layoutParams = new MarginLayoutParams(XmlAttributeSet.ParseSize(a?.Get("layout_width")), XmlAttributeSet.ParseSize(a?.Get("layout_height")));
            layoutParams.SetMargins(Margin("layout_marginLeft", "layout_marginStart"), Margin("layout_marginTop", null), Margin("layout_marginRight", "layout_marginEnd"), Margin("layout_marginBottom", null));
            return layoutParams;
        }

        protected virtual LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);

        public static int GetChildMeasureSpec(int spec, int padding, int childDimension)
        {
            var mode = MeasureSpec.GetMode(spec);
            var size = Math.Max(0, MeasureSpec.GetSize(spec) - padding);
            if (childDimension >= 0)
            {
                return MeasureSpec.MakeMeasureSpec(childDimension, MeasureSpecMode.Exactly);
            }
            if (childDimension == LayoutParams.MatchParent)
            {
                return MeasureSpec.MakeMeasureSpec(size, mode);
            }
            return MeasureSpec.MakeMeasureSpec(size, mode == MeasureSpecMode.Unspecified ? MeasureSpecMode.Unspecified : MeasureSpecMode.AtMost);
        }

        public virtual bool OnInterceptTouchEvent(MotionEvent ev) => false;

        // The touch goes to the child on the tapped view's path unless this group intercepts it or the child does not take it.
        public override bool DispatchTouchEvent(MotionEvent e)
        {
            var next = e.ChildOnPath(this);
            if (next != null && !OnInterceptTouchEvent(e) && next.DispatchTouchEvent(e))
            {
                return true;
            }
            return base.DispatchTouchEvent(e);
        }

        public override View FindFocus()
        {
            var focused = base.FindFocus();
            for (var i = 0; focused == null && i < _children.Count; i++)
            {
                focused = _children[i].FindFocus();
            }
            return focused;
        }

        internal override View FindViewTraversal(int id)
        {
            if (Id == id)
            {
                return this;
            }
            foreach (var child in _children)
            {
                var found = child.FindViewTraversal(id);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public LayoutParams(LayoutParams source) : this(source.Width, source.Height)
            {
            }

            public int Width { get; set; }

            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height)
            {
            }

            public MarginLayoutParams(LayoutParams source) : base(source)
            {
                if (source is MarginLayoutParams margins)
                {
                    SetMargins(margins.LeftMargin, margins.TopMargin, margins.RightMargin, margins.BottomMargin);
                }
            }

            public int LeftMargin { get; set; }

            public int TopMargin { get; set; }

            public int RightMargin { get; set; }

            public int BottomMargin { get; set; }

            public void SetMargins(int left, int top, int right, int bottom)
            {
                LeftMargin = left;
                TopMargin = top;
                RightMargin = right;
                BottomMargin = bottom;
            }
        }
    }
}
