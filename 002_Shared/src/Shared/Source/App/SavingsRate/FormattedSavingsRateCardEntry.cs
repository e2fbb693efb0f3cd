/*
 * Turns one savings-rate deferral of a given tax type into two HTML snippets for a card: the
 * amount with a small dollar or percent sign, and localized copy that names the tax type in bold.
 * The constructor picks dollar formatting when a dollar amount is given and percent formatting
 * otherwise. Each branch formats the number once and passes that same string to a value helper and
 * a copy helper. The copy helpers use an after-tax format string for AfterTax and one shared
 * format for PreTax, Roth and Unknown.
 */
using Shared.Source.GraphQL.AppModels;
using static Shared.Resources.Localization.LocalizedStrings;

namespace Shared.Source.App.SavingsRate
{
    public class FormattedSavingsRateCardEntry
    {
        public readonly string AmountHtml;
        public readonly string CopyHtml;
        public readonly SavingsRateModel.DeferralTaxType Type;

        /// <summary>
        /// Leaves AmountHtml and CopyHtml null and Type at its default value.
        /// </summary>
        public FormattedSavingsRateCardEntry()
        {
        }

        public FormattedSavingsRateCardEntry(SavingsRateModel.DeferralTaxType taxType, decimal? dollarAmount = null, decimal? percentAmount = null)
        {
            // Percent amounts arrive as fractions, so 0.065 becomes 6.5 before formatting and
            // shows as "6.5%".
            var decimalShiftFactor = 100;
            Type = taxType;

            // A dollar amount wins when both are given. When neither is given, the null percent
            // times 100 stays null and interpolates as empty, so AmountHtml is just the percent
            // sign.
            if (dollarAmount.HasValue)
            {
                // "0.##" drops trailing zeros and keeps at most two decimals: 150.00 gives "150"
                // and 150.5 gives "150.5".
                var dollars = $"{dollarAmount.Value:0.##}";
                AmountHtml = GetFormattedDollarValue(dollars);
                CopyHtml = GetFormattedDollarCopy(dollars, taxType);
            }
            else
            {
                var percent = $"{percentAmount * decimalShiftFactor:0.##}";
                AmountHtml = GetFormattedPercentValue(percent);
                CopyHtml = GetFormattedPercentCopy(percent, taxType);
            }
        }

        private static string GetFormattedDollarValue(string dollars) => $"<small>$</small>{dollars}";

        private static string GetFormattedPercentValue(string percent) => $"{percent}<small>%</small>";

        private static string GetFormattedDollarCopy(string dollars, SavingsRateModel.DeferralTaxType taxType)
        {
            var taxTypeString = $"<b>{taxType.LowercasedLocalizedName()}</b>";
            // Any tax type value outside the four named ones throws, so a new enum member needs a
            // case here and in GetFormattedPercentCopy.
            var format = taxType switch
            {
                SavingsRateModel.DeferralTaxType.AfterTax => Savings_Rate_Dollar_Format_After_Tax_Copy,
                SavingsRateModel.DeferralTaxType.PreTax => Savings_Rate_Dollar_Format_Copy,
                SavingsRateModel.DeferralTaxType.Roth => Savings_Rate_Dollar_Format_Copy,
                SavingsRateModel.DeferralTaxType.Unknown => Savings_Rate_Dollar_Format_Copy,
                _ => throw new System.InvalidOperationException()
            };
            // The format string receives the number as {0} and the bold tax type name as {1}.
            return string.Format(format, dollars, taxTypeString);
        }

        private static string GetFormattedPercentCopy(string percent, SavingsRateModel.DeferralTaxType taxType)
        {
            var taxTypeString = $"<b>{taxType.LowercasedLocalizedName()}</b>";
            var format = taxType switch
            {
                SavingsRateModel.DeferralTaxType.AfterTax => Savings_Rate_Percent_Format_After_Tax_Copy,
                SavingsRateModel.DeferralTaxType.PreTax => Savings_Rate_Percent_Format_Copy,
                SavingsRateModel.DeferralTaxType.Roth => Savings_Rate_Percent_Format_Copy,
                SavingsRateModel.DeferralTaxType.Unknown => Savings_Rate_Percent_Format_Copy,
                _ => throw new System.InvalidOperationException()
            };
            return string.Format(format, percent, taxTypeString);
        }
    }
}
