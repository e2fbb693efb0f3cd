/*
 * Turns app data into analytics parameters and user properties. An exception maps to an
 * error-source parameter. A savings rate change maps to one parameter listing each changed
 * deferral as an increase or a decrease. A plan's deferrals map to per-tax-type rate properties.
 * Tax types outside pre-tax, Roth and after-tax are dropped in both mappings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Shared.Source.GraphQL.AppModels;
using Shared.Source.Util.Extensions;
using DeferralTaxType = Shared.Source.GraphQL.AppModels.SavingsRateModel.DeferralTaxType;

namespace Shared.Source.Analytics
{
    public static class AnalyticsUtil
    {
        public static EventParameter MapExceptionToErrorSource(this Exception e)
        {
            return EventParameter.MapExceptionErrorSourceParameter(e);
        }

        public static EventParameter MapSavingsRateChangeToEventParameter(this SavingsRateChange change)
        {
            // A null change or null rate list yields an empty list. For example, PreTax raised
            // from 5 to 6 and Roth lowered from 3 to 2 give the descriptions of IncreasePreTax and
            // DecreaseRoth, in that order. A rate whose Value equals PreviousValue counts as a
            // decrease.
            var changes = change?.SavingsRates?.Where(rate => rate.Changed)
                .Select(rate => MapChange(rate.DeferralTaxType, rate.Value > rate.PreviousValue))
                .Where(value => value.HasValue)
                .Select(value => value.Value.GetDescription())
                .ToList() ?? new List<string>();
            // When nothing is left after filtering, the NotApplicable description is sent instead
            // of an empty string.
            return new EventParameter(EventParameter.Name.SavingsRateTypeChanges,
                changes.Count == 0 ? EventParameter.Value.NotApplicable.GetDescription() : string.Join(", ", changes));
        }

        /// <summary>
        /// Lazy: nothing runs until the caller enumerates, and plan is touched only after the first
        /// pair, the savings rate type, has been yielded.
        /// </summary>
        public static IEnumerable<(UserProperty.Name, string)> MapSavingsRateDataToUserProperties(SavingsRateModel.Plan plan, bool isDollars)
        {
            yield return (UserProperty.Name.SavingsRateType,
                (isDollars ? UserProperty.Value.Dollars : UserProperty.Value.Percent).GetDescription());
            foreach (var deferral in plan.Deferrals)
            {
                var name = deferral.TaxType switch
                {
                    DeferralTaxType.PreTax => UserProperty.Name.PreTaxSavingsRate,
                    DeferralTaxType.Roth => UserProperty.Name.RothSavingsRate,
                    DeferralTaxType.AfterTax => UserProperty.Name.AfterTaxSavingsRate,
                    _ => (UserProperty.Name?) null
                };
                // Deferrals of any other tax type produce no property.
                if (name == null) continue;
                var amount = isDollars ? deferral.DollarAmount : deferral.PercentageAmount;
                // "0.####" keeps at most four decimals and drops trailing zeros in the current
                // culture: 6 gives "6", 5.125 stays "5.125" and 3.14159 gives "3.1416". A missing
                // amount becomes the NotAvailable description.
                yield return (name.Value, amount.HasValue ? amount.Value.ToString("0.####") : UserProperty.Value.NotAvailable.GetDescription());
            }
        }

        private static EventParameter.Value? MapChange(DeferralTaxType taxType, bool increase)
        {
            switch (taxType)
            {
                case DeferralTaxType.PreTax:
                    return increase ? EventParameter.Value.IncreasePreTax : EventParameter.Value.DecreasePreTax;
                case DeferralTaxType.Roth:
                    return increase ? EventParameter.Value.IncreaseRoth : EventParameter.Value.DecreaseRoth;
                case DeferralTaxType.AfterTax:
                    return increase ? EventParameter.Value.IncreaseAfterTax : EventParameter.Value.DecreaseAfterTax;
                default:
                    return null;
            }
        }
    }
}
