// Stand-in for AndroidX.RecyclerView.Widget.RecyclerView: on each layout it asks its adapter for every item and keeps the item views as its children, in order.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using AndroidStandIn;

namespace AndroidX.RecyclerView.Widget
{
    [Register("androidx/recyclerview/widget/RecyclerView")]
    public class RecyclerView : ViewGroup
    {
        public const int NoPosition = -1;
        public const int ScrollStateIdle = 0;
        private readonly List<ViewHolder> _holders = new List<ViewHolder>();
        private readonly Dictionary<int, Stack<ViewHolder>> _pool = new Dictionary<int, Stack<ViewHolder>>();
        private readonly List<ItemDecoration> _decorations = new List<ItemDecoration>();
        private readonly List<IOnItemTouchListener> _itemTouchListeners = new List<IOnItemTouchListener>();
        private IOnItemTouchListener _activeItemTouchListener;
        private Adapter _adapter;
        private LayoutManager _layout;
        private bool _layoutRequested;

        public RecyclerView(Context context) : base(context)
        {
            // This stub gives every new RecyclerView a vertical LinearLayoutManager; the AndroidX
            // RecyclerView has no layout manager until one is set or named in the layout's
            // attributes, and until then it skips layout.
            SetLayoutManager(new LinearLayoutManager(context));
        }

        public RecyclerView(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        public RecyclerView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            SetLayoutManager(new LinearLayoutManager(context));
        }

        protected RecyclerView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public bool HasFixedSize { get; set; }

        public bool NestedScrollingEnabled { get; set; } = true;

        public void SetAdapter(Adapter adapter)
        {
            if (_adapter != null)
            {
                _adapter.Observers.Remove(this);
                RecycleAll();
                _pool.Clear();
            }
            _adapter = adapter;
            adapter?.Observers.Add(this);
            RequestLayout();
        }

        public Adapter GetAdapter() => _adapter;

        public void SetLayoutManager(LayoutManager layout)
        {
            _layout = layout;
            if (layout != null)
            {
                layout.RecyclerView = this;
            }
            RequestLayout();
        }

        public LayoutManager GetLayoutManager() => _layout;

        /// <summary>
        /// The decoration is only stored in this stub: its offsets and drawing are never applied,
        /// while RecyclerView adds GetItemOffsets to each child's bounds and calls OnDraw and
        /// OnDrawOver when drawing.
        /// </summary>
        public void AddItemDecoration(ItemDecoration decor) => _decorations.Add(decor);

        public void AddOnItemTouchListener(IOnItemTouchListener listener) => _itemTouchListeners.Add(listener);

        public int GetChildAdapterPosition(View child) => GetChildViewHolder(child)?.AdapterPosition ?? NoPosition;

        public ViewHolder GetChildViewHolder(View child) => _holders.FirstOrDefault(h => h.ItemView == child);

        public ViewHolder FindViewHolderForAdapterPosition(int position) => _holders.FirstOrDefault(h => h.AdapterPosition == position);

        // A scroll to an item: it becomes the first visible one.
        public void SmoothScrollToPosition(int position) => (_layout as LinearLayoutManager)?.ScrollTo(position);

        // Layout happens on the next turn of the main looper, once for any number of requests.
        public override void RequestLayout()
        {
            if (_layoutRequested || _layout == null)
            {
                return;
            }
            _layoutRequested = true;
            Post(LayoutChildren);
        }

        public override LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new LayoutParams(base.GenerateLayoutParams(attrs));

        public override bool OnInterceptTouchEvent(MotionEvent e)
        {
            _activeItemTouchListener = _itemTouchListeners.FirstOrDefault(l => l.OnInterceptTouchEvent(this, e));
            return _activeItemTouchListener != null;
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            if (_activeItemTouchListener == null)
            {
                return base.OnTouchEvent(e);
            }
            _activeItemTouchListener.OnTouchEvent(this, e);
            return true;
        }

        private void LayoutChildren()
        {
            _layoutRequested = false;
            RecycleAll();
            for (var position = 0; position < (_adapter?.ItemCount ?? 0); position++)
            {
                var type = _adapter.GetItemViewType(position);
                var holder = _pool.TryGetValue(type, out var pooled) && pooled.Count > 0 ? pooled.Pop() : _adapter.CreateViewHolder(this, type);
                holder.Position = position;
                _adapter.OnBindViewHolder(holder, position);
                var layoutParams = holder.ItemView.LayoutParameters;
                AddView(holder.ItemView, layoutParams as LayoutParams ?? new LayoutParams(layoutParams ?? new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent)));
                _holders.Add(holder);
            }
        }

