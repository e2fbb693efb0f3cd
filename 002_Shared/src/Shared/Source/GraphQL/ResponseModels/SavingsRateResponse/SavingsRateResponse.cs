/*
 * Deserialization shape for a savings rate response: each Employee node's
 * FinancialSummary.SavingsRate lists the current deferrals, a ReadOnly flag saying whether they
 * may be changed, and the supported deferral types.
 */
namespace Shared.Source.GraphQL.ResponseModels.SavingsRateResponse
{
    public class SavingsRateResponse
    {
        public Data Data { get; set; }
        public Error[] Errors { get; set; }
    }
    public class Data
    {
        public EmployeeConnection Plans { get; set; }
    }
    public class EmployeeConnection
    {
        public Employee[] Nodes { get; set; }
    }
    public class Employee
    {
        public long IId { get; set; }
        public PlanFinancialSummary FinancialSummary { get; set; }
    }
    public class PlanFinancialSummary
    {
        public DeferralsInformation SavingsRate { get; set; }
    }
    public class DeferralsInformation
    {
        public Deferral[] Deferrals { get; set; }
        public bool ReadOnly { get; set; }
        public DeferralType[] SupportedDeferralTypes { get; set; }
    }
    public class Deferral
    {
        /// <summary>
        /// Both amounts are nullable, so a deferral sent without a dollar or percentage value
        /// deserializes to null, which stays distinct from a real zero.
        /// </summary>
        public decimal? DollarAmount { get; set; }
        public string MoneyTypeName { get; set; }
        public long MoneyTypeNumber { get; set; }
        public decimal? PercentageAmount { get; set; }
        public DeferralTaxType TaxType { get; set; }
    }
    public class Error
    {
        public string Message { get; set; }
    }
}
