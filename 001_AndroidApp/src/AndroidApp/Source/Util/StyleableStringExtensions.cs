/*
 * Converts a platform-neutral StyleableString into an Android SpannableString. Each entry in Spans
 * is a start and length, and each becomes one span.
 */
using Android.Text.Style;
using System;
using Android.Text;
using Android.Graphics;
using Shared.Source.Util;

namespace AndroidApp.Source.Util
{
    public static class StyleableStringExtensions
    {
        private const float PercentSignRelativeSize = 0.75f;
        private const float DollarSignRelativeSize = 0.75f;
        
        public static SpannableString ToSpannableString(this StyleableString source)
        {
            var spannable = new SpannableString(source.String);

            foreach (var (start, length, style) in source.Spans)
            {
                // Exclusive on both ends means text inserted later at a range's edge does not
                // inherit its style.
                var flags = SpanTypes.ExclusiveExclusive;
                var mapping = MapStyle(style);
                // The end index is exclusive: start 0 with length 1 covers only the first
                // character.
                spannable.SetSpan(mapping, start, start + length, flags);
            }

            return spannable;
        }

        private static Java.Lang.Object MapStyle(StyleableString.Styles style)
        {
            // Currency symbols and percent signs shrink to 75% of the surrounding text size, and
            // emphasized text becomes bold. Any other style gets a normal-weight span, which
            // leaves the text unstyled.
            return style switch
            {
                StyleableString.Styles.EmphasizedText => new StyleSpan(TypefaceStyle.Bold),
                StyleableString.Styles.CurrencySymbol => new RelativeSizeSpan(DollarSignRelativeSize),
                StyleableString.Styles.PercentSign => new RelativeSizeSpan(PercentSignRelativeSize),
                _ => new StyleSpan(TypefaceStyle.Normal),
            };
        }
    }
}
