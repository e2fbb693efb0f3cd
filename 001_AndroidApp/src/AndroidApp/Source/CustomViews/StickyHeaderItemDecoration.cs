/*
 * Draws a copy of the section header for the first visible item on top of a RecyclerView, and
 * pushes it upward when the next header reaches its bottom edge. OnDrawOver resolves and lays out
 * the header on each frame, then records the click action and the vertical extent of the drawn
 * header. OnInterceptTouchEvent reads those fields and turns touches inside that area into clicks
 * on the header. The header view holder is created through the adapter and cached until the top
 * item changes. The IStickyHeader implementation supplies the mapping from items to headers and
 * binds the header.
 */
using Android.Graphics;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using System;

namespace AndroidApp.Source.CustomViews
{
    public class StickyHeaderItemDecoration : RecyclerView.ItemDecoration, RecyclerView.IOnItemTouchListener
    {
        public interface IStickyHeader
        {
            int GetHeaderPositionForItem(int itemPosition);
            void BindHeader(RecyclerView.ViewHolder header, int position);
            bool IsHeader(int itemPosition);
            void OnHeaderLayout(View headerView);
            void OnHeaderRemoved(RecyclerView.ViewHolder header);
        }

        /// <summary>
        /// The cache key is the top item's position, so any change of top item creates and binds a
        /// new holder, even within the same section.
        /// </summary>
        private int _currentHeaderPosition = RecyclerView.NoPosition;
        private float _stickyHeaderHeight;
        private readonly int _marginHeight;
        private readonly IStickyHeader _listener;
        private RecyclerView.ViewHolder _currentHeader;
        /// <summary>
        /// The bottom of the touchable header area for the last drawn frame.
        /// </summary>
        private float _stickyHeaderYPosition;
        private Action _onHeaderClick;
        /// <summary>
        /// A child index among the attached views, not an adapter position.
        /// </summary>
        private int _startingHeaderPosition;

        /// <summary>
        /// The constructor only registers the touch listener; drawing happens once this decoration
        /// is added to the RecyclerView.
        /// </summary>
        public StickyHeaderItemDecoration(RecyclerView recyclerView, IStickyHeader listener, int marginHeight = 0, int startingHeaderPosition = 0)
        {
            _marginHeight = marginHeight;
            _listener = listener;
            _startingHeaderPosition = startingHeaderPosition;
            recyclerView.AddOnItemTouchListener(this);
        }

        public override void OnDrawOver(Canvas c, RecyclerView parent, RecyclerView.State state)
        {
            base.OnDrawOver(c, parent, state);
            // Reset on every frame, so the state of an earlier frame is not used when nothing is
            // drawn.
            _onHeaderClick = null;
            _stickyHeaderYPosition = 0;
            if (c == null) return;
            var child = parent?.GetChildAt(_startingHeaderPosition);
            if (child == null) return;
            var topChildPosition = parent.GetChildAdapterPosition(child);
            if (topChildPosition == RecyclerView.NoPosition) return;
            var headerView = GetHeaderViewForItem(topChildPosition, parent);
            if (headerView == null) return;
            LayoutHeader(parent, headerView);
            _onHeaderClick = () => headerView.CallOnClick();

            // The header is laid out at y 0, so its bottom equals its height.
            var contactPoint = headerView.Bottom;
            var childInContact = NextHeaderTouching(parent, contactPoint);

            // If the view under the header's bottom edge is itself a header, the sticky header is
            // pushed up instead of drawn at the top.
            if (childInContact != null && _listener.IsHeader(parent.GetChildAdapterPosition(childInContact)))
            {
                MoveHeader(c, headerView, childInContact);
                // The touch area then ends where the incoming header begins.
                _stickyHeaderYPosition = childInContact.Top;
                return;
            }
            DrawHeader(c, headerView);
            _stickyHeaderYPosition = _stickyHeaderHeight;
        }

        /// <summary>
        /// A top margin is added only above the first adapter item, and only when that item is not
        /// a header.
        /// </summary>
        public override void GetItemOffsets(Rect outRect, View view, RecyclerView parent, RecyclerView.State state)
        {
            if (parent == null) return;
            var position = parent.GetChildAdapterPosition(view);
            if (position == 0 && !_listener.IsHeader(position))
                outRect.Top = _marginHeight;
        }

