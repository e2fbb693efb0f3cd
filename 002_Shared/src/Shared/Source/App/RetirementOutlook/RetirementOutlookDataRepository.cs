/*
 * Holds the retirement-outlook state shared between screens: the overrides the user edits in Data,
 * plus the original values and flags they are compared with. Data is created once and never
 * replaced, so every holder of the repository sees the same edits.
 */
using Shared.Source.Analytics;
using Shared.Source.Api.Veldania;
using Shared.Source.Api.Support;
using Shared.Source.App.SavingsRate;
using Shared.Source.GraphQL.AppModels;
using Shared.Resources.Localization;
using Shared.Source.App.Base;
using Shared.Source.Util;
using Shared.Source.Util.Extensions;

namespace Shared.Source.App.RetirementOutlook
{
    public class RetirementOutlookDataRepository : IRetirementOutlookDataRepository
    {
        public RetirementOutlookOverrides Data { get; }

        public bool RateChangeIsAllowed { get; set; }

        public int OriginalPreTaxRate { get; set; }

        public int? RothRate { get; set; }
        public int? AfterTaxRate { get; set; }

        public decimal OriginalSalary { get; set; }
        public decimal OriginalRetirementAge { get; set; }
        public decimal OriginalAssets { get; set; }


        public RetirementOutlookDataRepository()
        {
            Data = new RetirementOutlookOverrides();
        }
        
        /// <summary>
        /// Converts the fractional savings rate to whole percent by truncation, e.g. 0.07 gives 7
        /// and 0.075 gives 7; throws if SavingsRate has no value.
        /// </summary>
        public int GetNewRateAsInt()
        {
            return (int) (Data.SavingsRate * 100).Value;
        }
    }
}
