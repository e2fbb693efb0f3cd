/*
 * Extension method that wraps any TextView in a TextChangedWrapper.
 */
using Android.Widget;

namespace AndroidApp.Source.CustomViews
{
    public static class TextChangedListenerExtensions
    {
        public static TextChangedWrapper<T> CreateTextChangedWrapper<T>(this T view) where T : TextView
        {
            return new TextChangedWrapper<T>(view);
        }
    }
}
