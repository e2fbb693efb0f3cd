using AndroidX.RecyclerView.Widget;

namespace AndroidApp.Source.Util
{
    public static class SnapHelperExtensions
    {
        public static int GetSnapPosition(this SnapHelper snapHelper, RecyclerView recyclerView)
        {
            var layoutManager = recyclerView.GetLayoutManager() as RecyclerView.LayoutManager;
            if (layoutManager == null)
            {
                return -1;
            }
            var snapView = snapHelper.FindSnapView(layoutManager);
            if (snapView == null)
            {
                return -1;
            }
            return layoutManager.GetPosition(snapView);
        }
    }
}