        private View GetHeaderViewForItem(int itemPosition, RecyclerView recyclerView)
        {
            // The holder is reused only if it was built for this same item position.
            if (_currentHeader != null && _currentHeaderPosition == itemPosition)
            {
                return _currentHeader.ItemView;
            }

            // On the first call _currentHeader is still null, and it is passed to the listener as
            // is.
            _listener.OnHeaderRemoved(_currentHeader);

            var headerPosition = _listener.GetHeaderPositionForItem(itemPosition);
            if (headerPosition == RecyclerView.NoPosition) return null;

            var adapter = recyclerView.GetAdapter();
            // The holder is created with the header's own view type, then bound by the listener.
            if (!(adapter.CreateViewHolder(recyclerView, adapter.GetItemViewType(headerPosition)) is RecyclerView.ViewHolder header))
                return null;
            _listener.BindHeader(header, headerPosition);
            _currentHeaderPosition = itemPosition;
            _currentHeader = header;
            return header.ItemView;
        }

        /// <summary>
        /// Measures the header like a child of the parent: its width comes from the parent width
        /// minus padding and margins, and its height is unconstrained. If the parent's layout
        /// params are not margin params, the header is not measured again. A missing header layout
        /// param counts as 0.
        /// </summary>
        private void LayoutHeader(View parent, View header)
        {
            var widthSpec = View.MeasureSpec.MakeMeasureSpec(parent.Width, MeasureSpecMode.Exactly);
            var heightSpec = View.MeasureSpec.MakeMeasureSpec(parent.Height, MeasureSpecMode.Unspecified);
            if (!(parent.LayoutParameters is ViewGroup.MarginLayoutParams parentParams)) return;

            var horizontalPadding = parent.PaddingLeft;
            horizontalPadding += parent.PaddingRight;
            horizontalPadding += parentParams.LeftMargin;
            horizontalPadding += parentParams.RightMargin;
            var childWidthSpec = ViewGroup.GetChildMeasureSpec(widthSpec, horizontalPadding, header.LayoutParameters?.Width ?? default(int));
            var verticalPadding = parent.PaddingTop;
            verticalPadding += parent.PaddingBottom;
            verticalPadding += parentParams.TopMargin;
            verticalPadding += parentParams.BottomMargin;
            var childHeightSpec = ViewGroup.GetChildMeasureSpec(heightSpec, verticalPadding, header.LayoutParameters?.Height ?? default(int));
            header.Measure(childWidthSpec, childHeightSpec);
            var headerHeight = header.MeasuredHeight;
            _stickyHeaderHeight = headerHeight;
            // The header is laid out at the origin; its position on screen comes only from canvas
            // translation.
            header.Layout(0, 0, header.MeasuredWidth, headerHeight);
            _listener.OnHeaderLayout(header);
        }

        /// <summary>
        /// Returns the first attached child whose span contains the point, with the top inclusive
        /// and the bottom exclusive.
        /// </summary>
        private static View NextHeaderTouching(RecyclerView recyclerView, int touchPoint)
        {
            if (recyclerView == null) return null;
            for (var i = 0; i < recyclerView.ChildCount; i++)
            {
                var child = recyclerView.GetChildAt(i);
                if (child == null) continue;
                var hasNotPassed = child.Bottom > touchPoint;
                var hasReached = child.Top <= touchPoint;
                if (hasNotPassed && hasReached)
                    return child;
            }
            return null;
        }

        private static void MoveHeader(Canvas canvas, View currentHeader, View nextHeader)
        {
            canvas.Save();
            // For example, with a 60 px header and the next header's top at 40, the header is
            // drawn at -20, so 20 px of it are scrolled off.
            canvas.Translate(0, nextHeader.Top - currentHeader.Height);
            currentHeader.Draw(canvas);
            canvas.Restore();
        }

        private static void DrawHeader(Canvas canvas, View header)
        {
            canvas.Save();
            canvas.Translate(0, 0);
            header.Draw(canvas);
            canvas.Restore();
        }

        /// <summary>
        /// Touches at or above the boundary are intercepted, and the header's click runs right
        /// away. After this returns true, RecyclerView routes the rest of the gesture to
        /// OnTouchEvent, which does nothing, so the click fires once, on the first event inside the
        /// area.
        /// </summary>
        public bool OnInterceptTouchEvent(RecyclerView recyclerView, MotionEvent motionEvent)
        {
            var touchPoint = motionEvent.GetY();
            var isTouching = touchPoint <= _stickyHeaderYPosition;
            if (isTouching)
                _onHeaderClick?.Invoke();
            return isTouching;
        }

        public void OnRequestDisallowInterceptTouchEvent(bool disallow)
        {
        }

        public void OnTouchEvent(RecyclerView recyclerView, MotionEvent motionEvent)
        {
        }
    }
}
