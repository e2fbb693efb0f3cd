/*
 * Turns savings-rate tax types and vested-balance statuses into text from the localized string
 * resources, as extension methods on each enum. Each switch covers only named members. Any other
 * value, including VestingStatus.Unknown, gives an empty string rather than throwing, so callers
 * get empty text where there is no label.
 */
using Shared.Resources.Localization;
using DeferralTaxType = Shared.Source.GraphQL.AppModels.SavingsRateModel.DeferralTaxType;
using VestingStatus = Shared.Source.GraphQL.AppModels.VestedBalanceModel.VestingStatus;

namespace Shared.Source.GraphQL.AppModels
{
    public static class LocalizedNameExtensions
    {
        public static string LocalizedName(this DeferralTaxType taxType)
        {
            switch (taxType)
            {
                case DeferralTaxType.PreTax: return LocalizedStrings.Savings_Rate_Pre_Tax;
                case DeferralTaxType.Roth: return LocalizedStrings.Savings_Rate_Roth;
                case DeferralTaxType.AfterTax: return LocalizedStrings.Savings_Rate_After_Tax;
                default: return "";
            }
        }

        /// <summary>
        /// Lowercases with String.ToLower, which follows the current culture; an unmapped type
        /// stays an empty string.
        /// </summary>
        public static string LowercasedLocalizedName(this DeferralTaxType taxType) => taxType.LocalizedName().ToLower();

        /// <summary>
        /// Maps the same three types as LocalizedName, but to the short title strings, so both
        /// switches need updating together when a tax type is added.
        /// </summary>
        public static string ShortLocalizedName(this DeferralTaxType taxType)
        {
            switch (taxType)
            {
                case DeferralTaxType.PreTax: return LocalizedStrings.Savings_Rate_Pre_Tax_Short_Title;
                case DeferralTaxType.Roth: return LocalizedStrings.Savings_Rate_Roth_Short_Title;
                case DeferralTaxType.AfterTax: return LocalizedStrings.Savings_Rate_After_Tax_Short_Title;
                default: return "";
            }
        }

        /// <summary>
        /// Gives the longer descriptive text for each type, and empty text for anything else.
        /// </summary>
        public static string LocalizedDescription(this DeferralTaxType taxType)
        {
            switch (taxType)
            {
                case DeferralTaxType.PreTax: return LocalizedStrings.Savings_Rate_Pre_Tax_Description;
                case DeferralTaxType.Roth: return LocalizedStrings.Savings_Rate_Roth_Description;
                case DeferralTaxType.AfterTax: return LocalizedStrings.Savings_Rate_After_Tax_Description;
                default: return "";
            }
        }

        /// <summary>
        /// AfterTax is worded as contributions, not deferrals, unlike the other two types.
        /// </summary>
        public static string LocalizedNameForDeferrals(this DeferralTaxType taxType)
        {
            switch (taxType)
            {
                case DeferralTaxType.PreTax: return LocalizedStrings.Savings_Rate_Pre_Tax_Deferrals;
                case DeferralTaxType.Roth: return LocalizedStrings.Savings_Rate_Roth_Deferrals;
                case DeferralTaxType.AfterTax: return LocalizedStrings.Savings_Rate_After_Tax_Contributions;
                default: return "";
            }
        }

        public static string LocalizedName(this VestingStatus status)
        {
            switch (status)
            {
                case VestingStatus.Fullyvested: return LocalizedStrings.Vested_Balance_Vesting_Status_Full;
                case VestingStatus.Partiallyvested: return LocalizedStrings.Vested_Balance_Vesting_Status_Partial;
                case VestingStatus.Notvested: return LocalizedStrings.Vested_Balance_Vesting_Status_None;
                // VestingStatus.Unknown ends up here and shows as empty text; FromApiData uses it
                // as the fallback for API statuses it cannot map.
                default: return "";
            }
        }
    }
}
