/*
 * Reduces a savings rate validation response to three values: whether to show a consequence, the
 * monthly deferral difference and the monthly retirement income difference.
 */
using System;
using Shared.Source.GraphQL.ResponseModels.SavingsRateValidateDataResponse;
using Shared.Source.Util.Extensions;

namespace Shared.Source.GraphQL.AppModels
{
    public class SavingsRateConsequencesModel
    {
        public bool ShouldShowConsequences { get; private set; }
        public decimal? MonthlyDollarsReduction { get; private set; }
        public decimal? MonthlyIncomeReduction { get; private set; }

        public static SavingsRateConsequencesModel FromApiData(SavingsRateValidateDataResponse apiData)
        {
            // Any null along this chain, including a null apiData, leads to the first branch. That
            // branch hides the consequences and leaves both amounts null.
            var consequence = apiData?.Data?.ValidateSavingsRateChangesForEmployee?.RetirementOutlookConsequence;

            if (consequence == null)
            {
                return new SavingsRateConsequencesModel
                {
                    ShouldShowConsequences = false,
                    MonthlyDollarsReduction = null,
                    MonthlyIncomeReduction = null
                };
            }

            return new SavingsRateConsequencesModel
            {
                ShouldShowConsequences = consequence.ShowConsequence,
                MonthlyDollarsReduction = consequence.Consequence?.MonthlyDeferralDifference.Transform(Math.Abs),
                MonthlyIncomeReduction = consequence.Consequence?.MonthlyRetirementIncomeDifference.Transform(Math.Abs)
            };
        }
    }
}
