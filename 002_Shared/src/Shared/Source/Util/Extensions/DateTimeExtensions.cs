using System;
using System.Globalization;
using Shared.Resources.Localization;

namespace Shared.Source.Util.Extensions
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// This is an IANA id covering both EST and EDT, so conversions follow daylight saving.
        /// </summary>
        static readonly TimeZoneInfo EstTimeZone = TimeZoneInfo.FindSystemTimeZoneById("America/New_York");

        /// <summary>
        /// Returns a string like "Last Update: <date>" using the formatting string provided
        ///
        /// If the date is null, the "unavailable" formatting string gets returned instead
        /// </summary>
        public static string ToBalanceDate(this DateTime? dateTime, string formattingString = null)
        {
            // With no date, formattingString is ignored and the unavailable text is returned as it
            // is.
            return dateTime.HasValue
                ? dateTime.Value.ToBalanceDate(formattingString ?? LocalizedStrings.Dashboard_Balance_Date_Available)
                : LocalizedStrings.Dashboard_Balance_Date_Unavailable;
        }

        public static string ToBalanceDate(this DateTime dateTime, string formattingString)
        {
            // The short date fills {0} of formattingString, e.g. "Last Update: {0}" gives "Last
            // Update: 11/25/2019".
            return dateTime.ToEstString().Format(formattingString);
        }

        /*
         * Returns a string representing the current EST date in the current Device Culture locale
         * Underlying assumption is that EST is the timezone of our API Data.
         * The data is not permitted to be user-editable, and therefore we can rely on this without
         * needing to account for user-editable data, or dynamic timezones.
         *
         * Examples:
         *   E_US, EST, 2019-11-25 16:31:01 => "11/25/2019"
         *   E_US, EDT, 2019-09-15 16:31:01 => "9/15/2019"
         *   Es_ES, EST, 2019-11-25 16:31:01 => "25/11/2019"
         *   Es_ES, EDT, 2019-09-15 16:31:01 => "15/09/2019"
         *   Hi_IN, EST, 2019-11-25 16:31:01 => "25-11-2019"
         *   Hi_IN, EDT, 2019-09-15 16:31:01 => "15-09-2019"
         */
        public static string ToEstString(this DateTime? dateTime, string defaultValue = "")
        {
            return dateTime.HasValue
                ? dateTime.Value.ToEstString()
                : defaultValue;
        }

        public static string ToEstString(this DateTime dateTime)
        {
            // Assumption here is that CurrentCulture will be updated elsewhere when locale changes.
            // Access at the moment printing needs to take place rather than storing a static variable across locale changes.
            var format = CultureInfo.CurrentCulture;
            // ConvertTime treats a DateTime whose Kind is Unspecified as local time, so the Kind
            // of the input decides the source zone.
            return TimeZoneInfo.ConvertTime(dateTime, EstTimeZone).ToString("d", format);
        }
    }
}
