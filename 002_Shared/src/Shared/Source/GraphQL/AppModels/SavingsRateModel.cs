/*
 * Converts a savings rate response into per-plan deferral data: whether the plan is read-only,
 * each deferral's amounts and tax type, and the deferral types the plan supports. Response values
 * for tax and deferral types go through MapEnum into the enums below. A null result becomes
 * Unknown for a tax type, and FilterNonNull is applied to the supported-type list.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Shared.Source.GraphQL.ResponseModels.SavingsRateResponse;
using Shared.Source.Util.Extensions;

namespace Shared.Source.GraphQL.AppModels
{
    public class SavingsRateModel
    {
        public List<Plan> Plans { get; private set; }

        public static SavingsRateModel FromApiData(SavingsRateResponse apiData)
        {
            var savingsRateModel = new SavingsRateModel();
            // Unguarded chain: apiData, Data, Plans and Nodes must all be non-null.
            savingsRateModel.Plans = apiData.Data.Plans.Nodes.Select(FromApiData).ToListOrEmpty();
            return savingsRateModel;
        }

        private static Plan FromApiData(Employee apiData)
        {
            return new Plan
            {
                IId = apiData.IId,
                ReadOnly = apiData.FinancialSummary.SavingsRate.ReadOnly,
                Deferrals = apiData.FinancialSummary.SavingsRate.Deferrals.Select(FromApiData).ToListOrEmpty(),
                SupportedDeferralTypes = apiData.FinancialSummary.SavingsRate.SupportedDeferralTypes
                    .Select(it => it.MapEnum<DeferralType>())
                    .FilterNonNull()
                    .ToListOrEmpty()
            };
        }

        private static Deferral FromApiData(Shared.Source.GraphQL.ResponseModels.SavingsRateResponse.Deferral apiData)
        {
            return new Deferral
            {
                DollarAmount = apiData.DollarAmount,
                MoneyTypeName = apiData.MoneyTypeName,
                MoneyTypeNumber = apiData.MoneyTypeNumber,
                PercentageAmount = apiData.PercentageAmount,
                TaxType = apiData.TaxType.MapEnum<DeferralTaxType>() ?? DeferralTaxType.Unknown
            };
        }

        public class Plan
        {
            public long IId { get; internal set; }
            public bool ReadOnly { get; internal set; }
            public List<Deferral> Deferrals { get; internal set; }
            public List<DeferralType> SupportedDeferralTypes { get; internal set; }
        }

        /// <summary>
        /// DollarAmount and PercentageAmount are both nullable and copied as given. Nothing here
        /// checks which one is set.
        /// </summary>
        public class Deferral
        {
            public decimal? DollarAmount { get; internal set; }
            public string MoneyTypeName { get; internal set; }
            public long MoneyTypeNumber { get; internal set; }
            public decimal? PercentageAmount { get; internal set; }
            public DeferralTaxType TaxType { get; internal set; }
        }

        /// <summary>
        /// SavingsRateChange sends GetDescription() of this value as the change type. It also
        /// compares against Dollar to decide which previous-amount field to fill.
        /// </summary>
        public enum DeferralType
        {
            [Description("DOLLAR")] Dollar = 0,
            [Description("PERCENT")] Percent = 1
        }
        
        /// <summary>
        /// Unknown is the fallback when a response tax type maps to null. SavingsRateChange sends
        /// its description like any other tax type.
        /// </summary>
        public enum DeferralTaxType
        {
            [Description("AFTERTAX")] AfterTax = 0,
            [Description("PRETAX")] PreTax = 1,
            [Description("ROTH")] Roth = 2,
            [Description("UNKNOWN")] Unknown = 3
        }
    }
}
