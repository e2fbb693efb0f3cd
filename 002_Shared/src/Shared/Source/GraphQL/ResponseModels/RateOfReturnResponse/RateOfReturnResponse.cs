/*
 * Deserialization shape for a rate-of-return response: each Employee node under Data.Plans.Nodes
 * pairs an IId with a FinancialSummary holding one RateOfReturn value.
 */
namespace Shared.Source.GraphQL.ResponseModels.RateOfReturnResponse
{
    public class RateOfReturnResponse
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
        /// <summary>
        /// Decimal rather than double keeps a decimal fraction such as 0.1 exactly as received,
        /// with no binary rounding.
        /// </summary>
        public decimal RateOfReturn { get; set; }
    }
    public class Error
    {
        public string Message { get; set; }
    }
}
