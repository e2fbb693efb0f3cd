/*
 * Deserialization shape for a vested balance response: each Employee node's FinancialSummary gives
 * total, loan, vested and after-loan-repayment vested balances, each as an amount with an optional
 * date, plus a per-money-type breakdown with vested percentage and status.
 */
using System;

namespace Shared.Source.GraphQL.ResponseModels.VestedBalanceResponse
{
    public class VestedBalanceResponse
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
        public BalanceAsOfDate TotalBalance { get; set; }
        public BalanceAsOfDate TotalLoanBalance { get; set; }
        public BalanceAsOfDate TotalVestedBalance { get; set; }
        public BalanceAsOfDate VestedBalanceAfterLoanRepayment { get; set; }
        public VestedBalanceByMoneyTypeEntry[] VestedBalanceByMoneyTypes { get; set; }
    }
    public class BalanceAsOfDate
    {
        public decimal Amount { get; set; }
        /// <summary>
        /// Nullable, so a balance sent without a date deserializes to null instead of
        /// DateTime.MinValue; the System import exists for DateTime.
        /// </summary>
        public DateTime? BalanceDate { get; set; }
    }
    /// <summary>
    /// One entry per money type, pairing the raw Balance with the VestedBalance and
    /// VestedPercentage for that type.
    /// </summary>
    public class VestedBalanceByMoneyTypeEntry
    {
        public BalanceAsOfDate Balance { get; set; }
        public decimal VestedPercentage { get; set; }
        public decimal VestedBalance { get; set; }
        public string MoneyTypeName { get; set; }
        public VestingStatusType VestingStatus { get; set; }
    }
    public class Error
    {
        public string Message { get; set; }
    }
}
