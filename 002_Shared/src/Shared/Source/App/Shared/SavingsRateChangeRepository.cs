/*
 * Keeps one SavingsRateChange in memory so one screen can store it and another can read it. The
 * getter returns whatever the constructor or setter was last given, including null.
 */
using Shared.Source.GraphQL.AppModels;

namespace Shared.Source.App.Shared
{
    public class SavingsRateChangeRepository : ISavingsRateChangeRepository
    {
        private SavingsRateChange _savingsRateChange;

        public SavingsRateChangeRepository(SavingsRateChange savingsRateChange)
        {
            _savingsRateChange = savingsRateChange;
        }

        public SavingsRateChange GetSavingsRateChanges()
        {
            return _savingsRateChange;
        }

        /// <summary>
        /// Readers that fetched the change earlier keep the old reference, as SuccessViewModel does
        /// in its constructor.
        /// </summary>
        public void SetSavingsRateChanges(SavingsRateChange savingsRateChange)
        {
            _savingsRateChange = savingsRateChange;
        }
    }
}
