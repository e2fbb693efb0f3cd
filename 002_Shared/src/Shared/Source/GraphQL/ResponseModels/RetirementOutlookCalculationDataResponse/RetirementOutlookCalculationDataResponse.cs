/*
 * Deserialization shape for a retirement outlook calculation response: each Employee node carries
 * only the projected balance at retirement and the monthly income, the smallest of the three
 * outlook shapes here that share the Plans.Nodes.RetirementOutlook.Projections path.
 */
namespace Shared.Source.GraphQL.ResponseModels.RetirementOutlookCalculationDataResponse
{
    public class RetirementOutlookCalculationDataResponse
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
        public RetirementOutlook RetirementOutlook { get; set; }
    }
    public class RetirementOutlook
    {
        public IncomeProjections Projections { get; set; }
    }
    public class IncomeProjections
    {
        public decimal BalanceAtRetirement { get; set; }
        public decimal MonthlyIncome { get; set; }
    }
    public class Error
    {
        public string Message { get; set; }
    }
}
