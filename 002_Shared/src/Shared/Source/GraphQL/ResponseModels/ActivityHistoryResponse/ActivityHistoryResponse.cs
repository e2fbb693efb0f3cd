/*
 * Deserialization target for the ActivityHistory query. Data.Plans.Nodes gives one Employee per
 * plan, each with Activity.Nodes entries, and Errors holds the messages of any GraphQL errors
 * returned next to or instead of Data.
 */
namespace Shared.Source.GraphQL.ResponseModels.ActivityHistoryResponse
{
    public class ActivityHistoryResponse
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
        public IActivityHistoryEntryConnection Activity { get; set; }
    }

    public class IActivityHistoryEntryConnection
    {
        public IActivityHistoryEntry[] Nodes { get; set; }
    }

    /// <summary>
    /// A class, not an interface, despite its prefix. It holds the fields of both GraphQL entry
    /// types in one shape, so on any entry only the group matching EntryType is filled.
    /// </summary>
    public class IActivityHistoryEntry
    {
        public string EntryName { get; set; }
        public ActivityEntryType EntryType { get; set; }

        //FinancialActivityEntry only
        public decimal? Amount { get; set; }
        public System.DateTime? Date { get; set; }

        //SavingsRateActivityEntry only
        public decimal? CurrentDollarAmount { get; set; }
        public decimal? CurrentPercent { get; set; }
        public decimal? PreviousDollarAmount { get; set; }
        public decimal? PreviousPercent { get; set; }
        public System.DateTime? TransactionDate { get; set; }
        public SavingsRateActivityType? UseDollarOrPercent { get; set; }
        public DeferralTaxType? TaxType { get; set; }
    }

    public class Error
    {
        public string Message { get; set; }
    }
}
