/*
 * Maps the current culture's two-letter language code to a DisplayLanguage. It reads the culture
 * on each call: "es-MX" gives Spanish, "en-GB" gives English, and any other language, such as
 * "fr", gives None.
 */
using System.Globalization;
using Shared.Resources.Localization;
using Shared.Source.Util.Extensions;

namespace Shared.Source.Util
{
    internal static class CultureHelper
    {
        public static DisplayLanguage GetDisplayLanguage()
        {
            var twoLetter = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
            switch (twoLetter)
            {
                case "es":
                    return DisplayLanguage.Spanish;
                case "en":
                    return DisplayLanguage.English;
                default:
                    return DisplayLanguage.None;
            }
        }
    }
}
