using System.Collections.Generic;
using System.Linq;
using TextRange = System.ValueTuple<int, int>;

namespace Shared.Source.Util
{
    /// <summary>
    /// A string with style information, generically defined.
    /// Each platform is responsible to defining its own set of styles, which will most likely be
    /// a wrapper around each platform's styling API.
    /// </summary>
    public class StyleableString
    {
        public enum Styles { EmphasizedText, CurrencySymbol, PercentSign };

        public string String { get; private set; }
        /// <summary>
        /// Spans is built lazily, and each enumeration reruns the chained selections.
        /// </summary>
        public IEnumerable<(int location, int length, Styles style)> Spans { get; private set; }

        public StyleableString(string source)
        {
            String = source;
            Spans = new List<(int location, int length, Styles style)>();
        }

        public StyleableString SetStyleWithRegex(string regexStr, Styles style)
        {
            // regexStr is a pattern, so special characters such as "$" must be escaped.
            var regex = new System.Text.RegularExpressions.Regex(regexStr);
            var matches = regex.Matches(String);
            var newSpans = matches.Cast<System.Text.RegularExpressions.Match>().Select(it => (it.Index, it.Length, style));
            Spans = Spans.Concat(newSpans);
            return this;
        }

        public StyleableString SetStyleForRange(TextRange range, Styles style)
        {
            // Item1 is the start index and Item2 is the length.
            var newSpan = (range.Item1, range.Item2, style);
            Spans = Spans.Append(newSpan);
            return this;
        }
    }
}
