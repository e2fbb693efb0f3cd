/*
 * Deserialization shape for validating a savings rate change: IsValid together with a
 * ValidationError type says whether the change passes, and RetirementOutlookConsequence describes
 * its effect on monthly deferral and retirement income.
 */
namespace Shared.Source.GraphQL.ResponseModels.SavingsRateValidateDataResponse
{
    public class SavingsRateValidateDataResponse
    {
        public Data Data { get; set; }
        public Error[] Errors { get; set; }
    }
    public class Data
    {
        public ValidateSetDeferralsResult ValidateSavingsRateChangesForEmployee { get; set; }
    }
    public class ValidateSetDeferralsResult
    {
        public bool IsValid { get; set; }
        public ValidateSetDeferralsErrorType ValidationError { get; set; }
        public RetirementOutlookConsequence RetirementOutlookConsequence { get; set; }
    }
    public class RetirementOutlookConsequence
    {
        /// <summary>
        /// ShowConsequence is a flag separate from Consequence; the four decimals give the current
        /// and proposed monthly deferral and the differences in deferral and in monthly retirement
        /// income.
        /// </summary>
        public bool ShowConsequence { get; set; }
        public ConsequenceDetail Consequence { get; set; }
    }
    public class ConsequenceDetail
    {
        public decimal MonthlyDeferralDifference { get; set; }
        public decimal MonthlyRetirementIncomeDifference { get; set; }
        public decimal ProposedMonthlyDeferral { get; set; }
        public decimal CurrentMonthlyDeferral { get; set; }
    }
    public class Error
    {
        public string Message { get; set; }
    }
}
