/*
 * Draws a centered row of circular page indicators in a band under a horizontally paging
 * RecyclerView. GetItemOffsets reserves mIndicatorHeight pixels below each item, and OnDrawOver
 * paints after the children. It first draws every indicator as an outline in the inactive color,
 * then draws one active-color circle for the first visible item. That circle is shifted toward the
 * next indicator as the page is dragged. All sizes are dp values scaled by the system display
 * density, and one Paint is shared, with each pass setting its color before drawing.
 */
using Android.Content.Res;
using Android.Graphics;
using Android.Views.Animations;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Java.Lang;

namespace AndroidApp.Source.Util
{
    public class CirclePagerIndicatorDecoration : RecyclerView.ItemDecoration
    {
        /// <summary>
        /// Height of the reserved band in pixels; at density 2 this is 60 px, and the circles sit
        /// 30 px above the parent's bottom edge.
        /// </summary>
        private int mIndicatorHeight = (int)(DP * 30);

        private float mIndicatorStrokeWidth = DP * 4;

        /// <summary>
        /// Used as each circle's diameter (radius is half of it) and, with the padding, as the step
        /// between circle centers.
        /// </summary>
        private float mIndicatorItemLength = DP * 4;

        /**
         * Padding between indicators
         */
        private float mIndicatorItemPadding = DP * 8;

        /**
         * Some cosmetic stuff
         */
        private AccelerateDecelerateInterpolator mInterpolator = new AccelerateDecelerateInterpolator();

        /**
         * Our paint
         */
        private Paint mPaint = new Paint();

        private Color colorActive = Color.Black;
        private Color colorInactive = Color.Gray;

        /// <summary>
        /// Static, so it is read from system display metrics before any instance field initializer
        /// above multiplies by it; it uses the system density, not the RecyclerView's own context.
        /// </summary>
        private static float DP = Resources.System.DisplayMetrics.Density;

        /// <summary>
        /// Stroke style makes both the inactive and the active circles outlines rather than filled
        /// dots.
        /// </summary>
        public CirclePagerIndicatorDecoration()
        {
            mPaint.StrokeWidth = mIndicatorStrokeWidth;
            mPaint.SetStyle(Paint.Style.Stroke);
            mPaint.AntiAlias = true;
        }

        public override void OnDrawOver(Canvas c, RecyclerView parent, RecyclerView.State state)
        {
            base.OnDrawOver(c, parent, state);

            // Zero or one item draws nothing, since a single page needs no indicator.
            var itemCount = parent.GetAdapter().ItemCount;

            if (itemCount > 1)
            {
                // center horizontally, calculate width and subtract half from center
                var totalLength = mIndicatorItemLength * itemCount;
                // Worked example at density 2 with 3 items: 3 × 8 px lengths + 2 × 16 px gaps = 56
                // px. On a 1080 px wide parent the row starts at (1080 − 56) / 2 = 512.
                var paddingBetweenItems = Math.Max(0, itemCount - 1) * mIndicatorItemPadding;
                var indicatorTotalWidth = totalLength + paddingBetweenItems;
                var indicatorStartX = (parent.Width - indicatorTotalWidth) / 2F;

                // center vertically in the allotted space
                var indicatorPosY = parent.Height - mIndicatorHeight / 2F;
                // Inactive circles are drawn first so the highlight drawn afterwards lies on top
                // of one of them.
                drawInactiveIndicators(c, indicatorStartX, indicatorPosY, itemCount);

                // find active page (which should be highlighted)
                var layoutManager = (LinearLayoutManager)parent.GetLayoutManager();
                // First visible position needs the layout manager to be a LinearLayoutManager
                // (hard cast). NoPosition means no child is laid out, so only the inactive row is
                // shown.
                var activePosition = layoutManager.FindFirstVisibleItemPosition();
                if (activePosition == RecyclerView.NoPosition)
                {
                    return;
                }

                // find offset of active page (if the user is scrolling)
                var activeChild = layoutManager.FindViewByPosition(activePosition);
                // Left turns negative as the active page slides off to the left. Example: left
                // −270 on a 1080 px page gives raw progress 0.25, which the accelerate-decelerate
                // curve maps to about 0.146.
                var left = activeChild.Left;
                var width = activeChild.Width;
                // onPageScrolled is only fired in LTR, so only do the same here
                var progress = mInterpolator.GetInterpolation(left * -1 / (float)width);

                // The highlight is positioned from the first visible item plus the scroll
                // progress, so it moves between two indicators during a swipe.
                drawHighlights(c, indicatorStartX, indicatorPosY, activePosition, progress);
            }
        }

        /// <summary>
        /// Circle centers start at indicatorStartX and step by diameter plus padding, so the i-th
        /// center is at indicatorStartX + i × itemWidth.
        /// </summary>
        private void drawInactiveIndicators(Canvas c, float indicatorStartX, float indicatorPosY, int itemCount)
        {
            mPaint.Color = colorInactive;

            // width of item indicator including padding
            var itemWidth = mIndicatorItemLength + mIndicatorItemPadding;

            var start = indicatorStartX;
            for (var i = 0; i < itemCount; i++)
            {
                // draw the line for every item
                c.DrawCircle(start, indicatorPosY, mIndicatorItemLength / 2F, mPaint);
                start += itemWidth;
            }
        }

        private void drawHighlights(Canvas c, float indicatorStartX, float indicatorPosY, int highlightPosition,
            float progress)
        {
            mPaint.Color = colorActive;

            // width of item indicator including padding
            var itemWidth = mIndicatorItemLength + mIndicatorItemPadding;

            // Exact zero means the page is resting in place, so the highlight sits directly on its
            // own indicator.
            if (progress == 0F) {
                // no swipe, draw a normal indicator
                var highlightStart = indicatorStartX + itemWidth * highlightPosition;
                c.DrawCircle(highlightStart, indicatorPosY, mIndicatorItemLength / 2F, mPaint);

            }
            else {
                // During a drag the highlight moves by progress × itemWidth; with a 24 px step and
                // progress 0.146 it shifts about 3.5 px toward the next circle.
                var highlightStart = indicatorStartX + itemWidth * highlightPosition;
                // calculate partial highlight
                var partialLength = mIndicatorItemLength * progress + mIndicatorItemPadding * progress;

                // draw the cut off highlight
                c.DrawCircle(highlightStart + partialLength, indicatorPosY, mIndicatorItemLength / 2F, mPaint);
            }

            
        }

        public override void GetItemOffsets(Rect outRect, View view, RecyclerView parent, RecyclerView.State state)
        {
            base.GetItemOffsets(outRect, view, parent, state);

            // Applied to every item, so each child leaves the same bottom band free for the
            // indicators.
            outRect.Bottom = mIndicatorHeight;
        }
    }
}
