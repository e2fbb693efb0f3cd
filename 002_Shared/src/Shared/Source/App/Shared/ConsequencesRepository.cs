/*
 * Holds a savings-rate consequences model along with the old and new savings rates, all as
 * settable properties.
 */
using Shared.Source.GraphQL.AppModels;

namespace Shared.Source.App.Shared
{
    public class ConsequencesRepository : IConsequencesRepository
    {
        public SavingsRateConsequencesModel Consequences { get; set; }
        public decimal? OldSavingsRate { get; set; }
        public decimal? NewSavingsRate { get; set; }
    }
}
