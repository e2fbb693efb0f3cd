/*
 * Deserialization shape for a fund-details GraphQL response: Data.Plans.Nodes holds one Employee
 * per node, each with IId and the Funds array under InvestmentOptions, and Errors sits beside
 * Data.
 */
namespace Shared.Source.GraphQL.ResponseModels.FundDetailsResponse
{
    public class FundDetailsResponse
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
        public InvestmentOptions InvestmentOptions { get; set; }
    }
    public class InvestmentOptions
    {
        public IPlanFund[] Funds { get; set; }
    }
}
