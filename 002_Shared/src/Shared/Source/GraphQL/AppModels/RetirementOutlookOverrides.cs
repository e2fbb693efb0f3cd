/*
 * Holds user-entered retirement outlook values and packs them into anonymous objects to use as
 * GraphQL request variables.
 */
namespace Shared.Source.GraphQL.AppModels
{
    public class RetirementOutlookOverrides
    {
        public decimal CurrentBalance { get; set; }
        public decimal? OutsideAssets { get; set; }
        public int? RetirementAge { get; set; }
        public decimal Salary { get; set; }
        public decimal? SavingsRate { get; set; }

        /// <summary>
        /// The anonymous type takes its member names from the properties, such as CurrentBalance.
        /// Nullable fields that are unset stay null in it.
        /// </summary>
        public object ToApiData()
        {
            return new
            {
                CurrentBalance,
                OutsideAssets,
                RetirementAge,
                Salary,
                SavingsRate
            };
        }

        /// <summary>
        /// Builds the same payload with iId added as the first member, named exactly as the
        /// parameter is.
        /// </summary>
        public object ToApiData(long iId)
        {
            return new
            {
                iId,
                CurrentBalance,
                OutsideAssets,
                RetirementAge,
                Salary,
                SavingsRate
            };
        }
    }
}
