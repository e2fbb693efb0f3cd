/*
 * Deserialization shape for a savings rate update: UpdateSavingsRateForPlan returns an array of
 * payloads, each keyed by MoneyTypeNumber with its own Success flag and old and new amounts.
 */
namespace Shared.Source.GraphQL.ResponseModels.SavingsRateSaveDataResponse
{
    public class SavingsRateSaveDataResponse
    {
        public Data Data { get; set; }
        public Error[] Errors { get; set; }
    }
    public class Data
    {
        public UpdateSavingsRatePayload[] UpdateSavingsRateForPlan { get; set; }
    }
    public class UpdateSavingsRatePayload
    {
        /// <summary>
        /// Amounts and TransactionTime arrive as strings and must be converted before any
        /// arithmetic or time comparison.
        /// </summary>
        public string NewDollarAmount { get; set; }
        public string NewPercentAmount { get; set; }
        public string OldDollarAmount { get; set; }
        public string OldPercentAmount { get; set; }
        public string TransactionTime { get; set; }
        public long MoneyTypeNumber { get; set; }
        public bool Success { get; set; }
    }
    public class Error
    {
        public string Message { get; set; }
    }
}
