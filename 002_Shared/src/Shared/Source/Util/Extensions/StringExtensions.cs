using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace Shared.Source.Util.Extensions
{
    public static class StringExtensions
    {
        public static string Format(this string source, string fmt)
        {
            // source fills {0} of fmt, which is the reverse of the argument order of
            // string.Format.
            return string.Format(fmt, source);
        }

        public static string TrimLastCharacter(this string str)
        {
            // Null and empty strings come back unchanged.
            return string.IsNullOrEmpty(str) ? str : str.Remove(str.Length - 1);
        }

        /// <summary>
        /// Returns a long https://msdn.microsoft.com/en-us/library/system.int64.aspx
        /// from a string representation of a number
        /// </summary>
        public static long SafeParseToLong(this string inString, long defaultVal = 0)
        {
            // Parsing goes through decimal and the cast truncates the fraction, so "12.7" gives
            // 12. Values outside the long range give defaultVal.
            var parsedVal = SafeParseToDecimal(inString, defaultVal);
            return parsedVal >= long.MinValue && parsedVal <= long.MaxValue ? (long)parsedVal : defaultVal;
        }

        /// <summary>
        /// Returns a decimal from a string representation of a number,
        /// parsed with the current culture.
        /// </summary>
        public static decimal SafeParseToDecimal(this string inString, decimal defaultVal = 0)
        {
            // NumberStyles.Any also accepts currency symbols, group separators, parentheses and
            // exponents, all read by the current culture.
            return decimal.TryParse(inString, NumberStyles.Any, CultureInfo.CurrentCulture, out var parsedVal)
                ? parsedVal
                : defaultVal;
        }

        public static int SafeParseToInt(this string inString, int defaultVal = 0)
        {
            var parsedVal = SafeParseToLong(inString, defaultVal);
            // Out-of-range values give defaultVal rather than being clamped.
            return parsedVal >= int.MinValue && parsedVal <= int.MaxValue ? (int)parsedVal : defaultVal;
        }

        // Removes all characters from the string that aren't .0-9
        public static string CleanDecimalString(this string inString)
        {
            // Null input throws. "$1,234.56" gives "1234.56".
            return Regex.Replace(inString, "[^.0-9]", "");
        }

        // Cleans the input string into a number format, parses it to a whole number
        // using the method "StringExtensions.SafeParseToLong" and keeps its lowest digits.
        //
        // maxDigits is the maximum number of low digits kept
        public static decimal CleanAndParseToDecimalValue(this string inString, int maxDigits)
        {
            // The leading "0" turns an empty result into "0" and ".5" into "0.5". For example,
            // "$1,234.56" becomes "01234.56", then 1234, then 234 with maxDigits 3. The "." is
            // read with the current culture's separators.
            return CleanDecimalString(inString)
                .Transform(it => "0" + it)
                .SafeParseToLong()
                .TakeLowDigits(maxDigits);
        }

        /// <summary>
        // Returns the index of the first differing character.
        //
        // For strings, 0 index based:
        // Inputs: "1234", "1234"; Output: 4
        // Inputs: "134", "1234"; Output: 1
        // Inputs: "11", "1234"; Output: 1
        // Inputs: "2", "1234"; Output: 0
        // Inputs: "", "1234"; Output: 0
        //
        // Essentially the count of the first set of matching characters [0 - n)
        /// </summary>
        public static int FindFirstDifferingChar(this string s1, string s2)
        {
            // Zip stops at the shorter string, so a full match of the shorter string returns its
            // length. A null s1 or s2 throws.
            return s1
                .Zip(s2, (cb, ca) => (cb == ca))
                .TakeWhile(it => it)
                .Count();
        }

        public static StyleableString ToPercentStyleableString(this string s)
        {
            return new StyleableString($"{s}%")
                .SetStyleWithRegex("%", StyleableString.Styles.PercentSign);
        }

        public static StyleableString ToDollarStyleableString(this string s)
        {
            // "$" is escaped because the pattern is a regex.
            return new StyleableString($"${s}")
                .SetStyleWithRegex(@"\$", StyleableString.Styles.CurrencySymbol);
        }
    }
}
