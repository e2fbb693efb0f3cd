/*
 * Holds savings-rate consequences together with the old and new rates, both nullable decimals.
 */
using Shared.Source.GraphQL.AppModels;

namespace Shared.Source.App.Shared
{
  public interface IConsequencesRepository
  {
    SavingsRateConsequencesModel Consequences { get; set; }

    decimal? OldSavingsRate { get; set; }

    decimal? NewSavingsRate { get; set; }
  }
}
