/*
 * Turns the deserialized ActivityHistory GraphQL response into an app-side model. The public
 * FromApiData maps each plan node through the Employee overload, and that overload maps each
 * activity node through the entry overload. The response uses one flattened entry class, and it is
 * split here into two concrete types behind IActivityHistoryEntry, chosen by the entry type the
 * server reported. Setters are internal, so code outside this assembly can only read a model built
 * by FromApiData.
 */
using System.Collections.Generic;
using System.Linq;
using Shared.Source.GraphQL.ResponseModels.ActivityHistoryResponse;
using Shared.Source.Util.Extensions;

namespace Shared.Source.GraphQL.AppModels
{
    public class ActivityHistoryModel
    {
        public class Plan
        {
            public long IId { get; internal set; }
            /// <summary>
            /// Holds FinancialActivityHistoryEntry and SavingsRateActivityEntry instances side by
            /// side. Callers tell them apart by EntryType or by a type test.
            /// </summary>
            public List<IActivityHistoryEntry> ActivityHistory { get; internal set; }
        }
        public class FinancialActivityHistoryEntry : IActivityHistoryEntry
        {
            public string EntryName { get; internal set; }
            public ActivityEntryType EntryType { get; internal set; }
            public decimal? Amount { get; internal set; }
            public System.DateTime? Date { get; internal set; }
        }
        public class SavingsRateActivityEntry : IActivityHistoryEntry
        {
            public string EntryName { get; internal set; }
            public ActivityEntryType EntryType { get; internal set; }
            public decimal? CurrentDollarAmount { get; internal set; }
            public decimal? CurrentPercent { get; internal set; }
            public decimal? PreviousDollarAmount { get; internal set; }
            public decimal? PreviousPercent { get; internal set; }
            public System.DateTime? TransactionDate { get; internal set; }
            public SavingsRateActivityType? UseDollarOrPercent { get; internal set; }
            public DeferralTaxType? TaxType { get; internal set; }
        }
        public interface IActivityHistoryEntry
        {
            string EntryName { get; }
            ActivityEntryType EntryType { get; }
        }

        public List<Plan> Plans { get; private set; }

        /// <summary>
        /// Entry point of the mapping. Data, Plans and Nodes are dereferenced with no checks, so
        /// each must be present. Select(FromApiData) binds to the Employee overload because of the
        /// element type.
        /// </summary>
        public static ActivityHistoryModel FromApiData(ActivityHistoryResponse apiData)
        {
            return new ActivityHistoryModel
            {
                Plans = apiData.Data.Plans.Nodes.Select(FromApiData)
                    .ToListOrEmpty(),
            };
        }
        /// <summary>
        /// Copies IId so the history can be matched to the same plan in other queries. Activity and
        /// its Nodes must be non-null, since Select is called on them directly.
        /// </summary>
        private static Plan FromApiData(Employee apiData)
        {
            return new Plan
            {
                IId = apiData.IId,
                ActivityHistory = apiData.Activity.Nodes.Select(FromApiData)
                    .ToListOrEmpty(),
            };
        }
        private static IActivityHistoryEntry FromApiData(ResponseModels.ActivityHistoryResponse.IActivityHistoryEntry apiData)
        {
            // Only Financialactivityentry yields a financial entry. Every other value falls to the
            // savings-rate branch, whose fields come from the SavingsRateActivityEntry fragment of
            // the query.
            if(apiData.EntryType == ResponseModels.ActivityHistoryResponse.ActivityEntryType.Financialactivityentry)
            {
                return new FinancialActivityHistoryEntry
                {
                    EntryName = apiData.EntryName,
                    EntryType = ActivityEntryType.FinancialActivityEntry,
                    Amount = apiData.Amount,
                    Date = apiData.Date
                };
            }
            else
            {
                // Nullable response enums are converted to this model's own enum types with
                // MapEnum, so the response and app enum sets stay separate types.
                return new SavingsRateActivityEntry
                {
                    EntryName = apiData.EntryName,
                    EntryType = ActivityEntryType.SavingsRateActivityEntry,
                    CurrentDollarAmount = apiData.CurrentDollarAmount,
                    CurrentPercent = apiData.CurrentPercent,
                    PreviousDollarAmount = apiData.PreviousDollarAmount,
                    PreviousPercent = apiData.PreviousPercent,
                    TransactionDate = apiData.TransactionDate,
                    UseDollarOrPercent = apiData.UseDollarOrPercent.MapEnum<SavingsRateActivityType>(),
                    TaxType = apiData.TaxType.MapEnum<DeferralTaxType>(),
                };
            }
        }
        /// <summary>
        /// Default is the zero value. FromApiData never assigns it, so only an entry built without
        /// setting EntryType reads as Default.
        /// </summary>
        public enum ActivityEntryType
        {
            Default,
            FinancialActivityEntry,
            SavingsRateActivityEntry,
        }
        public enum DeferralTaxType
        {
            AfterTax,
            PreTax,
            Roth,
            Unknown,
        }
        public enum SavingsRateActivityType
        {
            DollarToDollar,
            DollarToPercent,
            PercentToDollar,
            PercentToPercent,
        }
    }
}
