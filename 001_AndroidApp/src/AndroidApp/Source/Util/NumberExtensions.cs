/*
 * Converts between dp and pixels using the context's display density, returning 0 when display
 * metrics are unavailable.
 */
using Android.Content;

namespace AndroidApp.Source.Util
{
    public static class NumberExtensions
    {
        public static int DpToPx(this float dp, Context context)
        {
            var displayMetrics = context.Resources?.DisplayMetrics;
            if (displayMetrics == null)
            {
                return default;
            }
            // Adding 0.5 before the truncating cast rounds to the nearest pixel: 10 dp at density
            // 2.625 gives 26.25 + 0.5, which becomes 26.
            return (int)(dp * displayMetrics.Density + 0.5f);
        }

        public static float PxToDp(this int px, Context context)
        {
            var displayMetrics = context.Resources?.DisplayMetrics;
            if (displayMetrics == null)
            {
                return default;
            }
            return px / displayMetrics.Density;
        }
    }
}
