using Android.Text;
using Android.Widget;
using AndroidX.Core.Text;
using Shared.Source.Util;

namespace AndroidApp.Source.Util
{
    /// <summary>
    /// Naming this helper method Parse rather than ToSpanned caused the Parse method to be incorrectly called instead of Java.Lang.object.Parse, resulting in failures.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// Legacy mode separates block-level elements such as paragraphs with blank lines.
        /// </summary>
        public static ISpanned ToSpanned(this string htmlString)
        {
            return HtmlCompat.FromHtml(htmlString, HtmlCompat.FromHtmlModeLegacy);
        }

        public static void UpdateTextView(this ISpanned span, TextView view)
        {
            view.SetText(span, TextView.BufferType.Normal);
        }
    }
}
