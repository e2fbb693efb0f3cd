/*
 * Deserialization shape for the retirement outlook card: each Employee node's RetirementOutlook
 * adds the Salary calculator input to the monthly income and balance-at-retirement projections.
 */
namespace Shared.Source.GraphQL.ResponseModels.RetirementOutlookCardDataResponse
{
    public class RetirementOutlookCardDataResponse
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
        public CalculatorInputs CalculatorInputs { get; set; }
        public IncomeProjections Projections { get; set; }
    }
    /// <summary>
    /// Holds only Salary, a subset of the inputs the full outlook shape reads; each namespace
    /// declares its own class, so this shape binds no other input fields.
    /// </summary>
    public class CalculatorInputs
    {
        public decimal Salary { get; set; }
    }
    public class IncomeProjections
    {
        public decimal MonthlyIncome { get; set; }
        public decimal BalanceAtRetirement { get; set; }
    }
    public class Error
    {
        public string Message { get; set; }
    }
}
