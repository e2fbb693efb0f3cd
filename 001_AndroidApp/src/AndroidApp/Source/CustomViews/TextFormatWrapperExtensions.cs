/*
 * Extension method that wraps any TextView in a TextFormatWrapper.
 */
using Android.Widget;

namespace AndroidApp.Source.CustomViews
{
    public static class TextFormatWrapperExtensions
    {
        public static TextFormatWrapper<T> CreateTextFormatWrapper<T>(this T textView) where T : TextView
        {
            return new TextFormatWrapper<T>(textView);
        }
    }
}
