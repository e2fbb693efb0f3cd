/*
 * Formats numbers as percent, dollar and grouped strings, and clamps, truncates or trims numeric
 * values. The styleable percent helpers scale a fraction by 100 and pass the text to
 * ToPercentStyleableString. The dollar formatter uses a shared en-US culture whose currency
 * settings are overwritten on each call.
 */
using System;
using System.Globalization;
using Shared.Resources.Localization;

namespace Shared.Source.Util.Extensions
{
    public static class NumberExtensions
    {
        static readonly CultureInfo EnUsCultureInfo = new CultureInfo("en-US");

        public static StyleableString GetStyleablePercentOrNA(this decimal? field, int optionalDecimalPlaces = 2)
        {
            if (!field.HasValue)
            {
                return new StyleableString(LocalizedStrings.NotAvailable);
            }
            // The places are optional digits: 2 gives "0.##", so 0.0654 becomes "6.54" and 0.5
            // becomes "50", with no trailing zeros.
            var formatString = new string('#', optionalDecimalPlaces);
            return (field.Value * 100).ToString("0." + formatString).ToPercentStyleableString();
        }

        public static StyleableString GetStyleablePercentOrNotAvailable(this decimal? field, int optionalDecimalPlaces = 2)
        {
            if (!field.HasValue)
            {
                // Same as above, except the unavailable text comes from AccessibilityStrings.
                return new StyleableString(AccessibilityStrings.NotAvailable);
            }
            var formatString = new string('#', optionalDecimalPlaces);
            return (field.Value * 100).ToString("0." + formatString).ToPercentStyleableString();
        }

        public static string ToPercentValueString(this int inValue)
        {
            // Unlike the decimal overload, this neither multiplies by 100 nor adds a symbol; 7
            // gives "7".
            return $@"{inValue:0.##}";
        }

        /*
         * Translates an decimal to a percent-style value
         *
         * Examples:
         * .9 => "90%"
         * .06 => "6%"
         * .065 => "6.5%"
         * .0654 => "6.54%"
         * .06549 => "6.55%"
         */
        public static string ToPercentValueString(this decimal inValue, string symbol = "%")
        {
            return $@"{inValue*100:0.##}{symbol}";
        }

        public static string ToPercentValueString(this decimal? inValue, string symbol = "%")
        {
            // Null gives just the symbol, e.g. "%".
            return inValue
                .Let((it) => it.ToPercentValueString(symbol))
                ?? symbol;
        }


        /*
         * Translates an decimal to a dollar-style value value
         *
         * Examples:
         * .9 => "$0.90"
         * 20 => "$20.00"
         * .065 => "$0.07"
         * 3456.0654 => "$3,456.07"
         */
        public static string ToDollarValueString(this decimal inValue, int decimalDigits = 2, string currencySymbol = "$")
        {
            // Technically robolectric should respect the tests CurrentCulture setting.
            // In reality, the setting is not respected when passing "C" and providing a culture explicitly.
            // Therefore, since we are enforcing currency in en-US with this function anyway, we will enforce this culture.
            NumberFormatInfo formatInfo = CultureInfo.CurrentCulture.NumberFormat;
            var format = EnUsCultureInfo;
            // Separators come from the current culture, so under de-DE, 3456.0654 gives
            // "$3.456,07". These settings stay on the shared instance after the call.
            format.NumberFormat.CurrencyDecimalSeparator = formatInfo.CurrencyDecimalSeparator;
            format.NumberFormat.CurrencyGroupSeparator = formatInfo.CurrencyGroupSeparator;
            // Pattern 1 puts the sign before the symbol: -5 gives "-$5.00".
            format.NumberFormat.CurrencyNegativePattern = 1;
            format.NumberFormat.CurrencySymbol = currencySymbol;
            format.NumberFormat.CurrencyDecimalDigits = decimalDigits;
            return inValue.ToString("C", format);
        }

        public static string ToNumberValueString(this int inValue)
        {
            // Grouped with the current culture's separator and no decimals, e.g. 1234567 gives
            // "1,234,567" under en-US.
            return $@"{inValue:n0}";
        }

        public static string ToNumberValueString(this decimal inValue)
        {
            return $@"{inValue:n0}";
        }

        public static decimal Limit(this decimal inVal, decimal min, decimal max)
        {
            // The max check comes first. With bounds 0 and 10, 15 gives 10 and -3 gives 0.
            return (inVal > max) ? max : (inVal < min) ? min : inVal;
        }

        public static float Limit(this float inVal, float min, float max)
        {
            return (inVal > max) ? max : (inVal < min) ? min : inVal;
        }

        public static int Limit(this int inVal, int min, int max)
        {
            return (inVal > max) ? max : (inVal < min) ? min : inVal;
        }

        public static decimal TakeLowDigits(this Int64 inVal, int maxDigits)
        {
            // Keeps the last maxDigits digits, so 123456 with 4 gives 3456. Negative input keeps
            // its sign, maxDigits 0 gives 0, and 29 or more overflows the decimal conversion.
            return inVal % (decimal)Math.Pow(10, maxDigits);
        }

        public static int ToInt(this decimal inVal)
        {
            // Truncates toward zero (2.9 gives 2, -2.9 gives -2) and throws OverflowException
            // outside int range.
            return (int)inVal;
        }
    }
}
