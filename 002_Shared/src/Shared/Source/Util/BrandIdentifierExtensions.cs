/*
 * Maps a dashboard brand identifier to the accessibility text for that brand's logo. Every case
 * returns a fixed string from AccessibilityStrings.
 */
using static Shared.Source.GraphQL.AppModels.DashboardModel;
using BrandId = Shared.Source.GraphQL.AppModels.DashboardModel.BrandIdentifier;
using Shared.Resources.Localization;

namespace Shared.Source.Util
{
    public static class BrandIdentifierExtensions
    {
        public static string AccessibilityString(this BrandIdentifier brandIdentifier)
        {
            switch (brandIdentifier)
            {
                case BrandId.EmployeeMobile:
                    return AccessibilityStrings.RenreVo_Logo;
                case BrandId.PritaTra401K:
                    return AccessibilityStrings.Pritatra_Logo;
                // Two identifiers, this one and the next, share one label.
                case BrandId.Rplink:
                    return AccessibilityStrings.Veldania_Logo;
                case BrandId.Ml:
                    return AccessibilityStrings.Veldania_Logo;
                case BrandId.SolveLio:
                    return AccessibilityStrings.SolveLio_Logo;
                case BrandId.Mutual:
                    return AccessibilityStrings.Mutual_Of_Norvinia_Logo;
                case BrandId.BralenoSachs:
                    return AccessibilityStrings.Braleno_Logo;
                case BrandId.Alletro:
                    return AccessibilityStrings.Alletro_Logo;
                case BrandId.Fisher:
                    return AccessibilityStrings.Fisher_Investments_Logo;
                case BrandId.Synergy:
                    return AccessibilityStrings.Synergy_Logo;
                case BrandId.Vanguard:
                    return AccessibilityStrings.Vanguard_Logo;
            }

            // Any identifier without a case, including an undefined value cast to the enum, falls
            // back to the same label as EmployeeMobile rather than throwing.
            return AccessibilityStrings.RenreVo_Logo;
        }
    }
}
