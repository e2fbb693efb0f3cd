/*
 * Paints a divider drawable below each attached RecyclerView row except the last one on screen.
 * GetItemOffsets clears the offsets of the adapter's final item and otherwise defers to the base
 * class. OnDraw runs before the rows are drawn, placing each divider just under a row's bottom
 * margin across the parent's padded width.
 */
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Views;
using AndroidX.RecyclerView.Widget;

namespace AndroidApp.Source.Util
{
    public class DividerItemDecorator : RecyclerView.ItemDecoration
    {
        private Drawable mDivider;
        public DividerItemDecorator(Drawable divider)
        {
            mDivider = divider;
        }

        public override void GetItemOffsets(Rect outRect, View view, RecyclerView parent, RecyclerView.State state)
        {
            // Compares the adapter position with the state's item count, so only the last adapter
            // item is singled out here, not the last visible row.
            int position = parent.GetChildAdapterPosition(view);
            //skip drawing the last view so we don't have an extraneous divder line
            if (position == state.ItemCount - 1)
            {
                outRect.SetEmpty();
                return;
            }
            base.GetItemOffsets(outRect, view, parent, state);
        }

        public override void OnDraw(Canvas canvas, RecyclerView parent, RecyclerView.State state)
        {
            int left = parent.PaddingLeft;
            int right = parent.Width - parent.PaddingRight;
            int childCount = parent.ChildCount;

            // The loop stops one short, so the last attached child gets no divider; with zero or
            // one child nothing is drawn.
            for (int i = 0; i < childCount - 1; i++)
            {
                View child = parent.GetChildAt(i);
                var layoutParams = child.LayoutParameters.JavaCast<RecyclerView.LayoutParams>();
                // Top is the row's bottom plus its bottom margin, and the height is the drawable's
                // intrinsic height. Left and right come from the parent's width minus its padding.
                int top = child.Bottom + layoutParams.BottomMargin;
                int bot = top + mDivider.IntrinsicHeight;

                mDivider.SetBounds(left, top, right, bot);
                mDivider.Draw(canvas);

            }
        }
    }
}
