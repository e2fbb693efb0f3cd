/*
 * Deserialization shape for an investments GraphQL response, read as Data.Plans.Nodes and then
 * each Employee's Investments.Nodes, giving one IFund per holding; Errors sits beside Data for
 * messages the server returned.
 */
namespace Shared.Source.GraphQL.ResponseModels.InvestmentsResponse
{
    public class InvestmentsResponse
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
        public IFundConnection Investments { get; set; }
    }
    public class IFundConnection
    {
        public IFund[] Nodes { get; set; }
    }
    /// <summary>
    /// IFund is a plain class here, not an interface; it carries the balance, descriptive text,
    /// three document links and a SubFunds breakdown given as name and percent pairs.
    /// </summary>
    public class IFund
    {
        public decimal Balance { get; set; }
        public string Description { get; set; }
        public string Id { get; set; }
        public string Name { get; set; }
        public FundType Type { get; set; }
        public string FactSheetUrl { get; set; }
        public string ProspectusUrl { get; set; }
        public string FundInformationUrl { get; set; }
        public ModelSubFund[] SubFunds { get; set; }
    }
    public class ModelSubFund
    {
        public string Name { get; set; }
        public decimal Percent { get; set; }
    }
    public class Error
    {
        public string Message { get; set; }
    }
}
