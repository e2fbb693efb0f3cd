/*
 * Finds the adapter position of the view a SnapHelper would snap to now, or NoPosition when the
 * RecyclerView has no layout manager or the helper finds no snap view.
 */
using AndroidX.RecyclerView.Widget;

namespace AndroidApp.Source.Util
{
    public static class SnapHelperExtensions
    {
        public static int GetSnapPosition(this SnapHelper snapHelper, RecyclerView recyclerView)
        {
            var layoutManager = recyclerView.GetLayoutManager();
            if (layoutManager == null)
            {
                return RecyclerView.NoPosition;
            }
            var snapView = snapHelper.FindSnapView(layoutManager);
            if (snapView == null)
            {
                return RecyclerView.NoPosition;
            }
            return layoutManager.GetPosition(snapView);
        }
    }
}
