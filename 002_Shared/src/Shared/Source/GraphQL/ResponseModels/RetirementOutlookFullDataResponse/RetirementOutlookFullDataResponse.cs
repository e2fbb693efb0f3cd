/*
 * Deserialization shape for the full retirement outlook: each Employee node carries every
 * calculator input of the outlook, from ages and rates to salary and outside assets, plus the
 * resulting projections, including the savings rate that was used.
 */
namespace Shared.Source.GraphQL.ResponseModels.RetirementOutlookFullDataResponse
{
    public class RetirementOutlookFullDataResponse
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
    /// Ages are whole numbers held as long, rates and money amounts are decimal, and
    /// IncludeSocialSecurity and IsMarried are the two bool choices among the inputs.
    /// </summary>
    public class CalculatorInputs
    {
        public long CurrentAge { get; set; }
        public bool IncludeSocialSecurity { get; set; }
        public bool IsMarried { get; set; }
        public long LifeExpectancy { get; set; }
        public decimal OutsideAssets { get; set; }
        public decimal PostRetirementInflationRate { get; set; }
        public decimal PostRetirementRateOfReturn { get; set; }
        public decimal PreRetirementInflationRate { get; set; }
        public decimal PreRetirementRateOfReturn { get; set; }
        public long RetirementAge { get; set; }
        public decimal Salary { get; set; }
    }
    public class IncomeProjections
    {
        public decimal BalanceAtRetirement { get; set; }
        public decimal MonthlyIncome { get; set; }
        /// <summary>
        /// SavingsRateUsed is returned with the projections, not with the calculator inputs.
        /// </summary>
        public decimal SavingsRateUsed { get; set; }
    }
    public class Error
    {
        public string Message { get; set; }
    }
}