        private void RecycleAll()
        {
            foreach (var holder in _holders)
            {
                RemoveView(holder.ItemView);
                _adapter?.OnViewRecycled(holder);
                holder.Position = NoPosition;
                if (!_pool.TryGetValue(holder.ItemViewType, out var pooled))
                {
                    pooled = new Stack<ViewHolder>();
                    _pool[holder.ItemViewType] = pooled;
                }
                pooled.Push(holder);
            }
            _holders.Clear();
        }

        public abstract class Adapter : Java.Lang.Object
        {
            internal List<RecyclerView> Observers { get; } = new List<RecyclerView>();

            public abstract int ItemCount { get; }

            public virtual int GetItemViewType(int position) => 0;

            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);

            public abstract void OnBindViewHolder(ViewHolder holder, int position);

            public virtual void OnViewRecycled(Java.Lang.Object holder)
            {
            }

            public ViewHolder CreateViewHolder(ViewGroup parent, int viewType)
            {
                var holder = OnCreateViewHolder(parent, viewType);
                holder.ItemViewType = viewType;
                return holder;
            }

            public void NotifyDataSetChanged()
            {
                foreach (var recyclerView in Observers)
                {
                    recyclerView.RequestLayout();
                }
            }
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(View itemView)
            {
                ItemView = itemView ?? throw new Java.Lang.IllegalArgumentException("itemView may not be null");
            }

            public View ItemView { get; }

            public int AdapterPosition => Position;

            public int ItemViewType { get; internal set; }

            internal int Position { get; set; } = NoPosition;
        }

        public abstract class ItemDecoration : Java.Lang.Object
        {
            public virtual void GetItemOffsets(Rect outRect, View view, RecyclerView parent, State state)
            {
                outRect.SetEmpty();
            }

            public virtual void OnDraw(Canvas c, RecyclerView parent, State state)
            {
            }

            public virtual void OnDrawOver(Canvas c, RecyclerView parent, State state)
            {
            }
        }

        public class State : Java.Lang.Object
        {
            public int ItemCount { get; internal set; }
        }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public LayoutParams(ViewGroup.LayoutParams source) : base(source)
            {
            }
        }

        public abstract class LayoutManager : Java.Lang.Object
        {
            internal RecyclerView RecyclerView { get; set; }

            public int ChildCount => RecyclerView?.ChildCount ?? 0;

            public int GetPosition(View view) => RecyclerView?.GetChildAdapterPosition(view) ?? NoPosition;

            public virtual View FindViewByPosition(int position) => RecyclerView?.FindViewHolderForAdapterPosition(position)?.ItemView;
        }

        public interface IOnItemTouchListener : IJavaObject
        {
            bool OnInterceptTouchEvent(RecyclerView rv, MotionEvent e);

            void OnTouchEvent(RecyclerView rv, MotionEvent e);

            void OnRequestDisallowInterceptTouchEvent(bool disallowIntercept);
        }

        public abstract class OnScrollListener : Java.Lang.Object
        {
            public virtual void OnScrolled(RecyclerView recyclerView, int dx, int dy)
            {
            }

            public virtual void OnScrollStateChanged(RecyclerView recyclerView, int newState)
            {
            }
        }
    }

    // Items in a row or column; the first visible one is where the last scroll went.
    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public const int Horizontal = 0;
        public const int Vertical = 1;
        private int _first;

        public LinearLayoutManager(Context context) : this(context, Vertical, false)
        {
        }

        /// <summary>
        /// Both arguments are ignored in this stub, so the items are not laid out horizontally or
        /// in reverse as RecyclerView's LinearLayoutManager would do.
        /// </summary>
        public LinearLayoutManager(Context context, int orientation, bool reverseLayout)
        {
        }

        public int FindFirstVisibleItemPosition() => ChildCount == 0 ? RecyclerView.NoPosition : Math.Min(_first, ChildCount - 1);

        internal void ScrollTo(int position) => _first = Math.Max(0, position);
    }

    public abstract class SnapHelper : Java.Lang.Object
    {
        /// <summary>
        /// Empty in this stub, so nothing snaps after a scroll or fling; the AndroidX helper
        /// registers listeners on the RecyclerView and scrolls to the view FindSnapView returns.
        /// </summary>
        public void AttachToRecyclerView(RecyclerView recyclerView)
        {
        }

        public abstract View FindSnapView(RecyclerView.LayoutManager layoutManager);
    }

    // Snaps to the first visible item.
    public class LinearSnapHelper : SnapHelper
    {
        public override View FindSnapView(RecyclerView.LayoutManager layoutManager)
        {
            var linear = layoutManager as LinearLayoutManager;
            return linear == null ? null : layoutManager.FindViewByPosition(linear.FindFirstVisibleItemPosition());
        }
    }
}
